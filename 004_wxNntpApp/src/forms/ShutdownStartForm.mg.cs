using System.Windows.Forms;
using System.Windows.Forms.Customization;
using System.Windows.Forms.Customization.SimpleArrangement;
using NntpApp.forms;
using wx;
namespace wxNntpApp.forms {
	/// <summary>
	/// Customization layout for form NntpApp.forms.ShutdownStartForm
	/// </summary>
	[CustomizationAttribute(typeof(NntpApp.forms.ShutdownStartForm))]
	public class ShutdownStartForm : DialogFitSimpleArrangement {
		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		public ShutdownStartForm() {
		}
		#endregion
	}
}
