using System.Windows.Forms;
using System.Windows.Forms.Customization;
using NntpApp.forms;
using wx;
namespace wxNntpApp.forms {
	/// <summary>
	/// Customization layout for form NntpApp.forms.ThreadContentPanel
	/// </summary>
	[CustomizationAttribute(typeof(NntpApp.forms.ThreadContentPanel))]
	public class ThreadContentPanel : ILayout {
		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		public ThreadContentPanel() {
		}
		#endregion
		#region Layout
		/// <summary>
		/// Setup the layout once the control has been created
		/// </summary>
		/// <param name="Control">Control that will be layed out</param>
		public void Layout(Control Control) {
			// Proportion 2 weighs this panel against other growing items in the existing sizer: it
			// gets twice the spare space of a proportion-1 sibling, or all of it if nothing else
			// grows.
			Control.WxWidgetsControl.Sizer.Add(
				Control.Controls["articleListPanel"].WxWidgetsControl,
				2, SizerFlags.ALL | SizerFlags.EXPAND, 10);
		}
		#endregion
	}
}
