/*
 * Keeps the base dialog arrangement for the proxy page, except that row 0 gets a
 * default-constructed ArrangementFlags instead of the base flags.
 */
using System.Windows.Forms.Customization;
using System.Windows.Forms.Customization.SimpleArrangement;


namespace wxNntpApp.forms
{
    [Customization(typeof(NntpApp.forms.AccountWizardProxyForm))]
    public class AccountWizardProxyForm : DialogFitSimpleArrangement
    {
        public AccountWizardProxyForm() { }
        protected override ArrangementFlags GetRowSizerFlags(int RowIndex)
        {
            return RowIndex == 0 ? new ArrangementFlags() : base.GetRowSizerFlags(RowIndex);
        }
    }
}
