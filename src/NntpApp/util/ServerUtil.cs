/*
 * Static helpers for thread and account operations: opening threads and files, renaming, joining,
 * splitting and deleting threads on the FILE server through RpcClient, building bookmarks, and
 * checking new account credentials. Join and split first show an InputTextForm whose callback is a
 * ServerAction's Run. Run stores the entered name and starts a background thread that calls the
 * server, with up to three attempts. Deletions of several threads also run on a background thread
 * and send their result back through RunInMainThreadWait before firing StatusChanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NntpApp.garnefen;
using NntpApp.forms;
using NntpApp.nntp;
using NntpApp.nntp.autodl;
using NntpApp.nntp.bookmark;
using NntpApp.nntp.server;

namespace NntpApp.util {
	public static partial class ServerUtil {
		private static XResource resources = new XResource("Util");
		/// <summary>
		/// Relies on resources being declared above it, since static field initializers run in
		/// textual order; swapping the two would index a null field.
		/// </summary>
		public static NewsgroupList.Category CategoryAll = new NewsgroupList.Category(resources["category_all"]);

		/// <summary>
		/// The command runs on a new thread; its Run override wraps the base download in the main
		/// window's busy state.
		/// </summary>
		public static void OpenFiles(long[] fileIDs, bool startDownload) {
			var cmd = new DownloadAndOpenFilesCmd(fileIDs, startDownload);
			ThreadUtil.StartThread("OpenFilesNntpApp", cmd.Run);
		}

		/// <summary>
		/// A null garnefen is replaced by a placeholder carrying only the ID: for threadID 42,
		/// MessageID becomes "42", GarnefenID 42 and Title empty.
		/// </summary>
		public static void OpenGarnefen(long threadID, bool startDownload, Garnefen garnefen, GarnefenView view) {
			if(garnefen == null) {
				garnefen = new Garnefen();
				garnefen.Title = string.Empty;
				garnefen.MessageID = threadID.ToString();
				garnefen.GarnefenID = threadID;
			}

			ZalraDorUtil.OpenGarnefen(WinUtil.MainWindow.GetControl(), garnefen, view, startDownload, false);
		}

		/// <summary>
		/// Thumbnails are allowed only when the requested view is FILES.
		/// </summary>
		public static void OpenGarnefen(Control panel, Garnefen thread, GarnefenView view) {
			ZalraDorUtil.OpenGarnefen(panel, thread, view, false, view == GarnefenView.FILES);
		}

		public static void OpenGarnefen(Control panel, Garnefen thread, bool startDownload, bool allowThumbnails) {
			ZalraDorUtil.OpenGarnefen(panel, thread, GarnefenView.FILES, startDownload, allowThumbnails);
		}

		/// <summary>
		/// A null thread gives false; otherwise the thumbnail flag must be set and ThreadType must
		/// be 0 or 1.
		/// </summary>
		private static bool ContainsThumbnails(Garnefen thread) {
			if(thread == null) {
				return false;
			}

			return thread.FlagContainsThumbnails && (thread.ThreadType == 1 || thread.ThreadType == 0);
		}

		public static void OpenThread(Control panel, Garnefen thread, bool allowThumbails) {
			OpenGarnefen(panel, thread, false, allowThumbails);
		}

		/// <summary>
		/// A hit in AllGroups decides the result, even when its Thumbnails is false; Subscribed is
		/// checked only when AllGroups has no match.
		/// </summary>
		private static bool HasNewsgroupThumbnails(string newsgroup) {
			if(StringUtil.IsEmpty(newsgroup)) {
				return false;
			}

			Newsgroup grp = NewsgroupList.AllGroups.Find(newsgroup);
			if(grp != null) {
				return grp.Thumbnails;
			}

			grp = NewsgroupList.Subscribed.Find(newsgroup);

			return grp != null && grp.Thumbnails;
		}

		/// <summary>
		/// An empty login or password returns false without changing the configuration. On success
		/// the account message is shown, AccountChanged fires and the configuration is saved.
		/// </summary>
		public static bool ConfigureNewAccount(string login, string password) {
			if(StringUtil.IsEmpty(login) || StringUtil.IsEmpty(password)) {
				return false;
			}

			// The login is stored before the server check; when the check fails the previous
			// login is put back and false is returned.
			string prevLogin = AppConfig.Instance.GetLogin();
			string prevPassword = AppConfig.Instance.GetPassword();
			AppConfig.Instance.SetLogin(login, password);

			AccountStatusEnum status;
			long days = 0;
			bool managed;

			try {
				using(var client = new RpcClient()) {
					status = client.GetAccountStatus(out days, out managed);
				}
			} catch(Exception e) {
				// An exception from the status call is treated as OtherError and shows the
				// no-connection message.
				status = AccountStatusEnum.OtherError;
				AppLog.Log(e);
			}

			// Each failing status shows its own message, restores the previous login and returns
			// false. Any status not named here continues to the success path.
			try {
				if(status == AccountStatusEnum.InvalidName || status == AccountStatusEnum.PasswordIncorrect) {
					AppCommands.Instance.ShowAccountInvalidInfo();
					AppConfig.Instance.SetLogin(prevLogin, prevPassword);
					return false;
				}

				if(status == AccountStatusEnum.NotExists) {
					AppCommands.Instance.ShowAccountNotExistsInfo();
					AppConfig.Instance.SetLogin(prevLogin, prevPassword);
					return false;
				}

				if(status == AccountStatusEnum.Disabled || status == AccountStatusEnum.TrialExpired) {
					AppCommands.Instance.ShowAccountDisabledInfo();
					AppConfig.Instance.SetLogin(prevLogin, prevPassword);
					return false;
				}

				if(status == AccountStatusEnum.OtherError) {
					var resources = new XResource("Config: Server");
					MessageBox.Show(WinUtil.MainWindow.GetForm(), resources["no_connect1"] + "\n" + resources["no_connect2"],
					                new XResource("Config")["error_title"], MessageBoxButtons.OK, MessageBoxIcon.Information);
					AppConfig.Instance.SetLogin(prevLogin, prevPassword);
					return false;
				}
			} catch(Exception e) {
				AppLog.Log(e);
				AppConfig.Instance.SetLogin(prevLogin, prevPassword);
				return false;
			}

			var resources2 = new XResource("Account Configuration");
			// Each "$" in the message text becomes a line break.
			MessageBox.Show(WinUtil.MainWindow.GetForm(), resources2["msg"].Replace("$", "\n"),
			                resources2.Title, MessageBoxButtons.OK, MessageBoxIcon.Information);

			AppEvents.FireAccountChanged();
			AppConfig.Instance.Save();
			return true;
		}

		public static void RenameThread(Garnefen thread) {
			RenameThread(thread, null);
		}

		/// <summary>
		/// Returns silently for a null thread or when renaming is not permitted. The form opens
		/// without blocking, and errors while creating it are only logged.
		/// </summary>
		public static void RenameThread(Garnefen thread, ThreadRenamedDlg threadRenamed) {
			if(thread == null) {
				return;
			}

			if(!ServerPermission.GarnefenRenameAllowed) {
				return;
			}

			try {
				var form = new RenameThreadForm(thread, threadRenamed);
				form.Show();
			} catch(Exception e) {
				AppLog.Log(e);
			}
		}

		/// <summary>
		/// Needs at least two threads. The suggested name is the title of the largest thread, and
		/// the join itself happens only after the form calls back.
		/// </summary>
		public static void JoinThreads(List<Garnefen> threads) {
			if(threads.Count <= 1) {
				return;
			}

			Garnefen terme = GetBiggestThread(threads);
			var form = new InputTextForm(resources.GetString("jointhread"), resources.GetString("jointhread_name"), terme.Title,
			                             new JoinThreadAction(threads).Run);
			form.Show();
		}

		/// <summary>
		/// Ties keep the earlier thread: for sizes 5, 9, 9 the second entry wins. An empty list
		/// gives null.
		/// </summary>
		private static Garnefen GetBiggestThread(List<Garnefen> threads) {
			Garnefen biggest = null;

			foreach(Garnefen th in threads) {
				if(biggest == null || th.Size > biggest.Size) {
					biggest = th;
				}
			}

			return biggest;
		}

		/// <summary>
		/// After a Yes, the delete call runs on the calling thread. The thread is marked deleted
		/// locally only if the call returns, and any exception appears as a message box with its
		/// text.
		/// </summary>
		public static void DeleteThread(Garnefen thread) {
			if(thread == null) {
				return;
			}

			var result = MessageBox.Show(WinUtil.MainWindow.GetForm(), resources["delthread", thread.Title], resources["delthread_title"],
			                             MessageBoxButtons.YesNo);

			if(result != DialogResult.Yes) {
				return;
			}

			try {
				using(var client = new RpcClient(RpcClient.ServerType.FILE)) {
					client.DeleteThread(thread.GarnefenID);
				}

				AdminDeleteFileStatus.Instance.SetGarnefenDeleted(thread);
				AppEvents.FireStatusChanged();
			} catch(Exception e) {
				MessageBox.Show(WinUtil.MainWindow.GetForm(), resources.GetString("error") + " " + e.Message, resources.GetString("error_title"));
			}
		}

		/// <summary>
		/// A single thread goes to DeleteThread, which asks with its title; two or more threads get
		/// one question showing the count.
		/// </summary>
		public static void DeleteThreads(List<Garnefen> threads) {
			bool delete = true;

			if(threads == null || threads.Count == 0) {
				return;
			}

			if(threads.Count == 1) {
				DeleteThread(threads[0]);
				return;
			}

			if(threads.Count > 1) {
				var result = MessageBox.Show(WinUtil.MainWindow.GetForm(), resources["delthreads", threads.Count], resources["delthreads_title"],
				                             MessageBoxButtons.YesNo);
				delete = result == DialogResult.Yes;
			}

			if(delete) {
				DeleteThreadsWithoutAsking(threads);
			}
		}

		/// <summary>
		/// Runs on a background thread and sends IDs in the sublists ListUtil.Split returns for a
		/// size of 1000. Threads are marked deleted only after their batch call succeeds, so an
		/// exception stops the later batches while earlier ones stay marked.
		/// </summary>
		public static void DeleteThreadsWithoutAsking(List<Garnefen> threads) {
			if(threads == null || threads.Count == 0) {
				return;
			}

			ThreadUtil.StartThread("DeleteGarnefens", delegate {
				try {
					using(var client = new RpcClient(RpcClient.ServerType.FILE)) {
						foreach(List<Garnefen> subList in ListUtil.Split(threads, 1000)) {
							long[] threadIDs = new long[subList.Count];

							for(int i = 0; i < subList.Count; i++) {
								threadIDs[i] = subList[i].GarnefenID;
							}

							client.BatchDeleteThread(threadIDs);

							foreach(Garnefen th in subList) {
								AdminDeleteFileStatus.Instance.SetGarnefenDeleted(th);
							}
						}
					}
				} catch(Exception e) {
					// This code runs off the main thread, so the error box is shown through
					// RunInMainThreadWait.
					ThreadUtilWindows.RunInMainThreadWait(() =>
															MessageBox.Show(WinUtil.MainWindow.GetForm(),
																			resources.GetString("error") + " " + e.Message,
																			resources.GetString("error_title")));
				}

				// Fires whether or not an error occurred, so the view refreshes either way.
				ThreadUtilWindows.RunInMainThreadWait(AppEvents.FireStatusChanged);
			});
		}

		/// <summary>
		/// Only ServerArticle entries count, and threadID comes from the last of them. The title
		/// and newsgroup still come from articles[0], whatever its type. Nothing happens when no
		/// ServerArticle is found or its thread ID is 0.
		/// </summary>
		public static void SplitThread(List<Article> articles) {
			if(articles.Count == 0) {
				return;
			}

			var subList = new List<long>();
			long threadID = 0;

			foreach(Article art in articles) {
				if(art is ServerArticle articleS) {
					threadID = articleS.ThreadID;
					subList.Add(articleS.FileID);
				}
			}

			if(subList.Count == 0 || threadID == 0) {
				return;
			}

			var fileIDs = subList.ToArray();
			string title = SubjectToTitle.Convert(articles[0].Subject);
			string newsgroup = articles[0].Newsgroup;

			var form = new InputTextForm(resources.GetString("splitthread"), resources.GetString("splitthread_name"), title,
			                             new SplitThreadAction(threadID, fileIDs, newsgroup, articles).Run);
			form.Show();
		}

		/// <summary>
		/// Returns null for a missing garnefen or one whose ID is zero or negative.
		/// </summary>
		public static Bookmark CreateBookmark(Garnefen garnefen) {
			if(garnefen == null || garnefen.GarnefenID <= 0) {
				return null;
			}

			Bookmark bookmark = new Bookmark();
			bookmark.Link = LinkFactory.Instance.NewThreadLink(garnefen.GarnefenID, false).ToString();

			bookmark.Name = garnefen.Title;
			bookmark.TargetType = BookmarkType.Garnefen;
			bookmark.Garnefen = garnefen;
			return bookmark;
		}

		private class DownloadAndOpenFilesCmd : DownloadWizardUtil.DownloadFilesCmd {
			public DownloadAndOpenFilesCmd(long[] fileIDs, bool startDownload) : base(fileIDs, startDownload) { }

			public override void Run() {
				WinUtil.SetBusy("DownloadAndOpenFilesCmd", WinUtil.MainWindow.GetControl(), () => base.Run());
			}

			/// <summary>
			/// Opened files are shown in the LIST view of the thread tab.
			/// </summary>
			protected override void DoShowThreadFiles(string groupName, Garnefen thread, string title, out bool newTabCreated) {
				AppCommandsWindows.Instance.ShowThreadFiles(groupName, thread, title, GarnefenView.LIST, out newTabCreated);
			}

			protected override void OpenQueueTab() {
				AppCommandsWindows.Instance.OpenQueueTab();
			}
		}

		private class DownloadAndOpenThreadCmd : DownloadWizardUtil.DownloadThreadCmd {
			private Control           panel;
			private GarnefenView view;

			public DownloadAndOpenThreadCmd(Control panel, Garnefen thread, GarnefenView view, StartDownloadDlg startDownload) : base(thread, startDownload) {
				this.panel = panel;
				this.view = view;
			}

			/// <summary>
			/// A MessageID that is not a number, or parses to 0, ends the command. An existing tab
			/// only switches view; a new tab is marked busy while the files load.
			/// </summary>
			public override void Run() {
				long threadID = StringUtil.ToLong(thread.MessageID, 0);

				if(threadID == 0) {
					return;
				}

				GarnefenTabBase tab = null;

				try {
					tab = AppCommandsWindows.Instance.ShowThreadFiles(thread.Newsgroup, thread, thread.Title, view, out bool newTabCreated);

					if(tab == null) {
						return;
					}

					if(!newTabCreated) {
						ThreadUtilWindows.RunInMainThreadWait(() => tab.SelectView(view));
						return;
					}

					WinUtil.SetBusy(tab, true);
					GetThreadFiles();

					// The tab can be closed while the files load; then nothing is opened or
					// downloaded.
					if(tab.IsDisposed) {
						return;
					}

					ThreadUtilWindows.RunInMainThreadWait(() => {
															tab.Open(thread.Newsgroup, thread, view);
															WinUtil.MainWindow.GetTabControl().SetTabTitle(tab, thread.Title);
														});

					doDownload?.Invoke(thread);
				} catch(Exception e) {
					AppEvents.Error(e);
				} finally {
					// Clears the busy state on every exit path, including errors and the
					// disposed-tab return.
					if(tab != null) {
						WinUtil.SetBusy(tab, false);
					}
				}
			}
		}

		private abstract class ServerAction {
			private string name;

			protected abstract bool _Run(RpcClient client, string name);

			private const int NumRetries = 3;

			/// <summary>
			/// Always returns true at once, before the server call; the callback cannot report a
			/// failure.
			/// </summary>
			public bool Run(string name) {
				this.name = name;
				ThreadUtil.StartThread("ServerAction", Run_2);
				return true;
			}

			/// <summary>
			/// Only an exception causes a retry. A false result from _Run also ends the loop. After
			/// three failed attempts it stops without notice.
			/// </summary>
			private void Run_2() {
				for(int i = 0; i < NumRetries; i++) {
					try {
						using(var client = new RpcClient(RpcClient.ServerType.FILE)) {
							_Run(client, name);
							break;
						}
					} catch(Exception) {
						// Also sleeps after the third failure, so three failures take about 90
						// seconds in all.
						Thread.Sleep(new TimeSpan(0, 0, 30));
					}
				}
			}
		}

		private class JoinThreadAction : ServerAction {
			private long[] threadIDs;
			private string newsgroup;

			/// <summary>
			/// Sorts a copy, leaving the caller's list untouched; the IDs follow the reverse of
			/// Garnefen.SortCount's order.
			/// </summary>
			public JoinThreadAction(List<Garnefen> threads) {
				threads = new List<Garnefen>(threads);
				threads.Sort(new Garnefen.SortCount());
				threads.Reverse();

				threadIDs = new long[threads.Count];

				for(int i = 0; i < threads.Count; i++) {
					threadIDs[i] = threads[i].GarnefenID;
				}

				if(threads.Count > 0) {
					newsgroup = threads[0].Newsgroup;
				}
			}

			/// <summary>
			/// An empty name returns false without calling the server.
			/// </summary>
			protected override bool _Run(RpcClient client, string name) {
				if(StringUtil.IsEmpty(name)) {
					return false;
				}

				client.JoinThreads(threadIDs, name);
				return true;
			}
		}

		private class SplitThreadAction : ServerAction {
			private long threadID;
			private long[] fileIDs;
			private string newsgroup;
			private List<Article> articles;

			public SplitThreadAction(long threadID, long[] fileIDs, string newsgroup, List<Article> articles) {
				this.threadID = threadID;
				this.fileIDs = fileIDs;
				this.newsgroup = newsgroup;
				this.articles = articles;
			}

			protected override bool _Run(RpcClient client, string name) {
				if(StringUtil.IsEmpty(name)) {
					return false;
				}

				// After the split call returns, every passed article is cleared, including ones
				// that are not ServerArticle.
				client.SplitThread(threadID, fileIDs, name);

				foreach(Article art in articles) {
					art.Subject = string.Empty;
					art.Size = 0;
					art.Author = string.Empty;
				}

				return true;
			}
		}
	}
}
