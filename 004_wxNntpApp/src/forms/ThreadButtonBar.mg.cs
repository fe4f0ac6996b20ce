using System.Windows.Forms;
using System.Windows.Forms.Customization;
using System.Windows.Forms.Customization.SimpleArrangement;
using NntpApp.forms;
using wx;
namespace wxNntpApp.forms {
	/// <summary>
	/// Customization layout for form NntpApp.forms.ThreadButtonBar
	/// </summary>
	[CustomizationAttribute(typeof(NntpApp.forms.ThreadButtonBar))]
	public class ThreadButtonBar : ILayout {
		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		public ThreadButtonBar() {
		}
		#endregion
		#region Layout
		/// <summary>
		/// Setup the layout once the control has been created
		/// </summary>
		/// <param name="Control">Control that will be layed out</param>
		public void Layout(Control Control) {
			// Default flags: proportion 0, no border and no EXPAND, so the toolbar keeps its
			// natural size.
			Control.WxWidgetsControl.Sizer.Add(Control.Controls["toolbar"].WxWidgetsControl);
		}
		#endregion
	}
}
