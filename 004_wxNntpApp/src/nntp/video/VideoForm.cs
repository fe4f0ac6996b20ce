/*
 * Adds the file table to the video form's existing sizer with proportion 1 and EXPAND, so the
 * table fills all the remaining space; the control must already have a sizer.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;

using NntpCore;
using NntpCore.Configuration;
using NntpCore.Net;
using NntpCore.Net.Http;
using NntpCore.Web;

namespace wxNntpApp.nntp.video {
	using NntpApp.nntp.video;
	using NntpApp.nntp.video.mplayer;

	[CustomizationAttribute(typeof(NntpApp.nntp.video.VideoForm))]
	public class VideoForm : ILayout {
		public VideoForm() {
		}

		public void Layout(Control Control) {
			wx.Sizer s = Control.WxWidgetsControl.Sizer;
			s.Add(Control.Controls["tableFiles"].WxWidgetsControl, 1, wx.SizerFlags.EXPAND);
		}
	}
}
