using System;
using System.Collections.Generic;
using NntpApp.util;
using NntpApp.task;
using NntpApp.nntp.server;

namespace NntpApp.nntp.autodl
{
	/// <summary>
	/// Helpers of the download wizard: the status text and colour of a job, and the commands that
	/// open threads or files from the provider's index and start their download.
	/// </summary>
	public static class DownloadWizardUtil
	{
		private static readonly XResource resources = new XResource("Download Wizard");

		/// <summary>The job's state in words; errors in red, finished jobs in green.</summary>
		public static void GetDownloadTaskStatus(DownloadTask task, out string text, out XColor color)
		{
			color = XColor.Black;
			if (task.Pause)
			{
				text = resources.GetString("status_Paused");
				return;
			}
			text = resources.GetString("status_" + task.State.ToString());
			if (task.State == DownloadState.Error) color = XColor.DarkRed;
			else if (task.State == DownloadState.Finished) color = XColor.DarkGreen;
		}

		/// <summary>
		/// Opens the threads of files given by their IDs in the provider's index and, when asked,
		/// queues the files for download.
		/// </summary>
		public class DownloadFilesCmd
		{
			private readonly long[] fileIDs;
			private readonly bool startDownload;

			public DownloadFilesCmd(long[] fileIDs, bool startDownload)
			{
				this.fileIDs = fileIDs;
				this.startDownload = startDownload;
			}

			public virtual void Run()
			{
				try
				{
					List<Article> files;
					using (RpcClient client = new RpcClient(RpcClient.ServerType.GetThreadFiles))
						files = client.GetArticles(fileIDs);
					Map<long, List<Article>> byThread = new Map<long, List<Article>>();
					List<long> order = new List<long>();
					foreach (Article a in files)
					{
						ServerArticle sa = a as ServerArticle;
						long id = sa != null ? sa.ThreadID : 0;
						List<Article> list = byThread[id];
						if (list == null)
						{
							list = new List<Article>();
							byThread[id] = list;
							order.Add(id);
						}
						list.Add(a);
					}
					bool queued = false;
					foreach (long id in order)
					{
						Garnefen thread;
						using (RpcClient client = new RpcClient(RpcClient.ServerType.GetThreadFiles))
							client.GetThreadFiles(id, out thread);
						if (thread == null) continue;
						bool newTabCreated;
						DoShowThreadFiles(thread.Newsgroup, thread, thread.Title, out newTabCreated);
						if (startDownload)
						{
							new TaskDownload(thread.Newsgroup, thread.MessageID, thread.Title, byThread[id], false).Run();
							queued = true;
						}
					}
					if (queued) OpenQueueTab();
				}
				catch (Exception ex)
				{
					AppEvents.Error(ex);
				}
			}

			protected virtual void DoShowThreadFiles(string groupName, Garnefen thread, string title, out bool newTabCreated)
			{
				newTabCreated = false;
			}

			protected virtual void OpenQueueTab()
			{
			}
		}

		/// <summary>
		/// Loads the files of a thread from the provider's index and hands the thread to the
		/// download to start.
		/// </summary>
		public class DownloadThreadCmd
		{
			public delegate void StartDownloadDlg(Garnefen thread);

			protected Garnefen thread;
			protected StartDownloadDlg doDownload;

			public DownloadThreadCmd(Garnefen thread, StartDownloadDlg startDownload)
			{
				this.thread = thread;
				this.doDownload = startDownload;
			}

			public virtual void Run()
			{
				GetThreadFiles();
				if (doDownload != null) doDownload(thread);
			}

			/// <summary>Fills the thread's posts from the index when it has none yet.</summary>
			protected void GetThreadFiles()
			{
				if (thread.Articles != null && thread.Articles.Count > 0) return;
				Garnefen loaded;
				List<Article> files;
				using (RpcClient client = new RpcClient(RpcClient.ServerType.GetThreadFiles))
					files = client.GetThreadFiles(StringUtil.ToLong(thread.MessageID, thread.GarnefenID), out loaded, ArticleStatus.Instance);
				thread.Articles = files;
			}
		}
	}
}
