/*
 * Prepares the generic table before creation: it lets the vertical scroll bar be sized and placed,
 * grows the row height to fit the font, and switches the header and layer text to small system
 * fonts. After creation, mouse-wheel and right-button-up events from the inner panel are passed on
 * to the table, and Layout stretches that panel over the table's sizer.
 */
using System.Windows.Forms;
using wx;

namespace wxNntpApp.controls
{
	[System.Windows.Forms.Customization.Customization(typeof(NntpApp.controls.Table<>))]
	public class TableCustomization : System.Windows.Forms.Customization.IBeforeCreateControl, System.Windows.Forms.Customization.IAfterCreateControl, System.Windows.Forms.Customization.ILayout
	{
		public TableCustomization()
			: base()
		{
		}

		public void BeforeCreateControl(Control Control)
			{
			Control.Controls["panel"].Controls["vScrollBar"].WxCanSetSize = true;
			Control.Controls["panel"].Controls["vScrollBar"].WxCanSetLocation = true;

			// Adapt item height to font
			NntpApp.controls.TableBase table = Control as NntpApp.controls.TableBase;
			// Row height is only ever raised. With a 13-pixel font, an ItemHeight of 14 becomes 16
			// and SelectionHeight becomes 15, while an ItemHeight of 20 is left as it is.
			int heightFont = Control.Font.Height + 3;
			if (heightFont > table.ItemHeight)
			{
				table.ItemHeight = heightFont;
				table.SelectionHeight = Control.Font.Height + 2;
			}

			Control.Font = Control.DefaultFont;

			System.Drawing.Font justCreated = new System.Drawing.Font(new wx.Font(wxOSXSystemFont.wxOSX_SYSTEM_FONT_SMALL));
			(Control as NntpApp.controls.TableBase).HeaderFont = justCreated;

			justCreated = new System.Drawing.Font(new wx.Font(wxOSXSystemFont.wxOSX_SYSTEM_FONT_SMALL_BOLD));
			(Control as NntpApp.controls.TableBase).LayerFont = justCreated;
			}

		public void AfterCreateControl(Control Control)
			{
			Control.Controls["panel"].WxWidgetsControl.EVT_MOUSEWHEEL(delegate(object sender, Event e)
				{
				Control.WxWidgetsControl.ProcessWindowEvent(e);
				});
			Control.Controls["panel"].WxWidgetsControl.EVT_RIGHT_UP(delegate(object sender, Event e)
				{
				e.Skip();
				Control.WxWidgetsControl.ProcessWindowEvent(e);
				});
			}

		public void Layout(Control Control)
			{
			wx.Sizer sizerP = Control.WxWidgetsControl.Sizer;
			sizerP.Add(Control.Controls["panel"].WxWidgetsControl, 1, SizerFlags.wxEXPAND, 0);
			}
	}
}
