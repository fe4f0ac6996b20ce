/*
 * Draws a thin separator of two embossed grooves with a close icon at its right end. It raises
 * ClickClose when the left button is pressed over that icon. Paint computes the icon's hit
 * rectangle, and MouseMove tests the pointer against it to swap in a hand cursor. MouseDown then
 * relies on the flag that MouseMove left behind.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using NntpApp.tracking;

namespace NntpApp.controls {
	[DisableTracking]
	public class PanelSeperatorControl : System.Windows.Forms.UserControl {
		public event EventHandler ClickClose;
		private bool doPaint=true;
		public bool DoPaint {
			get { return doPaint; }
			set {
				if (value!=doPaint) {
					doPaint=value;
					this.Invalidate();
				}
			}
		}
		/// <summary>
		/// Set only while painting with DoPaint on. Until the first such paint it is empty, so no
		/// point counts as over the close icon.
		/// </summary>
		private Rectangle rectClose=new Rectangle();
		private bool over_close=false;
		private Cursor overCloseOldCursor=Cursors.Default;
		private System.ComponentModel.Container components=null;

		public PanelSeperatorControl() {
			InitializeComponent();
			SetStyle(ControlStyles.UserPaint,true);
			SetStyle(ControlStyles.AllPaintingInWmPaint,true);
			// User painting to a back buffer inside WM_PAINT keeps the grooves from flickering on
			// resize.
			SetStyle(ControlStyles.DoubleBuffer,true);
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
			// PanelSeperatorControl
			this.Name = "PanelSeperatorControl";
			this.Size = new System.Drawing.Size(456, 40);
			this.Resize += new System.EventHandler(this.PanelSeperatorControl_Resize);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.PanelSeperatorControl_Paint);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.PanelSeperatorControl_MouseMove);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.PanelSeperatorControl_MouseDown);
			this.ResumeLayout(false);
		}
		#endregion

		private void PanelSeperatorControl_Paint(object sender, System.Windows.Forms.PaintEventArgs e) {
			if (DoPaint) {
				Graphics g=e.Graphics;
				int offset=5;
				Color col1=Color.FromArgb(255,255,255);
				Color col2=Color.FromArgb(160,160,160);
				// For a width of 456, each groove starts at x 5, is 437 wide and ends at 442,
				// leaving room for the 10-pixel icon placed at x 445.
				Rectangle rect=new Rectangle(offset,2,Width-offset-14,2);
				Draw3dRect(g,rect,col1,col2);
				rect=new Rectangle(offset,6,Width-offset-14,2);
				Draw3dRect(g,rect,col1,col2);
				rectClose=new Rectangle(Width-11,0,10,10);
				Image img=Images.IconClosePanel.Image;
				if (img!=null) {
					g.DrawImageUnscaled(img,rectClose.Left,rectClose.Top);
				}
			}
		}
		/// <summary>
		/// The light pen draws the top and left edges and the dark pen the bottom and right, giving
		/// a raised look. The bottom line starts one pixel in so the corner keeps the light colour.
		/// </summary>
		private void Draw3dRect(Graphics g,Rectangle rect,Color colA,Color colB) {
			using (Pen penA=new Pen(colA)) {
				using (Pen penB=new Pen(colB)) {
					g.DrawLine(penA,rect.Left,rect.Top,rect.Right,rect.Top);
					g.DrawLine(penA,rect.Left,rect.Top,rect.Left,rect.Bottom);
					g.DrawLine(penB,rect.Left+1,rect.Bottom,rect.Right,rect.Bottom);
					g.DrawLine(penB,rect.Right,rect.Top,rect.Right,rect.Bottom);
				}
			}
		}

		private void PanelSeperatorControl_Resize(object sender, System.EventArgs e) {
			this.Invalidate();
		}
		private void PanelSeperatorControl_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e) {
			bool ovr_close=rectClose.Contains(e.X,e.Y);
			if (ovr_close!=over_close) {
				over_close=ovr_close;
				if (over_close) {
					// The current cursor is saved on entering the icon and restored on leaving it,
					// so a cursor set by the owner survives.
					overCloseOldCursor=Cursor;
					Cursor=Cursors.Hand;
				} else {
					Cursor=overCloseOldCursor;
				}
			}
		}
		private void PanelSeperatorControl_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e) {
			if (e.Button==MouseButtons.Left && over_close && ClickClose!=null) {
				ClickClose(this,e);
			}
		}
	}
}
