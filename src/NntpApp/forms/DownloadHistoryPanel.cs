/*
 * Shows the download history as a filterable, sortable table of file paths and runs file actions
 * on the selection: open, play, playlist, delete, move, rename, extract, search and drag-out.
 * DownloadHistory supplies either the new files or all files. ApplySearchFilter narrows that list
 * by file name, Sort orders it, and the table draws each row through column callbacks that read
 * the per-path XFileInfo cache. Download, delete and folder-change events and search typing
 * schedule a refresh through one delayed task, which does nothing until the Load handler sets
 * loaded. Selection changes drive which toolbar buttons are enabled and which names are
 * highlighted. The event handlers are kept in fields so Dispose can remove exactly the delegates
 * that were added.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using NntpApp.nntp;
using NntpApp.nntp.autodl;
using NntpApp.nntp.config;
using NntpApp.nntp.rar;
using NntpApp.nntp.verify;
using NntpApp.nntp.video;
using NntpApp.controls;
using NntpApp.util;

namespace NntpApp.forms
{
    /// <summary>
    /// TabSelectedListener is met by TabSelected, which focuses the search box when the tab is
    /// shown. IConfigTargetTab is met by GetConfigTarget, which reports ConfigTarget.History.
    /// </summary>
    public class DownloadHistoryPanel : UserControl, XTabControl.TabSelectedListener, IConfigTargetTab
    {
        /// <summary>
        /// Holds the strings for labels, columns, toolbar buttons, menu items and message boxes.
        /// </summary>
        static XResource resources = new XResource("Files Tab");
        /// <summary>
        /// Used only to translate the select-all menu item, so that entry shares its text with the
        /// article context menu.
        /// </summary>
        static XResource resources2 = new XResource("Article Context Menu");

        DelayedTask delayedRefresh;
        /// <summary>
        /// Read by RefreshTableInvoke, which can run off the UI thread, and set only in the Load
        /// handler. It is volatile so that thread sees the new value.
        /// </summary>
        volatile bool loaded = false;
        /// <summary>
        /// Pattern of the first selected file name, set in table_SelectionChanged and read by
        /// colName. Null turns the highlight off.
        /// </summary>
        String selectedPattern = null;
        /// <summary>
        /// Cache keyed by full file path. GetFileInfo treats a null lookup result as "not yet
        /// cached".
        /// </summary>
        Map<string, XFileInfo> fileInfos = new Map<string, XFileInfo>();

        /// <summary>
        /// Name and Folder are split from the path. FolderName is the folder relative to the
        /// download folder. Size and Date are read from disk once.
        /// </summary>
        private class XFileInfo {

            public string Name;
            public string Folder;

            public long Size;
            public DateTime Date;

            public string FolderName;
        }

        // needs to be a member or the handler will be unregistered
        FileDownloadedHandler myDownloadedHandler;
        FileDeletedHandler myDeletedHandler;
        DownloadFolderChangedHandler myDownloadFolderChangedHandler;
        /// <summary>
        /// A table of strings whose items are full file paths. Every column callback and sort
        /// comparer takes such a path.
        /// </summary>
        TableString table;
        SaveFileDialog saveFileDialog;
        Label label1;
        System.ComponentModel.IContainer components;
        TextBox textSearch;
        CheckBox checkOnlyNew;
        FolderBrowserDialog folderBrowserDialog;
        CloseButton closeButton;
        XToolbar toolbar;
        XToolbarItem bFindMore;
        XToolbarItem bDownloadFolder;
        XToolbarItem bDeleteFile;
        XToolbarItem bExtractFile;
        ContextMenuStrip ctxMenu;
        ToolStripMenuItem miAutoDownload;
        ToolStripSeparator toolStripSeparator1;
        ToolStripMenuItem miDownloadFolder;
        ToolStripMenuItem miShowSeries;
        ToolStripMenuItem miSearchMore;
        ToolStripMenuItem miSelectAll;
        ToolStripSeparator toolStripMenuItem1;
        ToolStripMenuItem miDeleteFile;
        ToolStripMenuItem miMoveFile;
        ToolStripMenuItem miRenameFile;
        ToolStripMenuItem miExtractFile;
        ToolStripMenuItem miPlay;
        ToolStripMenuItem miOpenExternal;
        ToolStripMenuItem miPlaylist;
        ToolStripMenuItem miPlaylistOpen;
        ToolStripMenuItem miPlaylistSave;
        XToolbarItem bPlay;
        /// <summary>
        /// Column key of the current sort, one of "file", "size", "date" or "folder", matching the
        /// keys given to AddColumn. With date and sortDown true, Sort puts the newest file first.
        /// table_Sort updates both fields.
        /// </summary>
        String sort = "date";
        bool sortDown = true;

        /// <summary>
        /// InitializeComponent must run first because InitTable and InitToolbar use the controls it
        /// creates. Any setup failure is logged, not thrown, so the panel still constructs and
        /// still gets its colors.
        /// </summary>
        public DownloadHistoryPanel()
        {
            InitializeComponent();

            try
            {
                this.InitTable();

                // Downloads, folder changes and typing in the search box all go through this task
                // so bursts of events collapse into fewer refreshes 300 ms later.
                this.delayedRefresh = new DelayedTask(300, RefreshTableInvoke);

                this.myDownloadedHandler = FileDownloaded;
                AppEvents.FileDownloaded += this.myDownloadedHandler;

                this.myDeletedHandler = FileDeleted;
                AppEvents.FileDeleted += this.myDeletedHandler;

                this.myDownloadFolderChangedHandler = this.DownloadFolderChanged;
                AppEvents.DownloadFolderChanged += this.myDownloadFolderChangedHandler;

                // This first list is unfiltered and unsorted. It matches the checkbox, which the
                // designer leaves checked, and is replaced by the full refresh in the Load
                // handler.
                this.table.Items = DownloadHistory.Instance.GetNewFiles();

                this.InitToolbar();

                WinUtil.Translate(resources, this.label1, this.checkOnlyNew);
                this.InitContextMenu();
            }
            catch (Exception ex)
            {
                AppLog.Log("Files tab", ex);
            }

            WinUtil.InitColors(this);
        }

        /// <summary>
        /// Each menu item's text is looked up by its own name; only select-all uses the second
        /// resource set. An icon is then set on every item.
        /// </summary>
        void InitContextMenu()
        {
            WinUtil.Translate(resources, this.miAutoDownload, "miAutoDownload");
            WinUtil.Translate(resources, this.miDownloadFolder, "miDownloadFolder");
            WinUtil.Translate(resources, this.miShowSeries, "miShowSeries");
            WinUtil.Translate(resources2, this.miSelectAll, "miSelectAll");
            WinUtil.Translate(resources, this.miSearchMore, "miSearchMore");
            WinUtil.Translate(resources, this.miDeleteFile, "miDeleteFile");
            WinUtil.Translate(resources, this.miMoveFile, "miMoveFile");
            WinUtil.Translate(resources, this.miRenameFile, "miRenameFile");
            WinUtil.Translate(resources, this.miExtractFile, "miExtractFile");
            WinUtil.Translate(resources, this.miPlay, "miPlay");
            WinUtil.Translate(resources, this.miOpenExternal, "miOpenExternal");
            WinUtil.Translate(resources, this.miPlaylist, "miPlaylist");
            WinUtil.Translate(resources, this.miPlaylistOpen, "miPlaylistOpen");
            WinUtil.Translate(resources, this.miPlaylistSave, "miPlaylistSave");
            this.miAutoDownload.Image = Images.DownloadWizard;
            miDownloadFolder.Image = Images.Folder;
            miShowSeries.Image = Images.Preferences;
            miSelectAll.Image = Images.Check;
            miSearchMore.Image = Images.Search;
            miDeleteFile.Image = Images.Delete;
            miMoveFile.Image = Images.FolderInto;
            miRenameFile.Image = Images.Notebook;
            miExtractFile.Image = Images.Compressed;
            miPlay.Image = Images.Preview;
            miOpenExternal.Image = Images.TypeUnknown;
            miPlaylist.Image = Images.Audio;
            miPlaylistOpen.Image = Images.Audio;
            miPlaylistSave.Image = Images.Audio;
        }

        /// <summary>
        /// The toolbar buttons reuse the context menu click handlers. Delete, extract, play and
        /// find-more start disabled until table_SelectionChanged enables them.
        /// </summary>
        private void InitToolbar()
        {
            bFindMore = toolbar.AddItem("bFindMore", resources, resources["bFindMore"],
                Images.Search, new EventHandler(miSearchMore_Click));
            bFindMore.Enabled = false;
            bDownloadFolder = toolbar.AddItem("bDownloadFolder", resources, resources["bDownloadFolder"],
                Images.Folder, new EventHandler(miDownloadFolder_Click));
            bDeleteFile = toolbar.AddItem("bDeleteFile", resources, resources["bDeleteFile"],
                Images.Delete, new EventHandler(miDeleteFile_Click));
            bDeleteFile.Enabled = false;
            bDeleteFile.BeginGroup = true;
            // bExtractFile exists only with RAR support, so every later use of it is guarded by
            // the same IsRarSupport check.
            if (PlatformSpecific.Instance.IsRarSupport)
            {
                bExtractFile = toolbar.AddItem("bExtractFile", resources, resources["bExtractFile"],
                    Images.DiskBlue, new EventHandler(miExtractFile_Click));
                bExtractFile.Enabled = false;
            }
            bPlay = toolbar.AddItem("bPlay", resources, resources["bPlay"],
                Images.MediaPlay, new EventHandler(miPlay_Click));
            bPlay.Enabled = false;
            bPlay.BeginGroup = true;

            // Called after all items are added, so the default toolbar settings cover every
            // button.
            GraphicsUtil.InitDefaultToolbar(toolbar);
        }

        /// <summary>
        /// Key presses in the table are passed to the search box, so typing while the list has
        /// focus edits the filter.
        /// </summary>
        private void InitTable() {

            this.table.RedirectInputToTextbox = TextControlAdapter.New(this.textSearch);
            
            TableString.Column c;
            
            // The icon column is fixed at 20 pixels and cannot be sorted, so Sort never receives
            // "type".
            c = this.table.AddColumn("type", string.Empty, 20);
            c.AddImage(this.colType, 20);
            c.MaxWidth = 20;
            c.CanSort = false;
            c = this.table.AddColumn("file", "Filename", 425);
            c.AddTextStyle(this.colName);
            c = this.table.AddSizeColumn("size", "Size", this.colSize, 55);
            c = this.table.AddDateColumn("date", "Date", this.colDate, 80);
            c = this.table.AddColumn("folder", "Folder", 150);
            c.AddText(this.colFolder);
            this.table.Localize(resources);
            // The default date/down sort is set before LoadConfig reads the "FilesTab" settings.
            this.table.SetSort(sort, sortDown);
            this.table.LoadConfig("FilesTab");
            this.table.CaptureFocus = true;
        }

        /// <summary>
        /// The icon is chosen from the file name alone, so drawing this column never touches the
        /// disk.
        /// </summary>
        private Image colType(String path)
        {
            return Images.Get(NntpUtil.GetFileIcon(FileNameUtil.GetFilenameWithoutFolder(path)));
        }
        
        /// <summary>
        /// The dark-blue match against the selected file's pattern is checked first, so a verify
        /// file that matches is shown blue rather than gray.
        /// </summary>
        private XTextStyle colName(String path)
        {
            String name = GetFileInfo(path).Name;
            XTextStyle s = new XTextStyle(name);
            if (selectedPattern != null && StringLetterPattern.MatchesPattern(name, selectedPattern))
            {
                    s.Color = XColor.DarkBlue;
            }
            else if (VerifyUtil.IsVerifyFile(name))
            {
                s.Color = XColor.DimGray;
            }
            return s;
        }

        private String colFolder(String path)
        {
            // Empty for files outside the download folder, since GetFolderName returns an empty
            // string for them.
            return GetFileInfo(path).FolderName;
        }

        private String colDate(String path)
        {
            return NntpUtil.FormatDate(GetFileInfo(path).Date);
        }

        private XTextStyle colSize(String path)
        {
            return NntpUtil.FormatSizeStyle(GetFileInfo(path).Size);
        }

        private XFileInfo GetFileInfo(String path)
        {
            // Results are cached per path for the lifetime of the panel, so size and date are read
            // from disk once; a file that cannot be read is cached with size 0 and the current
            // time as its date.
            XFileInfo result = fileInfos[path];
            if (result == null)
            {
                result = new XFileInfo();
                result.Name = FileNameUtil.GetFilenameWithoutFolder(path);
                result.Folder = FileNameUtil.GetFolder(path);
                result.FolderName = GetFolderName(result.Folder);
                try
                {
                    FileInfo fi = new FileInfo(path);
                    result.Size = fi.Length;
                    // The date column and date sort use the file's creation time, not its last
                    // write time.
                    result.Date = fi.CreationTime;
                }
                catch (Exception)
                {
                    result.Size = 0;
                    result.Date = DateTime.Now;
                }
                fileInfos[path] = result;
            }
            return result;
        }

        /// <summary>
        /// Returns an empty string for an empty path or a path outside the download folder. The
        /// download folder is read from AppConfig on each call, but GetFileInfo stores the result
        /// once per path.
        /// </summary>
        static String GetFolderName(String path)
        {
            if (StringUtil.IsNotEmpty(path))
            {
                String s1 = AppConfig.Instance.GetDownloadFolder();
                // The prefix test ignores case; p skips the download folder plus one separator
                // unless the folder already ends in a backslash. For example "C:\dl" and
                // "C:\dl\tv\" give p = 6 and l = 9 - 6 - 1 = 2, so the result is "tv".
                if (path.ToLower().StartsWith(s1.ToLower()))
                {
                    int p = s1.Length;
                    if (!s1.EndsWith("\\"))
                    {
                        p++;
                    }
                    int l = path.Length - p;
                    if (path.EndsWith("\\"))
                    {
                        l--;
                    }
                    // A path equal to the download folder, or only a separator longer, leaves l at
                    // zero or below and shows an empty folder name instead of calling Substring
                    // with a negative length.
                    if (l <= 0) return String.Empty;
                    String s2 = path.Substring(p, l);
                    return s2;
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// The path is not used; any download triggers a reload of the whole list.
        /// </summary>
        void FileDownloaded(String path)
        {
            this.delayedRefresh.Run();
        }

        /// <summary>
        /// The message content is not used; the list is reloaded after the delay.
        /// </summary>
        public void DownloadFolderChanged(DownloadFolderMessage message)
        {
            this.delayedRefresh.Run();
        }

        void FileDeleted(String path)
        {
            // The join screen reports its output deleted, then downloaded: a file still there keeps its row.
            if (!File.Exists(path)) this.RemoveFromList(path);
        }

        void RefreshTableInvoke()
        {
            try
            {
                // Refreshes requested before Load or after disposal are dropped; the first real
                // refresh happens in the Load handler once loaded is set.
                if (this.loaded && !this.IsDisposed)
                {
                    Control mainWindow = WinUtil.MainWindow.GetControl();
                    // The delayed task and the download events may run off the UI thread, so the
                    // refresh is marshalled through the main window.
                    if (mainWindow.InvokeRequired)
                    {
                        // BeginInvoke only queues RefreshTable and returns. An exception thrown
                        // later on the UI thread is therefore not caught by this method.
                        mainWindow.BeginInvoke(new ThreadStart(this.RefreshTable));
                    }
                    else
                    {
                        this.RefreshTable();
                    }
                }
            }
            catch (Exception ex)
            {
                AppLog.Log("Files tab", ex);
            }
        }

        /// <summary>
        /// Must run on the UI thread. It is called from the Load handler, from the only-new
        /// checkbox and, through the main window, from RefreshTableInvoke.
        /// </summary>
        void RefreshTable()
        {
            // Compute the new list
            List<String> selectedItems = this.table.GetSelectedItems();
            String focusItem = this.table.GetFocusItem();
            List<String> files;
            if (this.checkOnlyNew.Checked)
            {
                files = DownloadHistory.Instance.GetNewFiles();
            }
            else
            {
                // The only-new checkbox chooses which history list is loaded; unchecked shows the
                // full list.
                files = DownloadHistory.Instance.GetAllFiles(false);
            }
            // The table shows the cached list filtered by the search text and then sorted; focus
            // and selection are restored by path afterwards, so an item filtered out loses focus
            // through IndexOf returning -1.
            this.table.Items = this.Sort(this.ApplyFilter(files));
            // restore the state
            if (focusItem != null)
            {
                this.table.SetFocusIndex(this.table.Items.IndexOf(focusItem));
            }
            else
            {
                this.table.SetNoFocus();
            }
            // Selection is restored after Items is replaced, so paths no longer in the list simply
            // stay unselected.
            this.table.SetSelection(selectedItems);
            this.table.Refresh();
        }

        /// <summary>
        /// Sorts the given list in place and returns it. A key matching none of the four columns
        /// leaves the order as it was, and only the reversal step can then change it.
        /// </summary>
        private List<String> Sort(List<String> list)
        {
            if (sort == "file")
            {
                list.Sort(new SortName(this));
            }

            if (sort == "size")
            {
                list.Sort(new SortSize(this));
            }

            if (sort == "date")
            {
                list.Sort(new SortDate(this));
            }

            if (sort == "folder")
            {
                list.Sort(new SortFolder(this));
            }

            // Size and date columns invert the direction flag, so a "down" sort on them puts the
            // largest or newest entry first while name and folder sort A to Z; the list is sorted
            // ascending and then reversed when the effective flag is false.
            bool d = sortDown;
            if (sort == "size" || sort == "date")
            {
                d = !d;
            }

            if (!d)
            {
                list.Reverse();
            }

            return list;
        }

        /// <summary>
        /// Orders paths by file name without folder, using the cached XFileInfo.
        /// </summary>
        private class SortName : DelegateComparer<string>
        {
            DownloadHistoryPanel panel;

            public SortName(DownloadHistoryPanel panel)
            {
                this.panel = panel;
            }

            public override System.IComparable Get(string obj)
            {
                return this.panel.GetFileInfo(obj).Name;
            }
        }

        /// <summary>
        /// Get returns the whole path, so the folder column orders by folder and then by file name
        /// within it.
        /// </summary>
        private class SortFolder : DelegateComparer<string>
        {
            DownloadHistoryPanel panel;

            public SortFolder(DownloadHistoryPanel panel)
            {
                this.panel = panel;
            }

            public override System.IComparable Get(string obj)
            {
                return obj;
            }
        }

        /// <summary>
        /// Get gives the byte size. Get2 returns the file name as well.
        /// </summary>
        private class SortSize : DelegateComparer<string>
        {
            DownloadHistoryPanel panel;

            public SortSize(DownloadHistoryPanel panel)
            {
                this.panel = panel;
            }

            public override System.IComparable Get(string obj)
            {
                return this.panel.GetFileInfo(obj).Size;
            }

            public override System.IComparable Get2(string obj)
            {
                return this.panel.GetFileInfo(obj).Name;
            }
        }

        /// <summary>
        /// Orders by the cached Date. That is the creation time, or the time of the first lookup
        /// when the file could not be read.
        /// </summary>
        private class SortDate : DelegateComparer<string>
        {
            DownloadHistoryPanel panel;

            public SortDate(DownloadHistoryPanel panel)
            {
                this.panel = panel;
            }

            public override System.IComparable Get(string obj)
            {
                return this.panel.GetFileInfo(obj).Date;
            }

        }

        /// <summary>
        /// Only the search filter is applied; the new-or-all choice is made earlier in
        /// RefreshTable.
        /// </summary>
        private List<String> ApplyFilter(List<String> files)
        {
            files = ApplySearchFilter(files);
            return files;
        }

        /// <summary>
        /// Returns the input list itself when the search box is empty or its lowercased text does
        /// not parse. Otherwise it returns a new list of matches.
        /// </summary>
        private List<String> ApplySearchFilter(List<String> files)
        {
            String filterText = this.textSearch.Text;
            if (StringUtil.IsEmpty(filterText))
            {
                return files;
            }

            StringSearch filter = StringSearch.Parse(filterText.ToLower());
            if (filter == null)
            {
                return files;
            }

            List<String> result = new List<String>();
            foreach (String f in files)
            {
                try
                {
                    // Only the file name is searched, not the folder part of the path. A path for
                    // which the search throws is left out of the result.
                    if (filter.Search(Path.GetFileName(f)))
                    {
                        result.Add(f);
                    }
                }
                catch 
                {
                }
            }
            return result;
        }


        /// <summary>
        /// Removing the same stored delegates that the constructor added means the static AppEvents
        /// no longer reach this panel after disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                AppEvents.FileDownloaded -= this.myDownloadedHandler;
                AppEvents.FileDeleted -= this.myDeletedHandler;
                AppEvents.DownloadFolderChanged -= this.myDownloadFolderChangedHandler;
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Creates the controls, the context menu and the toolbar, and wires the table, menu,
        /// search box, checkbox, close button and Load events to the handlers in this class.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.table = new NntpApp.controls.TableString();
            this.ctxMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.miAutoDownload = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.miDownloadFolder = new System.Windows.Forms.ToolStripMenuItem();
            this.miSearchMore = new System.Windows.Forms.ToolStripMenuItem();
            this.miShowSeries = new System.Windows.Forms.ToolStripMenuItem();
            this.miSelectAll = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.miDeleteFile = new System.Windows.Forms.ToolStripMenuItem();
            this.miMoveFile = new System.Windows.Forms.ToolStripMenuItem();
            this.miRenameFile = new System.Windows.Forms.ToolStripMenuItem();
            this.miExtractFile = new System.Windows.Forms.ToolStripMenuItem();
            this.miPlay = new System.Windows.Forms.ToolStripMenuItem();
            this.miPlaylist = new System.Windows.Forms.ToolStripMenuItem();
            this.miPlaylistOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.miPlaylistSave = new System.Windows.Forms.ToolStripMenuItem();
            this.miOpenExternal = new System.Windows.Forms.ToolStripMenuItem();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.textSearch = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.checkOnlyNew = new System.Windows.Forms.CheckBox();
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.closeButton = new NntpApp.controls.CloseButton();
            this.toolbar = new NntpApp.controls.XToolbar();
            this.ctxMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // table
            // 
            this.table.AllowDrop = true;
            this.table.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.table.BackColor = System.Drawing.SystemColors.Control;
            this.table.CanChangeSelection = true;
            this.table.ContextMenuStrip = this.ctxMenu;
            this.table.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.table.HeaderHeight = 18;
            this.table.ImeMode = System.Windows.Forms.ImeMode.On;
            this.table.ItemHeight = 16;
            this.table.Location = new System.Drawing.Point(8, 64);
            this.table.Name = "table";
            this.table.ScrollBarAlwaysVisible = false;
            this.table.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.table.Size = new System.Drawing.Size(848, 384);
            this.table.TabIndex = 0;
            this.table.SelectionChanged += new NntpApp.controls.Table<string>.SelectionChangedHandler(this.table_SelectionChanged);
            this.table.Sort += new NntpApp.controls.Table<string>.SortEventHandler(this.table_Sort);
            this.table.DragDropItems += new NntpApp.controls.Table<string>.DragDropItemsHandler(this.table_DragDropItems);
            this.table.KeyDown += new System.Windows.Forms.KeyEventHandler(this.table_KeyDown);
            this.table.DoubleClickItem += new NntpApp.controls.Table<string>.ClickItemHandler(this.table_DoubleClickItem);
            // 
            // ctxMenu
            // 
            this.ctxMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miAutoDownload,
            this.toolStripSeparator1,
            this.miDownloadFolder,
            this.miSearchMore,
            this.miShowSeries,
            this.miSelectAll,
            this.toolStripMenuItem1,
            this.miDeleteFile,
            this.miMoveFile,
            this.miRenameFile,
            this.miExtractFile,
            this.miPlay,
            this.miPlaylist,
            this.miOpenExternal});
            this.ctxMenu.Name = "ctxMenu";
            this.ctxMenu.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.ctxMenu.Size = new System.Drawing.Size(195, 280);
            this.ctxMenu.Opened += new System.EventHandler(this.ctxMenu_Opened);
            this.ctxMenu.Opening += new System.ComponentModel.CancelEventHandler(this.ctxMenu_Opening);
            // 
            // miAutoDownload
            // 
            this.miAutoDownload.Name = "miAutoDownload";
            this.miAutoDownload.Size = new System.Drawing.Size(194, 22);
            this.miAutoDownload.Text = "Download Wizard";
            this.miAutoDownload.Click += new System.EventHandler(this.miAutoDownload_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(191, 6);
            // 
            // miDownloadFolder
            // 
            this.miDownloadFolder.Name = "miDownloadFolder";
            this.miDownloadFolder.Size = new System.Drawing.Size(194, 22);
            this.miDownloadFolder.Text = "Open Download Folder";
            this.miDownloadFolder.Click += new System.EventHandler(this.miDownloadFolder_Click);
            // 
            // miSearchMore
            // 
            this.miSearchMore.Name = "miSearchMore";
            this.miSearchMore.Size = new System.Drawing.Size(194, 22);
            this.miSearchMore.Text = "Find Additional Files";
            this.miSearchMore.Click += new System.EventHandler(this.miSearchMore_Click);
            // 
            // miShowSeries
            // 
            this.miShowSeries.Name = "miShowSeries";
            this.miShowSeries.Size = new System.Drawing.Size(194, 22);
            this.miShowSeries.Text = "Show Series";
            this.miShowSeries.Click += new System.EventHandler(this.miShowSeries_Click);
            // 
            // miSelectAll
            // 
            this.miSelectAll.Name = "miSelectAll";
            this.miSelectAll.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A)));
            this.miSelectAll.Size = new System.Drawing.Size(180, 22);
            this.miSelectAll.Text = "Select All Files";
            this.miSelectAll.Click += new System.EventHandler(this.miSelectAll_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(191, 6);
            // 
            // miDeleteFile
            // 
            this.miDeleteFile.Name = "miDeleteFile";
            this.miDeleteFile.ShortcutKeys = System.Windows.Forms.Keys.Delete;
            this.miDeleteFile.ShowShortcutKeys = false;
            this.miDeleteFile.Size = new System.Drawing.Size(194, 22);
            this.miDeleteFile.Text = "Delete File";
            this.miDeleteFile.Click += new System.EventHandler(this.miDeleteFile_Click);
            // 
            // miMoveFile
            // 
            this.miMoveFile.Name = "miMoveFile";
            this.miMoveFile.Size = new System.Drawing.Size(194, 22);
            this.miMoveFile.Text = "Move File";
            this.miMoveFile.Click += new System.EventHandler(this.miMoveFile_Click);
            // 
            // miRenameFile
            // 
            this.miRenameFile.Name = "miRenameFile";
            this.miRenameFile.ShortcutKeys = System.Windows.Forms.Keys.F2;
            this.miRenameFile.ShowShortcutKeys = false;
            this.miRenameFile.Size = new System.Drawing.Size(194, 22);
            this.miRenameFile.Text = "Rename File";
            this.miRenameFile.Click += new System.EventHandler(this.miRenameFile_Click);
            // 
            // miExtractFile
            // 
            this.miExtractFile.Name = "miExtractFile";
            this.miExtractFile.Size = new System.Drawing.Size(194, 22);
            this.miExtractFile.Text = "Extract File";
            this.miExtractFile.Click += new System.EventHandler(this.miExtractFile_Click);
            // 
            // miPlay
            // 
            this.miPlay.Name = "miPlay";
            this.miPlay.Size = new System.Drawing.Size(194, 22);
            this.miPlay.Text = "Play File";
            this.miPlay.Click += new System.EventHandler(this.miPlay_Click);
            // 
            // miPlaylist
            // 
            this.miPlaylist.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miPlaylistOpen,
            this.miPlaylistSave});
            this.miPlaylist.Name = "miPlaylist";
            this.miPlaylist.Size = new System.Drawing.Size(194, 22);
            this.miPlaylist.Text = "Playlist";
            // 
            // miPlaylistOpen
            // 
            this.miPlaylistOpen.Name = "miPlaylistOpen";
            this.miPlaylistOpen.Size = new System.Drawing.Size(131, 22);
            this.miPlaylistOpen.Text = "Open";
            this.miPlaylistOpen.Click += new System.EventHandler(this.miPlaylistOpen_Click);
            // 
            // miPlaylistSave
            // 
            this.miPlaylistSave.Name = "miPlaylistSave";
            this.miPlaylistSave.Size = new System.Drawing.Size(131, 22);
            this.miPlaylistSave.Text = "Save as..";
            this.miPlaylistSave.Click += new System.EventHandler(this.miPlaylistSave_Click);
            // 
            // miOpenExternal
            // 
            this.miOpenExternal.Name = "miOpenExternal";
            this.miOpenExternal.Size = new System.Drawing.Size(194, 22);
            this.miOpenExternal.Text = "Open Outside";
            this.miOpenExternal.Click += new System.EventHandler(this.miOpenExternal_Click);
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.RestoreDirectory = true;
            // 
            // textSearch
            // 
            this.textSearch.Location = new System.Drawing.Point(52, 38);
            this.textSearch.Name = "textSearch";
            this.textSearch.Size = new System.Drawing.Size(188, 20);
            this.textSearch.TabIndex = 1;
            this.textSearch.TextChanged += new System.EventHandler(this.textSearch_TextChanged);
            // 
            // label1
            // 
            this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label1.Location = new System.Drawing.Point(9, 40);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(48, 16);
            this.label1.TabIndex = 2;
            this.label1.Text = "Search:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // checkOnlyNew
            // 
            this.checkOnlyNew.Checked = true;
            this.checkOnlyNew.CheckState = System.Windows.Forms.CheckState.Checked;
            this.checkOnlyNew.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.checkOnlyNew.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.checkOnlyNew.Location = new System.Drawing.Point(284, 36);
            this.checkOnlyNew.Name = "checkOnlyNew";
            this.checkOnlyNew.Size = new System.Drawing.Size(188, 24);
            this.checkOnlyNew.TabIndex = 9;
            this.checkOnlyNew.Text = "Nur neue Dateien anzeigen";
            this.checkOnlyNew.CheckedChanged += new System.EventHandler(this.checkOnlyNew_CheckedChanged);
            // 
            // closeButton
            // 
            this.closeButton.Location = new System.Drawing.Point(244, 40);
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size(16, 16);
            this.closeButton.TabIndex = 10;
            this.closeButton.Visible = false;
            this.closeButton.ButtonClicked += new System.EventHandler(this.closeButton_ButtonClicked);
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
            this.toolbar.Size = new System.Drawing.Size(864, 36);
            this.toolbar.TabIndex = 11;
            // 
            // DownloadHistoryPanel
            // 
            this.Controls.Add(this.toolbar);
            this.Controls.Add(this.closeButton);
            this.Controls.Add(this.textSearch);
            this.Controls.Add(this.checkOnlyNew);
            this.Controls.Add(this.table);
            this.Controls.Add(this.label1);
            this.Name = "DownloadHistoryPanel";
            this.Size = new System.Drawing.Size(864, 456);
            this.Load += new System.EventHandler(this.DownloadHistoryPanel_Load);
            this.ctxMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// A double click opens the file inside the application; the row index and column are
        /// ignored.
        /// </summary>
        private void table_DoubleClickItem(String path, int index, string column)
        {
            OpenFile(path, false);
        }

        /// <summary>
        /// A null path, for example from GetSelectedFile when the file is gone, does nothing. The
        /// currently shown list is passed along with the file.
        /// </summary>
        private void OpenFile(String path, bool inExternalApp)
        {
            if (path == null)
            {
                return;
            }

            try
            {
                // A file that has vanished from disk is dropped from the list and from the
                // download history instead of being opened.
                if (!File.Exists(path))
                {
                    this.RemoveFromList(path);
                    return;
                }
                AppCommandsWindows.Instance.OpenFile(path, inExternalApp, this.GetAllFiles());
            }
            catch (Exception ex)
            {
                AppLog.Log(ex);
            }    
        }

        /// <summary>
        /// Gets the selected file. If the file does not exist null is
        /// returned.
        /// </summary>
        private String GetSelectedFile()
        {
            String selectedFile = this.table.GetSelectedItem();
            // Entries whose file no longer exists on disk count as no selection, which the
            // single-file commands treat as nothing to do.
            if (selectedFile != null && !File.Exists(selectedFile))
            {
                selectedFile = null;
            }
            return selectedFile;
        }

        /// <summary>
        /// Unlike GetSelectedFile, this does not check whether the files still exist on disk.
        /// </summary>
        private List<String> GetSelectedFiles()
        {
            return this.table.GetSelectedItems();
        }

        /// <summary>
        /// Returns the table's own list, so the filter and order currently on screen apply.
        /// </summary>
        private List<String> GetAllFiles()
        {
            return this.table.Items;
        }

        /// <summary>
        /// With nothing selected the download folder itself is opened. Otherwise only the first
        /// selected file is shown in its folder.
        /// </summary>
        private void miDownloadFolder_Click(object sender, EventArgs e)
        {
            List<String> files = this.GetSelectedFiles();
            if (files.Count == 0)
            {
                WinUtil.OpenFile(AppConfig.Instance.GetDownloadFolder());
            }
            else
            {
                WinUtil.RevealFile(files[0]);
            }
        }

        private void miPlay_Click(object sender, EventArgs e)
        {
            this.PlayVideo(this.GetSelectedFiles());
        }

        /// <summary>
        /// Nothing happens for an empty selection. One file is played directly, and two or more go
        /// into a temporary playlist.
        /// </summary>
        private void PlayVideo(List<String> files)
        {
            if (files.Count == 1)
            {
                String file = files[0];
                AppCommandsWindows.Instance.PlayVideo(file);
            }
            else if (files.Count > 1)
            {
                this.OpenPlayList(files);
            }
        }

        private void OpenPlayList(List<String> files)
        {
            if (files.Count == 0)
            {
                return;
            }

            // At most the first 2000 selected files go into a playlist built for playback.
            files = ListUtil.First(2000, files);

            String pathPlaylist = null;
            if (!CreatePlaylist(files, ref pathPlaylist))
            {
                return;
            }
            AppCommandsWindows.Instance.OpenPlaylist(pathPlaylist);
        }

        /// <summary>
        /// The list is copied before sorting so the caller's list keeps its order. Entries are
        /// sorted by full path and titled with the file name without extension. Returns false for
        /// an empty list or after logging an exception.
        /// </summary>
        private bool CreatePlaylist(List<String> files, ref String pathPlaylist)
        {
            try
            {
                if (files.Count == 0)
                {
                    return false;
                }
                // Make a copy
                files = new List<String>(files);
                files.Sort();
                PLSPlaylistCreator c = new PLSPlaylistCreator();
                foreach (String f in files)
                {
                    c.AddEntry(f, FileNameUtil.GetFilenameWithoutExtension(f));
                }

                // A non-null path means the user chose a file; otherwise a temporary file is
                // created and its path returned through the ref parameter.
                if (pathPlaylist != null)
                {
                    c.SaveToFile(pathPlaylist);
                }
                else
                {
                    pathPlaylist = c.GetAsTempFile();
                }
                return true;
            }
            catch (Exception ex)
            {
                AppLog.Log(ex);
                return false;
            }
        }

        /// <summary>
        /// Runs only when the single selected, still existing file is a PAR file. The task is
        /// queued and then the auto-download tab is opened.
        /// </summary>
        private void miAutoDownload_Click(object sender, EventArgs e)
        {
            String f = this.GetSelectedFile();
            if (f == null || !NntpApp.par.Par2Util.IsParFile(f))
            {
                return;
            }
            AutoDownloadManager.Instance.AddTask(f, null, 0, null, false);
            AppCommandsWindows.Instance.OpenAutoDownloadTab();
        }

        /// <summary>
        /// Removes the path from both the table and the download history. It then calls
        /// table_SelectionChanged directly so the buttons and highlight match the new selection.
        /// </summary>
        private void RemoveFromList(String file)
        {
            // The index is taken before removal so the selection moves to the entry that slid into
            // the removed row, or clears when the last row was removed.
            int index = this.table.Items.IndexOf(file);
            this.table.Items.Remove(file);
            DownloadHistory.Instance.Remove(file);
            this.table.Refresh();
            if (index != -1 && index < this.table.Items.Count)
            {
                this.table.SetSelectedIndex(index);
                this.table.SetFocusIndex(index);
            }
            else
            {
                this.table.SetNoSelection();
            }
            this.table_SelectionChanged(this.table.GetSelectedItems());
        }

        /// <summary>
        /// The selection is cleared instead of moved, and the selection handler is called so the
        /// buttons are disabled.
        /// </summary>
        private void RemoveFromList(List<String> files)
        {
            this.table.Items = ListUtil.RemoveAll(this.table.Items, files);
            DownloadHistory.Instance.Remove(files);
            this.table.Refresh();
            this.table.SetNoSelection();
            this.table_SelectionChanged(this.table.GetSelectedItems());
        }

        private void miDeleteFile_Click(object sender, EventArgs ev)
        {
            this.DeleteFiles();
        }

        /// <summary>
        /// One selected file gets a single-name confirmation; two or more get a list of names.
        /// Nothing happens with an empty selection.
        /// </summary>
        private void DeleteFiles()
        {
            List<String> files = this.GetSelectedFiles();
            if (files.Count == 1)
            {
                String file = files[0];
                DialogResult result = MessageBox.Show(this, 
                    resources["delete_file1"] + Environment.NewLine + resources["delete_file2"] 
                    + " " + FileNameUtil.GetFilenameWithoutFolder(file), 
                    resources["delete_file_title"], MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                {
                    // The row index is read before deleting because DeleteFile removes the item
                    // from the list.
                    int index = this.table.Items.IndexOf(file);
                    if (this.DeleteFile(file))
                    {
                        if (index != -1 && index < this.table.Items.Count)
                        {
                            this.table.SetSelectedIndex(index);
                            this.table.SetFocusIndex(index);
                        }
                        else
                        {
                            this.table.SetNoSelection();
                        }
                        this.table.Refresh();
                    }
                }
            }
            else if (files.Count > 1)
            {
                String s1 = String.Empty;
                // At most 10 names are listed. For 13 selected files, 10 names appear followed by
                // "(3 …)".
                int num = 10;
                foreach (String file in ListUtil.First(num, files))
                {
                    s1 += FileNameUtil.GetFilenameWithoutFolder(file) + "\n";
                }
                if (files.Count > num)
                {
                    s1 += "(" + (files.Count - num) + " " + resources.GetString("delete_multiple_more") + ")\n";
                }
                DialogResult result = MessageBox.Show(this,
                    resources["delete_multiple1"] + " " + files.Count + " " + resources["delete_multiple2"]
                    + Environment.NewLine + resources["delete_multiple3"] + "\n" + s1,
                    resources["delete_multiple_title"], MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                {
                    this.DeleteFiles(files);
                }
                // For the multi-file case the selection is cleared even when the user answers No.
                this.table.SetNoSelection();
                this.table.Refresh();
            }
        }

        /// <summary>
        /// Sends the file to the recycle bin, calls CheckEmptyFolder on its path, and then removes
        /// it from the list. On failure the error is shown and the list is left unchanged.
        /// </summary>
        private bool DeleteFile(String file)
        {
            try
            {
                FileUtil.DeleteRecycleBin(file);
                FileUtil.CheckEmptyFolder(file);
                this.RemoveFromList(file);
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, resources.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        private bool DeleteFiles(List<String> files)
        {
            Exception e = null;
            // Each file is tried even after a failure; only the last exception is kept, and every
            // selected file is removed from the list whether or not its delete succeeded.
            foreach (String file in files)
            {
                try
                {
                    FileUtil.DeleteRecycleBin(file);
                    FileUtil.CheckEmptyFolder(file);
                }
                catch (Exception ex)
                {
                    e = ex;
                }
            }
            this.RemoveFromList(files);
            return e == null;
        }

        /// <summary>
        /// One file is moved through a save dialog pre-filled with its name. Two or more are moved
        /// into a folder chosen in the folder browser, each keeping its name.
        /// </summary>
        private void miMoveFile_Click(object sender, EventArgs ev)
        {
            List<String> files = this.GetSelectedFiles();
            if (files.Count == 0)
            {
                return;
            }
            if (files.Count == 1)
            {
                String file = files[0];
                this.saveFileDialog.FileName = FileNameUtil.GetFilenameWithoutFolder(file);
                DialogResult result = this.saveFileDialog.ShowDialog(this);
                if (result == DialogResult.OK)
                {
                    String fileNew = this.saveFileDialog.FileName;
                    this.MoveFile(file, fileNew);
                }
            }
            else if (files.Count > 1)
            {
                this.folderBrowserDialog.Description = resources["move_files"];
                DialogResult result = this.folderBrowserDialog.ShowDialog(this);
                if (result == DialogResult.OK)
                {
                    String folder = this.folderBrowserDialog.SelectedPath;
                    foreach (string f1 in files)
                    {
                        string f2 = Path.Combine(folder, FileNameUtil.GetFilenameWithoutFolder(f1));
                        // A file already in the chosen folder is skipped. The check is an exact
                        // string comparison of the two paths.
                        if (f1 != f2)
                        {
                            bool ok = this.MoveFile(f1, f2);
                            if (!ok)
                            {
                                // A multi-file move stops at the first failure; files already
                                // moved stay moved.
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Equal paths count as success with no work done. After a move the old path is removed
        /// from the list and history; the new path is not added here.
        /// </summary>
        private bool MoveFile(string srcFile, String dstFile)
        {
            if (srcFile == dstFile)
            {
                return true;
            }
            try
            {
                // Any existing target file goes to the recycle bin first because File.Move fails
                // when the destination exists.
                FileUtil.DeleteRecycleBin(dstFile);
                File.Move(srcFile, dstFile);
                FileUtil.CheckEmptyFolder(srcFile);
                RemoveFromList(srcFile);
                return true;
            }
            catch (Exception ex)
            {
                AppLog.Log(ex);
                MessageBox.Show(this, FileNameUtil.GetFilenameWithoutFolder(srcFile) + ": " + ex.Message,
                    resources["error"], MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Returns false when the lookup throws, after logging the exception.
        /// </summary>
        private bool CanOpenExternalApp(String file)
        {
            try
            {
                String ext = FileNameUtil.GetExtension(file);
                // Extensions that are empty or 10 characters and longer are not looked up in the
                // registered file types.
                if (ext.Length > 0 && ext.Length < 10)
                {
                    return WinUtil.IsFileTypeRegistered(ext);
                }
            }
            catch (Exception ex)
            {
                AppLog.Log(ex);
            }
            return false;
        }
        
        /// <summary>
        /// Called by the table when the selection changes and by both RemoveFromList overloads
        /// after rows are removed.
        /// </summary>
        void table_SelectionChanged(List<String> selectedItems)
        {
            this.bDeleteFile.Enabled = selectedItems.Count >= 1;
            if (PlatformSpecific.Instance.IsRarSupport)
            {
                // Extraction is enabled only for a single selected archive, and the button exists
                // only when RAR support is present.
                this.bExtractFile.Enabled = selectedItems.Count == 1 && FileNameUtil.IsArchiveFile(selectedItems[0]);
            }
            this.bPlay.Enabled = this.CanPlayFiles(selectedItems);
            // Find-more needs exactly one selected file, the same rule the context menu uses for
            // its search items.
            this.bFindMore.Enabled = selectedItems.Count == 1;
            this.toolbar.Invalidate();

            // The pattern of the first selected name is kept so colName can highlight files with a
            // matching name in dark blue.
            if (selectedItems.Count >= 1)
            {
                String f = this.GetFileInfo(selectedItems[0]).Name;
                selectedPattern = StringLetterPattern.GetPattern(f);
            }
            else
            {
                selectedPattern = null;
            }
        }

        /// <summary>
        /// For example, one RAR archive with no playable content gives false, while any two files
        /// give true.
        /// </summary>
        private bool CanPlayFiles(List<String> files)
        {
            if (files.Count == 1)
            {
                return this.CanPlayFile(files[0]);
            }
            else if (files.Count > 1) 
            {
                return true;
            }
            return false;
        }

        private bool CanPlayFile(String file)
        {
            // A RAR archive counts as playable only when it holds playable files; multi-file
            // selections are always offered for playback as a playlist.
            return (UnRarUtil.IsRarFile(file) && RarExtracter.ContainsPlayableFiles(file)) || NntpApp.nntp.audio.Player.CanPlayFile(file);
        }

        /// <summary>
        /// The selection is cleared and the view scrolled to the top at once, but the list is
        /// rebuilt only after the 300 ms delay. The clear button shows while there is text.
        /// </summary>
        void textSearch_TextChanged(object sender, EventArgs e)
        {
            this.ChangedFilter();
            this.closeButton.Visible = StringUtil.IsNotEmpty(this.textSearch.Text);
            this.delayedRefresh.Run();
        }

        /// <summary>
        /// Shared by the search box and the only-new checkbox so a new filter starts with no
        /// selection at the top of the list.
        /// </summary>
        private void ChangedFilter()
        {
            this.table.SetNoSelection();
            this.table.ScrollTo(0);
            this.textSearch.Focus();
        }

        /// <summary>
        /// Selecting all of the existing search text means typing after switching tabs replaces it.
        /// </summary>
        public void TabSelected()
        {
            this.textSearch.SelectAll();
            this.textSearch.Focus();
        }

        /// <summary>
        /// Checks RAR support again because the menu handler can also be reached through the
        /// toolbar button, which exists only with that support.
        /// </summary>
        void miExtractFile_Click(object sender, EventArgs e)
        {
            if (PlatformSpecific.Instance.IsRarSupport)
            {
                String file = this.GetSelectedFile();
                if (file != null)
                {
                    AppCommandsWindows.Instance.OpenArchive(file);
                }
            }
        }

        private void checkOnlyNew_CheckedChanged(object sender, EventArgs e)
        {
            // The list is reloaded here at once rather than through the delayed task, then
            // selection is cleared and the view scrolled to the top.
            this.textSearch.Focus();
            this.RefreshTable();
            this.ChangedFilter();
        }

        /// <summary>
        /// Writing the query into the search box fires textSearch_TextChanged, which filters the
        /// list to files matching that query.
        /// </summary>
        private void miShowSeries_Click(object sender, EventArgs e)
        {
            String query = FileToSearchQuery.GetSearchQueryForFile(GetSelectedFile());
            if (query == null)
            {
                return;
            }
            this.textSearch.Text = query;
            this.textSearch.SelectAll();
        }

        /// <summary>
        /// Bound to Ctrl+A through the menu item's shortcut.
        /// </summary>
        private void miSelectAll_Click(object sender, EventArgs e)
        {
            this.table.SelectAll();
        }

        /// <summary>
        /// Delete asks before deleting the selection. Enter opens the selected file in the
        /// application; a missing file makes OpenFile do nothing.
        /// </summary>
        private void table_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                e.Handled = true;
                this.DeleteFiles();
            }
            if (e.KeyCode == Keys.Enter)
            {
                e.Handled = true;
                this.OpenFile(this.GetSelectedFile(), false);
            }
        }

        /// <summary>
        /// Builds a search link from the query derived from the selected file and opens it. A
        /// missing file or an underivable query does nothing.
        /// </summary>
        private void miSearchMore_Click(object sender, EventArgs e)
        {
            String query = FileToSearchQuery.GetSearchQueryForFile(GetSelectedFile());
            if (query == null)
            {
                return;
            }
            String url = LinkFactory.Instance.NewSearchFileLink(query).ToString();
            AppCommandsWindows.Instance.OpenLink(this, url, false, null);
        }

        private void table_Sort(List<string> list, string column, bool down)
        {
            this.sort = column;
            this.sortDown = down;
            // The table passes its own list, so sorting it in place applies the new order; the
            // column and direction are kept for later refreshes.
            this.Sort(list);
        }

        /// <summary>
        /// Only files that still exist are dragged, sorted by path and offered as a FileDrop with
        /// all drag effects allowed.
        /// </summary>
        private void table_DragDropItems(List<string> items)
        {
            items = FileUtil.RemoveNonExistingFiles(items);
            if (items.Count == 0)
            {
                return;
            }
            // Drags of more than 2500 files are dropped without starting a drag.
            if (items.Count > 2500)
            {
                // Winform crashes
                return;
            }
            items = new List<string>(items);
            items.Sort();
            string[] texts = items.ToArray();
            DataObject d = new DataObject(DataFormats.FileDrop, texts);
            this.DoDragDrop(d, DragDropEffects.All);
        }

        private void miOpenExternal_Click(object sender, EventArgs e)
        {
            this.OpenFile(this.GetSelectedFile(), true);
        }

        /// <summary>
        /// Builds a temporary playlist from the selected files and opens it. An empty selection or
        /// a failure to write stops here.
        /// </summary>
        private void miPlaylistOpen_Click(object sender, EventArgs e)
        {
            String pathPlaylist = null;
            if (!CreatePlaylist(this.GetSelectedFiles(), ref pathPlaylist))
            {
                return;
            }
            AppCommandsWindows.Instance.OpenPlaylist(pathPlaylist);
        }

        private void miPlaylistSave_Click(object sender, EventArgs e)
        {
            String path = AppCommandsWindows.Instance.ShowSavePlaylistDialog();
            // A null path means no file was chosen, so nothing is written.
            if (path == null)
            {
                return;
            }
            // Started by menu to choose filename insttead of temp filename
            this.CreatePlaylist(this.GetSelectedFiles(), ref path);
        }

        public ConfigTarget GetConfigTarget()
        {
            return ConfigTarget.History;
        }

        /// <summary>
        /// Opens the rename dialog modally for the single selected file; a missing file does
        /// nothing.
        /// </summary>
        private void miRenameFile_Click(object sender, EventArgs e)
        {
            String file = this.GetSelectedFile();
            if (file != null)
            {
                using (RenameFileForm f = new RenameFileForm(file))
                {
                    f.ShowDialog();
                }
            }
        }

        /// <summary>
        /// The layout is adjusted using this control's graphics. loaded is set before the first
        /// refresh so delayed refreshes take effect from here on.
        /// </summary>
        private void DownloadHistoryPanel_Load(object sender, EventArgs e)
        {
            using (Graphics g = this.CreateGraphics())
            {
                WinUtil.FixLayout(g, this.label1, 5, this.textSearch, this.closeButton, 28, this.checkOnlyNew);
            }
            this.loaded = true;
            this.RefreshTable();
        }

        /// <summary>
        /// Clearing the text fires textSearch_TextChanged, which hides this button and reloads the
        /// unfiltered list.
        /// </summary>
        private void closeButton_ButtonClicked(object sender, EventArgs e)
        {
            this.textSearch.Text = String.Empty;
        }

        /// <summary>
        /// Item visibility follows the selection. With two files selected, delete, move, play and
        /// playlist show and the single-file items hide. Download-folder and select-all are never
        /// hidden here.
        /// </summary>
        private void ctxMenu_Opening(object sender, CancelEventArgs e)
        {
            List<String> files = GetSelectedFiles();
            bool s1 = files.Count == 1;
            bool s2 = files.Count >= 1;
            String file = s2 ? files[0] : null;
            this.miDeleteFile.Visible = s2;
            this.miMoveFile.Visible = s2;
            this.miExtractFile.Visible = PlatformSpecific.Instance.IsRarSupport && s1 && FileNameUtil.IsArchiveFile(file);
            this.miPlay.Visible = this.CanPlayFiles(files);
            this.miShowSeries.Visible = s1;
            this.miSearchMore.Visible = s1;
            this.miOpenExternal.Visible = s1 && this.CanOpenExternalApp(file);
            this.miPlaylist.Visible = s2;
            this.miAutoDownload.Visible = s1 && NntpApp.par.Par2Util.IsParFile(file);
			this.miRenameFile.Visible = s1;
        }

        void ctxMenu_Opened(object sender, EventArgs e)
        {
            // Runs after the items are shown so separators left next to hidden items can be
            // adjusted.
            WinUtil.FixContextMenuSeperators(this.ctxMenu);
        }

    }
}
