/*
 * Binds the join-files form to the dialog-fitting simple arrangement, without changing anything.
 */
namespace wxNntpApp.nntp.rar
{
	[System.Windows.Forms.Customization.Customization( typeof(NntpApp.nntp.rar.JoinFilesForm) )]
	public class JoinFilesForm : System.Windows.Forms.Customization.SimpleArrangement.DialogFitSimpleArrangement
	{
		public JoinFilesForm()
		{
		}
	}
}
