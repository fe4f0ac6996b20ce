/*
 * Puts the bar's toolbar child into the control's sizer with default flags, so it keeps its
 * natural size.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using wx;
using NntpApp.controls;


namespace wxNntpApp.forms
{
  [Customization(typeof(NntpApp.controls.ImageButtonBar))]
  public class ImageButtonBar : ILayout
  {
    public void Layout(Control Control)
    {
      Control.WxWidgetsControl.Sizer.Add(Control.Controls["toolbar"].WxWidgetsControl);
    }
  }
}
