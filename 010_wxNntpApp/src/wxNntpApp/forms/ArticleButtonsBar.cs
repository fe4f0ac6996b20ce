/*
 * Lays out the article toolbar on one line by switching the control's existing sizer to
 * horizontal. It then adds the toolbar with a 10-pixel right gap, followed by the info label
 * centred vertically.
 */
using NntpApp.controls;
using System.Windows.Forms.Customization;
using System.Windows.Forms;

using wx;

namespace wxNntpApp.forms {
    [CustomizationAttribute(typeof(NntpApp.controls.ArticleToolbar))]
    public class ArticleButtonsBar:  ILayout {
        public ArticleButtonsBar() { }

        
        public void Layout(Control Control) {
            // The cast that follows requires this sizer to be a BoxSizer.
            Sizer sizer = Control.WxWidgetsControl.Sizer;
            ((BoxSizer) sizer).Orientation = Orientation.Horizontal;
            sizer.Add(Control.Controls["toolbar"].WxWidgetsControl, 0, SizerFlags.Right, 10);

            sizer.Add(Control.Controls["labelInfo"].WxWidgetsControl, 0, SizerFlags.AlignCenterVertical, 0);
        } 
    }
}
