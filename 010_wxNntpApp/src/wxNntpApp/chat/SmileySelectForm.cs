/*
 * Turns the smiley picker into a borderless, transparent popup, lays its children out four per
 * row, then centres the fitted window on the mouse pointer.
 */
using System.Drawing;
using System.Windows.Forms;
using wx;

namespace wxNntpApp.chat
{
	[System.Windows.Forms.Customization.Customization(typeof(NntpApp.chat.SmileySelectForm))]
	public class SmileySelectForm : System.Windows.Forms.Customization.IBeforeCreateControl, System.Windows.Forms.Customization.ILayout
	{
		public SmileySelectForm() : base()
		{ }

		public void BeforeCreateControl(Control Control)
		{
			(Control.Controls["panel"] as System.Windows.Forms.Panel).BorderStyle = BorderStyle.None;
			Control.Controls["panel"].BackColor = Color.Transparent;
			Control.BackColor = Color.Transparent;
			(Control as Form).WXIsPopupWindow = true;
		}

		public void Layout(Control Control)
		{
			Control panelMain = Control.Controls["panel"];
			wx.Sizer sizerMain = Control.WxWidgetsControl.RootContentPane.Sizer;
			sizerMain.Add(panelMain.WxWidgetsControl, 0, SizerFlags.wxALL, 5);

			wx.Sizer sizerHorz = null;
			wx.Sizer sizerPanel = panelMain.WxWidgetsControl.Sizer;
			for (int i = 0; i < panelMain.Controls.Count; i++)
				{
				// Every fourth child starts a new horizontal row; for example, 10 children give
				// rows of 4, 4 and 2.
				int modI = i % 4;
				if (modI == 0)
					{
					sizerHorz = new BoxSizer(Orientation.wxHORIZONTAL);
					// Rows after the first get a 5-pixel top gap, and cells after the first in a
					// row get a 5-pixel left gap, so gaps fall only between items.
					if (i == 0)
						sizerPanel.Add(sizerHorz);
					else
						sizerPanel.Add(sizerHorz, 0, SizerFlags.wxTOP, 5);
					}
				panelMain.Controls[i].WxWidgetsControl.Visible = true;
				if (modI == 0)
					sizerHorz.Add(panelMain.Controls[i].WxWidgetsControl);
				else
					sizerHorz.Add(panelMain.Controls[i].WxWidgetsControl, 0, SizerFlags.wxLEFT | SizerFlags.wxEXPAND, 5);
				}

			// Fit runs before the size is read, so the half-width and half-height offsets centre
			// the fitted window on the pointer.
			Control.WxWidgetsControl.Fit();

			System.Drawing.Size size = Control.WxWidgetsControl.Size;
			Control.WxWidgetsControl.Position = new System.Drawing.Point(
					Control.MousePosition.X - size.Width / 2,
					Control.MousePosition.Y - size.Height / 2);
			}
	}
}
