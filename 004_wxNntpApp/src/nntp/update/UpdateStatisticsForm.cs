/*
 * Adds the statistics table and the OK button to the form's existing sizer. The table takes all
 * spare height with 10px margins on three sides. The OK button sits right-aligned with a 10px
 * margin all round.
 */
using Nntp = NntpApp.nntp;
using System.Windows.Forms;
using wx=global::wx;
using System.Windows.Forms.Customization;


namespace wxNntpApp.nntp.update
{
    [CustomizationAttribute(typeof(ZalraDor.nntp.update.UpdateStatisticsForm))]
    public class UpdateStatisticsForm : System.Windows.Forms.Customization.ILayout
    {

        public void Layout(Control Control)
        {            
            wx.Sizer baseSizer = Control.WxWidgetsControl.Sizer;

            baseSizer.Add(Control.Controls["table"].WxWidgetsControl, 1, wx.SizerFlags.wxLEFT | wx.SizerFlags.wxRIGHT | wx.SizerFlags.wxTOP | wx.SizerFlags.wxEXPAND, 10);
            baseSizer.Add(Control.Controls["buttonOK"].WxWidgetsControl, 0, wx.SizerFlags.wxALIGN_RIGHT | wx.SizerFlags.wxALL, 10);
        }

    }
}
