/*
 * Fills the control's existing sizer with whichever of two search panels are present, looking each
 * up by name and skipping it when the lookup yields null.
 */
using System.Windows.Forms.Customization;
using System.Windows.Forms;
using wx;

namespace wxNntpApp.forms
{
    [CustomizationAttribute(typeof(ZalraDor.search.SearchForm))]
    public class SearchForm : ILayout
    {
        public void Layout(Control Control)
        {
            Sizer mainSizer = Control.WxWidgetsControl.Sizer;

            Control zalraDor = Control.Controls["zalraDorSearchForm"];
            // When both panels are present, each gets proportion 1, so they split the free space
            // equally.
            if (zalraDor != null)
            {
                mainSizer.Add(Control.Controls["zalraDorSearchForm"].WxWidgetsControl,
                      1,
                      SizerFlags.wxEXPAND,
                      0);
            }

            Control external = Control.Controls["externalSearch"];
            if (external != null)
            {
                mainSizer.Add(Control.Controls["externalSearch"].WxWidgetsControl,
                    1,
                    SizerFlags.wxEXPAND,
                    0);
            }
        }
    }
}
