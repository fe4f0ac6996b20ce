/*
 * Shows the download queue as a sortable table of tasks, with a toolbar, a context menu and a
 * label giving the count and total size of queued items. Task manager and failed-download events
 * feed tasks in through AddTask, and finishing tasks are taken out again. Cancel, pause, move and
 * sort actions change the table's item list under a lock on the panel and pass matching changes to
 * the download scheduler or the tasks themselves. Failed downloads stay in the table, drawn in
 * dark red, until retried or cancelled. Most redraws go through a delayed refresh so that many
 * progress events do not each repaint the table.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.util;
using NntpApp.task;
using NntpApp.controls;
using NntpApp.nntp;
using NntpApp.nntp.autodl;
using System.Threading;
using NntpApp.nntp.config;
using NntpApp.nntp.verify;

namespace NntpApp.forms
{
    /// <summary>
    /// The table's Items list and failedDownloads are shared with event handlers that may run off
    /// the UI thread, so reads and writes of them happen inside lock (this); the lock is reentrant,
    /// so helpers like IsFailedDownload can be called while it is held.
    /// </summary>
    public class QueuePanel : UserControl,IConfigTargetTab
    {
        /// <summary>
        /// Localized strings for menu items, toolbar labels, column headers and the status and info
        /// texts, all looked up under the "Transferlist Tab" section.
        /// </summary>
        static XResource resources = new XResource("Transferlist Tab");
        private XToolbarItem bCancel;
        private XToolbarItem bCancelAll;
        private XToolbarItem bMoveUp;
        private XToolbarItem bMoveDown;
        private XToolbarItem bPause;
        private TableTask table;
        private Label labelInfo;
        private XToolbar toolbar;
        private ContextMenuStrip ctxMenu;
        private ToolStripMenuItem miTryAgain;
        private ToolStripMenuItem miCancel;
        private ToolStripMenuItem miCancelAll;
        private ToolStripMenuItem miPausePar;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem miPrioUp;
        private ToolStripMenuItem miPrioDown;
        private ToolStripMenuItem miPause;
        private IContainer components;
        /// <summary>
        /// Tasks currently shown as failed; membership changes the icon, title colour, status text
        /// and newsgroup column, and enables the retry menu item.
        /// </summary>
        private Set<Task> failedDownloads = new Set<Task>();
        /// <summary>
        /// Wraps RefreshTable with a 300 value passed to DelayedTask; handlers call Run on it
        /// instead of refreshing the table directly.
        /// </summary>
        private DelayedTask DelayedRefresh;
        /// <summary>
        /// Column key of the current user sort, or null when the table shows queue order;
        /// SetNotSorted clears it whenever the order is changed by hand.
        /// </summary>
        private string sort = null;
        private bool sortDown = true;
        public QueuePanel()
        {
            try
            {
                InitializeComponent();
                InitTable();
                // Created after InitTable but before any task events are registered in
                // QueuePanel_Load, so handlers can always call DelayedRefresh.Run.
                DelayedRefresh = new DelayedTask(300, new ThreadStart(RefreshTable));
                InitToolbar();

                WinUtil.Translate(resources, miTryAgain, "miTryAgain");
                WinUtil.Translate(resources, miCancel, "miCancel");
                WinUtil.Translate(resources, miCancelAll, "miCancelAll");
                WinUtil.Translate(resources, miPausePar, "miPausePar");
                WinUtil.Translate(resources, miPrioUp, "miPrioUp");
                WinUtil.Translate(resources, miPrioDown, "miPrioDown");
                WinUtil.Translate(resources, miPause, "miPause");

                InitContextMenu();
                WinUtil.InitColors(this);
            }
            catch (Exception e) { AppLog.Log("QueuePanel", e); }
        }
        void InitContextMenu()
        {
            miTryAgain.Image = Images.MediaPlay;
            miCancel.Image = Images.DocumentDelete;
            miCancelAll.Image = Images.Delete;
            miPausePar.Image = Images.PAR;
            miPrioUp.Image = Images.ArrowUpGreen;
            miPrioDown.Image = Images.ArrowDownGreen;
            miPause.Image = Images.Pause;
        }
        void InitToolbar()
        {
            bCancel = toolbar.AddItem("bCancel", resources, resources["bCancel"], Images.DocumentDelete, new EventHandler(buttonCancel_Click));
            bCancelAll = toolbar.AddItem("bCancelAll", resources, resources["bCancelAll"], Images.Delete, new EventHandler(buttonCancelAll_Click));

            bMoveUp = toolbar.AddItem("bMoveUp", resources, resources["bMoveUp"], Images.ArrowUpGreen, new EventHandler(buttonMoveUp_Click));
            bMoveUp.BeginGroup = true;
            bMoveUp.Enabled = false;
            bMoveDown = toolbar.AddItem("bMoveDown", resources, resources["bMoveDown"], Images.ArrowDownGreen, new EventHandler(buttonMoveDown_Click));
            bMoveDown.Enabled = false;

            bPause = toolbar.AddItem("bPause", resources, resources["bPause"], Images.MediaPause, new EventHandler(buttonPause_Click));
            GraphicsUtil.InitDefaultToolbar(toolbar);
        }
        /// <summary>
        /// The column keys "queue", "size", "date" and "newsgroup" are the names table_Sort matches
        /// to pick a comparer, so renaming a key here stops sorting on that column.
        /// </summary>
        void InitTable()
        {
            Table<Task>.Column c;
            // Add columns
            c = table.AddColumn("icon", string.Empty, 20);
            c.AddImage(colIcon, 20);
            c.CanSort = false;
            c.CanResize = false;

            c = table.AddColumn("queue", "Filename", 400);
            c.AddTextStyle(colTitle);

            c = table.AddColumn("status", "Status", 100);
            c.AddTextStyle(colStatus);
            c.CanSort = false;

            c = table.AddSizeColumn("size", "Size", colSize, 50);
            c = table.AddDateColumn("date", "Date", colDate, 70);
            c = table.AddColumn("newsgroup", "Newsgroup", 200);
            c.AddTextStyle(colNewsgroup);

            table.Localize(resources);
            // Loads saved column settings under the "QueuePanel" key after localizing, so stored
            // widths or order apply to the translated columns.
            table.LoadConfig("QueuePanel");
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }
        bool IsFailedDownload(Task task)
        {
            lock (this)
            {
                return task != null && failedDownloads.Contains(task);
            }
        }
        /// <summary>
        /// Only TaskDownload instances in the failed set are retried; the task leaves both the set
        /// and the table before RetryDownload runs, so it must come back through the normal task
        /// events to be shown again.
        /// </summary>
        void RetryFailedDownload(Task task)
        {
            lock(this)
            try
            {
                if (IsFailedDownload(task) && task is TaskDownload)
                {
                    failedDownloads.Remove(task);
                    table.Items.Remove(task);
                    ((TaskDownload)task).RetryDownload();
                }
            } 
            catch (Exception e) { AppLog.Log("RetryFailedDownload", e); }
            UpdateInfo();
        }
        void OnTaskCreated(Task task)
        {
            AddTask(task, true,false);
            UpdateInfo();
        }
        /// <summary>
        /// Adds tasks without a refresh each, then does one RefreshTable and one UpdateInfo for the
        /// whole batch.
        /// </summary>
        void OnTaskCreatedList(List<Task> taskList)
        {
            foreach (Task t in taskList)
            {
                AddTask(t, false, false);
            }
            RefreshTable();
            UpdateInfo();
        }
        /// <summary>
        /// Failed downloads are added with isFailed true, so they stay listed as errors rather than
        /// disappearing from the queue.
        /// </summary>
        void OnDownloadFailed(TaskDownload task)
        {
            if (task != null)
                AddTask(task, true, true);
            UpdateInfo();
        }
        /// <summary>
        /// Tasks with a null QueueText are never shown. Adding a task drops any user sort,
        /// subscribes to its progress events, and either marks or unmarks it as failed, so a task
        /// re-added after a retry loses its error state.
        /// </summary>
        void AddTask(Task task, bool updateGUI, bool isFailed)
        {
            if (task == null || task.QueueText == null) return;
            try
            {
                SetNotSorted();
                lock (this)
                {
                    table.Items.Add(task);
                    task.ProgressChanged += new Task.ProgressChangedHandler(task_ProgressChanged);
                    if (isFailed)
                        failedDownloads.Add(task);
                    else
                        failedDownloads.Remove(task);
                }   
                if (updateGUI)
                {
                    DelayedRefresh.Run();
                }
                UpdateInfo();
            }
            catch (Exception ex)
            {
                AppLog.Log("Add download task", ex);
            }
        }
        /// <summary>
        /// Resets the remembered sort and clears the table's sort marker, so a manual reorder or a
        /// new item is not shown under a stale column sort.
        /// </summary>
        void SetNotSorted()
        {
            if (sort != null)
            {
                sort = null;
                sortDown = true;
                table.SetSort(null, false);
            }
        }
        /// <summary>
        /// Does nothing once the control is disposed or the app is closing; otherwise Invoke runs
        /// _RefreshTable on the UI thread when called from another thread.
        /// </summary>
        void RefreshTable()
        {
            try{
            if ((!IsDisposed) && (!AppEvents.ClosingApp))
            {
                if (InvokeRequired)
                {
                    Invoke(new ThreadStart(_RefreshTable));
                }
                else
                {
                    _RefreshTable();
                }
            }
        }catch(Exception e){AppLog.Log(e);}
        }
        /// <summary>
        /// Exceptions from drawing are swallowed here so that a refresh during teardown does not
        /// surface as an error.
        /// </summary>
        void _RefreshTable()
        {
            try
            {
                table.Refresh();
                CheckButtons();
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Takes a snapshot of the selection before removing the task and applies it again
        /// afterwards, so finishing one task keeps the user's selection on the others.
        /// </summary>
        public void OnTaskFinished(Task task)
        {
            if (task.QueueText == null) return;
            lock (this)
            {
                List<Task> selected = table.GetSelectedItems();
                table.Items.Remove(task);
                table.SetNoFocus();
                if (selected.Count > 0)
                    table.SetSelection(selected);
            }
            DelayedRefresh.Run();

            UpdateInfo();
        }
        XTextStyle colTitle(Task task)
        {
            XTextStyle style = new XTextStyle(task.QueueText);
            if (IsFailedDownload(task))
                style.Color = XColor.DarkRed;
            return style;
        }
        /// <summary>
        /// Sizes of zero or less are shown as "-" rather than a formatted size.
        /// </summary>
        XTextStyle colSize(Task task)
        {
            long size = task.Size;
            if (size <= 0)
                return new XTextStyle("-");
            return NntpUtil.FormatSizeStyle(size);
        }
        /// <summary>
        /// For failed downloads this column shows the download's error text in dark red instead of
        /// the newsgroup; the cast holds because only OnDownloadFailed marks tasks as failed and it
        /// passes a TaskDownload.
        /// </summary>
        XTextStyle colNewsgroup(Task task)
        {
            if (IsFailedDownload(task))
            {
                XTextStyle s = new XTextStyle(((TaskDownload)task).Error);
                s.Color = XColor.DarkRed;
                return s;
            }
            string ng = task.Newsgroup;
            if (ng == null)
                return new XTextStyle(string.Empty);
            return NntpUtil.FormatNewsgroup(ng);
        }
        /// <summary>
        /// DateTime.MinValue marks a task with no date and is shown as "-".
        /// </summary>
        string colDate(Task task)
        {
            DateTime date = task.Date;
            if (date == DateTime.MinValue)
                return "-";
            return NntpUtil.FormatDate(date);
        }
        /// <summary>
        /// The checks run in priority order: failed, then paused (the task or the whole app), then
        /// a known percentage, then not yet started, else active. For example a task with Progress
        /// -1 and DateStarted still MinValue shows the wait text with an empty progress bar.
        /// </summary>
        XTextStyle colStatus(Task task)
        {
            XTextStyle s = new XTextStyle();
            if (IsFailedDownload(task))
            {
                s.Text = resources["status_error"];
                s.Color = XColor.DarkRed;
            }
            else if (task.Paused || AppEvents.IsPaused)
                s.Text = resources["status_paused"];
            else if (task.Progress >= 0)
            {
                s.Text = task.Progress + "%";
                s.Progress = task.Progress;
            }
            else if (task.DateStarted == DateTime.MinValue)
            {
                s.Progress = 0;
                s.Text = resources["status_wait"];
            }
            else
                s.Text = resources["status_active"];
            return s;
        }

        /// <summary>
        /// Uses the same failed and paused order as colStatus, so the icon and status text always
        /// agree.
        /// </summary>
        Image colIcon(Task task)
        {
            if (IsFailedDownload(task))
                return Images.Incomplete;
            else if (task.Paused || AppEvents.IsPaused)
                return Images.PauseSmall;
            return Images.Get( task.GetIcon());
        }

        void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.table = new NntpApp.controls.TableTask();
            this.ctxMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.miTryAgain = new System.Windows.Forms.ToolStripMenuItem();
            this.miCancel = new System.Windows.Forms.ToolStripMenuItem();
            this.miCancelAll = new System.Windows.Forms.ToolStripMenuItem();
            this.miPausePar = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.miPrioUp = new System.Windows.Forms.ToolStripMenuItem();
            this.miPrioDown = new System.Windows.Forms.ToolStripMenuItem();
            this.miPause = new System.Windows.Forms.ToolStripMenuItem();
            this.labelInfo = new System.Windows.Forms.Label();
            this.toolbar = new NntpApp.controls.XToolbar();
            this.ctxMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // table
            // 
            this.table.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.table.BackColor = System.Drawing.SystemColors.Control;
            this.table.CanChangeSelection = true;
            this.table.ContextMenuStrip = this.ctxMenu;
            this.table.Font = new System.Drawing.Font("Arial", 8.25F);
            this.table.HeaderHeight = 18;
            this.table.ItemHeight = 16;
            this.table.Location = new System.Drawing.Point(8, 36);
            this.table.Name = "table";
            this.table.ScrollBarAlwaysVisible = false;
            this.table.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.table.Size = new System.Drawing.Size(852, 384);
            this.table.TabIndex = 0;
            this.table.SelectionChanged += new NntpApp.controls.Table<NntpApp.task.Task>.SelectionChangedHandler(this.table_SelectionChanged);
            this.table.Sort += new NntpApp.controls.Table<Task>.SortEventHandler(this.table_Sort);
            this.table.KeyDown += new System.Windows.Forms.KeyEventHandler(this.table_KeyDown);
            this.table.DoubleClickItem += new NntpApp.controls.Table<NntpApp.task.Task>.ClickItemHandler(this.table_DoubleClickItem);
            // 
            // ctxMenu
            // 
            this.ctxMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miTryAgain,
            this.miCancel,
            this.miCancelAll,
            this.miPausePar,
            this.toolStripMenuItem1,
            this.miPrioUp,
            this.miPrioDown,
            this.miPause});
            this.ctxMenu.Name = "ctxMenu";
            this.ctxMenu.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.ctxMenu.Size = new System.Drawing.Size(176, 186);
            this.ctxMenu.Opened += new System.EventHandler(this.ctxMenu_Opened);
            this.ctxMenu.Opening += new System.ComponentModel.CancelEventHandler(this.ctxMenu_Opening);
            // 
            // miTryAgain
            // 
            this.miTryAgain.Name = "miTryAgain";
            this.miTryAgain.Size = new System.Drawing.Size(175, 22);
            this.miTryAgain.Text = "Retry Download";
            this.miTryAgain.Click += new System.EventHandler(this.miTryAgain_Click);
            // 
            // miCancel
            // 
            this.miCancel.Name = "miCancel";
            this.miCancel.Size = new System.Drawing.Size(175, 22);
            this.miCancel.Text = "Cancel Download";
            this.miCancel.Click += new System.EventHandler(this.miCancel_Click);
            // 
            // miCancelAll
            // 
            this.miCancelAll.Name = "miCancelAll";
            this.miCancelAll.Size = new System.Drawing.Size(175, 22);
            this.miCancelAll.Text = "Cancel All Downloads";
            this.miCancelAll.Click += new System.EventHandler(this.miCancelAll_Click);
            // 
            // miPausePar
            // 
            this.miPausePar.Name = "miPausePar";
            this.miPausePar.Size = new System.Drawing.Size(175, 22);
            this.miPausePar.Text = "Pause PAR Files";
            this.miPausePar.Click += new System.EventHandler(this.miPausePar_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(172, 6);
            // 
            // miPrioUp
            // 
            this.miPrioUp.Name = "miPrioUp";
            this.miPrioUp.Size = new System.Drawing.Size(175, 22);
            this.miPrioUp.Text = "Download Now";
            this.miPrioUp.Click += new System.EventHandler(this.miPrioUp_Click);
            // 
            // miPrioDown
            // 
            this.miPrioDown.Name = "miPrioDown";
            this.miPrioDown.Size = new System.Drawing.Size(175, 22);
            this.miPrioDown.Text = "Download Later";
            this.miPrioDown.Click += new System.EventHandler(this.miPrioDown_Click);
            // 
            // miPause
            // 
            this.miPause.Name = "miPause";
            this.miPause.Size = new System.Drawing.Size(175, 22);
            this.miPause.Text = "Pause";
            this.miPause.Click += new System.EventHandler(this.miPause_Click);
            // 
            // labelInfo
            // 
            this.labelInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.labelInfo.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelInfo.Location = new System.Drawing.Point(692, 8);
            this.labelInfo.Name = "labelInfo";
            this.labelInfo.Size = new System.Drawing.Size(160, 24);
            this.labelInfo.TabIndex = 5;
            this.labelInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // toolbar
            // 
            this.toolbar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.toolbar.BoundsSpacing = 2;
            this.toolbar.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toolbar.ItemSpacing = 10;
            this.toolbar.Location = new System.Drawing.Point(0, 0);
            this.toolbar.MarginBottom = 5;
            this.toolbar.MarginLeft = 10;
            this.toolbar.MarginRight = 10;
            this.toolbar.MarginTop = 5;
            this.toolbar.Name = "toolbar";
            this.toolbar.Size = new System.Drawing.Size(868, 36);
            this.toolbar.TabIndex = 6;
            // 
            // QueuePanel
            // 
            this.Controls.Add(this.toolbar);
            this.Controls.Add(this.labelInfo);
            this.Controls.Add(this.table);
            this.Name = "QueuePanel";
            this.Size = new System.Drawing.Size(868, 432);
            this.Load += new System.EventHandler(this.QueuePanel_Load);
            this.ctxMenu.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private void miCancel_Click(object sender, EventArgs e)
        {
            DoCancelSelected();
        }

        private void miCancelAll_Click(object sender, EventArgs e)
        {
            DoCancelAll();
        }
        /// <summary>
        /// Tasks that cannot be cancelled directly stay in the table, and the DownloadTask behind
        /// them is cancelled through AppCommandsWindows; the set makes sure each shared
        /// DownloadTask is cancelled once even when several rows point to it. Cancellable tasks are
        /// only flagged Canceled and dropped from the new list.
        /// </summary>
        void DoCancelAll()
        {
            lock (this)
            {
                List<Task> newlist = new List<Task>();
                Set<DownloadTask> tasks = new Set<DownloadTask>();
                foreach (Task task in table.Items)
                {
                    if (!task.CanBeCanceled)
                    {
                        if (task.DownloadTask != null)
                            if (tasks.Add(task.DownloadTask))
                                AppCommandsWindows.Instance.CancelDownloadTask(task.DownloadTask);
                        newlist.Add(task);
                    }
                    else
                    {
                        task.Canceled = true;
                    }
                }
                // The table's list is replaced in one step, after which the view scrolls to the
                // top and clears the selection, since the old indices no longer fit.
                table.Items = newlist;
                table.ScrollTo(0);
                table.SetNoSelection();
            }
            DelayedRefresh.Run();
            UpdateInfo();
        }
        /// <summary>
        /// Follows the same split as DoCancelAll but for the selection only: a cancellable task is
        /// flagged and removed at once, while for the others only their DownloadTask is cancelled
        /// and the rows stay.
        /// </summary>
        void DoCancelSelected()
        {
            lock (this)
            {
                Set<DownloadTask> tasks = new Set<DownloadTask>();
                foreach (Task task in table.GetSelectedItems())
                {
                    if (!task.CanBeCanceled)
                    {
                        if (task.DownloadTask != null)
                            if (tasks.Add(task.DownloadTask))
                                AppCommandsWindows.Instance.CancelDownloadTask(task.DownloadTask);
                    }
                    else
                    {
                        task.Canceled = true;
                        table.Items.Remove(task);
                    }
                }
            }
            table.SetNoSelection();
            table.Refresh();
            table.ItemsUpdated();
            UpdateInfo();
        }

        private void table_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
                DoCancelSelected();
            if (e.KeyCode == Keys.A && e.Control)
                DoSelectAll();
        }
        void DoSelectAll()
        {
            table.SelectAll();
        }

        void task_ProgressChanged(Task task)
        {
            DelayedRefresh.Run();
        }

        private void table_SelectionChanged(List<Task> selectedItems)
        {            
            CheckButtons();
        }
        /// <summary>
        /// The move and pause buttons need a selection; cancel-all needs only a non-empty table.
        /// </summary>
        void CheckButtons()
        {
            List<Task> selected;
            lock (this)
                selected = table.GetSelectedItems();
            bCancel.Enabled = selected.Count > 0;
            bCancelAll.Enabled = table.Items.Count > 0;
            bMoveUp.Enabled = selected.Count > 0;
            bMoveDown.Enabled = selected.Count > 0;
            bPause.Enabled = selected.Count > 0;
            toolbar.Invalidate();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            DoCancelSelected();
        }

        private void buttonCancelAll_Click(object sender, EventArgs e)
        {
            DoCancelAll();
        }

        private void buttonPause_Click(object sender, EventArgs e)
        {
            DoPause();
        }

        private void buttonMoveUp_Click(object sender, EventArgs e)
        {
            DoMoveTasks(true);
        }

        private void buttonMoveDown_Click(object sender, EventArgs e)
        {
            DoMoveTasks(false);
        }
        /// <summary>
        /// Works as a toggle: if any selected pausable task is running, all pausable selected tasks
        /// are paused; only when every one is already paused are they all resumed. With selected
        /// tasks A paused and B running, pause becomes false and both end up paused. The scheduler
        /// is notified afterwards so it can react to the new pause states.
        /// </summary>
        public void DoPause()
        {
            lock (this)
            {
                AppLog.Trace("app", "pausing items...");
                List<Task> selected = table.GetSelectedItems();
                bool pause = true;
                foreach (Task task in selected)
                {
                    if (task.CanBePaused && !task.Paused)
                    {
                        pause = false; break;
                    }
                }
                foreach (Task task in selected)
                {
                    AppLog.Trace("app", "pausing item:" + task.QueueText);
                    if (task.CanBePaused)
                        task.Paused = !pause;
                    else
                        AppLog.Trace("app", " item cannot be paused.");
                }
            }
            TaskDownloadScheduler.Instance.Notify();
            table.Refresh();
        }

        private void miPrioUp_Click(object sender, EventArgs e)
        {
            DoMoveTasks(true);
        }

        private void miPrioDown_Click(object sender, EventArgs e)
        {
            DoMoveTasks(false);
        }
        /// <summary>
        /// Selected tasks are taken out, sorted by queue text, and put back as a block at the top
        /// or bottom; the scheduler gets the same list so its order matches the table. For example
        /// items [A,B,C,D] with D and B selected, moved up, give [B,D,A,C].
        /// </summary>
        void DoMoveTasks(bool up)
        {
            // Drops any column sort first, because a manual move would otherwise be hidden or
            // undone by the sort view.
            SetNotSorted();
            List<Task> selected = table.GetSelectedItems();
            if (selected.Count == 0)
                return;
            lock (this)
            {
                foreach (Task t in selected)
                    table.Items.Remove(t);
                selected.Sort(new Task.SortQueueText());
                if (up)
                    table.Items.InsertRange(0, selected);
                else
                    table.Items.AddRange(selected);

                TaskDownloadScheduler.Instance.MoveTasks(selected, up);
            }
            table.SetNoSelection();
            table.SetSelection(selected);
            table.Refresh();
        }

        private void miPause_Click(object sender, EventArgs e)
        {
            DoPause();
        }

        /// <summary>
        /// Pauses every running, pausable TaskDownload whose article is a PAR or PAR2 file larger
        /// than 0x1000 * 25 = 102400 bytes; smaller PAR articles are left to download.
        /// </summary>
        private void miPausePar_Click(object sender, EventArgs e)
        {
            lock (this)
                foreach (Task task in table.Items)
                {
                    if (!task.CanBePaused || task.Paused)
                        continue;
                    if (task is TaskDownload)
                    {
                        Article art = ((TaskDownload)task).GetArticle();
                        if (art != null)
                        {
                            if (VerifyUtil.IsParOrPar2Article(art))
                                if (art.Size > 0x1000 * 25)
                                    task.Paused = true;
                        }
                    }
                }
        }

        #region IConfigTargetTab Members

        public ConfigTarget GetConfigTarget()
        {
            return ConfigTarget.Download;
        }

        #endregion

        /// <summary>
        /// A column with no comparer (for example "status" or "icon") leaves the list unchanged
        /// apart from remembering the sort. Otherwise the scheduler sorts its own tasks, and the
        /// list is rebuilt with the tasks the scheduler did not return first, in their old order,
        /// followed by the scheduler's sorted tasks.
        /// </summary>
        private void table_Sort(List<Task> list, string column, bool down)
        {
            lock (this)
            {
                this.sort = column;
                this.sortDown = down;
            }
            IComparer<Task> comparer = null;
            // The direction flag from the table header is passed straight to the scheduler's Sort.
            bool order = down;
            if (column == "size")
                comparer = new Task.SortSize();
            else if (column == "date")
                comparer = new Task.SortDate();
            else if (column == "author")
                comparer = new Task.SortAuthor();
            else if (column == "newsgroup")
                comparer = new Task.SortNewsgroup();
            else if (column == "queue")
                comparer = new Task.SortName();
            if (comparer != null)
            {
                // sort scheduled items
                List<Task> sorted = TaskDownloadScheduler.Instance.Sort(comparer, order);
                lock (this)
                {
                    // A set makes the membership test fast when splitting the displayed list into
                    // scheduled and unscheduled tasks.
                    Set<Task> unsortedTasks = new Set<Task>(sorted);
                    List<Task> newList = new List<Task>();
                    foreach (Task task in list)
                        if (!unsortedTasks.Contains(task))
                            newList.Add(task);

                    newList.AddRange(sorted);

                    // The list is filled in place because the table passes its own list to this
                    // handler.
                    list.Clear();
                    list.AddRange(newList);
                }
            }
        }

        /// <summary>
        /// BeginInvoke runs the move after the double-click handling has returned, so the table's
        /// selection update is finished before the selected tasks are moved.
        /// </summary>
        private void table_DoubleClickItem(Task task, int index, string column)
        {
            // move tasks to top of queue
            base.BeginInvoke(new ThreadStart(DoMoveTasksUp));
        }
        void DoMoveTasksUp()
        {
            DoMoveTasks(true);
        }

        /// <summary>
        /// Takes the selection once under the lock; each failed item is retried and removed from
        /// the table, then a delayed refresh redraws the rest.
        /// </summary>
        private void miTryAgain_Click(object sender, EventArgs e)
        {
            lock (this)
            {
                List<Task> selected = table.GetSelectedItems();
                foreach (Task task in selected)
                    if (IsFailedDownload(task))
                        RetryFailedDownload(task);
            }
            DelayedRefresh.Run();
        }

        /// <summary>
        /// Routes _UpdateInfo through ThreadUtilWindows.RunInMainThreadWait, because this is
        /// reached both from UI handlers and from task manager events.
        /// </summary>
        void UpdateInfo()
        {
            try
            {
                ThreadUtilWindows.RunInMainThreadWait(new ThreadStart(_UpdateInfo));
            }
            catch (Exception e)
            {
                AppLog.Log(e);
            }
        }
        /// <summary>
        /// Only tasks with a positive size are counted and summed, so for sizes 10, 0 and 20 the
        /// label shows two items and 30 bytes formatted; "info_multi" is used for more than one
        /// item, and the label is blank when none count.
        /// </summary>
        void _UpdateInfo()
        {
            try
            {
                int count = 0;
                long size = 0;
                lock (this)
                {
                    foreach (Task task in table.Items)
                    {
                        if (task.Size > 0)
                        {
                            count++;
                            size += task.Size;
                        }
                    }
                }
                if (count == 0)
                    labelInfo.Text = string.Empty;
                else
                    labelInfo.Text = string.Format(resources[count <= 1 ? "info" : "info_multi"], count.ToString(), NntpUtil.FormatSize(size));
            }
            catch (Exception e)
            {
                AppLog.Log("UpdateInfo", e);
            }
        }

        /// <summary>
        /// Item-specific entries need a selection, retry needs at least one failed item selected,
        /// and the whole menu is suppressed when the table is empty.
        /// </summary>
        private void ctxMenu_Opening(object sender, CancelEventArgs e)
        {
            List<Task> selected;
            bool failedSelected = false;
            bool downloads = false;
            lock (this)
            {
                if (table.Items.Count > 0)
                    downloads = true;
                // Copies the selection so the counts below are taken from a fixed list after the
                // lock is released.
                selected = new List<Task>(table.GetSelectedItems());
                foreach (Task task in selected)
                {
                    if (IsFailedDownload(task))
                        failedSelected = true;
                }
            }
            int count = selected.Count;
            miCancel.Visible = count > 0;
            miPause.Visible = count > 0;
            miPrioDown.Visible = count > 0;
            miPrioUp.Visible = count > 0;
            miTryAgain.Visible = failedSelected;
            miPausePar.Visible = downloads;
            miCancelAll.Visible = downloads;
            if (!downloads)
                e.Cancel = true;
        }

        /// <summary>
        /// Hidden items can leave separators at odd places, so they are tidied each time the menu
        /// has opened.
        /// </summary>
        private void ctxMenu_Opened(object sender, EventArgs e)
        {
            WinUtil.FixContextMenuSeperators(ctxMenu);
        }

        /// <summary>
        /// Existing visible tasks are loaded after the event handlers are registered, so a task
        /// created in between is not missed; it may be passed to AddTask a second time.
        /// </summary>
        private void QueuePanel_Load(object sender, EventArgs e)
        {
            // Register events after everything is loaded
            TaskManager.Instance.TaskCreated += new TaskManager.TaskCreatedHandler(OnTaskCreated);
            TaskManager.Instance.TaskCreatedList += new TaskManager.TaskCreatedListHandler(OnTaskCreatedList);
            TaskManager.Instance.TaskFinished += new TaskManager.TaskFinishedHandler(OnTaskFinished);
            AppEvents.FailedDownload += new FailedDownloadHandler(OnDownloadFailed);
            // Sets the initial button states while the table is still empty, before the existing
            // tasks are added.
            CheckButtons();
            List<Task> tasklist = TaskManager.Instance.GetVisibleTasks();
            lock (this)
                OnTaskCreatedList(tasklist);
        }

    }
}
