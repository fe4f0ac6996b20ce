/*
 * Lays out the about dialog in a new vertical sizer holding, in order, the picture, a
 * version/email row, a text label and an OK button. It then shrinks the window to fit them.
 */
using Nntp = NntpApp.nntp;
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using wx = global::wx;
using NntpApp.util;
using NntpApp;

namespace wxNntpApp.forms
{
    [CustomizationAttribute(typeof(ZalraDor.forms.InfoAboutForm))]
    public class InfoAboutForm : ILayout, IBeforeCreateControl
    {
        public void BeforeCreateControl(Control control)
        {
        }

        public void Layout(System.Windows.Forms.Control Control)
        {
            
            wx.Sizer basesizer = new wx.BoxSizer(wx.Orientation.wxVERTICAL);
            basesizer.AddSpacer(10);
            basesizer.Add(Control.Controls["pictureBox1"].WxWidgetsControl, 1, wx.SizerFlags.wxRIGHT, 100);

            wx.Sizer subSizer = new wx.BoxSizer(wx.Orientation.wxHORIZONTAL);
            subSizer.Add(Control.Controls["labelVersion"].WxWidgetsControl);
            // The stretch spacer pushes the email link to the right edge and leaves the version
            // label on the left.
            subSizer.AddStretchSpacer();
            subSizer.Add(Control.Controls["linkEMail"].WxWidgetsControl);
            basesizer.Add(subSizer, 0, wx.SizerFlags.wxALL | wx.SizerFlags.wxEXPAND, 10);


            basesizer.Add(Control.Controls["label1"].WxWidgetsControl, 0, wx.SizerFlags.wxLEFT, 10);
           

            basesizer.Add(Control.Controls["buttonOK"].WxWidgetsControl, 0, wx.SizerFlags.wxALIGN_RIGHT | wx.SizerFlags.wxALL, 10);
            Control.WxWidgetsControl.Sizer = basesizer;
            // Fit sizes the window to the sizer's minimum size, so the sizer must already be
            // assigned on the line before.
            Control.WxWidgetsControl.Fit();    
        }
    }
}
