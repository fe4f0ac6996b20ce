/*
 * Uses the stock dialog arrangement, but before creation it sets labelPercent to 35 pixels wide,
 * with -1 as the height, and marks that width as a required minimum.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using System.Windows.Forms.Customization.SimpleArrangement;
using wx;
using NntpApp.forms;


namespace wxNntpApp.forms
{
  [Customization(typeof(NntpApp.forms.PreviewForm))]
  public class PreviewForm : DialogFitSimpleArrangement, IBeforeCreateControl
  {
    public void BeforeCreateControl(Control Control)
    {
      Control.Controls["labelPercent"].DoRequiresMinWidth = true;
      Control.Controls["labelPercent"].Size = new System.Drawing.Size(35, -1);
    }
  }
}
