/*
 * Stacks the article search form vertically: a small top gap, then a row with the label, search
 * box and Go button, then the navigation toolbar, and last the browser control. Every part has
 * 10-pixel side margins.
 */
using System.Windows.Forms.Customization;
using wx;
using System.Windows.Forms;

namespace wxNntpApp.forms
{
    [Customization(typeof(NntpApp.forms.ArticleSearchForm))]
    public class ArticleSearchForm : ILayout
    {
        public ArticleSearchForm() { }
        public void Layout(Control Control)
        {
            Sizer sizer = Control.WxWidgetsControl.Sizer;
            // A 3-pixel spacer sits above the search row, in addition to that row's own 10-pixel
            // top margin.
            sizer.AddSpacer(3);
            Sizer searchPanelSizer = new BoxSizer(Orientation.wxHORIZONTAL);
            searchPanelSizer.Add(Control.Controls["label1"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL | SizerFlags.wxRIGHT, 10);
            searchPanelSizer.Add(Control.Controls["textBoxSearch"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL | SizerFlags.wxRIGHT, 10);
            searchPanelSizer.Add(Control.Controls["buttonGo"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL);
            sizer.Add(searchPanelSizer, 0, SizerFlags.wxTOP | SizerFlags.wxLEFT | SizerFlags.wxRIGHT, 10);
            sizer.Add(Control.Controls["toolbarNav"].WxWidgetsControl, 0, SizerFlags.wxEXPAND | SizerFlags.wxRIGHT | SizerFlags.wxLEFT | SizerFlags.wxTOP, 10);
            // The browser is the only item with proportion 1, so it takes all spare height; the
            // bottom margin closes off the form.
            sizer.Add(Control.Controls["webbrowserControl"].WxWidgetsControl, 1, SizerFlags.wxEXPAND | SizerFlags.wxLEFT | SizerFlags.wxRIGHT | SizerFlags.wxBOTTOM, 10);
        }
    }
}
