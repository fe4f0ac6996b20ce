/*
 * Lays out the thread list panel: one horizontal row, with the toolbar on the left and the filter
 * checkboxes, a label, the find box and the reset button on the right. Below it is the table,
 * which takes the remaining space.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using System.Windows.Forms.Customization.SimpleArrangement;
using NntpApp.forms;
using wx;
namespace wxNntpApp.forms {
	/// <summary>
	/// Customization layout for form NntpApp.forms.ThreadListPanel
	/// </summary>
	[CustomizationAttribute(typeof(NntpApp.forms.ThreadListPanel))]
	public class ThreadListPanel : ILayout {
		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		public ThreadListPanel() {
		}
		#endregion
		#region Layout
		/// <summary>
		/// Setup the layout once the control has been created
		/// </summary>
		/// <param name="Control">Control that will be layed out</param>
		public void Layout(Control Control) {
			wx.Sizer threadListPanelSizer = Control.WxWidgetsControl.Sizer;
			wx.Sizer topBottomSizer = new BoxSizer(Orientation.HORIZONTAL);
			topBottomSizer.Add(Control.Controls["toolbar"].WxWidgetsControl, 0, SizerFlags.RIGHT, 10);
			// The stretch spacer pushes every item added after it to the right end of the row.
			topBottomSizer.AddStretchSpacer(1);
			topBottomSizer.Add(Control.Controls["chkOnlyFiles"].WxWidgetsControl, 0, SizerFlags.ALIGN_CENTRE_VERTICAL | SizerFlags.RIGHT, 10);
			topBottomSizer.Add(Control.Controls["chkOnlyNew"].WxWidgetsControl, 0, SizerFlags.ALIGN_CENTRE_VERTICAL | SizerFlags.RIGHT, 10);
			topBottomSizer.Add(Control.Controls["label1"].WxWidgetsControl, 0, SizerFlags.ALIGN_CENTRE_VERTICAL | SizerFlags.RIGHT, 10);
			topBottomSizer.Add(Control.Controls["find"].WxWidgetsControl, 0, SizerFlags.ALIGN_CENTRE_VERTICAL | SizerFlags.RIGHT, 10);
			// The last item has no border, so the row ends flush with the panel edge.
			topBottomSizer.Add(Control.Controls["resetSearchButton"].WxWidgetsControl, 0, SizerFlags.ALIGN_CENTRE_VERTICAL, 0);
			// EXPAND gives the row the full panel width; without it the stretch spacer would have
			// nothing to fill.
			threadListPanelSizer.Add(topBottomSizer, 0, SizerFlags.EXPAND, 0);
			// Proportion 1 gives the table all spare space along the panel sizer's main direction.
			threadListPanelSizer.Add(Control.Controls["table"].WxWidgetsControl, 1, SizerFlags.EXPAND | SizerFlags.LEFT | SizerFlags.RIGHT, 0);
		}
		#endregion
	}
}
