/*
 * Maps the InfoFeatureNotAvailable form onto DialogFitSimpleArrangement, inheriting that base's
 * behavior and adding none.
 */
using Nntp = NntpApp.nntp;
using System.Windows.Forms;
using wx=global::wx;
using System.Windows.Forms.Customization;

namespace wxNntpApp.forms
{
	[System.Windows.Forms.Customization.Customization(typeof(ZalraDor.forms.InfoFeatureNotAvailable))]
	public class InfoFeatureNotAvailable : System.Windows.Forms.Customization.SimpleArrangement.DialogFitSimpleArrangement
	{
	}
}
