/*
 * Lays out the article list panel in its existing sizer as two stacked parts. The top part is a
 * horizontal bar with the buttons bar on the left and the search label and text box pushed to the
 * right. The table below takes all remaining height.
 */
using NntpApp.forms;
using System.Windows.Forms.Customization;
using System.Windows.Forms;
using wx;

namespace wxNntpApp.forms {
    [CustomizationAttribute(typeof(NntpApp.forms.ArticleListPanel))]
    public class ArticleListPanel: ILayout {
        public ArticleListPanel() { }

        public void Layout(Control Control) {
            Sizer sizer = Control.WxWidgetsControl.Sizer;

			BoxSizer sizer2 = new BoxSizer(Orientation.Horizontal);
            sizer2.Add(Control.Controls["articleButtonsBar"].WxWidgetsControl, 0, SizerFlags.Right, 10);
            // The stretch spacer takes up the free width, so the search controls sit at the right
            // edge however wide the panel is.
            sizer2.AddStretchSpacer();
            sizer2.Add(Control.Controls["labelSearch"].WxWidgetsControl, 0, SizerFlags.AlignCenterVertical | SizerFlags.Right, 10);
            sizer2.Add(Control.Controls["searchTextControl"].WxWidgetsControl, 0, SizerFlags.AlignCenterVertical);
            // Proportion 0 keeps the bar at its natural height, while Expand lets it span the full
            // width.
            sizer.Add(sizer2, 0, SizerFlags.Expand | SizerFlags.Bottom, 0);

            // Proportion 1 gives the table all of the panel's spare vertical space.
            sizer.Add(Control.Controls["table"].WxWidgetsControl, 1, SizerFlags.Expand, 0);
        } 
    }
}
