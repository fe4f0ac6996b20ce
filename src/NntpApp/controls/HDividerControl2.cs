using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace NntpApp.controls
{
	public class HDividerControl2 : System.Windows.Forms.UserControl
	{
		// Required designer variable.
		private System.ComponentModel.Container components = null;

		public readonly Color ColorA = Color.FromArgb(172, 172, 172);
		public readonly Color ColorB = Color.FromArgb(255, 255, 255);

		/// <summary>
		/// Constructor
		/// </summary>
		public HDividerControl2() {
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if( disposing ) {
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}


		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.Name = "HDividerControl2";
			this.Size = new System.Drawing.Size(528, 2);
			this.Paint += new PaintEventHandler(HDividerControl2_Paint);
		}
		#endregion

		#region Paint control
		private void HDividerControl2_Paint(object sender, PaintEventArgs e) {
			// Wider than tall draws horizontally; a square control takes the vertical branch.
			if (this.Width > this.Height) {
				using (Pen penA = new Pen(ColorA))
				using (Pen penB = new Pen(ColorB)) {
					// A grey line with a white line one pixel beside it; at the default 528x2 size
					// these fill rows 0 and 1, so a thickness under 2 cuts off the white line.
					e.Graphics.DrawLine(penA, 0, 0, this.Width, 0);
					e.Graphics.DrawLine(penB, 0, 1, this.Width, 1); 
				}
			}
			else {
				using (Pen penA = new Pen(ColorA))
				using (Pen penB = new Pen(ColorB)) {
					e.Graphics.DrawLine(penA, 0, 0, 0, this.Height);
					e.Graphics.DrawLine(penB, 1, 0, 1, this.Height); 
				}			
			}
		}
		#endregion
	}
}
