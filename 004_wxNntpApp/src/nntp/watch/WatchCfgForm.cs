/*
 * Builds a new vertical sizer with the toolbar at its natural height, stretched across the width,
 * and the table below it taking all remaining height, then installs that sizer on the control.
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

	[CustomizationAttribute(typeof(NntpApp.nntp.watch.WatchCfgForm))]
	public class WatchCfgForm : ILayout {

		public WatchCfgForm() {
		}

		public void Layout(Control Control) {
			wx.Sizer vs = new wx.BoxSizer(wx.Orientation.wxVERTICAL);
			vs.Add(Control.Controls["toolbar"].WxWidgetsControl,0, wx.SizerFlags.EXPAND);
			vs.Add(Control.Controls["table"].WxWidgetsControl, 1, wx.SizerFlags.EXPAND);
			
			Control.WxWidgetsControl.Sizer = vs;
		}
	}
}
