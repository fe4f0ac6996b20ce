/*
 * Lays out the list panel in its existing sizer as a toolbar above a table. The toolbar gets
 * 10-pixel left and right borders, and the table expands to fill the remaining height.
 */
using NntpApp.garnefen;
using System.Windows.Forms.Customization;
using System.Windows.Forms;
using wx;

namespace wxNntpApp.forms {
    [CustomizationAttribute(typeof(NntpApp.garnefen.GarnefenListPanel))]
    public class GarnefenListPanel :  ILayout {
        public GarnefenListPanel() { }

        public void Layout(Control Control) {
            Sizer sizer = Control.WxWidgetsControl.Sizer;

            sizer.Add(Control.Controls["toolbar"].WxWidgetsControl, 0, SizerFlags.Left | SizerFlags.Right, 10);
            sizer.Add(Control.Controls["table"].WxWidgetsControl, 1, SizerFlags.Expand | SizerFlags.All | SizerFlags.Bottom | SizerFlags.Left, 10);
        } 
    }
}
