using System;
using System.Threading;
using NntpApp.nntp;

namespace NntpApp.util
{
	/// <summary>
	/// Runs a task once, a fixed time after the first Run call; further Run calls before then
	/// fold into that one run. A Run during the task schedules the next run.
	/// </summary>
	public class DelayedTask
	{
		#region variables
		private readonly int delayMillis;
		private readonly ThreadStart task;
		private readonly Timer timer;
		private bool scheduled;
		/// <summary>
		/// Held while the task runs, so two runs never overlap.
		/// </summary>
		private readonly object runLock = new object();
		#endregion

		public DelayedTask(int delayMillis, ThreadStart task)
		{
			this.delayMillis = delayMillis;
			this.task = task;
			this.timer = new Timer(Elapsed);
		}

		public void Run()
		{
			lock (this) {
				if (scheduled)
					return;
				scheduled = true;
				timer.Change(delayMillis, Timeout.Infinite);
			}
		}

		private void Elapsed(object state)
		{
			lock (this) {
				scheduled = false;
			}
			lock (runLock) {
				try {
					task();
				} catch (Exception e) {
					AppLog.Log("DelayedTask", e);
				}
			}
		}
	}
}
