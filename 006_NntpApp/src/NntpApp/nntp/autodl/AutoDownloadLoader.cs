/*
 * Fetches the par and par2 recovery files for one article, or for one or more garnefens, on a
 * background thread. It hands each distinct par2 file to AutoDownloadManager as a task and opens
 * the auto-download tab on the main thread once work is queued. Each constructor stores its mode
 * in fields and immediately starts Run, which takes either the single-article path or the garnefen
 * path. The garnefen path gets its articles from a supplied Garnefen or over RPC, downloads par
 * files within a byte budget, then registers files by content hash. When a single garnefen yields
 * nothing, failedStartAction decides which fallback the user sees.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Windows.Forms;

using NntpApp.util;
using NntpApp.forms;
using NntpApp.task;
using NntpApp.nntp;
using NntpApp.nntp.codec;
using NntpApp.nntp.server;
using NntpApp.nntp.verify;
using NntpApp.par;

namespace NntpApp.nntp.autodl
{
	public class AutoDownloadLoader
	{
		/// <summary>
		/// Mode flags set by the constructors; Run checks useSingleArticle first, so it wins if
		/// both are set.
		/// </summary>
		bool useThread;
		Garnefen thread;
		long threadid;
		long[] threadids;
		FailedStartAction failedStartAction;

		/// <summary>
		/// Single-article inputs; DownloadThread also overwrites articleThread and
		/// articleNewsgroup, and DownloadParArticle and RunThread read them, so they are shared
		/// state for the garnefen path too.
		/// </summary>
		bool useSingleArticle;
		string articleNewsgroup;
		string articleThread;
		Article articleArticle;

		/// <summary>
		/// Created once and reused by every Refresh call across all loader instances.
		/// </summary>
		static ThreadStart sendMsgMethod;
		
		/// <summary>
		/// Every constructor sets the fields it needs before its final DoStart, because Run reads
		/// them on the new thread.
		/// </summary>
		public AutoDownloadLoader(string newsgroup, string threadName, Article article)
		{
			useThread = false;
			threadids = null;
			failedStartAction = FailedStartAction.None;

			useSingleArticle = true;
			articleNewsgroup = newsgroup;
			articleThread = threadName;
			articleArticle = article;

			DoStart();
		}

		public AutoDownloadLoader(long threadID, FailedStartAction failedStartAction)
		{
			useSingleArticle = false;
			useThread = true;
			threadid = threadID;
			thread = null;
			this.failedStartAction = failedStartAction;

			DoStart();
		}

		public AutoDownloadLoader(long[] threadIDs, FailedStartAction failedStartAction)
		{
			useSingleArticle = false;
			useThread = true;
			threadids = threadIDs;
			thread = null;
			this.failedStartAction = failedStartAction;

			DoStart();
		}

		/// <summary>
		/// Keeping the Garnefen lets GetArticles skip the RPC lookup when it already holds
		/// articles, and lets the failure branches in RunThread open or download it.
		/// </summary>
		public AutoDownloadLoader(Garnefen thread, FailedStartAction failedStartAction)
		{
			useSingleArticle = false;
			useThread = true;
			threadid = thread.GarnefenID;
			this.thread = thread;
			this.failedStartAction = failedStartAction;

			DoStart();
		}


		void DoStart()
		{
			ThreadUtil.StartThread("AutoDownload Loader", new ThreadStart(Run));
		}

		
		/// <summary>
		/// Any exception ends the run silently; the finally clears the busy state set at the start,
		/// even on failure.
		/// </summary>
		void Run()
		{
			try
			{
				Program.SetLanguage();

				WinUtil.SetBusy(true);

				if(useSingleArticle)
				{
					RunSingleArticle();
				}
				else if(useThread)
				{
					RunThread();
				}
			}
			catch(Exception)
			{
			}
			finally
			{
				WinUtil.SetBusy(false);
			}
		}

		void RunSingleArticle()
		{		
			// The article file is downloaded first, and AddTask is attempted only when that left a
			// file on disk.
			DownloadParArticle(articleArticle, articleNewsgroup);

			string filename = articleArticle.DownloadFile;

			if(!FileUtil.ExistsFile(filename))
			{
				return;
			}

			// Articles that are not ServerArticle carry no thread, so 0 is passed.
			long threadID = 0;
			if(articleArticle is ServerArticle)
			{
				threadID = ((ServerArticle)articleArticle).ThreadID;
			}
			bool isUpload = articleArticle.IsUploadFile;

			// The tab is opened only when AddTask reports that it accepted the file.
			if(AutoDownloadManager.Instance.AddTask(filename, null, threadID, GetContext(articleThread, filename), isUpload))
			{
				Refresh();
			}
		}

		static void Refresh()
		{
			if(sendMsgMethod==null)
			{
				sendMsgMethod = new ThreadStart(SendMsg);
			}
			// Opening a tab is UI work and this is called from the loader thread, so SendMsg is
			// run on the main thread.
			ThreadUtilWindows.RunInMainThreadWait(sendMsgMethod);
		}

		void DownloadParArticle(Article article, string newsgroup)
		{
			try
			{
				// An existing download is reused, so repeated loads do not fetch it again.
				if(FileUtil.ExistsFile(article.DownloadFile))
				{
					return;
				}

				ArticleDecoder decoder = new ArticleDecoder();

				// The article's own newsgroup takes priority over the passed one; with neither,
				// nothing is fetched.
				if(StringUtil.IsNotEmpty(article.Newsgroup))
				{
					newsgroup = article.Newsgroup;
				}
				if(StringUtil.IsEmpty(newsgroup))
				{
					return;
				}

				// The first decode has no target file and only reports whether the article is a
				// file and what its name is; the second decode writes to the path built from that
				// name and articleThread.
				decoder.Decode(newsgroup, article, NntpClient.Priority.Auto, null);
				if(!decoder.IsFile)
				{
					return;
				}
			
				string filename = NntpUtil.GetDownloadPath(article, newsgroup, decoder.FileName, articleThread);

				decoder.Decode(newsgroup, article, NntpClient.Priority.Auto, filename);
			}
			catch(Exception)
			{
			}
		}
		
		void RunThread()
		{
			if(threadids!=null)
			{
				// With several garnefens the tab is opened once, up front, and failures are not
				// reported individually.
				Refresh();
				foreach(long element in threadids)
				{
					DownloadThread(element);
				}
			}
			else if(DownloadThread(threadid))
			{
				Refresh();
			}
			else
			{
				// On a single-garnefen failure, StartReader and OpenThread both show the no-par
				// notice unless it is ignored, and OpenThread also opens the garnefen when one was
				// supplied.
				if(failedStartAction==FailedStartAction.StartReader || failedStartAction==FailedStartAction.OpenThread)
				{
					if(!InfoNoParForm.IsIgnored())
					{
						ZalraDor.Instance.Invoke(new ThreadStart(InfoNoParForm.DoShow));
					}
				}

				if(failedStartAction==FailedStartAction.OpenThread)
				{
					if(thread!=null)
					{
						ZalraDorUtil.OpenGarnefen(ZalraDor.Instance, thread, false, false);
					}
				}

				// articleNewsgroup is filled only after DownloadThread found articles, and thread
				// is set only by the Garnefen constructor, so this branch acts only when a
				// supplied Garnefen had articles but no par2 file was queued; the whole garnefen
				// is then queued through RunDownloadFile on the UI thread.
				if(failedStartAction==FailedStartAction.DownloadFile)
				{
					if(StringUtil.IsNotEmpty(articleNewsgroup))
					{
						if(thread!=null)
						{
							if(thread.Articles!=null && thread.Articles.Count>0)
							{
								ZalraDor.Instance.Invoke(new DownloadFileHandler(RunDownloadFile), new object[]{articleNewsgroup, thread.MessageID, thread.Title, thread.Articles, false});
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Runs on the UI thread through Invoke; unlike elsewhere in this class, errors go to
		/// AppEvents.Error, and the queue tab is opened only after the task ran.
		/// </summary>
		void RunDownloadFile(string group, string msgid, string title, List<Article> articles, bool ignoreRules)
		{
			try
			{
				TaskDownload task = new TaskDownload(group, msgid, title, articles, ignoreRules);
				task.Run();

				AppCommandsWindows.Instance.OpenQueueTab();
			}
			catch(Exception x)
			{
				AppEvents.Error(x);
			}
		}

		/// <summary>
		/// Returns true only when at least one par2 file was handed to AutoDownloadManager; it
		/// returns false when no articles or no Garnefen were found.
		/// </summary>
		bool DownloadThread(long id)
		{
			Garnefen thread;
			List<Article> articles = GetArticles(id, out thread);
			
			if(articles==null || articles.Count==0 || thread==null)
			{
				return false;
			}

			articleThread = thread.Title;
			articleNewsgroup = thread.Newsgroup;
			bool isUpload = thread.FlagUpload;

			// Reverses the SortSize order, and that order decides which par files use up the byte
			// budget first.
			articles.Sort(new Article.SortSize());
			articles.Reverse();
			List<string> files = new List<string>();
			NntpApp.util.Map<string,long> idmap = new NntpApp.util.Map<string, long>();
			// Download budgets in bytes: 1,500,000 before any file is kept and 500,000 after. The
			// first file also passes as long as it is at most 3 MiB; a 2 MB first file is fetched
			// and leaves -500,000 in the second budget, so later par files are skipped.
			long sizelimite1 = 500000;
			long sizelimite2 = 1500000;

			foreach(Article article in articles)
			{
				if(!VerifyUtil.IsParOrPar2Article(article))
				{
					continue;
				}
				if((files.Count==0 ? article.Size > sizelimite2 : article.Size > sizelimite1) && (files.Count>0 || article.Size>3*1024*1024))
				{
					continue;
				}
				// Both budgets shrink before the download, so an article whose download yields no
				// file still uses up budget without counting in files.
				sizelimite1-=article.Size;
				sizelimite2-=article.Size;

				DownloadParArticle(article, articleNewsgroup);
	
				string filename = article.DownloadFile;
				if(filename==null)
				{
					continue;
				}

				{
					// The file's thread comes from its ServerArticle; other articles fall back to
					// the threadid field, which stays 0 for the id-array constructor.
					long newThreadID = threadid;
					if(article is ServerArticle)
					{
						newThreadID = ((ServerArticle)article).ThreadID;
					}
					files.Add(filename);
					idmap[filename] = newThreadID;					
				}
			}

			// Sorting by name makes the task order, and which of two same-hash files wins,
			// independent of download order.
			files.Sort();

			// create set hash set
			NntpApp.util.Set<string> downloaded = new NntpApp.util.Set<string>();

			bool isGood = false;
			foreach(string file in files)
			{
				// The preferred pass takes only .vol000+001.par2 files, one per content hash;
				// Set.Add returns false for a hash already seen, which skips duplicates.
				if(file.ToLower().EndsWith(".vol000+001.par2") && downloaded.Add(GetFileHash(file)))
				{
					// we added this hash successfully, this file is unique
					isGood = true;
					AutoDownloadManager.Instance.AddTask(file, articles, idmap[file], GetContext(articleThread, file), isUpload);
				}
			}
			bool isGood2 = false;
			// The fallback pass takes any .par2 file, again one per hash; the set is still empty
			// here because the first pass added nothing.
			if(!isGood)
			{
				foreach(string file in files)
				{
					if(file.ToLower().EndsWith(".par2") && downloaded.Add(GetFileHash(file)))
					{
						// we added this hash successfully, this file is unique
						isGood2 = true;
						AutoDownloadManager.Instance.AddTask(file, articles, idmap[file], GetContext(articleThread, file), isUpload);
					}
				}
			}
			return isGood2 ? true : isGood;
		}

		/// <summary>
		/// A supplied Garnefen with at least one article wins over the id, and id 0 gives null.
		/// Otherwise up to three RPC attempts are made: the first call that returns, even with
		/// null, ends the loop, and three exceptions give an empty list with group null.
		/// </summary>
		List<Article> GetArticles(long thread, out Garnefen group)
		{
			if(this.thread!=null && this.thread.Articles!=null && this.thread.Articles.Count>=1)
			{
				group = this.thread;
				return group.Articles;
			}
			if(thread==0)
			{
				group = null;
				return null;
			}
			group = null;
			for(int i=0; i<3; i++)
			{
				try
				{
					using(RpcClient rpc = new RpcClient(RpcClient.ServerType.LoaderAutodl))
					{
						return rpc.GetThreadFiles(thread, out group);
					}
				}
				catch(Exception)
				{
				}
			}
			group = null;
			return new List<Article>();
		}

		#region misc

		/// <summary>
		/// Builds the task label. A thread "Show" and a file whose Par2Util basename is "show" give
		/// "show  -  Show"; if only one is present that one is used, and if neither is present the
		/// label is "Episode".
		/// </summary>
		string GetContext(string thread, string filename)
		{
			if(StringUtil.IsEmpty(thread))
			{
				thread = null;
			}
			if(filename!=null)
			{
				filename = Par2Util.GetBasename(FileNameUtil.GetFilenameWithoutFolder(filename));
			}
			if(StringUtil.IsEmpty(filename))
			{
				filename = null;
			}
			if(filename!=null && thread!=null)
			{
				return filename+"  -  "+thread;
			}
			else if(thread!=null)
			{
				return thread;
			}
			else if(filename!=null)
			{
				return filename;
			}
			return "Episode";
		}

		string GetFileHash(string file)
		{
			return VerifyUtil.GetFileHash(file);
		}

		static void SendMsg()
		{
			AppCommandsWindows.Instance.OpenAutoDownloadTab();
		}
		#endregion

		private delegate void DownloadFileHandler(string group, string msgid, string title, List<Article> articles, bool ignoreRules);
	}
}
