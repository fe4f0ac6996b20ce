/*
 * Builds the image search form in a new vertical sizer: a search row with label, text box and Go
 * button, then the image button bar, a navigation row with page links, a no-results label, and the
 * thumbnail area that takes all the spare space. BeforeCreateControl marks the search box as
 * needing a minimum width before it is created.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using System.Web;
using System.Runtime.Serialization.Json;

using NntpCore;
using NntpCore.Configuration;
using NntpCore.Net;
using NntpCore.Net.Http;
using NntpCore.Web;

namespace wxNntpApp.nntp.zalrador {
	using NntpApp.nntp.server;

	[CustomizationAttribute(typeof(NntpApp.nntp.server.ZalraDorImageSearchForm))]
	public class ZalraDorImageSearchForm : ILayout, IBeforeCreateControl {
		public ZalraDorImageSearchForm() {
		}

		public void BeforeCreateControl(Control Control) {
			Control.Controls["textBoxSearch"].DoRequiresMinWidth = true;
		}

		public void Layout(Control Control) {
			wx.Sizer s = new wx.BoxSizer(wx.Orientation.wxVERTICAL);

			// One row by two columns: the right-aligned label, then a nested horizontal sizer
			// holding the text box and the Go button.
			wx.Sizer fgs_1 = new wx.FlexGridSizer(1, 2, 10, 10);
			fgs_1.Add(Control.Controls["label1"].WxWidgetsControl, 0, wx.SizerFlags.ALIGN_CENTER_VERTICAL | wx.SizerFlags.ALIGN_RIGHT);

			wx.Sizer fgs_2 = new wx.BoxSizer(wx.Orientation.wxHORIZONTAL);
			fgs_2.Add(Control.Controls["textBoxSearch"].WxWidgetsControl, 0, wx.SizerFlags.ALIGN_CENTER_VERTICAL | wx.SizerFlags.RIGHT, 10);
			fgs_2.Add(Control.Controls["buttonGo"].WxWidgetsControl, 0, wx.SizerFlags.ALIGN_CENTER_VERTICAL);

			fgs_1.Add(fgs_2, 0, wx.SizerFlags.ALIGN_CENTER_VERTICAL);


			s.Add(fgs_1, 0, wx.SizerFlags.LEFT |wx.SizerFlags.RIGHT | wx.SizerFlags.TOP, 10);

			s.Add(Control.Controls["imageButtonBar"].WxWidgetsControl, 0, wx.SizerFlags.RIGHT | wx.SizerFlags.LEFT, 10);

			fgs_2 = new wx.BoxSizer(wx.Orientation.wxHORIZONTAL);
			fgs_2.Add(Control.Controls["navigationButtons"].WxWidgetsControl, 0, wx.SizerFlags.RIGHT, 10);
			fgs_2.Add(Control.Controls["labelPage"].WxWidgetsControl, 0, wx.SizerFlags.ALIGN_CENTER_VERTICAL | wx.SizerFlags.ALIGN_RIGHT | wx.SizerFlags.RIGHT, 10);
			fgs_2.Add(Control.Controls["linkListPages"].WxWidgetsControl, 0, wx.SizerFlags.ALIGN_CENTER_VERTICAL);
			s.Add(fgs_2, 0, wx.SizerFlags.LEFT, 10);
			
			// The no-results label has borders on all four sides, which keeps it apart from the
			// navigation row and the thumbnails.
			s.Add(Control.Controls["labelNoResults"].WxWidgetsControl, 0, wx.SizerFlags.TOP | wx.SizerFlags.RIGHT | wx.SizerFlags.LEFT | wx.SizerFlags.BOTTOM, 10);

			// Proportion 1 gives the thumbnails all the height that the fixed rows above leave
			// over.
			s.Add(Control.Controls["thumbnailControl"].WxWidgetsControl, 1, wx.SizerFlags.GROW | wx.SizerFlags.EXPAND| wx.SizerFlags.TOP | wx.SizerFlags.RIGHT | wx.SizerFlags.LEFT | wx.SizerFlags.BOTTOM, 10);

			Control.WxWidgetsControl.Sizer = s;

		}
	}
}
