using System;
using System.Collections.Generic;
using NntpApp.util;
using NntpApp.nntp;
using NntpApp.nntp.codec;

namespace NntpApp.task {
	/// <summary>
	/// Downloads posts of one thread into the download folder. Made for one post, it is one entry
	/// of the download queue (Start queues it); made for a list of posts, Run queues one such
	/// download per post. The queued download fetches its parts through the NNTP client, decodes
	/// and joins them into the file, and can be paused, resumed, canceled and retried.
	/// </summary>
	public class TaskDownload : Task {
		#region Types
		/// <summary>What happens with the file once it is complete.</summary>
		public enum ActionFinishedEnum {
			NONE,
			RUN_FILE,
			Open
		}
		#endregion

		#region Fields
		private readonly string groupName;
		private readonly string threadID;
		private readonly string threadTitle;
		private readonly Article article;
		private readonly List<Article> articles;
		private readonly bool force;
		private ArticleDecoder decoder;
		private volatile bool interrupted;

		public ActionFinishedEnum ActionFinished = ActionFinishedEnum.NONE;
		/// <summary>Why the last try failed; null while it has not failed.</summary>
		public string Error;
		#endregion

		#region Constructors
		/// <summary>One post, queued by Start.</summary>
		public TaskDownload(string groupName, string threadID, string threadTitle, Article article) {
			this.groupName = article.GetNewsgroup(groupName);
			this.threadID = threadID;
			this.threadTitle = threadTitle;
			this.article = article;
			QueueText = article.Subject;
			Size = article.Size;
			Author = article.Author;
			Newsgroup = this.groupName;
			Date = article.Date;
		}

		/// <summary>
		/// Several posts, queued one download each by Run; with force, posts already downloaded
		/// or queued are fetched again.
		/// </summary>
		public TaskDownload(string groupName, string threadID, string threadTitle, List<Article> articles, bool force) {
			this.groupName = groupName;
			this.threadID = threadID;
			this.threadTitle = threadTitle;
			this.articles = articles;
			this.force = force;
		}
		#endregion

		#region Properties
		public override bool CanBePaused {
			get { return article != null; }
		}

		/// <summary>
		/// Pausing a running download stops it at the decoder's next check; it starts again on
		/// resume.
		/// </summary>
		public override bool Paused {
			get { return base.Paused; }
			set {
				base.Paused = value;
				if (value) Interrupt();
			}
		}

		public override bool Canceled {
			get { return base.Canceled; }
			set {
				if (value) Interrupt();
				base.Canceled = value;
			}
		}
		#endregion

		#region Methods
		public override Article GetArticle() {
			return article;
		}

		public override XImage GetIcon() {
			return article == null ? base.GetIcon() : NntpUtil.GetArticleIcon(article, false, null);
		}

		/// <summary>Queues this download at the end of the download queue.</summary>
		public void Start() {
			if (article == null) {
				Run();
				return;
			}
			article.SetState(ViewState.Requested);
			TaskDownloadScheduler.Instance.Add(this);
		}

		/// <summary>
		/// For a list of posts, queues one download per post; for one post, the same as Start.
		/// </summary>
		public override void Run() {
			if (article != null) {
				Start();
				return;
			}
			List<Task> list = new List<Task>();
			foreach (Article a in articles) {
				if (!force && (a.IsDownloaded || a.IsRequested)) continue;
				TaskDownload t = new TaskDownload(groupName, threadID, threadTitle, a);
				t.DownloadTask = DownloadTask;
				a.SetState(ViewState.Requested);
				list.Add(t);
			}
			if (list.Count > 0) TaskDownloadScheduler.Instance.AddList(list);
		}

		/// <summary>Stops the running download at the decoder's next check.</summary>
		internal void Interrupt() {
			interrupted = true;
			ArticleDecoder d = decoder;
			if (d != null) d.Cancel();
		}

		/// <summary>Queues a failed download again.</summary>
		public void RetryDownload() {
			Error = null;
			Progress = -1;
			Start();
		}

		/// <summary>
		/// Fetches and decodes the post into the download folder; run by the download scheduler.
		/// Returns false when a pause stopped it, so that it stays queued.
		/// </summary>
		internal bool Download() {
			if (Canceled) return true;
			interrupted = false;
			Error = null;
			ViewState before = article.GetState();
			try {
				article.SetState(ViewState.Download);
				// The first part tells the file name, from which the download path is made.
				ArticleDecoder probe = new ArticleDecoder();
				decoder = probe;
				probe.LimitDecodedParts = 1;
				probe.Decode(groupName, article, NntpClient.Priority.DOWNLOAD, null);
				if (interrupted) return StopTry(before);
				if (!probe.IsFile) {
					// A text post has no file to store.
					article.SetState(before == ViewState.Requested ? ViewState.Seen : before);
					return true;
				}
				string path = NntpUtil.GetDownloadPath(article, groupName, probe.FileName, threadTitle);
				FileUtil.CreateFolder(FileNameUtil.GetFolder(path));

				// The thread's entry counts this download as active with its size; the decoder adds
				// the bytes done.
				DownloadProgress.ProgressEntry entry = DownloadProgress.GetEntry(threadID, groupName, true);
				lock (entry) {
					entry.BeginUpdate();
					entry.CountActive++;
					entry.BytesTotal += article.Size;
					entry.EndUpdate();
				}
				ArticleDecoder full = new ArticleDecoder();
				decoder = full;
				full.Progress = entry;
				full.ProgressTask = this;
				bool stopped;
				try {
					full.Decode(groupName, article, NntpClient.Priority.DOWNLOAD, path);
				} finally {
					stopped = interrupted;
					lock (entry) {
						entry.BeginUpdate();
						entry.CountActive--;
						if (stopped) entry.BytesTotal -= article.Size;
						entry.EndUpdate();
					}
				}
				if (stopped) return StopTry(before);

				path = full.GetDownloadPath();
				article.DownloadFile = path;
				article.SetState(ViewState.Seen);
				Progress = 100;
				AppEvents.FireFileDownloaded(path);
				if (ActionFinished != ActionFinishedEnum.NONE) {
					AppCommands.Instance.OpenFile(path, false, new List<string>(), null);
				}
				return true;
			} catch (Exception ex) {
				if (interrupted) return StopTry(before);
				AppLog.Log("TaskDownload " + QueueText, ex);
				Error = ex.Message;
				article.SetState(ViewState.Error);
				AppEvents.FireFailedDownload(this);
				return true;
			} finally {
				decoder = null;
			}
		}

		private bool StopTry(ViewState before) {
			Progress = -1;
			if (Canceled) {
				article.SetState(before == ViewState.Requested ? ViewState.New : before);
				return true;
			}
			article.SetState(ViewState.Requested);
			return false;
		}
		#endregion
	}
}
