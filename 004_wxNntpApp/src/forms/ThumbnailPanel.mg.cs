/*
 * Fills the thumbnail panel's existing sizer from top to bottom. First comes the image button bar.
 * Next is a row with label2 and the date link list, 3 pixels down, then a row with the navigation
 * buttons, label1 and the page link list, 2 pixels down. Last is the thumbnail control with
 * proportion 1, which takes the remaining space.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using System.Windows.Forms.Customization.SimpleArrangement;
using NntpApp.forms;
using wx;
namespace wxNntpApp.forms {
	/// <summary>
	/// Customization layout for form NntpApp.forms.ThumbnailPanel
	/// </summary>
	[CustomizationAttribute(typeof(NntpApp.forms.ThumbnailPanel))]
	public class ThumbnailPanel : ILayout {
		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		public ThumbnailPanel() {
		}
		#endregion
		#region Layout
		/// <summary>
		/// Setup the layout once the control has been created
		/// </summary>
		/// <param name="Control">Control that will be layed out</param>
		public void Layout(Control Control) {
			wx.Sizer thumbPanelSizer = Control.WxWidgetsControl.Sizer;
			thumbPanelSizer.Add(
				Control.Controls["imageButtonBar1"].WxWidgetsControl);
			wx.Sizer topBottomSizer = new BoxSizer (Orientation.HORIZONTAL);
			topBottomSizer.Add(Control.Controls["label2"].WxWidgetsControl, 0, SizerFlags.ALIGN_CENTRE_VERTICAL|SizerFlags.RIGHT, 10);
			topBottomSizer.Add(Control.Controls["linkListDate"].WxWidgetsControl, 0, SizerFlags.ALIGN_CENTRE_VERTICAL);
			thumbPanelSizer.Add (topBottomSizer, 0, SizerFlags.TOP, 3);
			// The variable is reused for the second row. The first row was already added to the
			// panel sizer, so reassigning it leaves that row intact.
			topBottomSizer = new BoxSizer (Orientation.HORIZONTAL);
			topBottomSizer.Add (Control.Controls["navigationButtons"].WxWidgetsControl, 0, SizerFlags.RIGHT, 10);
			topBottomSizer.Add(Control.Controls["label1"].WxWidgetsControl, 0, SizerFlags.ALIGN_CENTRE_VERTICAL|SizerFlags.RIGHT, 10);
			topBottomSizer.Add(Control.Controls["linkListPage"].WxWidgetsControl, 0, SizerFlags.ALIGN_CENTRE_VERTICAL);
			thumbPanelSizer.Add (topBottomSizer, 0, SizerFlags.TOP, 2);
			// ALL with border 0 adds no padding around the thumbnail control.
			thumbPanelSizer.Add(Control.Controls["thumbnailControl"].WxWidgetsControl, 1, SizerFlags.EXPAND|SizerFlags.ALL, 0);
			Control.WxWidgetsControl.Sizer = thumbPanelSizer;
		}
		#endregion
	}
}
