/*
 * Makes the tabControl child fill the panel's sizer with proportion 1 and expand; the
 * before-create hook changes nothing.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using wx;

using NntpApp.forms;
namespace wxNntpApp.forms
{
  [Customization(typeof(NntpApp.forms.GroupContentSwitchPanel))]
  public class GroupContentSwitchPanel : ILayout, IBeforeCreateControl
  {
    public void BeforeCreateControl(System.Windows.Forms.Control Control)
    {
    }

    public void Layout(Control Control)
    {
       Control.WxWidgetsControl.Sizer.Add(Control.Controls["tabControl"].WxWidgetsControl, 1, SizerFlags.wxEXPAND | SizerFlags.wxGROW, 0);
    }
  }
}
