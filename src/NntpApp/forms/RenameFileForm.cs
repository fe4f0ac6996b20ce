/*
 * A dialog prefilled with the file's current name. OK trims the input and treats an empty or
 * unchanged name as Cancel. It rejects a name with invalid file-name characters, or one already
 * used by a file or folder in the same folder. Otherwise it moves the file within its folder.
 * Every failure, including one thrown by File.Move, is logged and reported with the target path,
 * and the dialog stays open.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using NntpApp.nntp;
using NntpApp.util;

namespace NntpApp.forms
{
	/// <summary>
	/// Renames one downloaded file in its folder. The new name is a plain file name; a name that
	/// is empty, unchanged or already taken leaves the file as it is.
	/// </summary>
	public class RenameFileForm : Form
	{
		#region variables
		private static readonly XResource res = new XResource("RenameFileForm");

		private readonly string file;

		private Label labelName;
		private TextBox textBoxName;
		private Button buttonOK;
		private Button buttonCancel;
		#endregion

		#region constructor
		public RenameFileForm(string file)
		{
			this.file = file;
			InitializeComponent();
			this.Text = res.Title;
			WinUtil.Translate(res, labelName);
			this.buttonOK.Text = res.OK;
			this.buttonCancel.Text = res.Cancel;
			this.textBoxName.Text = Path.GetFileName(file);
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
			string name = textBoxName.Text.Trim();
			// An empty or unchanged name closes the dialog as Cancel without touching the file.
			if (name.Length == 0 || name == Path.GetFileName(file))
			{
				DialogResult = DialogResult.Cancel;
				return;
			}
			string target = Path.Combine(Path.GetDirectoryName(file), name);
			try
			{
				if (name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || File.Exists(target) || Directory.Exists(target))
				{
					// Throwing sends a rejected name through the same catch as a failed move, so
					// both get one log entry and one message.
					throw new IOException(target);
				}
				File.Move(file, target);
				DialogResult = DialogResult.OK;
			}
			catch (Exception ex)
			{
				AppLog.Log(ex);
				MessageBox.Show(this, res.GetStringFormat("Error", target), res.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
				DialogResult = DialogResult.None;
			}
		}
		#endregion

		#region InitializeComponent
		private void InitializeComponent()
		{
			this.labelName = new Label();
			this.textBoxName = new TextBox();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			this.SuspendLayout();
			// labelName
			this.labelName.AutoSize = true;
			this.labelName.Location = new Point(12, 12);
			this.labelName.Name = "labelName";
			// textBoxName
			this.textBoxName.Location = new Point(12, 34);
			this.textBoxName.Name = "textBoxName";
			this.textBoxName.Size = new Size(376, 20);
			this.textBoxName.TabIndex = 0;
			// buttonOK
			this.buttonOK.Location = new Point(232, 68);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new Size(75, 23);
			this.buttonOK.TabIndex = 1;
			this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
			// buttonCancel
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(313, 68);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(75, 23);
			this.buttonCancel.TabIndex = 2;
			// RenameFileForm
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(400, 103);
			this.Controls.Add(this.labelName);
			this.Controls.Add(this.textBoxName);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RenameFileForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
