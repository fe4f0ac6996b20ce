/*
 * Fills the thread list panel's existing sizer in three parts: the thread button bar, then a
 * horizontal row of navigation buttons, page label and page link list, then the table.
 * BeforeCreateControl does nothing here, so all the work happens in Layout.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using System.Windows.Forms.Customization.SimpleArrangement;
using NntpApp.forms;
using wx;
namespace wxNntpApp.forms {
	/// <summary>
	/// Customization layout for form NntpApp.forms.NewsgroupThreadPanel
	/// </summary>
	[CustomizationAttribute(typeof(NntpApp.forms.NewsgroupThreadPanel))]
	public class NewsgroupThreadPanel : ILayout, IBeforeCreateControl {
		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		public NewsgroupThreadPanel() {
		}
		#endregion
		#region Before Create Control
		/// <summary>
		/// Non-standard widgets and properties that have to be created before the control is created
		/// </summary>
		public void BeforeCreateControl(Control Control) {
		}
		#endregion
		#region Layout
		public void Layout(Control Control) {
			wx.Sizer threadListPanelSizer = Control.WxWidgetsControl.Sizer;
			threadListPanelSizer.Add(Control.Controls["threadButtonBar"].WxWidgetsControl);
			wx.Sizer topBottomSizer = new BoxSizer(Orientation.HORIZONTAL);
			// Inside the row, a 10-pixel right border separates the navigation buttons and the
			// page label from the item after them.
			topBottomSizer.Add(Control.Controls["navigationButtons"].WxWidgetsControl, 0, SizerFlags.RIGHT, 10);
			topBottomSizer.Add(Control.Controls["labelPage"].WxWidgetsControl, 0, SizerFlags.ALIGN_CENTRE_VERTICAL | SizerFlags.RIGHT, 10);
			topBottomSizer.Add (Control.Controls["linkListPages"].WxWidgetsControl, 0, SizerFlags.ALIGN_CENTRE_VERTICAL, 0);
			// The BOTTOM flag has a border of 0, so no gap is added between the navigation row and
			// the table.
			threadListPanelSizer.Add (topBottomSizer, 0, SizerFlags.BOTTOM, 0);
			// Only the table has proportion 1, so it receives any spare space along the sizer's
			// main direction.
			threadListPanelSizer.Add(Control.Controls["table"].WxWidgetsControl, 1, SizerFlags.EXPAND, 0);
		}
		#endregion
	}
}
