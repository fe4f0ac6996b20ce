/*
 * Draws a framed panel whose border colour follows whether its top-level form is active.
 * CreateWxWidgetsControl builds a wx.Panel with a vertical sizer and subscribes to the form's
 * Activated and Deactivate events. It also stores the control for later use. Those handlers update
 * the shared active flag and request a repaint. Paint fills an optional top-to-bottom gradient and
 * draws the border from that flag.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Customization;
using NntpApp.controls;
using wx;
using System.Drawing;
using Control = System.Windows.Forms.Control;

namespace wxNntpWindows.controls
{
    [Customization(typeof(NntpApp.controls.XFrameControl))]
    public class XFrameControl : ICreateWxWidgetsControl, IPaint
    {
        /// <summary>
        /// Written by the form activation handlers and read in Paint to choose the border colour.
        /// </summary>
        private bool active = false;
        /// <summary>
        /// Set in CreateWxWidgetsControl; the event handlers use it to refresh the right widget, so
        /// they depend on creation having run first.
        /// </summary>
        private Control control;

        public void CreateWxWidgetsControl(Control Control)
        {
            Control.WxWidgetsControl = new wx.Panel(
                Control.WxParent, Control.WxWidgetsId, System.Windows.Forms.Control.DefaultPosition, System.Windows.Forms.Control.DefaultSize,
                0x00010000
                , Control.Name);

            // The top-level control is cast with as; the subscriptions below assume it is a Form.
            Form f = Control.TopLevelControl as Form;
            f.Activated += Handle_Activated;
            f.Deactivate += Handle_Deactivated;
            // When the form is disposed, both handlers are unsubscribed so the form no longer
            // refers to this object.
            f.Disposed += (sender, e) =>
            {
                f.Activated -= Handle_Activated;
                f.Deactivate -= Handle_Deactivated;
            };
            this.control = Control;

            Control.WxWidgetsControl.Sizer = new BoxSizer(wx.Orientation.wxVERTICAL);
        }

        public void Handle_Activated(object sender, EventArgs e)
        {
            active = true;
            // Refresh is skipped while the wx widget cannot be used, for example before it exists.
            // The flag still changes, so the next paint shows the new state.
            if (control.CanWxWidgetsControlBeUsed)
            {
                control.WxWidgetsControl.Refresh();
            }
        }

        public void Handle_Deactivated(object sender, EventArgs e)
        {
            active = false;
            if (control.CanWxWidgetsControlBeUsed)
            {
                control.WxWidgetsControl.Refresh();
            }
        }

        public void Paint(Control Control, DC PaintDc)
        {
            NntpApp.controls.XFrameControl cntrl = (NntpApp.controls.XFrameControl)Control;
            System.Drawing.Rectangle rect = Control.WxWidgetsControl.ClientRect;
            // The gradient is drawn only when both colours are non-transparent. Otherwise the
            // panel keeps its plain background and only the border is drawn.
            if (cntrl.ForeColorA != Color.Transparent && cntrl.ForeColorB != Color.Transparent)
            {
                PaintDc.GradientFillLinear(
                    rect, Colour.FindOrCreateColour(cntrl.ForeColorA), Colour.FindOrCreateColour(cntrl.ForeColorB), Direction.wxSOUTH
                );
            }

            // The border uses BorderColor while the form is active and LightGray while it is not.
            wx.Pen borderPen = PenList.ThePenList.FindOrCreatePen(
                new Colour(active ? cntrl.BorderColor : Color.LightGray)
                );
            PaintDc.Pen = borderPen;
            PaintDc.DrawRectangle(rect);
        }
    }
}
