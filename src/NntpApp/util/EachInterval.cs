using System;

namespace NntpApp.util {
	/// <summary>
	/// Lets something happen at most once per interval: Check is true when the interval has
	/// passed since the last time it was true (or since construction), and restarts it.
	/// </summary>
	public class EachInterval {
		private readonly TimeSpan interval;
		private DateTime last;

		public EachInterval(TimeSpan interval) {
			this.interval = interval;
			last = DateTime.UtcNow;
		}

		public bool Check() {
			lock (this) {
				DateTime now = DateTime.UtcNow;
				if (now - last < interval) return false;
				last = now;
				return true;
			}
		}
	}
}
