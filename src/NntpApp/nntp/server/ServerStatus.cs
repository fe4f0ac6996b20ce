using System;
using System.Collections.Generic;
using NntpApp.task;
using NntpApp.util;

namespace NntpApp.nntp.server
{
	/// <summary>
	/// What the status bar, the web interface and the partner API show of the downloads and the
	/// account: taken from the tasks of the task manager, with the speed measured between two
	/// calls.
	/// </summary>
	public class ServerStatus
	{
		public static readonly ServerStatus Instance = new ServerStatus();

		private static readonly XResource resources = new XResource("ServerStatus");

		/// <summary>
		/// One snapshot. ProgressPercent is -1 when nothing is downloading; sizes are in bytes and
		/// the speed in bytes per second.
		/// </summary>
		public class Statistics
		{
			public int ProgressPercent = -1;
			public int ProgressPercentRaw = -1;
			public long BytesReceived;
			public long SizeLeft;
			public double Speed;
			public string SpeedText;
			public XColor SpeedColor = XColor.Black;
			public string TimeLeftText;
			public string AccountStatus;
			public double FlatrateRatio;
		}

		private long lastBytes = -1;
		private DateTime lastTime;

		/// <summary>Tells the listeners (the status bar) each second to show a new snapshot.</summary>
		private readonly System.Threading.Timer ticker;

		private ServerStatus()
		{
			ticker = new System.Threading.Timer(delegate {
				try { AppEvents.FireStatisticsUpdated(); } catch (Exception e) { AppLog.Log("ServerStatus", e); }
			}, null, 1000, 1000);
		}

		public Statistics GetStatistics()
		{
			Statistics s = new Statistics();
			long total = 0;
			foreach (Task task in TaskManager.Instance.GetVisibleTasks()) {
				if (task.Canceled || task.Size <= 0 || task.Progress < 0) {
					continue;
				}
				long done = task.Size * Math.Min(100, task.Progress) / 100;
				total += task.Size;
				s.BytesReceived += done;
				s.SizeLeft += task.Size - done;
			}
			if (total > 0) {
				s.ProgressPercentRaw = (int)(s.BytesReceived * 100 / total);
				s.ProgressPercent = s.SizeLeft > 0 ? s.ProgressPercentRaw : -1;
			}
			lock (this) {
				DateTime now = DateTime.Now;
				if (lastBytes >= 0 && s.BytesReceived >= lastBytes && now > lastTime) {
					s.Speed = (s.BytesReceived - lastBytes) / (now - lastTime).TotalSeconds;
				}
				lastBytes = s.BytesReceived;
				lastTime = now;
			}
			if (s.Speed > 0) {
				s.SpeedText = NntpUtil.FormatSize((long)s.Speed) + "/s";
				if (s.SizeLeft > 0) {
					TimeSpan left = TimeSpan.FromSeconds(s.SizeLeft / s.Speed);
					s.TimeLeftText = string.Format("{0}:{1:00}:{2:00}", (int)left.TotalHours, left.Minutes, left.Seconds);
				}
			}
			s.AccountStatus = GetAccountStatusText();
			return s;
		}

		private static string GetAccountStatusText()
		{
			AccountStatusUpdater account = AccountStatusUpdater.Instance;
			if (!AppConfig.Instance.IsAccountConfigured) {
				return resources.Get("NoAccount", "no account");
			}
			if (!account.IsAccountStatusAvailable) {
				return resources.Get("Unknown", "");
			}
			if (account.IsAccountInvalid) {
				return resources.Get("Invalid", "wrong login or password");
			}
			if (account.IsAccountDisabled) {
				return resources.Get("Disabled", "not paid");
			}
			if (account.DownloadLimitReached) {
				return resources.Get("DownloadLimit", "download limit reached");
			}
			return resources.Get("OK", "OK");
		}
	}
}
