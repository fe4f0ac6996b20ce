/*
 * Collects the actions a user can run on news articles: open, download, cancel, audio preview,
 * slideshow, reply, playlists, NZB export, link copying and server-side deletion. Each action
 * reads two overridable sources, the current selection (GetArticles) and the full list
 * (GetAllArticles), plus an optional thread and a group name. The base class supplies empty lists
 * and no thread, so a subclass must provide the data; ArticleCommandsVirtual does this for a fixed
 * list. Commands that contact the server usually run the account check first, and skip it when
 * only upload articles are involved. The work itself goes to a task, a form or a helper.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using NntpApp.forms;
using NntpApp.task;
using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.nntp.newzbin;
using NntpApp.util;

namespace NntpApp.nntp
{
  /// <summary>
  /// Base command set whose selection, full list, thread and group name come from the virtual
  /// methods below, so one command object serves any article view that overrides them.
  /// </summary>
  public class ArticleCommands
  {
    /// <summary>
    /// Shared string table for the delete message boxes, looked up by key with or without a count
    /// argument.
    /// </summary>
    private static XResource resources = new XResource("Article Commands");

    public ArticleCommands()
    {
    }

    /// <summary>
    /// The default selection is empty, so in the base class every command that needs a selection
    /// returns early. It returns a new list rather than null, so callers can test Count and iterate
    /// without a null check.
    /// </summary>
    public virtual List<Article> GetArticles()
    {
      return new List<Article>(); // not null
    }

    public virtual List<Article> GetAllArticles()
    {
      return new List<Article>(); // not null
    }

    /// <summary>
    /// Returns the first non-null Newsgroup, looking at the selection before all articles, or null
    /// when none has one. Only null is skipped, so an article with an empty newsgroup string is
    /// returned as is, unlike the private GetArticleNewsgroup(Article), which treats empty as
    /// missing.
    /// </summary>
    public virtual string GetGroupName()
    {
      // first search in selection
      foreach (Article article in GetArticles())
      {
        if (article.Newsgroup != null)
        {
          return article.Newsgroup;
        }
      }

      // search in all articles
      foreach (Article article in GetAllArticles())
      {
        if (article.Newsgroup != null)
        {
          return article.Newsgroup;
        }
      }

      return null;
    }

    /// <summary>
    /// With no thread, DownloadArticle, DownloadArticles and DownloadAllArticles build no task and
    /// do nothing.
    /// </summary>
    public virtual Garnefen GetThread()
    {
      return null;
    }

    /// <summary>
    /// In the base class this ignores the list, so SelectSeries, SelectAll and SelectNone change
    /// nothing unless a subclass overrides it.
    /// </summary>
    public virtual void SelectArticles(List<Article> articles)
    {
    }

    protected virtual void Refresh()
    {
    }

    /// <summary>
    /// The commands that act on a single article use the first selected article, or get null when
    /// nothing is selected.
    /// </summary>
    public virtual Article GetArticle()
    {
      List<Article> articles = GetArticles();
      return (articles.Count > 0) ? articles[0] : null;
    }

    private bool NoArticles()
    {
      return GetArticles().Count == 0;
    }

    /// <summary>
    /// Returns true at the first selected article that audio.Player can stream; an empty selection
    /// gives false.
    /// </summary>
    public bool IsMp3PreviewEnabled()
    {
      List<Article> articles = GetArticles();
      foreach (Article article in articles)
      {
        if (audio.Player.CanStreamArticle(article))
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Needs at least one selected article and the server permission flag.
    /// </summary>
    public bool IsCreateNzbEnabled()
    {
      return (GetArticles().Count >= 1) && ServerPermission.CreateNzbAllowed;
    }

    /// <summary>
    /// True at the first selected article that NntpUtil judges may be an image; an empty selection
    /// gives false.
    /// </summary>
    public bool IsSlideshowEnabled()
    {
      foreach (Article article in GetArticles())
      {
        if (NntpUtil.IsMaybeImageMessage(article))
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Two or more selected articles give a slideshow of just those. Zero or one gives a slideshow
    /// of all articles, so with 1 of 20 selected, all 20 are shown.
    /// </summary>
    public void Slideshow()
    {
      if (!AppCommandsWindows.Instance.CheckAccountConfigured())
        return;

      List<Article> articles = GetArticles();
      if (articles.Count >= 2)
      {
        SlideshowSelected();
      }
      else
      {
        SlideshowAll();
      }
    }

    public void SlideshowAll()
    {
      Slideshow(GetAllArticles());
    }

    public void SlideshowSelected()
    {
      Slideshow(GetArticles());
    }

    /// <summary>
    /// An empty list returns before the viewer is fetched. The group name is set on the image list
    /// before the articles are added.
    /// </summary>
    private void Slideshow(List<Article> articles)
    {
      if (articles.Count == 0)
      {
        return;
      }

      IImageViewer viewer = PlatformSpecific.Instance.GetImageViewer();
      viewer.ImageList.Newsgroup = GetGroupName();
      viewer.ImageList.AddArticles(articles);
      viewer.StartSlideshow();
    }

    /// <summary>
    /// Only enables the command. It passes true as the third argument to Find, while SelectSeries
    /// passes false for the same search.
    /// </summary>
    public bool CanSelectSeries()
    {
      Article article = GetArticle();
      if (article == null)
      {
        return false;
      }

      SeriesFinder finder = new SeriesFinder();
      bool found = finder.Find(GetAllArticles(), article, true);
      return found;
    }

    public void SelectSeries()
    {
      SelectSeries(true);
    }

    /// <summary>
    /// Looks for the series of the first selected article among all articles and replaces the
    /// selection with finder.FoundArticles. When showMissingInfo is set and the finder reports
    /// missing entries, it opens a non-modal form listing them. Nothing changes when no series is
    /// found.
    /// </summary>
    public void SelectSeries(bool showMissingInfo)
    {
      Article article = GetArticle();
      if (article == null)
      {
        return;
      }

      SeriesFinder finder = new SeriesFinder();
      bool found = finder.Find(GetAllArticles(), article, false);
      if (!found)
      {
        return;
      }

      List<Article> selection = finder.FoundArticles;
      this.SelectArticles(selection);

      // maybe tell user about missing info
      if (showMissingInfo && finder.MissingInfo.Count > 0)
      {
        SeriesMissingForm form = new SeriesMissingForm(finder.MissingInfo);
        form.Show();
      }
    }

    /// <summary>
    /// The account check is skipped when only upload articles are selected. One article is streamed
    /// directly, with the thread title and message ID, or empty strings when there is no thread. If
    /// the stream did not start and InfoVLCForm.IsIgnored() is true, it falls back to a playlist.
    /// Several articles go straight to a playlist, and none does nothing.
    /// </summary>
    public void MP3Preview()
    {
      List<Article> articles = GetArticles();

      if (!NntpUtil.OnlyUploadArticles(articles) &&
          !AppCommandsWindows.Instance.CheckAccountConfigured()) return;

      if (articles.Count == 1)
      {
        Article article = articles[0];
        string newsgroup = string.Empty;
        string threadMessageID = string.Empty;
        Garnefen thread = GetThread();
        if (thread != null)
        {
          newsgroup = thread.Title;
          threadMessageID = thread.MessageID;
        }
        string articleNewsgroup = GetArticleNewsgroup(article);
        bool started = NntpApp.nntp.audio.PlayerWindows.PlayStream(article, articleNewsgroup,
                                             newsgroup, threadMessageID, null);
        if (!started && NntpApp.audio.InfoVLCForm.IsIgnored())
        {
          OpenPlaylist();
        }
      }
      else if (articles.Count > 1)
      {
        OpenPlaylist();
      }
    }

    /// <summary>
    /// Message IDs go into a set, so duplicate articles add one ID. Every matching task is flagged
    /// canceled, then only articles still in Waiting are reset to None; articles in any other state
    /// keep their state.
    /// </summary>
    public void CancelDownload()
    {
      List<Article> articles = GetArticles();

      Set<string> articleIDs = new Set<string>();
      foreach (Article article in articles)
      {
        articleIDs.Add(article.MessageID);
      }

      // cancel tasks
      List<Task> tasks = TaskDownloadScheduler.Instance.FindAllTasksByMessageIDs(articleIDs);
      foreach (Task task in tasks)
      {
        // The flag is written while holding the task's own monitor, so it is serialized with any
        // other code that locks the same task.
        lock (task)
          task.Canceled = true;
      }

      // if article is waiting then set state to none
      foreach (Article article in articles)
      {
        ViewState state = article.GetState();
        if (state == ViewState.Waiting)
        {
          article.SetState(ViewState.None);
        }
      }
    }

    /// <summary>
    /// With exactly one selected article this opens the passed article, which need not be the
    /// selected one. Otherwise it downloads the selection, and an empty selection downloads
    /// nothing.
    /// </summary>
    public void OpenOrDownload(Article article)
    {
      List<Article> articles = this.GetArticles();
      if (articles.Count == 1)
      {
        OpenArticle(article);
      }
      else
      {
        this.DownloadArticles(false);
      }
    }

    /// <summary>
    /// Unlike the overload taking an article, this one does nothing when the selection is empty.
    /// </summary>
    public void OpenOrDownload()
    {
      List<Article> articles = GetArticles();
      if (articles.Count == 1)
      {
        OpenArticle();
      }
      else if (articles.Count > 1)
      {
        DownloadArticles(false);
      }
    }

    public void OpenArticle()
    {
      OpenArticle(GetArticle());
    }

    /// <summary>
    /// First tries to open an already downloaded local file. Only if that fails does it run the
    /// account check, which upload files skip, and queue a TaskDownloadOpen.
    /// </summary>
    public void OpenArticle(Article article)
    {
      if (article == null) return;

      if (OpenFile(article)) return;

      if (!article.IsUploadFile &&
          !AppCommandsWindows.Instance.CheckAccountConfigured()) return;

      TaskDownloadOpen task = new TaskDownloadOpen(GetGroupName(), this.GetThread(), article);
      TaskManager.Instance.AddTask(task);
    }

    /// <summary>
    /// Same path as OpenArticle, except the queued task has UseFlatrate set to false before it is
    /// added.
    /// </summary>
    public void OpenArticleNoFlatrate(Article article)
    {
      if (article == null) return;

      if (OpenFile(article)) return;

      if (!article.IsUploadFile &&
          !AppCommandsWindows.Instance.CheckAccountConfigured()) return;

      TaskDownloadOpen task = new TaskDownloadOpen(GetGroupName(), this.GetThread(), article);
      task.UseFlatrate = false;
      TaskManager.Instance.AddTask(task);
    }

    /// <summary>
    /// Returns false when the article is not downloaded, has no path or its file is missing. Any
    /// exception also gives false, so OpenArticle falls back to a download. For an image file, the
    /// download paths of all articles are passed as the slideshow list.
    /// </summary>
    private bool OpenFile(Article article)
    {
      try
      {
        if (!article.IsDownloaded)
        {
          return false;
        }

        string file = article.DownloadFile;
        if (file == null)
        {
          return false;
        }

        if (!File.Exists(file))
        {
          return false;
        }

        List<string> slideshow = null;
        if (FileNameUtil.IsImageFile(file))
        {
          slideshow = GetAllDownloadedFiles();
        }

        AppCommands.Instance.OpenFile(file, false, slideshow, GetAllArticles());
        return true;
      }
      catch (Exception)
      {
        return false;
      }
    }

    /// <summary>
    /// Only null paths are skipped. A path is kept even if its file no longer exists or its article
    /// is not flagged as downloaded.
    /// </summary>
    private List<string> GetAllDownloadedFiles()
    {
      List<string> files = new List<string>();
      foreach (Article article in GetAllArticles())
      {
        string file = article.DownloadFile;
        if (file != null)
        {
          files.Add(file);
        }
      }
      return files;
    }

    /// <summary>
    /// Builds search keywords from the first selected article's subject and opens the search form.
    /// Nothing happens when nothing is selected.
    /// </summary>
    public void GoogleSearch()
    {
      Article article = GetArticle();
      if (article != null)
      {
        string keywords = SubjectToKeywords.Convert(article.Subject);
        GoogleSearchForm f = new GoogleSearchForm(keywords);
        f.Show();
      }
    }

    /// <summary>
    /// Uses the first selected subject and prefixes "re: " unless it already starts with "re:" in
    /// any case. For example, "Hello" becomes "re: Hello" and "RE: Hello" is kept. With no
    /// selection, both the title and the parent message ID stay null.
    /// </summary>
    public void Reply()
    {
      if (!AppCommandsWindows.Instance.CheckAccountConfigured()) return;

      string title = null;
      List<Article> articles = GetArticles();
      if (articles.Count > 0)
      {
        title = articles[0].Subject;
      }
      if ((title != null) && (!title.ToLower().StartsWith("re:")))
      {
        title = "re: " + title;
      }

      string parentMessageId = null;
      if (articles.Count > 0)
      {
        parentMessageId = articles[0].MessageID;
      }
      WriteMessageForm form = new WriteMessageForm(GetGroupName(), title, parentMessageId);
      form.Show();
    }

    /// <summary>
    /// pathPlaylist goes in as the requested path and comes back as the written path. Returns false
    /// for an empty selection, or when creation throws; the error is reported through
    /// AppEvents.Error.
    /// </summary>
    private bool CreatePlaylist(ref string pathPlaylist)
    {
      List<Article> articles = GetArticles();
      if (articles.Count == 0)
      {
        return false;
      }
      try
      {
        string newsgroup = string.Empty;
        string threadMessageId = string.Empty;
        Garnefen group = GetThread();
        if (group != null)
        {
          newsgroup = group.Title;
          threadMessageId = group.MessageID;
        }

        pathPlaylist = NntpApp.nntp.audio.ArticleDragAndDrop.CreatePlaylist(articles, GetGroupName(),
                                      newsgroup, threadMessageId, pathPlaylist);
        return true;
      }
      catch (Exception ex)
      {
        AppEvents.Error(ex);
      }
      return false;
    }

    public void OpenPlaylist()
    {
      if (!AppCommandsWindows.Instance.CheckAccountConfigured()) return;

      // Starts from a null path, so the playlist helper chooses where to write.
      string pathPlaylist = null;
      if (!CreatePlaylist(ref pathPlaylist)) return;

      AppCommandsWindows.Instance.OpenPlaylist(pathPlaylist);
    }

    /// <summary>
    /// The save dialog opens in the download folder of the current group. The chosen name goes to
    /// CreatePlaylist, whose result is not checked.
    /// </summary>
    public void SavePlaylist()
    {
      if (!AppCommandsWindows.Instance.CheckAccountConfigured()) return;

      string filename = AppCommandsWindows.Instance.ShowSavePlaylistDialog(
                               AppConfig.Instance.GetDownloadFolder(GetGroupName()));
      CreatePlaylist(ref filename);
    }

    /// <summary>
    /// The task covers all articles, not just the selection, and is queued only when
    /// ExistTextMessages finds text posts.
    /// </summary>
    public void ShowDiscussion()
    {
      if (!AppCommandsWindows.Instance.CheckAccountConfigured()) return;

      TaskViewDiscussion task = new TaskViewDiscussion(GetGroupName(), GetAllArticles());
      if (task.ExistTextMessages())
      {
        TaskManager.Instance.AddTask(task);
      }
    }

    /// <summary>
    /// Returns the started task, or null for a null or undownloadable article, a failed account
    /// check (upload files skip it) or no thread. This task is started directly with Start instead
    /// of being queued through TaskManager.
    /// </summary>
    public TaskDownload DownloadArticle(Article article)
    {
      if ((article == null) || (!NntpUtil.CanDownload(article)))
      {
        return null;
      }
      if (!article.IsUploadFile &&
          !AppCommandsWindows.Instance.CheckAccountConfigured()) return null;

      Garnefen thread = GetThread();
      if (thread != null)
      {
        TaskDownload task = new TaskDownload(GetGroupName(), thread.MessageID, thread.Title, article);
        task.Start();
        return task;
      }
      return null;
    }

    /// <summary>
    /// force adds every selected article, bypassing CanDownload; otherwise only downloadable ones
    /// are kept. The kept articles are sorted with SortTransferQueue and go into one TaskDownload,
    /// which is run only when a thread exists.
    /// </summary>
    public void DownloadArticles(bool force)
    {
      List<Article> articlesToDownload = new List<Article>();
      foreach (Article article in GetArticles())
      {
        if ((force) || (NntpUtil.CanDownload(article)))
        {
          articlesToDownload.Add(article);
        }
      }

      if (articlesToDownload.Count > 0)
      {
        if (!NntpUtil.OnlyUploadArticles(articlesToDownload) &&
            !AppCommandsWindows.Instance.CheckAccountConfigured()) return;

        // sort articles
        articlesToDownload.Sort(new Article.SortTransferQueue());

        Garnefen thread = GetThread();
        if (thread != null)
        {
          TaskDownload task = new TaskDownload(GetGroupName(),
                                               thread.MessageID, thread.Title,
                                               articlesToDownload, force);
          task.Run();
        }
      }
    }

    public void DownloadArticlesAskIncompletes()
    {
      DownloadArticles(false);
    }

    /// <summary>
    /// True at the first article whose IsComplete returns false; an empty list gives false.
    /// </summary>
    private bool ContainsIncompletes(List<Article> articles)
    {
      foreach (Article article in articles)
      {
        if (!article.IsComplete())
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Hands the work to a helper whose constructor starts its own thread, so the new object does
    /// not need to be stored.
    /// </summary>
    public void CreateNZBFile()
    {
      List<Article> articles = GetArticles();
      if (articles.Count == 0) return;

      new CreateNZBFileThread(articles, GetThread(), GetGroupName());
    }

    // helper class to make CreateNZBFile running in another thread
    class CreateNZBFileThread
    {
      /// <summary>
      /// Snapshot of the arguments, read later on the worker thread and then on the main thread.
      /// </summary>
      private List<Article> articles;
      private Garnefen thread;
      private string newsgroup;

      /// <summary>
      /// The fields are set before StartThread, so Fetch sees them once the thread runs.
      /// </summary>
      public CreateNZBFileThread(List<Article> articles, Garnefen threadS, string newsgroup)
      {
        this.articles = articles;
        this.thread = threadS;
        this.newsgroup = newsgroup;
        ThreadUtil.StartThread("CreateNZB", this.Fetch);
      }

      /// <summary>
      /// On the worker thread it marks the app busy and prefetches message IDs, clearing busy in
      /// finally even when prefetching throws. It then runs AskSave on the main window's thread and
      /// waits for it. Any exception is logged, not shown.
      /// </summary>
      private void Fetch()
      {
        try
        {
          WinUtil.SetBusy(true);
          try
          {
            Program.SetLanguage();
            Article.PrefetchMessageIDs(articles);
          }
          finally
          {
            WinUtil.SetBusy(false);
          }

          ThreadUtilWindows.RunInMainThreadWait(WinUtil.MainWindow.GetControl(), delegate()
          { this.AskSave(); });
        }
        catch (Exception ex)
        {
          AppLog.Log(ex);
        }
      }

      /// <summary>
      /// Filled by AskSave on the main thread.
      /// </summary>
      private List<NewzbinFile.NFile> fileList;

      /// <summary>
      /// Each article is converted with its own newsgroup, or the command's group name when that is
      /// empty. The default file name is the thread title, or "" with no thread, passed through
      /// FixDownloadFilename.
      /// </summary>
      private void AskSave()
      {
        fileList = new List<NewzbinFile.NFile>();
        foreach (Article article in articles)
        {
          string groupname = article.Newsgroup;
          if (StringUtil.IsEmpty(groupname)) groupname = newsgroup;
          fileList.Add(NewzbinUtil.Convert(article, groupname));
        }

        AppCommandsWindows.Instance.CreateNZB(WinUtil.MainWindow.GetControl(), fileList,
                                              FileNameUtil.FixDownloadFilename(thread != null ? thread.Title : ""));
      }
    }

    /// <summary>
    /// Unlike ViewHeader, this runs no account check. It passes false as the third TaskViewSource
    /// argument, where ViewHeader passes true.
    /// </summary>
    public void ViewSource()
    {
      Article article = GetArticle();
      if (article == null) { return; }

      Task task = new TaskViewSource(GetGroupName(), article, false);
      TaskManager.Instance.AddTask(task);
    }

    public void ViewHeader()
    {
      Article article = GetArticle();
      if (article == null) return;

      if (!article.IsUploadFile &&
          !AppCommandsWindows.Instance.CheckAccountConfigured()) return;

      Task task = new TaskViewSource(GetGroupName(), article, true);
      TaskManager.Instance.AddTask(task);
    }

    public void SelectAll()
    {
      SelectAll(true);
    }

    /// <summary>
    /// Compares only the counts. With toggle, 5 of 5 selected clears the selection, while 3 of 5
    /// selects all 5. Two empty lists with toggle also lead to SelectNone.
    /// </summary>
    public void SelectAll(bool toggle)
    {
      List<Article> selection = GetArticles();
      List<Article> all = GetAllArticles();

      if (selection.Count == all.Count && toggle)
      {
        SelectNone();
      }
      else
      {
        SelectArticles(all);
      }
    }

    public void SelectNone()
    {
      SelectArticles(new List<Article>()); // empty
    }

    /// <summary>
    /// Like DownloadArticles(false) but over all articles, with no account check and no sorting
    /// before the task is built.
    /// </summary>
    public void DownloadAllArticles()
    {
      List<Article> articlesToDownload = new List<Article>();
      foreach (Article article in GetAllArticles())
      {
        if (NntpUtil.CanDownload(article))
        {
          articlesToDownload.Add(article);
        }
      }

      if (articlesToDownload.Count > 0)
      {
        Garnefen thread = GetThread();
        if (thread != null)
        {
          TaskDownload task = new TaskDownload(GetGroupName(),
                                               thread.MessageID, thread.Title,
                                               articlesToDownload, false);
          task.Run();
        }
      }
    }

    /// <summary>
    /// Returns the first selected article's Newsgroup when it is non-null, even if empty, and
    /// otherwise the command's group name.
    /// </summary>
    public string GetArticleNewsgroup()
    {
      Article article = GetArticle();
      if (article == null) return null;

      string ngroup = article.Newsgroup;
      if (ngroup != null)
        return ngroup;

      return GetGroupName();
    }

    /// <summary>
    /// Only ServerArticle items are deleted. IDs are sent in chunks of 100, each over its own
    /// RpcClient that is disposed after the call, so 250 IDs give chunks of 100, 100 and 50. After
    /// each chunk succeeds, its IDs are marked deleted in the cached list. If a chunk throws, later
    /// chunks are not sent, the error box is shown and an empty list is returned, while earlier
    /// chunks stay marked deleted.
    /// </summary>
    public List<ServerArticle> DeleteFiles()
    {
      List<ServerArticle> articles = new List<ServerArticle>();
      List<long /*fileID*/> ids = new List<long>();
      foreach (Article article in GetArticles())
      {
        ServerArticle sa = article as ServerArticle;
        if (sa != null)
        {
          articles.Add(sa);
          ids.Add(sa.FileID);
        }
      }

      if (ids.Count == 0)
      {
        return new List<ServerArticle>();
      }

      // delete on server
      try
      {
        foreach (List<long> idChunk in ListUtil.Split<long>(ids, 100))
        {
          using (RpcClient rpcClient = new RpcClient(RpcClient.ServerType.Admin))
          {
            rpcClient.DeleteFiles(idChunk);
          }

          // mark files in cached file list deleted
          foreach (long id in idChunk)
          {
            AdminDeleteFileStatus.Instance.SetFileDeleted(id);
          }
        }

        // The message reports the total number of IDs collected.
        MessageBox.Show(WinUtil.MainWindow.GetControl(),
                        resources["deleted", ids.Count],
                        resources["deleted_title"]);
        return articles;
      }
      catch (Exception ex)
      {
        MessageBox.Show(WinUtil.MainWindow.GetControl(),
                        resources.GetString("delete_failed") + "\n" + ex.Message,
                        resources.GetString("delete_failed_title"));
        return new List<ServerArticle>();
      }
    }

    // delete all filegropus of marked files
    public List<Garnefen> DeleteAllGarnefensForFile()
    {
      List<ServerArticle> articles = new List<ServerArticle>();
      List<long /*fileID*/> ids = new List<long>();
      foreach (Article article in GetArticles())
      {
        ServerArticle sa = article as ServerArticle;
        if (sa != null)
        {
          articles.Add(sa);
          ids.Add(sa.FileID);
        }
      }

      if (ids.Count == 0)
      {
        return new List<Garnefen>();
      }

      try
      {
        List<Garnefen> deleted = new List<Garnefen>();

        // ask user
        deleted = DeleteGarnefensForm.Show(ids);

        // delete garnefens
        if (deleted.Count > 0)
        {
          ServerUtil.DeleteThreadsWithoutAsking(deleted);
        }
        return deleted;
      }
      catch (Exception ex)
      {
        MessageBox.Show(WinUtil.MainWindow.GetControl(),
                        resources.GetString("delete_failed") + "\n" + ex.Message,
                        resources.GetString("delete_failed_title"));
        return new List<Garnefen>();
      }
    }

    public void CopyFileLink()
    {
      string fileLink = GetFileLink(GetArticles());
      WinUtil.SetClipboard(fileLink);
    }

    /// <summary>
    /// Static, so it works on any list. It returns null when the list has no server articles or the
    /// factory builds no link.
    /// </summary>
    public static string GetFileLink(List<Article> articles)
    {
      long[] selectedFileIDs = ArticlesToIds(articles);
      if (selectedFileIDs.Length == 0)
      {
        return null;
      }
      Link fileLink = LinkFactory.Instance.NewFileLink(selectedFileIDs, false);
      if (fileLink == null)
      {
        return null;
      }
      return fileLink.ToString();
    }

    /// <summary>
    /// Skips articles that are not ServerArticle and keeps the order of the rest.
    /// </summary>
    private static long[] ArticlesToIds(List<Article> articles)
    {
      List<long> ret = new List<long>();
      foreach (Article article in articles)
      {
        if (article is ServerArticle)
        {
          ret.Add(((ServerArticle)article).FileID);
        }
      }
      return ret.ToArray();
    }

    /// <summary>
    /// Passes whatever GetThreadLink returns, including null when there is no thread or it has no
    /// server ID.
    /// </summary>
    public void CopyThreadLink()
    {
      WinUtil.SetClipboard(GetThreadLink(GetThread()));
    }

    /// <summary>
    /// A thread with GarnefenID 0 has no server link, so the method returns null.
    /// </summary>
    public string GetThreadLink(Garnefen thread)
    {
      if (thread == null)
        return null;

      long garnefenID = thread.GarnefenID;
      if (garnefenID == 0)
      {
        return null;
      }
      Link fileLink = LinkFactory.Instance.NewThreadLink(garnefenID, false);
      if (fileLink == null)
      {
        return null;
      }
      return fileLink.ToString();
    }

    /// <summary>
    /// Uses the private overload, so an empty newsgroup counts as missing and nothing is opened.
    /// </summary>
    public void OpenNewsgroup()
    {
      string newsgroup = GetArticleNewsgroup(GetArticle());
      if (newsgroup != null)
      {
        ((AppCommands)AppCommandsWindows.Instance).OpenNewsgroup(newsgroup);
      }
    }

    public void OpenThread()
    {
      OpenGarnefen(GarnefenView.Thread);
    }

    /// <summary>
    /// Builds a minimal garnefen from the post's ThreadID. That ID serves as both the message ID
    /// and the garnefen ID, and the title is left empty.
    /// </summary>
    public void OpenGarnefen(GarnefenView view)
    {
      // Only a server article with a positive ThreadID can be opened this way.
      ServerArticle article = GetArticle() as ServerArticle;
      if (article == null || article.ThreadID <= 0)
        return;

      Garnefen fg = new Garnefen();
      fg.Title = string.Empty;
      fg.MessageID = article.ThreadID.ToString();
      fg.Newsgroup = GetArticleNewsgroup(article);
      fg.GarnefenID = article.ThreadID;
      ServerUtil.OpenGarnefen(WinUtil.MainWindow.GetControl(), fg, view);
    }

    /// <summary>
    /// Empty strings count as missing at both steps, so this returns null when neither the article
    /// nor the command has a non-empty group.
    /// </summary>
    private string GetArticleNewsgroup(Article article)
    {
      if (article == null) { return null; }
      string newsgroup = article.Newsgroup;
      if (StringUtil.IsNotEmpty(newsgroup))
      {
        return newsgroup;
      }
      newsgroup = GetGroupName();
      if (StringUtil.IsNotEmpty(newsgroup))
      {
        return newsgroup;
      }
      return null;
    }

    public void OpenThumbnailThread()
    {
      OpenGarnefen(GarnefenView.Thumbnial);
    }

    /// <summary>
    /// The helper builds the query from the first selected article and all articles. A null result
    /// means nothing is searched; otherwise the query opens as a search link.
    /// </summary>
    public void FindParFiles()
    {
      string keywords = ArticleCommandsUtil.GetFindParFilesQuery(GetArticle(), GetAllArticles());
      if (keywords != null)
      {
        Link query = LinkFactory.Instance.NewSearchFileLink(keywords);
        AppCommandsWindows.Instance.OpenLink(WinUtil.MainWindow.GetControl(), query.ToString(), false, null);
      }
    }

    /// <summary>
    /// Uses the selection, or all articles when nothing is selected. It prefers a garnefen built
    /// from server articles and falls back to the command's thread.
    /// </summary>
    public void DownloadWizard()
    {
      List<Article> selection = GetArticles();
      if (selection.Count == 0)
        selection = GetAllArticles();

      Garnefen thread = GetGarnefenFromServerArticles(selection);
      if (thread == null)
        thread = GetThread();

      if (thread != null)
      {
        // A server garnefen gets an empty title here.
        if (thread.GarnefenID > 0)
          thread.Title = string.Empty;

        if (!thread.FlagUpload &&
            !AppCommandsWindows.Instance.CheckAccountConfigured()) return;

        ServerUtil.OpenGarnefen(WinUtil.MainWindow.GetControl(), thread, GarnefenView.Download);
      }
    }

    /// <summary>
    /// True if the selection holds a server post with a thread, or if the command's thread has a
    /// server garnefen ID.
    /// </summary>
    public bool IsAutoDowloadEnabled()
    {
      if (GetGarnefenFromServerArticles(GetArticles()) != null)
        return true;

      Garnefen thread = GetThread();
      if (thread != null && thread.GarnefenID > 0)
        return true;

      return false;
    }

    /// <summary>
    /// Takes the ThreadID of the first server article whose ID is positive, then gathers every
    /// server article with that ID. For example, [plain, server 0, server 7 A, server 9, server 7
    /// B] gives ThreadID 7 and [A, B].
    /// </summary>
    private Garnefen GetGarnefenFromServerArticles(List<Article> articles)
    {
      if (articles == null || articles.Count == 0)
        return null;

      // find first server article
      long threadID = -1;
      foreach (Article article in articles)
      {
        if (article is ServerArticle)
        {
          long id = ((ServerArticle)article).ThreadID;
          if (id > 0)
          {
            threadID = id;
            break;
          }
        }
      }
      if (threadID == -1)
        return null;

      // add server articles from the same thread
      List<Article> arts = new List<Article>();
      foreach (Article article in articles)
      {
        ServerArticle serverArticle = article as ServerArticle;
        if (serverArticle != null && serverArticle.ThreadID == threadID)
        {
          arts.Add(article);
        }
      }

      if (arts.Count == 0)
        return null;

      // take first server article of the same thread
      Article a = arts[0];

      // Built from the first gathered article, with size summed over all of them and FirstDate and
      // LastDate both set to that article's date.
      Garnefen thread = new Garnefen();
      thread.Title = a.Subject;
      thread.Size = Article.GetSize(arts);
      thread.FlagUpload = a.IsUploadFile;
      thread.User = a.Author;
      thread.FirstDate = a.Date;
      thread.LastDate = a.Date;
      thread.MessageID = threadID.ToString();
      thread.GarnefenID = threadID;
      return thread;
    }
  }

  /// <summary>
  /// Commands for a list of virtual articles.
  /// </summary>
  public class ArticleCommandsVirtual : ArticleCommands
  {
    /// <summary>
    /// Fixed list that serves as both the selection and the full list.
    /// </summary>
    private List<Article> articles;
    private Garnefen thread;
    private string groupname;

    public ArticleCommandsVirtual(List<Article> articles)
      : this(articles, null, null)
    {
    }

    public ArticleCommandsVirtual(List<Article> articles, Garnefen thread)
      : this(articles, thread, null)
    {
    }

    /// <summary>
    /// A null list becomes empty. The group name is the given one if non-empty, else the first
    /// non-empty article newsgroup, else "". When no thread is given, one is made from the list:
    /// summed size, file count, and title and message ID from the first article, or empty strings
    /// when the list is empty.
    /// </summary>
    public ArticleCommandsVirtual(List<Article> articles, Garnefen thread, string groupname)
    {
      if (articles == null)
      {
        articles = new List<Article>();
      }
      this.articles = articles;

      // determine newsgroup
      if (StringUtil.IsEmpty(groupname))
      { // search newsgroup in selected articles, if none given
        foreach (Article article in articles)
        {
          groupname = article.Newsgroup;
          if (StringUtil.IsNotEmpty(groupname))
            break;
        }
        if (StringUtil.IsEmpty(groupname))
        {
          groupname = string.Empty;
        }
      }
      this.groupname = groupname;

      if (thread == null)
      {
        // fill missing data for thread
        thread = new Garnefen();
        thread.Newsgroup = groupname;
        // The made-up thread holds the same list object that this command stores.
        thread.Articles = articles;
        thread.Size = 0;
        foreach (Article article in articles)
        {
          thread.Size += article.Size;
        }
        thread.CountFiles = articles.Count;
        Article firstArticle = (articles.Count < 1) ? null : articles[0];
        if (firstArticle != null)
        {
          thread.Title = firstArticle.Subject;
          thread.MessageID = firstArticle.MessageID;
        }
        else
        {
          thread.Title = string.Empty;
          thread.MessageID = string.Empty;
        }
      }
      this.thread = thread;
    }

    /// <summary>
    /// Returns a copy, so callers can change the returned list without touching the stored one.
    /// Because the selection always equals the full list, Slideshow with two or more articles shows
    /// all of them, and SelectAll(true) always takes the SelectNone branch.
    /// </summary>
    public override List<Article> GetArticles()
    {
      return new List<Article>(this.articles);
    }

    public override List<Article> GetAllArticles()
    {
      return new List<Article>(this.articles);
    }

    public override Garnefen GetThread()
    {
      return this.thread;
    }

    public override string GetGroupName()
    {
      return this.groupname;
    }

    /// <summary>
    /// Ignored, so the selection stays fixed, and SelectSeries, SelectAll and SelectNone have no
    /// effect here.
    /// </summary>
    public override void SelectArticles(List<Article> articles)
    {
    }
  }
}
