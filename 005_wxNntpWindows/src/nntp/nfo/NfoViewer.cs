/*
 * Lays out the NFO viewer by adding its child "layoutControl" to the form's existing sizer. It
 * uses proportion 1 and wxEXPAND, so that control fills the viewer.
 */
using wx;
using System.Windows.Forms;
using Control = System.Windows.Forms.Control;

namespace wxNntpWindows.nntp.nfo
{
    [System.Windows.Forms.Customization.Customization(typeof(NntpApp.forms.NfoViewer))]
    public class NfoViewer : System.Windows.Forms.Customization.ILayout
    {
        public void Layout(Control Control)
        {
            Sizer sizerMain = Control.WxWidgetsControl.Sizer;
            sizerMain.Add(Control.Controls["layoutControl"].WxWidgetsControl, 1, SizerFlags.wxEXPAND);
        }
    }
}
