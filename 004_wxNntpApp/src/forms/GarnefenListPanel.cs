/*
 * Puts the toolbar at the top of the panel. The table goes below it with proportion 1 and
 * wxEXPAND, so it fills the remaining space, with 10-pixel margins.
 */
using System.Windows.Forms.Customization;
using wx;
using System.Windows.Forms;

namespace wxNntpApp.forms
{
    [Customization(typeof(NntpApp.forms.GarnefenListPanel))]
    public class GarnefenListPanel : ILayout
    {
        public GarnefenListPanel() { }

        public void Layout(Control Control)
        {
            Sizer mainSizer = Control.WxWidgetsControl.Sizer;

            mainSizer.Add(Control.Controls["toolbar"].WxWidgetsControl, 0, SizerFlags.wxALIGN_LEFT | SizerFlags.wxLEFT | SizerFlags.wxRIGHT, 10); 
            mainSizer.Add(Control.Controls["table"].WxWidgetsControl, 1, SizerFlags.wxEXPAND | SizerFlags.wxLEFT | SizerFlags.wxRIGHT|SizerFlags.wxBOTTOM | SizerFlags.wxTOP, 10);

        }

    }
}
