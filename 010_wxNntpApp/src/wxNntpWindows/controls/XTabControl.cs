/*
 * Backs the custom tab control with a plain wx window and paints its tab strip by hand. After the
 * control is created, its tab list is swapped for a collection that creates each tab's content
 * window and adds it to the content area's sizer. The same collection detaches content from that
 * sizer when a tab is removed. On paint, the tabs are laid out first, then the background strip is
 * drawn, then the unselected tabs. The selected tab is drawn last, so it overlaps its neighbours.
 */
using NntpApp.controls;
using System.Drawing;
using System;
using System.Windows.Forms.Customization;
using System.Windows.Forms;

namespace wxNntpWindows.controls {
	[CustomizationAttribute(typeof (NntpApp.controls.XTabControl))]
	public class XTabControl : IBeforeCreateControl, ICreateWxWidgetsControl, IAfterCreateControl, IPaint {
		/// <summary>
		/// Ties tab content to the owner's content area, so that adding or removing tabs also
		/// updates the wx sizer.
		/// </summary>
		private class TabCollection: BaseCollection<NntpApp.controls.XTabControl.Tab> {
			private NntpApp.controls.XTabControl Owner {get; set;}
			public TabCollection(NntpApp.controls.XTabControl Owner): base() {
				this.Owner = Owner;
			}
		
			/// <summary>
			/// Before the owner's wx window exists, the content is only reparented. Once it exists,
			/// the content is created, sized to the content area and laid out right away.
			/// </summary>
			public override void Add(NntpApp.controls.XTabControl.Tab Item) {
				base.Add (Item);
				Item.Content.Parent = Owner.GetContentArea();
				if (Owner.WxWidgetsControl != null) {
					// IsLayoutDone is cleared while the content is created and restored
					// afterwards, keeping the content area's layout flag as it was.
					bool isLayoutDone = Owner.GetContentArea().IsLayoutDone;
					Owner.GetContentArea().IsLayoutDone = false;
					Item.Content.CreateControl();
					Owner.GetContentArea().WxWidgetsControl.Sizer.Add(Item.Content.WxWidgetsControl, 1, wx.SizerFlags.Expand);
					// The content is sized to the content area at once, so its first layout uses
					// the real size instead of the default.
					Item.Content.WxWidgetsControl.Size = Owner.GetContentArea().WxWidgetsControl.Size;
					Owner.GetContentArea().IsLayoutDone = isLayoutDone;
					Item.Content.SetLayout();
					Item.Content.WxWidgetsControl.Layout();
				}
			}
		
			/// <summary>
			/// The content is hidden even when the tab was not in the list. It is detached from the
			/// sizer only if it was removed and the content area has a wx window.
			/// </summary>
			public override bool Remove (NntpApp.controls.XTabControl.Tab item) {
				bool ret = base.Remove(item);
				Control parent = Owner.GetContentArea();
				item.Content.Visible = false;
				if (ret && parent != null && parent.WxWidgetsControl != null) {
					parent.WxWidgetsControl.Sizer.Remove(item.Content.WxWidgetsControl);
				}
				return ret;
			}
		}
	
		public XTabControl() { }

		public void CreateWxWidgetsControl(Control Control) {
			// Creates a plain wx window, not a native tab widget, using the control's parent, id,
			// position, size and name.
			Control.WxWidgetsControl = new wx.Window(Control.WxParentContent, Control.WxWidgetsId, Control.DefaultPosition, Control.InitialSize, 65536u, Control.Name);
		}
		
		public void BeforeCreateControl(Control Control) {
			Control.RequiresMinHeight();
		}
	
		/// <summary>
		/// Existing tabs are copied out, the list is replaced, and each tab is re-added. This way
		/// tabs added before creation also go through TabCollection.Add and get their wx content.
		/// </summary>
		public void AfterCreateControl(Control Control) {
			NntpApp.controls.XTabControl control = (NntpApp.controls.XTabControl) Control;
			control.TabSelected += new EventHandler(xTabControl_TabSelected);
			System.Collections.Generic.IList<NntpApp.controls.XTabControl.Tab> tabs = control.Tabs;
			control.Tabs = new TabCollection(control);
			for (int i=0; i<tabs.Count; i++) {
				control.Tabs.Add(tabs[i]);
			}
		}

		/// <summary>
		/// Selecting a tab re-lays out the content area, when it exists, so the newly shown content
		/// gets its size.
		/// </summary>
		void xTabControl_TabSelected(object sender, EventArgs e) {
			NntpApp.controls.XTabControl control = (NntpApp.controls.XTabControl) sender;
			if (control.GetContentArea() != null && control.GetContentArea().WxWidgetsControl != null) {
				control.GetContentArea().WxWidgetsControl.Layout();
			}
		}
		
		public void Paint(Control Control, wx.DC PaintDc) {
			NntpApp.controls.XTabControl TabControl = (NntpApp.controls.XTabControl) Control;
			TabControl.LayoutTabs();
			
			// The background image is repeated across the full width, with its bottom one pixel
			// above the control's bottom edge.
			PaintHelper.DrawRepeatImage(PaintDc, NntpApp.controls.XTabControl.imgBackground, 0, Control.Height - NntpApp.controls.XTabControl.imgBackground.Height - 1, Control.Width);
			
			foreach (NntpApp.controls.XTabControl.Tab tab in TabControl.Tabs) {
				if (tab != TabControl.SelectedTab) {
					PaintTab(PaintDc, TabControl, tab);
				}
			}

			// The selected tab is painted in a second pass after all the others, so its wider
			// shape is drawn over its neighbours.
			foreach (NntpApp.controls.XTabControl.Tab tab in TabControl.Tabs) {
				if (tab == TabControl.SelectedTab) {
					PaintTab(PaintDc, TabControl, tab);
				}
			}
			
			PaintDc.Pen = wx.PenList.ThePenList.FindOrCreatePen(wx.Colour.FindOrCreateColour(Color.Gray));
		}
		
		/// <summary>
		/// Chooses selected, hover or normal images and a text colour, then draws the tab. The tab
		/// is built from a left cap, a repeated middle and a right cap, all aligned to the bottom
		/// of the rectangle. The close box and the text are drawn last.
		/// </summary>
		private void PaintTab(wx.DC PaintDc, NntpApp.controls.XTabControl TabControl, NntpApp.controls.XTabControl.Tab tab) {
			bool sel = TabControl.SelectedTab == tab;
			bool over = (!sel) && TabControl.MouseOverTab == tab;
			
			Image left;
			Image right;
			Image middle;
			Color textColor;
			
			if (sel) {
				left = NntpApp.controls.XTabControl.imgSelLeft;
				right = NntpApp.controls.XTabControl.imgSelRight;
				middle = NntpApp.controls.XTabControl.imgSelMiddle;
				textColor = Color.FromArgb(0, 0, 0);
			} else if (over) {
				left = NntpApp.controls.XTabControl.imgOverLeft;
				right = NntpApp.controls.XTabControl.imgOverRight;
				middle = NntpApp.controls.XTabControl.imgOverMiddle;
				textColor = Color.FromArgb(0, 0, 50);
			} else {
				left = NntpApp.controls.XTabControl.imgLeft;
				right = NntpApp.controls.XTabControl.imgRight;
				middle = NntpApp.controls.XTabControl.imgMiddle;
				textColor = Color.FromArgb(102, 102, 102);
			}
			
			Image imgClose = sel ? NntpApp.controls.XTabControl.imgSelClose : NntpApp.controls.XTabControl.imgNormClose;
			// Hovering over this tab's close box overrides the selected or normal close image.
			if (TabControl.OverClose && TabControl.MouseOverTab == tab) {
				imgClose = NntpApp.controls.XTabControl.imgOverClose;
			}
			
			Rectangle drawTab = new Rectangle(tab.Bounds.Left, tab.Bounds.Top - 1,
			                                  tab.Bounds.Width, tab.Bounds.Height);
			// A selected tab is widened to cover its neighbours' edges. For Bounds left 100 and
			// width 150 on a tab that is not first, left2 is -1, so it draws from 99 with width
			// 153. The first tab instead moves 1 right and grows by 1.
			if (sel) {
				// draw tab above
				int left2 = -1;
				if (TabControl.Tabs.Count > 0 && tab == TabControl.Tabs[0]) {
					left2 = 1;
				}
				drawTab = new Rectangle(drawTab.Left + left2, drawTab.Top,
				                        drawTab.Width + 2 - left2, drawTab.Height);
			}
			PaintDc.DrawBitmap(ImageHelper.ConvertToBitmap(left), drawTab.Left, drawTab.Bottom - left.Height, true);
			// The middle part is inset 3 pixels from each side, between the caps.
			PaintHelper.DrawRepeatImage(PaintDc, middle, drawTab.Left + 3, drawTab.Bottom - middle.Height, drawTab.Width-6);
			PaintDc.DrawBitmap(ImageHelper.ConvertToBitmap(right), drawTab.Right - right.Width, drawTab.Bottom- right.Height, true);
			
			// The close image sits 20 pixels from the tab's right edge and 8 below the drawn top.
			// Its rectangle is stored on the tab.
			int closeTop = drawTab.Top + 8; 
			int closeLeft = tab.Bounds.Right - 20; 
			tab.BoundsCloseBox = new Rectangle(closeLeft, closeTop, imgClose.Width, imgClose.Height);
			tab.BoundsCloseBox.Inflate(7, 7);
			PaintDc.DrawBitmap(ImageHelper.ConvertToBitmap(imgClose), closeLeft, closeTop, true);
			
			// A tab image pushes the text 18 pixels right. For a drawn right edge of 250 and
			// Bounds left 100 with an image, textLeft is 123 and the text width is 250 - 123 - 24
			// = 103.
			int textLeft = tab.Bounds.Left + 5;
			int textTop = drawTab.Top + 7;
			if (tab.Image != null) {
				PaintDc.DrawBitmap(ImageHelper.ConvertToBitmap(tab.Image), textLeft, textTop, true);
				textLeft += 18;
			}

			int textWidth = drawTab.Right - textLeft - 24;
			if (sel)
				textWidth -= 2;
			string text = tab.Text;
			if (text == null)
				text = String.Empty;
			// The text is cut to fit the width, ending in "..", after a null text has been treated
			// as empty.
			text = PaintHelper.ShortenText(PaintDc, textWidth, text, "..", true);
			PaintDc.TextForeground = wx.Colour.FindOrCreateColour(textColor);
			PaintDc.DrawText(text, textLeft, textTop);
		}
		
		/// <summary>
		/// Splits the width minus 10 evenly over the tabs, capped at MaxWidthPerTab, and places
		/// them in a 30-pixel row at the bottom. For a width of 610 and 4 tabs, each tab is 150
		/// wide; with a cap of 120 they start at 0, 120, 240 and 360.
		/// </summary>
		private void LayoutTabs(NntpApp.controls.XTabControl Control) {
			int width = Control.Width - 10;
			// Dividing by 1 when there are no tabs avoids a division by zero.
			double widthInclRest = (double) width / (Control.Tabs.Count > 0 ? Control.Tabs.Count : 1);
			if (widthInclRest > Control.MaxWidthPerTab) {
				widthInclRest = Control.MaxWidthPerTab;
			}

			int top = Control.Height - 30;
			double left = 0;
			foreach (NntpApp.controls.XTabControl.Tab tab in Control.Tabs) {
				tab.Bounds = new Rectangle(
				                           (int)left,
				                           top,
				                           (int)widthInclRest,
				                           30
				                           );
				left += widthInclRest;	
			}
		}
	}
}
