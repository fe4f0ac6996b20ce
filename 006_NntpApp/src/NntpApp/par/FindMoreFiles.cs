/*
 * Searches usenet for articles that may supply files a par check found missing or mismatched. The
 * constructor stores its inputs and starts a background thread. That thread opens an empty files
 * tab, builds search text from the base name and file-name keywords, and queries the server over
 * RPC. It keeps articles whose subject contains the base name or a listed file name, then fills
 * the tab on the main thread, or reports no results and closes it.
 */
using System;
using System.Collections.Generic;
using System.Text;
using NntpApp.util;
using NntpApp.forms;
using System.Windows.Forms;
using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.nntp.verify;

namespace NntpApp.par
{
	/**
	 * Find more files to download in usenet. Used for parcheck, when par2-files don't match all downloaded files, or when some files are missing.
	 * This is best effort, does not always give an exact match for a set of missing files.
	 */
	public class FindMoreFiles
	{
		private string parFile;

    private string baseName;
    private List<FileDescription> fileDescriptions;

		private long missingBytes;

		public FindMoreFiles(string parFile, string baseName, List<FileDescription> fileDescriptions, long missingBytes)
		{
			this.parFile = parFile;
      this.baseName = baseName;
      this.fileDescriptions = fileDescriptions;
			this.missingBytes = missingBytes;

      // All fields are assigned before the thread starts because Run reads them on that thread.
      ThreadUtil.StartThread("Thread_ParVerify", new System.Threading.ThreadStart(Run));
		}

		/// <summary>
		/// With base name "holiday" and keywords [a, b], this returns "\"holiday\" (a b)". Without
		/// a usable base name the keywords are joined unwrapped. If both are empty, the quoted par
		/// file name without its extension is used.
		/// </summary>
		private string GetSearchTerms()
		{
      List<string> searchTerms = FindMoreFilesUtil.FindKeywords(MakeNameArray(fileDescriptions), 4);

      StringBuilder searchText = new StringBuilder();
			// Base names of three characters or fewer are left out of the search.
			if (this.baseName != null && this.baseName.Length > 3)
			{
				searchText.Append("\"" + this.baseName + "\"");
			}

			if (searchTerms.Count > 0)
			{
				bool wrap = searchText.Length > 0;
				if (wrap)
				{
					searchText.Append(" (");
				}
				searchText.Append(ListUtil.Join(searchTerms, " "));
				if (wrap)
				{
					searchText.Append(")");
				}
			}
			if (searchText.Length == 0)
			{
				searchText.Append("\"" + FileNameUtil.GetFilenameWithoutExtension(this.parFile) + "\"");
			}

      return searchText.ToString();
		}

		private void Run()
		{
			try
			{
        // A placeholder with no articles is built so the tab can be shown before the search
        // finishes; its title doubles as the message ID.
        Garnefen thread = new Garnefen();
        thread.Title = GetThreadTitle();
        thread.Articles = new List<Article>();
        thread.Newsgroup = "";
        thread.MessageID = thread.Title;

        bool wasOpen;
        GarnefenTab tab = AppCommandsWindows.Instance.ShowThreadFiles(thread.Newsgroup, thread, thread.Title, GarnefenView.Files, out wasOpen);
        if (tab == null)
        {
          return;
        }

				List<Article> articles;
				// The finally block clears the busy state even when the search throws or the tab
				// was closed.
				WinUtil.SetBusy(tab, true);
				try
				{
          List<FileDescription> filterFileDescriptions = FilterFileDescriptions(fileDescriptions);
					articles = DoSearch(GetSearchTerms());
          // DoSearch gives null after three failed attempts; that null reaches FillList, which
          // treats it like an empty result.
          articles = articles == null ? null : FilterArticleResults(articles);
					// If the user closed the tab during the search, stop before touching the UI.
					if (tab.IsDisposed)
					{
						return;
					}
				}
				finally
				{
					WinUtil.SetBusy(tab, false);
				}

        // FillList changes controls, so it runs on the main thread, and this worker waits for it.
        ThreadUtilWindows.RunInMainThreadWait(() => { FillList(articles, thread, tab); } );
			}
			catch (Exception x)
			{
				AppLog.Log("error_Thread", x);
			}
		}

		/// <summary>
		/// A non-empty list becomes the thread's articles, and its size and newsgroup (taken from
		/// the first article) are set before the tab is opened. Otherwise a message is shown and
		/// the tab closed.
		/// </summary>
		private void FillList(List<Article> articles, Garnefen thread, GarnefenTab tab)
		{
			try
			{
				if (articles != null && articles.Count > 0)
				{
					thread.Articles = articles;
					thread.Size = Garnefen.CalculateSize(articles);
					thread.Newsgroup = articles[0].Newsgroup;

					tab.Open(thread.Newsgroup, thread, GarnefenView.Files);
				}
				else
				{
					MessageBox.Show(ZalraDor.Instance, Resources.Instance.GetString("FindMoreFiles_noResults"), Resources.Instance.GetString("FindMoreFiles_noResultsTitle"));
					ZalraDor.Instance.CloseTab(tab);
				}
			}
			catch (Exception x)
			{
				AppLog.Log("error_Thread", x);
			}
		}

    /// <summary>
    /// The first pass considers only non-downloaded articles; only if it finds nothing is every
    /// article checked against every file description.
    /// </summary>
    private List<Article> FilterArticleResults(List<Article> articles)
    {
      List<Article> nonDownloaded = FindArticles(articles, true);
      if (nonDownloaded.Count == 0)
      {
        nonDownloaded = FindArticles(articles, false);
      }

      return nonDownloaded;
    }

    /// <summary>
    /// An article matches when its subject contains the base name or any description's file name.
    /// </summary>
    private List<Article> FindArticles(List<Article> articles, bool nonDownloaded)
    {
      List<Article> nonDownloadedArticles = new List<Article>();

      if (nonDownloaded)
      {
        articles = OnlyNonDownloadedArticles(articles);
      }

      foreach (Article article in articles)
      {
        bool match = false;

        if (this.baseName != null && article.Subject.IndexOf(this.baseName) != -1)
        {
          match = true;
        }

        if (!match)
        {
          foreach (FileDescription description in this.fileDescriptions)
          {
            bool isIgnoreFile = (description.Status == FileStatus.ZeroSize || description.Status == FileStatus.NotExisting);
            // In the non-downloaded pass, only files with ZeroSize or NotExisting status are
            // compared; all others are skipped.
            if (nonDownloaded && !isIgnoreFile)
            {
              continue;
            }

            if (article.Subject.IndexOf(description.FileName) != -1)
            {
              match = true;
              break;
            }
          }
        }

        if (match)
        {
          nonDownloadedArticles.Add(article);
        }
      }

      return nonDownloadedArticles;
    }

    private List<Article> OnlyNonDownloadedArticles(List<Article> articles)
    {
      List<Article> nonDownloaded = new List<Article>();
      foreach (Article article in articles)
      {
        if (!article.IsDownloaded)
        {
          nonDownloaded.Add(article);
        }
      }

      return nonDownloaded;
    }

		/// <summary>
		/// Each of up to three attempts uses a fresh client disposed by the using block. Exceptions
		/// are swallowed, the first success returns at once, and null means every attempt failed.
		/// </summary>
		private List<Article> DoSearch(string searchText)
		{
			for (int i = 0; i < 3; i++)
			{
				try
				{
					using (RpcClient client = new RpcClient(RpcClient.ServerType.Nntp))
					{
            return client.SearchFiles(searchText, "", true, true);
					}
				}
				catch
				{
				}
			}

      return null;
		}

    private string[] MakeNameArray(List<FileDescription> descList)
    {
      string[] names = new string[descList.Count];
      int pos = 0;
      foreach (FileDescription desc in descList)
      {
        names[pos++] = desc.FileName;
      }

      return names;
    }


    /// <summary>
    /// Returns the descriptions not in Ok status, but with fewer than five of those the full input
    /// list is returned: 3 bad files out of 20 gives all 20.
    /// </summary>
    private List<FileDescription> FilterFileDescriptions(List<FileDescription> fileDescriptions)
    {
      List<FileDescription> descs = new List<FileDescription>();
      foreach (FileDescription desc in fileDescriptions)
      {
        if (desc.Status != FileStatus.Ok)
        {
          descs.Add(desc);
        }
      }

      if (descs.Count < 5)
      {
        descs = fileDescriptions;
      }

      return descs;
    }

    /// <summary>
    /// Keeps only par or par2 articles, sorted by Article.SortSize, and adds them until the budget
    /// of maxSize plus 10% is used up. For 1000, the budget is 1100; sizes 600, 400, 300 leave 500,
    /// 100, then -200, so all three are taken, and the last one overshoots.
    /// </summary>
    private List<Article> FindArticlesWithMaximumSizeEx(List<Article> articles, long maxSize)
    {
      if (maxSize <= 0)
      {
        return new List<Article>();
      }

      List<Article> filtered = new List<Article>();
      foreach (Article article in articles)
      {
        if (VerifyUtil.IsParOrPar2Article(article))
        {
          filtered.Add(article);
        }
      }

      filtered.Sort(new Article.SortSize());

      // ekstra 10% å gå på
      maxSize = (long)(maxSize * 1.1);

      // hent maksimalt like mye som vi mangler
      List<Article> fetch = new List<Article>();
      foreach (Article article in filtered)
      {
        fetch.Add(article);

        maxSize -= article.Size;
        if (maxSize <= 0)
        {
          break;
        }
      }

      return fetch;
    }

		/// <summary>
		/// Prefers the folder name under the download folder, then the base name, then the par file
		/// name without extension. Null becomes "".
		/// </summary>
		private string GetThreadTitle()
		{
			if (StringUtil.IsNotEmpty(this.parFile))
			{
        string title = GetThreadTitleFromPath(parFile);
        if (StringUtil.IsNotEmpty(title))
        {
          return title;
        }
			}

      string defaultTitle = this.baseName == null ? FileNameUtil.GetFilenameWithoutExtension(this.parFile) : this.baseName;
			if (defaultTitle == null)
			{
				defaultTitle = "";
			}
			return defaultTitle;
		}

    /// <summary>
    /// Strips the download folder prefix (compared case-insensitively) from the par file's folder,
    /// using backslashes and trimming one leading and one trailing separator. Download folder
    /// "D:\dl" and path "D:\dl\Show\sub\a.par2" give "Show\sub" and return "Show". When that first
    /// segment is a date folder, the second is returned, or null if there is none.
    /// </summary>
    private string GetThreadTitleFromPath(string path)
    {
      path = FileNameUtil.GetFolder(path);

      string downloadFolder = AppConfig.Instance.GetDownloadFolder();
      if (downloadFolder == null)
      {
        return null;
      }

      if (!path.ToLower().StartsWith(downloadFolder.ToLower()))
      {
        return null;
      }
      path = path.Substring(downloadFolder.Length, path.Length - downloadFolder.Length);
      path = path.Replace("/", "\\");

      if (path.StartsWith("\\"))
      {
        path = path.Substring(1, path.Length - 1);
      }
      if (path.EndsWith("\\"))
      {
        path = path.Substring(0, path.Length - 1);
      }

      string[] parts = path.Split(new char[] { '\\' });
      if (parts.Length == 0)
      {
        return null;
      }
      else if (parts.Length >= 1 && !IsDateFolder(parts[0]))
      {
        return parts[0];
      }
      else if (parts.Length >= 2)
      {
        return parts[1];
      }

      return null;
    }

    /// <summary>
    /// True for names starting with "19" or "20" that contain no colon.
    /// </summary>
    private bool IsDateFolder(string folder)
    {
      return (folder.StartsWith("19") || folder.StartsWith("20")) && folder.IndexOf(":") == -1;
    }
  }
}
