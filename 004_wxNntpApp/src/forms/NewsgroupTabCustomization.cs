/*
 * Gives the newsgroup tab a new vertical sizer. The title label keeps its natural height and spans
 * the width, with 10 px on the left, right and top, while the content panel takes the remaining
 * height with 10 px on every side.
 */
using System.Windows.Forms.Customization;
using wx;
using System.Windows.Forms;

namespace wxNntpApp.forms
{
    [CustomizationAttribute(typeof(ZalraDor.forms.NewsgroupTab))]
    public class NewsgroupTabCustomization : ILayout
    {
        public void Layout(Control Control)
        {
            Sizer mainSizer = new BoxSizer(Orientation.wxVERTICAL);
            mainSizer.Add(Control.Controls["labelTitle"].WxWidgetsControl, 0,
                SizerFlags.wxLEFT | SizerFlags.wxRIGHT | SizerFlags.wxTOP | SizerFlags.wxEXPAND, 10);
            mainSizer.Add(Control.Controls["groupContentPanel"].WxWidgetsControl, 1,
                SizerFlags.wxALL | SizerFlags.wxEXPAND, 10);            
            Control.WxWidgetsControl.Sizer = mainSizer;
        }
    }
}
