using System.Drawing;
using System;
using System.Windows.Forms;

namespace NntpApp.forms
{
    /// <summary>
    /// Sizer does layout of items by appending to border and size
    /// </summary>
    public class BoxSizer : AFSizer
    {

        /// <summary>
        /// A public field, so it can change between layouts; the next Layout uses the new value.
        /// </summary>
        public BoxSizerOrientation Orientation;

        public BoxSizer(BoxSizerOrientation orientation)
        {
            Orientation = orientation;
        }

        /// <summary>
        /// Create spacer item of width by given spacer width (for horizontal) or height by
        /// spacer spacer (for vertical).
        /// </summary>
        /// <param name="spacer"></param>
        override public void AddSpacer(int spacer)
        {
            // The spacer takes space only along the main axis, so a horizontal sizer gets spacer x
            // 0 and a vertical one 0 x spacer.
            Items.Add(new AFSizerItem(Orientation != BoxSizerOrientation.Horizontal ? 0 : spacer,
                Orientation != BoxSizerOrientation.Vertical ? 0 : spacer, 0, 0));
        }

        /// <summary>
        /// CalcMinimumSize sums up sizes depending on orientation
        /// </summary>
        /// <returns></returns>
        override public Size CalcMinimumSize()
        {
            // An empty sizer reports size 0x0.
            Size sum = Size.Empty;
            // Iterate over items
            foreach (AFSizerItem item in Items)
            {
                Size minimumSize = item.MinimumSize;
                if (Orientation == BoxSizerOrientation.Vertical)
                {
                    sum.Height += minimumSize.Height;
                    // The cross axis takes the widest item; the main axis adds the items up.
                    sum.Width = Math.Max(sum.Width, minimumSize.Width);
                }
                else
                {
                    sum.Width += minimumSize.Width;
                    sum.Height = Math.Max(sum.Height, minimumSize.Height);
                }
            }
            return sum;
        }

        // Get sum of proportions 
        private int GetProportionSum()
        {
            int sum = 0;
            // Iterate over items
            foreach (AFSizerItem item in Items)
                sum += item.Proportion;
            return sum;
        }

        /// <summary>
        /// Sizer's Layout() expects that Size gives outer size and Pos is upper left corner.
        /// First pass uses item's minimum size, Go 2nd pass to expand strechy items to fill.
        /// </summary>
        override public void Layout()
        {
            // Items are placed from the sizer's own position.
            Point pos = this.Position;
            Size minimumSize = this.CalcMinimumSize();
            // Give up extra room proportionally, take each item's expand flag into account.
            int remaining;
            if (Orientation == BoxSizerOrientation.Horizontal)
                remaining = Math.Max(this.Size.Width - minimumSize.Width, 0);
            else
                remaining = Math.Max(this.Size.Height - minimumSize.Height, 0);
            // Get proportion sum, this is denominator of fraction
            int proportionSum = GetProportionSum();
            foreach (AFSizerItem item in Items)
            {
                Size size = item.MinimumSize;
                // Adjust size using user-defined proportion from portion of remaining space.
                int grow = item.Proportion <= 0 ? 0 : remaining * item.Proportion / proportionSum;
                remaining -= grow;
                // The denominator shrinks along with the remaining space, so the last proportional
                // item takes exactly what is left.
                proportionSum -= item.Proportion;
                // Across the orientation every item gets the sizer's full extent and aligns or
                // expands in it.
                if(Orientation == BoxSizerOrientation.Horizontal) {
                    size.Width += grow;
                    size.Height = this.Size.Height;
                } else {
                    size.Height += grow;
                    size.Width = this.Size.Width;
                }
                // Items follow one another along the orientation.
                item.SetDimension(pos, size);
                if(Orientation == BoxSizerOrientation.Horizontal)
                    pos.X += size.Width;
                else
                    pos.Y += size.Height;
            }
        }

        public enum BoxSizerOrientation
        {
            Horizontal, Vertical
        }
    }
}
