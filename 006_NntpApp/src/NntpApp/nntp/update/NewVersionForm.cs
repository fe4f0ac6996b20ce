/*
 * Announces an available update in a small OK/Cancel dialog and, if the user accepts, hands the
 * download off to DownloadUpdateForm. The static constructor loads the resource table before the
 * instance constructor reads it to build the title, the button text and the message, which
 * combines the localized notice with the version string. OK pauses downloads, opens the download
 * form as an owned form of ZalraDor.Instance and closes this dialog. Either button closes the
 * dialog, and the Closed handler then disposes it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.forms;
using NntpApp.util;

namespace NntpApp.nntp.update
{
	public class NewVersionForm : System.Windows.Forms.Form
	{
		private static XResource _resources;
		private UpdateVersionInfo _info;
		private UpdateCheckMode _mode;
		private Label labelMessage;
		private Button buttonCancel;
		private Button buttonOK;
		private Container components;

		public NewVersionForm(UpdateVersionInfo updateInfo, UpdateCheckMode mode)
		{
			this.components = null;
			this._info = updateInfo;
			this._mode = mode;
			this.InitializeComponent();
			this.Text = _resources.TranslateAppName(_resources.Title, false);
			WinUtil.Translate(_resources, new Control[] { this.buttonOK });
			this.buttonCancel.Text = _resources.Cancel;
			string version = updateInfo.Version;
			// Only Alpha and Beta releases get the localized release-type name in parentheses
			// after the version, e.g. version "2.1" becomes "2.1 (" + name + ")".
			if(updateInfo.ReleaseType == ReleaseType.Alpha || updateInfo.ReleaseType == ReleaseType.Beta)
				version = version + " (" + DownloadUpdateForm.GetReleaseTypeName(updateInfo.ReleaseType) + ")";
			this.labelMessage.Text = _resources.TranslateAppName(_resources["NewVersion"], false) + Environment.NewLine + Environment.NewLine + _resources["Version"].Trim() + " " + version;
			this.Icon = ZalraDor.AppIcon;
			WinUtil.InitColors(this);
		}

		/// <summary>
		/// Runs before the first instance is built, so _resources is always loaded by the time the
		/// constructor uses it.
		/// </summary>
		static NewVersionForm()
		{
			_resources = new XResource("NewVersionForm");
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && this.components != null)
				this.components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.labelMessage = new Label();
			this.buttonCancel = new Button();
			this.buttonOK = new Button();
			this.SuspendLayout();
			this.labelMessage.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.labelMessage.ImeMode = ImeMode.NoControl;
			this.labelMessage.Location = new Point(12, 9);
			this.labelMessage.Name = "labelMessage";
			this.labelMessage.Size = new Size(332, 86);
			this.labelMessage.TabIndex = 3;
			this.labelMessage.Text = "A new version is available.";
			this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.FlatStyle = FlatStyle.System;
			this.buttonCancel.ImeMode = ImeMode.NoControl;
			this.buttonCancel.Location = new Point(274, 98);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(72, 23);
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.Click += new EventHandler(this.Cancel);
			this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonOK.DialogResult = DialogResult.OK;
			this.buttonOK.FlatStyle = FlatStyle.System;
			this.buttonOK.ImeMode = ImeMode.NoControl;
			this.buttonOK.Location = new Point(198, 98);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new Size(72, 23);
			this.buttonOK.TabIndex = 1;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new EventHandler(this.OK);
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(356, 130);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.labelMessage);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NewVersionForm";
			this.SizeGripStyle = SizeGripStyle.Hide;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "New Version";
			this.Closed += new EventHandler(this.NewVersionForm_Closed);
			this.Load += new EventHandler(this.NewVersionForm_Load);
			this.ResumeLayout(false);
		}

		private void Cancel(object a, System.EventArgs b)
		{
			this.Close();
		}

		private void OK(object a, System.EventArgs b)
		{
			// Downloads are paused before the update download begins, and nothing in this form
			// resumes them.
			AppEvents.SetPauseDownloads(true);
			DownloadUpdateForm frm = new DownloadUpdateForm(this._info, this._mode);
			ZalraDor.Instance.AddOwnedForm(frm);
			frm.Show();
			this.Close();
		}

		private void NewVersionForm_Closed(object sender, System.EventArgs e)
		{
			// The dialog disposes itself on close, so an instance cannot be shown again after OK
			// or Cancel.
			this.Dispose();
		}

		private void NewVersionForm_Load(object sender, System.EventArgs e)
		{
			using(Graphics g = this.CreateGraphics())
			{
				WinUtil.FixOKCancel(this, this.buttonOK, this.buttonCancel);
				WinUtil.FixButtons(g, new Button[] { this.buttonOK, this.buttonCancel });
			}
		}
	}
}
