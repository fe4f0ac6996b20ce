/*
 * Shows the download queue as a table of Task rows with a toolbar, a context menu and a size
 * summary label, and lets the user cancel, pause, reorder and retry entries. Rows arrive through
 * TaskManager and AppEvents subscriptions made in the Load handler, and leave through
 * OnTaskFinished or user commands. Tasks reported through AppEvents.FailedDownload are also
 * recorded in m_taskList, which drives the red error styling and the retry command. Most reads and
 * writes of the table and that set happen under lock(this), and RefreshCallback and
 * OnScheduleChanged move their work onto the control's thread with Invoke when called from
 * elsewhere. Reorder and pause commands are passed on to TaskDownloadScheduler.Instance.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using NntpApp.controls;
using NntpApp.nntp;
using NntpApp.nntp.autodl;
using NntpApp.nntp.config;
using NntpApp.task;
using NntpApp.util;
using NntpApp.forms;

namespace NntpApp.forms
{
    public class QueuePanel : UserControl, IConfigTargetTab
    {
        /// <summary>
        /// Built in the constructor with 300 and RefreshCallback. Run is called after each change
        /// that needs a redraw (new task, progress, finish, cancel), so the table and toolbar are
        /// refreshed through that callback rather than inline.
        /// </summary>
        private DelayedTask m_delayedTask;
        /// <summary>
        /// Tasks flagged as failed. Entries are added only by AddTask with overwrite true, which
        /// only AppEvents_ParFailed passes, always with a TaskDownload. AddTask with overwrite
        /// false and RetryTaskCallback remove them. IsTaskOverwritten tests membership, and the
        /// name, status, details and icon columns switch to error styling for members.
        /// </summary>
        private Set<Task> m_taskList;
        /// <summary>
        /// Key of the column the user sorted by, or null when no column sort is active; set in
        /// SortCallback and cleared by ResetSort.
        /// </summary>
        private string m_sortColumn;
        private bool m_sortAscending;
        private XToolbarItem m_toolbarRemove;
        private XToolbarItem m_toolbarCancel;
        private XToolbarItem m_toolbarUp;
        private XToolbarItem m_toolbarDown;
        private XToolbarItem m_toolbarPause;
        private TableTask m_table;
        /// <summary>
        /// Holds the task count and total size text written by OnScheduleChangedControl.
        /// </summary>
        private System.Windows.Forms.Label m_sizeText;
        private XToolbar m_Toolbar;
        private System.Windows.Forms.ContextMenuStrip m_popup;
        private System.Windows.Forms.ToolStripMenuItem tableItemHide;
        private System.Windows.Forms.ToolStripMenuItem tableItemCancel;
        private System.Windows.Forms.ToolStripMenuItem tableItemRetry;
        private System.Windows.Forms.ToolStripMenuItem tableItemRepair;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem tableItemMoveUp;
        private System.Windows.Forms.ToolStripMenuItem tableItemMoveDown;
        private System.Windows.Forms.ToolStripMenuItem tableItemPause;
        private System.ComponentModel.IContainer components = null;

        public QueuePanel()
        {
            m_taskList = new Set<Task>();
            m_sortColumn = null;
            m_sortAscending = true;

            try
            {
                // Must run first, because InitColumns, InitToolbar and the Translate calls all use
                // controls created here.
                InitializeComponent();

                InitColumns();

                m_delayedTask = new DelayedTask(300, new System.Threading.ThreadStart(RefreshCallback));

                InitToolbar();

                // Replaces the designer texts of the menu items with strings looked up in m_Lang.
                WinUtil.Translate(m_Lang, tableItemHide, (string)"k011");
                WinUtil.Translate(m_Lang, tableItemCancel, (string)"k013");
                WinUtil.Translate(m_Lang, tableItemRetry, (string)"k028");
                WinUtil.Translate(m_Lang, tableItemRepair, (string)"k042");
                WinUtil.Translate(m_Lang, tableItemMoveUp, (string)"k013s");
                WinUtil.Translate(m_Lang, tableItemMoveDown, (string)"k014s");
                WinUtil.Translate(m_Lang, tableItemPause, (string)"k015s");

                InitPopup();

                WinUtil.InitColors(this);
            }
            catch (Exception ex)
            {
                // A failure in any setup step is logged and swallowed, so the control is still
                // created with whatever steps finished before the exception.
                AppLog.Log("Error while initializing directory", ex);
            }
        }

        /// <summary>
        /// Static, so it is initialised before the first constructor runs and is shared by every
        /// instance.
        /// </summary>
        private static XResource m_Lang = new XResource("MsgText");

        private void InitPopup()
        {
            tableItemHide.Image = Images.MediaPlay;
            tableItemCancel.Image = Images.DocumentDelete;
            tableItemRetry.Image = Images.Delete;
            tableItemRepair.Image = Images.PAR;
            tableItemMoveUp.Image = Images.ArrowUpGreen;
            tableItemMoveDown.Image = Images.ArrowDownGreen;
            tableItemPause.Image = Images.Pause;
        }

        private void InitToolbar()
        {
            // Remove acts on the selection through RemoveSelected; Cancel goes to
            // ShowSelectedTasks, which processes every row in the table.
            m_toolbarRemove = m_Toolbar.AddItem(m_Lang["downloads_remove"], Images.DocumentDelete, this.ToolbarRemove);
            m_toolbarCancel = m_Toolbar.AddItem(m_Lang["downloads_cancel"], Images.Delete, this.ToolbarDelete);
            m_toolbarUp = m_Toolbar.AddItem(m_Lang["downloads_up"], Images.ArrowUpGreen, this.ToolbarUp);
            // Up and Down start disabled; ToolbarUpdate, first called from the Load handler, sets
            // the real enablement from the selection.
            m_toolbarUp.BeginGroup = true;
            m_toolbarUp.Enabled = false;
            m_toolbarDown = m_Toolbar.AddItem(m_Lang["downloads_down"], Images.ArrowDownGreen, this.ToolbarDown);
            m_toolbarDown.Enabled = false;
            m_toolbarPause = m_Toolbar.AddItem(m_Lang["downloads_pause"], Images.MediaPause, this.ToolbarPause);

            GraphicsUtil.InitDefaultToolbar(m_Toolbar);
        }

        private void InitColumns()
        {
            Table<Task>.Column column;
            // Unnamed 20-pixel icon column filled by GetImage; it can be neither sorted nor
            // resized.
            column = m_table.AddColumn("", "", 20);
            column.AddImage(GetImage, 20);
            column.CanSort = false;
            column.CanResize = false;

            // The keys "name", "size" and "date" match branches in SortCallback. "status" is made
            // unsortable, and "details" has no branch there, so a sort request for it leaves the
            // list unchanged.
            column = m_table.AddColumn("name", "Name", 400);
            column.AddTextStyle(Get_Name);
            column = m_table.AddColumn("status", "Status", 100);
            column.AddTextStyle(Get_Status);
            column.CanSort = false;
            column = m_table.AddSizeColumn("size", "Size", Get_Size, 50);
            column = m_table.AddDateColumn("date", "Post date", Get_Date, 70);
            column = m_table.AddColumn("details", "Details", 200);
            column.AddTextStyle(Get_Details);

            // Localize and LoadConfig run only after every column has been added.
            m_table.Localize(m_Lang);
            m_table.LoadConfig("Queue");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private bool IsTaskOverwritten(Task task)
        {
            // A null task yields false. Monitor locks are re-entrant, so callers already holding
            // lock(this) can call this.
            lock (this)
            {
                return task != null && m_taskList.Contains(task);
            }
        }

        private void RetryTaskCallback(Task task)
        {
            lock (this)
            {
                try
                {
                    // Only failed tasks that are TaskDownloads are retried; anything else is
                    // ignored. The task leaves the failed set and the table before RetryDownload
                    // is called, and an exception from it is logged.
                    if (IsTaskOverwritten(task) && task is TaskDownload)
                    {
                        m_taskList.Remove(task);
                        m_table.Items.Remove(task);
                        ((TaskDownload)task).RetryDownload();
                    }
                }
                catch (Exception ex)
                {
                    AppLog.Log("Error in Task Retry Callback", ex);
                }
            }
            // Runs after the lock is released, so the size label is recomputed from the shortened
            // list.
            OnScheduleChanged();
        }

        private void Manager_TaskInserted(Task task)
        {
            // Single insertion: AddTask schedules a refresh through m_delayedTask.
            AddTask(task, true, false);
            OnScheduleChanged();
        }

        private void Manager_TaskListInserted(List<Task> taskList)
        {
            // Batch path: no per-task refresh is scheduled, and one direct RefreshCallback after
            // the loop redraws once for the whole list.
            foreach (Task task in taskList)
            {
                AddTask(task, false, false);
            }
            RefreshCallback();
            OnScheduleChanged();
        }

        private void AppEvents_ParFailed(TaskDownload task)
        {
            if (task != null)
            {
                // overwrite true puts the task into m_taskList, so it is drawn as failed.
                AddTask(task, true, true);
            }
            OnScheduleChanged();
        }

        private void AddTask(Task task, bool dorefresh, bool overwrite)
        {
            // Tasks without QueueText are never shown; OnTaskFinished applies the same test.
            if (task == null || task.QueueText == null)
                return;

            try
            {
                // Any column sort is cleared first, so the table is not left marked as sorted when
                // the new row is appended at the end.
                ResetSort();

                lock (this)
                {
                    m_table.Items.Add(task);
                    // From now on each ProgressChanged event of the task schedules a refresh
                    // through Task_ProgressChanged.
                    task.ProgressChanged += new Task.ProgressChangedHandler(Task_ProgressChanged);

                    // true marks the task failed; false clears an earlier failed mark, so a
                    // flagged task that is later added through Manager_TaskInserted is drawn
                    // normally.
                    if (overwrite)
                    {
                        m_taskList.Add(task);
                    }
                    else
                    {
                        m_taskList.Remove(task);
                    }
                }

                if (dorefresh) m_delayedTask.Run();
                OnScheduleChanged();
            }
            catch (Exception ex)
            {
                AppLog.Log("Error in method AddTask", ex);
            }
        }

        private void ResetSort()
        {
            // Does nothing when no column sort is active; otherwise clears both fields and the
            // table's sort.
            if (m_sortColumn != null)
            {
                m_sortColumn = null;
                m_sortAscending = true;
                m_table.SetSort(null, false);
            }
        }

        private void RefreshCallback()
        {
            try
            {
                // Skipped once the control is disposed or the application is closing, so a late
                // call does not touch destroyed controls.
                if (!IsDisposed && !AppEvents.ClosingApp)
                {
                    // Off the control's thread the refresh runs synchronously through Invoke.
                    if (this.InvokeRequired)
                        this.Invoke(new System.Threading.ThreadStart(RefreshCallbackControl));
                    else
                        RefreshCallbackControl();
                }
            }
            catch (Exception ex)
            {
                AppLog.Log(ex);
            }
        }

        private void RefreshCallbackControl()
        {
            try
            {
                m_table.Refresh();
                ToolbarUpdate();
            }
            catch (Exception)
            {
            }
        }

        public void OnTaskFinished(Task task)
        {
            if (task.QueueText == null)
                return;

            lock (this)
            {
                // The selection is captured before the removal and reapplied after SetNoFocus, so
                // removing a finished row does not drop the user's other selected rows.
                List<Task> selection = m_table.GetSelectedItems();
                m_table.Items.Remove(task);
                m_table.SetNoFocus();
                if (selection.Count > 0)
                {
                    m_table.SetSelection(selection);
                }
            }

            m_delayedTask.Run();
            OnScheduleChanged();
        }

        private XTextStyle Get_Name(Task task)
        {
            XTextStyle name = new XTextStyle(task.QueueText);
            if (IsTaskOverwritten(task))
            {
                name.Color = XColor.DarkRed;
            }
            return name;
        }

        private XTextStyle Get_Size(Task task)
        {
            int size = task.Size;
            // An unknown or zero size shows a blank cell, e.g. Size 0 gives "" rather than a
            // formatted zero.
            if (size <= 0)
            {
                return new XTextStyle("");
            }

            return NntpUtil.FormatSizeStyle(size);
        }

        private XTextStyle Get_Details(Task task)
        {
            // The cast holds because only AppEvents_ParFailed puts tasks into m_taskList, and it
            // always passes a TaskDownload.
            if (IsTaskOverwritten(task))
            {
                XTextStyle textStyleRetry = new XTextStyle(((TaskDownload)task).Error);
                textStyleRetry.Color = XColor.DarkRed;
                return textStyleRetry;
            }

            string newsgroup = task.Newsgroup;
            if (newsgroup == null)
            {
                return new XTextStyle("");
            }
            return NntpUtil.FormatNewsgroup(newsgroup);
        }

        private string Get_Date(Task task)
        {
            DateTime date = task.Date;
            // DateTime.MinValue marks a missing date and is shown as "-".
            if (date == DateTime.MinValue)
            {
                return "-";
            }

            return NntpUtil.FormatDate(date);
        }

        private XTextStyle Get_Status(Task task)
        {
            // Checks run in priority order: failed, then paused (the task itself or globally
            // through AppEvents.IsPaused), then known progress, then not yet started, else
            // working. E.g. a running task with Progress 42 shows "42%" with a bar at 42; one with
            // negative Progress and DateStarted of MinValue shows the waiting text with progress
            // 0.
            XTextStyle status = new XTextStyle();
            if (IsTaskOverwritten(task))
            {
                status.Text = m_Lang["downloads_error"];
                status.Color = XColor.DarkRed;
            }
            else if (task.Paused || AppEvents.IsPaused)
            {
                status.Text = m_Lang["downloads_paused"];
            }
            else if (task.Progress >= 0)
            {
                status.Text = task.Progress + "%";
                status.Progress = task.Progress;
            }
            else if (task.DateStarted == DateTime.MinValue)
            {
                status.Progress = 0;
                status.Text = m_Lang["downloads_waiting"];
            }
            else
            {
                status.Text = m_Lang["downloads_working"];
            }
            return status;
        }

        private System.Drawing.Image GetImage(Task task)
        {
            // Same priority as Get_Status for the failed and paused cases; every other task shows
            // the icon from task.GetIcon().
            if (IsTaskOverwritten(task))
                return Images.Incomplete;
            else if (task.Paused || AppEvents.IsPaused)
                return Images.PauseSmall;
            else
                return Images.Get(task.GetIcon());
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.m_table = new NntpApp.controls.TableTask();
            this.m_popup = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tableItemHide = new System.Windows.Forms.ToolStripMenuItem();
            this.tableItemCancel = new System.Windows.Forms.ToolStripMenuItem();
            this.tableItemRetry = new System.Windows.Forms.ToolStripMenuItem();
            this.tableItemRepair = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.tableItemMoveUp = new System.Windows.Forms.ToolStripMenuItem();
            this.tableItemMoveDown = new System.Windows.Forms.ToolStripMenuItem();
            this.tableItemPause = new System.Windows.Forms.ToolStripMenuItem();
            this.m_sizeText = new System.Windows.Forms.Label();
            this.m_Toolbar = new NntpApp.controls.XToolbar();
            this.m_popup.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_table
            // 
            this.m_table.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right));
            this.m_table.BackColor = System.Drawing.SystemColors.Control;
            this.m_table.CanChangeSelection = true;
            this.m_table.ContextMenuStrip = this.m_popup;
            this.m_table.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.m_table.HeaderHeight = 18;
            this.m_table.ItemHeight = 16;
            this.m_table.Location = new System.Drawing.Point(8, 36);
            this.m_table.Name = "m_table";
            this.m_table.ScrollBarAlwaysVisible = false;
            this.m_table.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.m_table.Size = new System.Drawing.Size(852, 384);
            this.m_table.TabIndex = 0;
            this.m_table.SelectionChanged += new NntpApp.controls.Table<NntpApp.task.Task>.SelectionChangedHandler(m_table_SelectionChanged);
            this.m_table.Sort += new NntpApp.controls.Table<NntpApp.task.Task>.SortEventHandler(SortCallback);
            this.m_table.KeyDown += new System.Windows.Forms.KeyEventHandler(m_table_KeyDown);
            this.m_table.DoubleClickItem += new NntpApp.controls.Table<NntpApp.task.Task>.ClickItemHandler(m_table_DoubleClickItem);
            // 
            // m_popup
            // 
            this.m_popup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tableItemHide,
            this.tableItemCancel,
            this.tableItemRetry,
            this.tableItemRepair,
            this.toolStripSeparator2,
            this.tableItemMoveUp,
            this.tableItemMoveDown,
            this.tableItemPause});
            this.m_popup.Name = "contextMenuStrip1";
            this.m_popup.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.m_popup.Size = new System.Drawing.Size(176, 186);
            this.m_popup.Opened += new System.EventHandler(this.contextMenuStrip1_Opened);
            this.m_popup.Opening += new System.ComponentModel.CancelEventHandler(this.m_popup_Opening);
            // 
            // tableItemHide
            // 
            this.tableItemHide.Name = "tableItemHide";
            this.tableItemHide.Size = new System.Drawing.Size(175, 22);
            this.tableItemHide.Text = "downloads_show";
            this.tableItemHide.Click += new System.EventHandler(this.tableItemHide_Click);
            // 
            // tableItemCancel
            // 
            this.tableItemCancel.Name = "tableItemCancel";
            this.tableItemCancel.Size = new System.Drawing.Size(175, 22);
            this.tableItemCancel.Text = "downloads_cancel";
            this.tableItemCancel.Click += new System.EventHandler(this.tableItemCancel_Click);
            // 
            // tableItemRetry
            // 
            this.tableItemRetry.Name = "tableItemRetry";
            this.tableItemRetry.Size = new System.Drawing.Size(175, 22);
            this.tableItemRetry.Text = "downloads_select1free";
            this.tableItemRetry.Click += new System.EventHandler(this.tableItemRetry_Click);
            // 
            // tableItemRepair
            // 
            this.tableItemRepair.Name = "tableItemRepair";
            this.tableItemRepair.Size = new System.Drawing.Size(175, 22);
            this.tableItemRepair.Text = "downloads_repair";
            this.tableItemRepair.Click += new System.EventHandler(this.tableItemRepair_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(172, 6);
            // 
            // tableItemMoveUp
            // 
            this.tableItemMoveUp.Name = "tableItemMoveUp";
            this.tableItemMoveUp.Size = new System.Drawing.Size(175, 22);
            this.tableItemMoveUp.Text = "downloads_move_up";
            this.tableItemMoveUp.Click += new System.EventHandler(this.tableItemMoveUp_Click);
            // 
            // tableItemMoveDown
            // 
            this.tableItemMoveDown.Name = "tableItemMoveDown";
            this.tableItemMoveDown.Size = new System.Drawing.Size(175, 22);
            this.tableItemMoveDown.Text = "downloads_move_down";
            this.tableItemMoveDown.Click += new System.EventHandler(this.tableItemMoveDown_Click);
            // 
            // tableItemPause
            // 
            this.tableItemPause.Name = "tableItemPause";
            this.tableItemPause.Size = new System.Drawing.Size(175, 22);
            this.tableItemPause.Text = "downloads_multidl_disallow_text";
            this.tableItemPause.Click += new System.EventHandler(this.tableItemPause_Click);
            // 
            // m_sizeText
            // 
            this.m_sizeText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_sizeText.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.m_sizeText.Location = new System.Drawing.Point(692, 8);
            this.m_sizeText.Name = "m_sizeText";
            this.m_sizeText.Size = new System.Drawing.Size(160, 24);
            this.m_sizeText.TabIndex = 5;
            this.m_sizeText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_Toolbar
            // 
            this.m_Toolbar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_Toolbar.BackColor = System.Drawing.SystemColors.Control;
            this.m_Toolbar.BoundsSpacing = 2;
            this.m_Toolbar.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_Toolbar.ItemSpacing = 10;
            this.m_Toolbar.Location = new System.Drawing.Point(0, 0);
            this.m_Toolbar.MarginBottom = 5;
            this.m_Toolbar.MarginLeft = 10;
            this.m_Toolbar.MarginRight = 10;
            this.m_Toolbar.MarginTop = 5;
            this.m_Toolbar.Name = "m_Toolbar";
            this.m_Toolbar.Size = new System.Drawing.Size(868, 36);
            this.m_Toolbar.TabIndex = 6;
            // 
            // QueuePanel
            // 
            this.Controls.Add(this.m_Toolbar);
            this.Controls.Add(this.m_sizeText);
            this.Controls.Add(this.m_table);
            this.Name = "DownloadQueuePanel";
            this.Size = new System.Drawing.Size(868, 432);
            this.Load += new System.EventHandler(this.QueuePanel_Load);
            this.m_popup.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Cancel all selected downloads
        /// </summary>
        private void tableItemCancel_Click(object sender, EventArgs e)
        {
            RemoveSelected();
        }

        private void tableItemRetry_Click(object sender, EventArgs e)
        {
            // Despite the item name, this calls ShowSelectedTasks, which acts on every row, not
            // only the selected ones.
            ShowSelectedTasks();
        }

        private void ShowSelectedTasks()
        {
            // Walks all of m_table.Items. Rows whose CanBeCanceled is false stay in the table and
            // have their DownloadTask cancelled through AppCommandsWindows; rows that can be
            // cancelled are flagged Canceled and dropped when the table is replaced by the kept
            // list.
            lock (this)
            {
                // Records DownloadTasks already handled; CancelDownloadTask runs only when Add
                // returns true, so a DownloadTask shared by several rows is cancelled once.
                Set<DownloadTask> arrays = new Set<DownloadTask>();
                List<Task> clearable = new List<Task>();
                foreach (Task task in m_table.Items)
                {
                    if (!task.CanBeCanceled)
                    {
                        if (task.DownloadTask != null && arrays.Add(task.DownloadTask))
                        {
                            AppCommandsWindows.Instance.CancelDownloadTask(task.DownloadTask);
                        }
                        clearable.Add(task);
                    }
                    else
                    {
                        task.Canceled = true;
                    }
                }
                // Replacing Items with the kept list drops all flagged rows at once; the view then
                // returns to the top with nothing selected.
                m_table.Items = clearable;
                m_table.ScrollTo(0);
                m_table.SetNoSelection();
            }
            m_delayedTask.Run();
            OnScheduleChanged();
        }
        /// <summary>
        /// Cancels selected downloads.
        /// </summary>
        private void RemoveSelected()
        {
            lock (this)
            {
                // Same split as ShowSelectedTasks, but only over the selection: non-cancellable
                // rows stay and their DownloadTask is cancelled once, cancellable rows are flagged
                // and removed one by one.
                Set<DownloadTask> arrays = new Set<DownloadTask>();
                foreach (Task item in m_table.GetSelectedItems())
                {
                    if (!item.CanBeCanceled)
                    {
                        if (item.DownloadTask != null && arrays.Add(item.DownloadTask))
                        {
                            AppCommandsWindows.Instance.CancelDownloadTask(item.DownloadTask);
                        }
                    }
                    else
                    {
                        item.Canceled = true;
                        m_table.Items.Remove(item);
                    }
                }
            }
            // After the lock, selection is cleared, the table redrawn and told its items changed,
            // and the size label recomputed.
            m_table.SetNoSelection();
            m_table.Refresh();
            m_table.ItemsUpdated();
            OnScheduleChanged();
        }

        private void m_table_KeyDown(object sender, KeyEventArgs e)
        {
            // Delete removes the selection like the toolbar Remove button; Ctrl+A selects every
            // row.
            if (e.KeyCode == Keys.Delete)
            {
                RemoveSelected();
            }
            if (e.KeyCode == Keys.A && e.Control)
            {
                SelectAll();
            }
        }

        private void SelectAll()
        {
            m_table.SelectAll();
        }

        private void Task_ProgressChanged(Task task)
        {
            // Progress events only schedule a refresh through m_delayedTask instead of repainting
            // for each event.
            m_delayedTask.Run();
        }

        private void m_table_SelectionChanged(List<Task> selectedItems)
        {
            ToolbarUpdate();
        }

        private void ToolbarUpdate()
        {
            List<Task> selected;
            lock (this)
            {
                selected = m_table.GetSelectedItems();
            }

            // Remove, Up, Down and Pause need at least one selected row; Cancel needs only a
            // non-empty table, since it acts on all rows. E.g. three rows with none selected leave
            // only Cancel enabled.
            m_toolbarRemove.Enabled = selected.Count > 0;
            m_toolbarCancel.Enabled = m_table.Items.Count > 0;
            m_toolbarUp.Enabled     = selected.Count > 0;
            m_toolbarDown.Enabled   = selected.Count > 0;
            m_toolbarPause.Enabled  = selected.Count > 0;

            m_Toolbar.Invalidate();
        }

        private void ToolbarRemove(object sender, EventArgs e)
        {
            RemoveSelected();
        }

        private void ToolbarDelete(object sender, EventArgs e)
        {
            ShowSelectedTasks();
        }

        private void ToolbarPause(object sender, EventArgs e)
        {
            DoPause();
        }

        private void ToolbarUp(object sender, EventArgs e)
        {
            MoveTask(true);
        }
        private void ToolbarDown(object sender, EventArgs e)
        {
            MoveTask(false);
        }
        public void DoPause()
        {
            lock (this)
            {
                AppLog.Trace("Schedule", "Pausing downloads");
                List<Task> taskList = m_table.GetSelectedItems();
                // Toggle: pause starts true and becomes false as soon as a selected task can be
                // paused and is running; each pausable selected task then gets Paused = !pause.
                // With A paused and B running both end paused; with both paused both resume. A
                // selection with no pausable task changes nothing.
                bool pause = true;
                foreach (Task task in taskList)
                {
                    if (task.CanBePaused && task.Paused == false)
                    {
                        pause = false;
                        break;
                    }
                }
                foreach (Task task2 in taskList)
                {
                    AppLog.Trace("Task", "ID: " + task2.QueueText);
                    if (task2.CanBePaused)
                    {
                        task2.Paused = !pause;
                    }
                    else
                        AppLog.Trace("Task", "Can not be paused");
                }
            }

            // The scheduler is notified after the lock is released, and the table is redrawn to
            // show the new paused state.
            TaskDownloadScheduler.Instance.Notify();
            m_table.Refresh();
        }

        private void tableItemMoveUp_Click(object sender, EventArgs e)
        {
            MoveTask(true);
        }

        private void tableItemMoveDown_Click(object sender, EventArgs e)
        {
            MoveTask(false);
        }

        private void tableItemPause_Click(object sender, EventArgs e)
        {
            DoPause();
        }

        private void tableItemRepair_Click(object sender, EventArgs e)
        {
            lock (this)
            {
                foreach (Task task in m_table.Items)
                {
                    // Skips tasks that cannot be paused or are already paused.
                    if (!task.CanBePaused || task.Paused)
                        continue;
                    TaskDownload tdVolume = task as TaskDownload;
                    if (tdVolume != null)
                    {
                        Article article = tdVolume.GetArticle();
                        // Pauses PAR or PAR2 articles whose Size exceeds 100 * 1024 = 102,400;
                        // smaller ones and other articles keep going. E.g. an article of Size
                        // 50,000 stays running, one of 200,000 is paused.
                        if (article != null && NntpApp.nntp.verify.VerifyUtil.IsParOrPar2Article(article) && article.Size > 100 * 1024)
                            task.Paused = true;
                    }
                }
            }
        }

        private void MoveTask(bool up)
        {
            // The sort is cleared first so the move reorders the table without a column sort in
            // effect; an empty selection then returns early.
            ResetSort();
            List<Task> selectedItems = m_table.GetSelectedItems();
            if (selectedItems.Count == 0)
                return;
            lock (this)
            {
                foreach (Task item in selectedItems)
                {
                    m_table.Items.Remove(item);
                }
                // Moved rows are ordered by Task.SortQueueText, whatever order they were selected
                // in. E.g. rows A, B, C, D with D and B selected and moved up give B, D, A, C when
                // B sorts before D.
                selectedItems.Sort(new Task.SortQueueText());
                if (up == true)
                    m_table.Items.InsertRange(0, selectedItems);
                else
                    m_table.Items.AddRange(selectedItems);
                // The scheduler receives the same list and direction, so its order follows the
                // table.
                TaskDownloadScheduler.Instance.MoveTasks(selectedItems, up);
            }
            m_table.SetNoSelection();
            // The moved rows are selected again, so repeated clicks keep moving the same group.
            m_table.SetSelection(selectedItems);
            m_table.Refresh();
        }

        public ConfigTarget GetConfigTarget()
        {
            return ConfigTarget.DownloadsUI;
        }

        private void SortCallback(List<Task> list, string column, bool ascending)
        {
            lock (this)
            {
                m_sortColumn = column;
                m_sortAscending = ascending;
            }

            IComparer<Task>	compare = null;
            // The ascending flag is passed unchanged as the second argument of the scheduler's
            // Sort.
            bool reverse = ascending;
            if (column == "size")
            {
                compare = new Task.SortSize();
            }
            else if (column == "date")
            {
                compare = new Task.SortDate();
            }
            else if (column == "author")
            {
                compare = new Task.SortAuthor();
            }
            else if (column == "newsgroup")
            {
                compare = new Task.SortNewsgroup();
            }
            else if (column == "name")
            {
                compare = new Task.SortName();
            }

            // No comparer (e.g. "details") leaves list untouched.
            if (compare != null)
            {
                // The sorted order comes from the scheduler, not from list itself.
                List<Task> tasks1 = TaskDownloadScheduler.Instance.Sort(compare, reverse);

                lock (this)
                {
                    // list is rebuilt in place: rows absent from the scheduler's result keep their
                    // relative order at the front, followed by every task the scheduler returned
                    // in its sorted order. E.g. list X, A, B with a result of B, A becomes X, B,
                    // A.
                    Set<Task> set = new Set<Task>(tasks1);
                    List<Task> tasks2 = new List<Task>();
                    foreach (Task task2 in list)
                    {
                        if (!set.Contains(task2))
                            tasks2.Add(task2);
                    }
                    tasks2.AddRange(tasks1);
                    list.Clear();
                    list.AddRange(tasks2);
                }
            }
        }

        // double click a task to move it to the top of the queue
        private void m_table_DoubleClickItem(Task item, int column, string style)
        {
            // BeginInvoke posts the move so it runs after the table's double-click handler has
            // returned; MoveTask then acts on the current selection.
            BeginInvoke(new System.Threading.ThreadStart(HideSelected_Click));
        }

        private void HideSelected_Click()
        {
            MoveTask(true);
        }

        private void tableItemHide_Click(object sender, EventArgs e)
        {
            lock (this)
            {
                List<Task>	selected = m_table.GetSelectedItems();
                foreach (Task item in selected)
                {
                    // Only selected rows marked failed are retried; RetryTaskCallback takes
                    // lock(this) again, which the re-entrant lock allows.
                    if (IsTaskOverwritten(item))
                    {
                        RetryTaskCallback(item);
                    }
                }
            }
            // The table is refreshed through m_delayedTask after the retried rows are gone.
            m_delayedTask.Run();
        }
        private void OnScheduleChanged()
        {
            try
            {
                // Off the control's thread the work goes through ZalraDor.Instance.Invoke; on it,
                // it runs directly.
                if (this.InvokeRequired)
                {
                    ZalraDor.Instance.Invoke(new System.Threading.ThreadStart(OnScheduleChangedControl));
                }
                else
                {
                    OnScheduleChangedControl();
                }
            }
            catch (Exception ex)
            {
                AppLog.Log(ex);
            }
        }

        private void OnScheduleChangedControl()
        {
            try
            {
                int				groups = 0;
                long			sizegroup = 0;
                // Only rows with a positive Size count, and the total is a long so adding many int
                // sizes cannot overflow. E.g. sizes 100, 0 and 250 give 2 groups totalling 350
                // with the plural text; no counted rows clears the label.
                lock (this)
                {
                    foreach (Task task in m_table.Items)
                    {
                        if (task.Size > 0)
                        {
                            ++groups;
                            sizegroup += task.Size;
                        }
                    }
                }
                if (groups == 0)
                {
                    m_sizeText.Text = "";
                }
                else
                {
                    m_sizeText.Text = string.Format((groups > 1 ? m_Lang["downloads_count_plural"] : m_Lang["downloads_count_single"]), 
                        groups.ToString(), NntpUtil.FormatSize(sizegroup));
                }
            }
            catch (Exception ex)
            {
                AppLog.Log((string)"Failed to calculate downloads groups", ex);
            }
        }

        private void m_popup_Opening(object sender, CancelEventArgs e)
        {
            bool	hasFailed = false;
            bool	hasItems = false;
            List<Task>	selected = null;
            lock (this)
            {
                if (m_table.Items.Count > 0)
                {
                    hasItems = true;
                }

                // The selection is copied inside the lock; menu visibility is set afterwards from
                // the copy.
                selected = new List<Task>(m_table.GetSelectedItems());
                foreach (Task item in selected)
                {
                    if (IsTaskOverwritten(item))
                    {
                        hasFailed = true;
                    }
                }
            }
            int size = selected.Count;
            // Cancel, Pause and the move items need a selection; Retry and Repair act on all rows
            // and need only a non-empty table; Hide appears only when a selected row is marked
            // failed.
            tableItemCancel.Visible = size > 0;
            tableItemPause.Visible = size > 0;
            tableItemMoveDown.Visible = size > 0;
            tableItemMoveUp.Visible = size > 0;
            tableItemHide.Visible = hasFailed;
            tableItemRepair.Visible = hasItems;
            tableItemRetry.Visible = hasItems;

            if (hasItems == false)
            {
                // With an empty table the menu does not open at all.
                e.Cancel = true;
            }
        }

        private void contextMenuStrip1_Opened(object sender, EventArgs e)
        {
            // Called once Opening has set which items are visible.
            WinUtil.FixContextMenuSeperators(this.m_popup);
        }

        private void QueuePanel_Load(object sender, EventArgs e)
        {
            // Subscriptions are made in the Load handler, so task events reach the panel only from
            // then on.
            TaskManager.Instance.TaskCreated += new TaskManager.TaskCreatedHandler(Manager_TaskInserted);
            TaskManager.Instance.TaskCreatedList += new TaskManager.TaskCreatedListHandler(Manager_TaskListInserted);
            TaskManager.Instance.TaskFinished += new TaskManager.TaskFinishedHandler(OnTaskFinished);
            AppEvents.FailedDownload += new FailedDownloadHandler(AppEvents_ParFailed);
            ToolbarUpdate();

            // Tasks that already exist are loaded after subscribing, through the same batch path
            // as TaskCreatedList.
            List<Task> tasks = TaskManager.Instance.GetVisibleTasks();
            lock (this)
            {
                Manager_TaskListInserted(tasks);
            }
        }
    }
}
