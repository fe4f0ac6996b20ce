using System.Windows.Forms;
using System.Windows.Forms.Customization;
using System.Windows.Forms.Customization.SimpleArrangement;
using NntpApp.forms;
using wx;
namespace wxNntpApp.forms {
	/// <summary>
	/// Customization layout for form NntpApp.forms.NewsgroupFilePanel
	/// </summary>
	[CustomizationAttribute(typeof(NntpApp.forms.NewsgroupFilePanel))]
	public class NewsgroupFilePanel : ILayout {
		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		public NewsgroupFilePanel() {
		}
		#endregion
		#region Layout
		/// <summary>
		/// Setup the layout once the control has been created
		/// </summary>
		/// <param name="Control">Control that will be layed out</param>
		public void Layout(Control Control) {
			// Stacked: button bar, then the navigation row with 10px below it, then the table
			// filling the rest. In the row, the items are 10px apart and the last two are centred
			// vertically.
			wx.Sizer articleListPanelSizer = Control.WxWidgetsControl.Sizer;
			articleListPanelSizer.Add(Control.Controls["articleButtonsBar"].WxWidgetsControl);
			wx.Sizer topBottomSizer = new BoxSizer(Orientation.HORIZONTAL);
			topBottomSizer.Add(Control.Controls["navigationButtons"].WxWidgetsControl, 0, SizerFlags.RIGHT, 10);
			topBottomSizer.Add(Control.Controls["labelPage"].WxWidgetsControl, 0, SizerFlags.ALIGN_CENTRE_VERTICAL | SizerFlags.RIGHT, 10);
			topBottomSizer.Add(Control.Controls["linkListPages"].WxWidgetsControl, 0, SizerFlags.ALIGN_CENTRE_VERTICAL, 0);
			articleListPanelSizer.Add(topBottomSizer, 0, SizerFlags.BOTTOM, 10);
			// Only the table has proportion 1, so it alone grows with the panel.
			articleListPanelSizer.Add(Control.Controls["table"].WxWidgetsControl, 1, SizerFlags.EXPAND, 0);
		}
		#endregion
	}
}
