/*
 * Arranges the article buttons bar as one horizontal row: the toolbar on the left with a 10-pixel
 * right gap, then the info label centred vertically.
 */
using System.Windows.Forms.Customization;
using System.Windows.Forms;
using wx;


namespace wxNntpApp.forms
{
    [Customization(typeof(NntpApp.forms.ArticleButtonsBar))]
    public class ArticleButtonsBar : ILayout
    {
        public ArticleButtonsBar() { }
        public void Layout(Control Control)
        {
            Sizer sizer = Control.WxWidgetsControl.Sizer;
            ((BoxSizer)sizer).Orientation = Orientation.wxHORIZONTAL;
            sizer.Add(Control.Controls["toolbar"].WxWidgetsControl, 0, SizerFlags.wxALIGN_LEFT | SizerFlags.wxRIGHT, 10);
            sizer.Add(Control.Controls["labelInfo"].WxWidgetsControl, 0, SizerFlags.wxALIGN_CENTER_VERTICAL, 0);
        }
    }
}
