/*
 * Wraps the panel frame in a new outer sizer and stacks its five labels in a vertical sizer inside
 * the panel. Before that, each label's line width is set from the control's initial width.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using System.Web;

using NntpCore;
using NntpCore.Configuration;
using NntpCore.Net;
using NntpCore.Net.Http;
using NntpCore.Web;

namespace wxNntpApp.nntp.zalrador {
	using NntpApp.nntp.server;

	[CustomizationAttribute(typeof(NntpApp.nntp.server.ZalraDorNoResultsControl))]
	public class ZalraDorNoResultsControl : ILayout {
		public ZalraDorNoResultsControl() {
		}

		public void Layout(Control Control) {
			Control panel = Control.Controls["panelFrame"];


			wx.Sizer vs = new wx.BoxSizer(wx.Orientation.wxVERTICAL);
			vs.Add(panel.WxWidgetsControl);
			
			// Subtracting 20 matches the 10-pixel left and right borders each label gets below; an
			// initial width of 400 gives a line width of 380.
			int width = Control.InitialSize.Width - 20;
			((ILabel)panel.Controls["label1"]).LineWidth = width;
			((ILabel)panel.Controls["label2"]).LineWidth = width;
			((ILabel)panel.Controls["label3"]).LineWidth = width;
			((ILabel)panel.Controls["linkLabel1"]).LineWidth = width;
			((ILabel)panel.Controls["linkLabel2"]).LineWidth = width;

			wx.Sizer vs2 = new wx.BoxSizer(wx.Orientation.wxVERTICAL);
			vs2.Add(panel.Controls["label1"].WxWidgetsControl, 0, wx.SizerFlags.TOP | wx.SizerFlags.LEFT | wx.SizerFlags.RIGHT, 10);
			vs2.Add(panel.Controls["label2"].WxWidgetsControl, 0, wx.SizerFlags.TOP | wx.SizerFlags.LEFT | wx.SizerFlags.RIGHT, 10);
			vs2.Add(panel.Controls["label3"].WxWidgetsControl, 0, wx.SizerFlags.TOP | wx.SizerFlags.LEFT | wx.SizerFlags.RIGHT, 10);
			vs2.Add(panel.Controls["linkLabel1"].WxWidgetsControl, 0, wx.SizerFlags.TOP | wx.SizerFlags.LEFT | wx.SizerFlags.RIGHT, 10);
			vs2.Add(panel.Controls["linkLabel2"].WxWidgetsControl,0,  wx.SizerFlags.TOP |wx.SizerFlags.BOTTOM |wx.SizerFlags.LEFT | wx.SizerFlags.RIGHT, 10);

			// Each sizer goes to its own window: vs2 to the panel, vs to the outer control.
			panel.WxWidgetsControl.Sizer = vs2;
			Control.WxWidgetsControl.Sizer = vs;
		}
	}
}
