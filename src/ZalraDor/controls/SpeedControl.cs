/*
 * A WinForms user control that draws a horizontal speed bar. Callers push the current speed, an
 * optional fixed maximum and a flat-rate ratio through SetSpeed, which stores them and requests a
 * repaint. The Paint handler sizes the bar as speed over maximum, capped at full width, and blends
 * its gradient from the normal colors toward the flat colors as the ratio rises. Without a fixed
 * maximum, the maximum follows the speed as a slow moving average with a floor.
 */
using System;
using System.Drawing;
using System.Media;
using System.Windows.Forms;
using System.ComponentModel;

namespace ZalraDor.controls
{
    /// <summary>
    /// Summary description for SpeedControl.
    /// </summary>
    public class SpeedControl : System.Windows.Forms.UserControl
    {
        #region member declarations
        private double speed, maxSpeed;

        private double flatrateRatio;

        /// <summary>
        /// Weight of the newest speed in the moving-average maximum used when no fixed maximum is
        /// given.
        /// </summary>
        private const double speedDecrement = 0.02;
        public static readonly Color colorNormalA = Color.FromArgb(4, 103, 203);
        public static readonly Color colorNormalB = Color.FromArgb(2, 162, 255);
        public static readonly Color colorFlatA = Color.FromArgb(13, 110, 31);
        public static readonly Color colorFlatB = Color.FromArgb(48, 212, 114);

        /// <summary>
        /// Lowest automatic maximum (12800), so low speeds do not fill the bar.
        /// </summary>
        private const double minMaxSpeed = 100 * 128;
        #endregion

        #region constructor/destructor
        public SpeedControl()
        {
            InitializeComponent();

            // Double buffering avoids flicker, since SetSpeed may invalidate often.
            base.SetStyle(ControlStyles.DoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
        }
        #endregion

        #region properties
        public double MaxSpeed
        {
            get { return maxSpeed; }
        }
        public double Speed
        {
            get { return speed; }
        }
        public double FlatRateRatio
        {
            get { return flatrateRatio; }
        }
        #endregion

        #region methods
        public void SetSpeed(double speed, int maxSpeed, double flatrateRatio)
        {
            double oldValue = this.speed;

            this.speed = speed;
            this.flatrateRatio = flatrateRatio;

            if (maxSpeed > 0)
                this.maxSpeed = maxSpeed;
            else {
                // A peak above the current maximum raises it at once. Lower speeds only pull it
                // down slowly: with a maximum of 20000 and a speed of 10000, it becomes 0.02*10000
                // + 0.98*20000 = 19800.
                if (speed > this.maxSpeed)
                    this.maxSpeed = speed;
                // A zero or negative speed leaves the automatic maximum unchanged.
                if (speed > 0) {
                    this.maxSpeed = speedDecrement * speed + (1.0 - speedDecrement) * this.maxSpeed;
                    if (this.maxSpeed < minMaxSpeed)
                        this.maxSpeed = minMaxSpeed;
                }
            }
            // Skips the repaint only when both the old and the new speed are zero.
            if (oldValue != 0 || this.speed != 0 || oldValue != this.speed)
                this.Invalidate();
        }
        #endregion

        #region Dispose
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if(disposing == true)
            {
            }
            base.Dispose(disposing);
        }
        #endregion

        #region InitializeComponent
        // NOTE: The following procedure is required by the Windows.Forms Designer.
        // It can be modified using the Windows.Forms Designer.  Do not modify it
        // using the code editor.
        private void InitializeComponent()
        {
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Name = "SpeedControl";
            this.Size = new System.Drawing.Size(232, 16);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.SpeedControl_Paint);
        }
        #endregion

        #region event handling
        private void SpeedControl_Paint(object sender, PaintEventArgs e)
        {
            try {
                Graphics g = e.Graphics;

                g.Clear(BackColor);

                NntpApp.util.GraphicsUtil.Draw3DBarVerticalGradient(g, System.Drawing.SystemColors.ControlLightLight, System.Drawing.SystemColors.ControlLight, 0, 0, this.Width - 2, this.Height - 1);

                // maxSpeed stays zero until the first positive update, so this guard avoids
                // dividing by zero.
                double ratio = maxSpeed > 0 ? speed / maxSpeed : 0;

                ratio = Math.Min(ratio, 1);

                // At the default width of 232 the inner width is 226, so a ratio of 0.5 gives a
                // 113-pixel bar.
                Rectangle rect = new Rectangle(2, 2, (int)(ratio*(Width-6)), Height-5);

                Color colorA = MixColors(colorNormalA, colorFlatA, flatrateRatio);
                Color colorB = MixColors(colorNormalB, colorFlatB, flatrateRatio);

                DrawSpeedBar(g, rect, colorA, colorB);
            }
            catch (Exception ex) {
                // Errors are logged instead of thrown out of the paint event.
                NntpApp.nntp.AppLog.Log("SpeedControl.SpeedControl_Paint", ex);
            }
        }

        #endregion

        private static void DrawSpeedBar(Graphics g, Rectangle rect, Color colorA, Color colorB)
        {
            // Bars of zero or one pixel are not drawn.
            if (rect.Width <= 1)
                return;

            NntpApp.util.GraphicsUtil.Draw3DBarHorizontalGradient(g, colorA, colorB, rect.Left, rect.Top, rect.Right, rect.Bottom);
        }

        /// <summary>
        /// Blends each channel linearly, with ratioB clamped to 0..1. For example, 0.5 between
        /// (4,103,203) and (13,110,31) gives (8,106,117). Alpha is dropped, so the result is
        /// opaque.
        /// </summary>
        public static Color MixColors(Color a, Color b, double ratioB)
        {
            if (ratioB <= 0)
                return a;
            if (ratioB >= 1)
                return b;

            double ratioA = 1.0 - ratioB;

            return Color.FromArgb((int)(a.R*ratioA + b.R*ratioB),
                                    (int)(a.G*ratioA + b.G*ratioB),
                                    (int)(a.B*ratioA + b.B*ratioB));
        }

    }
}
