using System.Windows.Forms;

namespace NntpApp.controls
{
    public class XToolBarItemCollection : BaseCollection<XToolbarItem>
    {
        private XToolbar Owner { get; set; }

        public XToolBarItemCollection(XToolbar Owner)
        {
            this.Owner = Owner;
        }

        /// <summary>
        /// Adding an item creates the owner's native control if its parent already exists, then
        /// builds and lays out only the new item.
        /// </summary>
        public override void Add(XToolbarItem Item)
        {
            base.Add(Item);
            // Owner.Parent must be set before the first Add, or this dereference fails.
#if WXWIDGETS
            if (!Owner.IsWxWidgetControlCreated && Owner.Parent.IsWxWidgetControlCreated)
            {
                Owner.CreateControl();
            }
            if (Owner.IsWxWidgetControlCreated)
            {
                Owner.CreateItem(Item);
                Owner.InitialLayout();
                if (Owner.WxWidgetsToolBar != null)
                {
                    // A native toolbar shows newly added tools only after Realize.
                    Owner.WxWidgetsToolBar.Realize();
                }
            }
#else
            if (Owner.Created)
            {
                Owner.CreateItem(Item);
                Owner.PerformLayout();
            }
#endif
        }

        /// <summary>
        /// For a custom toolbar the children and sizer are replaced before the items are removed,
        /// so no widget outlives its item.
        /// </summary>
        public override void Clear()
        {
#if WXWIDGETS
            if (Owner.ToolBarType == ToolBarType.Custom && Owner.WxWidgetsControl != null)
#else
            if (Owner.ToolBarType == ToolBarType.Custom)
#endif
            {
#if WXWIDGETS
                Owner.WxWidgetsControl.DestroyChildren();
                Owner.WxWidgetsControl.Sizer = new wx.BoxSizer(wx.Orientation.wxHORIZONTAL);
#endif
                Owner.Controls.Clear();
                Owner. ControlsAreLayouted.Clear();
            }
            base.Clear();            
        }
    }
}
