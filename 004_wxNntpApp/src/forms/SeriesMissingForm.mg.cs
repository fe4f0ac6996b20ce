using System.Windows.Forms;
using System.Windows.Forms.Customization;
using NntpApp.forms;
using wx;
namespace wxNntpApp.forms {
	/// <summary>
	/// Customization layout for form NntpApp.forms.SeriesMissingForm
	/// </summary>
	[CustomizationAttribute(typeof(NntpApp.forms.SeriesMissingForm))]
	public class SeriesMissingForm : ILayout {
		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		public SeriesMissingForm() {
		}
		#endregion
		#region Layout
		/// <summary>
		/// Setup the layout once the control has been created
		/// </summary>
		/// <param name="Control">Control that will be layed out</param>
		public void Layout(Control Control) {
			// Items are appended to the form's existing sizer, each with 10px margins. Only the
			// table (proportion 1) grows with the dialog height; the label stays left and the OK
			// button stays right.
			wx.Sizer formSizer = Control.WxWidgetsControl.Sizer;
			formSizer.Add(Control.Controls["label1"].WxWidgetsControl, 0, SizerFlags.ALIGN_LEFT | SizerFlags.LEFT | SizerFlags.RIGHT | SizerFlags.TOP, 10);
			formSizer.Add(Control.Controls["table"].WxWidgetsControl, 1, SizerFlags.LEFT | SizerFlags.RIGHT | SizerFlags.TOP | SizerFlags.EXPAND, 10);
			formSizer.Add(Control.Controls["buttonOK"].WxWidgetsControl, 0, SizerFlags.ALIGN_RIGHT | SizerFlags.BOTTOM | SizerFlags.ALL, 10);
		}
		#endregion
	}
}
