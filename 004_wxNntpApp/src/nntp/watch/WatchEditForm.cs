/*
 * Lays out the watch editor as a grid of search and category fields, a stretchable gap, the active
 * checkbox, a second grid for the day and count limits, and an OK/Cancel row in platform order.
 * The whole tree is built on a new sizer and given to the control only at the end.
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

	[CustomizationAttribute(typeof(NntpApp.nntp.watch.WatchEditForm))]
	public class WatchEditForm : ILayout {

		public WatchEditForm() {
		}

		public void Layout(Control Control) {
			wx.Sizer vs = new wx.BoxSizer(wx.Orientation.wxVERTICAL);

			// Two rows by two columns with 10-pixel gaps; each label sits to the left of its
			// input.
			wx.Sizer fgs = new wx.FlexGridSizer(2, 2, 10, 10);

			fgs.Add(Control.Controls["label2"].WxWidgetsControl, 0, wx.SizerFlags.ALIGN_CENTER_VERTICAL);
			fgs.Add(Control.Controls["textBoxSearch"].WxWidgetsControl);

			fgs.Add(Control.Controls["label3"].WxWidgetsControl, 0, wx.SizerFlags.ALIGN_CENTER_VERTICAL);
			fgs.Add(Control.Controls["comboBoxCategory"].WxWidgetsControl);

			vs.Add(fgs, 0, wx.SizerFlags.TOP | wx.SizerFlags.LEFT |wx.SizerFlags.RIGHT, 10);

			// The stretch spacer takes the spare height, so the checkbox, the second grid and the
			// buttons stay at the bottom.
			vs.AddStretchSpacer(1);

			vs.Add(Control.Controls["checkBoxActive"].WxWidgetsControl, 0, wx.SizerFlags.LEFT |wx.SizerFlags.RIGHT, 10);

			// Two rows by three columns make six cells. Row one holds label4, numericDays and
			// label1. Row two holds label5 and numericCount, and the zero-size spacer fills the
			// sixth cell.
			fgs = new wx.FlexGridSizer(2, 3, 10, 10);

			fgs.Add(Control.Controls["label4"].WxWidgetsControl, 0, wx.SizerFlags.ALIGN_CENTER_VERTICAL);
			fgs.Add(Control.Controls["numericDays"].WxWidgetsControl);
			fgs.Add(Control.Controls["label1"].WxWidgetsControl, 0, wx.SizerFlags.ALIGN_CENTER_VERTICAL);

			fgs.Add(Control.Controls["label5"].WxWidgetsControl, 0, wx.SizerFlags.ALIGN_CENTER_VERTICAL);
			fgs.Add(Control.Controls["numericCount"].WxWidgetsControl);
			fgs.AddSpacer(0);
			vs.Add(fgs, 0, wx.SizerFlags.TOP | wx.SizerFlags.LEFT | wx.SizerFlags.RIGHT, 10);

			wx.StdDialogButtonSizer dlgSizer = new wx.StdDialogButtonSizer();
			dlgSizer.SetAffirmativeButton((wx.Button)Control.Controls["buttonOK"].WxWidgetsControl);
			dlgSizer.SetCancelButton((wx.Button)Control.Controls["buttonCancel"].WxWidgetsControl);
			// Realize must run after both buttons are set, so the sizer can place them in the
			// platform's order.
			dlgSizer.Realize();
			vs.Add(dlgSizer, 0, wx.SizerFlags.EXPAND | wx.SizerFlags.GROW | wx.SizerFlags.TOP | wx.SizerFlags.BOTTOM | wx.SizerFlags.LEFT | wx.SizerFlags.RIGHT, 10);

			
			Control.WxWidgetsControl.Sizer = vs;

		}
	}
}
