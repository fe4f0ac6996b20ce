/*
 * Fills the download wizard's existing vertical sizer with a folder row, two tables and a standard
 * dialog button row. Layout only adds to the sizer the control already has, so that sizer must be
 * set before Layout runs.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;

using NntpCore;
using NntpCore.Configuration;
using NntpCore.Net;
using NntpCore.Net.Http;

namespace wxNntpApp.nntp.autodl {
	using NntpApp.nntp.autodl;

	[CustomizationAttribute(typeof(NntpApp.nntp.autodl.DownloadWizardSelectForm))]
	public class DownloadWizardSelectForm : ILayout {
		public DownloadWizardSelectForm() {
		}

		public void Layout(Control Control) {
			NntpApp.nntp.AppLog.Log("(customization) DownloadWizardSelectForm.layout");
			wx.Sizer vs = Control.WxWidgetsControl.Sizer;

			wx.Sizer hs = new wx.BoxSizer(wx.Orientation.wxHORIZONTAL);
			hs.Add(Control.Controls["pictureBoxFolder"].WxWidgetsControl, 0, wx.SizerFlags.ALIGN_CENTER_VERTICAL| wx.SizerFlags.RIGHT, 10);
			hs.Add(Control.Controls["comboBoxFolder"].WxWidgetsControl, 0, wx.SizerFlags.ALIGN_CENTER_VERTICAL | wx.SizerFlags.RIGHT,20);
			hs.Add(Control.Controls["labelSize"].WxWidgetsControl, 0, wx.SizerFlags.ALIGN_CENTER_VERTICAL | wx.SizerFlags.RIGHT, 10);
			// The stretch spacer takes the spare width and pushes the progress picture to the
			// right edge. Reserving its space keeps the row from shifting when the picture is
			// hidden.
			hs.AddStretchSpacer();
			hs.Add(Control.Controls["pictureBoxProgress"].WxWidgetsControl, 0, wx.SizerFlags.ALIGN_CENTER_VERTICAL | wx.SizerFlags.RESERVE_SPACE_EVEN_IF_HIDDEN);
			vs.Add(hs, 0,  wx.SizerFlags.EXPAND | wx.SizerFlags.TOP | wx.SizerFlags.LEFT | wx.SizerFlags.RIGHT, 10);

			// Both tables use proportion 1, so they split the leftover height equally; 400 spare
			// pixels give each table 200.
			vs.Add(Control.Controls["tableTasks"].WxWidgetsControl, 1, wx.SizerFlags.EXPAND|wx.SizerFlags.GROW | wx.SizerFlags.TOP | wx.SizerFlags.LEFT | wx.SizerFlags.RIGHT, 10);
			vs.Add(Control.Controls["tableFiles"].WxWidgetsControl, 1, wx.SizerFlags.EXPAND|wx.SizerFlags.GROW | wx.SizerFlags.TOP | wx.SizerFlags.LEFT | wx.SizerFlags.RIGHT, 10);

			NntpApp.nntp.AppLog.Log("(customization) DownloadWizardSelectForm.layout exit");

			
			wx.StdDialogButtonSizer dlgSizer = new wx.StdDialogButtonSizer();

			dlgSizer.AddButton(Control.Controls["buttonDownload"].WxWidgetsControl as wx.Button);
			dlgSizer.AddButton(Control.Controls["buttonCancel"].WxWidgetsControl as wx.Button);
			// Realize places the added buttons in the platform's order and must run before the
			// sizer is added.
			dlgSizer.Realize();
			vs.Add(dlgSizer, 0,  wx.SizerFlags.EXPAND, 10);
		}
	}
}
