using System.Windows.Forms;
using System.Windows.Forms.Customization;
using System.Windows.Forms.Customization.SimpleArrangement;
using NntpApp.forms;
using wx;
namespace wxNntpApp.forms {
	/// <summary>
	/// Customization layout for form NntpApp.forms.OpenZalradorLinkForm
	/// </summary>
	[CustomizationAttribute(typeof(NntpApp.forms.OpenZalradorLinkForm))]
	public class OpenZalradorLinkForm : DialogFitSimpleArrangement {
		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		public OpenZalradorLinkForm() {
		}
		#endregion
	}
}
