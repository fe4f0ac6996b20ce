using System;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.nntp;
using NntpApp.util;

namespace NntpApp.forms
{
	/// <summary>
	/// Opens a link typed or pasted by the user (a program link or a web address). A text that is
	/// no valid link keeps the dialog open with a message.
	/// </summary>
	public class OpenLinkForm : Form
	{
		#region variables
		private static readonly XResource res = new XResource("OpenLinkForm");

		private Label labelLink;
		private TextBox textBoxLink;
		private Button buttonOK;
		private Button buttonCancel;
		#endregion

		#region constructor
		public OpenLinkForm()
		{
			InitializeComponent();
			this.Text = res.TranslateAppName(res.Title, false);
			this.labelLink.Text = res.TranslateAppName(res["labelLink"], false);
			this.buttonOK.Text = res.OK;
			this.buttonCancel.Text = res.Cancel;
			if (Clipboard.ContainsText() && Link.IsValidLink(Clipboard.GetText().Trim()))
			{
				this.textBoxLink.Text = Clipboard.GetText().Trim();
			}
			if (WinUtil.MainWindow != null)
			{
				this.Icon = WinUtil.MainWindow.GetIcon();
			}
			WinUtil.InitColors(this);
		}
		#endregion

		#region events
		private void buttonOK_Click(object sender, EventArgs e)
		{
			if (AppCommandsWindows.Instance.OpenIfValidLink(this, textBoxLink.Text.Trim(), true))
			{
				DialogResult = DialogResult.OK;
			}
			else
			{
				MessageBox.Show(this, res["invalidLink"], Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
		}
		#endregion

		#region InitializeComponent
		private void InitializeComponent()
		{
			this.labelLink = new Label();
			this.textBoxLink = new TextBox();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			this.SuspendLayout();
			// labelLink
			this.labelLink.AutoSize = true;
			this.labelLink.Location = new Point(12, 12);
			this.labelLink.Name = "labelLink";
			// textBoxLink
			this.textBoxLink.Location = new Point(12, 34);
			this.textBoxLink.Name = "textBoxLink";
			this.textBoxLink.Size = new Size(456, 20);
			// buttonOK
			this.buttonOK.Location = new Point(312, 68);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new Size(75, 23);
			this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
			// buttonCancel
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(393, 68);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(75, 23);
			// OpenLinkForm
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(480, 103);
			this.Controls.Add(this.labelLink);
			this.Controls.Add(this.textBoxLink);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OpenLinkForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
