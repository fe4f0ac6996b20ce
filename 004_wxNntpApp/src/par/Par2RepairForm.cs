/*
 * Adds the repair form's rows to the sizer the control already has. The file table takes all the
 * spare height, the progress bar and two info labels are stretched to full width, and a
 * right-aligned row of four buttons comes last.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;

using NntpCore;
using NntpCore.Configuration;
using NntpApp.nntp.par;

namespace wxNntpApp.par {
    using NntpApp.par;

    [CustomizationAttribute(typeof(NntpApp.par.Par2RepairForm))]
	public class Par2RepairForm : ILayout {
		public Par2RepairForm() {
		}

		public void Layout(Control Control) {
			wx.Sizer vs = Control.WxWidgetsControl.Sizer;

			vs.Add(Control.Controls["table"].WxWidgetsControl, 1, wx.SizerFlags.EXPAND | wx.SizerFlags.GROW | wx.SizerFlags.LEFT | wx.SizerFlags.RIGHT | wx.SizerFlags.TOP, 10);
			vs.Add(Control.Controls["progressBar"].WxWidgetsControl, 0, wx.SizerFlags.EXPAND | wx.SizerFlags.GROW | wx.SizerFlags.LEFT | wx.SizerFlags.RIGHT | wx.SizerFlags.TOP, 10);
			vs.Add(Control.Controls["labelInfo1"].WxWidgetsControl, 0, wx.SizerFlags.EXPAND | wx.SizerFlags.GROW | wx.SizerFlags.LEFT | wx.SizerFlags.RIGHT | wx.SizerFlags.TOP, 10);
			vs.Add(Control.Controls["labelInfo2"].WxWidgetsControl, 0, wx.SizerFlags.EXPAND | wx.SizerFlags.GROW | wx.SizerFlags.LEFT | wx.SizerFlags.RIGHT | wx.SizerFlags.TOP, 10);

			// Each of the first three buttons has a 10-pixel right border, so the four buttons sit
			// 10 pixels apart with no gap after Cancel.
			var hs = new wx.BoxSizer(wx.Orientation.wxHORIZONTAL);
			hs.Add(Control.Controls["buttonAutoDownload"].WxWidgetsControl, 0, wx.SizerFlags.RIGHT, 10);
			hs.Add(Control.Controls["buttonFindMore"].WxWidgetsControl, 0, wx.SizerFlags.RIGHT, 10);
			hs.Add(Control.Controls["buttonRepair"].WxWidgetsControl, 0, wx.SizerFlags.RIGHT, 10);
			hs.Add(Control.Controls["buttonCancel"].WxWidgetsControl);

			// ALIGN_RIGHT without EXPAND keeps the row at its natural width and puts it against
			// the right edge.
			vs.Add(hs, 0, wx.SizerFlags.ALIGN_RIGHT | wx.SizerFlags.TOP| wx.SizerFlags.LEFT |wx.SizerFlags.BOTTOM |  wx.SizerFlags.RIGHT, 10);
		}
	}
}
