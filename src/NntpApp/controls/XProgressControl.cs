/*
 * Paints a horizontal progress bar for a Value read as a percentage. A grey gradient inside a 3D
 * frame forms the background, overlaid by a blue gradient whose length scales with Value. Setting
 * Value repaints only when the value changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.util;

namespace NntpApp.controls {
	/// <summary>
	/// Summary description for XProgressControl.
	/// </summary>
	public class XProgressControl : System.Windows.Forms.UserControl {
		public static readonly Color ColorProgressA=Color.FromArgb(49,106,197);
		public static readonly Color ColorProgressB=Color.FromArgb(101,151,227);
		private System.ComponentModel.IContainer components;
		private int value=0;
		public int Value {
			get { return value; }
			set {
				if (this.value!=value) {
					this.value=value;
					this.Invalidate();
				}
			}
		}

		public XProgressControl() {
			InitializeComponent();
		}
		private void XProgressControl_Paint(object sender, System.Windows.Forms.PaintEventArgs e) {
			PaintProgressBar(e.Graphics);
		}
		private void PaintProgressBar(Graphics g) {
			// Out-of-range values are clamped, so -5 draws an empty bar and 150 draws a full one.
			int p=Math.Max(0,Math.Min(100,value));
			GraphicsUtil.Draw3DBarVerticalGradient(g,WinUtil.ColorControlLight,WinUtil.ColorControl,0,0,Width,Height);
			GraphicsUtil.Draw3DFrame(g,0,0,Width-1,Height-1);
			// The fill length spans the width minus a 4-pixel border. A 150-pixel control at 50
			// gives 50*146/100 = 73 with integer division, and a result of 0 draws no fill.
			int w=p*(Width-4)/100;
			if (w>0) {
				GraphicsUtil.Draw3DBarVerticalGradient(g,ColorProgressA,ColorProgressB,1,1,3+w,Height-1);
			}
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if ( components != null ) {
					components.Dispose();
				}
			}			
			base.Dispose( disposing );
		}
		#region Component Designer generated code
		private void InitializeComponent() {
			this.SuspendLayout();
			// XProgressControl
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "XProgressControl";
			this.Size = new System.Drawing.Size(150, 43);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.XProgressControl_Paint);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
