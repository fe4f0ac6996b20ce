/*
 * Static helpers that open, rename, join, split, delete and bookmark Garnefen threads from the UI,
 * and that turn exceptions into user messages. Opening runs on a worker thread. It asks the window
 * host for a tab, fetches the file list through an RpcClient, copies server details into the
 * passed thread object, then fills the tab on the main thread. Join and split share
 * ThreadEditAction, whose SendJoin is handed to an InputTextForm as its callback and retries the
 * server call in the background. Deletions ask for confirmation first, and multiple deletions run
 * in batches on a background job.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Collections.Generic;
using NntpApp.util;
using NntpApp.Properties;
using NntpApp.forms;
using NntpApp.nntp;
using NntpApp.nntp.autodl;
using NntpApp.nntp.bookmark;
using NntpApp.nntp.chat;
using NntpApp.wizard;
using NntpApp.garnefen;

namespace NntpApp.nntp.server
{
	public static class ZalraDorUtil
	{
		/// <summary>
		/// String lookup used for every message and caption in this class, loaded once by the
		/// static constructor.
		/// </summary>
		private static XResource I18N;

		static ZalraDorUtil()
		{
			I18N = new XResource("NntpApp.forms.Strings");
		}

		/// <summary>
		/// Thumbnails are allowed only when the Files view is requested, and no download is
		/// started.
		/// </summary>
		public static void OpenGarnefen(Control panel, Garnefen thread, GarnefenView view)
		{
			OpenGarnefen(panel, thread, view, false, view == GarnefenView.Files);
		}

		/// <summary>
		/// Always requests the Files view, which the full overload may still turn into Thumbnails.
		/// </summary>
		public static void OpenGarnefen(Control panel, Garnefen thread, bool startDownload, bool allowThumbnails)
		{
			OpenGarnefen(panel, thread, GarnefenView.Files, startDownload, allowThumbnails);
		}

		public static void OpenGarnefen(Control panel, Garnefen thread, GarnefenView view, bool startDownload, bool allowThumbnails)
		{
			if (thread == null) return;

			// Only a requested Files view is upgraded, and only for a qualifying thread. This
			// happens before the worker starts, so an existing tab and a new tab both get the
			// adjusted view.
			if (allowThumbnails && CanShowThumbnails(thread) && view == GarnefenView.Files) {
				view = GarnefenView.Thumbnails;
			}

			ThreadUtil.StartThread("OpenGarnefen", delegate
			{
				// A missing or non-numeric MessageID parses to 0 and ends the work silently,
				// before any tab exists.
				long id = StringUtil.ToLong(thread.MessageID, 0);
				if (id == 0) return;
				GarnefenTabBase tab = null;

				try {
					bool isnew;
					tab = AppCommandsWindows.Instance.ShowThreadFiles(thread.Newsgroup, thread, thread.Title, view, out isnew);
					if (tab == null) return;

					// An already open tab is only switched to the view on the main thread. No
					// server request is made and no download is queued.
					if (!isnew) {
						ThreadUtilWindows.RunInMainThreadWait(delegate
						{
							tab.SelectView(view);
						});
						return;
					}

					// The finally block clears this busy state on every exit after a tab was
					// obtained, including early returns and exceptions.
					WinUtil.SetBusy(tab, true);

					List<Article> articles;
					Garnefen threadMore;

					using (RpcClient cli = new RpcClient(RpcClient.ServerType.FileListServer)) {
						threadMore = null;
						articles = cli.GetThreadFiles(id, out threadMore);
						thread.Articles = articles;

						// When the server sends metadata, it overwrites the local fields, but an
						// existing non-empty Title is kept. MessageID and GarnefenID are replaced
						// as well.
						if (threadMore != null) {
							if (StringUtil.IsEmpty(thread.Title)) 
								thread.Title = threadMore.Title;
							thread.ThreadType = threadMore.ThreadType;
							thread.Newsgroup = threadMore.Newsgroup;
							thread.NumComments = threadMore.NumComments;
							thread.AvgRating = threadMore.AvgRating;
							thread.Flags = threadMore.Flags;
							thread.Size = threadMore.Size;
							thread.FirstDate = threadMore.FirstDate;
							thread.LastDate = threadMore.LastDate;
							thread.MessageID = threadMore.MessageID;
							thread.Upload = threadMore.Upload;
							thread.User = threadMore.User;
							thread.IsNfo = threadMore.IsNfo;
							thread.IsIndex = threadMore.IsIndex;
							thread.GarnefenID = threadMore.GarnefenID;
						}

						// If neither side supplied a title, the first article's subject is used.
						// For example, an empty title with articles[0].Subject "abc" gives Title
						// "abc".
						if (StringUtil.IsEmpty(thread.Title) && articles.Count > 0) {
							string firstsubj = articles[0].Subject;
							thread.Title = firstsubj;
						}
					}

					// The tab may have been closed during the request; a disposed tab is not
					// filled.
					if (tab.IsDisposed) return;

					// The worker waits until contents, title and icon are set on the main form's
					// thread, so the download is queued only after the tab is populated.
					ThreadUtilWindows.RunInMainThreadWait(ZalraDor.forms.ZalraDorForm.Instance, delegate
					{
						tab.Open(thread.Newsgroup, thread, view);
						ZalraDor.forms.ZalraDorForm.Instance.SetTabTitle(tab, thread.Title);
						ZalraDor.forms.ZalraDorForm.Instance.SetTabIcon(tab, Images.Get(NntpUtil.GetThreadIcon(thread, false, true)));
					});

					if (startDownload) {
						AutoDownloadManagerWindows.AddThread(thread, FailedStartAction.LoadAllFiles);
					}
				} catch (Exception ex) {
					// Failures from the tab lookup, the RPC or the UI update are all reported
					// against the caller's panel.
					ZalraDorUtil.Error(panel, ex);
				} finally {
					if (tab != null) {
						WinUtil.SetBusy(tab, false);
					}
				}
			});
		}

		private static bool CanShowThumbnails(Garnefen a)
		{
			if (a == null) return false;
			// Needs the thumbnails flag and thread type 0 or 1.
			return a.FlagContainsThumbnails && (a.ThreadType == 1 || a.ThreadType == 0);
		}

		public static void OpenThread(Control panel, Garnefen thread, bool allowThumbails)
		{
			OpenGarnefen(panel, thread, false, allowThumbails);
		}

		private static bool group_has_thumbs(string group)
		{
			if (StringUtil.IsEmpty(group)) return false;
			// A group found in AllGroups decides the result; the subscribed list is consulted only
			// when the group is absent there.
			Newsgroup all = NewsgroupList.AllGroups.Find(group);
			if (all != null) return all.Thumbnails;
			Newsgroup f = NewsgroupList.Subscribed.Find(group);
			return f != null && f.Thumbnails;
		}

		public static void Error(Control panel, Exception e)
		{
			// Without a panel, messages are parented to the main form.
			if (panel == null) {
				panel = ZalraDor.forms.ZalraDorForm.Instance;
			}

			try {
				if (e is RpcException) {
					int err = ((RpcException)e).ErrorCode;
					// RpcException code 12 shows a modal dialog instead of a message box, even
					// when the panel is disposed, because that check comes later.
					if (err == 12) {
						using (InfoMultipleTestAccountForm frm = new InfoMultipleTestAccountForm()) {
							frm.ShowDialog();
						}
						return;
					}
				}

				if (panel.IsDisposed) return;

				string s;
				// RpcConnectException is tested before the general RpcException branch. Any
				// exception type not listed gets the timeout text.
				if (e is RpcConnectException) {
					s = GetErrorConnect();
				} else if (e is RpcException) {
					s = I18N.GetString("General.Error") + " : \n" + e.Message;
				} else if (e is ChatException) {
					s = e.Message;
				} else {
					s = GetErrorTimeout();
				}
				MessageBox.Show(panel, s, I18N.GetString("General.Caption"));
			} catch (Exception) {
			}
		}

		public static string GetErrorConnect()
		{
			// Both texts replace the $appname$ placeholder with Resources.AppName before
			// TranslateAppName runs.
			return I18N.TranslateAppName(I18N.GetString("General.ErrorConnect").Replace("$appname$", Resources.AppName), false);
		}
		public static string GetErrorTimeout()
		{
			return I18N.TranslateAppName(I18N.GetString("General.ErrorMessageTimeout").Replace("$appname$", Resources.AppName), false);
		}

		public static void RenameThread(Garnefen thread)
		{
			RenameThread(thread, null);
		}
		public static void RenameThread(Garnefen thread, ThreadRenamedDlg threadRenamed)
		{
			// Does nothing for a null thread or when renaming is not permitted. The form opens
			// modeless, and errors are only logged.
			if (thread == null) return;
			if (!ServerPermission.GarnefenRenameAllowed) return;
			try {
				RenameThreadForm frm = new RenameThreadForm(thread, threadRenamed);
				frm.Show();
			} catch (Exception ex) {
				AppLog.Log(ex);
			}
		}

		public static void JoinThreads(List<Garnefen> threads)
		{
			// Needs at least two threads. The largest thread's title is offered as the default,
			// and the form passes the entered text to action.SendJoin.
			if (threads.Count <= 1) return;

			Garnefen title = FindLargestGarnefen(threads);

			JoinThreadsAction action = new JoinThreadsAction(threads);
			InputTextForm frm = new InputTextForm(I18N.GetString("General.ThreadJoin.Label"), I18N.GetString("General.ThreadJoin.LabelInput"), title.Title, action.SendJoin);

			frm.Show();
		}

		private static Garnefen FindLargestGarnefen(List<Garnefen> threads)
		{
			Garnefen title = null;
			foreach (Garnefen f in threads) {
				// Strict comparison keeps the first of equal sizes: sizes 5, 9, 9 pick the second
				// thread. An empty list returns null.
				if (title == null || f.Size > title.Size) {
					title = f;
				}
			}
			return title;
		}

		/// <summary>
		/// SendJoin stores the title, starts the server work on a background thread and returns
		/// true at once, before that work has run.
		/// </summary>
		private abstract class ThreadEditAction
		{
			private const int MAX_RETRY = 3;
			private string newtitle;

			protected abstract bool doWork(RpcClient cli, string newtitle);

			public bool SendJoin(string newtitle)
			{
				this.newtitle = newtitle;

				ThreadUtil.StartThread("SendJoin", delegate {

					// Each attempt uses a new RpcClient. An exception waits 30 seconds, and the
					// loop ends on the first attempt that does not throw. With three failures, the
					// worker stops after about 90 seconds without reporting anything.
					for (int i = 0; i < MAX_RETRY; i++) {
						try {
							using (RpcClient cli = new RpcClient(RpcClient.ServerType.GarnefenServer)) {
								doWork(cli, this.newtitle);
								break;
							}
						} catch (Exception) {
							Thread.Sleep(new TimeSpan(0, 0, 30));
						}
					}
				});

				return true;
			}
		}

		private class JoinThreadsAction : ThreadEditAction
		{
			public JoinThreadsAction(List<Garnefen> threads)
			{
				// Works on a copy, so the caller's list keeps its order. Sorting with
				// Garnefen.SortCount and then reversing puts the ids in descending order of that
				// comparer.
				threads = new List<Garnefen>(threads);
				threads.Sort(new Garnefen.SortCount());
				threads.Reverse();

				// IDs follow the sorted order, and the newsgroup is taken from the first thread
				// after sorting.
				jointhreadIDs = new long[threads.Count];
				for (int i = 0; i < threads.Count; i++) jointhreadIDs[i] = threads[i].GarnefenID;

				if (threads.Count > 0) newsgroup = threads[0].Newsgroup;
			}

			protected override bool doWork(RpcClient cli, string newtitle)
			{
				// An empty title skips the server call; the retry loop still treats this as
				// finished.
				if (StringUtil.IsEmpty(newtitle)) return false;
				cli.JoinThreads(jointhreadIDs, newtitle);
				return true;
			}

			private long[] jointhreadIDs;
			private string newsgroup;
		}
		private class SplitThreadAction : ThreadEditAction
		{
			public SplitThreadAction(long articleid, long[] articleids, string newsgroup, List<Article> articles)
			{
				this.articleid = articleid;
				this.articleids = articleids;
				this.newsgroup = newsgroup;
				this.articles = articles;
			}

			protected override bool doWork(RpcClient cli, string newtitle)
			{
				if (StringUtil.IsEmpty(newtitle)) return false;
				cli.SplitThread(articleid, articleids, newtitle);

				// After the split, the passed Article objects have their subject, size and author
				// cleared in place, so every holder of those objects sees the change.
				foreach (Article a in articles) {
					a.Subject = "";
					a.Size = 0;
					a.Author = "";
				}

				return true;
			}

			private long articleid;
			private long[] articleids;
			private string newsgroup;
			private List<Article> articles;
		}

		/// <summary>
		/// Only ServerArticle entries contribute file IDs, in list order, and the thread ID comes
		/// from the last of them. The suggested title and newsgroup come from articles[0], whatever
		/// its type.
		/// </summary>
		public static void SplitThread(List<Article> articles)
		{
			if (articles.Count == 0) return;

			List<long> ids = new List<long>();
			long tid = 0;

			foreach (Article a in articles) {

				if (a is ServerArticle) {
					ServerArticle b = (ServerArticle)a;

					tid = b.ThreadID;
					ids.Add(b.FileID);
				}
			}
			if (ids.Count == 0 || tid == 0) return;

			long[] tids = ids.ToArray();
			string title = SubjectToTitle.Convert(articles[0].Subject);
			string ng = articles[0].Newsgroup;

			SplitThreadAction x = new SplitThreadAction(tid, tids, ng, articles);
			InputTextForm frm = new InputTextForm(I18N.GetString("General.ThreadSplit.Label"), I18N.GetString("General.ThreadSplit.LabelInput"), title, x.SendJoin);

			frm.Show();
		}

		private sealed class DeleteThreadsJob
		{
			/// <summary>
			/// Sends the IDs of each group from ListUtil.Split(threads, 1000) in one batch call,
			/// and marks those threads deleted after the call returns. A failure skips the
			/// remaining groups and shows an error on the main thread. The status event fires in
			/// either case.
			/// </summary>
			public void Run()
			{
				try {
					using (RpcClient cli = new RpcClient(RpcClient.ServerType.GarnefenServer)) {
						foreach (List<Garnefen> threadsx in ListUtil.Split(threads, 1000)) {
							long[] garnefenids = new long[threadsx.Count];
							for (int i = 0; i < threadsx.Count; i++) {
								garnefenids[i] = threadsx[i].GarnefenID;
							}

							cli.BatchDeleteThread(garnefenids);

							foreach (Garnefen d in threadsx) {
								AdminDeleteFileStatus.Instance.SetGarnefenDeleted(d);
							}
						}
					}
				} catch (Exception ex) {
					ThreadUtilWindows.RunInMainThreadWait(delegate {
						MessageBox.Show(WinUtil.MainWindow.GetForm(), I18N.GetString("Error.Delete") + ":" + ex.Message, I18N.GetString("Error.Title"));
					});
				}
				ThreadUtilWindows.RunInMainThreadWait(delegate {
					AppEvents.FireStatusChanged();
				});
			}

			internal List<Garnefen> threads;
		}

		/// <summary>
		/// Runs synchronously on the caller's thread. On success it marks the thread deleted and
		/// raises the status event; failures are shown in a message box.
		/// </summary>
		public static void DeleteThread(Garnefen thread)
		{
			if (thread == null) return;

			if (MessageBox.Show(ZalraDor.forms.ZalraDorForm.Instance, I18N["Delete.AskOne", thread.Title], I18N["Delete.Question"], MessageBoxButtons.YesNo) != DialogResult.Yes) {
				return;
			}
			
			try {
				using (RpcClient cli = new RpcClient(RpcClient.ServerType.GarnefenServer)) {
					cli.DeleteThread(thread.GarnefenID);
				}

				AdminDeleteFileStatus.Instance.SetGarnefenDeleted(thread);
				AppEvents.FireStatusChanged();
			} catch (Exception ex) {
				MessageBox.Show(ZalraDor.forms.ZalraDorForm.Instance, I18N.GetString("Error.Delete") + ":" + ex.Message, I18N.GetString("Error.Title"));
			}
		}

		public static void DeleteThreads(List<Garnefen> threads)
		{
			DeleteThreadsJob job = new DeleteThreadsJob();

			job.threads = threads;
			if (job.threads == null || job.threads.Count == 0) return;

			// A single thread goes through DeleteThread for its own confirmation. Larger lists ask
			// once, showing the count, then run the job on a background thread.
			if (job.threads.Count == 1) {
				DeleteThread(job.threads[0]);
				return;
			}
			
			if (MessageBox.Show(ZalraDor.forms.ZalraDorForm.Instance, I18N["Delete.AskMany", job.threads.Count], I18N["Delete.Question"], MessageBoxButtons.YesNo) == DialogResult.Yes) {
				ThreadUtil.StartThread("DeleteThreads",
				               new ThreadStart(job.Run));
			}
		}

		public static Bookmark CreateBookmark(Garnefen garnefen)
		{
			// Groups without a positive GarnefenID get no bookmark, and null is returned.
			if (garnefen == null || garnefen.GarnefenID <= 0) return null;

			Bookmark b = new Bookmark();
			// The link is built from GarnefenID alone, so two entries with the same ID get the
			// same link.
			b.Link = ZalraDorLink.NewThreadLink(garnefen.GarnefenID, false).ToString();
			b.Name = garnefen.Title;
			b.TargetType = BookmarkType.Garnefen;
			b.Garnefen = garnefen;
			return b;
		}
	}
}
