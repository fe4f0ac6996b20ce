/*
 * Lays out the transfer list by adding the queue panel to the control's existing sizer with
 * proportion 1 and wxGROW, so it fills the space.
 */
using System.Windows.Forms.Customization;
using System.Windows.Forms;
using wx;

namespace wxNntpApp.forms
{
    [CustomizationAttribute(typeof(ZalraDor.forms.TransferListPanel))]
    public class TransferListPanel : ILayout
    {
        public void Layout(Control Control)
        {
            Sizer mainSizer = Control.WxWidgetsControl.Sizer;

            mainSizer.Add(Control.Controls["queuePanel"].WxWidgetsControl, 
                1, 
                SizerFlags.wxGROW);
        }

    }
}
