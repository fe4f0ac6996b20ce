/*
 * Marks the internet panel for relayout on resize. In Layout it appends, to the existing sizer, a
 * toolbar with a 10 px bottom gap and a browser control that takes all remaining space;
 * AfterCreateControl does nothing.
 */
using System.Windows.Forms.Customization;
using ZalraDor.forms;
using wx;
using System.Windows.Forms;

namespace wxNntpApp.forms
{
    [CustomizationAttribute(typeof(ZalraDor.forms.ZalraDorInternetPanel))]
    public class ZalraDorInternetPanel : IBeforeCreateControl, IAfterCreateControl, ILayout
    {
        public void BeforeCreateControl(Control Control)
        {
            Control.RequiresLayoutOnResize();
        }

        public void AfterCreateControl(Control Control)
        {
        }

        public void Layout(Control Control)
        {
            wx.Sizer mainSizer = Control.WxWidgetsControl.Sizer;
            mainSizer.Add(Control.Controls["toolbar"].WxWidgetsControl,
                0, SizerFlags.wxGROW | SizerFlags.wxBOTTOM,
                10);
            mainSizer.Add(Control.Controls["webbrowserControl"].WxWidgetsControl,
                1, SizerFlags.wxEXPAND,
                0);
        }
    }
}
