/*
 * Shows one page of uploads for a category, either newest or best-rated, fetched over RPC on a
 * background thread. LoadUploads cancels any running load, turns currentPage into a row offset and
 * starts a LoadUploadsThread, whose Run hands the result to UploadsLoaded; that switches to the UI
 * thread, sorts with the remembered sort column, fills the table and rebuilds the page controls.
 * Page links, previous/next buttons and F5 all go back through SetPage or LoadUploads. The table
 * uses the context menu of a hidden ThreadContextControl, and for admins the upload items are
 * inserted into it and shown according to the selection. Run reads bestMode when the worker
 * executes, so SetMode must be called before LoadUploads for the mode to apply.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.controls;
using NntpApp.forms;
using NntpApp.nntp;
using NntpApp.nntp.bookmark;
using NntpApp.nntp.server;
using NntpApp.util;

namespace NntpApp.nntp.upload {
    public class BrowseUploadsListPanel : UserControl, BookmarkTab {
        /// <summary>
        /// Page size used both for the RPC request and for the page count; page 3 asks for rows
        /// starting at offset 400.
        /// </summary>
        private const int NUM_ROWS_PER_PAGE = 200;
        private static readonly XResource resources = new XResource("nntp/upload/BrowseUploadsListPanel");

        /// <summary>
        /// Set by DisplayPages from the server's total; it is zero until the first load completes,
        /// so SetPage rejects every page until then.
        /// </summary>
        private int numPages;
        /// <summary>
        /// One-based page number; LoadUploads resets it to 1 when the category changes.
        /// </summary>
        private int currentPage;
        /// <summary>
        /// The load in progress, or null. Cancel only stops the result from being shown; the
        /// request itself still runs to the end.
        /// </summary>
        private LoadUploadsThread thread;
        private PresetGroupCategory category;
        private bool bestMode;
        /// <summary>
        /// The sort column and direction are remembered so each newly loaded page is sorted the
        /// same way as the last header click.
        /// </summary>
        private string currentSortName;
        private bool currentAsc;

        private IContainer components = null;
        private ThreadButtonBar threadButtonBar;
        private NavigationButton btnPages;
        private Label lbPages;
        private LinkListControl lcPages;
        private TableUpload table;
        private ContextMenuStrip ctxMenu;
        private ToolStripMenuItem ctxUploadAutoCommand;
        private ToolStripMenuItem ctxUploadHistory;
        private ThreadContextControl garnefenSupport;
        private ToolStripSeparator separatorCtxUpload;
        private ToolStripMenuItem ctxEditUpload;
        private ToolStripMenuItem ctxDeleteUpload;

        public BrowseUploadsListPanel() {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            numPages = 0;
            currentPage = 1;
            thread = null;
            category = null;
            currentSortName = "Date";
            currentAsc = true;

            // All four init calls use controls created by InitializeComponent, so they have to
            // follow it.
            InitTableColumns();
            WinUtil.InitColors(this);
            InitContextMenu();
            InitControls();
        }

        /// <summary>
        /// Best mode sorts by rating and normal mode by date; the sort direction stays as it was.
        /// Nothing is reloaded here.
        /// </summary>
        public void SetMode(bool bestUploads) {
            bestMode = bestUploads;
            if(bestUploads) {
                currentSortName = "Rating";
            } else {
                currentSortName = "Date";
            }
            // Rows already in the table are sorted again by SortUploads when the next load
            // arrives.
            table.SetSort(currentSortName, currentAsc);
        }

        private void InitControls() {
            // Both buttons stay disabled until the first result lets DisplayPages know how many
            // pages exist.
            btnPages.SetPreviousEnabled(false);
            btnPages.SetNextEnabled(false);
            btnPages.PreviousClicked += GoPreviousPage;
            btnPages.NextClicked += GoNextPage;
            lbPages.Text = resources["lbPages"];
        }

        /// <summary>
        /// The hidden ThreadContextControl supplies the table's context menu. Its own items act on
        /// the garnefens of the selected uploads.
        /// </summary>
        private void InitContextMenu() {
            garnefenSupport.Visible = false;
            table.ContextMenuStrip = garnefenSupport.ctxMenu;
            garnefenSupport.SetSelectionSource(GetSelectedGarnefens);

            // Admin operations
            if(Program.IsFreezoneAdmin) {
                ctxUploadAutoCommand.Image = Images.ArrowRightGreen;
                ctxUploadHistory.Image = Images.Text;
                ctxEditUpload.Image = Images.Edit;
                ctxEditUpload.Text = NewUploadForm.TitleEdit;
                ctxDeleteUpload.Text = MyUploadsPanel.resources["ctxDeleteUpload"];
                ctxDeleteUpload.Image = Images.Delete;
                garnefenSupport.ctxMenu.Items.Insert(0, ctxEditUpload);
                garnefenSupport.ctxMenu.Items.Insert(1, ctxDeleteUpload);
                garnefenSupport.ctxMenu.Items.Insert(2, ctxUploadAutoCommand);
                garnefenSupport.ctxMenu.Items.Insert(3, ctxUploadHistory);
                garnefenSupport.ctxMenu.Items.Insert(4, separatorCtxUpload);
                // The Opening handler shows or hides the inserted items by the number of selected
                // uploads that have a garnefen.
                garnefenSupport.ctxMenu.Opening += ctxMenu_Opening;
            }
        }

        private void InitTableColumns() {
            // Icon
            UploadTableUtil.AddColumnIcon(table);

            // Date
            Table<Upload>.Column column;
            // FormatUploaded reads bestMode on every call, so the date format follows the current
            // mode.
            column = table.AddDateColumn(
                "Date",
                resources["ListheaderUploaded"],
                FormatUploaded,
                80
            );

            // Newsgroup
            column = table.AddColumn("Newsgroup", resources["ListheaderNewsgroup"], 90);
            column.AddTextStyle(GetNewsgroupStyle);

            // Filesize
            column = table.AddSizeColumn("Filesize", resources["ListheaderFilesize"], FormatFileSize, 55);

            // Info icons
            UploadTableUtil.AddColumnInfo(table);

            // Average user rating
            UploadTableUtil.AddColumnRating(ZalraDor.Instance, table);

            // Title
            UploadTableUtil.AddColumnTitle(table, 300);

            // Set default sort
            table.SetSort(currentSortName, currentAsc);
        }

        /// <summary>
        /// Starting a load always cancels the previous one first, so only the latest request can
        /// reach UploadsLoaded.
        /// </summary>
        public void LoadUploads(PresetGroupCategory category) {
            if(thread != null) {
                thread.Cancel();
                thread = null;
            }
            // Compared by reference: passing the same category object keeps the current page,
            // which is how F5 and page changes reload in place.
            if(category != this.category) {
                this.currentPage = 1;
            }
            this.category = category;
            // Zero-based row offset from the one-based page, for example page 1 gives 0 and page 2
            // gives 200.
            int start = (currentPage-1)*NUM_ROWS_PER_PAGE;
            thread = new LoadUploadsThread(this, category, start, NUM_ROWS_PER_PAGE);
        }

        public void Clear() {
            table.Clear();
        }

        /// <summary>
        /// Called from the worker thread. A failed load arrives as null with a total of 0, which
        /// gives an empty table and zero pages.
        /// </summary>
        private void UploadsLoaded(List<Upload> uploads, int totalNumResults) {
            thread = null;
            // The table and page controls are touched only inside this delegate, which runs on the
            // UI thread.
            ThreadUtilWindows.RunInMainThreadWait(this, delegate() {
                if(uploads == null) {
                    uploads = new List<Upload>();
                }
                SortUploads(uploads);
                table.Items = uploads;
                table.SetNoSelection();
                table.SetNoFocus();
                table.ScrollTo(0);
                table.Refresh();
                threadButtonBar.SetThread(null);
                DisplayPages(totalNumResults);
            });
        }

        private void DisplayPages(int totalNumResults) {
            // Rounds up, so 401 results give (401+199)/200 = 3 pages, 400 give 2 and 0 give 0.
            numPages = (totalNumResults + NUM_ROWS_PER_PAGE - 1) / NUM_ROWS_PER_PAGE;
            // OnPageClicked receives the chosen page when a link is clicked.
            lcPages.SetupPages(currentPage, numPages, 8, OnPageClicked, null);
            lbPages.Visible = true;
            lcPages.Visible = true;
            // With zero pages and currentPage 1 both buttons are disabled.
            btnPages.SetPreviousEnabled(currentPage > 1);
            btnPages.SetNextEnabled(currentPage < numPages);
        }

        private void OnPageClicked(object pageObj) {
            // The page object is expected to be a boxed int.
            SetPage((int)pageObj);
        }

        private void SetPage(int page) {
            // Out-of-range pages are ignored, so Previous on page 1 or Next on the last page does
            // nothing.
            if(page >= 1 && page <= numPages) {
                currentPage = page;
                LoadUploads(category);
            }
        }
        private void UploadsListPanel_Load(object sender, EventArgs e) {
            using(Graphics g = CreateGraphics()) {
                WinUtil.FixLayout(g, btnPages, lbPages, lcPages);
                // Stretches the page links to the right edge of the panel after the layout fix.
                lcPages.Width = Width - lcPages.Left;
            }
        }
        private void SortUploads(List<Upload> uploads) {
            Upload.Sort(uploads, currentSortName, currentAsc);
        }

        /// <summary>
        /// Handles the table's Sort event; the list is sorted in place and the choice is kept for
        /// later loads.
        /// </summary>
        private void OnColumnHeaderClicked(List<Upload> uploads, string columnName, bool asc) {
            currentSortName = columnName;
            currentAsc = asc;
            SortUploads(uploads);
        }

        private List<Upload> GetSelectedItems() {
            return table.GetSelectedItems();
        }

        /// <summary>
        /// Uploads whose ToGarnefen returns null are skipped.
        /// </summary>
        private List<Garnefen> GetSelectedGarnefens() {
            // Also used as the selection source of the hidden ThreadContextControl and by
            // ctxMenu_Opening and GetBookmark.
            List<Garnefen> garnefens = new List<Garnefen>();
            foreach(Upload upload in GetSelectedItems()) {
                Garnefen garnefen = upload.ToGarnefen();
                if(garnefen != null) {
                    garnefens.Add(garnefen);
                }
            }
            return garnefens;
        }

        private void UploadsListPanel_DoubleClickItem(Upload upload, int column, string name) {
            // Double-clicks in the Info or Poster column do nothing here; any other column opens
            // the upload's garnefen.
            if(name != "Info" && name != "Poster") {
                UploadUtilWindows.OpenUploadGarnefen(upload);
            }
        }

        private void ctxDeleteUpload_Click(object sender, EventArgs e) {
            UploadUtil.DeleteUploads(GetSelectedItems(), OnUploadDeleted);
        }

        private void ctxUploadHistory_Click(object sender, EventArgs e) {
            List<Upload> uploads = GetSelectedItems();
            // History is shown only when exactly one upload is selected.
            if(uploads.Count == 1) {
                UploadUtilWindows.ShowLog(uploads[0]);
            }
        }

        private void ctxToggleAutoReup_Click(object sender, EventArgs e) {
            // ToggledAutoUpload repaints the table after each toggle, whether it succeeded or not.
            UploadUtil.ToggleAutoUpload(GetSelectedItems(), ToggledAutoUpload);
        }

        private void table_SelectionChanged(List<Upload> uploads) {
            // The button bar follows the table selection, as a list of garnefens.
            threadButtonBar.SetThreads(Upload.ToGarnefenList(uploads));
        }

        private void table_KeyDown(object sender, KeyEventArgs e) {
            // F5 reloads the same category and page; marking the key handled stops further
            // processing of it.
            if(e.KeyCode == Keys.F5) {
                e.Handled = true;
                LoadUploads(category);
            }
        }

        private void ctxEditUpload_Click(object sender, EventArgs e) {
            List<Upload> uploads = GetSelectedItems();
            if(uploads.Count == 1) {
                AppCommandsWindows.Instance.OpenEditUpload(uploads[0]);
            }
        }


        /// <summary>
        /// Counts only uploads that have a garnefen, so an upload without one does not enable
        /// edit, history or delete.
        /// </summary>
        private void ctxMenu_Opening(object sender, CancelEventArgs e) {
            var len = GetSelectedGarnefens().Count;
            // For example, two selected uploads with garnefens show separator, delete and
            // auto-reupload but hide edit and history.
            separatorCtxUpload.Visible = len >= 1;
            ctxUploadHistory.Visible = len == 1;
            ctxEditUpload.Visible = len == 1;
            ctxDeleteUpload.Visible = len >= 1;
            ctxUploadAutoCommand.Visible = len >= 1;
        }

        /// <summary>
        /// The Delete menu item is wired to this handler. An empty selection returns at once;
        /// otherwise DeleteUploadResult is called for each result.
        /// </summary>
        private void ctxDeleteUpload_Click_1(object sender, EventArgs e) {
            var items = GetSelectedItems();

            if(items.Count < 1) return;

            UploadUtil.DeleteUploads(items, DeleteUploadResult);
        }

        private string FormatUploaded(Upload upload) {
            // The date format depends on the mode.
            return bestMode
                ? NntpUtil.FormatDateYear(upload.Uploaded)
                : NntpUtil.FormatDate(upload.Uploaded);
        }

        private static XTextStyle GetNewsgroupStyle(Upload upload) {
            return NntpUtil.FormatNewsgroup(upload.Newsgroup);
        }

        private static XTextStyle FormatFileSize(Upload upload) {
            return NntpUtil.FormatSizeStyle(upload.FileSize);
        }

        /// <summary>
        /// A bookmark is made only for exactly one selected garnefen. Otherwise null is returned.
        /// </summary>
        public Bookmark GetBookmark() {
            var garnefens = GetSelectedGarnefens();
            return garnefens.Count != 1 ? null : ZalraDorUtil.CreateBookmark(garnefens[0]);
        }

        protected override void Dispose(bool disposing) {
            if(disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.lbPages = new System.Windows.Forms.Label();
            this.ctxMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ctxEditUpload = new System.Windows.Forms.ToolStripMenuItem();
            this.ctxUploadAutoCommand = new System.Windows.Forms.ToolStripMenuItem();
            this.ctxUploadHistory = new System.Windows.Forms.ToolStripMenuItem();
            this.separatorCtxUpload = new System.Windows.Forms.ToolStripSeparator();
            this.threadButtonBar = new NntpApp.forms.ThreadButtonBar();
            this.btnPages = new NntpApp.controls.NavigationButton();
            this.table = new NntpApp.controls.TableUpload();
            this.lcPages = new NntpApp.controls.LinkListControl();
            this.garnefenSupport = new NntpApp.forms.ThreadContextControl();
            this.ctxDeleteUpload = new System.Windows.Forms.ToolStripMenuItem();
            this.ctxMenu.SuspendLayout();
            this.SuspendLayout();
            //
            // lbPages
            //
            this.lbPages.BackColor = System.Drawing.SystemColors.Control;
            this.lbPages.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lbPages.Location = new System.Drawing.Point(164, 39);
            this.lbPages.Name = "lbPages";
            this.lbPages.Size = new System.Drawing.Size(40, 20);
            this.lbPages.TabIndex = 30;
            this.lbPages.Text = "Pages:";
            this.lbPages.Visible = false;
            //
            // ctxMenu
            //
            this.ctxMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
                this.ctxEditUpload,
                this.ctxDeleteUpload,
                this.ctxUploadAutoCommand,
                this.ctxUploadHistory,
                this.separatorCtxUpload});
            this.ctxMenu.Name = "ctxMenu";
            this.ctxMenu.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.ctxMenu.ShowImageMargin = false;
            this.ctxMenu.Size = new System.Drawing.Size(128, 120);
            //
            // ctxEditUpload
            //
            this.ctxEditUpload.Name = "ctxEditUpload";
            this.ctxEditUpload.Size = new System.Drawing.Size(127, 22);
            this.ctxEditUpload.Text = "Edit";
            this.ctxEditUpload.Click += new System.EventHandler(this.ctxEditUpload_Click);
            //
            // ctxUploadAutoCommand
            //
            this.ctxUploadAutoCommand.Name = "ctxUploadAutoCommand";
            this.ctxUploadAutoCommand.Size = new System.Drawing.Size(127, 22);
            this.ctxUploadAutoCommand.Text = "Auto reupload";
            this.ctxUploadAutoCommand.Visible = false;
            this.ctxUploadAutoCommand.Click += new System.EventHandler(this.ctxToggleAutoReup_Click);
            //
            // ctxUploadHistory
            //
            this.ctxUploadHistory.Name = "ctxUploadHistory";
            this.ctxUploadHistory.Size = new System.Drawing.Size(127, 22);
            this.ctxUploadHistory.Text = "History";
            this.ctxUploadHistory.Click += new System.EventHandler(this.ctxUploadHistory_Click);
            //
            // separatorCtxUpload
            //
            this.separatorCtxUpload.Name = "separatorCtxUpload";
            this.separatorCtxUpload.Size = new System.Drawing.Size(124, 6);
            //
            // threadButtonBar
            //
            this.threadButtonBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.threadButtonBar.BackColor = System.Drawing.Color.Transparent;
            this.threadButtonBar.Location = new System.Drawing.Point(0, 1);
            this.threadButtonBar.Name = "threadButtonBar";
            this.threadButtonBar.Size = new System.Drawing.Size(685, 36);
            this.threadButtonBar.TabIndex = 32;
            //
            // btnPages
            //
            this.btnPages.Location = new System.Drawing.Point(8, 35);
            this.btnPages.Name = "btnPages";
            this.btnPages.Size = new System.Drawing.Size(152, 24);
            this.btnPages.TabIndex = 31;
            //
            // table
            //
            this.table.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.table.BackColor = System.Drawing.SystemColors.Control;
            this.table.CanChangeSelection = true;
            this.table.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.table.HeaderHeight = 18;
            this.table.ItemHeight = 16;
            this.table.Location = new System.Drawing.Point(0, 65);
            this.table.Margin = new System.Windows.Forms.Padding(0);
            this.table.Name = "table";
            this.table.ScrollBarAlwaysVisible = false;
            this.table.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.table.Size = new System.Drawing.Size(688, 520);
            this.table.TabIndex = 28;
            this.table.SelectionChanged += new NntpApp.controls.Table<Upload>.SelectionChangedHandler(this.table_SelectionChanged);
            this.table.Sort += new NntpApp.controls.Table<Upload>.SortEventHandler(this.OnColumnHeaderClicked);
            this.table.KeyDown += new System.Windows.Forms.KeyEventHandler(this.table_KeyDown);
            this.table.DoubleClickItem += new NntpApp.controls.Table<Upload>.ClickItemHandler(this.UploadsListPanel_DoubleClickItem);
            //
            // lcPages
            //
            this.lcPages.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lcPages.BackColor = System.Drawing.SystemColors.Control;
            this.lcPages.ColorMouseOver = System.Drawing.Color.Red;
            this.lcPages.ColorNormal = System.Drawing.Color.MediumBlue;
            this.lcPages.ColorText = System.Drawing.Color.Black;
            this.lcPages.ColorVisited = System.Drawing.Color.FromArgb(50, 25, 139);
            this.lcPages.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Underline);
            this.lcPages.FontText = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.lcPages.HSpace = 5;
            this.lcPages.Location = new System.Drawing.Point(204, 39);
            this.lcPages.Name = "lcPages";
            this.lcPages.Size = new System.Drawing.Size(456, 20);
            this.lcPages.TabIndex = 29;
            this.lcPages.Visible = false;
            //
            // garnefenSupport
            //
            this.garnefenSupport.Location = new System.Drawing.Point(480, 530);
            this.garnefenSupport.Name = "garnefenSupport";
            this.garnefenSupport.Size = new System.Drawing.Size(159, 32);
            this.garnefenSupport.TabIndex = 33;
            this.garnefenSupport.Visible = false;
            //
            // ctxDeleteUpload
            //
            this.ctxDeleteUpload.Name = "ctxDeleteUpload";
            this.ctxDeleteUpload.Size = new System.Drawing.Size(127, 22);
            this.ctxDeleteUpload.Text = "Delete";
            this.ctxDeleteUpload.Click += new System.EventHandler(this.ctxDeleteUpload_Click_1);
            //
            // BrowseUploadsListPanel
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.threadButtonBar);
            this.Controls.Add(this.btnPages);
            this.Controls.Add(this.garnefenSupport);
            this.Controls.Add(this.lbPages);
            this.Controls.Add(this.table);
            this.Controls.Add(this.lcPages);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "BrowseUploadsListPanel";
            this.Size = new System.Drawing.Size(688, 587);
            this.Load += new System.EventHandler(this.UploadsListPanel_Load);
            this.ctxMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private void GoPreviousPage(object sender, EventArgs e) {
            SetPage((currentPage-1));
        }

        private void GoNextPage(object sender, EventArgs e) {
            SetPage((currentPage+1));
        }

        private void OnUploadDeleted(Upload upload, bool success) {
            if(!success) {
                return;
            }
            ThreadUtilWindows.RunInMainThreadWait(this, delegate {
                table.Items.Remove(upload);
                table.SetNoSelection();
                table.Refresh();
                threadButtonBar.SetThread(null);
            });
        }

        /// <summary>
        /// Runs without waiting for the UI thread; success is not checked because only a repaint is
        /// needed.
        /// </summary>
        private void ToggledAutoUpload(Upload upload, bool success) {
            ThreadUtilWindows.RunInMainThreadNoWait(this, delegate() {
                table.Refresh();
            });
        }

        /// <summary>
        /// Failures are ignored, and so are results that arrive after the panel has been disposed.
        /// </summary>
        private void DeleteUploadResult(Upload upload, bool success) {
            if(!success || IsDisposed) {
                return;
            }
            ThreadUtilWindows.RunInMainThreadWait(this, delegate() {
                // The deleted upload is taken out of the current selection, and the remaining
                // uploads are selected again after the row is removed.
                List<Upload> selItems = table.GetSelectedItems();
                selItems.Remove(upload);
                table.Items.Remove(upload);
                table.SetSelection(selItems);
                table.Refresh();
            });
        }

        /// <summary>
        /// Starting happens in the constructor: it marks the application busy and launches the
        /// worker at once. The volatile cancel flag is written on the UI thread and read by the
        /// worker.
        /// </summary>
        private class LoadUploadsThread {
            private BrowseUploadsListPanel parent;
            private PresetGroupCategory category;
            private int start;
            private int num;
            private volatile bool cancel;

            public LoadUploadsThread(BrowseUploadsListPanel parent, PresetGroupCategory category, int start, int num) {
                this.cancel = false;
                this.parent = parent;
                this.category = category;
                this.start = start;
                this.num = num;
                // Paired with SetBusy(false) in Run's finally block, so the busy state clears
                // after success, failure or cancel.
                SetBusy(true);
                ThreadUtil.StartThread("Load uploads", Run);
            }

            public void Cancel() {
                cancel = true;
            }

            private void SetBusy(bool busy) {
                WinUtil.SetBusy(busy);
            }

            private void Run() {
                try {
                    List<Upload> uploads;
                    int totalNum = 0;
                    // A null category is sent as ID 0.
                    using(RpcClient cl = new RpcClient(RpcClient.ServerType.Public)) {
                        string uploadType = parent.bestMode ? "upload_best" : "upload_newest";
                        uploads = UploadRPC.GetUploadList(cl, uploadType, category==null ? 0 : category.ID, start, num, out totalNum);
                    }
                    // A cancelled load is dropped, so a superseded page cannot overwrite the newer
                    // one.
                    if(!cancel) {
                        parent.UploadsLoaded(uploads, totalNum);
                    }
                } catch(Exception ex) {
                    // An uncancelled failure shows an empty list; the exception is logged in
                    // either case.
                    if(!cancel) {
                        parent.UploadsLoaded(null, 0);
                    }
                    AppLog.Log(ex);
                } finally {
                    SetBusy(false);
                }
            }
        }
    }
}
