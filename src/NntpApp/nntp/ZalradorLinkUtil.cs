/*
 * Builds link text for files and threads, and opens the part of the app that a parsed link points
 * to. The Get methods turn server article file IDs or a thread ID into a ZalraDorLink and return
 * its text, or null when there is nothing to link; the Copy methods hand that text to the
 * clipboard. OpenLink checks the text, parses it, and dispatches on the link kind: files, threads,
 * newsgroups, searches, views or account setup. File links fetch articles over RPC on a worker
 * thread and may queue a download. The caller's allowStartDownload flag gates both starting
 * downloads and setting up an account.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NntpApp.nntp.config;
using NntpApp.nntp.server;

namespace NntpApp.nntp
{
    public static class ZalradorLinkUtil
    {
        /// <summary>
        /// Whatever GetFileLink returns is passed to the clipboard as is, including null when no
        /// link could be built.
        /// </summary>
        public static void CopyFileLink(List<Article> articles)
        {
            var s = GetFileLink(articles);
            NntpApp.util.WinUtil.SetClipboard(s);
        }

        public static string GetFileLink(List<Article> articles)
        {
            var fileIDs = GetFileIDs(articles);
            // An empty article list, or one with no ServerArticle in it, ends here with null
            // before any link is built.
            if (fileIDs.Length == 0)
                return null;
            var link = ZalraDorLink.NewFileLink(fileIDs, false);
            if (link == null)
                return null;
            var strLink = link.ToString();
            return strLink;
        }

        public static void CopyThreadLink(Garnefen thread)
        {
            NntpApp.util.WinUtil.SetClipboard(GetThreadLink(thread));
        }

        public static string GetThreadLink(Garnefen thread)
        {
            if (thread == null)
                return null;
            var threadID = thread.GarnefenID;
            // An ID of 0 is treated as no thread, so no link is built for it.
            if (threadID == 0)
                return null;
            var link = ZalraDorLink.NewThreadLink(threadID, false);
            if (link == null)
                return null;
            var strLink = link.ToString();
            return strLink;
        }

        /// <summary>
        /// Keeps only ServerArticle items, in list order, and keeps duplicates. For example,
        /// [ServerArticle with FileID 5, plain Article, ServerArticle with FileID 9] gives [5, 9].
        /// The list itself must not be null.
        /// </summary>
        private static long[] GetFileIDs(List<Article> articles)
        {
            var a = new List<long>();
            foreach (var x in articles)
            {
                if (x is ServerArticle)
                    a.Add(((ServerArticle)x).FileID);
            }
            var ids = a.ToArray();
            return ids;
        }

        /// <summary>
        /// A link counts as valid when ParseLink returns non-null without throwing. Any exception
        /// means invalid, so callers can test arbitrary text.
        /// </summary>
        public static bool IsValidLink(string link)
        {
            if (link == null)
                return false;
            try
            {
                var l = ZalraDorLink.ParseLink(link);
                return l != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool OpenIfValidLink(Control form, string link, bool allowStartDownload)
        {
            if (!IsValidLink(link))
                return false;
            // True is returned once the link parses, even if opening it then does nothing or
            // fails, because OpenLink logs its own errors.
            OpenLink(form, link, allowStartDownload, null);
            return true;
        }

        public static void OpenLink(Control form, string strLink, bool allowStartDownload)
        {
            OpenLink(form, strLink, allowStartDownload, null);
        }
        /// <summary>
        /// The text is parsed twice, once inside IsValidLink and again at the parse below.
        /// </summary>
        public static void OpenLink(Control form, string strLink, bool allowStartDownload, Garnefen garnefen)
        {
            AppLog.Trace("OpenLink", "strLink=");
            if (!IsValidLink(strLink))
                return;
            // Busy is set only after validation, so an invalid link never touches the form. The
            // finally block clears it on every later path, including the early return on a null
            // parse and any exception.
            if (form != null)
                util.WinUtil.SetBusy(form, true);
            try
            {
                var link = ZalraDorLink.ParseLink(strLink);
                if (link == null)
                    return;

                if (link.IsFileLink)
                {
                    // A download starts only when the link asks for it and the caller allows it.
                    OpenFileLink(link.IDs, link.StartDownload && allowStartDownload);
                }
                else if (link.IsThreadLink)
                {
                    // A garnefen passed in by the caller gets the link's thread ID written into
                    // it before it is opened, so the caller sees the change.
                    if (garnefen != null)
                        garnefen.GarnefenID = link.ID;
                    // The link's Thumbnails flag selects the thumbnail view; otherwise the default
                    // view is used.
                    var strView = link.Thumbnails ? GarnefenView.Thumb : GarnefenView.Default;
                    OpenThreadLink(link.ID, link.StartDownload && allowStartDownload, garnefen, strView);
                }
                else if (link.IsNewsgroup)
                {
                    AppCommandsWindows.Instance.OpenNewsgroup(link.Newsgroup);
                }
                else if (link.IsSearchFile)
                {
                    ((NntpApp.forms.SearchForm)AppCommandsWindows.Instance.OpenSearchTab()).SetSearchFile(link.SearchText, link.SearchCategory);
                }
                else if (link.IsSearchThread)
                {
                    ((NntpApp.forms.SearchForm)AppCommandsWindows.Instance.OpenSearchTab()).SetSearchThread(link.SearchText, link.SearchCategory);
                }
                else if (link.IsSearchImage)
                {
                    ((NntpApp.forms.SearchForm)AppCommandsWindows.Instance.OpenSearchTab()).SetSearchImage(link.SearchText);
                }
                else if (link.IsView)
                {
                    OpenLink_View(link);
                }
                else if (link.IsConfigAccount)
                {
                    // Account setup from a link uses the same flag that gates downloads. When it
                    // is false, the link is ignored without notice.
                    if (allowStartDownload)
                        ZalraDor.config.ConfigTabServer.ConfigureNewAccount(link.User, link.Password);
                }
            }
            catch (Exception x)
            {
                // Any exception during dispatch, including a failed cast of the search tab, is
                // logged and swallowed, so callers see no error.
                AppLog.Log(x);
            }
            finally
            {
                if (form != null)
                    util.WinUtil.SetBusy(form, false);
            }
        }

        /// <summary>
        /// Matches the view name by exact, case-sensitive string comparison, and the first match
        /// wins. An unknown name opens nothing.
        /// </summary>
        private static void OpenLink_View(ZalraDorLink link)
        {
            if (link.View == "search")
                AppCommandsWindows.Instance.OpenSearchTab();
            else if (link.View == "newsgroups")
                ZalraDor.nntp.AppCommandsWindowsZalraDor.Instance.OpenGroupListTab();
            else if (link.View == "downloads")
                AppCommandsWindows.Instance.OpenQueueTab();
            else if (link.View == "history")
                AppCommandsWindows.Instance.OpenDownloadHistoryTab();
            else if (link.View == "settings")
                AppCommandsWindows.Instance.ShowConfigForm();
            else if (link.View == "chat")
                AppCommandsWindows.Instance.OpenChatTab();
            else if (link.View == "settings/account")
                AppCommandsWindows.Instance.ShowConfigForm(ConfigTarget.Server);
            else if (link.View == "settings/general")
                AppCommandsWindows.Instance.ShowConfigForm(ConfigTarget.Window);
            else if (link.View == "settings/diagnostics")
                AppCommandsWindows.Instance.ShowConfigForm(ConfigTarget.DataUsage);
            else if (link.View == "settings/download")
                AppCommandsWindows.Instance.ShowConfigForm(ConfigTarget.Download);
            else if (link.View == "settings/newsgroups")
                AppCommandsWindows.Instance.ShowConfigForm(ConfigTarget.Group);
            else if (link.View == "activity")
                AppCommandsWindows.Instance.ShowConfigForm(ConfigTarget.Log);
            else if (link.View == "categories")
                ZalraDor.nntp.AppCommandsWindowsZalraDor.Instance.ManageGroupCategories(null);
            else if (link.View == "autodownload")
                AppCommandsWindows.Instance.OpenAutoDownloadTab();
            else if (link.View == "watch_results")
                AppCommandsWindows.Instance.OpenWatchResults(null, false, false);
            else if (link.View == "watch_results_until_read")
                AppCommandsWindows.Instance.OpenWatchResults(null, true, false);
            else if (link.View == "watch_config")
                AppCommandsWindows.Instance.OpenWatchConfig();
            else if (link.View == "bookmarks")
                AppCommandsWindows.Instance.OpenBookmarkManager();
            else if (link.View == "categories")
                ZalraDor.nntp.AppCommandsWindowsZalraDor.Instance.ManageGroupCategories(null);
            else if (link.View == "search_empty_files")
                ((NntpApp.forms.SearchForm)AppCommandsWindows.Instance.OpenSearchTab()).SetSearchFile("", "");
            else if (link.View == "search_empty_articles")
                ((NntpApp.forms.SearchForm)AppCommandsWindows.Instance.OpenSearchTab()).SetSearchThread("", "");
            else if (link.View == "search_empty_images")
                ((NntpApp.forms.SearchForm)AppCommandsWindows.Instance.OpenSearchTab()).SetSearchImage("");
            else if (link.View == "error_diagnosis")
                AppCommandsWindows.Instance.OpenErrorDiagnosis();
            else if (link.View == "newupload")
            {
                // Missing title or url parameters fall back to empty strings.
                var title = link.ViewParams.Get("title", "");
                var url = link.ViewParams.Get("url", "");
                // A new thread waits for the main thread to run OpenNewUpload, so the caller of
                // OpenLink is not held up while the upload view opens.
                util.ThreadUtil.StartThread("newupload", () => util.ThreadUtilWindows.RunInMainThreadWait(ZalraDor.forms.ZalraDorForm.Instance, () => ZalraDor.nntp.AppCommandsWindowsZalraDor.Instance.OpenNewUpload(title, url)));
            }
            else if (link.View == "upload")
            {
                // The upload tab is queued on the main thread without waiting, so this method
                // returns before the tab opens.
                NntpApp.util.ThreadUtilWindows.RunInMainThreadNoWait(ZalraDor.forms.ZalraDorForm.Instance, OpenUploadTab);
            }
        }

        private static void OpenThreadLink(long threadID, bool startDownload, Garnefen g, GarnefenView strView)
        {
            // With no existing garnefen, one is made from the ID alone: the title is empty and
            // the message ID is the ID as text.
            if (g == null)
            {
                g = new Garnefen();
                g.Title = "";
                g.MessageID = threadID.ToString();
                g.GarnefenID = threadID;
            }
            ZalraDorUtil.OpenGarnefen(ZalraDor.forms.ZalraDorForm.Instance, g, strView, startDownload, false);
        }

        private static void OpenFileLink(long[] fileIDs, bool startDownload)
        {
            // The main window control is captured on the calling thread before the worker starts.
            // It is then used for the busy state and for error display.
            var form = util.WinUtil.MainWindow.GetControl();
            util.ThreadUtil.StartThread("openFileLink", () =>
            {
                try
                {
                    util.WinUtil.SetBusy("Downloading data", form, () =>
                    {
                        List<Article> articles;
                        // The client is disposed as soon as the fetch ends, before any UI work,
                        // even if GetArticles throws.
                        using (var client = new RpcClient(RpcClient.ServerType.DownloadBackground))
                        {
                            articles = client.GetArticles(fileIDs);
                        }
                        // An empty result shows nothing and queues nothing; the busy state still
                        // clears.
                        var hasFiles = articles.Count > 0;
                        if (hasFiles)
                        {
                            // The first returned article supplies the title, the thread message ID
                            // and the newsgroup for the whole set. The cast expects the RPC to
                            // return ServerArticle instances. For example, fetching IDs [5, 9]
                            // builds one thread holding both articles, named after whichever
                            // article comes back first.
                            var a = (ServerArticle)articles[0];
                            var title = a.Subject;
                            var thread = new Garnefen();
                            thread.Title = title;
                            thread.MessageID = a.ThreadID.ToString();
                            thread.Articles = articles;
                            var groupName = a.Newsgroup;
                            bool added;
                            // A download is queued only when ShowThreadFiles sets added to true,
                            // and only when downloads were requested.
                            AppCommandsWindows.Instance.ShowThreadFiles(groupName, thread, title, GarnefenView.Files, out added);
                            if (startDownload)
                            {
                                if (added)
                                {
                                    // The download task is built and run on the main thread, and
                                    // then the queue tab is opened. The worker waits until both
                                    // are done.
                                    util.ThreadUtilWindows.RunInMainThreadWait(() => {
                                        var taskDownload = new NntpApp.task.TaskDownload(groupName, thread.MessageID, title, articles, false);
                                        taskDownload.Run();
                                        AppCommandsWindows.Instance.OpenQueueTab();
                                    });
                                }
                            }
                        }
                    });
                }
                catch (Exception x)
                {
                    // Any failure while fetching or showing the files is reported against the
                    // captured form instead of leaving the worker thread.
                    ZalraDorUtil.Error(form, x);
                }
            });
        }

        /// <summary>
        /// Wraps the upload tab command as a parameterless method so it can be passed to
        /// RunInMainThreadNoWait.
        /// </summary>
        private static void OpenUploadTab()
        {
            ZalraDor.nntp.AppCommandsWindowsZalraDor.Instance.OpenUploadTab();
        }
    }
}
