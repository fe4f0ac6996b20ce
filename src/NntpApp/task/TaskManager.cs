using System;
using System.Collections.Generic;
using System.Threading;
using NntpApp.nntp;
using NntpApp.util;

namespace NntpApp.task {
	/// <summary>
	/// Runs tasks on its own worker threads, first come first served, and tells listeners when a
	/// task is created or finished. Download tasks are run by the TaskDownloadScheduler; they are
	/// announced here as well, so the transfer list sees every task in one place.
	/// </summary>
	public class TaskManager {
		#region Types
		public delegate void TaskCreatedHandler(Task task);
		public delegate void TaskCreatedListHandler(List<Task> taskList);
		public delegate void TaskFinishedHandler(Task task);
		#endregion

		#region Fields
		public static readonly TaskManager Instance = new TaskManager();

		private const int MaxThreads = 4;

		private readonly List<Task> waiting = new List<Task>();
		private readonly List<Task> running = new List<Task>();
		private int threads = 0;

		public event TaskCreatedHandler TaskCreated;
		public event TaskCreatedListHandler TaskCreatedList;
		public event TaskFinishedHandler TaskFinished;
		#endregion

		private TaskManager() {
		}

		#region Methods
		/// <summary>
		/// Queues the task; a free worker thread (a new one while fewer than MaxThreads run)
		/// picks it up.
		/// </summary>
		public void AddTask(Task task) {
			lock (this) {
				waiting.Add(task);
				if (threads < MaxThreads) {
					threads++;
					Thread t = new Thread(new ThreadStart(WorkerLoop));
					t.IsBackground = true;
					t.Name = "TaskManager";
					t.Start();
				}
				Monitor.PulseAll(this);
			}
			FireTaskCreated(task);
		}

		/// <summary>
		/// The tasks that the transfer list shows: those with a queue text, waiting or running
		/// here or in the download scheduler.
		/// </summary>
		public List<Task> GetVisibleTasks() {
			List<Task> list = new List<Task>();
			lock (this) {
				foreach (Task t in running) if (t.QueueText != null) list.Add(t);
				foreach (Task t in waiting) if (t.QueueText != null) list.Add(t);
			}
			foreach (Task t in TaskDownloadScheduler.Instance.GetTasks()) {
				if (t.QueueText != null) list.Add(t);
			}
			return list;
		}

		// The listeners (transfer list, article tables) are called one at a time on the main
		// window's thread, not on the download threads at once.
		internal void FireTaskCreated(Task task) {
			TaskCreatedHandler h = TaskCreated;
			if (h != null) PlatformSpecific.Instance.ExecuteInMainThreadNoWait(delegate { h(task); });
		}

		internal void FireTaskCreatedList(List<Task> list) {
			TaskCreatedListHandler h = TaskCreatedList;
			if (h != null) PlatformSpecific.Instance.ExecuteInMainThreadNoWait(delegate { h(list); });
		}

		internal void FireTaskFinished(Task task) {
			TaskFinishedHandler h = TaskFinished;
			if (h == null) return;
			PlatformSpecific.Instance.ExecuteInMainThreadNoWait(delegate {
				try {
					h(task);
				} catch (Exception ex) {
					AppLog.Log("TaskManager.TaskFinished", ex);
				}
			});
		}

		private void WorkerLoop() {
			while (true) {
				Task task;
				lock (this) {
					// An idle worker waits a while for new work, then ends.
					if (waiting.Count == 0) Monitor.Wait(this, 30000);
					if (waiting.Count == 0) {
						threads--;
						return;
					}
					task = waiting[0];
					waiting.RemoveAt(0);
					running.Add(task);
				}
				try {
					if (!task.Canceled) {
						task.DateStarted = DateTime.Now;
						task.Run();
					}
				} catch (Exception ex) {
					AppLog.Log("Task " + task.QueueText, ex);
				} finally {
					lock (this) running.Remove(task);
					FireTaskFinished(task);
				}
			}
		}
		#endregion
	}
}
