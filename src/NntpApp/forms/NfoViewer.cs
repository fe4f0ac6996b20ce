using System;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.nntp.nfo;
using NntpApp.util;
using NntpApp.util.layout;

namespace NntpApp.forms
{
	/// <summary>
	/// Shows the text of an NFO file (decoded by ServerNfo.PreprocessNfoFile) in a fixed-width font,
	/// so its text art keeps its shape, with its links clickable (NfoToLayoutControl).
	/// </summary>
	public class NfoViewer : Form
	{
		private LayoutControl layoutControl;

		public NfoViewer(string title, string nfoText)
		{
			InitializeComponent();

			this.Text = title;
			this.Icon = WinUtil.MainWindow.GetIcon();
			NfoToLayoutControl.Convert(nfoText, layoutControl);

			WinUtil.InitColors(this);
		}

		#region InitializeComponent

		private void InitializeComponent()
		{
			this.layoutControl = new LayoutControl();
			this.SuspendLayout();
			this.layoutControl.Dock = DockStyle.Fill;
			this.layoutControl.BackColor = Color.White;
			this.layoutControl.Font = new Font(FontFamily.GenericMonospace, 9f);
			this.layoutControl.Name = "layoutControl";
			this.layoutControl.TabIndex = 0;
			this.ClientSize = new Size(640, 560);
			this.Controls.Add(this.layoutControl);
			this.Name = "NfoViewer";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.ResumeLayout(false);
		}

		#endregion
	}
}
