/*
 * Builds a fresh vertical sizer for the newsgroup tab and installs it as the control's sizer. The
 * title label sits on top, padded 10 pixels on the left, right and top. Below it, the group
 * content panel has proportion 1 and so takes all remaining height.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using System.Windows.Forms.Customization.SimpleArrangement;
using NntpApp.forms;
using wx;
namespace wxNntpApp.forms {
	/// <summary>
	/// Customization layout for form NntpApp.forms.NewsgroupTab
	/// </summary>
	[CustomizationAttribute(typeof(NntpApp.forms.NewsgroupTab))]
	public class NewsgroupTab : ILayout {
		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		public NewsgroupTab() {
		}
		#endregion
		#region Layout
		public void Layout(Control Control) {
			wx.Sizer newsgroupTabSizer = new BoxSizer (Orientation.VERTICAL);
			newsgroupTabSizer.Add(Control.Controls["labelTitle"].WxWidgetsControl, 0, SizerFlags.LEFT | SizerFlags.RIGHT | SizerFlags.TOP | SizerFlags.EXPAND, 10);
			newsgroupTabSizer.Add(Control.Controls["groupContentPanel"].WxWidgetsControl, 1, SizerFlags.LEFT | SizerFlags.EXPAND | SizerFlags.ALL, 10);
			Control.WxWidgetsControl.Sizer = newsgroupTabSizer;
		}
		#endregion
	}
}
