using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace NntpApp.controls {
	/// <summary>
	/// Summary description for SmallTabControl.
	/// </summary>
	public class SmallTabControl : System.Windows.Forms.TabControl {
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// The only difference from TabControl is the 8.25 point Microsoft Sans Serif font set in
		/// InitializeComponent.
		/// </summary>
		public SmallTabControl() {
			InitializeComponent();
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.SuspendLayout();
			this.Font = new Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular,System.Drawing.GraphicsUnit.Point,((System.Byte)(0)));
			this.ResumeLayout(false);
		}
		#endregion
	}
}
