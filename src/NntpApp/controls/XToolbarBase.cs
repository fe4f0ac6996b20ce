using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.forms;
using NntpApp.util;
using NntpApp.tracking;

namespace NntpApp.controls
{
    /// <summary>
    /// Marks the toolbar so that tracking paths skip it and continue through its items instead.
    /// </summary>
    [IgnoreInTrackingPath]
    public class XToolbarBase : TrackableUserControl, ICloneControlProperties
    {


        #region fields

        /// <summary>
        /// Spacing and margin defaults are in pixels; CloneProperties treats -1 in any of these
        /// fields as unset and leaves the target's value alone.
        /// </summary>
        protected int boundsSpacing = 2;
        protected int marginLeft = 10;
        protected int marginRight = 10;
        protected int marginTop = 5;
        protected int marginBottom = 5;
        protected int itemSpacing = 10;

        /// <summary>
        /// Filled by CreateItemCollection during construction, so a subclass override decides the
        /// list type before any item is added.
        /// </summary>
        protected IList<XToolbarItem> items;
        #endregion

        #region Properties

        /// <summary>
        /// Assigning replaces the whole list, and the toolbar keeps the caller's list itself rather
        /// than a copy.
        /// </summary>
        public IList<XToolbarItem> Items { get { return items; } set { items = value; } }
        public int ItemSpacing { get { return itemSpacing; } set { itemSpacing = value; } }
        public ContentAlignment ItemAlignment { get; set; }
        public int MarginLeft { get { return marginLeft; } set { marginLeft = value; } }
        public int MarginRight { get { return marginRight; } set { marginRight = value; } }
        public int MarginTop { get { return marginTop; } set { marginTop = value; } }
        public int MarginBottom { get { return marginBottom; } set { marginBottom = value; } }
        public int BoundsSpacing { get { return boundsSpacing; } set { boundsSpacing = value; } }

        public XToolbarStyle DefaultStyle { get; set; }
        public Color DefaultItemColor { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// CreateItemCollection is virtual and runs here, so a subclass override runs before that
        /// subclass's own constructor body and field setup.
        /// </summary>
        public XToolbarBase() : base()
        {
            CreateItemCollection();
            DefaultStyle = XToolbarStyle.ImageLeft;
            DefaultItemColor = Color.Black;
            ItemAlignment = ContentAlignment.MiddleCenter;
        }

        #endregion


        #region ICloneControlProperties Members

        /// <summary>
        /// creates correct item collection. overwrite if you need other sort of List
        /// </summary>
        public virtual void CreateItemCollection()
        {
            // Any earlier list is dropped, and items stored in it no longer belong to the toolbar.
            items = new List<XToolbarItem>();
        }

        /// <summary>
        /// clones the control including properties and content, P1
        /// </summary>
        /// <param name="dst"></param>

        public void CloneProperties(Control dst)
        {
            // The cast result is used without a null check, so dst must be an XToolbarBase or the
            // first copied setting throws.
            GraphicsUtil.CopyControlProperties(this, dst);
            XToolbarBase ct = dst as XToolbarBase;

            // A value of -1 means unset, so the target keeps its own setting for that field.
            if (boundsSpacing != -1)
                ct.BoundsSpacing = boundsSpacing;
            if (marginLeft != -1)
                ct.MarginLeft = marginLeft;
            if (marginRight != -1)
                ct.MarginRight = marginRight;
            if (marginTop != -1)
                ct.MarginTop = marginTop;
            if (marginBottom != -1)
                ct.MarginBottom = marginBottom;
            if (itemSpacing != -1)
                ct.ItemSpacing = itemSpacing;
            // Both toolbars now share the same list object; adding to one makes the item appear on
            // the other.
            ct.Items = Items;
        }
        #endregion

        #region Methods

        /// <summary>
        /// creates a new Item and inits some properties,what one must set before Adding a Item
        /// </summary>
        /// <param name="name"></param>
        /// <param name="resources"></param>
        /// <param name="label"></param>
        /// <param name="image"></param>
        /// <param name="onClick"></param>
        /// <returns></returns>
        public virtual XToolbarItem CreateItem(string name, XResource resources, string label, Image image, EventHandler onClick)
        {
            // Color.Transparent tells the full overload to keep DefaultItemColor.
            return CreateItem(name, resources, label, image, DefaultStyle, Color.Transparent, onClick);
        }

        /// <summary>
        /// creates a new Item and inits the passed properties,what one must set before Adding a Item
        /// </summary>
        /// <param name="name"></param>
        /// <param name="resources"></param>
        /// <param name="label"></param>
        /// <param name="image"></param>
        /// <param name="style"></param>
        /// <param name="itemColor"></param>
        /// <param name="onClick"></param>
        /// <returns></returns>
        public virtual XToolbarItem CreateItem(string name, XResource resources, string label, Image image, XToolbarStyle style, Color itemColor, EventHandler onClick)
        {
            // create new button,init with properties and add it to controls
            XToolbarItem item = new XToolbarItem();
            item.Text = label;
            item.Name = name;
            item.Image = image;
            item.Resources = resources;
            // DefaultItemColor is applied first and replaced below only when a real color is
            // passed, so Color.Transparent can never be chosen as an item color.
            item.Color = DefaultItemColor;
            // A null onClick leaves the Click event with no handler.
            item.Click += onClick;
            item.Style = style;
            if (itemColor != Color.Transparent)
                item.Color = itemColor;
            // The item is not added to Items; the caller must add it.
            return item;
        }

        /// <summary>
        /// add a Button on the fly,calls then Init() and AddItems() to reinit the gui layout
        /// </summary>
        /// <param name="name"></param>
        /// <param name="resources"></param>
        /// <param name="label"></param>
        /// <param name="image"></param>
        /// <param name="style"></param>
        /// <param name="itemColor"></param>
        /// <param name="onClick"></param>
        /// <returns></returns>
        public virtual XToolbarItem AddItem(string name, XResource resources, string label, Image image, XToolbarStyle style, Color itemColor, EventHandler onClick)
        {
            // create new button,init with properties and add it to controls
            XToolbarItem item = new XToolbarItem();
            // Same setup as CreateItem, except that this method also appends the item to Items.
            item.Text = label;
            item.Name = name;
            item.Image = image;
            item.Resources = resources;
            item.Color = DefaultItemColor;
            item.Click += onClick;
            item.Style = style;
            if (itemColor != Color.Transparent)
                item.Color = itemColor;
            // Items is appended without a duplicate check, so two items with the same name can
            // coexist.
            Items.Add(item);
            return item;
        }

        /// <summary>
        /// adds anItem on the fly with color set to DefaultColor
        /// </summary>
        /// <param name="name"></param>
        /// <param name="resources"></param>
        /// <param name="label"></param>
        /// <param name="image"></param>
        /// <param name="style"></param>
        /// <param name="onClick"></param>
        /// <returns></returns>
        public virtual XToolbarItem AddItem(string name, XResource resources, string label, Image image, XToolbarStyle style, EventHandler onClick)
        {
            // Color.Transparent keeps DefaultItemColor for this item.
            return AddItem(name, resources, label, image, style, Color.Transparent, onClick);
        }

        /// <summary>
        /// adds anItem on the fly with color set to DefaultColor and DefaultStyle
        /// </summary>
        /// <param name="resources"></param>
        /// <param name="label"></param>
        /// <param name="image"></param>
        /// <param name="onClick"></param>
        /// <returns></returns>
        public virtual XToolbarItem AddItem(string name, XResource resources, string label, Image image, EventHandler onClick)
        {
            // DefaultStyle and DefaultItemColor are read at call time, so items added earlier keep
            // the old defaults.
            return AddItem(name, resources, label, image, DefaultStyle, Color.Transparent, onClick);
        }

        /// <summary>
        /// adds an Item named after its label, with DefaultStyle and DefaultColor
        /// </summary>
        public virtual XToolbarItem AddItem(string label, Image image, EventHandler onClick)
        {
            return AddItem(label, null, label, image, DefaultStyle, Color.Transparent, onClick);
        }
        #endregion
    }

}
