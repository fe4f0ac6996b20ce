/*
 * Marks this empty DialogFitSimpleArrangement subclass, through the Customization attribute, as
 * the customization for NntpApp.forms.InfoAccountNotFoundForm.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using System.Windows.Forms.Customization.SimpleArrangement;

using NntpApp.forms;
using NntpApp.nntp;
using NntpApp.util;
using NntpApp.util.io;

namespace wxNntpApp.forms
{
	[Customization(typeof(NntpApp.forms.InfoAccountNotFoundForm))]
	public class InfoAccountNotFoundForm : DialogFitSimpleArrangement
	{
		public InfoAccountNotFoundForm() { }
	}
}
