/*
 * Builds drag-and-drop data for article tables. When rows are dragged, it takes the group and
 * thread from the commands object. It then resolves each article to its local download path, or to
 * a streaming URL served by the video server when the article has not been downloaded, and hands
 * the result to Windows Forms in a DataObject. If any article has to be streamed, the file-drop
 * format carries a PLS playlist file instead of raw paths. The public CreatePlaylist uses the same
 * URL resolution, and drags of zero articles or more than MAX_DRAG_DROP_COUNT articles are
 * ignored.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using NntpApp.controls;
using NntpApp.nntp.video;
using NntpApp.util;

namespace NntpApp.nntp.audio
{
    public class ArticleDragAndDrop
    {
        /// <summary>
        /// Upper bound on dragged articles, checked in both the table handler and DoDragDrop; for
        /// example, 3001 selected rows produce no drag at all.
        /// </summary>
        const int MAX_DRAG_DROP_COUNT = 3000;
        /// <summary>
        /// Private constructor; the class is used only through its static members.
        /// </summary>
        private ArticleDragAndDrop()
        {
        }


        //#################################################################
        /// <summary>
        /// Creates drag and drop for table
        /// </summary>
        /// <param name="table"></param>
        public static void SetupDragAndDropForTable(Table<Article> table, ArticleCommands cmds)
        {
            table.AllowDrop = true;
            table.DragDropItems +=
                delegate(List<Article> items)
                {
                    // Checking here means the commands object is not queried for group or thread
                    // on a drag that DoDragDrop would reject anyway.
                    if (items.Count == 0 || items.Count > MAX_DRAG_DROP_COUNT)
                    {
                        return;
                    }

                    // prepare data
                    string group = "";
                    // These stay empty strings when cmds is null or has no current thread, and are
                    // passed on as they are to the URL builder.
                    string threadName = "";
                    string threadID = "";
                    if (cmds != null)
                    {
                        group = cmds.GetGroupName();
                        Garnefen thread = cmds.GetThread();
                        if (thread != null)
                        {
                            threadName = thread.Title;
                            threadID = thread.MessageID;
                        }
                    }

                    // The dragged rows pass through GetArticles, which may replace them with the
                    // command object's own article list.
                    DoDragDrop(table, GetArticles(items, cmds), group, threadName, threadID);
                };
        }


        private static List<Article> GetArticles(List<Article> items, ArticleCommands cmds)
        {
            // Builds a new list so the caller's list is left untouched.
            List<Article> articles = new List<Article>();
            foreach (Article item in items)
            {
                if (item is Article)
                {
                    articles.Add(item);
                }
            }
            // Fallback: if no item qualifies, the whole list from cmds is dragged instead of the
            // selection.
            if (articles.Count == 0 && cmds != null)
            {
                articles = cmds.GetArticles();
            }
            return articles;
        }


        /// <summary>
        /// Executes a drag and drop
        /// </summary>
        /// <param name="control"></param>
        /// <param name="articles"></param>
        public static void DoDragDrop(Control control, List<Article> articles, string newsgroup, string threadName, string threadID)
        {
            // The count limit is repeated because this public method can be called directly with
            // any list.
            if (articles.Count == 0 || articles.Count > MAX_DRAG_DROP_COUNT)
            {
                return;
            }

            // exceptions need to be ignored as this method might be called multithreaded
            try
            {
                bool isPlaylist;
                // isPlaylist comes back true as soon as one article lacks a local download and
                // gets a streaming URL.
                List<String> urls = GetURLs(articles, newsgroup, threadName, threadID, out isPlaylist);

                String playlist;
                // A single article uses its path or URL as the text; several articles are written
                // into a PLS playlist, and the temp-file path becomes the text.
                if (articles.Count == 1)
                {
                    playlist = urls[0];
                }
                else
                {
                    playlist = CreatePlaylist(articles, urls, null);
                }

                DataObject data = new DataObject();
                data.SetData(DataFormats.Text, playlist);
                // The same string is also set in the URL format, so drop targets that read links
                // get the same value.
                data.SetData("UniformResourceLocator", playlist);
                if (isPlaylist)
                {
                    // When any entry is streamed, the file drop is a playlist file. For one
                    // article the text holds only the URL, so a playlist is built here; for
                    // several, the playlist path created above is reused.
                    data.SetData(DataFormats.FileDrop, new String[] { articles.Count == 1 ? CreatePlaylist(articles, urls, null) : playlist });
                }
                else
                {
                    // Every article has a local file, so the paths themselves are dropped as
                    // files, in the same order as the articles.
                    data.SetData(DataFormats.FileDrop, urls.ToArray());
                }

                // Starts the drag with all effects allowed; any exception from building the data
                // or dragging is swallowed by the catch below.
                control.DoDragDrop(data, DragDropEffects.All);
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Creates a playlist for the given files
        /// </summary>
        /// <param name="articles"></param>
        /// <param name="filename">can be null</param>
        /// <returns></returns>
        public static String CreatePlaylist(List<Article> articles, string newsgroup, string threadName, string threadID, string filename)
        {
            // exceptions need to be ignored as this method might be called multithreaded
            try
            {
                bool isPlaylist;
                // Same URL resolution as the drag path; the streaming flag is not needed because a
                // playlist is produced either way.
                List<String> urls = GetURLs(articles, newsgroup, threadName, threadID, out isPlaylist);

                // With a null filename the playlist goes to a temp file, and that file's path is
                // returned.
                return CreatePlaylist(articles, urls, filename);
            }
            catch (Exception)
            {
                // if error is thrown -> return %null% -> exception should be ignored as this method might
                // be called multithreaded
                return null;
            }
        }


        //#################################################################
        // internal
        private static List<String> GetURLs(List<Article> articles, string newsgroup, string threadName, string threadID, out bool isPlaylist)
        {
            // A value of 0 means the server has not been started during this call; it is started
            // at most once per call, on the first article without a local file.
            int videoServerPort = 0;
            isPlaylist = false;

            List<string> urls = new List<string>();

            // create missing downloads via streaming servlet
            foreach (var article in articles)
            {
                String url = GetFile(article);
                if (url == null)
                {
                    isPlaylist = true;

                    // start server if needed
                    if (videoServerPort == 0)
                    {
                        VideoServer.Instance.Start();
                        videoServerPort = VideoServer.Instance.GetPort();
                    }

                    // Each streaming URL is built with the full article list passed alongside the
                    // single article.
                    url = FileStreamServlet.Instance.CreateURL(article, newsgroup, threadName, threadID, videoServerPort, null, articles);
                }
                // urls stays index-aligned with articles, which the private CreatePlaylist relies
                // on when it pairs entries.
                urls.Add(url);
            }
            return urls;
        }


        /// <summary>
        /// Returns the local download path, or null when there is none or reading DownloadFile
        /// throws; a null result makes GetURLs stream the article instead.
        /// </summary>
        private static String GetFile(Article article)
        {
            // use file if downloaded
            try
            {
                String file = article.DownloadFile;
                if (file != null)
                {
                    return file;
                }
            }
            catch (Exception)
            {
            }

            return null;
        }


        private static String CreatePlaylist(List<Article> articles, List<string> urls, string filename)
        {
            PLSPlaylistCreator playlist = new PLSPlaylistCreator();

            // Pairs articles[i] with urls[i]; each entry is titled with the article's subject.
            for (int i = 0; i < articles.Count; i++)
            {
                Article article = articles[i];
                String url = urls[i];
                playlist.AddEntry(url, article.Subject);
            }

            // A null filename writes a temp file; otherwise the given path is written and returned
            // unchanged.
            if (filename == null)
            {
                return playlist.GetAsTempFile();
            }
            else
            {
                playlist.SaveToFile(filename);
                return filename;
            }
        }
    }
}
