using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

// Resembles wx.Sizer with AFSizerItems and AF... flags and alignments. Suffix AF used to avoid
// conflicts with built-in Sizer and flags and align types.
//
// Caveats:
// * Same flags apply to all four borders
// * Orientation type by default is vertical, because C# AutoForm1.Sizer Add() statements arrange
//   vertically

namespace NntpApp.forms
{
    /// <summary>
    /// AFSizer encapsulates a collection of AFSizerItems. Derived class e.getBoxsizer is responsible
    /// for laying out the contents.
    /// Note: Internal data structure characteristics of wx's sizer are exposed in the interface.
    /// Owner is considered to be a, maybe nested, Container/Control e.g. Form or Panel.
    /// Methods and properties will usually be called from AutoForm.OnLayout().
    /// </summary>
    public abstract class AFSizer
    {

        /// <summary>
        /// Items keep the order they were added in, and layout places them in that same order.
        /// </summary>
        private List<AFSizerItem> items = new List<AFSizerItem>();

        public AFSizer()
        {
            // Position starts at the origin, and Size stays empty until the owner sets it before
            // Layout.
            Position = new Point(0, 0);
        }

        // Abstract methods
        public abstract Size CalcMinimumSize();
        public abstract void Layout();

        // Factory methods
        /// <summary>
        /// Create item and append it
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public AFSizerItem Add(object item)
        {
            // No proportion, no flags and alignment 0, so the item keeps its minimum size.
            items.Add(new AFSizerItem(item, 0, new AFSizerFlags(), 0));
            return LastItem;
        }

        /// <summary>
        /// Create item and append it
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public AFSizerItem Add(int width, int height)
        {
            // Creates a fixed spacer that does not grow.
            items.Add(new AFSizerItem(width, height, 0, new AFSizerFlags()));
            return this.LastItem;
        }

        /// <summary>
        /// Create item and append it
        /// </summary>
        /// <param name="item"></param>
        /// <param name="proportion"></param>
        /// <param name="flags"></param>
        /// <param name="alignment"></param>
        /// <returns></returns>
        public AFSizerItem Add(object item, int proportion, AFSizerFlags flags, AFAlignment alignment)
        {
            items.Add(new AFSizerItem(item, proportion, flags, alignment));
            return this.LastItem;
        }

        /// <summary>
        /// Create spacer and append it
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="proportion"></param>
        /// <param name="flags"></param>
        /// <returns></returns>
        public AFSizerItem Add(int width, int height, int proportion, AFSizerFlags flags)
        {
            items.Add(new AFSizerItem(width, height, proportion, flags));
            return this.LastItem;
        }

        // Instance methods
        /// <summary>
        /// Add empty spacer of given size.
        /// </summary>
        /// <param name="spacer"></param>
        public abstract void AddSpacer(int spacer);

        // Properties

        // Keep umbrella type in internals, also exposes e.getBoxsizer
        public List<AFSizerItem> Items { get { return items; } }

        /// <summary>
        /// Upper-left corner relative to the owner control, set by the parent item or form before
        /// Layout.
        /// </summary>
        public Point Position { get; set; }

        public Size Size { get; set; }

        /// <summary>
        /// Computed again on every read, which walks all nested items each time.
        /// </summary>
        public Size MinimumSize { get { return CalcMinimumSize(); } }

        /// <summary>
        /// Returns null for an empty sizer, which matters because the Add methods return this
        /// value.
        /// </summary>
        public AFSizerItem LastItem { get { return this.items.Count == 0 ? null : this.items[this.items.Count - 1]; } }

    }
}
