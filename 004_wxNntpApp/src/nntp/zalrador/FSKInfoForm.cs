/*
 * Applies the base dialog-fit simple arrangement to the info form unchanged; the class adds
 * nothing of its own.
 */
namespace wxNntpApp.nntp.zalrador
{
	using System.Windows.Forms;
	using System.Windows.Forms.Customization;
	using System.Windows.Forms.Customization.SimpleArrangement;
	using ZalraDor.forms;

	[CustomizationAttribute(typeof(ZalraDor.forms.FSKInfoForm))]
	public class FSKInfoForm : DialogFitSimpleArrangement
	{

	}
}
