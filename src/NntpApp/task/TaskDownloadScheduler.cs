using System;
using System.Collections.Generic;
using System.Threading;
using NntpApp.util;
using NntpApp.nntp;

namespace NntpApp.task {
	/// <summary>
	/// The download queue. Download tasks wait here in queue order and run on as many threads as
	/// NNTP connections are set; a paused task, or every task while the downloads are paused, is
	/// passed over until it is resumed. A finished or canceled task leaves the queue.
	/// </summary>
	public class TaskDownloadScheduler {
		#region Fields
		public static readonly TaskDownloadScheduler Instance = new TaskDownloadScheduler();

		private readonly List<Task> queue = new List<Task>();
		private readonly List<Task> running = new List<Task>();
		private int threads = 0;
		#endregion

		private TaskDownloadScheduler() {
			// Pausing all downloads also stops the running ones; they start again on resume.
			AppEvents.PauseChanged += delegate(bool paused) {
				if (paused) {
					lock (this) foreach (Task t in running) ((TaskDownload)t).Interrupt();
				}
				Notify();
			};
		}

		#region Queue
		/// <summary>Queues one download at the end and announces it.</summary>
		internal void Add(TaskDownload task) {
			lock (this) {
				if (!queue.Contains(task)) queue.Add(task);
			}
			TaskManager.Instance.FireTaskCreated(task);
			Notify();
		}

		/// <summary>Queues several downloads at the end and announces them as one list.</summary>
		internal void AddList(List<Task> tasks) {
			lock (this) {
				foreach (Task t in tasks) if (!queue.Contains(t)) queue.Add(t);
			}
			TaskManager.Instance.FireTaskCreatedList(tasks);
			Notify();
		}

		/// <summary>Waiting and running downloads, in queue order.</summary>
		internal List<Task> GetTasks() {
			lock (this) {
				return new List<Task>(queue);
			}
		}

		/// <summary>
		/// Wakes the scheduler after a change of pause flags, cancels or settings, and starts
		/// threads up to the number of connections.
		/// </summary>
		public void Notify() {
			List<Task> canceled = new List<Task>();
			lock (this) {
				// Canceled tasks that are not running leave the queue at once.
				foreach (Task t in queue) if (t.Canceled && !running.Contains(t)) canceled.Add(t);
				foreach (Task t in canceled) queue.Remove(t);
				int max = GetMaxThreads();
				while (threads < max && threads < running.Count + CountStartable()) {
					threads++;
					Thread t = new Thread(new ThreadStart(WorkerLoop));
					t.IsBackground = true;
					t.Name = "TaskDownloadScheduler";
					t.Start();
				}
				Monitor.PulseAll(this);
			}
			foreach (Task t in canceled) TaskManager.Instance.FireTaskFinished(t);
		}

		/// <summary>
		/// True when no download runs and none waits to run (paused and canceled ones aside), so
		/// the downloads are done.
		/// </summary>
		public bool NoTasksRunning() {
			lock (this) {
				if (running.Count > 0) return false;
				foreach (Task t in queue) if (!t.Paused && !t.Canceled) return false;
				return true;
			}
		}

		/// <summary>
		/// Moves the tasks as one block to the top (up) or to the bottom of the queue, in the
		/// order given.
		/// </summary>
		public void MoveTasks(List<Task> tasks, bool up) {
			lock (this) {
				List<Task> moved = new List<Task>();
				foreach (Task t in tasks) {
					if (queue.Remove(t)) moved.Add(t);
				}
				if (up) queue.InsertRange(0, moved);
				else queue.AddRange(moved);
			}
			Notify();
		}

		/// <summary>
		/// Sorts the queue (reversed if asked) and returns it in the new order.
		/// </summary>
		public List<Task> Sort(IComparer<Task> comparer, bool reverse) {
			lock (this) {
				// A stable sort keeps the queue order of equal tasks.
				List<Task> sorted = new List<Task>(queue);
				Comparison<Task> cmp = delegate(Task a, Task b) {
					int r = comparer.Compare(a, b);
					if (reverse) r = -r;
					return r != 0 ? r : queue.IndexOf(a).CompareTo(queue.IndexOf(b));
				};
				sorted.Sort(cmp);
				queue.Clear();
				queue.AddRange(sorted);
				return new List<Task>(queue);
			}
		}

		/// <summary>The queued downloads whose post has one of the given message IDs.</summary>
		public List<Task> FindAllTasksByMessageIDs(Set<string> messageIDs) {
			List<Task> list = new List<Task>();
			lock (this) {
				foreach (Task t in queue) {
					Article a = t.GetArticle();
					if (a != null && a.MessageID != null && messageIDs.Contains(a.MessageID)) list.Add(t);
				}
			}
			return list;
		}
		#endregion

		#region Threads
		private static int GetMaxThreads() {
			int n = AppConfig.Instance.GetNntpConnections();
			return n < 1 ? 1 : n;
		}

		private bool IsStartable(Task t) {
			return !running.Contains(t) && !t.Paused && !t.Canceled;
		}

		private int CountStartable() {
			if (AppEvents.IsPaused) return 0;
			int n = 0;
			foreach (Task t in queue) if (IsStartable(t)) n++;
			return n;
		}

		/// <summary>
		/// Takes the first startable task in queue order; ends the thread when none is left or
		/// when there are more threads than connections.
		/// </summary>
		private void WorkerLoop() {
			while (true) {
				Task task = null;
				lock (this) {
					if (threads > GetMaxThreads()) {
						threads--;
						return;
					}
					if (!AppEvents.IsPaused) {
						foreach (Task t in queue) {
							if (IsStartable(t)) {
								task = t;
								break;
							}
						}
					}
					if (task == null) {
						// Paused or nothing to do: wait for a Notify, then look again; a thread
						// with no work at all ends.
						if (!AppEvents.IsPaused && !HasPaused()) {
							threads--;
							return;
						}
						Monitor.Wait(this, 1000);
						continue;
					}
					running.Add(task);
				}
				bool done = false;
				try {
					task.DateStarted = DateTime.Now;
					done = ((TaskDownload)task).Download();
				} catch (Exception ex) {
					AppLog.Log("TaskDownloadScheduler", ex);
					done = true;
				} finally {
					lock (this) {
						running.Remove(task);
						// A download stopped by a pause stays queued and starts again on resume.
						if (done || task.Canceled) queue.Remove(task);
						else task.DateStarted = DateTime.MinValue;
						Monitor.PulseAll(this);
					}
				}
				if (done || task.Canceled) TaskManager.Instance.FireTaskFinished(task);
			}
		}

		private bool HasPaused() {
			foreach (Task t in queue) if (t.Paused) return true;
			return false;
		}
		#endregion
	}
}
