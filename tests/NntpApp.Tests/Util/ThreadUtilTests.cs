/*
 * Tests ThreadUtil.StopAllThreads, and the DelayedTask that folds repeated requests into one
 * delayed run.
 */
using System;
using System.Threading;
using NntpApp.util;
using Xunit;

namespace NntpApp.Tests
{
	public class ThreadUtilTests
	{
		/// <summary>
		/// Runs in an AppDomain of its own, so that StopAllThreads there leaves the threads of the
		/// other tests alone.
		/// </summary>
		[Fact]
		public void StopAllThreadsEndsSleepingAndSignalledThreads()
		{
			AppDomain domain = AppDomain.CreateDomain("StopAllThreads", null, AppDomain.CurrentDomain.SetupInformation);
			try {
				domain.DoCallBack(StartAndStopThreads);
				Assert.Equal("sleeper stopped, looper stopped, stop called", domain.GetData("result"));
			} finally {
				AppDomain.Unload(domain);
			}
		}

		private static void StartAndStopThreads()
		{
			bool stopRequested = false;
			// One thread only sleeps; the other polls a flag that its stop callback sets. This
			// covers both ways a thread can be ended.
			Thread sleeper = ThreadUtil.StartThread("test-sleeper", delegate { Thread.Sleep(60000); });
			Thread looper = ThreadUtil.StartThread("test-looper", delegate {
				while (!stopRequested)
					Thread.Sleep(10);
			}, delegate(Thread t) { stopRequested = true; });

			// The pause lets both threads start before they are stopped.
			Thread.Sleep(100);
			ThreadUtil.StopAllThreads();

			// This method runs in the other domain, so the result goes back as text through the
			// domain's data. Each Join waits up to 1 s per thread.
			AppDomain.CurrentDomain.SetData("result",
				(sleeper.Join(1000) ? "sleeper stopped" : "sleeper runs") + ", "
				+ (looper.Join(1000) ? "looper stopped" : "looper runs") + ", "
				+ (stopRequested ? "stop called" : "stop not called"));
		}

		[Fact]
		public void DelayedTaskFoldsCallsIntoOneRun()
		{
			int runs = 0;
			AutoResetEvent ran = new AutoResetEvent(false);
			DelayedTask task = new DelayedTask(100, delegate { Interlocked.Increment(ref runs); ran.Set(); });
			for (int i = 0; i < 5; i++)
				task.Run();
			// Five calls within the 100 ms delay give no run yet. After the first run, 200 ms more
			// shows that no second run followed.
			Assert.Equal(0, runs);
			Assert.True(ran.WaitOne(5000));
			Thread.Sleep(200);
			Assert.Equal(1, runs);

			task.Run();
			Assert.True(ran.WaitOne(5000));
			Assert.Equal(2, runs);
		}
	}
}
