/*
 * Fills the log form's existing sizer from top to bottom: a server row with connect, disconnect
 * and clear buttons, a search and filter row, the version and status boxes, and the item list,
 * which takes the remaining space.
 */
namespace wxNntpApp.nntp.zalrador
{
	using System.Windows.Forms;
	using System.Windows.Forms.Customization;
	using wx;
	
	
	[CustomizationAttribute(typeof(ZalraDor.nntp.server.ZalraDorLogForm))]
	public class ZalraDorLogForm : ILayout
	{
		#region ILayout implementataion.
		public void Layout(Control Control)
		{
			wx.Sizer boxSizer64 = Control.WxWidgetsControl.Sizer;

			wx.Sizer boxSizer7 = new BoxSizer(Orientation.wxHORIZONTAL);
			// Items in both rows are vertically centred and 10 pixels apart; the last item in each
			// row has no right border.
			boxSizer7.Add(Control.Controls["textBoxServer"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL|SizerFlags.wxRIGHT, 10);
			boxSizer7.Add(Control.Controls["buttonConnect"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL|SizerFlags.wxRIGHT, 10);
			boxSizer7.Add(Control.Controls["buttonDisconnect"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL|SizerFlags.wxRIGHT, 10);
			boxSizer7.Add(Control.Controls["buttonClear"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL);
			// Rows get left, right and top borders only, so consecutive items sit 10 pixels apart
			// without doubled gaps; only the list at the end also has a bottom border.
			boxSizer64.Add(boxSizer7, 0, SizerFlags.wxLEFT|SizerFlags.wxRIGHT|SizerFlags.wxTOP, 10);
			
			wx.Sizer boxSizer11 = new BoxSizer(Orientation.wxHORIZONTAL);
			boxSizer11.Add(Control.Controls["label1"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL|SizerFlags.wxRIGHT, 10);
			boxSizer11.Add(Control.Controls["textBoxSearch"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL|SizerFlags.wxRIGHT, 10);
			boxSizer11.Add(Control.Controls["checkBoxRPC"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL|SizerFlags.wxRIGHT, 10);
			boxSizer11.Add(Control.Controls["checkBoxErrors"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL);
			boxSizer64.Add(boxSizer11, 0, SizerFlags.wxLEFT|SizerFlags.wxRIGHT|SizerFlags.wxTOP, 10);
			
			boxSizer64.Add(Control.Controls["textBoxVersion"].WxWidgetsControl, 0, SizerFlags.wxLEFT|SizerFlags.wxRIGHT|SizerFlags.wxTOP, 10);
			// Unlike the version box, the status box expands to the full width.
			boxSizer64.Add(Control.Controls["textBoxStatus"].WxWidgetsControl, 0, SizerFlags.wxEXPAND|SizerFlags.wxLEFT|SizerFlags.wxRIGHT|SizerFlags.wxTOP, 10);
			boxSizer64.Add(Control.Controls["listBoxItems"].WxWidgetsControl,1,SizerFlags.wxEXPAND|SizerFlags.wxALL, 10);
		}
		#endregion
	}
}
