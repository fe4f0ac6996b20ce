using System.ComponentModel;

namespace NntpApp.controls
{
	/// <summary>
	/// Draws its icon unscaled at the top-left corner. The control owns the icon and disposes it.
	/// </summary>
	public class IconComponent : System.Windows.Forms.UserControl
	{
		private System.Drawing.Icon icon = null;
		public System.Drawing.Icon Icon
		{
			get { return icon; }
			set {
				// The previous icon is disposed, so a caller must not keep using an icon once it
				// has been replaced.
				if(this.icon != null)
					this.icon.Dispose();
				this.icon = value;
				this.Refresh();
			}
		}

		private System.ComponentModel.Container components = null;

		public IconComponent()
		{
			InitializeComponent();
		}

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
				if(this.icon != null)
					this.icon.Dispose();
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
			// 
			// IconComponent
			// 
			this.Name = "IconComponent";
			this.Size = new System.Drawing.Size(32, 32);
		}
		#endregion

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			base.OnPaint (e);
			
			// Draws a frame only in the designer, so the empty control stays visible while
			// editing.
			if(DesignMode) {
				using(System.Drawing.Pen pen = new System.Drawing.Pen(this.ForeColor)) {
					e.Graphics.DrawRectangle(pen, 0, 0, this.Width-1, this.Height-1);
				}
			}

			if(this.icon != null)
				e.Graphics.DrawIcon(this.icon, 0, 0);
		}
	}
}
