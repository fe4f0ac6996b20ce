/*
 * Draws a two-tone divider line. The orientation is decided at creation by comparing width with
 * height and fixes which minimum dimension the control requests. At paint time the same comparison
 * picks horizontal or vertical drawing.
 */
using System.Windows.Forms.Customization;
using NntpApp.controls;
using wx;
using System.Windows.Forms;
using Control = System.Windows.Forms.Control;

namespace wxNntpWindows.controls
{
    [Customization(typeof(NntpApp.controls.HDividerControl2))]
    public class HDividerControl2 : ICreateWxWidgetsControl, IPaint
    {
        public void CreateWxWidgetsControl(Control Control)
        {
            // A square control counts as vertical, because only a strictly wider size takes the
            // horizontal branch.
            if (Control.Size.Width > Control.Size.Height)
            {
                Control.RequiresMinHeight();
            }
            else
            {
                Control.RequiresMinWidth();
            }

            // The widget is a plain wx.Window with style 0; the Paint hook below supplies all of
            // its visuals.
            Control.WxWidgetsControl = new wx.Window
                (Control.WxParent, Control.WxWidgetsId, System.Windows.Forms.Control.DefaultPosition, System.Windows.Forms.Control.DefaultSize, 0, Control.Name);
        }

        public void Paint(Control Control, DC Dc)
        {
            NntpApp.controls.HDividerControl2 cntrl = (NntpApp.controls.HDividerControl2)Control;
            // ColorA is always drawn at offset 0 and ColorB at offset 1, giving a 2-pixel line
            // with a highlight edge.
            Pen penLeft = PenList.ThePenList.FindOrCreatePen(Colour.FindOrCreateColour(cntrl.ColorA));
            Pen penRight = PenList.ThePenList.FindOrCreatePen(Colour.FindOrCreateColour(cntrl.ColorB));
            // This re-checks the current size, so a control resized across the square point
            // changes drawing direction. The minimum-size choice made at creation does not change.
            if (Control.Width > Control.Height)
            {
                Dc.Pen = penLeft;
                Dc.DrawLine(0, 0, Control.Width, 0);
                Dc.Pen = penRight;
                Dc.DrawLine(0, 1, Control.Width, 1);
            }
            else
            {
                Dc.Pen = penLeft;
                Dc.DrawLine(0, 0, 0, Control.Height);
                Dc.Pen = penRight;
                Dc.DrawLine(1, 0, 1, Control.Height);
            }
        }
    }
}
