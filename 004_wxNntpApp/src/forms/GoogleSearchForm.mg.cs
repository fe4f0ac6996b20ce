/*
 * Adjusts the row arrangement inherited from FitSimpleArrangement for the Google search form. It
 * puts a stretch spacer in front of the control named buttonSearch, which pushes that button
 * toward the end of its row. It also makes rows 1 and 2 expand.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using System.Windows.Forms.Customization.SimpleArrangement;
using NntpApp.forms;
using wx;
namespace wxNntpApp.forms {
	/// <summary>
	/// Customization layout for form NntpApp.forms.GoogleSearchForm
	/// </summary>
	[CustomizationAttribute(typeof(NntpApp.forms.GoogleSearchForm))]
	public class GoogleSearchForm : FitSimpleArrangement {
		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		public GoogleSearchForm() {
		}
		#endregion
		#region Layout
		protected override void AddControl(wx.Sizer RowSizer, Control Control, bool IsLastCell) {
			// The spacer goes in before the base class adds the control, so the free space falls
			// on the button's left.
			if (Control.Name == "buttonSearch") {
				RowSizer.AddStretchSpacer(1);
			}
			base.AddControl (RowSizer, Control, IsLastCell);
		}
		protected override SimpleArrangement.ArrangementFlags GetRowSizerFlags(int RowIndex) {
			ArrangementFlags flags = base.GetRowSizerFlags (RowIndex);
			// Only rows with index 1 and 2 gain EXPAND. Every other row keeps the base flags
			// unchanged.
			if (RowIndex == 1 || RowIndex == 2) {
				flags.Flags |= SizerFlags.EXPAND;
			}
			return flags;
		}
		#endregion
	}
}
