/*
 * Customizes the panel separator. Before creation it fixes minimum dimensions and sets an initial
 * size. At paint time it only clears the area to the DC's background.
 */
using System.Drawing;
using System.Windows.Forms.Customization;
using NntpApp.controls;
using System.Windows.Forms;
using wx;
using Control = System.Windows.Forms.Control;

namespace wxNntpWindows.controls
{
    [Customization(typeof(NntpApp.controls.PanelSeperatorControl))]
    public class PanelSeperatorControl : IBeforeCreateControl, IPaint
    {
        public void BeforeCreateControl(Control Control)
        {
            Control.RequiresMinHeight();
            Control.RequiresMinWidth();
            // This size is set after the minimum-size requests, so the separator starts at 50 by
            // 30 pixels.
            Control.Size = new System.Drawing.Size(50, 30);
        }

        public void Paint(Control Control, wx.DC Dc)
        {
            Dc.Clear();
        }
    }
}
