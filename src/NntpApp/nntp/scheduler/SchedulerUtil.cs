using System;
using System.Collections.Generic;

namespace NntpApp.nntp.scheduler {
	/// <summary>
	/// Scheduler times are kept as HHMM numbers (0 to 2359) and shown as "HH:MM".
	/// </summary>
	public static class SchedulerUtil {
		public static string FormatTime(int time) {
			return (time / 100).ToString("00") + ":" + (time % 100).ToString("00");
		}

		/// <summary>
		/// Reads "H:MM", "HH:MM" or "HHMM"; -1 for text that is no time of day.
		/// </summary>
		public static int ParseTime(string text) {
			if (text == null) return -1;
			string s = text.Trim();
			int hour, minute;
			int colon = s.IndexOf(':');
			if (colon >= 0) {
				if (!int.TryParse(s.Substring(0, colon), out hour) ||
					s.Length - colon - 1 != 2 ||
					!int.TryParse(s.Substring(colon + 1), out minute)) return -1;
			} else {
				if (s.Length < 3 || s.Length > 4) return -1;
				int all;
				if (!int.TryParse(s, out all)) return -1;
				hour = all / 100;
				minute = all % 100;
			}
			if (hour < 0 || hour > 23 || minute < 0 || minute > 59) return -1;
			return hour * 100 + minute;
		}

		/// <summary>Sorts the actions by time of day.</summary>
		public static void Sort(List<SchedulerAction> actions) {
			actions.Sort(delegate(SchedulerAction a, SchedulerAction b) { return a.Time.CompareTo(b.Time); });
		}
	}
}
