/*
 * Applies the fit-last-row arrangement to the download groups form, with no changes of its own.
 */
using wx;
using System.Windows.Forms.Customization;
using System.Windows.Forms;
using System.Windows.Forms.Customization.SimpleArrangement;

namespace wxNntpApp.forms
{
    [Customization(typeof(NntpApp.forms.DownloadGroups))]
    public class DownloadGroupForm : FitLastRowArrangement
    {
        public DownloadGroupForm() { }
    }
}
