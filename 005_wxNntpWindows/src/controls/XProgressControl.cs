/*
 * Paints a progress bar from the control's Value. It fills a left-to-right background gradient in
 * system control colours and draws a 3D border. Then it overlays a second gradient whose width is
 * proportional to the value. The widget is a wx.Window created at the control's initial size.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using NntpApp.controls;
using wx;
using NntpApp.util;
using Control = System.Windows.Forms.Control;

namespace wxNntpWindows.controls
{
    [Customization(typeof(NntpApp.controls.XProgressControl))]
    public class XProgressControl : ICreateWxWidgetsControl, IPaint
    {
        public void Paint(Control Control, DC PaintDc)
        {
            NntpApp.controls.XProgressControl cntrl = (NntpApp.controls.XProgressControl)Control;
            // Value is clamped to 0..100, so out-of-range values draw an empty or full bar instead
            // of spilling past the border.
            int _progress = Math.Max(0, Math.Min(100, cntrl.Value));

            System.Drawing.Rectangle rect = Control.WxWidgetsControl.ClientRect;
            PaintDc.GradientFillLinear(
                rect, Colour.FindOrCreateColour(WinUtil.ColorControl), Colour.FindOrCreateColour(WinUtil.ColorControlLight), Direction.wxEAST
                );
            PaintHelper.DrawD3Rectangle(PaintDc, rect);

            // Four pixels are reserved for the border, and integer division rounds down. With a
            // 104-pixel-wide rect and 50 percent, progressWidth = 50 * 100 / 100 = 50.
            int progressWidth = _progress * (rect.Width - 4) / 100;
            // At 0 percent, or with a rect too narrow for the product to reach 100, nothing is
            // filled and only the background and border show.
            if (progressWidth > 0)
            {
                PaintDc.GradientFillLinear(
                    1, 1, progressWidth + 3, rect.Height - 1,
                    Colour.FindOrCreateColour(NntpApp.controls.XProgressControl.ColorProgressA),
                    Colour.FindOrCreateColour(NntpApp.controls.XProgressControl.ColorProgressB),
                    Direction.wxEAST);
            }
        }

        public void CreateWxWidgetsControl(System.Windows.Forms.Control Control)
        {
            Control.WxWidgetsControl = new wx.Window(
                Control.WxParent, Control.WxWidgetsId, System.Windows.Forms.Control.DefaultPosition, Control.InitialSize,
                0x00010000, Control.Name);
        }
    }
}
