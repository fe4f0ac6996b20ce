using System;
using System.Collections.Generic;
using System.Threading;
using NntpApp.util;
using NntpApp.nntp;
using NntpApp.nntp.autodl;

namespace NntpApp.task {
	/// <summary>
	/// One unit of work run on a thread of the task manager (or, for downloads, of the download
	/// scheduler). The fields shown in the transfer list are set by the subclass; Progress is -1
	/// while unknown and 0 to 100 once the work reports it.
	/// </summary>
	public class Task {
		#region Types
		public delegate void ProgressChangedHandler(Task task);
		#endregion

		#region Fields
		private static int nextID = 0;

		public readonly int ID;
		public string QueueText;
		public long Size;
		public string Author;
		public string Newsgroup;
		public DateTime Date = DateTime.MinValue;
		/// <summary>MinValue until a thread starts running the task.</summary>
		public DateTime DateStarted = DateTime.MinValue;
		/// <summary>The auto-download that queued this task, or null.</summary>
		public DownloadTask DownloadTask;

		private volatile int progress = -1;
		private volatile bool canceled;
		private volatile bool paused;

		public event ProgressChangedHandler ProgressChanged;
		#endregion

		public Task() {
			ID = Interlocked.Increment(ref nextID);
		}

		#region Properties
		/// <summary>
		/// Percent done, -1 while unknown. Setting a new value tells the ProgressChanged listeners.
		/// </summary>
		public int Progress {
			get { return progress; }
			set {
				if (progress == value) return;
				progress = value;
				ProgressChangedHandler h = ProgressChanged;
				if (h != null) {
					try {
						h(this);
					} catch (Exception ex) {
						AppLog.Log("Task.ProgressChanged", ex);
					}
				}
			}
		}

		public virtual bool Canceled {
			get { return canceled; }
			set {
				canceled = value;
				if (value) TaskDownloadScheduler.Instance.Notify();
			}
		}

		public virtual bool Paused {
			get { return paused; }
			set {
				if (!CanBePaused) return;
				paused = value;
			}
		}

		public virtual bool CanBePaused {
			get { return false; }
		}

		public virtual bool CanBeCanceled {
			get { return true; }
		}
		#endregion

		#region Methods
		/// <summary>The work itself; a plain task does nothing.</summary>
		public virtual void Run() {
		}

		public virtual XImage GetIcon() {
			return NntpUtil.GetFileIcon(QueueText);
		}

		/// <summary>The post this task fetches, or null.</summary>
		public virtual Article GetArticle() {
			return null;
		}
		#endregion

		#region Sorting
		public class SortQueueText : IComparer<Task> {
			public int Compare(Task a, Task b) {
				return string.Compare(a.QueueText, b.QueueText, StringComparison.CurrentCultureIgnoreCase);
			}
		}

		public class SortName : SortQueueText {
		}

		public class SortSize : IComparer<Task> {
			public int Compare(Task a, Task b) {
				return a.Size.CompareTo(b.Size);
			}
		}

		public class SortDate : IComparer<Task> {
			public int Compare(Task a, Task b) {
				return a.Date.CompareTo(b.Date);
			}
		}

		public class SortAuthor : IComparer<Task> {
			public int Compare(Task a, Task b) {
				return string.Compare(a.Author, b.Author, StringComparison.CurrentCultureIgnoreCase);
			}
		}

		public class SortNewsgroup : IComparer<Task> {
			public int Compare(Task a, Task b) {
				return string.Compare(a.Newsgroup, b.Newsgroup, StringComparison.CurrentCultureIgnoreCase);
			}
		}
		#endregion
	}
}
