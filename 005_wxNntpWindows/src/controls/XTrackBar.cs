/*
 * Paints a track bar. A solid background comes first, then a horizontal bar split into three runs:
 * up to the value, from the value to the available value, and from there to the end. A two-pixel
 * slider marks the value. The bar is 6 pixels high, centred vertically, and drawn one coloured row
 * at a time by DrawBar.
 */
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using NntpApp.controls;
using wx;
using System.Drawing;

namespace wxNntpWindows.controls
{
    [Customization(typeof(NntpApp.controls.XTrackBar))]
    public class XTrackBar : IBeforeCreateControl, IPaint
    {
        public void BeforeCreateControl(System.Windows.Forms.Control Control)
        {
            Control.RequiresMinHeight();
            Control.RequiresSelfPainting();
        }

        public void Paint(System.Windows.Forms.Control Control, DC Dc)
        {
            NntpApp.controls.XTrackBar cntrl = (NntpApp.controls.XTrackBar)Control;

            // background
            if (Control.BackColor != Color.Transparent)
            {
                Dc.Background = BrushList.TheBrushList.FindOrCreateBrush
                    (Colour.FindOrCreateColour(Control.BackColor), FillStyle.wxSOLID);
            }
            else
            {
                Dc.Background = BrushList.TheBrushList.FindOrCreateBrush
                        (Control.WxWidgetsControl.BackgroundColour, FillStyle.wxSOLID);
            }
            Dc.Clear();

            // draw line
            int width = Control.ClientRectangle.Width;
            // Controls narrower than 5 pixels are only cleared, with no bar or slider.
            if (width < 5)
            {
                return;
            }
            int height = 6;
            int top = (Control.ClientRectangle.Height - height) / 2;

            // value
            double valuePer = (double)(cntrl.value - cntrl.minimum) / (double)(cntrl.maximum - cntrl.minimum);
            // The value uses width - 3 so the slider lines at +1 and +2 stay inside the control.
            // At the maximum, pixelsValue = width - 3 and the lines land at width - 2 and width -
            // 1.
            int pixelsValue = (int)((width - 3) * valuePer);

            // available value
            double availablePer = (double)(cntrl.availableValue - cntrl.minimum) / (double)(cntrl.maximum - cntrl.minimum);
            // Example: range 0..100, value 50, available 80, width 103. This gives pixelsValue =
            // 50 and pixelsAvailable = 82, so the runs are 0..50, 50..82 and 82..103.
            int pixelsAvailable = (int)((width) * availablePer);

            // draw
            DrawBar(Dc, NntpApp.controls.XTrackBar.colorLeft, 0, top, pixelsValue, height);
            // The middle run appears only when the available value lies to the right of the value.
            if (pixelsAvailable > pixelsValue)
            {
                DrawBar(Dc, NntpApp.controls.XTrackBar.colorRight, pixelsValue, top, pixelsAvailable - pixelsValue, height);
            }

            // The unavailable run is skipped when the available value reaches the full width.
            if (pixelsAvailable < width)
            {
                DrawBar(Dc, NntpApp.controls.XTrackBar.colorNotAvailable, pixelsAvailable, top, width - pixelsAvailable, height);
            }

            // Draw slider
            Dc.Pen = PenList.ThePenList.FindOrCreatePen(Colour.FindOrCreateColour(NntpApp.controls.XTrackBar.colorSlider));
            // The slider is two 1-pixel vertical lines in two colours. They extend 1 pixel above
            // the bar and reach its bottom.
            Dc.DrawLine(pixelsValue + 1, top - 1, pixelsValue + 1, top + height);

            Dc.Pen = PenList.ThePenList.FindOrCreatePen(Colour.FindOrCreateColour(NntpApp.controls.XTrackBar.colorSlider2));
            Dc.DrawLine(pixelsValue + 2, top - 1, pixelsValue + 2, top + height);
        }

        /// <summary>
        /// Fills a bar of the given height with one horizontal line per row, using colors[i] for
        /// row i. colors therefore needs at least height entries; Paint passes 6. Bars 2 or more
        /// pixels wide also get vertical end lines in colors[0].
        /// </summary>
        private void DrawBar(DC Dc, Color[] colors, int left, int top, int width, int height)
        {
            int right = left + width;
            int bottom = top + height;

            // A zero or negative width draws nothing.
            if (width >= 1)
            {
                for (int i = 0; i < height; i++)
                {
                    Dc.Pen = PenList.ThePenList.FindOrCreatePen(Colour.FindOrCreateColour(colors[i]));
                    Dc.DrawLine(left, i + top, right, i + top);
                }
            }

            if (width >= 2)
            {
                Dc.Pen = PenList.ThePenList.FindOrCreatePen(Colour.FindOrCreateColour(colors[0]));
                Dc.DrawLine(left, top, left, bottom);
                Dc.DrawLine(right, top, right, bottom);
            }
        }
    }
}
