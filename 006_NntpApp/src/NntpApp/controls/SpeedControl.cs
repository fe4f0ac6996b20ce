/*
 * Draws a horizontal gauge of the latest speed as a fraction of a maximum speed. SetSpeed stores
 * the speed and a 0..1 ratio. It takes the maximum from StatusBarPanel.ConnectionSpeed, or lets
 * the maximum drift toward the observed speeds, and then asks for a repaint. The Paint handler
 * fills the bar, blending its colors from the normal pair toward the flat pair by that ratio.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

using NntpApp.util;
using NntpApp.forms;

namespace NntpApp.controls
{
    public class SpeedControl : System.Windows.Forms.UserControl
    {
        double _speed;
        double _maxSpeed;
        double _flatRate;

        const double MIX_SPEED = 0.02; // how quickly to adapt the max speed

        // Never allow 56k max speed mode
        const double AT_LEAST_SPEED = (1024 * 100)/8;
 
        public double MaxSpeed { get{ return _maxSpeed; } }        
        public double Speed { get{ return _speed; } }
        public double FlatRateRatio { get{ return _flatRate; } }        

        public static readonly Color colorNormalA = Color.FromArgb( 4, 103, 203 );
        public static readonly Color colorNormalB = Color.FromArgb( 2, 162, 255 );
        public static readonly Color colorFlatA = Color.FromArgb( 13, 110, 31 );
        public static readonly Color colorFlatB = Color.FromArgb( 48, 212, 114 );

        private System.ComponentModel.Container components;

        public SpeedControl()
        {
            InitializeComponent();
            SetStyle( ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true );
        }

        // Flatratetype 0..1.0
        public void SetSpeed( double speed, double flatrateRatio )
        {
            double lastSpeed = _speed;
            _speed = speed;
            _flatRate = flatrateRatio;

            // A ConnectionSpeed above zero replaces the adaptive maximum entirely.
            if( NntpApp.forms.StatusBarPanel.ConnectionSpeed > 0 )
            {
                _maxSpeed = NntpApp.forms.StatusBarPanel.ConnectionSpeed;      
            }   
            else
            {
                if( speed > _maxSpeed ) 
                {
                    _maxSpeed = speed;
                }
                if( speed > 0 )
                {
                    // Moves the maximum 2% of the way toward the new speed, then raises it to at
                    // least 12800. With a maximum of 100000 and a speed of 50000, it becomes
                    // 0.02*50000 + 0.98*100000 = 99000.
                    _maxSpeed = MIX_SPEED * speed + (1.0-MIX_SPEED) * _maxSpeed;
                    if( _maxSpeed < AT_LEAST_SPEED ) _maxSpeed = AT_LEAST_SPEED;
                }
            }

            // Skips the repaint only when both the old and the new speed are zero, so an idle
            // gauge is not redrawn on every update.
            if( lastSpeed != 0 || _speed != 0 || lastSpeed != _speed )
            {
                this.Invalidate();
            }
        }       

        protected override void Dispose( bool disposing )
        {
            if( disposing && components != null )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        void InitializeComponent()
        {
            // 
            // SpeedControl
            // 
            this.BackColor = SystemColors.Control;
            this.Name = "SpeedControl";
            this.Size = new Size( 232, 16 );
            this.Paint += new PaintEventHandler( Painting );
        }

        void Painting( object sender, PaintEventArgs e )
        {
            // Any exception during drawing is logged under the SPD tag instead of leaving the
            // paint event.
            try 
            { 
                Graphics g = e.Graphics;

                g.Clear( this.BackColor );

                // Draw border
                GraphicsUtil.Draw3DBarVerticalGradient( g, SystemColors.ControlLightLight, SystemColors.ControlLight, 0, 0, this.Width-2, this.Height-1 );

                // Avoids dividing by zero before any maximum is known, and caps the ratio at 1 so
                // the bar stays inside its frame. At Width 232, a ratio of 0.5 fills
                // (int)(0.5*226) = 113 pixels.
                double currentSpeedRatio = _maxSpeed > 0 ? _speed/_maxSpeed : 0;
                currentSpeedRatio = Math.Min( currentSpeedRatio, 1.0 );
                Rectangle r = new Rectangle( 2, 2, (int)(currentSpeedRatio*(this.Width-6)), this.Height - 5 );

                Color a = MixColors(colorNormalA, colorFlatA, _flatRate );
                Color b = MixColors(colorNormalB, colorFlatB, _flatRate );

                // Fill speed rating bar
                DrawBar( g, r, a, b );            
            }
            catch( Exception xx ) { NntpApp.nntp.AppLog.Log( "SPD", xx );  }
        }

        static void DrawBar( Graphics g, Rectangle b, Color a, Color c )
        {
            // A bar one pixel wide or less, as at zero speed, is not drawn.
            if( b.Width <= 1 ) return;
            GraphicsUtil.Draw3DBarHorizontalGradient( g, a, c, b.Left, b.Top, b.Right, b.Bottom );        
        }

        /// <summary>
        /// Mix two colors
        /// </summary>
        public static Color MixColors( Color colorA, Color colorB, double ratioB )
        {
            // Ratios outside 0..1 return one of the two end colors. Between them, each channel is
            // blended linearly and truncated, and the result is fully opaque. Mixing (4,103,203)
            // with (13,110,31) at 0.5 gives (8,106,117).
            if( ratioB <= 0 ) return colorA;
            if( ratioB >= 1 ) return colorB;
            double ratioA = 1.0 - ratioB;

            return Color.FromArgb(
                (int)( colorA.R * ratioA + colorB.R * ratioB ),
                (int)( colorA.G * ratioA + colorB.G * ratioB ),
                (int)( colorA.B * ratioA + colorB.B * ratioB ) );
            
        }
    }        
}
