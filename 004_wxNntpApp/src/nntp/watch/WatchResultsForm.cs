/*
 * Stacks a filter row, a thread button bar and the results table in a new vertical sizer that is
 * installed on the control. From left to right the filter row holds the only-new checkbox, the
 * filter label and combo box, and the configure link, with 30-pixel gaps between the groups.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;

using NntpCore;
using NntpCore.Configuration;
using NntpCore.Net;
using NntpCore.Net.Http;
using NntpCore.Web;

namespace wxNntpApp.nntp.watch {
	using NntpApp.nntp.watch;

	[CustomizationAttribute(typeof(NntpApp.nntp.watch.WatchResultsForm))]
	public class WatchResultsForm : ILayout {

		public WatchResultsForm() {
		}

		public void Layout(Control Control) {
			wx.Sizer vs = new wx.BoxSizer(wx.Orientation.wxVERTICAL);
			wx.Sizer hs = new wx.BoxSizer(wx.Orientation.wxHORIZONTAL);

			hs.Add(Control.Controls["checkBoxOnlyNew"].WxWidgetsControl, 0,  wx.SizerFlags.ALIGN_CENTER_VERTICAL | wx.SizerFlags.RIGHT , 30);
			hs.Add(Control.Controls["labelFilter"].WxWidgetsControl, 0, wx.SizerFlags.ALIGN_CENTER_VERTICAL | wx.SizerFlags.RIGHT, 10);
			hs.Add(Control.Controls["comboBoxFilter"].WxWidgetsControl, 0,  wx.SizerFlags.RIGHT, 30);
			

			hs.Add(Control.Controls["linkLabelConfigure"].WxWidgetsControl, 0, wx.SizerFlags.ALIGN_CENTER_VERTICAL);

			vs.Add(hs, 0, wx.SizerFlags.TOP | wx.SizerFlags.LEFT | wx.SizerFlags.RIGHT, 10);

			vs.Add(Control.Controls["threadButtonBar"].WxWidgetsControl, 0, wx.SizerFlags.EXPAND | wx.SizerFlags.GROW | wx.SizerFlags.TOP | wx.SizerFlags.LEFT | wx.SizerFlags.RIGHT, 10);

			// Only the table has proportion 1, so resizing the window changes only its height; the
			// other rows keep their natural size.
			vs.Add(Control.Controls["table"].WxWidgetsControl, 1, wx.SizerFlags.EXPAND | wx.SizerFlags.GROW | wx.SizerFlags.BOTTOM | wx.SizerFlags.LEFT | wx.SizerFlags.RIGHT, 10);

            Control.WxWidgetsControl.Sizer = vs;
		}
	}
}
