/*
 * Hosts the automatic download queue as a tab: a multi-select table of download tasks, a toolbar
 * and context menu that act on the selection, and a lower tab pair showing the single selected
 * task's downloaded files and log lines. A 500 ms timer, started on Load, calls refreshTable,
 * which marshals to the UI thread, reloads the task list from AutoDownloadManager and syncs the
 * detail panes with the current selection. Commands such as pause, remove, delete, restart and
 * move are passed to AutoDownloadManager, and the next refresh shows their effect. enableToolbar
 * and refreshTableMainThread call each other, and the cached hasPreview flag stops that from
 * looping.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using NntpApp.controls;
using NntpApp.nntp.config;
using NntpApp.par;
using NntpApp.util;
using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.nntp.audio;
using M = System.Collections.Generic;

namespace NntpApp.nntp.autodl {
  /// <summary>
  /// Tab page of the automatic download queue; ConfigTarget is Download and selecting the tab
  /// forces an immediate refresh.
  /// </summary>
  public class AutoDownloadTab:UserControl, IConfigTargetTab, XTabControl.TabSelectedListener {

    private static XResource Res = new XResource("nntp.autodl.AutoDownloadTab");
    
    private XToolbarItem tbPause;
    private XToolbarItem tbCancel;
    private XToolbarItem tbUp;
    private XToolbarItem tbDown;
    private XToolbarItem tbOpen;
    private XToolbarItem tbOpenVideoFolder;
    private XToolbarItem tbOpenGroup;
    private XToolbarItem tbPreview;

    /// <summary>
    /// Task that was singly selected during the previous refresh; null when zero or several are
    /// selected. A change in it resets the log and file panes.
    /// </summary>
    private DownloadTask currentTask = null;
    /// <summary>
    /// Whether the selected task had a preview file at the last refresh; enableToolbar is re-run
    /// only when this flips.
    /// </summary>
    private bool hasPreview = false;
    private TableDownloadTask table;
    private Timer updTimer;
    private ListBox lbLog;
    private FolderBrowserDialog folderDialog;
    private ContextMenu mnuDetailLog;
    private MenuItem mnuDetailClear;
    private MenuItem mnuDetailCopy;
    private SmallTabControl tabControl;
    private TabPage tabDetailLog;
    private TabPage tabFiles;
    private TableDownloadTaskFileItem table2;

    private XToolbar toolbar;
    private ContextMenuStrip mnuContext;
    private ToolStripMenuItem mnuContextPause;
    private ToolStripMenuItem mnuContextCancel;
    private ToolStripMenuItem mnuContextDelete;
    private ToolStripMenuItem mnuContextRestart;
    private ToolStripSeparator mnuContextCancel_seperator;
    private ToolStripMenuItem mnuContextOpen;
    private ToolStripMenuItem mnuContextOpenVideoFolder;
    private ToolStripMenuItem mnuContextOpenGroup;
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// The designer controls must exist before the tables and toolbar are set up, and translations
    /// run after InitializeComponent so they replace the designer's fixed texts.
    /// </summary>
    public AutoDownloadTab() {
      currentTask = null;
      hasPreview = false;

      InitializeComponent();
      InitTable();
      InitTable2();
      InitToolbar();

      WinUtil.Translate(Res, mnuContextPause, "Pause");
      WinUtil.Translate(Res, mnuContextCancel, "Cancel");
      WinUtil.Translate(Res, mnuContextDelete, "Delete");
      WinUtil.Translate(Res, mnuContextRestart, "Restart");
      WinUtil.Translate(Res, mnuContextOpen, "Open");
      WinUtil.Translate(Res, mnuContextOpenVideoFolder, "OpenVideoFolder");
      WinUtil.Translate(Res, mnuContextOpenGroup, "OpenGroup");
      WinUtil.Translate(Res, mnuDetailClear, "Clear");
      WinUtil.Translate(Res, mnuDetailCopy, "Copy");
      WinUtil.Translate(Res, mnuDetailLog, "Log");

      tabFiles.Text = Res["FilesDownloaded"];
      tabDetailLog.Text = Res["Log"];

      InitControls();
      WinUtil.InitColors(this);
    }

    private void InitControls() {
      mnuContextPause.Image = Images.Pause;
      mnuContextCancel.Image = Images.Delete;
      mnuContextDelete.Image = Images.DocumentDelete;
      mnuContextRestart.Image = Images.MediaPlay;
      mnuContextOpen.Image = Images.Folder;
      mnuContextOpenVideoFolder.Image = Images.FolderInto;
      mnuContextOpenGroup.Image = Images.Comments;
    }

    /// <summary>
    /// Up and Down have no caption, only arrows; BeginGroup starts a visual group at Open and at
    /// Preview. The closing call with an empty list leaves every selection-dependent button
    /// disabled at start.
    /// </summary>
    private void InitToolbar() {
      tbPause = toolbar.AddItem(Res["PauseMenu"], Images.Pause, 
        new EventHandler(tbPause_Click));
      
      tbCancel = toolbar.AddItem(Res["Cancel"], Images.Delete, 
        new EventHandler(tbCancel_Click));
      
      tbUp = toolbar.AddItem(null, Images.ArrowUpGreen, 
        new EventHandler(tbUp_Click));
      
      tbDown = toolbar.AddItem(null, Images.ArrowDownGreen, 
        new EventHandler(tbDown_Click));

      tbOpen = toolbar.AddItem(Res["OpenFolder"], Images.Folder, 
        new EventHandler(tbOpen_Click));
      tbOpen.BeginGroup = true;

      tbOpenVideoFolder = toolbar.AddItem(Res["OpenVideoFolder"], Images.FolderInto, 
        new EventHandler(tbOpenVideoFolder_Click));

      tbOpenGroup = toolbar.AddItem(Res["OpenGroup"], Images.Comments, 
        new EventHandler(tbOpenGroup_Click));

      tbPreview = toolbar.AddItem(XResource.Section("AudioControl")["Preview"], 
          Images.Preview, new EventHandler(tbPreview_Click));
      tbPreview.BeginGroup = true;

      GraphicsUtil.InitDefaultToolbar(toolbar);
      enableToolbar(new List<DownloadTask>());
    }

    /// <summary>
    /// Columns are added before LoadConfig so the saved layout "AutoDownloadTaskTable" can be
    /// applied to them; sorting is off on every column because the queue order is the download
    /// order.
    /// </summary>
    private void InitTable() {
      Table<DownloadTask>.Column col;
      col = table.AddColumn("Column.Status", "", 20);
      col.AddImage(new Table<DownloadTask>.GetImage(colStatus_getImage), 20);
      col.CanMove = false;
      col.CanResize = false;
      col.CanSort = false;

      col = table.AddColumn("Column.Title", "Column.Title", 400);
      col.AddTextStyle(new Table<DownloadTask>.GetTextStyle(colName_getText));
      col.CanSort = false;

      col = table.AddSizeColumn("Column.Size", "Description.Size", 
          new Table<DownloadTask>.GetTextStyle(colSize_getText), 50);
      col.CanSort = false;

      col = table.AddColumn("Column.Complete", "Description.Complete", 90);
      col.AddTextStyle(new Table<DownloadTask>.GetTextStyle(colAvailable_getText));
      col.CanSort = false;

      col = table.AddColumn("Column.Available", "Description.Available", 220);
      col.AddTextStyle(new Table<DownloadTask>.GetTextStyle(colActivity_getText));
      col.CanSort = false;

      col = table.AddColumn("Column.SpeedAndMessage", "", 80);
      col.AddTextStyle(new Table<DownloadTask>.GetTextStyle(colProgress_getText));
      col.CanSort = false;

      col = table.AddColumn("Column.Password", "", 10);
      col.CanSort = false;
      col.CanMove = false;

      table.Localize(Resources.Instance);
      table.LoadConfig("AutoDownloadTaskTable");
    }

    /// <summary>
    /// Lower table listing the files of the selected task; it has its own saved layout key and
    /// localization section.
    /// </summary>
    private void InitTable2() {
      Table<DownloadTask.FileItem>.Column col;
      col = table2.AddColumn("Column.Status", "", 20);
      col.AddImage(new Table<DownloadTask.FileItem>.GetImage(table2Col0_getImage), 20);
      col.CanResize = false;
      col.CanSort = false;
       
      col = table2.AddSizeColumn("Size2", "Description.Size2", 
        new Table<DownloadTask.FileItem>.GetTextStyle(table2Col1_getText), 50);
      col.CanSort = false;

      col = table2.AddColumn("Filename2", "", 400);
      col.AddTextStyle(new Table<DownloadTask.FileItem>.GetTextStyle(table2Col2_getText));
      col.CanSort = false;
      
      table2.Localize(Resources.Instance, "AutoDownloadTab.table2");
      table2.LoadConfig("AutoDownloadTaskTable2");
    }

    private Image table2Col0_getImage(DownloadTask.FileItem item) {
      return Images.Get(NntpUtil.GetFileIcon(item.Name));
    }

    private XTextStyle table2Col2_getText(DownloadTask.FileItem item) {
      return new XTextStyle(item.Name);
    }

    private XTextStyle table2Col1_getText(DownloadTask.FileItem item) {
      return NntpUtil.FormatSizeStyle(item.Size);
    }

    /// <summary>
    /// Checks run in priority order, so a pause wins over any state. A task paused by itself, or
    /// one waiting InQueue while the whole app is paused, shows the pause overlay; InQueue and not
    /// running shows the working icon, while InQueue and running falls through to the requested
    /// icon. States not listed get no icon.
    /// </summary>
    private Image colStatus_getImage(DownloadTask item) {
      DownloadState state = item.State;
      if (item.Pause || (AppEvents.IsPaused && item.State == DownloadState.InQueue)) {
        return GraphicsUtil.CombineImages(Images.Folder, Images.PauseSmall);
      }
      else if (state == DownloadState.Incomplete) {
        return Images.GetIncomplete(Images.Folder);
      }
      else if (state == DownloadState.InQueue && !item.IsRunning) {
        return Images.GetWorking(Images.Folder);
      }
      else if (state == DownloadState.InQueue ||
          state == DownloadState.Requesting || state == DownloadState.Download) {
        return Images.GetRequested(Images.Folder);
      }
      else if (state == DownloadState.Ok) {
        return Images.Folder;
      }
      else if (state == DownloadState.Identify ||
          state == DownloadState.Repair || state == DownloadState.Unpack) {
        return Images.SearchSmall;
      }
      return null;
    }

    /// <summary>
    /// Progress is capped at 100, so 130 shows as "100%"; a negative value means no progress yet
    /// and yields an empty, zero-length bar.
    /// </summary>
    private XTextStyle colProgress_getText(DownloadTask item) {
      int progress = Math.Min(100, item.Progress);
      XTextStyle style = new XTextStyle("");
      if (progress >= 0) {
        style.Progress = progress;
        style.Text = progress + "%";
      }
      else {
        style.Progress = 0;
      }
      return style;
    }

    private XTextStyle colName_getText(DownloadTask item) {
      XTextStyle style = new XTextStyle();
      style.Text = item.Name;
      // A task that is running but still InQueue is drawn in dark blue.
      if (item.IsRunning && item.State == DownloadState.InQueue) {
        style.Color = XColor.DarkBlue;
      }
      return style;
    }

    /// <summary>
    /// Below 100 % the text is dark red. Up to 100 the value is shown as a percentage; above it the
    /// surplus is passed to the "Column.Available.Pars" text, so 115 gives 15.
    /// </summary>
    private XTextStyle colAvailable_getText(DownloadTask item) {
      int percent = item.AvailablePercent;
      XTextStyle style = new Table<DownloadTask>.TextStyle();
      if (percent < 100) {
        style.Color = XColor.DarkRed;
      }
      if (percent <= 100) {
        style.Text = percent + "%";
      }
      else {
        style.Text = Res["Column.Available.Pars", percent - 100];
      }
      return style;
    }

    private XTextStyle colPercent_getText(DownloadTask item) {
      return new XTextStyle(item.CompletePercent + "%");
    }

    /// <summary>
    /// An unknown size of 0 is left blank instead of showing zero bytes.
    /// </summary>
    private XTextStyle colSize_getText(DownloadTask item) {
      long size = item.Size;
      if (size == 0) {
        return new XTextStyle("");
      }
      return NntpUtil.FormatSizeStyle(size);
    }

    /// <summary>
    /// Text and colour come from DownloadWizardUtil so this column matches the status shown
    /// elsewhere.
    /// </summary>
    private XTextStyle colActivity_getText(DownloadTask item) {
      string text;
      XColor col;
      DownloadWizardUtil.GetDownloadTaskStatus(item, out text, out col);
      return new XTextStyle(text, col);
    }

    
    /// <summary>
    /// The update timer is stopped before the components are disposed so no tick runs against
    /// disposed controls.
    /// </summary>
    protected override void Dispose(bool disposing) {
      if (disposing) {
        updTimer.Enabled = false;
        updTimer.Stop();
        if (components != null) {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Builds the controls and wires the events: the task table allows extended multi-selection and
    /// uses mnuContext, the file table allows one row, and the log list starts disabled. The timer
    /// interval is 500 ms but it is only started in AutoDownloadTab_Load.
    /// </summary>
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      this.table = new NntpApp.controls.TableDownloadTask();
      this.mnuContext = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.mnuContextPause = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuContextCancel = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuContextDelete = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuContextRestart = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuContextCancel_seperator = new System.Windows.Forms.ToolStripSeparator();
      this.mnuContextOpen = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuContextOpenVideoFolder = new System.Windows.Forms.ToolStripMenuItem();
      this.mnuContextOpenGroup = new System.Windows.Forms.ToolStripMenuItem();
      this.updTimer = new System.Windows.Forms.Timer(this.components);
      this.lbLog = new System.Windows.Forms.ListBox();
      this.mnuDetailLog = new System.Windows.Forms.ContextMenu();
      this.mnuDetailClear = new System.Windows.Forms.MenuItem();
      this.mnuDetailCopy = new System.Windows.Forms.MenuItem();
      this.folderDialog = new System.Windows.Forms.FolderBrowserDialog();
      this.tabControl = new NntpApp.controls.SmallTabControl();
      this.tabFiles = new System.Windows.Forms.TabPage();
      this.table2 = new NntpApp.controls.TableDownloadTaskFileItem();
      this.tabDetailLog = new System.Windows.Forms.TabPage();
      this.toolbar = new NntpApp.controls.XToolbar();
      this.mnuContext.SuspendLayout();
      this.tabControl.SuspendLayout();
      this.tabFiles.SuspendLayout();
      this.tabDetailLog.SuspendLayout();
      this.SuspendLayout();
      // 
      // table
      // 
      this.table.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.table.BackColor = System.Drawing.SystemColors.Control;
      this.table.CanChangeSelection = true;
      this.table.ContextMenuStrip = this.mnuContext;
      this.table.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
      this.table.HeaderHeight = 18;
      this.table.ItemHeight = 16;
      this.table.Location = new System.Drawing.Point(8, 36);
      this.table.Name = "table";
      this.table.ScrollBarAlwaysVisible = false;
      this.table.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
      this.table.Size = new System.Drawing.Size(888, 280);
      this.table.TabIndex = 2;
      this.table.SelectionChanged += new NntpApp.controls.Table<DownloadTask>.SelectionChangedHandler(enableToolbar);
      this.table.DragDropItems += new NntpApp.controls.Table<DownloadTask>.DragDropItemsHandler(table_ItemsDrag);
      this.table.DoubleClickItem += new NntpApp.controls.Table<DownloadTask>.ClickItemHandler(table_Item_Doubleclick);
      // 
      // mnuContext
      // 
      this.mnuContext.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuContextPause,
            this.mnuContextCancel,
            this.mnuContextDelete,
            this.mnuContextRestart,
            this.mnuContextCancel_seperator,
            this.mnuContextOpen,
            this.mnuContextOpenVideoFolder,
            this.mnuContextOpenGroup});
      this.mnuContext.Name = "mnuContext";
      this.mnuContext.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
      this.mnuContext.Size = new System.Drawing.Size(153, 186);
      this.mnuContext.Opened += new System.EventHandler(this.mnuContext_Opened);
      this.mnuContext.Opening += new System.ComponentModel.CancelEventHandler(this.mnuContext_Opening);
      // 
      // mnuContextPause
      // 
      this.mnuContextPause.Name = "mnuContextPause";
      this.mnuContextPause.Size = new System.Drawing.Size(152, 22);
      this.mnuContextPause.Text = "Pause";
      this.mnuContextPause.Click += new System.EventHandler(this.mnuContextPause_Click);
      // 
      // mnuContextCancel
      // 
      this.mnuContextCancel.Name = "mnuContextCancel";
      this.mnuContextCancel.ShortcutKeys = System.Windows.Forms.Keys.Delete;
      this.mnuContextCancel.ShowShortcutKeys = false;
      this.mnuContextCancel.Size = new System.Drawing.Size(152, 22);
      this.mnuContextCancel.Text = "Remove...";
      this.mnuContextCancel.Click += new System.EventHandler(this.mnuContextCancel_Click);
      // 
      // mnuContextDelete
      // 
      this.mnuContextDelete.Name = "mnuContextDelete";
      this.mnuContextDelete.Size = new System.Drawing.Size(152, 22);
      this.mnuContextDelete.Text = "Delete...";
      this.mnuContextDelete.Click += new System.EventHandler(this.mnuContextDelete_Click);
      // 
      // mnuContextRestart
      // 
      this.mnuContextRestart.Name = "mnuContextRestart";
      this.mnuContextRestart.Size = new System.Drawing.Size(152, 22);
      this.mnuContextRestart.Text = "Restart";
      this.mnuContextRestart.Click += new System.EventHandler(this.mnuContextRestart_Click);
      // 
      // mnuContextCancel_seperator
      // 
      this.mnuContextCancel_seperator.Name = "mnuContextCancel_seperator";
      this.mnuContextCancel_seperator.Size = new System.Drawing.Size(149, 6);
      // 
      // mnuContextOpen
      // 
      this.mnuContextOpen.Name = "mnuContextOpen";
      this.mnuContextOpen.Size = new System.Drawing.Size(152, 22);
      this.mnuContextOpen.Text = "OpenFolder";
      this.mnuContextOpen.Click += new System.EventHandler(this.mnuContextOpen_Click);
      // 
      // mnuContextOpenVideoFolder
      // 
      this.mnuContextOpenVideoFolder.Name = "mnuContextOpenVideoFolder";
      this.mnuContextOpenVideoFolder.Size = new System.Drawing.Size(152, 22);
      this.mnuContextOpenVideoFolder.Text = "OpenVideoFolder";
      this.mnuContextOpenVideoFolder.Click += new System.EventHandler(this.mnuContextOpenVideoFolder_Click_1);
      // 
      // mnuContextOpenGroup
      // 
      this.mnuContextOpenGroup.Name = "mnuContextOpenGroup";
      this.mnuContextOpenGroup.Size = new System.Drawing.Size(152, 22);
      this.mnuContextOpenGroup.Text = "OpenGroup";
      this.mnuContextOpenGroup.Click += new System.EventHandler(this.mnuContextOpenGroup_Click);
      // 
      // updTimer
      // 
      this.updTimer.Interval = 500;
      this.updTimer.Tick += new System.EventHandler(this.updTimer_Tick);
      // 
      // lbLog
      // 
      this.lbLog.ContextMenu = this.mnuDetailLog;
      this.lbLog.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lbLog.Enabled = false;
      this.lbLog.Location = new System.Drawing.Point(0, 0);
      this.lbLog.Name = "lbLog";
      this.lbLog.ScrollAlwaysVisible = true;
      this.lbLog.Size = new System.Drawing.Size(880, 108);
      this.lbLog.TabIndex = 3;
      // 
      // mnuDetailLog
      // 
      this.mnuDetailLog.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuDetailClear,
            this.mnuDetailCopy});
      // 
      // mnuDetailClear
      // 
      this.mnuDetailClear.Index = 0;
      this.mnuDetailClear.Text = "Clear";
      this.mnuDetailClear.Click += new System.EventHandler(this.mnuDetailClear_Click);
      // 
      // mnuDetailCopy
      // 
      this.mnuDetailCopy.Index = 1;
      this.mnuDetailCopy.Text = "Copy";
      this.mnuDetailCopy.Click += new System.EventHandler(this.mnuDetailCopy_Click);
      // 
      // tabControl
      // 
      this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.tabControl.Controls.Add(this.tabFiles);
      this.tabControl.Controls.Add(this.tabDetailLog);
      this.tabControl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.tabControl.ItemSize = new System.Drawing.Size(42, 18);
      this.tabControl.Location = new System.Drawing.Point(8, 328);
      this.tabControl.Name = "tabControl";
      this.tabControl.SelectedIndex = 0;
      this.tabControl.Size = new System.Drawing.Size(888, 144);
      this.tabControl.TabIndex = 4;
      // 
      // tabFiles
      // 
      this.tabFiles.Controls.Add(this.table2);
      this.tabFiles.Location = new System.Drawing.Point(4, 22);
      this.tabFiles.Name = "tabFiles";
      this.tabFiles.Size = new System.Drawing.Size(880, 118);
      this.tabFiles.TabIndex = 1;
      this.tabFiles.Text = "Dateien";
      // 
      // table2
      // 
      this.table2.BackColor = System.Drawing.SystemColors.Control;
      this.table2.CanChangeSelection = true;
      this.table2.Dock = System.Windows.Forms.DockStyle.Fill;
      this.table2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
      this.table2.HeaderHeight = 18;
      this.table2.ItemHeight = 16;
      this.table2.Location = new System.Drawing.Point(0, 0);
      this.table2.Name = "table2";
      this.table2.ScrollBarAlwaysVisible = false;
      this.table2.SelectionMode = System.Windows.Forms.SelectionMode.One;
      this.table2.Size = new System.Drawing.Size(880, 118);
      this.table2.TabIndex = 0;
      this.table2.DoubleClickItem += new NntpApp.controls.Table<DownloadTask.FileItem>.ClickItemHandler(this.table2_DoubleClickItem);
      // 
      // tabDetailLog
      // 
      this.tabDetailLog.Controls.Add(this.lbLog);
      this.tabDetailLog.Location = new System.Drawing.Point(4, 22);
      this.tabDetailLog.Name = "tabDetailLog";
      this.tabDetailLog.Size = new System.Drawing.Size(880, 118);
      this.tabDetailLog.TabIndex = 0;
      this.tabDetailLog.Text = "Protokoll";
      // 
      // toolbar
      // 
      this.toolbar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.toolbar.BackColor = System.Drawing.SystemColors.Control;
      this.toolbar.BoundsSpacing = 2;
      this.toolbar.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.toolbar.ItemSpacing = 10;
      this.toolbar.Location = new System.Drawing.Point(0, 0);
      this.toolbar.MarginBottom = 5;
      this.toolbar.MarginLeft = 10;
      this.toolbar.MarginRight = 10;
      this.toolbar.MarginTop = 5;
      this.toolbar.Name = "toolbar";
      this.toolbar.Size = new System.Drawing.Size(904, 36);
      this.toolbar.TabIndex = 5;
      // 
      // AutoDownloadTab
      // 
      this.Controls.Add(this.toolbar);
      this.Controls.Add(this.tabControl);
      this.Controls.Add(this.table);
      this.Name = "AutoDownloadTab";
      this.RightToLeft = System.Windows.Forms.RightToLeft.No;
      this.Size = new System.Drawing.Size(904, 480);
      base.Load += new System.EventHandler(this.AutoDownloadTab_Load);
      this.mnuContext.ResumeLayout(false);
      this.tabControl.ResumeLayout(false);
      this.tabFiles.ResumeLayout(false);
      this.tabDetailLog.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    #region update

    /// <summary>
    /// Skips work while the tab is hidden or disposed; any exception is logged so the timer keeps
    /// running.
    /// </summary>
    private void updTimer_Tick(object sender, EventArgs e) {
      try {
        if (!Visible || IsDisposed) {
          return;
        }
        refreshTable(true);
      }
      catch (Exception ex) {
        AppLog.Log("NntpTool.nntp.reqinfo.ReqInfoTab.updTimer_Tick", ex);
      }
    }

    /// <summary>
    /// Runs the refresh on the UI thread and waits for it, so callers from any thread see the table
    /// updated when this returns.
    /// </summary>
    private void refreshTable(bool refresh) {
      ThreadUtilWindows.RunInMainThreadWait(this, delegate() {
        refreshTableMainThread(refresh);
      });
    }

    /// <summary>
    /// When refresh is false the items are replaced without repainting, so a caller can batch
    /// several changes and repaint once.
    /// </summary>
    private void refreshTableMainThread(bool refresh) {
      try {
        DownloadTask selTask = getSelectedItem();
        table.Items = AutoDownloadManager.Instance.GetTasks();

        // A different selection, including none, empties the log list and file table so lines of
        // the old task never mix with the new one.
        if (selTask != currentTask) {
          lbLog.Items.Clear();
          table2.Items = new List<DownloadTask.FileItem>();
          table2.ScrollTo(0);
          table2.SetNoSelection();
          table2.Refresh();
        }
        currentTask = selTask;

        lbLog.Enabled = (selTask != null);
        if (selTask != null) {
          List<string> logMessages;
          // The log is copied under the task's lock and the UI is filled from the copy, so the
          // lock is not held while the list box updates.
          lock(selTask.LogMessages) {
            logMessages = new List<string>(selTask.LogMessages);
          }
          // Only new lines are appended, by index, which treats the log as append-only: with 3
          // lines shown and 5 stored, indices 3 and 4 are added and index 4 is selected to scroll
          // to the end.
          if (lbLog.Items.Count < logMessages.Count) {
            lbLog.BeginUpdate();
            try {
              for(int i = lbLog.Items.Count; i <logMessages.Count;) {
                lbLog.Items.Add(logMessages[i++]);
              }
              int itemCount = lbLog.Items.Count;
              if (itemCount >= 1) {
                lbLog.SelectedIndex = itemCount -1;
              }
            }
            finally {
              lbLog.EndUpdate();
            }
          }

          table2.Items = selTask.FileItems;

          if (refresh) {
            table2.Refresh();
          }

          // Only a change in preview availability re-runs enableToolbar; because hasPreview is set
          // first, the refresh inside enableToolbar finds no change and stops there.
          bool newVal = (selTask.PreviewFile != null);
          if (newVal != hasPreview) {
            hasPreview = newVal;
            enableToolbar();
          }
        }
        if (refresh) {
          table.Refresh();
        }
      }
      catch (Exception ex) {
        AppLog.Log("NntpTool.nntp.reqinfo.ReqInfoTab.updTimer_Tick", ex);
      }
    }

    #endregion

    #region methods

    public void TabSelected() {
      refreshTable(true);
    } 

    private List<DownloadTask> GetSelectedTasks() {
      return table.GetSelectedItems();
    }

    /// <summary>
    /// Returns a task only when exactly one row is selected; none or several give null, which the
    /// single-item commands treat as nothing to do.
    /// </summary>
    private DownloadTask getSelectedItem() {
      List<DownloadTask> tasks = GetSelectedTasks();
      if (tasks.Count != 1) {
        return null;
      }
      return tasks[0];
    }

    /// <summary>
    /// A finished task with an output folder opens that folder; otherwise, if its par file exists
    /// on disk, the par file is opened in the repair manager.
    /// </summary>
    private void openFolder(DownloadTask task) {
      if (task == null) {
        return;
      }
      if (task.State == DownloadState.Ok && task.OutFolder != null) {
        WinUtil.OpenFile(task.OutFolder);
        return;
      }
      if (FileUtil.ExistsFile(task.ParFile)) {
        Par2RepairManager.Instance.Open(task.ParFile, null);
      }
    }

    /// <summary>
    /// Lets the user pick another output folder, which is not offered for finished or requesting
    /// tasks. The dialog starts at the current folder, and a trailing backslash is added, so
    /// choosing C:\dl stores C:\dl\.
    /// </summary>
    private void openFolderSelect(DownloadTask task) {
      try {
        if (task == null) {
          return;
        }
        if (task.State == DownloadState.Ok || task.State == DownloadState.Requesting) {
          return;
        }
        if (StringUtil.IsNotEmpty(task.OutFolder)) {
          folderDialog.SelectedPath = task.OutFolder;
        }
        if (folderDialog.ShowDialog(this) != DialogResult.OK) {
          return;
        }
        string val = task.OutFolder;
        string selPath = folderDialog.SelectedPath;
        if (!selPath.EndsWith("\\")) {
          selPath += "\\";
        }
        task.OutFolder = selPath;
      }
      catch (Exception ex) {
        AppLog.Log(ex);
      }
    }

    /// <summary>
    /// Does nothing when the task has no nfo file or it is missing on disk; only files ServerNfo
    /// accepts are opened.
    /// </summary>
    private void openNfo(DownloadTask task) {
      if (task == null) {
        return;
      }
      string nfoFile = task.NfoFile;
      if (nfoFile == null || !FileUtil.ExistsFile(nfoFile)) {
        return;
      }
      try {
        if (ServerNfo.IsNfoFile(nfoFile)) {
          ServerNfoWindows.OpenNfoFile(nfoFile);
        }
      }
      catch (Exception ex) {
        AppLog.Log(ex);
      }
    }
  
    /// <summary>
    /// Audio previews go to the built-in audio player; any other preview file is opened as a video.
    /// </summary>
    private void openPreview(DownloadTask task) {
      if (task == null) {
        return;
      }
      try {
        string previewFile = task.PreviewFile;
        if (previewFile == null || !FileUtil.ExistsFile(previewFile)) {
          return;
        }
        bool isAudioFile = AudioPlayerUtil.IsAudioFile(previewFile);
        if (isAudioFile) {
          AudioPlayer.Instance.Play(AudioPlayerObject.FromFile(previewFile, null));
          return;
        }
        AppCommandsWindows.Instance.PlayVideo(previewFile);
      }
      catch (Exception ex) {
        AppLog.Log(ex);
      }
    }

    #endregion

    #region events

    private void table_Item_Doubleclick(DownloadTask item, int column, string subColumn) {
      if (item == null) {
        return;
      }
      openFolder(item);
    }

    /// <summary>
    /// Toggles the pause flag of an unfinished task; finished tasks are left alone.
    /// </summary>
    private void cancel(DownloadTask task) {
      if (task == null) {
        return;
      }
      if (task.State != DownloadState.Ok) {
        AutoDownloadManager.Instance.PauseTask(task, !task.Pause);
      }
    }

    /// <summary>
    /// Removes the task from the queue with the flag false, without asking.
    /// </summary>
    public void CmdCancel(DownloadTask task) {
      if (task == null) {
        return;
      }
      AutoDownloadManager.Instance.RemoveTask(task, false);
    }

    /// <summary>
    /// Asks for confirmation first, then removes the task with the flag true, where CmdCancel
    /// passes false.
    /// </summary>
    public void CmdDelete(DownloadTask task) {
      if (task == null) {
        return;
      }

      DialogResult result = 
        MessageBox.Show(this, Res["QuestionDelete", task.Name],
          Res["Question"], MessageBoxButtons.YesNo, MessageBoxIcon.Question);

      if (result == DialogResult.Yes) {
        AutoDownloadManager.Instance.RemoveTask(task, true);
      }
    }

    /// <summary>
    /// Update enabled state of the toolbar buttons.
    /// </summary>
    private void enableToolbar(List<DownloadTask> selectedItems) {
      // The selection is read again from the table instead of from the argument, so both overloads
      // give the same result.
      List<DownloadTask> selectedItems2 = GetSelectedTasks();
      bool selectedAny = selectedItems2.Count >= 1;
      bool selected1 = selectedItems2.Count == 1;
      DownloadTask selected = selected1 ? selectedItems2[0] : null;

      tbPause.Enabled = selectedAny;
      tbCancel.Enabled = selectedAny;
      tbOpen.Enabled = selected1;
      // Choosing an output folder needs a single task that is neither finished nor requesting,
      // matching the checks in openFolderSelect.
      tbOpenVideoFolder.Enabled = selected1 && selected.State != DownloadState.Ok &&
        selected.State != DownloadState.Requesting;
      tbUp.Enabled = selectedAny;
      tbDown.Enabled = selectedAny;
      tbPreview.Enabled = selected1 && selected.PreviewFile != null;
      // A KnownThreadID of 0 means no known thread, so the group command stays disabled.
      tbOpenGroup.Enabled = selected1 && selected.KnownThreadID != 0;

      toolbar.Invalidate();
      // Also refreshes the table, which may re-enter enableToolbar once when the preview state
      // changed.
      refreshTable(true);
    }

    private void enableToolbar() {
      enableToolbar(GetSelectedTasks());
    }

    #endregion

    #region events

    private void tbPause_Click(object sender, EventArgs e) {
      foreach(DownloadTask item in GetSelectedTasks()) {
        cancel(item);
      }
    }

    private void tbCancel_Click(object sender, EventArgs e) {
      foreach(DownloadTask item in GetSelectedTasks()) {
        CmdCancel(item);
      }
      clearSelection();
    }

    private void tbOpen_Click(object sender, EventArgs e) {
      DownloadTask task = getSelectedItem();
      openFolder(task);
    }

    private void tbOpenVideoFolder_Click(object sender, EventArgs e) {
      openFolderSelect(getSelectedItem());
    }

    private void tbPreview_Click(object sender, EventArgs e) {
      openPreview(getSelectedItem());
    }

    /// <summary>
    /// Each selected task is moved up in selection order, then the same tasks are selected again
    /// and the table is repainted once.
    /// </summary>
    private void tbUp_Click(object sender, EventArgs e) {
      List<DownloadTask> tasks = GetSelectedTasks();
      foreach (DownloadTask item in tasks) {
        changeSelectedItem(item, true);
      }
      table.SetSelection(tasks);
      table.Refresh();
    }

    private void tbDown_Click(object sender, EventArgs e) {
      List<DownloadTask> tasks = GetSelectedTasks();
      // A copy is reversed so the list returned by the table is untouched and the tasks are moved
      // down from last to first.
      tasks = new List<DownloadTask>(tasks);
      tasks.Reverse();
      foreach (DownloadTask item in tasks) {
        changeSelectedItem(item, false);
      }
      table.SetSelection(tasks);
      table.Refresh();
    }

    private void tbOpenGroup_Click(object sender, EventArgs e) {
      OpenGarnefen();
    }

    /// <summary>
    /// Works only with a single selected task that has a thread id; the id fills both GarnefenID
    /// and MessageID, the latter as a string.
    /// </summary>
    private void OpenGarnefen() {
      DownloadTask item = getSelectedItem();
      if (item != null && item.KnownThreadID != 0) {
        Garnefen fg = new Garnefen();
        fg.GarnefenID = item.KnownThreadID;
        fg.Title = item.Name;
        fg.MessageID = item.KnownThreadID+"";
        ZalraDorUtil.OpenGarnefen(this, fg, GarnefenView.Files);
      }
    }

    private void mnuContextPause_Click(object sender, EventArgs e) {
      foreach (DownloadTask item in GetSelectedTasks()) {
        cancel(item);
      }
    }

    #endregion

    /// <summary>
    /// Removes all selected tasks without confirmation and then clears the selection, since the
    /// removed rows no longer exist.
    /// </summary>
    private void mnuContextCancel_Click(object sender, EventArgs e) {
      foreach (DownloadTask item in GetSelectedTasks()) {
        CmdCancel(item);
      }
      table.SetNoSelection();
    }

    private void clearSelection() {
      table.SetNoSelection();
    }

    private void mnuContextOpen_Click(object sender, EventArgs e) {
      DownloadTask task = getSelectedItem();
      openFolder(task);
    }

    private void mnuContextOpenVideoFolder_Click(object sender, EventArgs e) {
      openFolderSelect(getSelectedItem());
    }

    /// <summary>
    /// Only the first dragged task is used, and only when finished with an output folder. The
    /// trailing backslash is removed for the file drop, so C:\dl\x\ is dragged as C:\dl\x.
    /// </summary>
    private void table_ItemsDrag(List<DownloadTask> items) {
      if (items.Count == 0) {
        return;
      }
      try {
        DownloadTask task = items[0];
        if (task.State != DownloadState.Ok || task.OutFolder == null) {
          return;
        }
        string path = task.OutFolder;
        if (path.EndsWith("\\")) {
          path = path.Substring(0, path.Length - 1);
        }
        DataObject obj = new DataObject();
        obj.SetData(DataFormats.FileDrop, new string[] { 
          path
        });
        DoDragDrop(obj, DragDropEffects.Move | DragDropEffects.Link | DragDropEffects.Scroll);
      }
      catch (Exception ex) {
        AppLog.Log(ex);
      }
    }

    /// <summary>
    /// Restarts every selected task through the manager; the next refresh shows the new state.
    /// </summary>
    private void mnuContextRestart_Click(object sender, EventArgs e) {
      foreach (DownloadTask task in GetSelectedTasks()) {
        AutoDownloadManager.Instance.RestartTask(task);
      }
    }

    #region log menu

    /// <summary>
    /// Clears the stored log under its lock and saves the manager, then empties the list box so the
    /// index-based append in the refresh starts again from 0.
    /// </summary>
    private void mnuDetailClear_Click(object sender, EventArgs e) {
      DownloadTask task = getSelectedItem();
      if (task == null) {
        return;
      }
      lock(task.LogMessages) {
        task.LogMessages.Clear();
      }
      AutoDownloadManager.Instance.Save();

      lbLog.BeginUpdate();
      lbLog.Items.Clear();
      lbLog.EndUpdate();
    }

    private void mnuDetailCopy_Click(object sender, EventArgs e) {

      DownloadTask task = getSelectedItem();
      if (task == null) {
        return;
      }
      WinUtil.SetClipboard(getLogText(task));
    }

    /// <summary>
    /// Joins the log lines with CRLF after each, the last one included; the lock keeps the log from
    /// changing during the copy.
    /// </summary>
    private string getLogText(DownloadTask task) {
      StringBuilder str = new StringBuilder();
      lock(task.LogMessages) {
        foreach (string value in task.LogMessages) {
          str.Append(value);
          str.Append("\r\n");
        }
      }
      return str.ToString();
    }

    #endregion

    /// <summary>
    /// Moves the task one place in the manager's queue and reloads the items without repainting;
    /// the toolbar handlers repaint after all moves.
    /// </summary>
    private void changeSelectedItem(DownloadTask task, bool up) {
      if (task == null) {
        return;
      }

      AutoDownloadManager.Instance.MoveTask(task, up);

      refreshTable(false);
    }

    public ConfigTarget GetConfigTarget() {
      return ConfigTarget.Download;
    }

    private void mnuContextOpenGroup_Click(object sender, EventArgs e) {
      OpenGarnefen();
    }

    /// <summary>
    /// Each selected task gets its own confirmation dialog; the selection is cleared afterwards
    /// whether or not anything was deleted.
    /// </summary>
    private void mnuContextDelete_Click(object sender, EventArgs e) {
      foreach (DownloadTask item in GetSelectedTasks()) {
        CmdDelete(item);
      }
      table.SetNoSelection();
    }

    /// <summary>
    /// The periodic refresh starts only once the control is loaded.
    /// </summary>
    private void AutoDownloadTab_Load(object sender, EventArgs e) {
      updTimer.Enabled = true;
      updTimer.Start();
    }

    /// <summary>
    /// Ignores rows whose file is missing; otherwise the clicked file is opened with the list of
    /// all files of the task that exist on disk.
    /// </summary>
    private void table2_DoubleClickItem(DownloadTask.FileItem item, int column, string subColumn) {
      if (item == null || !FileUtil.ExistsFile(item.Path)) {
        return;
      }

      List<string> items = new List<string>();
      foreach (DownloadTask.FileItem item2 in table2.Items) {
        if (FileUtil.ExistsFile(item2.Path)) {
          items.Add(item2.Path);
        } 
      }

      AppCommandsWindows.Instance.OpenFile(item.Path, false, items);
    }

    private void mnuContextOpenVideoFolder_Click_1(object sender, EventArgs e) {
      tbOpenVideoFolder_Click(sender, e);
    }

    /// <summary>
    /// An empty selection cancels the menu. When every selected task is finished, pause, remove and
    /// restart are hidden and delete is still offered; single-task items need exactly one row.
    /// </summary>
    private void mnuContext_Opening(object sender, System.ComponentModel.CancelEventArgs e) {
      List<DownloadTask> items = GetSelectedTasks();
      int count = items.Count;
      bool finished = areTasksFinished(items);
      DownloadTask single = (count == 1) ? items[0] : null;

      mnuContextPause.Visible = count >= 1 && !finished;
      mnuContextCancel.Visible= count >= 1 && !finished;
      mnuContextDelete.Visible= count >= 1;
      mnuContextRestart.Visible = count >= 1 && !finished;
      mnuContextOpen.Visible = count == 1;
      mnuContextOpenGroup.Visible = count == 1 && single.KnownThreadID != 0;
      mnuContextOpenVideoFolder.Visible = count == 1 && single.State != DownloadState.Ok &&
        single.State != DownloadState.Requesting;

      if (count == 0) {
        e.Cancel = true;
      }
    }

    /// <summary>
    /// Runs after the visibility changes above so separators next to hidden items can be adjusted.
    /// </summary>
    private void mnuContext_Opened(object sender, EventArgs e) {
      WinUtil.FixContextMenuSeperators(mnuContext);
    }

    /// <summary>
    /// True only when every task is in state Ok; an empty list also gives true, but the menu is
    /// cancelled for it anyway.
    /// </summary>
    private bool areTasksFinished(List<DownloadTask> tasks) {
      foreach(DownloadTask task in tasks) {
        if (task.State != DownloadState.Ok) {
          return false;
        }
      }
      return true;
    }
  }
}
