using System;
using System.Threading;

namespace NntpApp.nntp.proxy {
	/// <summary>
	/// Holds the download speed to the limit set in the configuration ("SpeedLimitValue" in KB/s
	/// when "SpeedLimitUnit" is 0, in MB/s when it is 1). The NNTP connections report each block
	/// they read to Limit, which sleeps as long as the bytes read in the current second exceed the
	/// limit. The count is shared by all connections. The tray's low speed item
	/// ("download.lowbandwidth") turns the limit on as well.
	/// </summary>
	public class SpeedLimitController {
		public static readonly SpeedLimitController Instance = new SpeedLimitController();

		private long windowStart = DateTime.UtcNow.Ticks;
		private long bytesInWindow = 0;

		private SpeedLimitController() {
		}

		public bool IsEnabled() {
			return (AppConfig.Instance.GetSpeedLimitEnabled() || AppConfig.Instance.GetBool("download.lowbandwidth", false)) && GetBytesPerSecond() > 0;
		}

		/// <summary>The limit in bytes per second; 0 or less for none.</summary>
		private static long GetBytesPerSecond() {
			long value = AppConfig.Instance.GetSpeedLimitValue();
			return AppConfig.Instance.GetSpeedLimitUnit() == 1 ? value * 1024 * 1024 : value * 1024;
		}

		/// <summary>
		/// Counts bytes just read and, with the limit on, waits until they fit into it.
		/// </summary>
		public void Limit(int bytes) {
			if (!IsEnabled()) return;
			long limit = GetBytesPerSecond();
			while (true) {
				int sleep;
				lock (this) {
					long now = DateTime.UtcNow.Ticks;
					if (now - windowStart >= TimeSpan.TicksPerSecond) {
						windowStart = now;
						bytesInWindow = 0;
					}
					if (bytesInWindow < limit || bytes == 0) {
						bytesInWindow += bytes;
						return;
					}
					sleep = (int)((windowStart + TimeSpan.TicksPerSecond - now) / TimeSpan.TicksPerMillisecond) + 1;
				}
				Thread.Sleep(sleep);
			}
		}
	}
}
