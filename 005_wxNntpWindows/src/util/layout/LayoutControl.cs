/*
 * Sends a wx paint to the layout control's own paint routine. The wx DC is placed on the control's
 * context for the length of the call. The routine gets PaintEventArgs with no Graphics and an
 * empty rectangle, so it must draw through the context's DC.
 */
using System.Windows.Forms.Customization;
using wx;
using NntpApp.util.layout;
using System.Windows.Forms;
using Control = System.Windows.Forms.Control;

namespace wxNntpWindows.util.layout
{
    [Customization(typeof(NntpApp.util.layout.LayoutControl))]
    public class LayoutControl : IPaint
    {
        public void Paint(Control Control, DC PaintDc)
        {
            NntpApp.util.layout.LayoutControl cntrl = (NntpApp.util.layout.LayoutControl)Control;
            cntrl.Context.Dc = PaintDc;

            cntrl.LayoutControl_Paint(Control, new PaintEventArgs(null, System.Drawing.Rectangle.Empty));

            // Clearing the DC after the call means the context keeps no reference to this paint DC
            // once painting ends.
            cntrl.Context.Dc = null;
        }
    }
}
