/*
 * Lays out a tab in the sizer the control already owns. A title label and a toolbar are added at
 * proportion 0, then the tab control at proportion 1, so it alone receives the leftover space
 * along the sizer's direction; each item gets a 10 px border.
 */
using wx;
using System.Windows.Forms.Customization;
using System.Windows.Forms;

namespace wxNntpApp.forms
{
    [CustomizationAttribute(typeof(ZalraDor.garnefen.GarnefenTab))]
    public class GarnefenTab : ILayout
    {
        
        public void Layout(Control Control)
        {      
      
            Sizer mainSizer = Control.WxWidgetsControl.Sizer;

            mainSizer.Add(Control.Controls["labelTitle"].WxWidgetsControl,
                0, SizerFlags.wxLEFT | SizerFlags.wxRIGHT | SizerFlags.wxTOP, 10);
            mainSizer.Add(Control.Controls["toolbar"].WxWidgetsControl, 
                0, SizerFlags.wxLEFT | SizerFlags.wxRIGHT | SizerFlags.wxTOP | SizerFlags.wxEXPAND, 10);
            mainSizer.Add(Control.Controls["tabControl"].WxWidgetsControl, 1, 
                SizerFlags.wxALIGN_TOP | SizerFlags.wxALL | SizerFlags.wxEXPAND, 10);            
        }
       
    }
}
