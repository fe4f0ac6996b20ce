using System;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.nntp;
using NntpApp.util;

namespace NntpApp.forms
{
	/// <summary>
	/// Asks for a link of the program (zalrador://...) and opens it through the program's link
	/// code, with downloads allowed. A link already on the clipboard is filled in. A text that
	/// is no valid link keeps the dialog open with a message.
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
			this.Text = res.Title;
			WinUtil.Translate(res, labelLink);
			this.buttonOK.Text = res.OK;
			this.buttonCancel.Text = res.Cancel;
			try
			{
				string text = Clipboard.GetText();
				if (text != null && Link.IsValidLink(text.Trim()))
				{
					this.textBoxLink.Text = text.Trim();
				}
			}
			catch (Exception)
			{
				// the clipboard is not readable now: start empty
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
			string link = textBoxLink.Text.Trim();
			// The link is opened over the dialog's owner, which stays when the dialog closes.
			Control owner = this.Owner != null ? (Control)this.Owner : this;
			if (!AppCommandsWindows.Instance.OpenIfValidLink(owner, link, true))
			{
				MessageBox.Show(this, res.GetString("invalidLink"), res.Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				DialogResult = DialogResult.None;
				return;
			}
			DialogResult = DialogResult.OK;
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
			this.textBoxLink.Size = new Size(426, 20);
			this.textBoxLink.TabIndex = 0;
			// buttonOK
			this.buttonOK.Location = new Point(282, 68);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new Size(75, 23);
			this.buttonOK.TabIndex = 1;
			this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
			// buttonCancel
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(363, 68);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(75, 23);
			this.buttonCancel.TabIndex = 2;
			// OpenLinkForm
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(450, 103);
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
