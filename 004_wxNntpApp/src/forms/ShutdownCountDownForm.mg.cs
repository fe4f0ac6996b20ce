using System.Windows.Forms;
using System.Windows.Forms.Customization;
using System.Windows.Forms.Customization.SimpleArrangement;
using NntpApp.forms;
using wx;
namespace wxNntpApp.forms {
	/// <summary>
	/// Customization layout for form NntpApp.forms.ShutdownCountDownForm
	/// </summary>
	[CustomizationAttribute(typeof(NntpApp.forms.ShutdownCountDownForm))]
	public class ShutdownCountDownForm : DialogFitSimpleArrangement {
		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		public ShutdownCountDownForm() {
		}
		#endregion
	}
}
