/*
 * The worker thread starts when the form loads and answers password requests through the given
 * UnRarPassword. Label and progress updates, error messages and the Finished call are all passed
 * to the UI thread. The form then closes itself.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using NntpApp.util;

namespace NntpApp.nntp.rar
{
	/// <summary>
	/// Unpacks every file of an archive into a folder on a worker thread while showing which
	/// file is being unpacked; Finished tells whether all went well, then the form closes. Cancel
	/// stops before the next file.
	/// </summary>
	public class UnRarProgressForm : Form
	{
		public delegate void FinishedDlg(bool success);

		private static XResource resource = new XResource("UnRarProgressForm");

		private readonly string sourceFile;
		private readonly string folder;
		private readonly UnRarPassword password;
		private volatile bool canceled;

		private Label label;
		private ProgressBar progress;
		private Button cancel;

		public event FinishedDlg Finished;

		public UnRarProgressForm(string sourceFile, string folder, bool modal, UnRarPassword password)
		{
			this.sourceFile = sourceFile;
			this.folder = folder;
			this.password = password;
			InitializeComponent();
			Text = resource.Title;
			cancel.Text = resource.Cancel;
			ShowInTaskbar = !modal;
			WinUtil.InitColors(this);
			// Started from Load, so the form's window exists before the worker posts updates to
			// it.
			Load += delegate { ThreadUtil.StartThread("UnRarProgressForm", new ThreadStart(Run)); };
		}

		private void Run()
		{
			bool success = false;
			try
			{
				Unrar unrar = PlatformSpecific.Instance.GetUnrarImplementation();
				password.AddHandler(unrar);
				unrar.Open(sourceFile, Unrar.OpenMode.Extract);
				try
				{
					// The first pass only counts entries for the percentage. The archive is
					// reopened because ReadHeader cannot go back; with 4 entries the bar shows 0,
					// 25, 50 and 75.
					int count = 0, done = 0;
					while (unrar.ReadHeader()) count++;
					unrar.Close();
					unrar.Open(sourceFile, Unrar.OpenMode.Extract);
					while (!canceled && unrar.ReadHeader())
					{
						RARFileInfo info = unrar.CurrentFile;
						Show(info.FileName, done * 100 / Math.Max(1, count));
						if (info.IsDirectory) unrar.Skip();
						else unrar.Extract(Path.Combine(folder, info.FileName));
						done++;
					}
				}
				finally
				{
					unrar.Close();
				}
				// Also reached after a cancel, so a password that opened the archive is kept for
				// the set even when not every file was unpacked.
				password.OnUncompressSuccess();
				success = !canceled;
			}
			catch (Exception ex)
			{
				AppLog.Log("UnRarProgressForm " + sourceFile, ex);
				// Waits on the UI thread, so Finished runs only after the user has closed the
				// message.
				ThreadUtilWindows.RunInMainThreadWait(delegate
				{
					MessageBox.Show(this, ex.Message, resource.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
				});
			}
			if (success) AppEvents.FireDownloadFolderChanged(DownloadFolderMessage.DownloadFolderContentsChanged);
			FinishedDlg h = Finished;
			// Finished is waited for before the close is posted; IsDisposed covers a form already
			// closed.
			if (h != null) ThreadUtilWindows.RunInMainThreadWait(delegate { h(success); });
			ThreadUtilWindows.RunInMainThreadNoWait(delegate { if (!IsDisposed) Close(); });
		}

		private void Show(string file, int percent)
		{
			ThreadUtilWindows.RunInMainThreadNoWait(delegate
			{
				if (IsDisposed) return;
				label.Text = file;
				progress.Value = Math.Min(100, Math.Max(0, percent));
			});
		}

		#region Layout
		private void InitializeComponent()
		{
			label = new Label();
			progress = new ProgressBar();
			cancel = new Button();
			SuspendLayout();
			label.Name = "label";
			label.Location = new Point(12, 12);
			label.Size = new Size(360, 16);
			progress.Name = "progress";
			progress.Location = new Point(12, 34);
			progress.Size = new Size(360, 18);
			cancel.Name = "cancel";
			cancel.Location = new Point(297, 62);
			cancel.Size = new Size(75, 23);
			cancel.Click += delegate { canceled = true; };
			ClientSize = new Size(384, 97);
			Controls.AddRange(new Control[] { label, progress, cancel });
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "UnRarProgressForm";
			StartPosition = FormStartPosition.CenterParent;
			ResumeLayout(false);
		}
		#endregion
	}
}
