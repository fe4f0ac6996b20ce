using System.Windows.Forms;
using System.Windows.Forms.Customization;
using System.Windows.Forms.Customization.SimpleArrangement;
using NntpApp.forms;
using wx;
namespace wxNntpApp.forms {
	/// <summary>
	/// Customization layout for form NntpApp.forms.RenameFileForm
	/// </summary>
	[CustomizationAttribute(typeof(NntpApp.forms.RenameFileForm))]
	public class RenameFileForm : DialogFitSimpleArrangement {
		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		public RenameFileForm() {
		}
		#endregion
	}
}
