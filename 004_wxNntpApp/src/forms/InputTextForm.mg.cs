using System.Windows.Forms;
using System.Windows.Forms.Customization;
using System.Windows.Forms.Customization.SimpleArrangement;
using NntpApp.forms;
using wx;
namespace wxNntpApp.forms {
	/// <summary>
	/// Customization layout for form NntpApp.nntp.server.InputTextForm
	/// </summary>
	[CustomizationAttribute(typeof(NntpApp.nntp.server.InputTextForm))]
	public class InputTextForm : DialogFitSimpleArrangement {
		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		public InputTextForm() {
		}
		#endregion
	}
}
