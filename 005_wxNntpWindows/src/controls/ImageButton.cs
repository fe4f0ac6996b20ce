/*
 * Prepares the image button before its widget exists. It asks for self-painting so its own paint
 * code draws it, and for minimum height and width.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using NntpApp.controls;

namespace wxNntpWindows.controls
{
    [Customization(typeof(NntpApp.controls.ImageButton))]
    public class ImageButton : IBeforeCreateControl
    {
        public void BeforeCreateControl(Control Control)
        {
            Control.RequiresSelfPainting();

            Control.RequiresMinHeight();
            Control.RequiresMinWidth();
        }
    }
}
