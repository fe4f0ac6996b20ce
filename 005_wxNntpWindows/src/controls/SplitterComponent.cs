/*
 * Gives the splitter component a widget-creation hook with an empty body. No wx widget is built
 * for it at this point.
 */
using System.Windows.Forms.Customization;
using NntpApp.controls;
using wx;
using System.Windows.Forms;
using Control = System.Windows.Forms.Control;

namespace wxNntpWindows.controls
{
    [Customization(typeof(global::NntpApp.controls.SplitterComponent))]
    public class SplitterComponent : ICreateWxWidgetsControl
    {
        public void CreateWxWidgetsControl(Control Control)
        {
        }
    }
}
