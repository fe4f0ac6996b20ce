using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using NntpApp.util;
using NntpApp.par;
using NntpApp.nntp.codec;
using NntpApp.nntp.server;
using NntpApp.nntp.verify;

namespace NntpApp.nntp.autodl
{
	/// <summary>
	/// Finds what the download wizard can fetch from a list of threads: on a thread of its own it
	/// downloads the PAR2 index file of every set in each thread and lists the set's files as one
	/// item, telling ItemsChanged after each thread and Finished at the end. An item, once
	/// chosen, becomes a job of the AutoDownloadManager.
	/// </summary>
	public class DownloadWizardSelectLoader
	{
		#region Types
		public delegate void ItemsChangedDlg(List<DownloadItem> items);
		public delegate void FinishedDlg();

		/// <summary>One PAR2 set found in a thread.</summary>
		public class DownloadItem
		{
			public string Name;
			public string GarnefenName;
			public long Size;
			public int NumFiles;
			public List<VerifyFileInfo> Files;
			/// <summary>Identifies the set (see VerifyUtil.GetFileHash).</summary>
			public string Hash;
			/// <summary>The job made by StartDownload, or null.</summary>
			public DownloadTask Task;
			internal string ParFile;
			internal long ThreadID;
			internal List<Article> Articles;

			/// <summary>
			/// Adds the set as a job of the download wizard, into the given folder (or the index
			/// file's folder when null); returns the job.
			/// </summary>
			public DownloadTask StartDownload(string folder)
			{
				if (Task != null) return Task;
				string parFile = ParFile;
				if (StringUtil.IsNotEmpty(folder))
				{
					FileUtil.CreateFolder(folder);
					parFile = Path.Combine(folder, FileNameUtil.GetFilenameWithoutFolder(ParFile));
					if (string.Compare(Path.GetFullPath(parFile), Path.GetFullPath(ParFile), true) != 0) File.Copy(ParFile, parFile, true);
				}
				AutoDownloadManager.Instance.AddTask(parFile, Articles, ThreadID, GetTaskName(), false);
				foreach (DownloadTask t in AutoDownloadManager.Instance.GetTasks())
				{
					if (string.Compare(t.ParFile, parFile, true) == 0) Task = t;
				}
				return Task;
			}

			internal string GetTaskName()
			{
				return StringUtil.IsEmpty(GarnefenName) ? Name : Name + " - " + GarnefenName;
			}
		}

		public class SortName : IComparer<DownloadItem>
		{
			public int Compare(DownloadItem a, DownloadItem b)
			{
				return string.Compare(a.Name, b.Name, StringComparison.CurrentCultureIgnoreCase);
			}
		}
		#endregion

		#region Fields
		private readonly List<Garnefen> garnefens;
		private readonly ArticleStatus status;
		private readonly List<DownloadItem> items = new List<DownloadItem>();
		private volatile bool canceled;

		public event ItemsChangedDlg ItemsChanged;
		public event FinishedDlg Finished;
		#endregion

		public DownloadWizardSelectLoader(List<Garnefen> garnefens, ArticleStatus status)
		{
			this.garnefens = garnefens;
			this.status = status;
		}

		#region Methods
		public void Start()
		{
			ThreadUtil.StartThread("DownloadWizardSelectLoader", new ThreadStart(Run));
		}

		/// <summary>Stops the search; no more events follow.</summary>
		public void Cancel()
		{
			canceled = true;
		}

		/// <summary>Gives the started jobs the items' current names.</summary>
		public void UpdateTaskNames()
		{
			lock (items)
			{
				foreach (DownloadItem item in items)
					if (item.Task != null) item.Task.Name = item.GetTaskName();
			}
			AutoDownloadManager.Instance.Save();
		}

		private void Run()
		{
			try
			{
				foreach (Garnefen thread in garnefens)
				{
					if (canceled) return;
					try
					{
						LoadThread(thread);
					}
					catch (Exception ex)
					{
						AppLog.Log("DownloadWizardSelectLoader " + thread.Title, ex);
					}
					if (canceled) return;
					List<DownloadItem> copy;
					lock (items) copy = new List<DownloadItem>(items);
					ItemsChangedDlg h = ItemsChanged;
					if (h != null) h(copy);
				}
			}
			finally
			{
				FinishedDlg f = Finished;
				if (!canceled && f != null) f();
			}
		}

		private void LoadThread(Garnefen thread)
		{
			List<Article> articles = thread.Articles;
			if (articles == null || articles.Count == 0)
			{
				Garnefen loaded;
				using (RpcClient client = new RpcClient(RpcClient.ServerType.GetThreadFiles))
					articles = client.GetThreadFiles(thread.GarnefenID, out loaded, status);
			}
			if (articles == null) return;
			// The index file of a set is its plain ".par2" post (not a ".volNN+MM.par2" volume).
			foreach (Article a in articles)
			{
				if (canceled) return;
				if (a.Subject == null || a.Subject.IndexOf(".par2", StringComparison.OrdinalIgnoreCase) < 0 ||
					a.Subject.IndexOf(".vol", StringComparison.OrdinalIgnoreCase) >= 0) continue;
				string file = Download(a, thread);
				if (file == null || !Par2Util.IsPar2File(file)) continue;
				List<VerifyFileInfo> files = VerifyManager.ListFiles(file);
				if (files == null) continue;
				DownloadItem item = new DownloadItem();
				item.ParFile = file;
				item.Hash = VerifyUtil.GetFileHash(file);
				item.Name = Par2Util.GetPar2Basename(FileNameUtil.GetFilenameWithoutFolder(file));
				item.GarnefenName = thread.Title;
				item.Files = files;
				item.NumFiles = files.Count;
				foreach (VerifyFileInfo inf in files) if (inf.IsSize) item.Size += inf.Size;
				item.ThreadID = thread.GarnefenID;
				item.Articles = articles;
				lock (items)
				{
					bool known = false;
					foreach (DownloadItem other in items) known |= other.Hash == item.Hash;
					if (!known) items.Add(item);
				}
			}
		}

		/// <summary>Fetches a post into the download folder; returns the file or null.</summary>
		private static string Download(Article article, Garnefen thread)
		{
			if (FileUtil.ExistsFile(article.DownloadFile)) return article.DownloadFile;
			string group = StringUtil.IsNotEmpty(article.Newsgroup) ? article.Newsgroup : thread.Newsgroup;
			ArticleDecoder probe = new ArticleDecoder();
			probe.LimitDecodedParts = 1;
			probe.Decode(group, article, NntpClient.Priority.Normal, null);
			if (!probe.IsFile) return null;
			string path = NntpUtil.GetDownloadPath(article, group, probe.FileName, thread.Title);
			FileUtil.CreateFolder(FileNameUtil.GetFolder(path));
			ArticleDecoder decoder = new ArticleDecoder();
			decoder.Decode(group, article, NntpClient.Priority.Normal, path);
			path = decoder.GetDownloadPath();
			article.DownloadFile = path;
			return FileUtil.ExistsFile(path) ? path : null;
		}
		#endregion
	}
}
