using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using System.Windows.Forms.Customization.SimpleArrangement;
using NntpApp.forms;
using wx;
namespace wxNntpApp.forms {
	/// <summary>
	/// Customization layout for form NntpApp.forms.PreviewForm
	/// </summary>
	[CustomizationAttribute(typeof(NntpApp.forms.PreviewForm))]
	public class PreviewForm : DialogFitSimpleArrangement, IBeforeCreateControl {
		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		public PreviewForm() {
		}
		#endregion
		#region Before Create Control
		/// <summary>
		/// Non-standard widgets and properties that have to be created before the control is created
		/// </summary>
		public void BeforeCreateControl(Control Control) {
			// labelPercent gets a fixed 35-pixel width, and -1 leaves the height at its default,
			// so the changing percent text does not resize its row.
			Control.Controls["labelPercent"].DoRequiresMinWidth = true;
			Control.Controls["labelPercent"].Size = new Size(35, -1);
		}
		#endregion
	}
}
