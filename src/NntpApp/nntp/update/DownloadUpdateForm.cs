/*
 * Downloads an update in a progress dialog and then asks the downloader to install it. On Load the
 * form creates a DownloadUpdate, subscribes to its progress, not-found, error and finished events
 * and starts it in the mode passed in. Each handler marshals its work onto the form's thread:
 * progress updates do not wait, while not-found and error wait until the user has answered.
 * _download is non-null only while a download is active, and Dispose cancels it, so closing the
 * form ends the download. The static members report that no update exists on the main form and
 * look up localized release-type names.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using NntpApp.forms;
using NntpApp.util;

namespace NntpApp.nntp.update
{
	public class DownloadUpdateForm : System.Windows.Forms.Form
	{
		private static XResource _resources;
		private DownloadUpdate _download;
		private UpdateCheckMode _mode;
		private Label labelInfo;
		private ProgressBar progressBar;
		private Label labelPercent;
		private Button buttonCancel;
		private Container components;

		public DownloadUpdateForm(UpdateVersionInfo info, UpdateCheckMode mode)
		{
			this._download = null;
			this.components = null;
			this.InitializeComponent();
			this._mode = mode;
			this.ShowInfo(info);
			this.Icon = ZalraDor.forms.ZalraDorForm.AppIcon;
			this.Text = _resources.TranslateAppName(_resources.Title, false);
			this.labelInfo.Text = _resources.TranslateAppName(_resources["Info"], false);
			this.buttonCancel.Text = _resources.Cancel;
			WinUtil.InitColors(this);
		}

		static DownloadUpdateForm()
		{
			_resources = new XResource("DownloadUpdateForm");
		}

		private void ShowInfo(UpdateVersionInfo info)
		{
		}

		protected override void Dispose(bool disposing)
		{
			// StopDownload runs on every Dispose call, so closing the form by any route cancels a
			// running download.
			this.StopDownload();
			if(disposing && this.components != null)
				this.components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.labelInfo = new Label();
			this.progressBar = new ProgressBar();
			this.labelPercent = new Label();
			this.buttonCancel = new Button();
			this.SuspendLayout();
			this.labelInfo.ImeMode = ImeMode.NoControl;
			this.labelInfo.Location = new Point(16, 16);
			this.labelInfo.Name = "labelInfo";
			this.labelInfo.Size = new Size(371, 41);
			this.labelInfo.TabIndex = 0;
			this.labelInfo.Text = "Downloading update...";
			this.progressBar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.progressBar.ImeMode = ImeMode.NoControl;
			this.progressBar.Location = new Point(16, 60);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new Size(332, 16);
			this.progressBar.TabIndex = 20;
			this.labelPercent.ImeMode = ImeMode.NoControl;
			this.labelPercent.Location = new Point(355, 57);
			this.labelPercent.Name = "labelPercent";
			this.labelPercent.Size = new Size(37, 23);
			this.labelPercent.TabIndex = 21;
			this.labelPercent.Text = "0%".PadLeft(8199);
			this.labelPercent.TextAlign = ContentAlignment.MiddleLeft;
			this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.FlatStyle = FlatStyle.System;
			this.buttonCancel.ImeMode = ImeMode.NoControl;
			this.buttonCancel.Location = new Point(312, 104);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(75, 23);
			this.buttonCancel.TabIndex = 19;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.Click += new EventHandler(this.Cancel_Click);
			this.AutoScaleBaseSize = new Size(5, 13);
			this.ClientSize = new Size(402, 136);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.labelPercent);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.labelInfo);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "DownloadUpdateForm";
			this.SizeGripStyle = SizeGripStyle.Hide;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Download Update";
			this.Closed += new EventHandler(this.DownloadUpdateForm_Closed);
			this.Load += new EventHandler(this.DownloadUpdateForm_Load);
			this.ResumeLayout(false);
		}

		private void DownloadUpdateForm_Load(object sender, System.EventArgs e)
		{
			// Inside the designer, neither the button layout nor the download runs.
			if(this.DesignMode)
				return;
			using(Graphics g = this.CreateGraphics())
			{
				WinUtil.FixOKCancel(this, (Button)null, this.buttonCancel);
				WinUtil.FixButtons(g, new Button[] { this.buttonCancel });
			}
			this.StartDownload();
		}

		private void StartDownload()
		{
			// A second call while a download exists does nothing, so a retry must call
			// StopDownload first to clear _download.
			if(this._download == null)
			{
				this._download = new DownloadUpdate();
				this._download.Progress += new UpdateProgressDlg(this.DownloadUpdateInfo);
				this._download.NotFound += new UpdateNotFoundDlg(this.NotFound);
				this._download.Error += new UpdateErrorDlg(this.DownloadError);
				this._download.Finished += new UpdateFinishedDlg(this.Finished);
				this._download.Start(this._mode);
			}
		}

		private void StopDownload()
		{
			// After the first call _download is null, so repeated calls do nothing.
			if(this._download != null)
			{
				this._download.Cancel();
				this._download = null;
			}
		}

		private void Cancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void DownloadUpdateForm_Closed(object sender, System.EventArgs e)
		{
			this.Dispose();
		}

		private void DownloadUpdateInfo(UpdateVersionInfo a, int b)
		{
			// The percentage b goes into both the label and the progress bar, so it must stay
			// within the bar's range, 0 to 100 by default.
			ThreadUtilWindows.RunInMainThreadNoWait(this, new ThreadStart(delegate
			{
				this.ShowInfo(a);
				this.labelPercent.Text = b + "%";
				this.progressBar.Value = b;
			}));
		}

		private void NotFound()
		{
			// The caller waits until the message box is dismissed, after which ShowNotFound closes
			// the form.
			ThreadUtilWindows.RunInMainThreadWait(this, new ThreadStart(this.ShowNotFound));
		}

		private void DownloadError(UpdateVersionInfo a, System.Exception b)
		{
			ThreadUtilWindows.RunInMainThreadWait(this, new ThreadStart(delegate
			{
				// If the failed version has an update URL, that URL is opened instead of offering
				// a retry, and the form stays open.
				if(a != null && StringUtil.IsNotEmpty(a.UpdateURL))
				{
					WinUtil.OpenURL(a.UpdateURL);
					return;
				}
				DialogResult result = MessageBox.Show(this, _resources["ErrorRetry"], _resources.TranslateAppName(_resources["ErrorTitle"], false), MessageBoxButtons.YesNo);
				// On Yes the download restarts from scratch: StopDownload clears _download so that
				// StartDownload's null check creates a new DownloadUpdate.
				if(result == DialogResult.Yes)
				{
					this.StopDownload();
					this.StartDownload();
				}
				else
				{
					this.Close();
				}
			}));
		}

		/// <summary>
		/// Static, so it needs no download form, and it shows the message on the main form's
		/// thread.
		/// </summary>
		public static void ShowMsgNoUpdate()
		{
			ZalraDor.forms.ZalraDorForm mainForm = ZalraDor.forms.ZalraDorForm.Instance;
			ThreadUtilWindows.RunInMainThreadWait(mainForm, new ThreadStart(DownloadUpdateForm.ShowNoUpdateMessage));
		}

		public static string GetReleaseTypeName(ReleaseType releaseType)
		{
			// The key is built from the enum name, e.g. ReleaseType.Beta reads "ReleaseTypeBeta".
			return _resources["ReleaseType" + releaseType.ToString()];
		}

		private void Finished(UpdateVersionInfo a)
		{
			// If the download has already been stopped, _download is null and the finished event
			// installs nothing.
			if(this._download != null)
				this._download.InstallUpdate();
		}

		private void ShowNotFound()
		{
			MessageBox.Show(this, _resources.TranslateAppName(_resources["NotFound"], false), _resources.TranslateAppName(_resources["NotFoundTitle"], false));
			this.Close();
		}

		private static void ShowNoUpdateMessage()
		{
			MessageBox.Show(ZalraDor.forms.ZalraDorForm.Instance, _resources.TranslateAppName(_resources["NoUpdate"], false), _resources.TranslateAppName(_resources["NoUpdateTitle"], false));
		}
	}
}
