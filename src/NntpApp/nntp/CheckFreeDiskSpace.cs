using System;
using System.Threading;
using NntpApp.util;

namespace NntpApp.nntp {
	/// <summary>
	/// Looks at the free space of the download folder's drive once a minute and tells the
	/// application when less than MinFreeBytes are left (the main window then pauses the
	/// downloads and warns). Where the system cannot tell the free space, nothing happens.
	/// </summary>
	public class CheckFreeDiskSpace {
		public static readonly CheckFreeDiskSpace Instance = new CheckFreeDiskSpace();

		private const long MinFreeBytes = 50L * 1024 * 1024;
		private const int IntervalMs = 60 * 1000;

		private Timer timer;

		private CheckFreeDiskSpace() {
		}

		public void Init() {
			lock (this) {
				if (timer != null) return;
				timer = new Timer(new TimerCallback(Check), null, 0, IntervalMs);
			}
		}

		private void Check(object state) {
			try {
				if (AppEvents.IsPaused) return;
				long free = WinUtil.GetFreeDiskSpace(AppConfig.Instance.GetDownloadFolder());
				if (free >= 0 && free < MinFreeBytes) {
					AppLog.Log("Free disk space low: " + free + " bytes");
					AppEvents.FireDownloadFolderChanged(DownloadFolderMessage.NotEnoughSpaceLeft);
				}
			} catch (Exception ex) {
				AppLog.Log("CheckFreeDiskSpace", ex);
			}
		}
	}
}
