using System.Windows.Forms;
using System.Windows.Forms.Customization;
using System.Windows.Forms.Customization.SimpleArrangement;
using NntpApp.forms;
using wx;
namespace wxNntpApp.forms {
	/// <summary>
	/// Customization layout for form NntpApp.forms.ViewSourceForm
	/// </summary>
	[CustomizationAttribute(typeof(NntpApp.forms.ViewSourceForm))]
	public class ViewSourceForm : ILayout, IBeforeCreateControl {
		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		public ViewSourceForm() {
		}
		#endregion
		#region Before Create Control
		/// <summary>
		/// Non-standard widgets and properties that have to be created before the control is created
		/// </summary>
		public void BeforeCreateControl(Control Control) {
			// The form is laid out again on every resize so the text box follows the form's size.
			Control.RequiresLayoutOnResize ();
		}
		#endregion
		#region Layout
		/// <summary>
		/// Setup the layout once the control has been created
		/// </summary>
		/// <param name="Control">Control that will be layed out</param>
		public void Layout(Control Control) {
			wx.Sizer viewSourceFormSizer = Control.WxWidgetsControl.Sizer;
			// As the only item, with proportion 1 and EXPAND, the text box fills the whole form.
			viewSourceFormSizer.Add(Control.Controls["textBoxSource"].WxWidgetsControl, 1,
				SizerFlags.EXPAND);
		}
		#endregion
	}
}
