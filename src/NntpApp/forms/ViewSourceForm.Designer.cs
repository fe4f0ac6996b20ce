namespace NntpApp.forms
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	
	public partial class ViewSourceForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox textBoxSource;
		private System.ComponentModel.Container components;

		private void InitializeComponent()
		{
			this.textBoxSource = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			this.textBoxSource.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxSource.Location = new System.Drawing.Point(0, 0);
			this.textBoxSource.Multiline = true;
			this.textBoxSource.Name = "textBoxSource";
			this.textBoxSource.ReadOnly = true;
			this.textBoxSource.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBoxSource.Size = new System.Drawing.Size(624, 344);
			this.textBoxSource.TabIndex = 0;
			this.textBoxSource.WordWrap = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(624, 342);
			this.Controls.Add(this.textBoxSource);
			this.Name = "ViewSourceForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Artikel Header";
			this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ViewHeaderForm_KeyPress);
			this.Resize += new System.EventHandler(this.ViewSourceForm_Resize);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
