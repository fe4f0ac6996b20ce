/*
 * Shows tab strip behaviour for the app's tab control. After creation, AfterCreateControl swaps
 * the tab list for a collection that keeps each tab's content widget in the shared content area's
 * sizer. It then re-adds existing tabs so they go through that path. It also relayouts the content
 * area whenever a tab is selected. Paint lays out the tabs, draws a repeated background strip, and
 * draws every tab with PaintTab. The selected tab goes last so it sits on top.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using NntpApp.controls;
using wx;
using System.Drawing;
using Control = System.Windows.Forms.Control;

namespace wxNntpWindows.controls
{
    [Customization(typeof(NntpApp.controls.XTabControl))]
    public class XTabControl : IBeforeCreateControl, ICreateWxWidgetsControl, IPaint, IAfterCreateControl
    {
        public void CreateWxWidgetsControl(Control Control)
        {
            Control.WxWidgetsControl = new wx.Window(
                Control.WxParent, Control.WxWidgetsId, System.Windows.Forms.Control.DefaultPosition, Control.InitialSize,
                    0x00010000, Control.Name
                );
        }

        public void BeforeCreateControl(Control Control)
        {
            // Only the minimum height is requested; the width can stretch.
            Control.RequiresMinHeight();
        }

        public void AfterCreateControl(Control Control)
        {
            NntpApp.controls.XTabControl cntrl = (NntpApp.controls.XTabControl)Control;
            // Subscribing here, after the control exists, means the content area can be laid out
            // by the time a selection event fires.
            cntrl.TabSelected += xTabControl_TabSelected;
            System.Collections.Generic.IList<NntpApp.controls.XTabControl.Tab> oldTabs = cntrl.Tabs;
            // Tabs added before this point went into the original list. Copying them into the new
            // TabCollection gives each one its content parent, widget and sizer entry.
            cntrl.Tabs = new TabCollection(cntrl);
            for (int i = 0; i < oldTabs.Count; i++)
            {
                cntrl.Tabs.Add(oldTabs[i]);
            }
        }

        private void xTabControl_TabSelected(object sender, EventArgs e)
        {
            NntpApp.controls.XTabControl xTabControl = (NntpApp.controls.XTabControl)sender;
            // GetContentArea is checked for null and for a missing widget, since a selection can
            // happen before the content area has a wx widget.
            if (xTabControl.GetContentArea() != null && xTabControl.GetContentArea().WxWidgetsControl != null)
            {
                xTabControl.GetContentArea().WxWidgetsControl.Layout();
            }
        }

        /// <summary>
        /// Wraps the tab list so adding or removing a tab also updates the owner's content area.
        /// Tab content is parented there and added to or removed from its sizer.
        /// </summary>
        private class TabCollection : BaseCollection<NntpApp.controls.XTabControl.Tab>
        {
            public TabCollection(NntpApp.controls.XTabControl Owner)
            {
                _Owner = Owner;
            }

            private NntpApp.controls.XTabControl _Owner;
            private NntpApp.controls.XTabControl Owner
            {
                get
                {
                    return _Owner;
                }
            }

            /// <summary>
            /// Content is always reparented to the content area. Widget creation and sizer work
            /// happen only once the owner has a wx widget. Before that point, AfterCreateControl's
            /// re-adding loop is what brings the tab in.
            /// </summary>
            public override void Add(NntpApp.controls.XTabControl.Tab Item)
            {
                base.Add(Item);
                Item.Content.Parent = Owner.GetContentArea();
                if (Owner.WxWidgetsControl != null)
                {
                    bool isLayoutDone = Owner.GetContentArea().IsLayoutDone;
                    // Layout is marked not done while the content widget is created and sized. The
                    // saved value is restored afterwards, so the content area's earlier layout
                    // state is kept.
                    Owner.GetContentArea().IsLayoutDone = false;
                    Item.Content.CreateControl();

                    Owner.GetContentArea().WxWidgetsControl.Sizer
                        .Add(Item.Content.WxWidgetsControl, 1, SizerFlags.wxEXPAND);
                    // The new content starts at the content area's current size instead of waiting
                    // for the next sizer pass.
                    Item.Content.WxWidgetsControl.Size = Owner.GetContentArea().WxWidgetsControl.Size;

                    Owner.GetContentArea().IsLayoutDone = isLayoutDone;

                    // Runs the content's own layout only after it is in the sizer and sized.
                    Item.Content.SetLayout();
                }
            }

            public override bool Remove(NntpApp.controls.XTabControl.Tab item)
            {
                bool result = base.Remove(item);
                Control content = Owner.GetContentArea();
                // The content is hidden even when the tab was not in the list. It is removed from
                // the sizer only when base.Remove succeeded and the content area has a widget.
                item.Content.Visible = false;
                if (result && content != null && content.WxWidgetsControl != null)
                {
                    content.WxWidgetsControl.Sizer.Remove(item.Content.WxWidgetsControl);
                }
                return result;
            }
        }

        public void Paint(Control Control, DC PaintDc)
        {
            NntpApp.controls.XTabControl tabControl = (NntpApp.controls.XTabControl)Control;
            // Tab bounds are recomputed on every paint, so PaintTab always works from positions
            // that match the current size.
            tabControl.LayoutTabs();

            // draw background
            PaintHelper.DrawRepeatImage(PaintDc, NntpApp.controls.XTabControl.imgBackground, 0, tabControl.Height - NntpApp.controls.XTabControl.imgBackground.Height - 1, tabControl.Width);

            // draw tabs
            foreach (NntpApp.controls.XTabControl.Tab tab in tabControl.Tabs)
            {
                if (tab != tabControl.SelectedTab)
                {
                    PaintTab(PaintDc, tabControl, tab);
                }
            }

            foreach (NntpApp.controls.XTabControl.Tab tab in tabControl.Tabs)
            {
                if (tab == tabControl.SelectedTab)
                {
                    PaintTab(PaintDc, tabControl, tab);
                }
            }

            PaintDc.Pen = PenList.ThePenList.FindOrCreatePen(Colour.FindOrCreateColour(Color.Gray));
        }

        /// <summary>
        /// Draws one tab with three images chosen by state: a left cap, a repeated middle and a
        /// right cap. States are selected, mouse-over when not selected, and normal. It then draws
        /// the close image, an optional icon and the tab text shortened to fit. This also stores
        /// the close-box rectangle on the tab.
        /// </summary>
        private void PaintTab(DC PaintDc, NntpApp.controls.XTabControl TabControl, NntpApp.controls.XTabControl.Tab tab)
        {
            bool selected = TabControl.SelectedTab == tab;
            // A selected tab never counts as hovered, so its selected look wins.
            bool mouseIsOver = !selected && TabControl.MouseOverTab == tab;

            System.Drawing.Image imgRand, imgRand2, imgMid;
            Color tabColor;

            // pick images
            if (selected)
            {
                imgRand = NntpApp.controls.XTabControl.imgSelLeft;
                imgRand2 = NntpApp.controls.XTabControl.imgSelRight;
                imgMid = NntpApp.controls.XTabControl.imgSelMiddle;
                tabColor = Color.FromArgb(0, 0, 0);
            }
            else if (mouseIsOver)
            {
                imgRand = NntpApp.controls.XTabControl.imgOverLeft;
                imgRand2 = NntpApp.controls.XTabControl.imgOverRight;
                imgMid = NntpApp.controls.XTabControl.imgOverMiddle;
                tabColor = Color.FromArgb(0, 0, 50);
            }
            else
            {
                imgRand = NntpApp.controls.XTabControl.imgLeft;
                imgRand2 = NntpApp.controls.XTabControl.imgRight;
                imgMid = NntpApp.controls.XTabControl.imgMiddle;
                tabColor = Color.FromArgb(102, 102, 102);
            }

            System.Drawing.Image closeImage = (selected ? NntpApp.controls.XTabControl.imgSelClose : NntpApp.controls.XTabControl.imgNormClose);
            // The hover close image replaces the others only for the tab under the mouse, and only
            // when the pointer is over the close area.
            if (TabControl.OverClose && TabControl.MouseOverTab == tab)
            {
                closeImage = NntpApp.controls.XTabControl.imgOverClose;
            }

            // Drawing bounds are raised 1 pixel above the tab's layout bounds.
            System.Drawing.Rectangle boundsText = new System.Drawing.Rectangle
                (tab.Bounds.Left, tab.Bounds.Top - 1, tab.Bounds.Width, tab.Bounds.Height);

            if (selected)
            {
                // The selected tab widens. Most tabs shift 1 pixel left and grow by 3, for example
                // Left 100 Width 80 becomes Left 99 Width 83. The first tab shifts 1 pixel right
                // and grows by 1 so it does not go past the strip's left edge.
                int offsetX = -1;
                if (TabControl.Tabs.Count > 0 && tab == TabControl.Tabs[0])
                {
                    offsetX = 1;
                }
                boundsText = new System.Drawing.Rectangle(
                    boundsText.Left + offsetX, boundsText.Top, boundsText.Width + 2 - offsetX, boundsText.Height
                );
            }

            PaintDc.DrawBitmap(ImageHelper.ConvertToBitmap(imgRand),
                boundsText.Left,
                boundsText.Bottom - imgRand.Height);

            // The middle image is tiled between the caps, starting 3 pixels in and covering the
            // width minus 6.
            PaintHelper.DrawRepeatImage(PaintDc, imgMid,
                boundsText.Left + 3, boundsText.Bottom - imgMid.Height,
                boundsText.Width - 6);

            PaintDc.DrawBitmap(ImageHelper.ConvertToBitmap(imgRand2),
                boundsText.Right - imgRand2.Width,
                boundsText.Bottom - imgRand2.Height);

            int closeTop = boundsText.Top + 8;
            // The close image is placed from the layout bounds, not the widened drawing bounds, so
            // it stays 20 pixels from the tab's right edge in every state.
            int closeLeft = tab.Bounds.Right - 20;
            tab.BoundsCloseBox = new System.Drawing.Rectangle(closeLeft, closeTop, closeImage.Width, closeImage.Height);
            tab.BoundsCloseBox.Inflate(7, 7);

            PaintDc.DrawBitmap(ImageHelper.ConvertToBitmap(closeImage), closeLeft, closeTop);

            // Text starts 5 pixels inside the tab and moves 18 pixels further right when the tab
            // has an icon.
            int textLeft = tab.Bounds.Left + 5;
            int textTop = boundsText.Top + 7;
            if (tab.Image != null)
            {
                PaintDc.DrawBitmap(ImageHelper.ConvertToBitmap(tab.Image), textLeft, textTop);
                textLeft += 18;
            }

            // This leaves room for the close box on the right. For a 100-pixel unselected tab at
            // Left 0 with an icon, textLeft = 23 and maxTextWidth = 100 - 23 - 24 = 53.
            int maxTextWidth = boundsText.Right - textLeft - 24;
            if (selected)
            {
                maxTextWidth -= 2;
            }
            string text = tab.Text;
            // A null tab title is treated as empty so the shortening and drawing calls always get
            // a string.
            if (text == null)
            {
                text = string.Empty;
            }
            text = PaintHelper.ShortenText
                (PaintDc, maxTextWidth, text, "..", true);

            PaintDc.TextForeground = Colour.FindOrCreateColour(tabColor);
            PaintDc.DrawText(text, textLeft, textTop);
        }

        private void LayoutTabs(NntpApp.controls.XTabControl Control)
        {
            int width = Control.Width - 10;
            double tabWidth = (double)width / (Control.Tabs.Count > 0 ? Control.Tabs.Count : 1);

            if (tabWidth > Control.MaxWidthPerTab)
            {
                tabWidth = Control.MaxWidthPerTab;
            }

            int tabY = Control.Height - 30;
            double tabX = 00;
            foreach (NntpApp.controls.XTabControl.Tab tab in Control.Tabs)
            {
                tab.Bounds = new System.Drawing.Rectangle((int)tabX, tabY, (int)tabWidth, 30);
                tabX += tabWidth;
            }
        }
    }
}
