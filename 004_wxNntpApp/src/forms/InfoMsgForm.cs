/*
 * Serves two dialog types through two attributes, so both must contain controls named
 * "layoutControl", "checkBoxConfirm" and "buttonOK". A new vertical sizer lets the layout control
 * fill the space, with a 10 px border everywhere except the bottom. A bottom row puts the checkbox
 * on the left and the OK button on the right. The sizer is assigned to the window last.
 */
using wx;
using System.Windows.Forms.Customization;
using System.Windows.Forms;

namespace wxNntpApp.forms
{
    [CustomizationAttribute(typeof(ZalraDor.forms.InfoMsgForm))]
    [CustomizationAttribute(typeof(ZalraDor.upload.InfoUploadForm))]
    public class InfoMsgForm : ILayout
    {   
        public void Layout(Control Control)
        {
            Sizer mainSizer = new BoxSizer(Orientation.wxVERTICAL);

            mainSizer.Add(Control.Controls["layoutControl"].WxWidgetsControl,
                1, SizerFlags.wxEXPAND | SizerFlags.wxLEFT | SizerFlags.wxRIGHT | SizerFlags.wxTOP, 10);
                        
            Sizer checkBoxSizer = new BoxSizer(Orientation.wxHORIZONTAL);

            checkBoxSizer.Add(Control.Controls["checkBoxConfirm"].WxWidgetsControl);
            checkBoxSizer.AddStretchSpacer();
            checkBoxSizer.Add(Control.Controls["buttonOK"].WxWidgetsControl);
            
            mainSizer.Add(checkBoxSizer, 0, SizerFlags.wxALL | SizerFlags.wxGROW, 10);
                                  
            Control.WxWidgetsControl.Sizer = mainSizer;
        }
    }
}
