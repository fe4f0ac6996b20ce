using System;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.nntp.bookmark;
using NntpApp.util;

namespace NntpApp.bookmark
{
	/// <summary>
	/// Asks for the name of a bookmark being added (or renamed); OK sets the bookmark's name.
	/// </summary>
	public class BookmarkAddForm : Form
	{
		private static readonly XResource res = new XResource("BookmarkAddForm");

		private Bookmark bookmark;
		private Label labelName;
		private TextBox textBoxName;
		private Button buttonOK;
		private Button buttonCancel;

		public BookmarkAddForm(Bookmark bookmark, bool rename)
		{
			this.bookmark = bookmark;
			InitializeComponent();
			this.Text = rename ? res.Get("TitleRename", "Rename bookmark") : res.Get("TitleAdd", "Add bookmark");
			WinUtil.Translate(res, labelName);
			this.buttonOK.Text = res.OK;
			this.buttonCancel.Text = res.Cancel;
			this.textBoxName.Text = bookmark.Name;
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			string name = textBoxName.Text.Trim();
			if (name.Length == 0) {
				return;
			}
			bookmark.Name = name;
			DialogResult = DialogResult.OK;
			Close();
		}

		private void InitializeComponent()
		{
			this.labelName = new Label();
			this.textBoxName = new TextBox();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			this.SuspendLayout();
			this.labelName.Name = "labelName";
			this.labelName.AutoSize = true;
			this.labelName.Location = new Point(12, 12);
			this.textBoxName.Name = "textBoxName";
			this.textBoxName.Location = new Point(12, 32);
			this.textBoxName.Size = new Size(376, 20);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Location = new Point(232, 64);
			this.buttonOK.Size = new Size(75, 23);
			this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(313, 64);
			this.buttonCancel.Size = new Size(75, 23);
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(400, 99);
			this.Controls.AddRange(new Control[] { labelName, textBoxName, buttonOK, buttonCancel });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BookmarkAddForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
