/*
 * Shows the configured account's uploads in a sortable, multi-select table, with a context menu
 * for deleting, editing, toggling auto-upload and viewing the log, and serves as a bookmark tab.
 * Loading happens off the UI thread. Reload starts a worker that fetches the list over RPC, and
 * SetUploads then posts the sorted result back to the UI thread while keeping the current
 * selection. On load the panel reloads once and starts a background loop that reloads every minute
 * while the panel is visible. The sort column and direction are stored by the table's sort event
 * and reused on every reload, so fresh data keeps the order the user chose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

using NntpApp.util;
using NntpApp.controls;
using NntpApp.forms;
using NntpApp.dialogs;
using NntpApp.nntp;
using NntpApp.nntp.system;
using NntpApp.nntp.server;
using NntpApp.nntp.bookmark;
using NntpWeb;

namespace NntpApp.nntp.upload
{
    /// <summary>
    /// Displays user’s own uploads in a list
    /// </summary>
    public class MyUploadsPanel : UserControl, BookmarkTab
    {
        public static XResource resources = new XResource("app.nntp.upload.MyUploadsPanel");
        private const int COL_WIDTH_NEWSGROUP = 100;

        /// <summary>
        /// Null until the user sorts by a column. AddTableColumns hands this initial null,
        /// ascending state to the table, and every reload reuses whatever uploads_Sort last stored.
        /// </summary>
        private string sortColumn;
        private bool sortAscending = true;
        /// <summary>
        /// Set by Reload and cleared in SetUploads on a worker thread, hence volatile. While it is
        /// true, further Reload calls return at once instead of starting a second fetch.
        /// </summary>
        private volatile bool reloading;

        #region Controls

        private IContainer components = null;
        private TableUpload uploads;
        private ContextMenuStrip contextMenu;
        private ToolStripMenuItem deleteItem;
        private ToolStripMenuItem viewStatusItem;
        private ToolStripMenuItem autoUploadItem;
        private ToolStripMenuItem editItem;

        #endregion

        #region Init

        public MyUploadsPanel()
        {
            InitializeComponent();
            AddTableColumns();

            deleteItem.Text = resources["deleteItem"];
            // The log, auto-upload and edit entries are shown only when Program.IsFreezoneAdmin is
            // true; contextMenu_Opening further limits edit to a single selection.
            viewStatusItem.Visible = Program.IsFreezoneAdmin;
            autoUploadItem.Visible = Program.IsFreezoneAdmin;
            editItem.Visible = Program.IsFreezoneAdmin;
            editItem.Text = NewUploadForm.TitleEdit;

            WinUtil.InitColors(this);
        }

        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            contextMenu = new System.Windows.Forms.ContextMenuStrip(components);
            deleteItem = new System.Windows.Forms.ToolStripMenuItem();
            autoUploadItem = new System.Windows.Forms.ToolStripMenuItem();
            editItem = new System.Windows.Forms.ToolStripMenuItem();
            viewStatusItem = new System.Windows.Forms.ToolStripMenuItem();
            uploads = new NntpApp.controls.TableUpload();
            contextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenu
            // 
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            editItem,
            deleteItem,
            autoUploadItem,
            viewStatusItem});
            this.contextMenu.Name = "contextMenuStrip1";
            this.contextMenu.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.contextMenu.ShowImageMargin = false;
            this.contextMenu.Size = new System.Drawing.Size(128, 114);
            this.contextMenu.Opening += new System.ComponentModel.CancelEventHandler(contextMenu_Opening);
            // 
            // deleteItem
            // 
            this.deleteItem.Name = "deleteItem";
            this.deleteItem.Size = new System.Drawing.Size(127, 22);
            this.deleteItem.Text = "Delete";
            this.deleteItem.Click += new System.EventHandler(deleteItem_Click);
            // 
            // autoUploadItem
            // 
            this.autoUploadItem.Name = "autoUploadItem";
            this.autoUploadItem.Size = new System.Drawing.Size(127, 22);
            this.autoUploadItem.Text = "Auto-upload";
            this.autoUploadItem.Visible = false;
            this.autoUploadItem.Click += new System.EventHandler(autoUploadItem_Click);
            // 
            // editItem
            // 
            this.editItem.Name = "editItem";
            this.editItem.Size = new System.Drawing.Size(127, 22);
            this.editItem.Text = "Edit";
            this.editItem.Click += new System.EventHandler(editItem_Click);
            // 
            // viewStatusItem
            // 
            this.viewStatusItem.Name = "viewStatusItem";
            this.viewStatusItem.Size = new System.Drawing.Size(127, 22);
            this.viewStatusItem.Text = "View log";
            this.viewStatusItem.Visible = false;
            this.viewStatusItem.Click += new System.EventHandler(viewStatusItem_Click);
            // 
            // uploads
            // 
            this.uploads.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.uploads.BackColor = System.Drawing.SystemColors.Control;
            this.uploads.CanChangeSelection = true;
            this.uploads.ContextMenuStrip = this.contextMenu;
            this.uploads.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.uploads.HeaderHeight = 18;
            this.uploads.ItemHeight = 16;
            this.uploads.Location = new System.Drawing.Point(8, 0);
            this.uploads.Name = "uploads";
            this.uploads.ScrollBarAlwaysVisible = false;
            this.uploads.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.uploads.Size = new System.Drawing.Size(601, 344);
            this.uploads.TabIndex = 0;
            this.uploads.Sort += new NntpApp.controls.Table<Upload>.SortEventHandler(uploads_Sort);
            this.uploads.KeyDown += new System.Windows.Forms.KeyEventHandler(uploads_KeyDown);
            this.uploads.DoubleClickItem += new NntpApp.controls.Table<Upload>.ClickItemHandler(uploads_DoubleClickItem);
            // 
            // MyUploadsTab
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uploads);
            this.Name = "MyUploadsTab";
            this.Size = new System.Drawing.Size(612, 357);
            this.Load += new System.EventHandler(MyUploadsTab_Load);
            this.contextMenu.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        #region UserControl

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void MyUploadsTab_Load(object sender, EventArgs e)
        {
            // Skipping this in design mode keeps the designer from making network calls and
            // starting the endless refresh thread.
            if (!DesignMode)
            {
                Reload(true);
                StartRefreshThread();
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// Columns appear in the order they are added here. The "newsgroup" and "category" keys are
        /// also tested by name in the double-click handler.
        /// </summary>
        private void AddTableColumns()
        {
            UploadTableUtil.AddColumnIcon(uploads);
            uploads.AddDateColumn(
                "date",
                resources["datePosted"],
                u => NntpUtil.FormatDate(u.Created),
                80);
            uploads.AddColumn("newsgroup", resources["colNewsgroup"], COL_WIDTH_NEWSGROUP).AddTextStyle(u => NntpUtil.FormatNewsgroup(u.Newsgroup));
            uploads.AddColumn("category", resources["colCategory"], COL_WIDTH_NEWSGROUP).AddText(u => u.Category);
            UploadTableUtil.AddColumnInfo(uploads);
            UploadTableUtil.AddColumnRating(ZalraDor.Instance, uploads);
            UploadTableUtil.AddColumnTitle(uploads, 400);
            uploads.AddColumn("status", resources["colStatus"], 200).AddText(u => u.StateLocalized);
            uploads.SetSort(sortColumn, sortAscending);
        }

        /// <summary>
        /// Returns immediately while a load is running, so F5 presses and timer ticks during a
        /// fetch are dropped rather than queued. The busy cursor is shown only when the caller asks
        /// for it; the refresh loop passes false.
        /// </summary>
        public void Reload(bool showMouseBusy)
        {
            if (reloading)
            {
                return;
            }
            reloading = true;

            if (showMouseBusy)
            {
                WinUtil.SetBusy(this, true);
            }
            // The fetch runs on its own thread so the UI stays responsive. ReloadInternal ends in
            // SetUploads on both the success and the exception path, which clears the busy cursor
            // and the reloading flag.
            ThreadUtil.StartThread("UploadsReload", delegate()
            {
                ReloadInternal(showMouseBusy);
            });
        }

        private void ReloadInternal(bool showMouseBusy)
        {
            try
            {
                List<Upload> uploads;
                // Without a configured account no request is made, and an empty list empties the
                // table.
                if (AppConfig.Instance.IsAccountConfigured)
                {
                    using (RpcClient rpcClient = new RpcClient(RpcClient.ServerType.UPLOAD))
                    {
                        int count;
                        // The out count is not used; only the returned list is shown.
                        uploads = UploadRPC.GetUploadList(rpcClient, "", 0, 0, 100, out count);
                    }
                }
                else
                {
                    uploads = new List<Upload>();
                }
                SetUploads(uploads, showMouseBusy);
            }
            catch(Exception e)
            {
                // Passing null clears the busy state and the reloading flag but leaves the rows
                // already shown untouched. The error is only logged.
                SetUploads(null, showMouseBusy);
                AppLog.Log(e);
            }
        }

        private void SetUploads(List<Upload> uploads, bool showMouseBusy)
        {
            if (IsDisposed)
            {
                return;
            }
            if (showMouseBusy)
            {
                WinUtil.SetBusy(this, false);
            }
            // Cleared before the UI update is posted, so a new Reload can start before the table
            // has taken the previous result.
            reloading = false;

            // NoWait posts the update and returns, letting the worker thread finish without
            // blocking on the UI thread.
            ThreadUtilWindows.RunInMainThreadNoWait(this, delegate()
            {
                if (uploads != null)
                {
                    Sort(uploads);
                    // The selection is read before Items is replaced and reapplied afterwards, so
                    // selected uploads stay selected across periodic refreshes when SetSelection
                    // finds them in the new list.
                    List<Upload> selection = this.uploads.GetSelectedItems();
                    this.uploads.Items = uploads;
                    this.uploads.SetSelection(selection);

                    Refresh();
                }
            });
        }

        private void Sort(List<Upload> uploads)
        {
            Upload.Sort(uploads, sortColumn, sortAscending);
        }

        /// <summary>
        /// Called by the table when a header is clicked. Storing the column and direction makes
        /// later reloads, which call Sort, keep this order.
        /// </summary>
        private void uploads_Sort(List<Upload> uploads, String col, Boolean asc)
        {
            sortColumn = col;
            sortAscending = asc;
            Sort(uploads);
        }

        private void contextMenu_Opening(object sender, CancelEventArgs e)
        {
            // Opening the menu with nothing selected is cancelled, so no entry ever acts on an
            // empty selection.
            int count = GetSelectedUploads().Count;
            if (count == 0)
            {
                e.Cancel = true;
            }
            else
            {
                editItem.Visible = Program.IsFreezoneAdmin && count == 1;
            }
        }

        private void deleteItem_Click(object sender, EventArgs e)
        {
            List<Upload> selection = GetSelectedUploads();
            if (selection.Count == 0)
            {
                return;
            }
            if (MessageBox.Show(this, resources["deleteConfirm"], resources["title"], MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }
            // UploadUtil performs the deletion and reports each upload's result through
            // DeleteUploadFinished.
            UploadUtil.DeleteUploads(selection, new UploadUtil.ActionFinishedDlg(this.DeleteUploadFinished));
        }

        /// <summary>
        /// On success, the upload is removed from both the selection and the item list on the UI
        /// thread, and the remaining selection is reapplied so other selected rows stay selected. A
        /// failed delete leaves the row in place.
        /// </summary>
        private void DeleteUploadFinished(Upload upload, bool success)
        {
            if (success && !IsDisposed)
            {
                ThreadUtilWindows.RunInMainThreadWait(this, delegate()
                {
                    List<Upload> selection = this.uploads.GetSelectedItems();
                    selection.Remove(upload);
                    this.uploads.Items.Remove(upload);
                    this.uploads.SetSelection(selection);
                    this.uploads.Refresh();
                });
            }
        }

        /// <summary>
        /// Redraws the table whether or not the toggle succeeded, so each row shows its current
        /// state.
        /// </summary>
        private void AutoUploadFinished(Upload upload, bool success)
        {
            ThreadUtilWindows.RunInMainThreadNoWait(this, delegate()
            {
                uploads.Refresh();
            });
        }

        private void uploads_DoubleClickItem(Upload item, int col, string colName)
        {
            // Double-clicking the newsgroup or category column does nothing. Every other column
            // opens the garnefen, or the link if that fails.
            if (colName != "newsgroup" && colName != "category")
            {
                if (!UploadUtilWindows.OpenUploadGarnefen(item))
                {
                    UploadUtilWindows.OpenUploadLink(item);
                }
            }
        }

        private void viewStatusItem_Click(object sender, EventArgs e)
        {
            List<Upload> selection = GetSelectedUploads();
            if (selection.Count == 1)
            {
                UploadUtilWindows.ShowLog(selection[0]);
            }
        }

        private void uploads_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F5)
            {
                Reload(true);
            }
        }

        private List<Upload> GetSelectedUploads()
        {
            return uploads.GetSelectedItems();
        }

        private void autoUploadItem_Click(object sender, EventArgs e)
        {
            // The toggle applies to the whole selection at once, and AutoUploadFinished redraws
            // the table when it is called back.
            UploadUtil.ToggleAutoUpload(GetSelectedUploads(), new UploadUtil.ActionFinishedDlg(this.AutoUploadFinished));
        }

        private void StartRefreshThread()
        {
            ThreadUtil.StartThread("MyUploadsRefresh", RefreshThread);
        }

        /// <summary>
        /// Loops until the control is disposed and sleeps 60 seconds before each pass, so the first
        /// automatic reload comes a minute after load. The Visible check runs on the UI thread,
        /// hidden panels skip the reload, and Reload(false) leaves the cursor unchanged.
        /// </summary>
        private void RefreshThread()
        {
            while (true)
            {
                Thread.Sleep(60000);
                if (IsDisposed)
                {
                    break;
                }

                ThreadUtilWindows.RunInMainThreadWait(this, delegate()
                {
                    if (Visible)
                    {
                        Reload(false);
                    }
                });
            }
        }

        #endregion

        #region Methods

        private void editItem_Click(object sender, EventArgs e)
        {
            List<Upload> selection = GetSelectedUploads();
            if (selection.Count == 1)
            {
                AppCommandsWindows.Instance.OpenEditUpload(selection[0]);
            }
        }

        #endregion

        #region BookmarkTab Members

        /// <summary>
        /// Only a single selection can be bookmarked; with none or several selected, this returns
        /// null.
        /// </summary>
        public Bookmark GetBookmark()
        {
            List<Upload> selection = GetSelectedUploads();
            if (selection.Count != 1)
            {
                return null;
            }
            return ZalraDorUtil.CreateBookmark(selection[0].ToGarnefen());
        }

        #endregion
    }
}
