/*
 * Before the link list's widget is created, asks for minimum height and width and for
 * self-painting. The control's own drawing code then renders its contents.
 */
using System.Windows.Forms.Customization;
using NntpApp.controls;
using System.Windows.Forms;
using wx;
using Control = System.Windows.Forms.Control;

namespace wxNntpWindows.controls
{
    [Customization(typeof(NntpApp.controls.LinkListControl))]
    public class LinkListControl : IBeforeCreateControl
    {
        public void BeforeCreateControl(Control Control)
        {
            Control.RequiresMinHeight();
            Control.RequiresMinWidth();
            Control.RequiresSelfPainting();
        }
    }
}
