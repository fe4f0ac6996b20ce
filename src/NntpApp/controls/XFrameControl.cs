/*
 * A Panel that paints its own frame. OnPaint clears to BackColor unless that is transparent. It
 * then asks GetBorderPath for a rounded or square outline, fills the outline with a vertical
 * ForeColorA-to-ForeColorB gradient, and strokes it with BorderColor. With DrawXFrame false,
 * painting falls back to the normal Panel behavior. The style setters call Invalidate, so their
 * changes repaint.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using NntpApp.tracking;
using System.ComponentModel;

namespace NntpApp.controls
{
	[IgnoreInTrackingPath]
	public class XFrameControl : Panel
	{
		private int cornerSize = 7;
		private Color borderColor = Color.Silver;
		private Color foreColorA = Color.White;
		private Color foreColorB = Color.WhiteSmoke;
		
		public bool DrawXFrame { get; set; }
		
		public Color BorderColor 
		{ 
			get { return borderColor; } 
			set
			{
				borderColor = value;
				Invalidate();
			}
		}
		
		public Color ForeColorA 
		{ 
			get { return foreColorA; } 
			set
			{
				foreColorA = value;
				Invalidate();
			}
		}
		
		public Color ForeColorB 
		{ 
			get { return foreColorB; } 
			set
			{
				foreColorB = value;
				Invalidate();
			}
		}
		
		public int CornerSize
		{
			get { return cornerSize; }
			set
			{
				cornerSize = value;
				Invalidate();
			}
		} 
		
		
		public XFrameControl()
		{
			// Frame drawing is on by default.
			DrawXFrame = true;
			
			InitializeComponent();
			
			// All drawing goes through OnPaint, double-buffered. ResizeRedraw repaints the whole
			// control on resize, because the corner positions depend on the current size.
			SetStyle(ControlStyles.UserPaint, true);
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.DoubleBuffer, true);
			SetStyle(ControlStyles.SupportsTransparentBackColor, true);
			SetStyle(ControlStyles.ResizeRedraw, true);
		}
		
		protected override void OnPaint(PaintEventArgs e)
		{
			if (!DrawXFrame)
			{
				base.OnPaint(e);
				return;
			}
			
			// A transparent BackColor skips the clear, so the parent shows through.
			if (BackColor != Color.Transparent)
				e.Graphics.Clear(BackColor);
			
			using (GraphicsPath borderPath = GetBorderPath())
			{
				// If either gradient color is exactly Color.Transparent, the fill is skipped and
				// only the border is drawn.
				if (foreColorA != Color.Transparent && foreColorB != Color.Transparent)
				{
					// LinearGradientBrush rejects an empty rectangle, so a zero-sized control
					// skips the fill.
					if (ClientRectangle.Width != 0 && ClientRectangle.Height != 0)
					{
						using (Brush brush = new LinearGradientBrush(this.ClientRectangle, foreColorA, foreColorB, LinearGradientMode.Vertical))
						{
							e.Graphics.FillPath(brush, borderPath);
						}
					}
				}
				
				using (Pen p = new Pen(BorderColor))
				{	
					e.Graphics.DrawPath(p, borderPath);
				}
			}
		}
		
		private GraphicsPath GetBorderPath()
		{
			GraphicsPath gp = new GraphicsPath();
			
			// cornerSize is the side of each arc's bounding square. The arcs run clockwise from
			// top-left, and CloseFigure joins them with straight edges.
			if (cornerSize > 0)
			{
				Rectangle clip = new Rectangle(0, 0, cornerSize, cornerSize);
		    
				gp.AddArc(clip, 180, 90); 
				
				// Subtracting 1 keeps the right edge inside the client area, where the pen draws
				// on the last pixel. For width 520 and size 7, X is 512, so the arc spans 512 to
				// 519.
				clip.X = (ClientRectangle.Width - clip.Width) - 1;
				gp.AddArc(clip, 270, 90);
				
				clip.Y = (ClientRectangle.Height - clip.Height) - 1;
				gp.AddArc(clip, 0, 90);
				
				clip.X = 0;
				gp.AddArc(clip, 90, 90);
				
				gp.CloseFigure();
			}
			else
			{
				// The same 1-pixel shrink applies to a plain rectangle when cornerSize is 0 or
				// negative.
				Rectangle clip = ClientRectangle;
				clip.Width -= 1;
				clip.Height -= 1;
				gp.AddRectangle(clip);
			}
			
			return gp;
		}
		
		
		#region Windows Forms Designer generated code
		
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			
			base.Dispose( disposing );
		}
		
		private System.ComponentModel.IContainer components;
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// XFrameControl
			// 
			this.ForeColor = System.Drawing.SystemColors.ControlLight;
			this.Name = "XFrameControl";
			this.Size = new System.Drawing.Size(520, 240);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
