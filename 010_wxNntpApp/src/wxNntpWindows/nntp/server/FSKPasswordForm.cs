/*
 * Gives the password dialog the stock dialog arrangement by deriving from
 * DialogFitSimpleArrangement with no overrides.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using System.Windows.Forms.Customization.SimpleArrangement;
using wx;
using NntpApp.forms;

namespace wxNntpWindows.nntp.server
{
  [Customization(typeof(NntpApp.forms.FSKPasswordForm))]
  public class FSKPasswordForm : DialogFitSimpleArrangement
  {
  }
}
