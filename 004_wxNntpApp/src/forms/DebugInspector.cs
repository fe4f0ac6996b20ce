/*
 * Arranges the debug inspector in a vertical wxWidgets sizer: a grid with the object-count label
 * and its value, then the table, then four controls stacked below. Layout builds the sizer,
 * installs it on the control and then forces a layout pass at once. BeforeCreateControl does
 * nothing.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;

namespace wxNntpApp.forms {
	[CustomizationAttribute(typeof(NntpApp.forms.DebugInspector))]
	public class DebugInspector : ILayout, IBeforeCreateControl {
		public DebugInspector()
			: base() {
		}

		public void BeforeCreateControl(Control Control) {
		}

		public void Layout(Control Control) {
			wx.Sizer vs = new wx.BoxSizer(wx.Orientation.wxVERTICAL);
			Control.WxWidgetsControl.Sizer = vs;
			Control.RequiresLayoutOnResize();
			// Two columns with 3-pixel gaps, so the count label and its value sit side by side in
			// one row.
			var fgs = new wx.FlexGridSizer(2, 3, 3);
			vs.Add(fgs, 0, wx.SizerFlags.EXPAND);
			fgs.Add(Control.FindControl("labelNumObjects").WxWidgetsControl);
			fgs.Add(Control.FindControl("valueNumObjects").WxWidgetsControl, 0, wx.SizerFlags.EXPAND);

			// Proportion 1 gives the table all the height that the fixed rows leave over.
			vs.Add(Control.FindControl("table").WxWidgetsControl, 1, wx.SizerFlags.GROW | wx.SizerFlags.EXPAND);

			vs.Add(Control.FindControl("takeSnapshot").WxWidgetsControl);
			vs.Add(Control.FindControl("dump").WxWidgetsControl);
			vs.Add(Control.FindControl("refresh").WxWidgetsControl);
			vs.Add(Control.FindControl("logEnable").WxWidgetsControl);

			Control.WxWidgetsControl.Layout();
		}
	}
}
