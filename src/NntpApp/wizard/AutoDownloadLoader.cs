/*
 * Builds auto-download tasks on a background thread, from either one article or one or more
 * threads. Each constructor stores its inputs and starts the worker at once; Run shows the busy
 * cursor and sends control to LoadArticle or LoadThread. For threads, the articles are taken from
 * a supplied thread object or fetched over RPC. PAR and PAR2 articles within a size budget are
 * then downloaded, and one task is added per distinct file hash, with .par2 files preferred over
 * .par. When a single thread yields no task, failedStartAction chooses a fallback on the UI
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;
using NntpApp.util;
using NntpApp.nntp.codec;
using NntpApp.nntp.server;
using NntpApp.nntp;
using NntpApp.task;
using NntpApp.nntp.verify;
using NntpApp.nntp.autodl;
using NntpApp.par;
using NntpApp;

namespace NntpApp.wizard
{
    public class AutoDownloadLoader
    {
        bool loadThread;
        Garnefen thread;
        long threadID;
        long[] threadIDs;

        FailedStartAction failedStartAction;

        bool loadArticle;
        string newsgroup;
        string threadName;
        Article article;

        public AutoDownloadLoader(string newsgroup, string threadName, Article article)
        {
            this.loadArticle = true;
            this.newsgroup = newsgroup;
            this.threadName = threadName;
            this.article = article;
            // StartThread comes last so the worker sees every field already assigned.
            StartThread();
        }

        public AutoDownloadLoader(long threadID, FailedStartAction failedStartAction)
        {
            this.loadThread = true;
            this.threadID = threadID;
            this.thread = null;
            this.failedStartAction = failedStartAction;
            StartThread();
        }

        public AutoDownloadLoader(long[] threadIDs, FailedStartAction failedStartAction)
        {
            this.loadThread = true;
            this.threadIDs = threadIDs;
            this.thread = null;
            this.failedStartAction = failedStartAction;
            StartThread();
        }

        /// <summary>
        /// Keeping the thread object lets GetThreadArticles skip the RPC when it already holds
        /// articles, and lets the OpenGarnefen and LoadAllFiles fallbacks use it.
        /// </summary>
        public AutoDownloadLoader(Garnefen thread, FailedStartAction failedStartAction)
        {
            this.loadThread = true;
            this.threadID = thread.GarnefenID;
            this.thread = thread;
            this.failedStartAction = failedStartAction;
            StartThread();
        }

        private void StartThread()
        {
            ThreadUtil.StartThread("AutoDownloadLoader", Run);
        }

        private void Run()
        {
            try
            {
                Program.SetLanguage();
                WinUtil.SetBusy(true);
                // Each constructor sets exactly one of the two flags, so only one branch runs.
                if (loadArticle)
                    LoadArticle();
                else if (loadThread)
                    LoadThread();
            }
            catch (Exception)
            {
            }
            finally
            {
                WinUtil.SetBusy(false);
            }
        }

        private void LoadArticle()
        {
            DoDownload(article, newsgroup);
            // A task is added only when the download left a file on disk; the thread ID is 0
            // unless the article is a ServerArticle.
            string path = article.DownloadFile;
            if (!FileUtil.ExistsFile(path))
                return;
            long threadID = 0;
            ServerArticle sa = article as ServerArticle;
            if (sa != null)
                threadID = sa.ThreadID;
            bool isUpload = article.IsUploadFile;
            if (AutoDownloadManager.Instance.AddTask(path, null, threadID, GetTaskName(threadName, path), isUpload))
                OpenTab();
        }

        private static void OpenTab()
        {
            // Opening the tab touches UI, so it runs on the main thread and this worker waits for
            // it.
            ThreadUtilWindows.RunInMainThreadWait(() => nntp.AppCommandsWindows.Instance.OpenAutoDownloadTab());
        }

        /// <summary>
        /// The article's own newsgroup overrides the argument. The first decode has a null path and
        /// only supplies IsFile and FileName; the second writes to the path built from them.
        /// </summary>
        private void DoDownload(Article article, string newsgroup)
        {
            try
            {
                if (FileUtil.ExistsFile(article.DownloadFile))
                    return;
                ArticleDecoder ad = new ArticleDecoder();
                if (StringUtil.IsNotEmpty(article.Newsgroup))
                    newsgroup = article.Newsgroup;
                if (StringUtil.IsEmpty(newsgroup))
                    return;
                ad.Decode(newsgroup, article, NntpClient.Priority.Background, null);
                if (!ad.IsFile)
                    return;
                string path = NntpUtil.GetDownloadPath(article, newsgroup, ad.FileName, threadName);
                ad.Decode(newsgroup, article, NntpClient.Priority.Background, path);
            }
            catch (Exception)
            {
            }
        }

        private void LoadThread()
        {
            // For a list of IDs the tab opens up front and each ID's result is ignored; for a
            // single ID it opens only on success.
            if (threadIDs != null)
            {
                OpenTab();
                foreach (long threadID in threadIDs)
                    LoadThread(threadID);
            }
            else
            {
                if (LoadThread(threadID))
                    OpenTab();
                else
                {
                    // Info and OpenGarnefen both show the info form unless the user ignored it,
                    // and Invoke runs it on the UI thread.
                    if (failedStartAction == FailedStartAction.Info || failedStartAction == FailedStartAction.OpenGarnefen)
                    {
                        if (!InfoNoParForm.IsIgnored())
                            WinUtil.MainWindow.GetControl().Invoke(new ThreadStart(InfoNoParForm.DoShow));
                    }

                    if (failedStartAction == FailedStartAction.OpenGarnefen && thread != null)
                    {
                        ServerUtil.OpenGarnefen(WinUtil.MainWindow.GetControl(), thread, false, false);
                    }

                    // newsgroup is set only inside LoadThread(long) after articles were found, so
                    // this fallback fires when articles exist but no par task was added.
                    if (failedStartAction == FailedStartAction.LoadAllFiles && StringUtil.IsNotEmpty(newsgroup) && thread != null && thread.Articles != null && thread.Articles.Count > 0)
                        WinUtil.MainWindow.GetControl().Invoke(new StartDownloadDlg(DoStartDownload), newsgroup, thread.MessageID, thread.Title, thread.Articles, false);
                }
            }
        }

        private delegate void StartDownloadDlg(string newsgroup, string threadID, string threadtitle, List<Article> articles, bool force);

        private void DoStartDownload(string newsgroup, string threadID, string threadtitle, List<Article> articles, bool force)
        {
            try
            {
                TaskDownload task = new TaskDownload(newsgroup, threadID, threadtitle, articles, force);
                task.Run();
                nntp.AppCommandsWindows.Instance.OpenQueueTab();
            }
            catch (Exception ex)
            {
                AppEvents.Error(ex);
            }
        }

        private bool LoadThread(long threadID)
        {
            Garnefen outThread;
            List<Article> articles = GetThreadArticles(threadID, out outThread);
            if (articles == null || articles.Count == 0 || outThread == null)
                return false;
            threadName = outThread.Title;
            newsgroup = outThread.Newsgroup;
            bool isUpload = outThread.FlagUpload;
            // Articles are sorted by SortSize and then reversed before the budget check.
            articles.Sort(new Article.SortSize());
            articles.Reverse();
            List<string> pars = new List<string>();
            Map<string, long> threadFor = new Map<string, long>();
            long budget1 = 500000;
            long budget2 = 1500000;
            foreach (Article a in articles)
            {
                if (!VerifyUtil.IsParOrPar2Article(a))
                    continue;
                // Until a par file is kept, a par is skipped only when it exceeds both budget2 and
                // 3 MiB (3,145,728). After that it is skipped when it exceeds budget1. Example: a
                // first par of 2,000,000 is kept and budget1 drops to -1,500,000, so every later
                // par with a positive size is skipped. Both budgets shrink even when the download
                // yields no file.
                if (a.Size > (pars.Count > 0 ? budget1 : budget2) && (pars.Count > 0 || a.Size > 3 * 1024 * 1024))
                    continue;
                budget1 -= a.Size;
                budget2 -= a.Size;
                DoDownload(a, newsgroup);
                string file = a.DownloadFile;
                if (file != null)
                {
                    // Each file keeps its ServerArticle's thread ID, or else the loader's threadID
                    // field.
                    long threadIDR = this.threadID;
                    ServerArticle sa = a as ServerArticle;
                    if (sa != null)
                        threadIDR = sa.ThreadID;
                    pars.Add(file);
                    threadFor[file] = threadIDR;
                }
            }
            // Paths are sorted, so among files with the same hash the name that sorts first gets
            // the task.
            pars.Sort();
            Set<string> hashes = new Set<string>();
            bool valid = false;
            foreach (string file in pars)
            {
                if (!file.ToLower().EndsWith(".par2"))
                    continue;
                if (!hashes.Add(GetParHash(file)))
                    continue;
                valid = true;
                AutoDownloadManager.Instance.AddTask(file, articles, threadFor[file], GetTaskName(threadName, file), isUpload);
            }
            // .par files are tried only when no .par2 task was added; hashes already seen still
            // block duplicates.
            if (!valid)
                foreach (string file in pars)
                {
                    if (!file.ToLower().EndsWith(".par"))
                        continue;
                    if (!hashes.Add(GetParHash(file)))
                        continue;
                    valid = true;
                    AutoDownloadManager.Instance.AddTask(file, articles, threadFor[file], GetTaskName(threadName, file), isUpload);
                }
            return valid;
        }

        private List<Article> GetThreadArticles(long threadID, out Garnefen thread)
        {
            // A supplied thread with at least one article is used without contacting the server.
            if (this.thread != null && this.thread.Articles != null && this.thread.Articles.Count >= 1)
            {
                thread = this.thread;
                return thread.Articles;
            }
            if (threadID == 0)
            {
                thread = null;
                return null;
            }

            thread = null;
            // The RPC is tried up to three times and the first success returns. If all three fail,
            // an empty list and a null thread make the caller return false.
            for (int tryNumber = 0; tryNumber < 3; tryNumber++)
            {
                try
                {
                    using (RpcClient nc = new RpcClient(RpcClient.ServerType.AutoDl))
                        return nc.GetThreadFiles(threadID, out thread, ArticleStatus.Instance);
                }
                catch (Exception)
                {
                }
            }
            thread = null;
            return new List<Article>();
        }

        /// <summary>
        /// Gives "basename - title" when both parts are non-empty, otherwise the one that exists,
        /// otherwise "unnamed".
        /// </summary>
        string GetTaskName(string garnefenName, string parFileName)
        {
            if (StringUtil.IsEmpty(garnefenName))
                garnefenName = null;
            if (parFileName != null)
                parFileName = Par2Util.GetBasename(FileNameUtil.GetFilenameWithoutFolder(parFileName));
            if (StringUtil.IsEmpty(parFileName))
                parFileName = null;
            if (parFileName != null && garnefenName != null)
                return parFileName + " - " + garnefenName;
            if (garnefenName != null)
                return garnefenName;
            if (parFileName != null)
                return parFileName;
            return "unnamed";
        }

        /// <summary>
        /// The hash is used only to drop par files whose content was already queued.
        /// </summary>
        string GetParHash(string parFile)
        {
            return VerifyUtil.GetFileHash(parFile);
        }
    }
}
