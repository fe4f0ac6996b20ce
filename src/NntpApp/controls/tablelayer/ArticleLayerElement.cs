/*
 * Decides which control each article row of a table layer shows: a download button, a progress or
 * waiting bar, a show-files button or nothing. It also carries out the matching actions. Running
 * tasks come from TaskManager: _Tasks is seeded with the visible tasks and kept current through
 * the created and finished events, so Dispose must be called to unhook them. Queued automatic
 * downloads come from AutoDownloadManager through two lookup maps, one by message ID and one by
 * thread ID. Both are rebuilt lazily when null or when the shared interval check passes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using NntpApp.nntp;
using NntpApp.task;
using NntpApp.util;
using System.IO;
using NntpApp.nntp.autodl;
using NntpApp.nntp.server;


namespace NntpApp.controls.tablelayer
{
    public class ArticleLayerElement : LayerElement<Article>
    {
        /// <summary>
        /// Maps a message ID to the automatic download task holding that article. GetState,
        /// ShowFiles and CancelDownload read it.
        /// </summary>
        Dictionary<string, DownloadTask> _MessageIdToDownloadTasks;
        private Dictionary<string, DownloadTask> MessageIdToDownloadTasks
        {
            get
            {
                if (_MessageIdToDownloadTasks == null || _DownloadTaskInterval.Check())
                {

                    _MessageIdToDownloadTasks = new Dictionary<string, DownloadTask>();

                    List<DownloadTask> tasks = AutoDownloadManager.Instance.GetTasks();
                    foreach (DownloadTask task in tasks)
                    {
                        List<Article> articles = new List<Article>();
                        if (task.OtherArticles != null)
                            articles.AddRange(task.OtherArticles);

                        if (task.Articles != null)
                            articles.AddRange(task.Articles);

                        // OtherArticles are added before Articles and later writes win. When a
                        // message ID appears in several tasks, the last one in GetTasks order is
                        // kept.
                        foreach (Article article in articles)
                        {
                            // Verification articles and NZB or NFO subjects are left out, so this
                            // map never gives them a waiting bar.
                            if (nntp.verify.VerifyUtil.IsVerifyArticle(article)) continue;
                            if (NntpUtil.IsAnyExtension(article.Subject, NntpUtil.ExtensionNZB)) continue;
                            if (NntpUtil.IsAnyExtension(article.Subject, NntpUtil.ExtensionNFO)) continue;

                            _MessageIdToDownloadTasks[article.MessageID] = task;
                        }
                    }
                }
                return _MessageIdToDownloadTasks;
            }
        }


        Dictionary<long, DownloadTask> _ThreadIdToDownloadTasks;
        public Dictionary<long, DownloadTask> ThreadIdToDownloadTasks
        {
            get
            {
                if (_ThreadIdToDownloadTasks == null || _DownloadTaskInterval.Check())
                {
                    _ThreadIdToDownloadTasks = new Dictionary<long, DownloadTask>();

                    List<DownloadTask> tasks = AutoDownloadManager.Instance.GetTasks();
                    foreach (DownloadTask task in tasks)
                    {
                        // Tasks without a known thread ID (0) are skipped. When several tasks
                        // share one thread, the last one wins.
                        if (task.KnownThreadID == 0) continue;

                        _ThreadIdToDownloadTasks[task.KnownThreadID] = task;
                    }
                }
                return _ThreadIdToDownloadTasks;
            }
        }

        ArticleCommands _ArticleCommands;
        /// <summary>
        /// Running tasks seen by this element. Created events add to it and finished events remove
        /// from it.
        /// </summary>
        List<Task> _Tasks = new List<Task>();
        public List<Task> Tasks { get { return _Tasks; } }
        /// <summary>
        /// A single interval object, built with 500 ms, governs the rebuild of both maps.
        /// </summary>
        EachInterval _DownloadTaskInterval = new EachInterval(new TimeSpan(0, 0, 0, 0, 500));

        public ArticleLayerElement()
        {
            _Tasks.AddRange(TaskManager.Instance.GetVisibleTasks());
            TaskManager.Instance.TaskCreated += new TaskManager.TaskCreatedHandler(TaskManager_TaskCreated);
            TaskManager.Instance.TaskCreatedList += new TaskManager.TaskCreatedListHandler(TaskManager_TaskCreatedList);
            TaskManager.Instance.TaskFinished += new TaskManager.TaskFinishedHandler(TaskManager_TaskFinished);
        }

        public ArticleLayerElement(ArticleCommands ArticleCommands)
            : this()
        {
            _ArticleCommands = ArticleCommands;
        }

        public void Dispose()
        {
            // Removing a newly created delegate works because delegates compare equal when their
            // target and method match.
            TaskManager.Instance.TaskCreated -= new TaskManager.TaskCreatedHandler(TaskManager_TaskCreated);
            TaskManager.Instance.TaskCreatedList -= new TaskManager.TaskCreatedListHandler(TaskManager_TaskCreatedList);
            TaskManager.Instance.TaskFinished -= new TaskManager.TaskFinishedHandler(TaskManager_TaskFinished);
        }

        /// <summary>
        /// Checks run in priority order. An opened article with a download file or a finished
        /// automatic download gets the show-files button. A running task gets a waiting bar when
        /// its progress is negative or it or the whole app is paused, and a progress bar otherwise.
        /// A non-upload article with no configured account gets nothing. An article queued for
        /// automatic download gets a waiting bar. Only the row under the mouse gets the download
        /// button.
        /// </summary>
        protected override State GetState(Article Item)
        {
            if (Item.GetState() == ViewState.Opened)
            {
                if (Item.DownloadFile != null)
                {
                    return State.ShowFilesButton;
                }
                DownloadTask extraTask = GetDownloadTask(Item);
                if (extraTask != null && extraTask.State == DownloadState.Finished)
                {
                    return State.ShowFilesButton;
                }
            }

            Task task = GetTask(Item);
            if (task != null)
            {
                return (task.Progress < 0 || task.Paused || AppEvents.IsPaused ? State.WaitingBar : State.ProgressBar);
            }

            if (Item.IsUploadFile == false)
            {
                if (AppCommandsWindows.Instance.CheckAccountConfigured(false) == false)
                {
                    return State.Nothing;
                }
            }

            if (MessageIdToDownloadTasks.ContainsKey(Item.MessageID))
            {
                return State.WaitingBar;
            }

            if (Table.GetMouseOverItem() != Item)
            {
                return State.Nothing;
            }

            return State.DownloadButton;
        }

        protected override int GetProgress(Article Item)
        {
            Task task = GetTask(Item);
            // Returns 0 when no running task matches the article.
            return (task != null ? task.Progress : 0);
        }

        protected override void DownloadItem(Article Item)
        {
            // Created on first use when the parameterless constructor was used.
            if (_ArticleCommands == null) _ArticleCommands = new ArticleCommands();

            _ArticleCommands.DownloadArticle(Item);
        }

        protected override void ShowFiles(Article Item)
        {
            if (Item.IsDownloaded)
            {
                // A path to an existing file is reduced to its folder. Otherwise the path is
                // opened as it stands.
                string path = Item.DownloadFile;

                if (path != null)
                {
                    FileInfo file = new FileInfo(path);
                    if (file.Exists && file.Directory != null)
                    {
                        path = file.Directory.FullName;
                    }
                }
                else
                {
                    // Without a download file, the output folder of the automatic download task is
                    // used, found by message ID or thread ID.
                    DownloadTask task = GetDownloadTask(Item);
                    if (task != null)
                    {
                        path = task.OutFolder;
                    }
                }

                // Nothing opens for an empty path, or for an article not marked as downloaded.
                if (StringUtil.IsNotEmpty(path))
                {
                    WinUtil.OpenFile(path);
                }
            }
        }

        protected override void CancelDownload(Article Item)
        {
            Task task = GetTask(Item);
            if (task != null)
            {
                // A cancelable task is flagged through Canceled. Otherwise the DownloadTask it
                // carries is cancelled through the app commands.
                if (task.CanBeCanceled)
                {
                    task.Canceled = true;
                }
                else if (!task.CanBeCanceled && task.DownloadTask != null)
                {
                    AppCommandsWindows.Instance.CancelDownloadTask(task.DownloadTask);
                }
            }
            else
            {
                // With no running task, a queued automatic download is looked up by message ID
                // only, not by thread ID.
                Dictionary<string, DownloadTask> tasks = MessageIdToDownloadTasks;
                if (tasks.ContainsKey(Item.MessageID))
                {
                    AppCommandsWindows.Instance.CancelDownloadTask(tasks[Item.MessageID]);
                }
            }
        }

        private Task GetTask(Article Item)
        {
            // Linear scan matching on article ID. The first task in the list wins.
            for (int i = 0; i < _Tasks.Count; i++)
            {
                Task task = _Tasks[i];

                Article article = task.GetArticle();
                if (article != null && article.ID == Item.ID) return task;
            }
            return null;
        }

        private DownloadTask GetDownloadTask(Article Item)
        {
            // The message ID is tried first. The thread ID is used only for ServerArticle items.
            if (MessageIdToDownloadTasks.ContainsKey(Item.MessageID))
            {
                return MessageIdToDownloadTasks[Item.MessageID];
            }

            ServerArticle article = Item as ServerArticle;
            if (article != null && ThreadIdToDownloadTasks.ContainsKey(article.ThreadID))
            {
                return ThreadIdToDownloadTasks[article.ThreadID];
            }

            return null;
        }

        private void TaskManager_TaskCreated(Task Task)
        {
            _Tasks.Add(Task);
        }

        private void TaskManager_TaskCreatedList(List<Task> TaskList)
        {
            _Tasks.AddRange(TaskList);
        }

        private void TaskManager_TaskFinished(Task Task)
        {
            // Remove drops only the first equal entry, and does nothing if the task is not in the
            // list.
            _Tasks.Remove(Task);
        }
    }
}
