using System.ComponentModel;
using System.Windows.Forms;

using NntpApp.util;
using NntpApp.nntp;

namespace NntpApp.controls
{
	/// <summary>
	/// Panel with double buffered drawing
	/// </summary>
	public class DoubleBufferPanel : System.Windows.Forms.Panel
	{
		private System.ComponentModel.Container components = null;

		public DoubleBufferPanel()
		{
			InitializeComponent();

			// init double buffering
			SetStyle(ControlStyles.DoubleBuffer, true);
			// AllPaintingInWmPaint and UserPaint go with DoubleBuffer. Together they skip
			// background erasing and paint through an off-screen buffer, which keeps the panel
			// from flickering.
			SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			SetStyle(ControlStyles.UserPaint, true);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing ) {
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		#endregion

	}
}
