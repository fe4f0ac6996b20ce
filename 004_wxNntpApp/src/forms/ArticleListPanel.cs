/*
 * Builds the article list panel from a top bar and a table. The bar holds the buttons bar on the
 * left and the search label and box on the right. The table sits below the bar and takes all
 * remaining height.
 */
using System.Windows.Forms.Customization;
using wx;
using System.Windows.Forms;

namespace wxNntpApp.forms
{
    [Customization(typeof(NntpApp.forms.ArticleListPanel))]
    public class ArticleListPanel : ILayout
    {
        public ArticleListPanel() { }
        public void Layout(Control Control)
        {
            Sizer sizer = Control.WxWidgetsControl.Sizer;

            Sizer panelSizer = new BoxSizer(Orientation.wxHORIZONTAL);
            panelSizer.Add(Control.Controls["articleButtonsBar"].WxWidgetsControl, 0, SizerFlags.wxALIGN_LEFT | SizerFlags.wxRIGHT, 10);
            // The stretch spacer soaks up the spare width, which pushes the search label and text
            // box to the right edge.
            panelSizer.AddStretchSpacer();
            panelSizer.Add(Control.Controls["labelSearch"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL | SizerFlags.wxRIGHT, 10);
            panelSizer.Add(Control.Controls["searchTextControl"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL);

            sizer.Add(panelSizer, 0, SizerFlags.wxBOTTOM|SizerFlags.wxEXPAND, 0);
            // Proportion 1 with wxEXPAND lets the table take all height the bar leaves free.
            sizer.Add(Control.Controls["table"].WxWidgetsControl, 1, SizerFlags.wxEXPAND, 0);
        }
    }
}
