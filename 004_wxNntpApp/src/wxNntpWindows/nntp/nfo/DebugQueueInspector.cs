/*
 * Puts the debug queue textBox into the form's existing sizer with proportion 1 and wxEXPAND, so
 * the text fills the whole window in both directions.
 */
using Nntp = NntpApp.nntp;
using System.Windows.Forms;
using wxNntpApp.controls;
using wx=global::wx;

namespace wxNntpWindows.nntp.nfo
{
    [System.Windows.Forms.Customization.CustomizationAttribute(typeof(NntpApp.forms.DebugQueueInspector))]
    public class DebugQueueInspector : System.Windows.Forms.Customization.ILayout
    {
        public void Layout(Control Control)
        {
            wx.Sizer baseSizer = Control.WxWidgetsControl.Sizer;

            baseSizer.Add(Control.Controls["textBox"].WxWidgetsControl, 1, wx.SizerFlags.wxEXPAND);
            

        }
    }
}
