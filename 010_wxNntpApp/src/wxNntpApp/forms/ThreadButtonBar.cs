/*
 * Adds the toolbar child of the GarnefenToolbar control to that control's sizer with default
 * flags, so it keeps its natural size.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using wx;
using NntpApp.garnefen;

namespace wxNntpApp.forms
{
  [Customization(typeof(GarnefenToolbar))]
  public class ThreadButtonBar : ILayout
  {
    public void Layout(Control Control)
    {
      Control.WxWidgetsControl.Sizer.Add(Control.Controls["toolbar"].WxWidgetsControl);
    }
  }
}
