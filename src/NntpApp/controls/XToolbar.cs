using System;
using System.Collections.Generic;
using System.Windows.Forms;
#if WXWIDGETS
using System.Windows.Forms.Customization;
#endif
using NntpApp.util;

namespace NntpApp.controls
{
	/// <summary>
	/// Toolbar that is either a native wx toolbar or a custom panel of link and image-link
	/// controls, chosen by ToolBarType before the native control is created.
	/// </summary>
	public class XToolbar : XToolbarBase
	{
		private EventHandler load;
        public event EventHandler Load
        {
            add
            {
                load += value;
            }
            remove
            {
                load -= value;
            }
        }

		/// <summary>
		/// Snapshot of Style and Checked per item, compared by Invalidate to decide whether a
		/// rebuild is needed.
		/// </summary>
		private List<XToolbarItem> oldItems;

		public int ImageTextSpacing { get; set; }

		public bool WXSmartFitFormAfterClick { get; set; }

		private readonly List<Control> _ControlsAreLayouted = new List<Control> ();

		public XToolbar ()
			: base ()
		{
			WXSmartFitFormAfterClick = false;
			ToolBarType = ToolBarType.Custom;
#if WXWIDGETS
			WxWidgetsToolBarStyle = wx.ToolBar.wxTB_FLAT |
			                        wx.ToolBar.wxTB_HORIZONTAL |
			                        wx.ToolBar.wxTB_TEXT;
#endif

			ImageTextSpacing = 3;
			
#if WXWIDGETS
			if (Customization == null)
			{
				Customization = new wxNntpWindows.controls.Customization.XToolbar();
			}
#endif
		}

#if WXWIDGETS
		public wx.ToolBar WxWidgetsToolBar
		{
			get
			{
				return WxWidgetsControl as wx.ToolBar;
			}
		}
#endif

		public List<Control> ControlsAreLayouted
		{
			get
			{
				return _ControlsAreLayouted;
			}
		}

#if WXWIDGETS
		public UInt32 WxWidgetsToolBarStyle { get; set; }
#endif

		public ToolBarType ToolBarType { get; set; }

		public override void CreateItemCollection()
		{
			items = new XToolBarItemCollection(this);
		}

		public int GetPreferredWidth()
		{
#if WXWIDGETS
			return 0;
#else
			// the custom layout's width: its items side by side (as OnLayout places them) and the margins
			int width = MarginLeft + MarginRight;
			foreach (Control control in Controls)
			{
				if (control.Visible)
				{
					width += control.GetPreferredSize(System.Drawing.Size.Empty).Width + ItemSpacing;
				}
			}
			return width;
#endif
		}

		public void SetDefaultStyle(XToolbarStyle TheDefaultStyle)
		{
			DefaultStyle = TheDefaultStyle;
		}

		/// <summary>
		/// Clone copies only Style, so Checked in the snapshot is always false; a checked item
		/// therefore always differs from its snapshot.
		/// </summary>
		private void RememberItems()
		{
			List<XToolbarItem> newItems = new List<XToolbarItem>();
			foreach (var item in Items)
			{
				newItems.Add(item.Clone());
			}
			oldItems = newItems;
		}

		/// <summary>
		/// Returns early before the native control exists; oldItems is set in CreateControl, so
		/// this must not run its comparison before that.
		/// </summary>
#if WXWIDGETS
		public override void Invalidate()
#else
		public new void Invalidate()
#endif
		{
#if WXWIDGETS
			if (WxWidgetsControl == null)
#else
			if (oldItems == null)
#endif
			{
				return;
			}

			// A changed item count alone triggers a rebuild; otherwise items are compared position
			// by position on Style and Checked only.
			bool neeedUpdate = (oldItems.Count != Items.Count);
			if (!neeedUpdate)
			{
				for (int i = 0; i < Items.Count; i++)
				{
					XToolbarItem newItem = Items[i];
					XToolbarItem oldItem = oldItems[i];
					if (newItem.Style != oldItem.Style ||
					    newItem.Checked != oldItem.Checked)
					{
						neeedUpdate = true;
						break;
					}
				}
			}

			if (neeedUpdate)
			{
				// The snapshot is taken before the deferred rebuild so repeated Invalidate calls
				// in the meantime do not queue more rebuilds for the same change.
				RememberItems();
				ThreadUtilWindows.RunAsynchronously(delegate()
				                                    {
				                                    	DoInvalidate();
				                                    });
			}
		}

		/// <summary>
		/// Native toolbar: only toggle states are pushed. Custom: every child is destroyed and the
		/// whole panel is recreated and laid out again.
		/// </summary>
		private void DoInvalidate()
		{
			switch (this.ToolBarType)
			{
				case NntpApp.controls.ToolBarType.WxWidgetsToolbar:
#if WXWIDGETS
				{
					// WxWidgets Toolbar
					if (WxWidgetsToolBar != null)
					{
						for (int i = 0; i < Items.Count; i++)
						{
							if ((Items[i].Style == XToolbarStyle.Check) ||
							    (Items[i].Style == XToolbarStyle.Config))
							{
								WxWidgetsToolBar.ToggleTool(Items[i].WxWidgetsID, Items[i].Checked);
							}
						}
					}

					break;
				}
#endif
				case NntpApp.controls.ToolBarType.Custom:
				{
					// Custom Toolbar
#if WXWIDGETS
					if (this.WxWidgetsControl != null && this.ToolBarType == NntpApp.controls.ToolBarType.Custom)
#else
					if (IsHandleCreated)
#endif
					{
						foreach (XToolbarItem item in Items)
						{
							// Reset so CreateItem, which skips created items, builds every item
							// again in InitialSetProperties.
							item.IsCreated = false;
						}
#if WXWIDGETS
						foreach (Control control in Controls)
						{
							control.DestroyWxControl();
						}
#endif

						Controls.Clear();

						// The false argument detaches sizer entries without deleting windows; the
						// children were already destroyed above.
#if WXWIDGETS
						this.WxWidgetsControl.Sizer.Clear(false);
#endif
						ControlsAreLayouted.Clear();
#if WXWIDGETS
						IsLayoutDone = false;
						InitialSetProperties();
						InitialCreateChildControls();
						InitialLayout();
						InitialLayoutChildren();
						WXSizeMightHaveChanged();
						WxWidgetsControl.Refresh();
#else
						foreach (XToolbarItem item in Items)
						{
							CreateItem(item);
						}
						PerformLayout();
#endif
					}

					break;
				}
			}

			RememberItems();
		}

		protected override void OnResize(EventArgs E)
		{
#if WXWIDGETS
			if (CanWxWidgetsControlBeUsed)
			{
				WxWidgetsControl.Layout();
			}
#endif
			base.OnResize(E);
		}

		/// <summary>
		/// A second call does nothing once the native control exists; Load fires only when creation
		/// actually succeeded.
		/// </summary>
#if WXWIDGETS
		public override void CreateControl()
		{
			if (IsWxWidgetControlCreated)
			{
				return;
			}
			base.CreateControl();

			RememberItems();
			
			if (IsWxWidgetControlCreated)
			{
				if (load != null)
				{
					load(this, EventArgs.Empty);
				}
			}
		}
#else
		/// <summary>
		/// Builds the item controls once the control is created; Load fires afterwards.
		/// </summary>
		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			foreach (XToolbarItem item in Items)
			{
				CreateItem(item);
			}
			RememberItems();
			if (load != null)
			{
				load(this, EventArgs.Empty);
			}
		}
#endif

#if WXWIDGETS
		protected override void InitialCreateWxWidgetsControl()
		{
			switch (ToolBarType)
			{
				case ToolBarType.WxWidgetsToolbar:
					// The native toolbar is parented to the top-level control, because
					// InitialSetProperties attaches it to a frame.
					WxWidgetsControl = new wx.ToolBar(TopLevelControl.WxWidgetsControl, WxWidgetsId, DefaultPosition, DefaultSize, WxWidgetsToolBarStyle);
					break;
				case ToolBarType.Custom:
					{
						RequiresMinHeight();
						WxWidgetsControl = new wx.Panel(WxParentContent, WxWidgetsId, DefaultPosition, DefaultSize, 0, InitialName);
						// Custom items are laid out left to right by this horizontal sizer.
						WxWidgetsControl.Sizer = new wx.BoxSizer(wx.Orientation.wxHORIZONTAL);
						break;
					}
			}
		}

		protected override void InitialAfterCreateWxWidgetsControl()
		{
			if ((ToolBarType == ToolBarType.Custom) && (WxWidgetsControl != null))
			{
				// The custom panel starts hidden.
				WxWidgetsControl.Visible = false;
			}

			if (Customization is IAfterCreateWxWidgetsControl)
			{
				(Customization as IAfterCreateWxWidgetsControl).AfterCreateWxWidgetsControl(this);
			}
		}

		protected override void InitialSetProperties()
		{
			for (int i = 0; i < Items.Count; i++)
			{
				CreateItem(Items[i]);
			}

			switch (ToolBarType)
			{
				case ToolBarType.WxWidgetsToolbar:
					{
						if (TopLevelControl.WxWidgetsControl is wx.Frame)
						{
							(TopLevelControl.WxWidgetsControl as wx.Frame).ToolBar = WxWidgetsToolBar;
							WxWidgetsToolBar.Realize();
						}
						break;
					}
				case ToolBarType.Custom:
					{
						base.InitialSetProperties();
						break;
					}
			}
		}

		protected override void InitialApplyEvents()
		{
			if (ToolBarType == ToolBarType.Custom)
			{
				RegisterEvent("Resize");
			}
		}
#else
		/// <summary>
		/// Custom items are laid out left to right, each centred vertically.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			int x = MarginLeft;
			foreach (Control control in Controls)
			{
				if (!control.Visible)
				{
					continue;
				}
				System.Drawing.Size size = control.GetPreferredSize(System.Drawing.Size.Empty);
				control.SetBounds(x, Math.Max(0, (Height - size.Height) / 2), size.Width, size.Height);
				x += size.Width + ItemSpacing;
			}
		}
#endif

		/// <summary>
		/// Idempotent per item through IsCreated.
		/// </summary>
		public void CreateItem(XToolbarItem Item)
		{
			if (Item.IsCreated)
			{
				return;
			}

			string itemText = Item.Text;
			if (itemText != null)
			{
				// Doubling ampersands shows them literally instead of turning the next letter into
				// a keyboard accelerator.
				itemText = itemText.Replace("&", "&&"); // no accelerators
			}
			switch (ToolBarType)
			{
				case ToolBarType.WxWidgetsToolbar:
#if WXWIDGETS
					{
						switch (Item.Style)
						{
							case XToolbarStyle.Config:
								// Config items become radio tools and Check items check tools; the
								// same bitmap is used for normal and disabled images.
								Item.WxWidegtsTool = WxWidgetsToolBar.AddRadioTool(Item.WxWidgetsID, itemText, ImageHelper.ConvertToBitmap(Item.Image), ImageHelper.ConvertToBitmap(Item.Image), string.Empty, string.Empty);
								if (Item.Checked)
								{
									WxWidgetsToolBar.ToggleTool(Item.WxWidgetsID, true);
								}
								break;
							case XToolbarStyle.Check:
								Item.WxWidegtsTool = WxWidgetsToolBar.AddCheckTool(Item.WxWidgetsID, itemText, ImageHelper.ConvertToBitmap(Item.Image), ImageHelper.ConvertToBitmap(Item.Image), string.Empty, string.Empty);
								if (Item.Checked)
								{
									WxWidgetsToolBar.ToggleTool(Item.WxWidgetsID, true);
								}
								break;
							default:
								Item.WxWidegtsTool = WxWidgetsToolBar.AddTool(Item.WxWidgetsID, itemText, ImageHelper.ConvertToBitmap(Item.Image), ImageHelper.ConvertToBitmap(Item.Image), wx.ItemKind.wxITEM_NORMAL, string.Empty, string.Empty, null);
								break;
						}

						if (Item.Click != null)
                        {
                        	    // Clicks are routed by tool ID to
                        	    // Handle_EVT_CLICK_WXWIDGETSTOOLBAR, which searches Items for the
                        	    // matching WxWidgetsID.
                        	    WxWidgetsControl.EVT_MENU(Item.WxWidgetsID, Handle_EVT_CLICK_WXWIDGETSTOOLBAR);
                        }
                        Item.IsCreated = true;
						break;
					}
#endif
				case ToolBarType.Custom:
					{
						if (Item.BeginGroup)
						{
							// A separator line goes before the item's own control.
							Controls.Add(new Line());
						}
						XToolbarStyle s = Item.Style;
						// A Link with an image is built as an image link; its underline behaviour
						// still follows the original Link style.
						if (s == XToolbarStyle.Link && Item.Image != null)
						{
							s = XToolbarStyle.ImageLeft;
						}
						switch (s)
						{
							case XToolbarStyle.ImageTop:
							case XToolbarStyle.ImageLeft:
							case XToolbarStyle.ImageRight:
								ImageLinkLabel ill = new ImageLinkLabel();
								ill.HoverImage = Item.HoverImage;
								ill.Image = Item.Image;
								ill.Text = itemText;
								ill.TextAlign = Item.TextAlign;
#if WXWIDGETS
								ill.WXTooltipText = Item.ToolTipText;
#endif
								ill.LinkBehavior = (Item.Style == XToolbarStyle.Link) ? System.Windows.Forms.LinkBehavior.HoverUnderline : System.Windows.Forms.LinkBehavior.NeverUnderline;
								ill.Visible = Item.Visible;
								ill.Enabled = Item.Enabled;
								ill.Checked = Item.Checked;
								switch (Item.Style)
								{
									case XToolbarStyle.ImageLeft:
										ill.ImagePosition = System.Windows.Forms.ImagePosition.Left;
										break;
									case XToolbarStyle.ImageRight:
										ill.ImagePosition = System.Windows.Forms.ImagePosition.Right;
										break;
									case XToolbarStyle.ImageTop:
										ill.ImagePosition = System.Windows.Forms.ImagePosition.Top;
										break;
								}
								// Transparent means keep the control's default text colour.
								if (Item.Color != System.Drawing.Color.Transparent)
								{
									ill.TextColor = Item.Color;
								}
								if (Item.Click != null)
								{
									ill.Click += Item.Click;
								}
								Item.Control = ill;
								Controls.Add(ill);
								break;
							case XToolbarStyle.Link:
								LinkLabel ll = new LinkLabel();
								ll.Text = itemText;
#if WXWIDGETS
								ll.WXTooltipText = Item.ToolTipText;
#endif
								ll.Visible = Item.Visible;
								ll.Enabled = Item.Enabled;
#if WXWIDGETS
								ll.WXTooltipText = Item.ToolTipText;
#endif
								// The item is stored on the link so the shared handler below can
								// find it without capturing the loop variable.
								ll.Links[0].LinkData = Item;
								ll.LinkClicked += delegate(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs args)
								{
									XToolbarItem item = args.Link.LinkData as XToolbarItem;
									item.OnClick();
								};
								Item.Control = ll;
								Controls.Add(ll);
								break;
						}
						Item.IsCreated = true;

						// Forces the next layout pass to include the new control.
#if WXWIDGETS
						IsLayoutDone = false;
#endif

						break;
					}
			}
		}

#if WXWIDGETS
		private void Handle_EVT_CLICK_WXWIDGETSTOOLBAR(object sender, wx.Event e)
		{
			for (int i = 0; i < Items.Count; i++)
			{
				if (Items[i].WxWidgetsID == e.ID)
				{
					Items[i].OnClick();
					break;
				}
			}
			if (WXSmartFitFormAfterClick)
			{
				TopLevelForm.WxWidgetsControl.SmartFit(true);
			}
		}
#endif
	}
}
