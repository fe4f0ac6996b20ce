/*
 * The password form's layout comes entirely from the inherited dialog-fit arrangement; this class
 * adds nothing of its own.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using NntpApp.nntp.server;
using wx;

namespace wxNntpWindows.nntp.server
{
    [Customization(typeof(NntpApp.nntp.server.FSKPasswordForm))]
    public class FSKPasswordForm : System.Windows.Forms.Customization.SimpleArrangement.DialogFitSimpleArrangement
    {
    }
}
