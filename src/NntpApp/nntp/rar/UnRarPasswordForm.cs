/*
 * AskPassword creates the dialog, shows it modally and reads its password box and check box before
 * the form is disposed; the constructor replaces the layout's built-in English texts with the
 * form's resource strings.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.util;

namespace NntpApp.nntp.rar
{
	/// <summary>
	/// Modal dialog asking for the password of an encrypted archive, and whether it may be passed
	/// on (submitted) once the archive opened with it.
	/// </summary>
	public class UnRarPasswordForm : Form
	{
		private static XResource resource = new XResource("UnRarPasswordForm");

		private Label label;
		private TextBox password;
		private CheckBox allowSubmit;
		private Button ok;
		private Button cancel;

		public UnRarPasswordForm()
		{
			InitializeComponent();
			Text = resource.Title;
			WinUtil.Translate(resource, new Control[] { label, allowSubmit });
			ok.Text = resource.OK;
			cancel.Text = resource.Cancel;
			WinUtil.InitColors(this);
		}

		/// <summary>
		/// Shows the dialog; returns the password, or null when it was canceled or left empty.
		/// </summary>
		public static string AskPassword(out bool allowSubmitPassword)
		{
			using (UnRarPasswordForm form = new UnRarPasswordForm())
			{
				// Set before the early return, so the out value is false whenever null is
				// returned; an empty password counts the same as Cancel.
				allowSubmitPassword = false;
				if (form.ShowDialog() != DialogResult.OK || form.password.Text.Length == 0)
					return null;
				allowSubmitPassword = form.allowSubmit.Checked;
				return form.password.Text;
			}
		}

		#region Layout
		private void InitializeComponent()
		{
			label = new Label();
			password = new TextBox();
			allowSubmit = new CheckBox();
			ok = new Button();
			cancel = new Button();
			SuspendLayout();
			label.Name = "label";
			label.Text = "Password:";
			label.Location = new Point(12, 12);
			label.Size = new Size(300, 16);
			password.Name = "password";
			password.UseSystemPasswordChar = true;
			password.Location = new Point(12, 32);
			password.Size = new Size(300, 20);
			allowSubmit.Name = "allowSubmit";
			allowSubmit.Text = "Share the password";
			allowSubmit.Location = new Point(12, 60);
			allowSubmit.Size = new Size(300, 20);
			ok.Name = "ok";
			ok.DialogResult = DialogResult.OK;
			ok.Location = new Point(156, 92);
			ok.Size = new Size(75, 23);
			cancel.Name = "cancel";
			cancel.DialogResult = DialogResult.Cancel;
			cancel.Location = new Point(237, 92);
			cancel.Size = new Size(75, 23);
			AcceptButton = ok;
			CancelButton = cancel;
			ClientSize = new Size(324, 127);
			Controls.AddRange(new Control[] { label, password, allowSubmit, ok, cancel });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "UnRarPasswordForm";
			StartPosition = FormStartPosition.CenterParent;
			ResumeLayout(false);
			PerformLayout();
		}
		#endregion
	}
}
