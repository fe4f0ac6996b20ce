using System;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.util;

namespace NntpApp.controls
{
    /// <summary>
    /// One toolbar entry; after creation its Control or WxWidegtsTool holds the built widget.
    /// </summary>
    public class XToolbarItem
    {
        public string Name;
        public string Text;
        public string ToolTipText;
        public System.Drawing.Image Image;
        public XToolbarStyle Style = XToolbarStyle.ImageLeft;
        public ContentAlignment TextAlign = ContentAlignment.TopLeft;
        public Rectangle Bounds = Rectangle.Empty;
        public bool Visible = true;
        public EventHandler Click;
        public System.Drawing.Image HoverImage;
        public XResource Resources;
        public System.Drawing.Image DisabledImage;
        public System.Drawing.Color Color = System.Drawing.Color.Transparent;

        private bool _Checked;

        public bool BeginGroup = false;
        public int OffsetX;
        public int OffsetY;
        private bool _Enabled = true;

        public XToolbarItem()
        {
#if WXWIDGETS
            // Each item gets its own wx ID, which is how native toolbar clicks are matched back to
            // items.
            WxWidgetsID = wx.Window.UniqueID;
#endif
            Checked = false;
        }

        /// <summary>
        /// Setting this also updates an already built image link, but not a native tool; Invalidate
        /// handles that case.
        /// </summary>
        public bool Checked
        {
            get
            {
                return _Checked;
            }
            set
            {
                _Checked = value;
                if (Control != null)
                {
                    if (Control is ImageLinkLabel)
                    {
                        (Control as ImageLinkLabel).Checked = value;
                    }
                }
            }
        }

        public bool Enabled
        {
            get
            {
                return _Enabled;
            }
            set
            {
                _Enabled = value;
                if (Control != null)
                {
                    Control.Enabled = value;
                }
            }
        }

#if WXWIDGETS
        public wx.ToolBarTool WxWidegtsTool { get; set; }

        public int WxWidgetsID { get; set; }
#endif

        public bool IsCreated { get; set; }

        public System.Windows.Forms.Control Control { get; set; }

        /// <summary>
        /// Copies only Style; enough for the change check in XToolbar, not a full copy.
        /// </summary>
        public  XToolbarItem Clone()
        {
            XToolbarItem item = new XToolbarItem();
            item.Style = this.Style;
            return item;
        }

        public void OnClick()
        {
            if (Click != null)
            {
                Click(this, EventArgs.Empty);
            }
        }

        public override  string ToString()
        {
            return string.Format("[XToolbarItem: Text={0}, Style={1}]", Text, Style);
        }
    }
}
