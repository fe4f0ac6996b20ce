using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.util;

namespace ZalraDor.upload
{
	/// <summary>
	/// Edits the links of an upload, one a line. Links is null unless OK was pressed; then it
	/// holds the lines that are not empty, trimmed.
	/// </summary>
	public class UploadEditLinksForm : Form
	{
		private static readonly XResource res = new XResource("UploadEditLinksForm");

		private Panel panel;
		private TextBox textBoxLinks;
		private Button buttonOK;
		private Button buttonCancel;

		public string[] Links;

		public UploadEditLinksForm(string[] links)
		{
			InitializeComponent();
			this.Text = res.Title;
			this.buttonOK.Text = res.OK;
			this.buttonCancel.Text = res.Cancel;
			this.textBoxLinks.Text = string.Join("\r\n", links ?? new string[0]);
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			List<string> list = new List<string>();
			foreach (string line in textBoxLinks.Lines) {
				if (line.Trim().Length > 0) {
					list.Add(line.Trim());
				}
			}
			Links = list.ToArray();
			DialogResult = DialogResult.OK;
			Close();
		}

		private void InitializeComponent()
		{
			this.panel = new Panel();
			this.textBoxLinks = new TextBox();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			this.SuspendLayout();
			this.textBoxLinks.Name = "textBoxLinks";
			this.textBoxLinks.Multiline = true;
			this.textBoxLinks.ScrollBars = ScrollBars.Both;
			this.textBoxLinks.WordWrap = false;
			this.textBoxLinks.Dock = DockStyle.Fill;
			this.panel.Name = "panel";
			this.panel.Dock = DockStyle.Fill;
			this.panel.Padding = new Padding(3, 3, 3, 34);
			this.panel.Controls.Add(this.textBoxLinks);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonOK.Size = new Size(75, 23);
			this.buttonOK.Location = new Point(232, 167);
			this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Size = new Size(75, 23);
			this.buttonCancel.Location = new Point(313, 167);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(394, 200);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.panel);
			this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
			this.Name = "UploadEditLinksForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.ResumeLayout(false);
		}
	}
}
