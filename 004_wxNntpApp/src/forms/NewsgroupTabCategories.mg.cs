using System.Windows.Forms;
using System.Windows.Forms.Customization;
using System.Windows.Forms.Customization.SimpleArrangement;
using NntpApp.forms;
using wx;
namespace wxNntpApp.forms {
	/// <summary>
	/// Customization layout for form NntpApp.forms.NewsgroupTabCategories
	/// </summary>
	[CustomizationAttribute(typeof(NntpApp.forms.NewsgroupTabCategories))]
	public class NewsgroupTabCategories : ILayout, IBeforeCreateControl {
		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		public NewsgroupTabCategories() {
		}
		#endregion
		#region Before Create Control
		/// <summary>
		/// Non-standard widgets and properties that have to be created before the control is created
		/// </summary>
		public void BeforeCreateControl(Control Control) {
			// The panel asks for minimum-size handling and a fresh layout on each resize; the
			// table added below is its only item and fills it.
			Control.RequiresMinHeight ();
			Control.RequiresMinWidth ();
			Control.RequiresLayoutOnResize ();
		}
		#endregion
		#region Layout
		public void Layout(Control Control) {
			// Proportion 1 with EXPAND and no border: ntcTable covers the whole panel.
			Control.WxWidgetsControl.Sizer.Add(Control.Controls["ntcTable"].WxWidgetsControl, 1, SizerFlags.EXPAND, 0);
		}
		#endregion
	}
}
