/*
 * A Windows Forms panel lists downloaded files from DownloadHistory in a sortable, filterable
 * table and lets the user open, play, delete, move, rename, extract, look up or drag them out.
 * RunSearchTaskSync rebuilds the list: it reads either the new-files list or all files depending
 * on the checkbox, filters by the text box, sorts by the current column and restores selection and
 * focus. AppEvents notifications and filter edits reach that rebuild through searchTask and
 * RunSearchTask, which hands it to ZalraDor.Instance via BeginInvoke, and only after OnLoad has
 * set visible. Per-file name, folder, size and date are read once through GetFileItem and cached
 * for the column renderers and comparers. Removals update both the table and DownloadHistory and
 * then recompute the toolbar state.
 */
namespace NntpApp.forms
{
	using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
	using System.IO;
    using System.Windows.Forms;
	using NntpApp.util;
    using NntpApp.controls;
	using NntpApp.nntp;
    using NntpApp.par;
    using NntpApp.nntp.audio;
    using NntpApp.nntp.verify;
    using NntpApp.nntp.autodl;
    using System.Threading;
    using NntpApp.nntp.config;
    using NntpApp.nntp.video;
    using NntpApp.nntp.rar;

	public class DownloadHistoryPanel : UserControl, IConfigTargetTab, XTabControl.TabSelectedListener {
	
		/// <summary>
		/// Supplies localized texts; the keys used here are names such as "lookUpFile",
		/// "fileDelete.1" or "moveError".
		/// </summary>
		private static XResource resource = new XResource("DownloadHistoryPanel");
		
		/// <summary>
		/// Built in the constructor around RunSearchTask with 300; event handlers and filter edits
		/// call its Run instead of rebuilding the table directly.
		/// </summary>
		private DelayedTask searchTask;
		/// <summary>
		/// Keyed by full path. GetFileItem fills an entry on first use, and later calls for that
		/// path reuse its size and date without touching the disk again.
		/// </summary>
		private Map<string, FileItem> itemCache = new Map<string, FileItem>();
        /// <summary>
        /// Holds one of the column keys that SortList compares against: "name", "filename",
        /// "sizeTitle", "createdate" or "location". OnSort updates it, and later rebuilds reuse it.
        /// </summary>
        private String sortColumn = "name";
        private bool sortAsc = true;
        /// <summary>
        /// Stays false until OnLoad, so RunSearchTask ignores events that arrive before the panel
        /// is first shown. It is volatile because RunSearchTask reads it on whatever thread
        /// searchTask uses.
        /// </summary>
        private volatile bool visible = false;
        /// <summary>
        /// Pattern built from the first selected file's name in OnSelectionChanged. GetTextStyle
        /// colours every name that matches it dark blue; it is null when nothing is selected.
        /// </summary>
        private String localSearchPattern = null;
        private FileDownloadedHandler fileDownloadedHandler;
        private FileDeletedHandler fileDeletedHandler;
        private DownloadFolderChangedHandler downloadFolderChangedHandler;
        private TableString table;
        private SaveFileDialog saveFileDialog;
        private IContainer components = null;
        private Label filterLabel;
        private TextBox filterTextbox;
        /// <summary>
        /// While checked, RunSearchTaskSync lists DownloadHistory.Instance.GetNewFiles(); while
        /// unchecked, it lists GetAllFiles(false). The designer starts it checked.
        /// </summary>
        private CheckBox numFileComboBox;
        private FolderBrowserDialog extractFolderDialog;
        private CloseButton closeButton;
        private XToolbar toolbar;
        private XToolbarItem lookUpFileMenuItem;
        private XToolbarItem openFolderItem;
        private XToolbarItem deleteItem;
        private XToolbarItem extractFileItem;
        private ContextMenuStrip contextMenu;
        private ToolStripMenuItem downloadWizardMenuItem;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem openFolderMenuItem;
        private ToolStripMenuItem openConfigMenuItem;
        private ToolStripMenuItem searchOnTheWebMenuItem;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem deleteMenuItem;
        private ToolStripMenuItem moveFileMenuItem;
        private ToolStripMenuItem renameMenuItem;
        private ToolStripMenuItem extractFileMenuItem;
        private ToolStripMenuItem playFileMenuItem;
        private ToolStripMenuItem openFileMenuItem;
        private ToolStripMenuItem createPlaylistMenuItem;
        private ToolStripMenuItem loadFileMenuItem;
        private ToolStripMenuItem storeFileMenuItem;
        private XToolbarItem playFileItem;

		/// <summary>
		/// If any setup step throws, the exception is logged and the panel is still created,
		/// possibly without its toolbar or translations. The colours are applied outside the try,
		/// so they are always set.
		/// </summary>
		public DownloadHistoryPanel() {
			InitializeComponent();
			try {
				InitTable();
				searchTask = new DelayedTask(300, new ThreadStart(RunSearchTask));
				
				fileDownloadedHandler = new FileDownloadedHandler(UpdateDLHistoryFunc);
				AppEvents.FileDownloaded += this.fileDownloadedHandler ;
                fileDeletedHandler = new FileDeletedHandler(FileDeletedFunc);
                AppEvents.FileDeleted += this.fileDeletedHandler;
                downloadFolderChangedHandler = new DownloadFolderChangedHandler(DownloadFolderChanged);
                AppEvents.DownloadFolderChanged += this.downloadFolderChangedHandler;

				// Provides an initial unfiltered list. OnLoad replaces it with the filtered and
				// sorted result once the panel is shown.
				table.Items = DownloadHistory.Instance.GetNewFiles();
				InitToolbar();
				WinUtil.Translate(resource, new Control[] { filterLabel, numFileComboBox });
				WinUtil.Translate(resource, downloadWizardMenuItem, "downloadWizardMenuItem");
				WinUtil.Translate(resource, openFolderMenuItem, "exploreMenuItem");
				WinUtil.Translate(resource, openConfigMenuItem, "openConfigMenuItem");
                WinUtil.Translate(resource, searchOnTheWebMenuItem, "searchOnTheWebMenuItem");
                WinUtil.Translate(resource, deleteMenuItem, "deleteFileMenuItem");
                WinUtil.Translate(resource, moveFileMenuItem, "moveFileMenuItem");
                WinUtil.Translate(resource, renameMenuItem, "renameFileMenuItem");
                WinUtil.Translate(resource, extractFileMenuItem, "extractFileMenuItem");
                WinUtil.Translate(resource, openFileMenuItem, "openFileMenuItem");
                WinUtil.Translate(resource, playFileMenuItem, "playFileMenuItem");
                WinUtil.Translate(resource, loadFileMenuItem, "loadFileMenuItem");
                WinUtil.Translate(resource, createPlaylistMenuItem, "createPlaylistMenuItem");
                WinUtil.Translate(resource, storeFileMenuItem, "storeFileMenuItem");

                downloadWizardMenuItem.Image = Images.DownloadWizard;
                openFolderMenuItem.Image = Images.Folder;
                openConfigMenuItem.Image = Images.Preferences;
                searchOnTheWebMenuItem.Image = Images.Search;
                deleteMenuItem.Image = Images.Delete;
                moveFileMenuItem.Image = Images.FolderInto;
                renameMenuItem.Image = Images.Notebook;
                extractFileMenuItem.Image = Images.Compressed;
                playFileMenuItem.Image = Images.Preview;
                openFileMenuItem.Image = Images.TypeUnknown;
                createPlaylistMenuItem.Image = Images.Audio;
                loadFileMenuItem.Image = Images.Audio;
                storeFileMenuItem.Image = Images.Audio;
			} catch (Exception e) {
				AppLog.Log("DownloadHistoryPanel", e);
			}
			WinUtil.InitColors(this);
		}

		/// <summary>
		/// Creates extractFileItem only when RAR support is present. Every later use of that item
		/// must check IsRarSupport first, because otherwise the field stays null. The action
		/// buttons start disabled until OnSelectionChanged enables them.
		/// </summary>
		private void InitToolbar() {
			lookUpFileMenuItem = toolbar.AddItem(resource["lookUpFile"], Images.Search, new EventHandler(OnLookUpFile));
            lookUpFileMenuItem.Enabled = false;
			openFolderItem = toolbar.AddItem(resource["exploreMenuItem"], Images.Folder, new EventHandler(OnOpenFolder));
			deleteItem = toolbar.AddItem(resource["deleteFileMenuItem"], Images.Delete, new EventHandler(OnDelete));
			deleteItem.Enabled = false;
            deleteItem.BeginGroup = true;
            if (PlatformSpecific.Instance.IsRarSupport) {
                extractFileItem = toolbar.AddItem(resource["extractFileMenuItem"], Images.DiskBlue, new EventHandler(OnExtract));
			    extractFileItem.Enabled = false;
            }
            playFileItem = toolbar.AddItem(resource["playFileMenuItem"], Images.MediaPlay, new EventHandler(OnPlay));
            playFileItem.Enabled = false;
            playFileItem.BeginGroup = true;
            GraphicsUtil.InitDefaultToolbar(toolbar);
		}
		/// <summary>
		/// The first argument of each column is the key that reaches OnSort and SortList. The icon
		/// column cannot be sorted. The text, size, date and location columns all resolve their
		/// values through GetFileItem.
		/// </summary>
		private void InitTable() {
			table.RedirectInputToTextbox = TextControlAdapter.New(filterTextbox);
            Table<string>.Column ico = table.AddColumn("", "", 20);
            ico.AddImage(new Table<string>.GetImage(GetIcon), 20);
            ico.MaxWidth = 20;
            ico.CanSort = false;
            AudioPlayerUtilWindows.AddColumnFile(table);
            Table<string>.Column nameCol = table.AddColumn("name", "filename", 425);
			nameCol.AddTextStyle(new Table<string>.GetTextStyle(GetTextStyle));
            Table<string>.Column sizeCol = table.AddSizeColumn("sizeTitle", "fileSize", new Table<string>.GetTextStyle(GetTextStyleSize), 55);
            Table<string>.Column dateCol = table.AddDateColumn("createdate", "createdate", new Table<string>.GetText(GetText), 80);
            Table<string>.Column locationCol = table.AddColumn("locationtitle", "location", 150);
            locationCol.AddText(new Table<string>.GetText(GetLocation));
			table.Localize(resource);
            table.SetSort(sortColumn, sortAsc);
			table.LoadConfig("downloadHistory");
			table.CaptureFocus = true;
        }

        private Image GetIcon(String filename) {
            return Images.Get(NntpUtil.GetFileIcon(FileNameUtil.GetFilenameWithoutFolder(filename)));
        }

        /// <summary>
        /// Matching the selection's pattern takes precedence over the grey verify-file colour, so a
        /// matching verify file shows dark blue.
        /// </summary>
        private XTextStyle GetTextStyle(String filename) {
            String n = GetFileItem(filename).name;
            XTextStyle s = new XTextStyle(n);
            if (localSearchPattern != null && StringLetterPattern.MatchesPattern(n, localSearchPattern)) {
                s.Color = XColor.DarkBlue;
            } else if (VerifyUtil.IsVerifyFile(n)) {
                s.Color = XColor.DimGray;
            }
            return s;
        }

        private String GetLocation(String filename) {
            return GetFileItem(filename).locationString;
        }
     
		private String GetText(String filename) { 
			return NntpUtil.FormatDate(GetFileItem(filename).date);
        }

        private XTextStyle GetTextStyleSize(String filename) {
            return NntpUtil.FormatSizeStyle(GetFileItem(filename).size);
        }
		
		/// <summary>
		/// The code relies on the cache indexer returning null for an unknown key. If FileInfo
		/// throws, size 0 and the current time are cached instead, and those values then stay for
		/// that path.
		/// </summary>
		private FileItem GetFileItem(string filename) {
			FileItem item = itemCache[filename];
			if (item == null) {
				item = new FileItem();
				item.name = FileNameUtil.GetFilenameWithoutFolder(filename);
				item.file = FileNameUtil.GetFolder(filename);
				item.locationString = GetLocationString(item.file);
				try {
					FileInfo fi = new FileInfo(filename);
					item.size = fi.Length;
					item.date = fi.CreationTime;
				} catch (Exception) {
					item.size = 0;
					item.date = DateTime.Now;
				}
				itemCache[filename] = item;
			}
			return item;
		}

        /// <summary>
        /// Returns the folder relative to the configured download folder, compared without regard
        /// to case, or "" when the path lies outside it or equals it. Example: download folder
        /// "C:\dl" and path "C:\dl\movies\" give i = 5 + 1 = 6 and n = 13 - 6 - 1 = 6, so the
        /// result is "movies". The path "C:\dl" gives n = -1 and returns "".
        /// </summary>
        private static String GetLocationString(String path) {
            if (StringUtil.IsNotEmpty(path)) {
                String d = AppConfig.Instance.GetDownloadFolder();
                if (path.ToLower().StartsWith(d.ToLower())) {
                    int i = d.Length;
                    // Skips the separator after the download folder only when the folder string
                    // does not already end with one.
                    if (!d.EndsWith("\\")) {
                        i++;
                    }
                    int n = path.Length - i;
                    if (path.EndsWith("\\")) {
                        n--;
                    }
                    if (n <= 0) {
                        return "";
                    } else {
                        String s = path.Substring(i, n);
                        return s;
                    }
                }
            }
            return "";
        }

		/// <summary>
		/// Any download simply schedules a full rebuild; the filename argument is not used.
		/// </summary>
		private void UpdateDLHistoryFunc(string filename) {
			searchTask.Run();
		}

        public void DownloadFolderChanged() {
            searchTask.Run();
        }

        private void FileDeletedFunc(string filename) {
            RemoveFile(filename);
        }

		/// <summary>
		/// May run off the UI thread, so the table work is sent to ZalraDor.Instance with
		/// BeginInvoke when that control reports InvokeRequired.
		/// </summary>
		private void RunSearchTask() {
			try {
				if(visible && !this.IsDisposed) { // task may still be scheduled after close
					if (ZalraDor.Instance.InvokeRequired) {
						ZalraDor.Instance.BeginInvoke(new ThreadStart(RunSearchTaskSync));
					} else {
						RunSearchTaskSync();
					}
				}
			} catch(Exception e) {
				AppLog.Log("DownloadHistoryPanel: RunSearchTask", e);
			}
		}

		/// <summary>
		/// Selection and focus are captured before table.Items is replaced and restored afterwards.
		/// Focus is restored by the focused item's index in the new list, so it follows the item
		/// even if sorting moved it.
		/// </summary>
		private void RunSearchTaskSync() {
			List<string> selected = table.GetSelectedItems();
			string focusitem = table.GetFocusItem();
			List<string> files = this.numFileComboBox.Checked ? DownloadHistory.Instance.GetNewFiles() : DownloadHistory.Instance.GetAllFiles(false);
			table.Items = SortList(FilterList(files));
			if (focusitem != null) {
				table.SetFocusIndex(table.Items.IndexOf(focusitem));
			} else {
				table.SetNoFocus();
			}
			table.SetSelection(selected);
			table.Refresh();
		}

        /// <summary>
        /// Sorts in place and returns the same list. For "sizeTitle" and "location" the direction
        /// is inverted. Example: sizes 10 and 500 with sortAsc true first sort to 10, 500, then are
        /// reversed to 500, 10, so ascending shows the largest first. The "location" key has no
        /// comparer, so it only reverses the incoming order.
        /// </summary>
        private List<string> SortList(List<string> list) {
            if (sortColumn == "name") {
                list.Sort(new NameComparer(this));
            }
            if (sortColumn == "filename") {
                list.Sort(new PathComparer());
            }
            if (sortColumn == "sizeTitle") {
                list.Sort(new SizeComparer(this));
            }
            if (sortColumn == "createdate") {
                list.Sort(new DateComparer(this));
            }
            bool asc = sortAsc;
            if (sortColumn == "location" || sortColumn == "sizeTitle") {
                asc = !asc;
            }
            if (!asc) {
                list.Reverse();
            }
            return list;
        }

		private List<string> FilterList(List<string> files) {
            files = NumberFilter(files);
			return files;
		}

        /// <summary>
        /// The filter text is lowercased and parsed into a StringSearch. Empty text, or text that
        /// parses to null, leaves the list unfiltered. Only the file name part of each path is
        /// searched, and a path that throws during the search is left out rather than stopping the
        /// loop.
        /// </summary>
        private List<string> NumberFilter(List<string> files) {
            String str = filterTextbox.Text;
            if (StringUtil.IsEmpty(str)) {
                return files;
            }
            StringSearch search = StringSearch.Parse(str.ToLower());
            if (search == null) {
                return files;
            }
            List<string> r = new List<string>();
            foreach(string f in files) {
				try {
					if (search.Search(Path.GetFileName(f))) {
						r.Add(f);
					}
				} catch (Exception) {
				}
            }
            return r;
        }

		/// <summary>
		/// Unsubscribes from the static AppEvents events, which would otherwise keep this panel
		/// reachable and keep calling its handlers after disposal.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				AppEvents.FileDownloaded -= this.fileDownloadedHandler;
                AppEvents.FileDeleted -= this.fileDeletedHandler;
                AppEvents.DownloadFolderChanged -= this.downloadFolderChangedHandler;
                if(components != null){
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Designer
		/// <summary>
		/// Builds the controls and connects table, menu and toolbar events to the handlers below.
		/// Which context menu items are shown is decided later, in OnContextMenuOpening.
		/// </summary>
		private void InitializeComponent(){
			this.components = new System.ComponentModel.Container();
			this.table = new NntpApp.controls.TableString();
			this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.downloadWizardMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.openFolderMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.searchOnTheWebMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.openConfigMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.deleteMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.moveFileMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.renameMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.extractFileMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openFileMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.playFileMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.createPlaylistMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.loadFileMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.storeFileMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.filterTextbox = new System.Windows.Forms.TextBox();
            this.filterLabel = new System.Windows.Forms.Label();
            this.numFileComboBox = new System.Windows.Forms.CheckBox();
            this.extractFolderDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.closeButton = new NntpApp.controls.CloseButton();
            this.toolbar = new NntpApp.controls.XToolbar();
            this.contextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // table
            // 
            this.table.AllowDrop = true;
            this.table.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.table.BackColor = System.Drawing.SystemColors.Control;
            this.table.CanChangeSelection = true;
            this.table.ContextMenuStrip = this.contextMenu;
            this.table.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.table.HeaderHeight = 18;
            this.table.ImeMode = System.Windows.Forms.ImeMode.On;
            this.table.ItemHeight = 16;
            this.table.Location = new System.Drawing.Point(8, 64);
            this.table.Name = "table";
            this.table.ScrollBarAlwaysVisible = false;
            this.table.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.table.Size = new System.Drawing.Size(848, 384);
            this.table.TabIndex = 0;
            this.table.SelectionChanged += new NntpApp.controls.Table<string>.SelectionChangedHandler(OnSelectionChanged);
            this.table.Sort += new NntpApp.controls.Table<string>.SortEventHandler(OnSort);
            this.table.DragDropItems += new NntpApp.controls.Table<string>.DragDropItemsHandler(OnDragDrop);
            this.table.KeyDown += new System.Windows.Forms.KeyEventHandler(OnKeyDown);
            this.table.DoubleClickItem += new NntpApp.controls.Table<string>.ClickItemHandler(OnDoubleClickItem);
            // 
            // contextMenu
            // 
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.downloadWizardMenuItem,
			this.toolStripMenuItem1,
			this.openFolderMenuItem,
			this.searchOnTheWebMenuItem,
			this.openConfigMenuItem,
			this.toolStripSeparator2,
			this.deleteMenuItem,
			this.moveFileMenuItem,
			this.renameMenuItem,
			this.extractFileMenuItem,
			this.playFileMenuItem,
			this.createPlaylistMenuItem,
			this.openFileMenuItem});
            this.contextMenu.Name = "contextMenu";
            this.contextMenu.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.contextMenu.Size = new System.Drawing.Size(195, 280);
            this.contextMenu.Opened += new System.EventHandler(this.OnContextMenuOpened);
            this.contextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.OnContextMenuOpening);
            // 
            // downloadWizardMenuItem
            // 
            this.downloadWizardMenuItem.Name = "downloadWizardMenuItem";
            this.downloadWizardMenuItem.Size = new System.Drawing.Size(194, 22);
            this.downloadWizardMenuItem.Text = "downloadWizardMenuItem";
            this.downloadWizardMenuItem.Click += new System.EventHandler(this.OnClickDownloadWizard);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(191, 6);
            // 
            // openFolderMenuItem
            // 
            this.openFolderMenuItem.Name = "openFolderMenuItem";
            this.openFolderMenuItem.Size = new System.Drawing.Size(194, 22);
            this.openFolderMenuItem.Text = "openFolderMenuItem";
            this.openFolderMenuItem.Click += new System.EventHandler(this.OnOpenFolder);
            // 
            // searchOnTheWebMenuItem
            // 
            this.searchOnTheWebMenuItem.Name = "searchOnTheWebMenuItem";
            this.searchOnTheWebMenuItem.Size = new System.Drawing.Size(194, 22);
            this.searchOnTheWebMenuItem.Text = "searchOnTheWebMenuItem";
            this.searchOnTheWebMenuItem.Click += new System.EventHandler(this.OnLookUpFile);
            // 
            // openConfigMenuItem
            // 
            this.openConfigMenuItem.Name = "openConfigMenuItem";
            this.openConfigMenuItem.Size = new System.Drawing.Size(194, 22);
            this.openConfigMenuItem.Text = "openConfigMenuItem";
            this.openConfigMenuItem.Click += new System.EventHandler(this.OnFilterClick);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(191, 6);
            // 
            // deleteMenuItem
            // 
            this.deleteMenuItem.Name = "deleteMenuItem";
            this.deleteMenuItem.ShortcutKeys = System.Windows.Forms.Keys.Delete;
            this.deleteMenuItem.ShowShortcutKeys = false;
            this.deleteMenuItem.Size = new System.Drawing.Size(194, 22);
            this.deleteMenuItem.Text = "deleteMenuItem";
            this.deleteMenuItem.Click += new System.EventHandler(this.OnDelete);
            // 
            // moveFileMenuItem
            // 
            this.moveFileMenuItem.Name = "moveFileMenuItem";
            this.moveFileMenuItem.Size = new System.Drawing.Size(194, 22);
            this.moveFileMenuItem.Text = "moveFileMenuItem";
            this.moveFileMenuItem.Click += new System.EventHandler(this.OnMoveFile);
            // 
            // renameMenuItem
            // 
            this.renameMenuItem.Name = "renameMenuItem";
            this.renameMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F2;
            this.renameMenuItem.ShowShortcutKeys = false;
            this.renameMenuItem.Size = new System.Drawing.Size(194, 22);
            this.renameMenuItem.Text = "renameMenuItem";
            this.renameMenuItem.Click += new System.EventHandler(this.OnRenameFile);
            // 
            // extractFileMenuItem
            // 
            this.extractFileMenuItem.Name = "extractFileMenuItem";
            this.extractFileMenuItem.Size = new System.Drawing.Size(194, 22);
            this.extractFileMenuItem.Text = "extractFileMenuItem";
            this.extractFileMenuItem.Click += new System.EventHandler(this.OnExtract);
            // 
            // playFileMenuItem
            // 
            this.playFileMenuItem.Name = "playFileMenuItem";
            this.playFileMenuItem.Size = new System.Drawing.Size(194, 22);
            this.playFileMenuItem.Text = "playFileMenuItem";
            this.playFileMenuItem.Click += new System.EventHandler(this.OnPlay);
            // 
            // createPlaylistMenuItem
            // 
            this.createPlaylistMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.loadFileMenuItem,
			this.storeFileMenuItem});
            this.createPlaylistMenuItem.Name = "createPlaylistMenuItem";
            this.createPlaylistMenuItem.Size = new System.Drawing.Size(194, 22);
            this.createPlaylistMenuItem.Text = "createPlaylistMenuItem";
            // 
            // loadFileMenuItem
            // 
            this.loadFileMenuItem.Name = "loadFileMenuItem";
            this.loadFileMenuItem.Size = new System.Drawing.Size(131, 22);
            this.loadFileMenuItem.Text = "loadFileMenuItem";
            this.loadFileMenuItem.Click += new System.EventHandler(this.OnLoadToNewPlaylist);
            // 
            // storeFileMenuItem
            // 
            this.storeFileMenuItem.Name = "storeFileMenuItem";
            this.storeFileMenuItem.Size = new System.Drawing.Size(131, 22);
            this.storeFileMenuItem.Text = "storeFileMenuItem";
            this.storeFileMenuItem.Click += new System.EventHandler(this.OnSaveToPlaylist);
            // 
            // openFileMenuItem
            // 
            this.openFileMenuItem.Name = "openFileMenuItem";
            this.openFileMenuItem.Size = new System.Drawing.Size(194, 22);
            this.openFileMenuItem.Text = "openFileMenuItem";
            this.openFileMenuItem.Click += new System.EventHandler(this.OnOpenFile);
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.RestoreDirectory = true;
            // 
            // filterTextbox
            // 
            this.filterTextbox.Location = new System.Drawing.Point(52, 38);
            this.filterTextbox.Name = "filterTextbox";
            this.filterTextbox.Size = new System.Drawing.Size(188, 20);
            this.filterTextbox.TabIndex = 1;
            this.filterTextbox.TextChanged += new System.EventHandler(this.OnFilterChanged);
            // 
            // filterLabel
            // 
            this.filterLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.filterLabel.Location = new System.Drawing.Point(9, 40);
            this.filterLabel.Name = "filterLabel";
            this.filterLabel.Size = new System.Drawing.Size(48, 16);
            this.filterLabel.TabIndex = 2;
            this.filterLabel.Text = "filter:";
            this.filterLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // numFileComboBox
            // 
            this.numFileComboBox.Checked = true;
            this.numFileComboBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.numFileComboBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.numFileComboBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.numFileComboBox.Location = new System.Drawing.Point(284, 36);
            this.numFileComboBox.Name = "numFileComboBox";
            this.numFileComboBox.Size = new System.Drawing.Size(188, 24);
            this.numFileComboBox.TabIndex = 9;
            this.numFileComboBox.Text = "newAndUnchecked";
            this.numFileComboBox.CheckedChanged += new System.EventHandler(this.OnNumFileChanged);
            // 
            // closeButton
            // 
            this.closeButton.Location = new System.Drawing.Point(244, 40);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(16, 16);
            this.closeButton.TabIndex = 10;
            this.closeButton.Visible = false;
            this.closeButton.ButtonClicked += new System.EventHandler(this.OnCloseButtonClicked);
            // 
            // toolbar
            // 
            this.toolbar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.toolbar.BackColor = System.Drawing.SystemColors.Control;
            this.toolbar.BoundsSpacing = 2;
            this.toolbar.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.toolbar.ItemSpacing = 10;
            this.toolbar.Location = new System.Drawing.Point(0, 0);
            this.toolbar.MarginBottom = 5;
            this.toolbar.MarginLeft = 10;
            this.toolbar.MarginRight = 10;
            this.toolbar.MarginTop = 5;
            this.toolbar.Name = "toolbar";
            this.toolbar.Size = new System.Drawing.Size(864, 36);
            this.toolbar.TabIndex = 11;
            // 
            // DownloadHistoryPanel
            // 
            this.Controls.Add(this.toolbar);
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.filterTextbox);
            this.Controls.Add(this.numFileComboBox);
            this.Controls.Add(this.table);
            this.Controls.Add(this.filterLabel);
            this.Name = "DownloadHistoryPanel";
            this.Size = new System.Drawing.Size(864, 456);
            this.Load += new System.EventHandler(this.OnLoad);
            this.contextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion

        private void OnDoubleClickItem(string file, int x, string item) {
            OpenFile(file, false);
        }

        /// <summary>
        /// A file that no longer exists on disk is dropped from the table and the history instead
        /// of being opened. The whole current list is passed along with the chosen file.
        /// </summary>
        private void OpenFile(string filename, bool extract) {
            if (filename == null) {
                return;
            }
            try {
                if (!File.Exists(filename)) {
                    RemoveFile(filename);
                } else {
                    AppCommandsWindows.Instance.OpenFile(filename, extract, GetAllItems());
                }
            } catch (Exception e) {
                AppLog.Log(e);
            }
        }

        /// <summary>
        /// Returns null both when nothing is selected and when the selected file has vanished, so
        /// callers that check for null quietly do nothing.
        /// </summary>
        private String GetSelectedFile() {
            String f = table.GetSelectedItem();
            if (f != null && !File.Exists(f)) {
                f = null;
            }
            return f;
        }

        private List<String> GetSelectedFiles() {
            return table.GetSelectedItems();
        }

        private List<String> GetAllItems() {
            return table.Items;
        }

        /// <summary>
        /// With no selection this opens the download folder itself; otherwise it reveals only the
        /// first selected file.
        /// </summary>
        private void OnOpenFolder(object o, EventArgs e) {
            List<string> files = GetSelectedFiles();
			if (files.Count == 0) {
                WinUtil.OpenFile(AppConfig.Instance.GetDownloadFolder());
			} else {
                WinUtil.RevealFile(files[0]);
			}
		}

        private void OnPlay(object o, EventArgs e) {
            PlayFiles(GetSelectedFiles());
        }

        /// <summary>
        /// A single audio file goes to the built-in AudioPlayer with the whole list as context. Any
        /// other single file is sent to PlayVideo. Two or more files are turned into a playlist. An
        /// empty selection does nothing.
        /// </summary>
        private void PlayFiles(List<String> files) {
            if (files.Count == 1) {
                String file = files[0];
                if (AudioPlayerUtil.IsAudioFile(file)) {
                    AudioPlayer.Instance.Play(AudioPlayerObject.FromFile(file, GetAllItems()));
                } else {
                    AppCommandsWindows.Instance.PlayVideo(file);
                }
            } else if (files.Count > 1) {
                LoadToNewPlaylist(files);
            }
        }

        private void LoadToNewPlaylist(List<String> files) {
            if (files.Count == 0) {
                return;
            }
            // Only the first 2000 files go into the playlist.
            files = ListUtil.First(2000, files);
            String filename = null;
            if (!MakePlaylist(files, ref filename)) {
                return;
            }
            AppCommandsWindows.Instance.OpenPlaylist(filename);
        }

        /// <summary>
        /// Works on a sorted copy, so the caller's list order is untouched. When filename is null,
        /// a temporary file is written and its path is passed back through the ref argument;
        /// otherwise the playlist is saved to the given path. Any failure is logged and reported as
        /// false.
        /// </summary>
        private bool MakePlaylist(List<String> files, ref String filename) {
            try {
                if (files.Count == 0) {
                    return false;
                }
                files = new List<String>(files);
                files.Sort();
                PLSPlaylistCreator playlist = new PLSPlaylistCreator();
                foreach(String file in files) {
                    playlist.AddEntry(file, FileNameUtil.GetFilenameWithoutExtension(file));
                }
                if (filename != null) {
                    playlist.SaveToFile(filename);
                } else {
                    filename = playlist.GetAsTempFile();
                }
                return true;
            } catch (Exception e) {
                AppLog.Log(e);
                return false;
            }
        }

		/// <summary>
		/// Acts only on an existing, single PAR file. It queues an automatic download task and
		/// switches to that tab.
		/// </summary>
		private void OnClickDownloadWizard(object o, EventArgs e) {
			String file = GetSelectedFile();
			if(file == null || !Par2Util.IsParFile(file)) {
				return;
			}
			AutoDownloadManager.Instance.AddTask(file, null, 0, null, false);
			AppCommandsWindows.Instance.OpenAutoDownloadTab();
		}

		/// <summary>
		/// Keeps the same row index selected after removal, so the next item moves up into focus.
		/// Example: removing row 3 of 5 selects the former row 4, now at 3. Removing the last row
		/// clears the selection. The toolbar state is then recomputed from the new selection.
		/// </summary>
		private void RemoveFile(String file) {
			int pos = table.Items.IndexOf(file);
			table.Items.Remove(file);
			DownloadHistory.Instance.Remove(file);
			table.Refresh();
			if(pos != -1 && pos < table.Items.Count) {
				table.SetSelectedIndex(pos);
				table.SetFocusIndex(pos);
			} else {
				table.SetNoSelection();
			}
            OnSelectionChanged(table.GetSelectedItems());
		}

        private void RemoveFiles(List<String> files) {
            table.Items = ListUtil.RemoveAll(table.Items, files);
            DownloadHistory.Instance.Remove(files);
            table.Refresh();
			table.SetNoSelection();
            OnSelectionChanged(table.GetSelectedItems());
        }

		private void OnDelete(object o, EventArgs e) {
			DeleteSelectedFiles();
		}

		/// <summary>
		/// Any selected files that are playing in the audio player are stopped first. The
		/// single-file path re-selects the row index after a successful delete. The multi-file path
		/// clears the selection even when the user answers No.
		/// </summary>
		private void DeleteSelectedFiles() {
			List<string> files = GetSelectedFiles();
            foreach(String file in files) {
                AudioPlayer.Instance.Stop(AudioPlayerObject.FromFile(file));
            }
			if (files.Count == 1) {
                String file = files[0];
				DialogResult dr = MessageBox.Show(this, resource["fileDelete.1"] + Environment.NewLine + resource["fileDelete.2"] + "     " + FileNameUtil.GetFilenameWithoutFolder(file), resource["confirmDelete"], MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				if (dr == DialogResult.Yes) {
					int pos = table.Items.IndexOf(file);
					if (DeleteFile(file)) {
						if (pos != -1 && pos < table.Items.Count) {
							table.SetSelectedIndex(pos);
							table.SetFocusIndex(pos);
						} else {
							table.SetNoSelection();
						}
						table.Refresh();
					}
				}
			} else if (files.Count > 1) {
				// The confirmation lists at most c = 10 names. Example: with 13 files it shows 10
				// names and then a line for the 3 remaining.
				String t = "";
				int c = 10;
                foreach (String file in ListUtil.First(c, files))
                {
                    t += FileNameUtil.GetFilenameWithoutFolder(file) + Environment.NewLine;
				}
				if (files.Count > c) {
					t += "     " + (files.Count - c) + "     " + resource.GetString("other") + Environment.NewLine + Environment.NewLine;
				}
				DialogResult dr = MessageBox.Show(this, resource["filesDelete.1"] + "     " + files.Count + "     " + resource["filesDelete.2"] + Environment.NewLine + resource["filesDelete.3"] + Environment.NewLine + Environment.NewLine + t, resource["confirmDelete"], MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				if (dr == DialogResult.Yes) {
                    DeleteFiles(files);
				}
				table.SetNoSelection();
				table.Refresh();
			}
        }

        /// <summary>
        /// Sends the file to the recycle bin and then lets CheckEmptyFolder handle its folder. The
        /// row is removed only if both steps succeed; an error is shown in a message box and the
        /// table is left as it was.
        /// </summary>
        private bool DeleteFile(String file) {
			try {
				FileUtil.DeleteRecycleBin(file);
                FileUtil.CheckEmptyFolder(file);
                RemoveFile(file);
                return true;
			} catch (Exception e) {
				MessageBox.Show(this, e.Message, resource.GetString("deleteError"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
        }

        /// <summary>
        /// Keeps going after a failed delete and remembers only the last exception. All requested
        /// files are removed from the table and history whether or not their delete succeeded.
        /// </summary>
        private bool DeleteFiles(List<String> files) {
            Exception ex = null;
            foreach (String file in files) {
                try {
                    FileUtil.DeleteRecycleBin(file);
                    FileUtil.CheckEmptyFolder(file);
                } catch (Exception e) {
                    ex = e;
                }
            }
            RemoveFiles(files);
            return ex == null;
		}

        /// <summary>
        /// One file is moved to a path chosen in a save dialog; several files are moved into a
        /// chosen folder under their own names. Files already in that folder are skipped, and the
        /// loop stops at the first failed move.
        /// </summary>
        private void OnMoveFile(object o, EventArgs e) {
            List<String> files = GetSelectedFiles();
            if (files.Count == 0) {
                return;
            }
            if (files.Count == 1) {
                String file = files[0];
                saveFileDialog.FileName = FileNameUtil.GetFilenameWithoutFolder(file);
                DialogResult r = saveFileDialog.ShowDialog(this);
                if (r == DialogResult.OK) {
                    String newFile = saveFileDialog.FileName;
                    MoveFile(file, newFile);
                }
            } else if (files.Count > 1) {
                extractFolderDialog.Description = resource["chooseDestinationFolder.1"];
                DialogResult r = extractFolderDialog.ShowDialog(this);
                if (r == DialogResult.OK) {
                    String folder = extractFolderDialog.SelectedPath;
                    foreach(String f in files) {
                        String newFile = Path.Combine(folder, FileNameUtil.GetFilenameWithoutFolder(f));
                        if (f == newFile) {
                            continue;
                        }
                        bool success = MoveFile(f, newFile);
                        if (!success) {
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Any existing target is sent to the recycle bin first, because File.Move throws when the
        /// destination already exists. After the move, the old path is removed from the table and
        /// the history. Errors are logged and shown, and the method returns false.
        /// </summary>
        private bool MoveFile(String f, String newFile) {
            if (f == newFile) {
                return true;
            }
            try {
                FileUtil.DeleteRecycleBin(newFile);
                File.Move(f, newFile);
                FileUtil.CheckEmptyFolder(f);
                RemoveFile(f);
                return true;
            } catch (Exception e) {
                AppLog.Log(e);
                MessageBox.Show(this, FileNameUtil.GetFilenameWithoutFolder(f) + "\r\n" + e.Message, resource["moveError"], MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Only extensions of 1 to 9 characters are checked against the registered file types;
        /// anything else, or a lookup error, counts as not viewable.
        /// </summary>
        private bool IsViewableType(String f) {
            try {
                String ext = FileNameUtil.GetExtension(f);
                if (ext.Length > 0 && ext.Length < 10) {
                    return WinUtil.IsFileTypeRegistered(ext);
                }
            } catch (Exception e) {
                AppLog.Log(e);
            }
            return false;
        }

        /// <summary>
        /// Also called directly after removals, not only by the table event. The RAR check guards
        /// extractFileItem, which exists only with RAR support.
        /// </summary>
        private void OnSelectionChanged(List<String> selectedItems) {
            deleteItem.Enabled = selectedItems.Count >= 1;
            if (PlatformSpecific.Instance.IsRarSupport) {
                extractFileItem.Enabled = selectedItems.Count == 1 && FileNameUtil.IsArchiveFile(selectedItems[0]);
            }
            playFileItem.Enabled = IsPlayable(selectedItems);
            lookUpFileMenuItem.Enabled = selectedItems.Count == 1;
            toolbar.Invalidate();
            if (selectedItems.Count >= 1) {
                String f = GetFileItem(selectedItems[0]).name;
                // Changing localSearchPattern changes the name colours that GetTextStyle produces.
                localSearchPattern = StringLetterPattern.GetPattern(f);
            } else {
                localSearchPattern = null;
            }
        }

        /// <summary>
        /// Any selection of two or more files counts as playable, because PlayFiles loads them into
        /// a playlist.
        /// </summary>
        private bool IsPlayable(List<String> files) {
            if (files.Count == 1) {
                return IsPlayable(files[0]);
            } else if (files.Count > 1) {
                return true;
            } else {
                return false;
            }
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||: the file is playable if it is a RAR archive containing
        /// playable files, if the video player can play it, or if it is an audio file.
        /// </summary>
        private bool IsPlayable(string file) {
            return UnRarUtil.IsRarFile(file) && RarExtracter.ContainsPlayableFiles(file) || Player.CanPlayFile(file) || AudioPlayerUtil.IsAudioFile(file);
        }

		/// <summary>
		/// Clears the selection and scrolls to the top before the delayed rebuild. The close
		/// button, which empties the filter, is shown only while there is filter text.
		/// </summary>
		private void OnFilterChanged(object o, EventArgs e) {
			OnFilterUpdated();
            closeButton.Visible = StringUtil.IsNotEmpty(filterTextbox.Text);
            searchTask.Run();
		}

        private void OnFilterUpdated() {
            table.SetNoSelection();
            table.ScrollTo(0);
            filterTextbox.Focus();
        }

        public void TabSelected() {
            filterTextbox.SelectAll();
            filterTextbox.Focus();
        }

        private void OnExtract(object o, EventArgs e) {
            if (PlatformSpecific.Instance.IsRarSupport) {
                String file = GetSelectedFile();
                if (file != null) {
                    AppCommandsWindows.Instance.OpenArchive(file);
                }
            }
        }

        /// <summary>
        /// Rebuilds immediately instead of through searchTask, so toggling the checkbox updates the
        /// table without the delay.
        /// </summary>
        private void OnNumFileChanged(object o, EventArgs e) {
            this.filterTextbox.Focus();
            RunSearchTaskSync();
            OnFilterUpdated();
        }

        /// <summary>
        /// Wired to openConfigMenuItem. It replaces the filter text with a query derived from the
        /// selected file, which through OnFilterChanged triggers a rebuild.
        /// </summary>
        private void OnFilterClick(object o, EventArgs e) {
            String query = FileToSearchQuery.GetSearchQueryForFile(GetSelectedFile());
            if (query == null) {
                return;
            }
            filterTextbox.Text = query;
            filterTextbox.SelectAll();
        }

        /// <summary>
        /// Ctrl+A selects all rows, Delete asks to delete the selection, and Return opens the
        /// selected file. Each key is marked handled so the table does not process it as well.
        /// </summary>
        private void OnKeyDown(object o, KeyEventArgs e) {
            if (e.Control && e.KeyCode == Keys.A) {
                e.Handled = true;
                table.SelectAll();
            }
            if (e.KeyCode == Keys.Delete) {
                e.Handled = true;
                DeleteSelectedFiles();
            }
            if (e.KeyCode == Keys.Return) {
                e.Handled = true;
                OpenFile(GetSelectedFile(), false);
            }
        }

        private void OnLookUpFile(object o, EventArgs e) {
            String query = FileToSearchQuery.GetSearchQueryForFile(GetSelectedFile());
            if (query == null) {
                return;
            }
            String url = ZalraDorLink.NewSearchFileLink(query, null).ToString();
            ZalradorLinkUtil.OpenLink(this, url, false);
        }

        /// <summary>
        /// The table's own list is sorted in place. The column and direction are stored so later
        /// rebuilds in RunSearchTaskSync keep the same order.
        /// </summary>
        private void OnSort(List<string> list, string sortColumn, bool sortAsc) {
            this.sortColumn = sortColumn;
            this.sortAsc = sortAsc;
            SortList(list);
        }

        /// <summary>
        /// Starts an outgoing drag with the files that still exist, sorted. Nothing happens when
        /// none exist or when more than 2500 remain.
        /// </summary>
        private void OnDragDrop(List<String> items2) {
            List<String> items = FileUtil.RemoveNonExistingFiles(items2);
            if (items.Count == 0) {
                return;
            }
            if (items.Count > 2500) {
                return;
            }
            items = new List<String>(items);
            items.Sort();
            String[] o = items.ToArray();
            DataObject data = new DataObject(DataFormats.FileDrop, o);
            DoDragDrop(data, DragDropEffects.Scroll | DragDropEffects.Copy | DragDropEffects.Move);
        }

        private void OnOpenFile(object o, EventArgs e) {
            OpenFile(GetSelectedFile(), true);
        }

        private void OnLoadToNewPlaylist(object sender, EventArgs e) {
            String filename = null;
            if (!MakePlaylist(GetSelectedFiles(), ref filename)) {
                return;
            }
            AppCommandsWindows.Instance.OpenPlaylist(filename);
        }

        /// <summary>
        /// Writes the selected files to the path chosen in the shared save dialog. Unlike
        /// OnLoadToNewPlaylist, it does not open the playlist afterwards.
        /// </summary>
        private void OnSaveToPlaylist(object sender, EventArgs e) {
            SaveFileDialog savePlaylist = ZalraDor.Instance.savePlaylist;
            DialogResult res = savePlaylist.ShowDialog(ZalraDor.Instance);
            if (res != DialogResult.OK) {
                return;
            }
            String filename = savePlaylist.FileName;
            MakePlaylist(GetSelectedFiles(), ref filename);
        }

        public ConfigTarget GetConfigTarget() {
            return ConfigTarget.DownloadHistory;
        }

        private void OnRenameFile(object sender, EventArgs e) {
            String file = GetSelectedFile();
            if (file != null) {
                RenameFileForm form = new RenameFileForm(file);
                using (form) {
                    form.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Adjusts the filter row layout, then sets visible before the first rebuild so later
        /// events are no longer ignored by RunSearchTask.
        /// </summary>
        private void OnLoad(object sender, EventArgs e) {
            using(Graphics g = CreateGraphics()) {
                WinUtil.FixLayout(g, filterLabel, 5, filterTextbox, closeButton, 28, numFileComboBox);
            }
            this.visible = true;
            RunSearchTaskSync();
        }

        private void OnCloseButtonClicked(object sender, EventArgs e) {
            this.filterTextbox.Text = "";
        }

        /// <summary>
        /// Rebuilds menu visibility from the current selection each time the menu opens. Actions
        /// that need one file appear only for a single selection, and file is null when nothing is
        /// selected.
        /// </summary>
        private void OnContextMenuOpening(object sender, System.ComponentModel.CancelEventArgs e) {
            List<String> files = this.GetSelectedFiles();

            bool single = files.Count == 1;
            bool atleast1 = files.Count >= 1;
            String file = !atleast1 ? null : files[0];

            deleteMenuItem.Visible = atleast1;
            moveFileMenuItem.Visible = atleast1;
            extractFileMenuItem.Visible = PlatformSpecific.Instance.IsRarSupport && single && FileNameUtil.IsArchiveFile(file);
            playFileMenuItem.Visible = IsPlayable(files);
            openConfigMenuItem.Visible = single;
            searchOnTheWebMenuItem.Visible = single;
            openFileMenuItem.Visible = single && IsViewableType(file);
            createPlaylistMenuItem.Visible = atleast1;
            downloadWizardMenuItem.Visible = single && Par2Util.IsParFile(file);
            renameMenuItem.Visible = single;
        }

        /// <summary>
        /// Runs after OnContextMenuOpening has set which items are visible.
        /// </summary>
        private void OnContextMenuOpened(object sender, EventArgs e) {
            WinUtil.FixContextMenuSeperators(contextMenu);
        }

        /// <summary>
        /// name is the bare file name and file is the folder part of the path. size and date come
        /// from FileInfo, or are 0 and the current time when FileInfo failed.
        /// </summary>
        private class FileItem {
            public string name;
            public string file;
            public long size;
            public DateTime date;
            public string locationString;
        }

        /// <summary>
        /// Orders paths by the cached bare file name, so files in different folders are mixed
        /// together by name.
        /// </summary>
        private class NameComparer : DelegateComparer<string> {
            private DownloadHistoryPanel panel;

            public NameComparer(DownloadHistoryPanel panel) {
                this.panel = panel;
            }

            public override IComparable Get(string o) {
                return panel.GetFileItem(o).name;
            }
        }

        /// <summary>
        /// Orders by the full path string, which groups files by folder.
        /// </summary>
        private class PathComparer : DelegateComparer<string> {
            public override IComparable Get(string o) {
                return o;
            }
        }

        /// <summary>
        /// Get supplies the cached size in bytes, and Get2 supplies the bare name.
        /// </summary>
        private class SizeComparer : DelegateComparer<string> {
            private DownloadHistoryPanel panel;

            public SizeComparer(DownloadHistoryPanel panel) {
                this.panel = panel;
            }

            public override IComparable Get(string o) {
                return panel.GetFileItem(o).size;
            }

            public override IComparable Get2(string o) {
                return panel.GetFileItem(o).name;
            }
        }

        /// <summary>
        /// Orders by the cached creation time from FileInfo, or by the time of first lookup when
        /// that read failed.
        /// </summary>
        private class DateComparer : DelegateComparer<string> {
            private DownloadHistoryPanel panel;

            public DateComparer(DownloadHistoryPanel panel) {
                this.panel = panel;
            }

            public override IComparable Get(string o) {
                return panel.GetFileItem(o).date;
            }
        }
	}
}
