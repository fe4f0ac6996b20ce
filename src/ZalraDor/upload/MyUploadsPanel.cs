/*
 * A WinForms panel that shows the logged-in account's uploads in a sortable table and acts on the
 * selected rows. Reload fetches the list over RPC on a background thread, and InvokeReloaded then
 * hands the result back to the UI thread. There it is sorted by the stored column and direction,
 * and the previous selection is reapplied. The Load handler runs the first reload and starts a
 * loop that reloads every 60 seconds while the panel is visible. Delete and toggle-autoupload run
 * through UploadUtil with callbacks that update or redraw the table in place instead of reloading.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using NntpApp.bookmark;
using NntpApp.controls;
using NntpApp.controls.tablelayer;
using NntpApp.nntp;
using NntpApp.nntp.bookmark;
using NntpApp.nntp.server;
using NntpApp.nntp.upload;
using NntpApp.util;
using ZalraDor.nntp;

namespace ZalraDor.upload
{
    public class MyUploadsPanel : UserControl, BookmarkTab
    {
        /// <summary>
        /// Used as the width of both the newsgroup and articles columns, and also passed as the
        /// fifth argument to GetUploadList.
        /// </summary>
        private const int WIDTH_NEWSGROUP = 100;

        public static XResource resources = new XResource("NntpApp.upload.UploadPanel");

        /// <summary>
        /// Sort key and direction shared by the table's Sort event and SortUploads, so every
        /// reloaded list comes back in the order the user last chose.
        /// </summary>
        private string columnSort = "created";
        private bool columnAscending = true;
        /// <summary>
        /// Volatile because Reload sets it on the UI thread while InvokeReloaded clears it on the
        /// worker thread.
        /// </summary>
        private volatile bool loading = false;

        private Timer<Upload> timer;

        private IContainer components = null;
        private TableUpload tableUploads;
        private ContextMenuStrip uploadsCMenu;
        private ToolStripMenuItem uploadsCMenuItemDelete;
        private ToolStripMenuItem uploadsCMenuItemShowLog;
        private ToolStripMenuItem uploadsCMenuItemToggleAutoupload;
        private ToolStripMenuItem uploadsCMenuItemOpenEditform;

        public MyUploadsPanel()
        {
            InitializeComponent();
            InitializeTableHeader();
            uploadsCMenuItemDelete.Text = resources["UploadListCMenu.DeleteUpload"];
            // Log, autoupload and edit items are only visible to admins; the Opening handler
            // further limits edit to a single selection.
            uploadsCMenuItemShowLog.Visible = NntpApp.Program.IsFreezoneAdmin;
            uploadsCMenuItemToggleAutoupload.Visible = NntpApp.Program.IsFreezoneAdmin;
            uploadsCMenuItemOpenEditform.Visible = NntpApp.Program.IsFreezoneAdmin;
            uploadsCMenuItemOpenEditform.Text = NewUploadForm.TitleEdit;

            WinUtil.InitColors(this);
        }

        private void InitializeTableHeader()
        {
            UploadTableUtil.AddColumnIcon(tableUploads);
            
            tableUploads.AddDateColumn("created", resources["Table.Header.Created"], delegate(Upload upload) { return NntpUtil.FormatDate(upload.Created); }, 80);
            
            tableUploads.AddNewsgroupColumn("newsgroup", resources["Table.Header.Newsgroup"],
                delegate(Upload upload) { return NntpUtil.FormatNewsgroup(upload.Newsgroup); }, WIDTH_NEWSGROUP);

            tableUploads.AddColumn("articles", resources["Table.Header.Articles"], WIDTH_NEWSGROUP).AddText(delegate(Upload upload) { return upload.Category; });

            UploadTableUtil.AddColumnInfo(tableUploads);
            UploadTableUtil.AddColumnRating(WinUtil.MainWindow.GetControl(), tableUploads);
            UploadTableUtil.AddColumnTitle(tableUploads, 400);
            
            tableUploads.AddColumn("state", resources["Table.Header.State"], 200).AddText(delegate(Upload upload) { return upload.StateLocalized; });
            
            tableUploads.AddLayerElement(new UploadLayerElement());

            // Applies the initial sort so the header state matches columnSort and columnAscending.
            tableUploads.SetSort(columnSort, columnAscending);
        }

        public void Reload(bool showMouseBusy)
        {
            // A call made while a fetch is still running is dropped, whether it comes from F5 or
            // the auto-refresh loop.
            if (!loading)
            {
                loading = true;
                if (showMouseBusy)
                    WinUtil.SetBusy(this, true);

                ThreadUtil.StartThread("reload-upload-list", delegate
                {
                    try
                    {
                        List<Upload> uploadsCopy;
                        // With no configured account the empty list still goes through
                        // InvokeReloaded, so the table is cleared rather than left stale.
                        if (AppConfig.Instance.IsAccountConfigured)
                        {
                            using (RpcClient rpc = new RpcClient(RpcClient.ServerType.Freezone))
                            {
                                int bitrate;
                                // The bitrate out value is required by the call but not used here.
                                uploadsCopy = UploadRPC.GetUploadList(rpc, AppConfig.Instance.GetLogin(), 0, 0, WIDTH_NEWSGROUP, out bitrate);
                            }
                        }
                        else
                        {
                            uploadsCopy = new List<Upload>();
                        }

                        InvokeReloaded(uploadsCopy, showMouseBusy);
                    }
                    catch (Exception e)
                    {
                        // Null tells InvokeReloaded to reset the busy cursor and the loading flag
                        // but keep the current rows.
                        InvokeReloaded(null, showMouseBusy);
                        AppLog.Log(e);
                    }
                });
            }
        }

        private void InvokeReloaded(List<Upload> uploads, bool showMouseBusy)
        {
            // A disposed control can no longer be used to reach the UI thread, so nothing more is
            // done.
            if (IsDisposed)
                return;

            if (showMouseBusy)
                WinUtil.SetBusy(this, false);

            // Cleared before the UI update is queued, so a new Reload may start before these items
            // are shown.
            loading = false;

            ThreadUtilWindows.RunInMainThreadNoWait(this, delegate
            {
                if (uploads != null)
                {
                    // Sorted before assignment so the new rows appear in the user's chosen order;
                    // the selection is read from the old items and then set on the new ones.
                    SortUploads(uploads);

                    List<Upload> selectedUploads = tableUploads.GetSelectedItems();
                    tableUploads.Items = uploads;
                    tableUploads.SetSelection(selectedUploads);
                    Refresh();
                }
            });
        }

        private void MyUploadsPanel_Load(object sender, EventArgs e)
        {
            // In the designer no fetch or refresh thread is started, but the timer is still
            // created below.
            if (!DesignMode)
            {
                Reload(true);
                StartAutoRefresh();
            }
            timer = new Timer<Upload>(this, tableUploads);
        }

        private void SortUploads(List<Upload> uploads)
        {
            Upload.Sort(uploads, columnSort, columnAscending);
        }

        /// <summary>
        /// Raised by the table when a header is clicked; storing the key and direction makes later
        /// reloads keep this order.
        /// </summary>
        private void tableUploads_Sort(List<Upload> uploads, string sort, bool asc)
        {
            columnSort = sort;
            columnAscending = asc;
            SortUploads(uploads);
        }

        private void uploadsCMenu_Opening(object sender, CancelEventArgs e)
        {
            int nrSelectedUploads = SelectedUploads().Count;
            // With nothing selected the menu does not open at all.
            if (nrSelectedUploads == 0)
                e.Cancel = true;
            else
                uploadsCMenuItemOpenEditform.Visible = NntpApp.Program.IsFreezoneAdmin && nrSelectedUploads == 1;
        }

        private void uploadsCMenuItemDelete_Click(object sender, EventArgs e)
        {
            List<Upload> uploads = SelectedUploads();
            if (uploads.Count > 0)
            {
                // Yes is the default button; on Yes, OnDeletedUpload is passed as the callback and
                // receives an upload and a success flag.
                if (MessageBox.Show(this, resources["UploadForm.ConfirmRemove"], resources["UploadForm.ConfirmRemove.Title"], MessageBoxButtons.YesNo, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                {
                    UploadUtil.DeleteUploads(uploads, OnDeletedUpload);
                }
            }
        }

        private List<Upload> SelectedUploads()
        {
            return tableUploads.GetSelectedItems();
        }

        private void tableUploads_DoubleClickItem(Upload item, int column, String columnKey)
        {
            // The icon and info columns ignore double-clicks; otherwise OpenUploadGarnefen is
            // tried first and OpenUploadLink runs only if it returns false.
            if(columnKey != "icon" && columnKey != "info" && !UploadUtilWindows.OpenUploadGarnefen(item))
            {
                UploadUtilWindows.OpenUploadLink(item);
            }
        }

        private void uploadsCMenuItemShowLog_Click(object sender, EventArgs e)
        {
            List<Upload> uploads = SelectedUploads();
            if (uploads.Count == 1)
            {
                UploadUtilWindows.ShowLog(uploads[0]);
            }
        }

        private void tableUploads_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F5)
                Reload(true);
        }

        private void uploadsCMenuItemToggleAutoupload_Click(object sender, EventArgs e)
        {
            UploadUtil.ToggleAutoUpload(SelectedUploads(), OnToggledAutoupload);
        }

        private void StartAutoRefresh()
        {
            ThreadUtil.StartThread("Upload-AutoRefresh", delegate
            {
                while (true)
                {
                    // Sleeping first means the first automatic reload comes 60 seconds after Load,
                    // which has already done the initial one.
                    Thread.Sleep(60 * 1000); // 60s
                    // Checked only after each sleep, so the thread can live up to 60 seconds past
                    // disposal.
                    if (IsDisposed)
                        break;

                    // Visible is read on the UI thread; the background reload shows no busy
                    // cursor.
                    ThreadUtilWindows.RunInMainThreadWait(this, delegate
                    {
                        if (Visible)
                            Reload(false);
                    });
                }
            });
        }

        private void uploadsCMenuItemOpenEditform_Click(object sender, EventArgs e)
        {
            List<Upload> list = SelectedUploads();
            if (list.Count == 1)
            {
                AppCommandsWindowsZalraDor.Instance.OpenEditUpload(list[0]);
            }
        }

        public Bookmark GetBookmark()
        {
            List<Upload> selectedUploads = SelectedUploads();
            // Null when zero or several rows are selected, since a bookmark is made from exactly
            // one upload.
            if (selectedUploads.Count != 1)
                return null;
            return ServerUtil.CreateBookmark(selectedUploads[0].ToGarnefen());
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.uploadsCMenu = new ContextMenuStrip(this.components);
            this.uploadsCMenuItemDelete = new ToolStripMenuItem();
            this.uploadsCMenuItemToggleAutoupload = new ToolStripMenuItem();
            this.uploadsCMenuItemOpenEditform = new ToolStripMenuItem();
            this.uploadsCMenuItemShowLog = new ToolStripMenuItem();
            this.tableUploads = new TableUpload();
            this.uploadsCMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // uploadsCMenu
            // 
            this.uploadsCMenu.Items.AddRange(new ToolStripItem[] {
                this.uploadsCMenuItemOpenEditform,
                this.uploadsCMenuItemDelete,
                this.uploadsCMenuItemToggleAutoupload,
                this.uploadsCMenuItemShowLog});
            this.uploadsCMenu.Name = "uploadsCMenu";
            this.uploadsCMenu.RenderMode = ToolStripRenderMode.System;
            this.uploadsCMenu.ShowImageMargin = false;
            this.uploadsCMenu.Size = new Size(128, 114);
            this.uploadsCMenu.Opening += new CancelEventHandler(this.uploadsCMenu_Opening);
            // 
            // uploadsCMenuItemDelete
            // 
            this.uploadsCMenuItemDelete.Name = "uploadsCMenuItemDelete";
            this.uploadsCMenuItemDelete.Size = new Size(127, 22);
            this.uploadsCMenuItemDelete.Text = "Delete";
            this.uploadsCMenuItemDelete.Click += new EventHandler(this.uploadsCMenuItemDelete_Click);
            // 
            // uploadsCMenuItemToggleAutoupload
            // 
            this.uploadsCMenuItemToggleAutoupload.Name = "uploadsCMenuItemToggleAutoupload";
            this.uploadsCMenuItemToggleAutoupload.Size = new Size(127, 22);
            this.uploadsCMenuItemToggleAutoupload.Text = "Toggle autoupload";
            this.uploadsCMenuItemToggleAutoupload.Visible = false;
            this.uploadsCMenuItemToggleAutoupload.Click += new EventHandler(this.uploadsCMenuItemToggleAutoupload_Click);
            // 
            // uploadsCMenuItemOpenEditform
            // 
            this.uploadsCMenuItemOpenEditform.Name = "uploadsCMenuItemOpenEditform";
            this.uploadsCMenuItemOpenEditform.Size = new Size(127, 22);
            this.uploadsCMenuItemOpenEditform.Text = "Edit";
            this.uploadsCMenuItemOpenEditform.Click += new EventHandler(this.uploadsCMenuItemOpenEditform_Click);
            // 
            // uploadsCMenuItemShowLog
            // 
            this.uploadsCMenuItemShowLog.Name = "uploadsCMenuItemShowLog";
            this.uploadsCMenuItemShowLog.Size = new Size(127, 22);
            this.uploadsCMenuItemShowLog.Text = "Show log";
            this.uploadsCMenuItemShowLog.Visible = false;
            this.uploadsCMenuItemShowLog.Click += new EventHandler(this.uploadsCMenuItemShowLog_Click);
            // 
            // tableUploads
            // 
            this.tableUploads.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)
                        | AnchorStyles.Right)));
            this.tableUploads.BackColor = SystemColors.Control;
            this.tableUploads.CanChangeSelection = true;
            this.tableUploads.ContextMenuStrip = this.uploadsCMenu;
            this.tableUploads.Font = new Font("Microsoft Sans Serif", 8.25F);
            this.tableUploads.HeaderHeight = 18;
            this.tableUploads.ItemHeight = 16;
            this.tableUploads.Location = new Point(8, 0);
            this.tableUploads.Name = "tableUploads";
            this.tableUploads.ScrollBarAlwaysVisible = false;
            this.tableUploads.SelectionMode = SelectionMode.MultiExtended;
            this.tableUploads.Size = new Size(601, 344);
            this.tableUploads.TabIndex = 0;
            this.tableUploads.Sort += new Table<Upload>.SortEventHandler(this.tableUploads_Sort);
            this.tableUploads.KeyDown += new KeyEventHandler(this.tableUploads_KeyDown);
            this.tableUploads.DoubleClickItem += new Table<Upload>.ClickItemHandler(this.tableUploads_DoubleClickItem);
            // 
            // MyUploadsPanel
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tableUploads);
            this.Name = "MyUploadsPanel";
            this.Size = new Size(612, 357);
            this.Load += new EventHandler(this.MyUploadsPanel_Load);
            this.uploadsCMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private void OnDeletedUpload(Upload upload, bool success)
        {
            // Failed deletes leave the table as it was.
            if (success && !IsDisposed)
            {
                ThreadUtilWindows.RunInMainThreadWait(this, delegate
                {
                    // The upload is removed from both the selection and the items so the reapplied
                    // selection only holds rows still in the table.
                    List<Upload> selectedUploads = tableUploads.GetSelectedItems();
                    selectedUploads.Remove(upload);
                    tableUploads.Items.Remove(upload);
                    tableUploads.SetSelection(selectedUploads);
                    tableUploads.Refresh();
                });
            }
        }

        private void OnToggledAutoupload(Upload upload, bool success)
        {
            // The table is redrawn whether or not the toggle succeeded.
            ThreadUtilWindows.RunInMainThreadNoWait(this, delegate
            {
                tableUploads.Refresh();
            });
        }
    }
}
