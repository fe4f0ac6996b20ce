using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using NntpApp.util;
using NntpApp.task;
using NntpApp.par;
using NntpApp.nntp.rar;
using NntpApp.nntp.verify;

namespace NntpApp.nntp.autodl
{
	/// <summary>
	/// One job of the download wizard: the files of a PAR2 set. It checks which of the set's
	/// files are already good in the output folder (the PAR2 file's folder), downloads the posts
	/// of the others through the download queue, repairs the set with par2 (fetching recovery
	/// volumes while more are needed), then unpacks a RAR set and joins split files. The
	/// AutoDownloadManager runs the jobs one after the other on its thread.
	/// </summary>
	public class DownloadTask
	{
		#region Types
		/// <summary>One file of the set.</summary>
		public class FileItem
		{
			public string Name;
			/// <summary>Where the file is (or will be) in the output folder.</summary>
			public string Path;
			public long Size;
			/// <summary>The post that holds the file, or null when none was found.</summary>
			public Article Article;
			public VerifyStatus Status = VerifyStatus.Unchecked;
		}

		/// <summary>One line of the job's log: a resource token, its values and when it happened.</summary>
		public class LogMessage
		{
			public DateTime TimeStamp;
			public string MessageToken;
			public object[] Values;

			public LogMessage(string token, object[] values)
			{
				TimeStamp = DateTime.Now;
				MessageToken = token;
				Values = values;
			}
		}
		#endregion

		#region Fields
		private static long nextID = 0;

		public readonly long ID;
		public string Name;
		public readonly string ParFile;
		public string OutFolder;
		public long KnownThreadID;
		public bool IsUpload;
		public volatile DownloadState State = DownloadState.Initial;
		public volatile bool Pause;
		public int Progress = -1;
		public long Size;
		public int AvailablePercent;
		public int CompletePercent;
		public string PreviewFile;
		public string NfoFile;
		/// <summary>The posts of the set's files.</summary>
		public List<Article> Articles = new List<Article>();
		/// <summary>The other posts given with the job (recovery volumes and the rest).</summary>
		public List<Article> OtherArticles = new List<Article>();
		public List<FileItem> FileItems = new List<FileItem>();
		public readonly List<LogMessage> LogMessages = new List<LogMessage>();

		private readonly List<Article> givenArticles;
		private volatile bool running;
		internal volatile bool Removed;
		#endregion

		public DownloadTask(string parFile, List<Article> articles, long threadID, string name)
		{
			ID = Interlocked.Increment(ref nextID);
			ParFile = parFile;
			givenArticles = articles ?? new List<Article>();
			KnownThreadID = threadID;
			Name = StringUtil.IsEmpty(name) ? Par2Util.GetBasename(FileNameUtil.GetFilenameWithoutFolder(parFile)) : name;
			OutFolder = FileNameUtil.GetFolder(parFile);
		}

		#region Properties
		/// <summary>True while the manager's thread works on this job.</summary>
		public bool IsRunning
		{
			get { return running; }
		}

		/// <summary>True while the job waits for its turn or for its downloads.</summary>
		public bool IsWaiting
		{
			get { return !running && State != DownloadState.Finished && State != DownloadState.Error; }
		}

		internal bool IsDone
		{
			get { return State == DownloadState.Finished || State == DownloadState.Error; }
		}
		#endregion

		#region Work
		private void Log(string token, params object[] values)
		{
			lock (LogMessages)
				LogMessages.Add(new LogMessage(token, values));
			AppLog.Trace("AutoDownload", Name + ": " + token + " " + string.Join(" ", Array.ConvertAll(values, v => v == null ? "" : v.ToString())));
		}

		/// <summary>
		/// Runs the job as far as it gets: to Finished, to Error, or back to waiting when paused
		/// or removed.
		/// </summary>
		internal void Process()
		{
			running = true;
			try
			{
				State = DownloadState.Scan;
				Scan();
				if (Stopped()) return;

				State = DownloadState.Download;
				if (!DownloadMissing(FilesToDownload())) return;

				State = DownloadState.Repair;
				if (!RepairSet()) return;

				State = DownloadState.PostProcess;
				PostProcess();
				State = DownloadState.Finished;
				Progress = 100;
				Log("autodl_finished", OutFolder);
			}
			catch (Exception ex)
			{
				AppLog.Log("DownloadTask " + Name, ex);
				Log("autodl_error", ex.Message);
				State = DownloadState.Error;
			}
			finally
			{
				running = false;
			}
		}

		private bool Stopped()
		{
			return Pause || Removed;
		}

		/// <summary>Lists the set's files, finds their posts and checks the files on disk.</summary>
		private void Scan()
		{
			Log("autodl_scan", FileNameUtil.GetFilenameWithoutFolder(ParFile));
			List<VerifyFileInfo> infos = VerifyManager.ListFiles(ParFile) ?? new List<VerifyFileInfo>();
			List<FileItem> items = new List<FileItem>();
			List<Article> matched = new List<Article>();
			long size = 0;
			foreach (VerifyFileInfo inf in infos)
			{
				FileItem item = new FileItem();
				item.Name = inf.Filename;
				item.Path = Path.Combine(OutFolder, inf.Filename);
				item.Size = inf.IsSize ? inf.Size : 0;
				item.Status = VerifyManager.Verify(inf, item.Path);
				foreach (Article a in givenArticles)
				{
					if (a.Subject != null && a.Subject.IndexOf(inf.Filename, StringComparison.OrdinalIgnoreCase) >= 0)
					{
						item.Article = a;
						matched.Add(a);
						break;
					}
				}
				size += item.Size;
				items.Add(item);
			}
			List<Article> others = new List<Article>();
			foreach (Article a in givenArticles)
				if (!matched.Contains(a)) others.Add(a);
			FileItems = items;
			Articles = matched;
			OtherArticles = others;
			Size = size;
			UpdatePercents();
			Log("autodl_scanned", items.Count, CompletePercent, AvailablePercent);
		}

		private void UpdatePercents()
		{
			long good = 0, available = 0, recovery = 0;
			foreach (FileItem item in FileItems)
			{
				if (item.Status == VerifyStatus.Correct) good += item.Size;
				if (item.Status == VerifyStatus.Correct || item.Article != null) available += item.Size;
			}
			foreach (Article a in OtherArticles)
				if (VerifyUtil.IsParOrPar2Article(a)) recovery += a.Size;
			CompletePercent = Size > 0 ? (int)(good * 100 / Size) : 100;
			AvailablePercent = Size > 0 ? (int)((available + recovery) * 100 / Size) : 100;
			Progress = CompletePercent;
		}

		private List<Article> FilesToDownload()
		{
			List<Article> list = new List<Article>();
			foreach (FileItem item in FileItems)
				if (item.Status != VerifyStatus.Correct && item.Article != null) list.Add(item.Article);
			return list;
		}

		/// <summary>
		/// Queues the posts in the download queue and waits for them; the files land in the
		/// output folder. False when paused, removed or when nothing could be fetched.
		/// </summary>
		private bool DownloadMissing(List<Article> articles)
		{
			if (articles.Count == 0) return true;
			Log("autodl_download", articles.Count);
			List<TaskDownload> tasks = new List<TaskDownload>();
			foreach (Article a in articles)
			{
				if (FileUtil.ExistsFile(a.DownloadFile)) continue;
				TaskDownload t = new TaskDownload(a.Newsgroup, KnownThreadID.ToString(), Name, a);
				t.DownloadTask = this;
				tasks.Add(t);
				t.Start();
			}
			long total = Article.GetSize(articles);
			while (true)
			{
				bool busy = false;
				long done = 0;
				foreach (TaskDownload t in tasks)
				{
					if (Removed) t.Canceled = true;
					else if (t.CanBePaused) t.Paused = Pause;
					Article a = t.GetArticle();
					if (FileUtil.ExistsFile(a.DownloadFile)) done += a.Size;
					else if (t.Error == null && !t.Canceled) busy = true;
				}
				Progress = total > 0 ? (int)(done * 100 / total) : 100;
				if (!busy || Removed) break;
				if (Pause)
				{
					Log("autodl_paused");
					return false;
				}
				Thread.Sleep(500);
			}
			if (Removed) return false;
			int got = 0;
			foreach (Article a in articles)
			{
				string file = a.DownloadFile;
				if (!FileUtil.ExistsFile(file)) continue;
				got++;
				// Files stored under another folder join the set's folder.
				string target = Path.Combine(OutFolder, FileNameUtil.GetFilenameWithoutFolder(file));
				if (string.Compare(Path.GetFullPath(file), Path.GetFullPath(target), true) != 0)
				{
					if (File.Exists(target)) File.Delete(target);
					File.Move(file, target);
					a.DownloadFile = target;
				}
			}
			Log("autodl_downloaded", got, articles.Count);
			return true;
		}

		/// <summary>
		/// Checks the set with par2 and repairs it, fetching recovery volumes (smallest first)
		/// while more are needed. False when it cannot be made complete.
		/// </summary>
		private bool RepairSet()
		{
			Par2Repair repair = new Par2Repair(ParFile);
			RepairStatus status = RepairStatus.NeedMoreInfo;
			long needed = 0;
			repair.StatusChanged += delegate(RepairStatus s, long n, List<FileDescription> d, long f)
			{
				status = s;
				needed = n;
			};
			List<Article> volumes = new List<Article>();
			foreach (Article a in OtherArticles)
				if (VerifyUtil.IsParOrPar2Article(a) && !FileUtil.ExistsFile(a.DownloadFile)) volumes.Add(a);
			volumes.Sort(new Article.SortSize());
			while (true)
			{
				repair.ScanNewFiles(new List<string>(Directory.GetFiles(OutFolder)), false);
				Log("autodl_par_status", status.ToString());
				if (status == RepairStatus.NoRepairNeeded) break;
				if (status == RepairStatus.CanRepair || status == RepairStatus.CanRename || status == RepairStatus.CanRejoin)
				{
					repair.Repair();
					Log("autodl_par_status", status.ToString());
					if (status != RepairStatus.Repaired)
					{
						State = DownloadState.Error;
						return false;
					}
					break;
				}
				if (status != RepairStatus.NeedMorePars || volumes.Count == 0)
				{
					Log("autodl_par_missing", needed);
					State = DownloadState.Error;
					return false;
				}
				List<Article> next = new List<Article>();
				long sum = 0;
				while (volumes.Count > 0 && (sum < needed || next.Count == 0))
				{
					sum += volumes[0].Size;
					next.Add(volumes[0]);
					volumes.RemoveAt(0);
				}
				State = DownloadState.Download;
				if (!DownloadMissing(next)) return false;
				State = DownloadState.Repair;
			}
			foreach (FileItem item in FileItems) item.Status = VerifyStatus.Correct;
			UpdatePercents();
			return true;
		}

		/// <summary>Unpacks the set's RAR archive and joins split files into the output folder.</summary>
		private void PostProcess()
		{
			foreach (FileItem item in FileItems)
			{
				string path = item.Path;
				if (NfoFile == null && FileNameUtil.GetExtension(item.Name) == ".nfo") NfoFile = path;
				UnRarUtil.RarPart part = UnRarUtil.GetPartInfo(item.Name);
				if (part != null && part.Part == 0 && UnRarUtil.FileHasRarHeader(path))
				{
					Extract(path);
				}
				else if (JoinFileUtil.IsSplitFile(item.Name) && item.Name.EndsWith(".001"))
				{
					Join(path);
				}
			}
		}

		private void Extract(string archive)
		{
			Log("autodl_unrar", FileNameUtil.GetFilenameWithoutFolder(archive));
			UnRarPassword password = new UnRarPassword(archive, true);
			Unrar unrar = PlatformSpecific.Instance.GetUnrarImplementation();
			password.AddHandler(unrar);
			unrar.Open(archive, Unrar.OpenMode.Extract);
			try
			{
				while (unrar.ReadHeader())
				{
					RARFileInfo info = unrar.CurrentFile;
					if (info.IsDirectory)
					{
						unrar.Skip();
						continue;
					}
					string target = Path.Combine(OutFolder, info.FileName);
					unrar.Extract(target);
					if (PreviewFile == null && audio.Player.CanPlayFile(target)) PreviewFile = target;
					AppEvents.FireFileDownloaded(target);
				}
			}
			finally
			{
				unrar.Close();
			}
			password.OnUncompressSuccess();
		}

		private void Join(string first)
		{
			string target = JoinFileUtil.GetBaseName(first, true);
			Log("autodl_join", FileNameUtil.GetFilenameWithoutFolder(target));
			using (FileStream output = new FileStream(target, FileMode.Create, FileAccess.Write))
			{
				foreach (string piece in JoinFileUtil.GetAllFiles(first))
				{
					using (FileStream input = File.OpenRead(piece)) input.CopyTo(output);
				}
			}
			AppEvents.FireFileDownloaded(target);
		}
		#endregion
	}
}
