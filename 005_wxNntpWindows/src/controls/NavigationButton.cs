/*
 * Lays out the navigation button by putting its child named "toolbar" into the control's sizer.
 * The child gets proportion 1 and wxEXPAND, so it fills the button.
 */
using System.Windows.Forms.Customization;
using NntpApp.controls;
using wx;
using System.Windows.Forms;
using Control = System.Windows.Forms.Control;

namespace wxNntpWindows.controls
{
    [Customization(typeof(NntpApp.controls.NavigationButton))]
    public class NavigationButton : ILayout
    {
        public void Layout(Control Control)
        {
            Control.WxWidgetsControl.Sizer.Add(Control.Controls["toolbar"].WxWidgetsControl, 1,
                SizerFlags.wxEXPAND);
        }
    }
}
