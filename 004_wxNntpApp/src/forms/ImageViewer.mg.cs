/*
 * Configures the image viewer form in three stages. Before creation, the picture box is set to use
 * wxWidgets positioning and to share the form's context menu, and the form is given a
 * non-resizeable border, screen maximizing and a centered start. Layout builds a single horizontal
 * top bar (close button, toolbar, progress picture, info label) above a divider, on a black form
 * background. Before each show, ResumeLayout re-lays out and refreshes the native window.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using System.Windows.Forms.Customization.SimpleArrangement;
using System.Drawing;
using NntpApp.forms;
using wx;
namespace wxNntpApp.forms {
	/// <summary>
	/// Customization layout for form NntpApp.forms.ImageViewer
	/// </summary>
	[CustomizationAttribute(typeof(NntpApp.forms.ImageViewer))]
	public class ImageViewer : ILayout, IBeforeCreateControl, IBeforeShowForm, IResumeLayout {
		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		public ImageViewer() {
		}
		#endregion
		#region Before Create Control
		/// <summary>
		/// Non-standard widgets and properties that have to be created before the control is created
		/// </summary>
		public void BeforeCreateControl(Control Control) {
			// Relies on a child named pictureBox that is a PictureBox.
			PictureBox PictureViewer = (PictureBox)Control.Controls["pictureBox"];
			PictureViewer.UseWxWidgetsLocation = true;
			PictureViewer.ContextMenu = Control.ContextMenu;
			((Form)Control).FormBorderStyle = FormBorderStyle.NotResizeable;
			((Form)Control).FormMaximizeMethod = FormMaximizeMethod.Screen;
			((Form)Control).StartPosition = FormStartPosition.Centered;
		}
		#endregion
		#region Layout
		public void Layout(Control Control) {
			//The MinSize is required to get the correct localtion for picture box
			Control.WxWidgetsControl.MinSize = new System.Drawing.Size (600,350);
			wx.Sizer formSizer = Control.WxWidgetsControl.Sizer;
			Control topPanel = Control.Controls["topPanel"];
			// The top panel's existing sizer is treated as a BoxSizer and switched to horizontal,
			// so the items added next line up in one row.
			wx.Sizer topPanelSizer = topPanel.WxWidgetsControl.Sizer;
			((BoxSizer)topPanelSizer).Orientation = Orientation.HORIZONTAL;
			topPanelSizer.AddSpacer(3);
			// RESERVE_SPACE_EVEN_IF_HIDDEN keeps the close button's slot occupied while it is
			// hidden, so the toolbar and labels to its right do not shift.
			topPanelSizer.Add(topPanel.Controls["closeButton"].WxWidgetsControl, 0, SizerFlags.ALIGN_CENTRE_VERTICAL | SizerFlags.RESERVE_SPACE_EVEN_IF_HIDDEN);
			topPanelSizer.AddSpacer(20);
			topPanelSizer.Add(topPanel.Controls["toolbar"].WxWidgetsControl);
			topPanelSizer.AddSpacer(10);
			// The progress picture also keeps its space when hidden, so labelInfo stays in place.
			topPanelSizer.Add(topPanel.Controls["pictureBoxProgress"].WxWidgetsControl, 0, SizerFlags.RIGHT | SizerFlags.ALIGN_CENTRE_VERTICAL | SizerFlags.RESERVE_SPACE_EVEN_IF_HIDDEN, 10);
			topPanelSizer.Add(topPanel.Controls["labelInfo"].WxWidgetsControl, 0, SizerFlags.RIGHT | SizerFlags.ALIGN_CENTRE_VERTICAL, 10);
			// Proportion 0 with EXPAND lets the top panel and the divider stretch across the width
			// without taking extra height.
			formSizer.Add (topPanel.WxWidgetsControl, 0, SizerFlags.EXPAND);
			formSizer.Add (Control.Controls["hDividerControl"].WxWidgetsControl, 0, SizerFlags.EXPAND);
			// The top panel copies the form's current background before the next statement turns
			// the form black. Swapping these two steps would make the panel black too.
			topPanel.WxWidgetsControl.BackgroundColour =
				Control.WxWidgetsControl.BackgroundColour;
			Control.WxWidgetsControl.BackgroundColour = Colour.wxBLACK;
			topPanel.WxWidgetsControl.Layout ();
		}
		#endregion
		#region Before Show
		public void BeforeShowForm(Form Form, bool IsShownFirstTime) {
			ResumeLayout (Form);
		}
		#endregion
		#region Resume Layout
		public void ResumeLayout(Control Control) {
			// Returns early when no native window exists yet, since the casts and Layout call
			// below need one.
			if (Control.WxWidgetsControl == null) {
				return;
			}
			bool isFullScreen = ((TopLevelWindow)Control.WxWidgetsControl).IsFullScreen ||
				((TopLevelWindow)Control.WxWidgetsControl).Maximized;
			Control.WxWidgetsControl.Layout ();
			Control.Refresh();
		}
		#endregion
	}
}
