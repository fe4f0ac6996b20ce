/*
 * Customizes the account wizard dialog's row layout so that rows 1 and 2 share one flex grid sizer
 * instead of each getting its own horizontal box. GetRowSizer creates the grid for row 1 and hands
 * back the same instance for row 2. AddRowSizer then skips row 2, so the grid is added to the
 * dialog only once.
 */
using NntpApp.forms;
using System.Windows.Forms.Customization;
using System.Windows.Forms;
using wx;

namespace wxNntpApp.forms {
	[CustomizationAttribute(typeof (AccountWizardForm))]
	public class AccountWizardFormCustomization: SimpleArrangement.DialogFitSimpleArrangement {
		
		/// <summary>
		/// Holds the grid created for row 1, so it can be returned again for row 2.
		/// </summary>
		private Sizer FlexGridSizer {get; set;}
		public AccountWizardFormCustomization() {}
	
		/// <summary>
		/// Row 1 must be requested before row 2; otherwise row 2 gets a null sizer.
		/// </summary>
		protected override Sizer GetRowSizer(int RowIndex) {
			switch (RowIndex) {
				case 1:
				FlexGridSizer = new FlexGridSizer(2, 3, 10, 0);
				return FlexGridSizer;
				
				case 2:
				return FlexGridSizer;
				
				default:
				return new BoxSizer(Orientation.Horizontal);
			}
		}
		
		protected override void AddRowSizer(Control BaseControl, Sizer RowSizer, int RowIndex) {
			// Row 2's sizer is the grid already added for row 1, so adding it again would put it
			// in the dialog twice.
			if (RowIndex == 2) {
				// has been added previously
				return;
			}
			
			base.AddRowSizer(BaseControl, RowSizer, RowIndex);
			
		}
	}
}
