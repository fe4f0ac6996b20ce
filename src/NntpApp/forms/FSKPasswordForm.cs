/*
 * A modal dialog that compares the typed password with the one AppConfig returns. The comparison
 * is ordinal and case-sensitive. A match sets DialogResult.OK, which ends ShowDialog. Any mismatch
 * logs the attempt, shows the localized error in red, clears the box and keeps the dialog open.
 * Cancel and Escape close it with the Cancel result preset on that button.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.nntp;
using NntpApp.util;

namespace NntpApp.forms
{
	/// <summary>
	/// The age check before the adult-content filter is switched off: only the holder of the
	/// configured account, who knows its password, may do it. OK closes the dialog with
	/// DialogResult.OK only when the password typed equals the account's password; an empty
	/// password never passes, and a wrong one keeps the dialog open.
	/// </summary>
	public class FSKPasswordForm : Form
	{
		#region variables
		private static readonly XResource res = new XResource("FSKPasswordForm");

		private Label labelInfo;
		private Label labelPassword;
		private TextBox textBoxPassword;
		private Label labelError;
		private Button buttonOK;
		private Button buttonCancel;
		#endregion

		#region constructor
		public FSKPasswordForm()
		{
			InitializeComponent();
			this.Text = res.Title;
			WinUtil.Translate(res, labelInfo, labelPassword);
			this.buttonOK.Text = res.OK;
			this.buttonCancel.Text = res.Cancel;
			// The error label starts blank and only gets text after a failed attempt.
			this.labelError.Text = "";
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
			string entered = textBoxPassword.Text;
			string password = AppConfig.Instance.GetPassword();
			// All three tests must hold: something was typed, a password is stored, and both are
			// equal ordinally. So "Secret" against "secret" fails.
			if (entered.Length > 0 && StringUtil.IsNotEmpty(password) && string.Equals(entered, password, StringComparison.Ordinal))
			{
				DialogResult = DialogResult.OK;
				return;
			}
			AppLog.Log("FSKPasswordForm: wrong password");
			labelError.Text = res.GetString("WrongPassword");
			textBoxPassword.Text = "";
			textBoxPassword.Focus();
			// Resetting to None keeps ShowDialog running so the user can try again.
			DialogResult = DialogResult.None;
		}
		#endregion

		#region InitializeComponent
		private void InitializeComponent()
		{
			this.labelInfo = new Label();
			this.labelPassword = new Label();
			this.textBoxPassword = new TextBox();
			this.labelError = new Label();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			this.SuspendLayout();
			// labelInfo
			this.labelInfo.Location = new Point(12, 12);
			this.labelInfo.Name = "labelInfo";
			this.labelInfo.Size = new Size(336, 42);
			// labelPassword
			this.labelPassword.Location = new Point(12, 63);
			this.labelPassword.Name = "labelPassword";
			this.labelPassword.Size = new Size(90, 16);
			// textBoxPassword
			this.textBoxPassword.Location = new Point(108, 60);
			this.textBoxPassword.Name = "textBoxPassword";
			this.textBoxPassword.PasswordChar = '*';
			this.textBoxPassword.Size = new Size(240, 20);
			this.textBoxPassword.TabIndex = 0;
			// labelError
			this.labelError.ForeColor = Color.Red;
			this.labelError.Location = new Point(108, 86);
			this.labelError.Name = "labelError";
			this.labelError.Size = new Size(240, 16);
			// buttonOK
			this.buttonOK.Location = new Point(192, 110);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new Size(75, 23);
			this.buttonOK.TabIndex = 1;
			this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
			// buttonCancel
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(273, 110);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(75, 23);
			this.buttonCancel.TabIndex = 2;
			// FSKPasswordForm
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(360, 145);
			this.Controls.Add(this.labelInfo);
			this.Controls.Add(this.labelPassword);
			this.Controls.Add(this.textBoxPassword);
			this.Controls.Add(this.labelError);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FSKPasswordForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
