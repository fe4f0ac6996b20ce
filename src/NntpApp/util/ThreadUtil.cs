using System;
using System.Collections.Generic;
using System.Threading;
using NntpApp.nntp;

namespace NntpApp.util
{
	/// <summary>
	/// Starts the program's worker threads and keeps a list of those still running, so that
	/// StopAllThreads can end them when the program exits.
	/// </summary>
	public static class ThreadUtil
	{
		#region variables
		/// <summary>
		/// How long StopAllThreads waits for the threads to end before aborting them.
		/// </summary>
		private const int StopWaitMillis = 2000;

		private class Entry
		{
			public Thread Thread;
			public ThreadStop Stop;
			public int SystemId;
		}

		private static readonly List<Entry> running = new List<Entry>();
		#endregion

		#region start
		public static Thread StartThread(string name, ThreadStart run)
		{
			return StartThread(name, run, null);
		}

		/// <summary>
		/// Runs run on a new background thread. An exception that ends it is logged. stop, if
		/// given, is what StopAllThreads calls to ask the thread to end; otherwise the thread is
		/// interrupted.
		/// </summary>
		public static Thread StartThread(string name, ThreadStart run, ThreadStop stop)
		{
			Entry entry = new Entry();
			entry.Stop = stop;
			Thread thread = new Thread(delegate() {
#pragma warning disable 618
				entry.SystemId = AppDomain.GetCurrentThreadId();
#pragma warning restore 618
				try {
					run();
				} catch (ThreadInterruptedException) {
					// asked to stop
				} catch (ThreadAbortException) {
					// stopped by StopAllThreads
				} catch (Exception e) {
					AppLog.Log("Thread " + name, e);
				} finally {
					lock (running) {
						running.Remove(entry);
					}
				}
			});
			if (name != null)
				thread.Name = name;
			thread.IsBackground = true;
			entry.Thread = thread;
			lock (running) {
				running.Add(entry);
			}
			thread.Start();
			return thread;
		}
		#endregion

		#region lookup and stop
		/// <summary>
		/// The running thread started here whose operating-system thread id is systemId, or null.
		/// </summary>
		public static Thread FindThread(int systemId)
		{
			lock (running) {
				foreach (Entry entry in running) {
					if (entry.SystemId == systemId)
						return entry.Thread;
				}
			}
			return null;
		}

		/// <summary>
		/// Asks every thread started here to end (its ThreadStop, else an interrupt), waits up to
		/// two seconds in all, then aborts those still running. The calling thread is left alone.
		/// </summary>
		public static void StopAllThreads()
		{
			Entry[] entries;
			lock (running) {
				entries = running.ToArray();
			}
			foreach (Entry entry in entries) {
				if (entry.Thread == Thread.CurrentThread)
					continue;
				try {
					if (entry.Stop != null)
						entry.Stop(entry.Thread);
					else
						entry.Thread.Interrupt();
				} catch (Exception e) {
					AppLog.Log("Stopping thread " + entry.Thread.Name, e);
				}
			}
			DateTime end = DateTime.Now.AddMilliseconds(StopWaitMillis);
			foreach (Entry entry in entries) {
				if (entry.Thread == Thread.CurrentThread)
					continue;
				int wait = Math.Max(0, (int)(end - DateTime.Now).TotalMilliseconds);
				if (!entry.Thread.Join(wait)) {
					AppLog.Log("Thread " + entry.Thread.Name + " did not stop, aborting");
					try {
						entry.Thread.Abort();
					} catch (Exception e) {
						AppLog.Log(e);
					}
				}
			}
		}
		#endregion
	}
}
