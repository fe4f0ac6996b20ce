/*
 * Customizes the proxy page of the account wizard so that row 0 gets default-constructed
 * arrangement flags instead of the base class flags. Every other row keeps the base class
 * behaviour.
 */
using System.Windows.Forms.Customization;

namespace wxNntpApp.forms {
	[CustomizationAttribute(typeof (NntpApp.forms.AccountWizardProxyForm))]
	public class AccountWizardProxyForm: SimpleArrangement.DialogFitSimpleArrangement, IAfterCreateControl {
		public AccountWizardProxyForm() {}

		protected override SimpleArrangement.ArrangementFlags GetRowSizerFlags(int RowIndex) {
			if (RowIndex == 0) {
				return new SimpleArrangement.ArrangementFlags();
			}
			return base.GetRowSizerFlags(RowIndex);
		}
	}
}
