using System.Drawing;
using System.Windows.Forms;
using System;

// Resembles wx.SizerItem with AFSizerItem and AF... flags and alignments. Suffix AF used to avoid
// conflicts with built-in SizerItem and flags and align types.
//

namespace NntpApp.forms
{

    /// <summary>
    /// AFSizerItem may contain a control, another sizer, or be a piece of initial space.
    /// Size is computed from the contents, plus a border. There's a position within parent 
    /// sizer and flags.
    /// </summary>
    public class AFSizerItem
    {

        /// <summary>
        /// One shared marker object, so IsSpacer compares references.
        /// </summary>
        private static object spacer = new object();
        private Point position;
        private Size size;
        /// <summary>
        /// An empty value means no override, so the size is computed from the contents.
        /// </summary>
        public Size minimumSize;

        public AFSizerFlags Flags;
        public AFAlignment Alignment;
        public int TopBorder;
        public int LeftBorder;
        public int BottomBorder;
        public int RightBorder;

        /// <summary>
        /// Could be a control, another sizer or initial space of given size. Point represents 
        /// initial space to manually adjust size and border
        /// </summary>
        /// <param name="control"></param>
        /// <param name="proportion"></param>
        /// <param name="flags"></param>
        /// <param name="alignment"></param>
        public AFSizerItem(object control, int proportion, AFSizerFlags flags, AFAlignment alignment)
        {
            Item = control;
            Proportion = proportion;
            this.Flags = flags;
            this.Alignment = alignment;
        }

        /// <summary>
        /// Spacers use the shared marker and store their size as an explicit minimum override.
        /// </summary>
        public AFSizerItem(int width, int height, int proportion, AFSizerFlags flags)
            : this(spacer, proportion, flags, 0)
        {
            this.MinimumSize = new Size(width, height);
        }

        /// <summary>
        /// Returns Item as object type, despite internally Item is type object. Type could be a
        /// control, another sizer or spacer (object). Actually,
        /// Item = object type as for a sizer item without explicit control
        /// ItemControl = Item as type control shortcut
        /// ItemSizer = Item as type AFSizer shortcut
        /// </summary>
        public object Item { get; set; }

        public System.Windows.Forms.Control ItemControl { get { return this.Item as System.Windows.Forms.Control; } }

        public AFSizer ItemSizer { get { return this.Item as AFSizer; } }

        public bool IsSizer { get { return this.Item is AFSizer; } }

        public bool IsControl { get { return Item is System.Windows.Forms.Control; } }

        public bool IsSpacer { get { return this.Item == spacer; } }

        public int Proportion { get; set; }

        /// <summary>
        /// Get computed minimum size, forward to ItemControl.MinimumSize or ItemSizer.MinimumSize
        /// depending on type. The border is added to the minimum size. Set MinimumSize to override
        /// standard MinimumSize properties.
        /// </summary>
        public Size MinimumSize
        {
            get
            {
                // An explicit override is returned as set, without the borders added.
                if (!minimumSize.IsEmpty)
                    return minimumSize;

                Size size = Size.Empty;

                if (IsSizer)
                    size = ItemSizer.MinimumSize;

                if (IsControl)
                    size = ItemControl.MinimumSize;
                // For each type, add border to minimum size
                size.Height += TopBorder + BottomBorder;
                // Example: a 100x20 control with all borders 5 reports 110x30.
                size.Width += LeftBorder + RightBorder;

                return size;
            }
            set { minimumSize = value; }
        }

        /// <summary>
        /// Pos is position of the control or sizer relative to containing sizer's Point. Size
        /// is inclusive of the borders for each item.
        /// </summary>
        /// <param name="pos"></param>
        /// <param name="size"></param>
        public void SetDimension(Point pos, Size size)
        {
            // Internalize values for use by callers.
            position = pos;
            // Stores the outer rectangle, including borders, before the borders are subtracted.
            this.size = size;
            // Adjust for borders
            pos.X += LeftBorder;
            pos.Y += TopBorder;
            // All four borders are taken from the size; the left and top ones also move the
            // position.
            size.Width -= LeftBorder + RightBorder;
            size.Height -= TopBorder + BottomBorder;
            // Give some more space to control if GROW flag is set
            if ((this.Flags & AFSizerFlags.Expand) != 0)
            {

            }
            else
            {
                // Otherwise, use minimum size and adjust position wrt Alignment type
                Size minSize = MinimumSize;
                // Clamped so that an item never gets larger than the space it was given.
                minSize.Width = Math.Min(size.Width, minSize.Width);
                minSize.Height = Math.Min(size.Height, minSize.Height);
                // Adjust X position wrt alignment type
                if (Alignment == AFAlignment.AlignCenterHorizontal || Alignment == AFAlignment.AlignCenter)
                {
                    pos.X += (size.Width - minSize.Width) / 2;
                }
                else if (Alignment == AFAlignment.AlignRight)
                {
                    pos.X += size.Width - minSize.Width;
                }
                // Adjust Y position wrt alignment type
                if (Alignment == AFAlignment.AlignCenterVertical || Alignment == AFAlignment.AlignCenter)
                {
                    pos.Y += (size.Height - minSize.Height) / 2;
                }
                else if (Alignment == AFAlignment.AlignBottom)
                {
                    pos.Y += size.Height - minSize.Height;
                }
                // Without Expand, the item keeps its minimum size inside the space it was given.
                size = minSize;
            }
            // Spacers take no action here; they only occupy room in the layout.
            if (IsControl)
            {
                this.ItemControl.Location = pos;
                this.ItemControl.Size = size;
            }
            else if (IsSizer)
            {
                this.ItemSizer.Position = pos;
                this.ItemSizer.Size = size;
                // A nested sizer lays out its own children as soon as its bounds are set.
                this.ItemSizer.Layout();
            }
        }
    }
}
