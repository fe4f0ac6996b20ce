/*
 * Turns a left-button drag across a thin, transparent strip into SplitterMoving calls. Each call
 * carries the pointer's movement since the previous mouse event, along X when Horizontal is true
 * and along Y otherwise.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace NntpApp.controls {
	public class SplitterComponent : System.Windows.Forms.UserControl {
		private System.ComponentModel.Container components=null;
		private bool horizontal=true;
		[Category("Splitter"),Description("Orientation of Splitter, true=horizonal, false=vertical")]
		public bool Horizontal {
			get { return horizontal; }
			set { horizontal=value; }
		}

		public delegate void MoveSplitterHandler(int delta);
		[Category("Splitter"),Description("Called when the splitter is moved")]
		public event MoveSplitterHandler SplitterMoving;
		bool moving=false;
		int curX=0;
		int curY=0;

		public SplitterComponent() {
			InitializeComponent();
		}
		protected override void Dispose( bool disposing ) {
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#region Component Designer generated code
		private void InitializeComponent() {
			this.SuspendLayout();
			this.BackColor = System.Drawing.Color.Transparent;
			this.Name = "SplitterComponent";
			this.Size = new System.Drawing.Size(16, 328);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.XSplitter_MouseMove);
			this.Resize += new System.EventHandler(this.SplitterComponent_Resize);
			this.MouseEnter += new System.EventHandler(this.XSplitter_MouseEnter);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.XSplitter_Paint);
			this.MouseLeave += new System.EventHandler(this.XSplitter_MouseLeave);
			this.ResumeLayout(false);
		}
		#endregion
		private void XSplitter_MouseEnter(object sender, System.EventArgs e) {
			Cursor=horizontal?Cursors.SizeWE:Cursors.SizeNS;
			// Entering or leaving resets the drag, so a position stored during an earlier drag is
			// never used.
			moving=false;
		}
		private void XSplitter_MouseLeave(object sender, System.EventArgs e) {
			Cursor=Cursors.Default;
			moving=false;
		}
		private void XSplitter_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e) {
			// Reads screen coordinates, so the deltas stay correct even if the control itself is
			// moved during the drag.
			int x=Cursor.Position.X;
			int y=Cursor.Position.Y;
			if ((e.Button&MouseButtons.Left)!=0) {
				// The first dragged move only records a starting point. Later moves report the
				// difference, for example 304 minus a stored 300 gives a delta of 4. A zero delta
				// raises nothing.
				if (!moving) {
					moving=true;
				} else {
					int delta=horizontal?x-curX:y-curY;
					if (delta!=0 && SplitterMoving!=null) {
						SplitterMoving(delta);
					}
				}
				curX=x;
				curY=y;
			}
		}
		private void XSplitter_Paint(object sender, System.Windows.Forms.PaintEventArgs e) {
			// Draws an outline only in the designer. At runtime nothing is drawn and the strip
			// stays transparent.
			if (DesignMode) {
				e.Graphics.Clear(Color.White);
				e.Graphics.DrawRectangle(Pens.Black,0,0,Width-1,Height-1);
			}
		}

		private void SplitterComponent_Resize(object sender, System.EventArgs e) {
			if (DesignMode) {
				this.Refresh();
			}
		}
	}
}
