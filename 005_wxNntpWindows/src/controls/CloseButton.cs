/*
 * Hooks into how the close-button control is built for wx. Before creation it asks for a minimum
 * height and width. At layout it adds the child named "imageButton" to the control's own sizer
 * with default sizing.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using NntpApp.controls;
using wx;
using Control = System.Windows.Forms.Control;

namespace wxNntpWindows.controls
{
    [Customization(typeof(NntpApp.controls.CloseButton))]
    public class CloseButton : IBeforeCreateControl, ILayout
    {
        public void BeforeCreateControl(Control Control)
        {
            Control.RequiresMinHeight();
            Control.RequiresMinWidth();
        }

        public void Layout(Control Control)
        {
            Control.WxWidgetsControl.Sizer.Add(Control.Controls["imageButton"].WxWidgetsControl);
        }
    }
}
