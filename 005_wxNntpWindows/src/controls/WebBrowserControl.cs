/*
 * Lays out the web-browser wrapper by putting its child "webBrowser" into the control's sizer. It
 * uses proportion 1, wxEXPAND and a zero border, so the browser fills the wrapper.
 */
using System.Windows.Forms.Customization;
using NntpApp.controls;
using System.Windows.Forms;
using wx;
using Control = System.Windows.Forms.Control;

namespace wxNntpWindows.controls
{
    [Customization(typeof(NntpApp.controls.WebbrowserControl))]
    public class WebbrowserControl : ILayout
    {
        public void Layout(Control Control)
        {
            Control.WxWidgetsControl.Sizer.Add(Control.Controls["webBrowser"].WxWidgetsControl, 1,
                SizerFlags.wxEXPAND, 0);
        }
    }
}
