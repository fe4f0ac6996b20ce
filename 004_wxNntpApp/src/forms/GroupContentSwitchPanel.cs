/*
 * BeforeCreateControl does nothing. Layout adds the tab control to the panel's existing sizer with
 * proportion 1 and wxEXPAND, so it fills the whole panel.
 */
using System.Windows.Forms.Customization;
using wx;
using System.Windows.Forms;

namespace wxNntpApp.forms
{
    [Customization(typeof(NntpApp.forms.GroupContentSwitchPanel))]
    public class GroupContentSwitchPanel : ILayout, IBeforeCreateControl
    {
        public GroupContentSwitchPanel() { }

        public void BeforeCreateControl(Control Control)
        { }

        public void Layout(Control Control)
        {
            Control.WxWidgetsControl.Sizer.Add(Control.Controls["tabControl"].WxWidgetsControl, 1, SizerFlags.wxEXPAND, 0);
        }
    }
}
