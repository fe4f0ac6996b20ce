/*
 * Uses the stock dialog arrangement for the trial account dialog, and before creation marks the
 * captchaImage control as requiring its minimum height.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using System.Windows.Forms.Customization.SimpleArrangement;
using wx;
using NntpApp.forms;

namespace wxNntpApp.nntp.zalrador
{
  [Customization(typeof(NntpApp.nntp.server.TrialAccountForm))]
  public class TrialAccountForm : DialogFitSimpleArrangement, IBeforeCreateControl
  {

    public void BeforeCreateControl(Control Control)
    {
      Control.FindControl("captchaImage").RequiresMinHeight();
      Control.FindControl("captchaImage").RequiresMinHeight();
    }
  }
}
