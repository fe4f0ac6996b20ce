using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using NntpApp.nntp.server;
using NntpApp.util;

namespace NntpApp.nntp.update
{
	/// <summary>
	/// Asks the service for a newer release and downloads its setup into the temp folder on a
	/// worker thread, telling the progress; InstallUpdate then starts the setup and ends the
	/// program.
	/// </summary>
	public class DownloadUpdate
	{
		public event UpdateProgressDlg Progress;
		public event UpdateNotFoundDlg NotFound;
		public event UpdateErrorDlg Error;
		public event UpdateFinishedDlg Finished;

		private volatile bool canceled;
		private RpcClient client;
		private string setupFile;

		public void Start(UpdateCheckMode mode)
		{
			ThreadUtil.StartThread("DownloadUpdate", delegate { Run(mode); });
		}

		private void Run(UpdateCheckMode mode)
		{
			UpdateVersionInfo info = null;
			try {
				using (client = new RpcClient(RpcClient.ServerType.zalraDorUpdates)) {
					info = client.UpdateCheck(mode);
					if (info == null || !info.IsNewerThanCurrentVersion) {
						if (!canceled && NotFound != null) {
							NotFound();
						}
						return;
					}
					string file = Path.Combine(Path.GetTempPath(), "setup-" + info.Version + ".exe");
					using (FileStream output = File.Create(file)) {
						client.GetReleaseSetup(info, output, delegate(UpdateVersionInfo i, int percent) {
							if (!canceled && Progress != null) {
								Progress(i, percent);
							}
						});
					}
					setupFile = file;
				}
				if (!canceled && Finished != null) {
					Finished(info);
				}
			} catch (Exception e) {
				AppLog.Log("DownloadUpdate", e);
				if (!canceled && Error != null) {
					Error(info, e);
				}
			}
		}

		/// <summary>
		/// Stops the download; nothing more is told.
		/// </summary>
		public void Cancel()
		{
			canceled = true;
			RpcClient c = client;
			if (c != null) {
				c.Close();
			}
		}

		/// <summary>
		/// Starts the downloaded setup and ends the program, so the setup can replace it.
		/// </summary>
		public void InstallUpdate()
		{
			if (setupFile == null) {
				return;
			}
			try {
				Process.Start(setupFile);
				Program.DoExit();
			} catch (Exception e) {
				AppLog.Log("DownloadUpdate.InstallUpdate", e);
				if (Error != null) {
					Error(null, e);
				}
			}
		}
	}
}
