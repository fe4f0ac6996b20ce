/*
 * Stacks the uploader text box, the list panel and a right-aligned row of delete and cancel
 * buttons in the root pane's sizer with 10-pixel margins, then fits the window to that content.
 */
using System.Windows.Forms;
using wx;

namespace wxNntpApp.forms
{
	[System.Windows.Forms.Customization.Customization(typeof(NntpApp.forms.DeleteGarnefensForm))]
	public class DeleteGarnefensFormCustomization : System.Windows.Forms.Customization.ILayout
	{
		public DeleteGarnefensFormCustomization()
			{ }

		public void Layout(Control Control)
			{
			wx.Sizer sizerWin = Control.WxWidgetsControl.RootContentPane.Sizer;
			sizerWin.Add(Control.Controls["textBoxUploader"].WxWidgetsControl, 0, SizerFlags.wxLEFT | SizerFlags.wxRIGHT | SizerFlags.wxTOP, 10);
			// Only the list panel has proportion 1, so it alone takes the extra height when the
			// form grows.
			sizerWin.Add(Control.Controls["garnefenListPanel"].WxWidgetsControl, 1, SizerFlags.wxEXPAND | SizerFlags.wxLEFT | SizerFlags.wxRIGHT | SizerFlags.wxTOP, 10);

			Sizer sizerButtons = new BoxSizer(Orientation.wxHORIZONTAL);
			sizerButtons.Add(Control.Controls["buttonDelete"].WxWidgetsControl, 0, SizerFlags.wxRIGHT, 10);
			sizerButtons.Add(Control.Controls["buttonCancel"].WxWidgetsControl);
			sizerWin.Add(sizerButtons, 0, SizerFlags.wxALL | SizerFlags.wxALIGN_RIGHT, 10);
			Control.WxWidgetsControl.Fit();
			}
	}
}
