using System;
using System.IO;
using System.Threading;

namespace NntpApp.nntp {
	/// <summary>
	/// Every ten minutes, removes the empty folders below the download folder (the download
	/// folder itself stays), deepest first, so folders left by moved or deleted downloads go away.
	/// </summary>
	public class DeleteEmptyFoldersThread {
		public static readonly DeleteEmptyFoldersThread Instance = new DeleteEmptyFoldersThread();

		private const int IntervalMs = 10 * 60 * 1000;

		private Thread thread;

		private DeleteEmptyFoldersThread() {
		}

		public void Init() {
			lock (this) {
				if (thread != null) return;
				thread = new Thread(new ThreadStart(Loop));
				thread.IsBackground = true;
				thread.Name = "DeleteEmptyFolders";
				thread.Start();
			}
		}

		private void Loop() {
			while (true) {
				try {
					string root = AppConfig.Instance.GetDownloadFolder();
					if (Directory.Exists(root)) {
						foreach (string dir in Directory.GetDirectories(root)) DeleteEmpty(dir);
					}
				} catch (Exception ex) {
					AppLog.Log("DeleteEmptyFoldersThread", ex);
				}
				Thread.Sleep(IntervalMs);
			}
		}

		/// <summary>Deletes the folder if nothing is left in it after its subfolders are done.</summary>
		private static void DeleteEmpty(string dir) {
			try {
				foreach (string sub in Directory.GetDirectories(dir)) DeleteEmpty(sub);
				if (Directory.GetFileSystemEntries(dir).Length == 0) Directory.Delete(dir);
			} catch (IOException) {
			} catch (UnauthorizedAccessException) {
			}
		}
	}
}
