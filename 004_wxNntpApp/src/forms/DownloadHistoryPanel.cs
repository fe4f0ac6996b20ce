/*
 * Lays out the download history panel from top to bottom: the toolbar, a search row, and the
 * table. The search row holds the search label, the text box, the close button and the "only new"
 * checkbox. The table takes all remaining height.
 */
using wx;
using System.Windows.Forms;
using System.Windows.Forms.Customization;

namespace wxNntpApp.forms
{
    [Customization(typeof(NntpApp.forms.DownloadHistoryPanel))]
    public class DownloadHistoryPanel : ILayout
    {
        public DownloadHistoryPanel() { }

        public void Layout(Control Control)
        {
            Sizer mainSizer = Control.WxWidgetsControl.Sizer;

            mainSizer.Add(Control.Controls["toolbar"].WxWidgetsControl, 0, SizerFlags.wxALIGN_LEFT | SizerFlags.wxLEFT | SizerFlags.wxRIGHT, 10);

            Sizer searchSizer = new BoxSizer(Orientation.wxHORIZONTAL);
            searchSizer.Add(Control.Controls["label1"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL | SizerFlags.wxRIGHT, 10);
            searchSizer.Add(Control.Controls["textSearch"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL | SizerFlags.wxRIGHT ,10);

            // The 20-pixel gap after the close button keeps the checkbox apart from the search
            // controls.
            searchSizer.Add(Control.Controls["closeButton"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL|SizerFlags.wxRIGHT , 20);
            searchSizer.Add(Control.Controls["checkOnlyNew"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL, 0);

            mainSizer.Add(searchSizer, 0, SizerFlags.wxLEFT|SizerFlags.wxRIGHT|SizerFlags.wxTOP, 10); 
            // Proportion 1 with wxEXPAND gives the table all spare space; its top margin separates
            // it from the search row.
            mainSizer.Add(Control.Controls["table"].WxWidgetsControl, 1, SizerFlags.wxEXPAND | SizerFlags.wxLEFT | SizerFlags.wxRIGHT|SizerFlags.wxBOTTOM | SizerFlags.wxTOP, 10);
        }

    }
}
