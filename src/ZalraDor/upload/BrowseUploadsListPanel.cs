/*
 * Shows a paged list of uploads in a table, either the latest uploads or the best-rated ones for a
 * category, 200 per page. LoadUploads cancels any pending UploadLoader and starts a new one, which
 * fetches one page over RPC on a background thread. The loader hands its result to UploadsLoaded,
 * which switches to the UI thread to sort the rows, fill the table and rebuild the page links from
 * the total count. The Previous and Next buttons and the page links go through Navigate; F5 calls
 * LoadUploads directly. All of these share curPage, curCategory and the sort fields. When
 * Program.IsFreezoneAdmin is set, edit, remove, auto-upload and info items are added to the
 * context menu and shown according to the selection.
 */
namespace ZalraDor.upload {
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Threading;
	using System.Windows.Forms;
	using NntpApp;
	using NntpApp.bookmark;
	using NntpApp.controls;
	using NntpApp.controls.tablelayer;
	using NntpApp.garnefen;
	using NntpApp.nntp;
	using NntpApp.nntp.bookmark;
	using NntpApp.nntp.server;
	using NntpApp.nntp.upload;
	using NntpApp.util;
	using ZalraDor.garnefen;
	using ZalraDor.nntp;

	public class BrowseUploadsListPanel : UserControl, BookmarkTab {
		private static readonly XResource resources = new XResource("ZalraDor.upload.BrowseUploadsListPanel");

		/// <summary>
		/// Page size: it is both the number of rows requested and the divisor used to turn the
		/// server's total into a page count.
		/// </summary>
		private const int NUM_UPLOADS_PER_PAGE = 200;

		/// <summary>
		/// Page count from the last load; it stays 0 until the first result, so Navigate rejects
		/// every page before then.
		/// </summary>
		private int numPages;
		/// <summary>
		/// One-based page index.
		/// </summary>
		private int curPage;

		/// <summary>
		/// The single pending loader, if any; each new load replaces it.
		/// </summary>
		private UploadLoader loader;

		private PresetGroupCategory curCategory;
		/// <summary>
		/// Chooses the "best" list type, the rating sort and the date-with-year column format.
		/// </summary>
		private bool bestUploads;

		private string sortBy;
		private bool sortAsc;

		private Timer<Upload> updateLayerTimer;

		private IContainer components;
		private GarnefenToolbar fgToolbar;
		private NavigationButton btnNavigate;
		private Label lblPage;
		private LinkListControl linkPages;
		private TableUpload table;
		private ContextMenuStrip contextMenu;
		private ToolStripMenuItem menuItemDload;
		private ToolStripMenuItem menuItemInfo;
		private GarnefenContextControl contextControl;
		private ToolStripSeparator seperator;
		private ToolStripMenuItem menuItemEdit;
		private ToolStripMenuItem menuItemRemove;

		public BrowseUploadsListPanel() {
			this.numPages = 0;
			this.curPage = 1;
			this.loader = null;
			this.curCategory = null;
			this.sortBy = UploadProp.UPLOADED;
			this.sortAsc = true;
			this.components = null;

			// InitTable and InitContextMenu use controls created here, so they must run after it.
			this.InitializeComponent();
			this.InitTable();

			WinUtil.InitColors(this);
			this.InitContextMenu();
			this.InitForm();
		}

		/// <summary>
		/// Only changes the sort; nothing is reloaded until LoadUploads runs, and the loader then
		/// reads bestUploads for the list type.
		/// </summary>
		public void SetMode(bool bestUploads) {
			this.bestUploads = bestUploads;
			if (bestUploads) {
				this.sortBy = UploadProp.RATING;
			} else {
				this.sortBy = UploadProp.UPLOADED;
			}
			this.table.SetSort(this.sortBy, this.sortAsc);
		}

		private void InitForm() {
			this.btnNavigate.SetPreviousEnabled(false);
			this.btnNavigate.SetNextEnabled(false);
			this.btnNavigate.PreviousClicked += new EventHandler(this.PreviousClicked);
			this.btnNavigate.NextClicked += new EventHandler(this.NextClicked);

			this.lblPage.Text = resources["Text.Page"];
		}

		private void InitContextMenu() {
			this.contextControl.Visible = false;
			this.contextControl.Visible = false;
			// The context control's menu becomes the table's menu; the control itself is removed
			// from the panel, so only its menu is used.
			this.table.ContextMenuStrip = this.contextControl.GetContextMenu();
			this.Controls.Remove(this.contextControl);
			this.contextControl.SetSelectionSource(new GarnefenContextControlBase.SelectionSource(this.GetSelectedGarnefens));

			if (Program.IsFreezoneAdmin) {
				this.menuItemDload.Image = Images.ArrowRightGreen;
				this.menuItemInfo.Image = Images.Text;
				this.menuItemEdit.Image = Images.Edit;
				this.menuItemEdit.Text = NewUploadForm.TitleEdit;
				this.menuItemRemove.Text = MyUploadsPanel.resources["Text.Remove"];
				this.menuItemRemove.Image = Images.Delete;
				// The admin items go ahead of the context control's own entries, in this order:
				// edit, remove, auto-upload, info, separator.
				this.contextControl.GetContextMenu().Items.Insert(0, this.menuItemEdit);
				this.contextControl.GetContextMenu().Items.Insert(1, this.menuItemRemove);
				this.contextControl.GetContextMenu().Items.Insert(2, this.menuItemDload);
				this.contextControl.GetContextMenu().Items.Insert(3, this.menuItemInfo);
				this.contextControl.GetContextMenu().Items.Insert(4, this.seperator);
				this.contextControl.GetContextMenu().Opening += new CancelEventHandler(this.contextControl_Opening);
			}
		}

		private void InitTable() {
			UploadTableUtil.AddColumnIcon(this.table);
			Table<Upload>.Column c1 = this.table.AddDateColumn(UploadProp.UPLOADED, resources["Column.Uploaded"], new Table<Upload>.GetText(this.GetTextUploaded), 80);
			this.table.AddNewsgroupColumn(UploadProp.NEWSGROUP, resources["Column.Group"], ToStyleTextNewsgroup, 90);
			this.table.AddSizeColumn(UploadProp.FILE_SIZE, resources["Column.Size"], ToTextSize, 55);
			UploadTableUtil.AddColumnInfo(this.table);
			UploadTableUtil.AddColumnRating(WinUtil.MainWindow.GetControl(), this.table);
			UploadTableUtil.AddColumnTitle(this.table, 300);

			this.table.AddLayerElement(new NntpApp.controls.tablelayer.UploadLayerElement());

			// Keeps the table's sort indicator in line with the initial sort fields.
			this.table.SetSort(this.sortBy, this.sortAsc);
		}

		/// <summary>
		/// Cancel only sets a flag, so the old thread keeps running and its result is dropped. The
		/// category is compared by reference, so a different object resets to page 1.
		/// </summary>
		public void LoadUploads(PresetGroupCategory category) {
			if (this.loader != null) {
				this.loader.Cancel();
				this.loader = null;
			}
			if (this.curCategory != category) {
				this.curPage = 1;
			}
			this.curCategory = category;

			// Zero-based offset, for example page 3 gives (3 - 1) * 200 = 400.
			int firstItem = (this.curPage - 1) * BrowseUploadsListPanel.NUM_UPLOADS_PER_PAGE;
			this.loader = new UploadLoader(this, category, firstItem, BrowseUploadsListPanel.NUM_UPLOADS_PER_PAGE);
		}

		public void Clear() {
			this.table.Clear();
		}

		/// <summary>
		/// Called on the loader thread and blocks it until the UI update finishes. A null list,
		/// from a failed load, becomes an empty table.
		/// </summary>
		private void UploadsLoaded(List<Upload> uploads, int numResults) {
			this.loader = null;
			ThreadUtilWindows.RunInMainThreadWait(this, new ThreadStart(delegate {
				if (uploads == null) {
					uploads = new List<Upload>();
				}
				// Sorted here so the rows follow the current column sort.
				this.SortUploads(uploads);
				this.table.Items = uploads;
				this.table.SetNoSelection();
				this.table.SetNoFocus();
				this.table.ScrollTo(0);
				this.table.Refresh();
				// The selection was just cleared, so the toolbar is given no thread.
				this.fgToolbar.SetThread(null);

				this.SetTotalNumResults(numResults);
			}));
		}

		private void SetTotalNumResults(int numResults) {
			// Ceiling division: 401 results give (401 + 199) / 200 = 3 pages. 0 results give 0
			// pages, and both buttons are then disabled.
			this.numPages = (numResults + BrowseUploadsListPanel.NUM_UPLOADS_PER_PAGE - 1) / BrowseUploadsListPanel.NUM_UPLOADS_PER_PAGE;

			// Each link's data is its page number, which linkPages_LinkClicked casts back to int.
			this.linkPages.SetupPages(this.curPage, this.numPages, 8, new LinkListControl.LinkClickedHandler(this.linkPages_LinkClicked), null);

			this.lblPage.Visible = true;
			this.linkPages.Visible = true;

			this.btnNavigate.SetPreviousEnabled(this.curPage > 1);
			this.btnNavigate.SetNextEnabled(this.curPage < this.numPages);
		}

		private void Navigate(int page) {
			// Out-of-range pages are ignored, so Previous on page 1 or Next on the last page does
			// nothing.
			if (page >= 1 && page <= this.numPages) {
				this.curPage = page;
				this.LoadUploads(this.curCategory);
			}
		}

		/// <summary>
		/// Runs on the Load event; after fixing the layout, the page links are stretched to the
		/// panel's right edge.
		/// </summary>
		private void LoadSettings(object sender, EventArgs e) {
			using (Graphics g = this.CreateGraphics()) {
				WinUtil.FixLayout(g, new object[]{this.btnNavigate, this.lblPage, this.linkPages});
				this.linkPages.Width = this.Width - this.linkPages.Left;
			}

			this.updateLayerTimer = new Timer<Upload>(this, this.table);
		}

		private void SortUploads(List<Upload> uploads) {
			Upload.Sort(uploads, this.sortBy, this.sortAsc);
		}

		/// <summary>
		/// Called by the table's sort event; the chosen column and direction are kept so later
		/// pages are sorted the same way.
		/// </summary>
		private void table_Sort(List<Upload> uploads, string prop, bool asc) {
			this.sortBy = prop;
			this.sortAsc = asc;

			this.SortUploads(uploads);
		}

		private void table_SelectionChanged(List<Upload> uploads) {
			// The toolbar gets only the selected uploads that map to a garnefen.
			this.fgToolbar.SetThreads(Upload.ToGarnefenList(uploads));
		}

		private void KeyDown(object sender, KeyEventArgs e) {
			// F5 reloads the current page of the current category.
			if (e.KeyCode == Keys.F5) {
				e.Handled = true;
				this.LoadUploads(this.curCategory);
			}
		}

		private void DoubleClickUpload(Upload upload, int columnIndex, String columnProp) {
			// Double-clicks on the comments column or the "extra" column do not open the upload.
			if (columnProp != UploadProp.COMMENTS && columnProp != "extra") {
				UploadUtilWindows.OpenUploadGarnefen(upload);
			}
		}

		public Bookmark GetBookmark() {
			List<Garnefen> threads = this.GetSelectedGarnefens();
			// A bookmark exists only for a single selected upload that maps to a garnefen;
			// otherwise this returns null.
			return threads.Count == 1 ? ServerUtil.CreateBookmark(threads[0]) : null;
		}

		private void menuItemDelete_Click(object sender, EventArgs e) {
			UploadUtil.DeleteUploads(this.GetSelectedUploads(), new UploadUtil.ActionFinishedDlg(this.DeleteFinished));
		}

		private void menuItemInfo_Click(object sender, EventArgs e) {
			// The log is shown only when exactly one row is selected.
			List<Upload> uploads = this.GetSelectedUploads();
			if (uploads.Count == 1) {
				UploadUtilWindows.ShowLog(uploads[0]);
			}
		}

		private List<Upload> GetSelectedUploads() {
			return this.table.GetSelectedItems();
		}

		/// <summary>
		/// Uploads whose ToGarnefen returns null are skipped, so the count can be lower than the
		/// number of selected rows.
		/// </summary>
		private List<Garnefen> GetSelectedGarnefens() {
			List<Garnefen> threads = new List<Garnefen>();
			foreach (Upload upload in this.GetSelectedUploads()) {
				Garnefen fg = upload.ToGarnefen();
				if (fg != null) {
					threads.Add(fg);
				}
			}
			return threads;
		}

		/// <summary>
		/// Counts selected uploads that map to a garnefen, not raw selected rows. Edit and log
		/// need exactly one.
		/// </summary>
		private void contextControl_Opening(object sender, CancelEventArgs e) {
			int count = this.GetSelectedGarnefens().Count;
			// With nothing usable selected, every admin item and the separator are hidden, leaving
			// only the context control's own entries.
			this.seperator.Visible = count >= 1;
			this.menuItemDload.Visible = count >= 1;
			this.menuItemEdit.Visible = count == 1;
			this.menuItemRemove.Visible = count >= 1;
			this.menuItemInfo.Visible = count == 1;
		}

		private string GetTextUploaded(Upload upload) {
			// The best list formats dates with FormatDateYear; the latest list uses FormatDate.
			if (!this.bestUploads) {
				return NntpUtil.FormatDate(upload.Uploaded);
			} else {
				return NntpUtil.FormatDateYear(upload.Uploaded);
			}
		}

		private static XTextStyle ToStyleTextNewsgroup(Upload upload) {
			return NntpUtil.FormatNewsgroup(upload.Newsgroup);
		}

		private static XTextStyle ToTextSize(Upload upload) {
			return NntpUtil.FormatSizeStyle(upload.FileSize);
		}

		private void PreviousClicked(object sender, EventArgs e) {
			this.Navigate(this.curPage - 1);
		}

		private void NextClicked(object sender, EventArgs e) {
			this.Navigate(this.curPage + 1);
		}

		private void linkPages_LinkClicked(object data) {
			this.Navigate((int)data);
		}

		private void menuItemEdit_Click(object sender, EventArgs e) {
			List<Upload> uploads = this.GetSelectedUploads();
			// Edit needs exactly one selected row.
			if (uploads.Count == 1) {
				AppCommandsWindowsZalraDor.Instance.OpenEditUpload(uploads[0]);
			}
		}

		private void menuItemRemove_Click(object sender, EventArgs e) {
			List<Upload> uploads = this.GetSelectedUploads();
			if (uploads.Count >= 1) {
				// The delete is started for each selected upload, and RemoveFinished is called
				// once per upload.
				UploadUtil.DeleteUploads(uploads, new UploadUtil.ActionFinishedDlg(this.RemoveFinished));
			}
		}

		private void DeleteFinished(Upload upload, bool success) {
			// On success the row is removed and the selection and toolbar are cleared; on failure
			// the table is left unchanged.
			if (success) {
				ThreadUtilWindows.RunInMainThreadWait(this, new ThreadStart(delegate {
					this.table.Items.Remove(upload);
					this.table.SetNoSelection();
					this.table.Refresh();
					this.fgToolbar.SetThread(null);
				}));
			}
		}

		private void RemoveFinished(Upload upload, bool success) {
			// Removes only the finished upload from the selection, so the rest stays selected
			// while other deletes complete. Nothing happens once the panel is disposed.
			if (success && !this.IsDisposed) {
				ThreadUtilWindows.RunInMainThreadWait(this, new ThreadStart(delegate {
					List<Upload> selected = this.table.GetSelectedItems();
					selected.Remove(upload);
					this.table.Items.Remove(upload);
					this.table.SetSelection(selected);
					this.table.Refresh();
				}));
			}
		}

		private void menuItemAutoUpload_Click(object sender, EventArgs e) {
			UploadUtil.ToggleAutoUpload(this.GetSelectedUploads(), new UploadUtil.ActionFinishedDlg(this.AutoUploadChanged));
		}

		private void AutoUploadChanged(Upload upload, bool success) {
			// Refreshes whether or not the change succeeded, without blocking the calling thread.
			ThreadUtilWindows.RunInMainThreadNoWait(this, new ThreadStart(this.RefreshTable));
		}

		private void RefreshTable() {
			this.table.Refresh();
		}

		protected override void Dispose(bool disposing) {
			if (disposing && this.components != null) {
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.components = new Container();
			this.lblPage = new Label();
			this.contextMenu = new ContextMenuStrip(this.components);
			this.menuItemEdit = new ToolStripMenuItem();
			this.menuItemDload = new ToolStripMenuItem();
			this.menuItemInfo = new ToolStripMenuItem();
			this.seperator = new ToolStripSeparator();
			this.fgToolbar = new GarnefenToolbar();
			this.btnNavigate = new NavigationButton();
			this.table = new TableUpload();
			this.linkPages = new LinkListControl();
			this.contextControl = new GarnefenContextControl();
			this.menuItemRemove = new ToolStripMenuItem();
			this.contextMenu.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblPage
			// 
			this.lblPage.ImeMode = ImeMode.NoControl;
			this.lblPage.Location = new Point(164, 39);
			this.lblPage.Name = "lblPage";
			this.lblPage.Size = new Size(40, 20);
			this.lblPage.TabIndex = 30;
			this.lblPage.Text = "Page:";
			this.lblPage.Visible = false;
			// 
			// contextMenu
			// 
			this.contextMenu.Items.AddRange(new ToolStripItem[]{this.menuItemEdit, this.menuItemRemove, this.menuItemDload, this.menuItemInfo, this.seperator});
			this.contextMenu.Name = "contextMenu";
			this.contextMenu.RenderMode = ToolStripRenderMode.System;
			this.contextMenu.ShowImageMargin = false;
			this.contextMenu.Size = new Size(128, 120);
			// 
			// menuItemEdit
			// 
			this.menuItemEdit.Name = "menuItemEdit";
			this.menuItemEdit.Size = new Size(127, 22);
			this.menuItemEdit.Text = "Edit";
			this.menuItemEdit.Click += new EventHandler(this.menuItemEdit_Click);
			// 
			// menuItemDload
			// 
			this.menuItemDload.Name = "menuItemDload";
			this.menuItemDload.Size = new Size(127, 22);
			this.menuItemDload.Text = "Auto upload";
			this.menuItemDload.Visible = false;
			this.menuItemDload.Click += new EventHandler(this.menuItemAutoUpload_Click);
			// 
			// menuItemInfo
			// 
			this.menuItemInfo.Name = "menuItemInfo";
			this.menuItemInfo.Size = new Size(127, 22);
			this.menuItemInfo.Text = "Info";
			this.menuItemInfo.Click += new EventHandler(this.menuItemInfo_Click);
			// 
			// seperator
			// 
			this.seperator.Name = "seperator";
			this.seperator.Size = new Size(124, 6);
			// 
			// fgToolbar
			// 
			this.fgToolbar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.fgToolbar.Location = new Point(0, 1);
			this.fgToolbar.Name = "fgToolbar";
			this.fgToolbar.Size = new Size(685, 36);
			this.fgToolbar.TabIndex = 32;
			// 
			// btnNavigate
			// 
			this.btnNavigate.Location = new Point(8, 35);
			this.btnNavigate.Name = "btnNavigate";
			this.btnNavigate.Size = new Size(152, 24);
			this.btnNavigate.TabIndex = 31;
			// 
			// table
			// 
			this.table.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.table.CanChangeSelection = true;
			this.table.Font = new Font("Microsoft Sans Serif", 8.25f);
			this.table.HeaderHeight = 18;
			this.table.ItemHeight = 16;
			this.table.Location = new Point(0, 65);
			this.table.Margin = new Padding(0);
			this.table.Name = "table";
			this.table.ScrollBarAlwaysVisible = false;
			this.table.SelectionMode = SelectionMode.MultiExtended;
			this.table.Size = new Size(688, 520);
			this.table.TabIndex = 28;
			this.table.SelectionChanged += new Table<Upload>.SelectionChangedHandler(this.table_SelectionChanged);
			this.table.Sort += new Table<Upload>.SortEventHandler(this.table_Sort);
			this.table.KeyDown += new KeyEventHandler(this.KeyDown);
			this.table.DoubleClickItem += new Table<Upload>.ClickItemHandler(this.DoubleClickUpload);
			// 
			// linkPages
			// 
			this.linkPages.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.linkPages.ColorMouseOver = Color.Red;
			this.linkPages.ColorNormal = Color.MediumBlue;
			this.linkPages.ColorText = Color.Black;
			this.linkPages.ColorVisited = Color.FromArgb(50, 25, 139);
			this.linkPages.Font = new Font("Microsoft Sans Serif", 8f, FontStyle.Underline);
			this.linkPages.FontText = new Font("Microsoft Sans Serif", 8f);
			this.linkPages.HSpace = 5;
			this.linkPages.Location = new Point(204, 39);
			this.linkPages.Name = "linkPages";
			this.linkPages.Size = new Size(456, 20);
			this.linkPages.TabIndex = 29;
			this.linkPages.Visible = false;
			// 
			// contextControl
			// 
			this.contextControl.Location = new Point(480, 530);
			this.contextControl.Name = "contextControl";
			this.contextControl.Size = new Size(159, 32);
			this.contextControl.TabIndex = 33;
			this.contextControl.Visible = false;
			// 
			// menuItemRemove
			// 
			this.menuItemRemove.Name = "menuItemRemove";
			this.menuItemRemove.Size = new Size(127, 22);
			this.menuItemRemove.Text = "Remove";
			this.menuItemRemove.Click += new EventHandler(this.menuItemRemove_Click);
			// 
			// BrowseUploadsListPanel
			// 
			this.AutoScaleDimensions = new SizeF(6f, 13f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.fgToolbar);
			this.Controls.Add(this.btnNavigate);
			this.Controls.Add(this.contextControl);
			this.Controls.Add(this.lblPage);
			this.Controls.Add(this.table);
			this.Controls.Add(this.linkPages);
			this.Margin = new Padding(0);
			this.Name = "BrowseUploadsListPanel";
			this.Size = new Size(688, 587);
			this.Load += new EventHandler(this.LoadSettings);
			this.contextMenu.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// A one-shot fetch of one page: the constructor marks the app busy and starts the thread,
		/// and Run reports back to the panel unless the loader was cancelled.
		/// </summary>
		private class UploadLoader {
			private BrowseUploadsListPanel panel;
			private PresetGroupCategory category;
			private int firstItem;
			private int numItems;
			/// <summary>
			/// Volatile because Cancel sets it on the UI thread while Run reads it on the worker.
			/// </summary>
			private volatile bool cancelled;

			public UploadLoader(BrowseUploadsListPanel panel, PresetGroupCategory category, int firstItem, int numItems) {
				this.cancelled = false;
				this.panel = panel;
				this.category = category;
				this.firstItem = firstItem;
				this.numItems = numItems;
				// Busy is set before the thread starts and cleared in Run's finally block, even on
				// error or cancel.
				this.SetBusy(true);
				ThreadUtil.StartThread("BrowseUploadsLoader", new ThreadStart(this.Run));
			}

			public void Cancel() {
				this.cancelled = true;
			}

			private void SetBusy(bool busy) {
				WinUtil.SetBusy(busy);
			}

			private void Run() {
				try {
					List<Upload> uploads;
					int numResults = 0;
					using (RpcClient client = new RpcClient(RpcClient.ServerType.Upload)) {
						// Reads the panel's mode when the thread runs, not when the loader was
						// created.
						string listType = !this.panel.bestUploads ? "latest" : "best";
						// A null category is sent as ID 0.
						uploads = UploadRPC.GetUploadList(client, listType, this.category == null ? 0 : this.category.ID, this.firstItem, this.numItems, out numResults);
					}
					// A cancelled loader drops its result, but busy is still cleared.
					if (!this.cancelled) {
						this.panel.UploadsLoaded(uploads, numResults);
					}
				} catch (Exception ex) {
					// On failure the panel shows an empty table with zero pages unless cancelled;
					// the exception is logged either way.
					if (!this.cancelled) {
						this.panel.UploadsLoaded(null, 0);
					}
					AppLog.Log(ex);
				} finally {
					this.SetBusy(false);
				}
			}
		}
	}
}
