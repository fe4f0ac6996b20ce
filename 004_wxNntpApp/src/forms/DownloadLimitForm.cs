/*
 * Applies the standard dialog-fit arrangement to the download limit form, with no changes of its
 * own.
 */
using wx;
using System.Windows.Forms.Customization;
using System.Windows.Forms;
using System.Windows.Forms.Customization.SimpleArrangement;

namespace wxNntpApp.forms
{
    [Customization(typeof(NntpApp.forms.DownloadLimitForm))]
    public class DownloadLimitForm : DialogFitSimpleArrangement
    {
        public DownloadLimitForm() { }
    }
}
