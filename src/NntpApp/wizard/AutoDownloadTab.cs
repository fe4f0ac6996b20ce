/*
 * A Windows Forms user control that shows the download queue from AutoDownloadManager in a task
 * table, with a toolbar, a context menu, and a lower pair of tabs for the selected task's files
 * and log. A timer that starts on Load calls DoUpdate every 500 ms. DoUpdate runs _DoUpdate on the
 * UI thread, which reloads all tasks and, when exactly one task is selected, appends its new log
 * lines, reloads its files and rechecks whether preview is available. Selection changes go through
 * table_SelectionChanged, which enables buttons and then triggers an update. Toolbar and menu
 * commands act on the current selection through shared helpers such as Pause, OpenFolder,
 * ChangeFolder and MoveTask.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using NntpApp.nntp;
using NntpApp.controls;
using NntpApp.util;
using NntpApp.nntp.autodl;
using NntpApp.nntp.server;
using NntpApp.par;
using NntpApp.nntp.config;
using System.Drawing;

namespace NntpApp.wizard
{
	/// <summary>
	/// Implements TabSelectedListener so the host tab control can ask for an immediate refresh, and
	/// IConfigTargetTab so it reports DOWNLOAD_WIZARD as its configuration target.
	/// </summary>
	public class AutoDownloadTab : UserControl, XTabControl.TabSelectedListener, IConfigTargetTab
	{
		/// <summary>
		/// Static string table for the "Download Wizard" section, shared by every instance for menu
		/// items, button captions, tab captions and the delete prompts.
		/// </summary>
		private static XResource resources = new XResource("Download Wizard");

		/// <summary>
		/// The toolbar buttons are created in InitToolbar and are null until then, so
		/// table_SelectionChanged must not run before InitToolbar assigns them.
		/// </summary>
		private XToolbarItem bPause;
		private XToolbarItem bCancel;
		private XToolbarItem bNow;
		private XToolbarItem bLater;
		private XToolbarItem bFolder;
		private XToolbarItem bChangeFolder;
		private XToolbarItem bComments;
		private XToolbarItem bPreview;

		/// <summary>
		/// Task whose log and files are currently shown; _DoUpdate compares it with the current
		/// single selection to decide when to clear the log list and file table before refilling
		/// them.
		/// </summary>
		private DownloadTask selectedTask = null;
		/// <summary>
		/// Cached preview availability of the shown task, so _DoUpdate recomputes button states
		/// only when PreviewFile switches between null and non-null.
		/// </summary>
		private bool previewEnabled = false;

		private NntpApp.controls.TableDownloadTask table;
		private System.Windows.Forms.Timer timer;
		private System.Windows.Forms.ListBox listBoxLog;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
		private System.Windows.Forms.ContextMenu ctxMenuLog;
		private System.Windows.Forms.MenuItem miLogDelete;
		private System.Windows.Forms.MenuItem miLogCopy;
		private NntpApp.controls.SmallTabControl tabControl;
		private System.Windows.Forms.TabPage tabPageLog;
		private System.Windows.Forms.TabPage tabPageFiles;
		private NntpApp.controls.TableDownloadTaskFileItem tableFiles;
		private NntpApp.controls.XToolbar toolbar;
		private System.Windows.Forms.ContextMenuStrip ctxMenu;
		private System.Windows.Forms.ToolStripMenuItem miPause;
		private System.Windows.Forms.ToolStripMenuItem miCancel;
		private System.Windows.Forms.ToolStripMenuItem miDelete;
		private System.Windows.Forms.ToolStripMenuItem miRestart;
		private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
		private System.Windows.Forms.ToolStripMenuItem miFolder;
		private System.Windows.Forms.ToolStripMenuItem miSelectFolder;
		private System.Windows.Forms.ToolStripMenuItem miComments;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Order matters here: the designer code creates the controls, the two table setups add
		/// columns and load saved layouts, and InitToolbar creates the buttons and then calls
		/// table_SelectionChanged, which needs both. The translations run afterwards and overwrite
		/// the designer texts of the menu items and tab pages.
		/// </summary>
		public AutoDownloadTab()
		{
			InitializeComponent();

			InitTableTasks();
			InitTableFiles();
			InitToolbar();

			WinUtil.Translate(resources, miPause, "miPause");
			WinUtil.Translate(resources, miCancel, "miCancel");
			WinUtil.Translate(resources, miDelete, "miDelete");
			WinUtil.Translate(resources, miRestart, "miRestart");
			WinUtil.Translate(resources, miFolder, "miFolder");
			WinUtil.Translate(resources, miSelectFolder, "miSelectFolder");
			WinUtil.Translate(resources, miComments, "miComments");
			WinUtil.Translate(resources, miLogDelete, "miLogDelete");
			WinUtil.Translate(resources, miLogCopy, "miLogCopy");
			tabPageFiles.Text = resources["tab_files"];
			tabPageLog.Text = resources["tab_log"];

			InitContextMenuTasks();

			WinUtil.InitColors(this);
		}

		/// <summary>
		/// The pause, cancel, folder, select-folder and comments items reuse the images of their
		/// toolbar buttons, while delete and retry get images of their own.
		/// </summary>
		private void InitContextMenuTasks()
		{
			miPause.Image = Images.Pause;
			miCancel.Image = Images.Delete;
			miDelete.Image = Images.DocumentDelete;
			miRestart.Image = Images.MediaPlay;
			miFolder.Image = Images.Folder;
			miSelectFolder.Image = Images.FolderInto;
			miComments.Image = Images.Comments;
		}

		private void InitToolbar()
		{

			// Buttons are added in display order, and BeginGroup on the folder and preview buttons
			// starts a new group before each of them. The now and later buttons pass null instead
			// of a caption.
			bPause = this.toolbar.AddItem("bPause", resources, resources["bPause"], Images.Pause, new EventHandler(CmdPause));
			bCancel = this.toolbar.AddItem("bCancel", resources, resources["bCancel"], Images.Delete, new EventHandler(CmdCancel));
			bNow = this.toolbar.AddItem("bDownloadNow", resources, null, Images.ArrowUpGreen, new EventHandler(CmdNow));
			bLater = this.toolbar.AddItem("bDownloadLater", resources, null, Images.ArrowDownGreen, new EventHandler(CmdLater));
			bFolder = this.toolbar.AddItem("bFolder", resources, resources["bFolder"], Images.Folder, new EventHandler(CmdFolder));
			bFolder.BeginGroup = true;
			bChangeFolder = this.toolbar.AddItem("bChangeFolder", resources, resources["bChangeFolder"], Images.FolderInto, new EventHandler(CmdChangeFolder));
			bComments = this.toolbar.AddItem("bComments", resources, resources["bComments"], Images.Comments, new EventHandler(CmdComments));
			// The preview button takes its key and caption from the "Files Tab" resource section
			// rather than from this control's section.
			bPreview = this.toolbar.AddItem("bPlay", XResource.Section("Files Tab"), XResource.Section("Files Tab")["bPlay"], Images.Preview, new EventHandler(CmdPreview));
			bPreview.BeginGroup = true;

			GraphicsUtil.InitDefaultToolbar(this.toolbar);

			// table_SelectionChanged ignores this empty list and reads the table's real selection,
			// so this call sets the initial enabled state of every button.
			this.table_SelectionChanged(new List<DownloadTask>());
		}

		/// <summary>
		/// Builds the task columns from left to right: a fixed icon, then name, size, found,
		/// status, a progress bar and a narrow filler. Sorting is turned off on every column, so
		/// rows keep the order that GetTasks returns.
		/// </summary>
		private void InitTableTasks()
		{
			TableDownloadTask.Column colIcon = table.AddColumn("icon", string.Empty, 20);
			colIcon.AddImage(new TableDownloadTask.GetImage(this.colIcon), 20);
			colIcon.CanMove = false;
			colIcon.CanResize = false;
			colIcon.CanSort = false;

			TableDownloadTask.Column colName = table.AddColumn("name", "Name", 400);
			colName.AddTextStyle(new TableDownloadTask.GetTextStyle(this.colName));
			colName.CanSort = false;

			table.AddSizeColumn("size", "Size", new TableDownloadTask.GetTextStyle(this.colSize), 50).CanSort = false;

			TableDownloadTask.Column colFound = table.AddColumn("found", "Found", 90);
			colFound.AddTextStyle(new TableDownloadTask.GetTextStyle(this.colFound));
			colFound.CanSort = false;

			TableDownloadTask.Column colStatus = table.AddColumn("status", "Status", 220);
			colStatus.AddTextStyle(new TableDownloadTask.GetTextStyle(this.colStatus));
			colStatus.CanSort = false;

			TableDownloadTask.Column colProgress = table.AddColumn("progress", "", 80);
			colProgress.AddTextStyle(new TableDownloadTask.GetTextStyle(this.colProgress));
			colProgress.CanSort = false;

			// filler column
			TableDownloadTask.Column colFill = table.AddColumn("filler", string.Empty, 10);
			colFill.CanSort = false;
			colFill.CanMove = false;
			table.AddLayerElement(new NntpApp.controls.tablelayer.DownloadTaskLayerElement());

			// Header texts are localized first, and then the saved layout is restored under the
			// "DownloadWizardTab" key after all columns exist.
			table.Localize(Resources.Instance);
			table.LoadConfig("DownloadWizardTab");
		}




		/// <summary>
		/// Columns for the selected task's file list: an icon chosen by file name, the size and the
		/// name. Headers are localized with the "files_" prefix, and the layout is stored under a
		/// key separate from the task table's.
		/// </summary>
		private void InitTableFiles()
		{
			TableDownloadTaskFileItem.Column colFileIcon = tableFiles.AddColumn("icon", string.Empty, 20);
			colFileIcon.AddImage(new TableDownloadTaskFileItem.GetImage(this.colFileIcon), 20);
			colFileIcon.CanResize = false;
			colFileIcon.CanSort = false;

			TableDownloadTaskFileItem.Column colFileSize = tableFiles.AddSizeColumn("size", "Size", new TableDownloadTaskFileItem.GetTextStyle(this.colFileSize), 50);
			colFileSize.CanSort = false;

			TableDownloadTaskFileItem.Column colFileName = tableFiles.AddColumn("name", string.Empty, 400);
			colFileName.AddTextStyle(new TableDownloadTaskFileItem.GetTextStyle(this.colFileName));
			colFileName.CanSort = false;

			tableFiles.Localize(Resources.Instance, "files_");
			tableFiles.LoadConfig("DownloadWizardTab2.Files");
		}


		/// <summary>
		/// The icon is chosen from the file name alone, not from any file on disk.
		/// </summary>
		private Image colFileIcon(DownloadTask.FileItem item)
		{
			return Images.Get(NntpUtil.GetFileIcon(item.Name));
		}

		private XTextStyle colFileName(DownloadTask.FileItem item)
		{
			return new XTextStyle(item.Name);
		}

		private XTextStyle colFileSize(DownloadTask.FileItem item)
		{
			return NntpUtil.FormatSizeStyle(item.Size);
		}


		/// <summary>
		/// Chooses the row icon by precedence. A paused look wins first, either when the task
		/// itself is paused or when the whole application is paused while this task is WORKING.
		/// After that come INCOMPLETE, WORKING but not running, the running work and par states,
		/// FINISHED, and the waiting or requested states. Any other state gets a null image.
		/// </summary>
		private Image colIcon(DownloadTask task)
		{
			DownloadState state = task.State;
			if (task.Pause || (AppEvents.IsPaused && task.State == DownloadState.WORKING))
			{
				return GraphicsUtil.CombineImages(Images.Folder, Images.PauseSmall);
			}

			if (state == DownloadState.INCOMPLETE)
			{
				return Images.GetIncomplete(Images.Folder);
			}
			else if (state == DownloadState.WORKING && !task.IsRunning)
			{
				return Images.GetWorking(Images.Folder);
			}
			else if (state == DownloadState.WORKING || state == DownloadState.PAR_CHECK || state == DownloadState.PAR_REPAIR)
			{
				return Images.GetRequested(Images.Folder);
			}
			else if (state == DownloadState.FINISHED)
			{
				return Images.Folder;
			}
			else if (state == DownloadState.WAITING || state == DownloadState.REQUESTED || state == DownloadState.REQUESTED_PREVIEW)
			{
				return Images.SearchSmall;

			}
			return null;
		}

		/// <summary>
		/// Caps the progress at 100 for display, and treats a negative value as unknown, which
		/// draws an empty bar with no text. For example, 130 shows "100%", 42 shows "42%", and -1
		/// shows a blank bar at zero.
		/// </summary>
		private XTextStyle colProgress(DownloadTask task)
		{
			int progress = Math.Min(100, task.Progress);

			XTextStyle textStyle = new XTextStyle(string.Empty);
			if (progress >= 0)
			{
				textStyle.Progress = progress;
				textStyle.Text = progress + "%";
			}
			else
			{
				textStyle.Progress = 0;
			}
			return textStyle;
		}

		/// <summary>
		/// Only a task that is both WORKING and running is drawn in dark blue; every other task
		/// uses the default color.
		/// </summary>
		private XTextStyle colName(DownloadTask task)
		{
			XTextStyle textStyle = new XTextStyle();
			textStyle.Text = task.Name;
			if (task.IsRunning && task.State == DownloadState.WORKING)
			{
				textStyle.Color = XColor.DarkBlue;
			}
			return textStyle;
		}

		/// <summary>
		/// Below 100 the text is dark red. Above 100, the part past 100 is appended after a full
		/// 100, so 112 becomes "100% / 12%". Exactly 100 shows a plain "100%" in the default color.
		/// </summary>
		private XTextStyle colFound(DownloadTask task)
		{
			XTextStyle textStyle = new TableDownloadTask.TextStyle();
			int percent = task.AvailablePercent;
			if (percent < 100)
			{
				textStyle.Color = XColor.DarkRed;
			}

			if (percent <= 100)
			{
				textStyle.Text = percent + "%";
			}
			else
			{
				textStyle.Text = "100% / " + (percent - 100) + "%";
			}
			return textStyle;
		}

		private XTextStyle colComplete(DownloadTask task)
		{
			return new XTextStyle(task.CompletePercent + "%");
		}

		/// <summary>
		/// A size of 0 leaves the cell blank instead of formatting zero bytes.
		/// </summary>
		private XTextStyle colSize(DownloadTask task)
		{

			long size = task.Size;

			if (size == 0)
				return new XTextStyle(string.Empty);

			return NntpUtil.FormatSizeStyle(size);
		}


		/// <summary>
		/// The status text and its color are computed together by
		/// DownloadWizardUtil.GetDownloadTaskStatus.
		/// </summary>
		private XTextStyle colStatus(DownloadTask task)
		{
			string status;
			XColor color;
			DownloadWizardUtil.GetDownloadTaskStatus(task, out status, out color);

			return new XTextStyle(status, color);
		}




		/// <summary>
		/// Stops the refresh timer first; the timer belongs to components, which is disposed right
		/// after.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				timer.Enabled = false;
				timer.Stop();
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Layout: the task table at the top with the task context menu, a Files/Log tab pair below
		/// it, the toolbar across the top, and a 500 ms timer. The log list starts disabled, and
		/// _DoUpdate enables it only while a single task is selected.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.table = new NntpApp.controls.TableDownloadTask();
			this.ctxMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.miPause = new System.Windows.Forms.ToolStripMenuItem();
			this.miCancel = new System.Windows.Forms.ToolStripMenuItem();
			this.miDelete = new System.Windows.Forms.ToolStripMenuItem();
			this.miRestart = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
			this.miFolder = new System.Windows.Forms.ToolStripMenuItem();
			this.miSelectFolder = new System.Windows.Forms.ToolStripMenuItem();
			this.miComments = new System.Windows.Forms.ToolStripMenuItem();
			this.timer = new System.Windows.Forms.Timer(this.components);
			this.listBoxLog = new System.Windows.Forms.ListBox();
			this.ctxMenuLog = new System.Windows.Forms.ContextMenu();
			this.miLogDelete = new System.Windows.Forms.MenuItem();
			this.miLogCopy = new System.Windows.Forms.MenuItem();
			this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
			this.tabControl = new NntpApp.controls.SmallTabControl();
			this.tabPageFiles = new System.Windows.Forms.TabPage();
			this.tableFiles = new NntpApp.controls.TableDownloadTaskFileItem();
			this.tabPageLog = new System.Windows.Forms.TabPage();
			this.toolbar = new NntpApp.controls.XToolbar();
			this.ctxMenu.SuspendLayout();
			this.tabControl.SuspendLayout();
			this.tabPageFiles.SuspendLayout();
			this.tabPageLog.SuspendLayout();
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
			this.table.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.table.HeaderHeight = 18;
			this.table.ItemHeight = 16;
			this.table.Location = new System.Drawing.Point(8, 36);
			this.table.Name = "table";
			this.table.ScrollBarAlwaysVisible = false;
			this.table.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.table.Size = new System.Drawing.Size(888, 280);
			this.table.TabIndex = 2;
			this.table.SelectionChanged += new NntpApp.controls.Table<DownloadTask>.SelectionChangedHandler(this.table_SelectionChanged);
			this.table.DragDropItems += new NntpApp.controls.Table<DownloadTask>.DragDropItemsHandler(this.table_DragDropItems);
			this.table.DoubleClickItem += new NntpApp.controls.Table<DownloadTask>.ClickItemHandler(this.table_DoubleClickItem);

			// 
			// ctxMenu
			// 
			this.ctxMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miPause,
            this.miCancel,
            this.miDelete,
            this.miRestart,
            this.toolStripMenuItem1,
            this.miFolder,
            this.miSelectFolder,
            this.miComments});
			this.ctxMenu.Name = "ctxMenu";
			this.ctxMenu.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.ctxMenu.Size = new System.Drawing.Size(153, 186);
			this.ctxMenu.Opened += new System.EventHandler(this.ctxMenu_Opened);
			this.ctxMenu.Opening += new System.ComponentModel.CancelEventHandler(this.ctxMenu_Opening);
			// 
			// miPause
			// 
			this.miPause.Name = "miPause";
			this.miPause.Size = new System.Drawing.Size(152, 22);
			this.miPause.Text = "Pause";
			this.miPause.Click += new System.EventHandler(this.miPause_Click);
			// 
			// miCancel
			// 
			this.miCancel.Name = "miCancel";
			this.miCancel.ShortcutKeys = System.Windows.Forms.Keys.Delete;
			this.miCancel.ShowShortcutKeys = false;
			this.miCancel.Size = new System.Drawing.Size(152, 22);
			this.miCancel.Text = "Cancel/Remove";
			this.miCancel.Click += new System.EventHandler(this.miCancel_Click);
			// 
			// miDelete
			// 
			this.miDelete.Name = "miDelete";
			this.miDelete.Size = new System.Drawing.Size(152, 22);
			this.miDelete.Text = "Delete Files";
			this.miDelete.Click += new System.EventHandler(this.miDelete_Click);
			// 
			// miRestart
			// 
			this.miRestart.Name = "miRestart";
			this.miRestart.Size = new System.Drawing.Size(152, 22);
			this.miRestart.Text = "Retry";
			this.miRestart.Click += new System.EventHandler(this.miRestart_Click);
			// 
			// toolStripMenuItem1
			// 
			this.toolStripMenuItem1.Name = "toolStripMenuItem1";
			this.toolStripMenuItem1.Size = new System.Drawing.Size(149, 6);
			// 
			// miFolder
			// 
			this.miFolder.Name = "miFolder";
			this.miFolder.Size = new System.Drawing.Size(152, 22);
			this.miFolder.Text = "Open Folder";
			this.miFolder.Click += new System.EventHandler(this.miFolder_Click);
			// 
			// miSelectFolder
			// 
			this.miSelectFolder.Name = "miSelectFolder";
			this.miSelectFolder.Size = new System.Drawing.Size(152, 22);
			this.miSelectFolder.Text = "Select Folder";
			this.miSelectFolder.Click += new System.EventHandler(this.miSelectFolder_Click);
			// 
			// miComments
			// 
			this.miComments.Name = "miComments";
			this.miComments.Size = new System.Drawing.Size(152, 22);
			this.miComments.Text = "Comments";
			this.miComments.Click += new System.EventHandler(this.miComments_Click);
			// 
			// timer
			// 
			this.timer.Interval = 500;
			this.timer.Tick += new System.EventHandler(this.timer_Tick);
			// 
			// listBoxLog
			// 
			this.listBoxLog.ContextMenu = this.ctxMenuLog;
			this.listBoxLog.Dock = System.Windows.Forms.DockStyle.Fill;
			this.listBoxLog.Enabled = false;
			this.listBoxLog.Location = new System.Drawing.Point(0, 0);
			this.listBoxLog.Name = "listBoxLog";
			this.listBoxLog.ScrollAlwaysVisible = true;
			this.listBoxLog.Size = new System.Drawing.Size(880, 108);
			this.listBoxLog.TabIndex = 3;
			// 
			// ctxMenuLog
			// 
			this.ctxMenuLog.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miLogDelete,
            this.miLogCopy});
			// 
			// miLogDelete
			// 
			this.miLogDelete.Index = 0;
			this.miLogDelete.Name = "miLogDelete";
			this.miLogDelete.Text = "L�schen";
			this.miLogDelete.Click += new System.EventHandler(this.miLogDelete_Click);
			// 
			// miLogCopy
			// 
			this.miLogCopy.Index = 1;
			this.miLogCopy.Name = "miLogCopy";
			this.miLogCopy.Text = "Kopieren";
			this.miLogCopy.Click += new System.EventHandler(this.miLogCopy_Click);
			// 
			// tabControl
			// 
			this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.tabControl.Controls.Add(this.tabPageFiles);
			this.tabControl.Controls.Add(this.tabPageLog);
			this.tabControl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.tabControl.ItemSize = new System.Drawing.Size(42, 18);
			this.tabControl.Location = new System.Drawing.Point(8, 328);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(888, 144);
			this.tabControl.TabIndex = 4;
			// 
			// tabPageFiles
			// 
			this.tabPageFiles.Controls.Add(this.tableFiles);
			this.tabPageFiles.Location = new System.Drawing.Point(4, 22);
			this.tabPageFiles.Name = "tabPageFiles";
			this.tabPageFiles.Size = new System.Drawing.Size(880, 118);
			this.tabPageFiles.TabIndex = 1;
			this.tabPageFiles.Text = "Files";
			// 
			// tableFiles
			// 
			this.tableFiles.BackColor = System.Drawing.SystemColors.Control;
			this.tableFiles.CanChangeSelection = true;
			this.tableFiles.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableFiles.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.tableFiles.HeaderHeight = 18;
			this.tableFiles.ItemHeight = 16;
			this.tableFiles.Location = new System.Drawing.Point(0, 0);
			this.tableFiles.Name = "tableFiles";
			this.tableFiles.ScrollBarAlwaysVisible = false;
			this.tableFiles.SelectionMode = System.Windows.Forms.SelectionMode.One;
			this.tableFiles.Size = new System.Drawing.Size(880, 118);
			this.tableFiles.TabIndex = 0;
			this.tableFiles.DoubleClickItem += new NntpApp.controls.Table<DownloadTask.FileItem>.ClickItemHandler(this.tableFiles_DoubleClickItem);
			// 
			// tabPageLog
			// 
			this.tabPageLog.Controls.Add(this.listBoxLog);
			this.tabPageLog.Location = new System.Drawing.Point(4, 22);
			this.tabPageLog.Name = "tabPageLog";
			this.tabPageLog.Size = new System.Drawing.Size(880, 118);
			this.tabPageLog.TabIndex = 0;
			this.tabPageLog.Text = "Log";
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
			this.Load += new System.EventHandler(this.AutoDownloadTab_Load);
			this.ctxMenu.ResumeLayout(false);
			this.tabControl.ResumeLayout(false);
			this.tabPageFiles.ResumeLayout(false);
			this.tabPageLog.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

        /// <summary>
        /// Once Load has started the timer, this runs every 500 ms. It skips all work while the
        /// control is hidden or disposed, and it logs any exception instead of letting it leave the
        /// timer event.
        /// </summary>
        private void timer_Tick(object sender, EventArgs ea)
        {
            try
            {
                if (!this.Visible || this.IsDisposed)
                {
                    return;
                }
                this.DoUpdate(true);
            }
            catch (Exception ex)
            {
                AppLog.Log("Download Wizard", ex);
            }
        }

        /// <summary>
        /// Runs _DoUpdate through ThreadUtilWindows.RunInMainThreadWait with this control as the
        /// target. A refresh value of true forces repaints; MoveTask passes false to skip them.
        /// </summary>
        private void DoUpdate(bool refresh)
        {
            ThreadUtilWindows.RunInMainThreadWait(this, delegate()
            {
                this._DoUpdate(refresh);
            });
        }

        /// <summary>
        /// Reloads every task into the table on each call, then syncs the detail panes with the
        /// single selected task, which is null when zero or several tasks are selected. When that
        /// task differs from the one last shown, the log and file table are emptied and reset
        /// first, so appending starts again from zero.
        /// </summary>
        private void _DoUpdate(bool refresh)
        {
            try
            {
                DownloadTask downloadTask = GetSelectedTaskSingle();
                this.table.Items = AutoDownloadManager.Instance.GetTasks();
                if (downloadTask != this.selectedTask)
                {
                    this.listBoxLog.Items.Clear();
                    this.tableFiles.Items = new List<DownloadTask.FileItem>();
                    this.tableFiles.ScrollTo(0);
                    this.tableFiles.SetNoSelection();
                    this.tableFiles.Refresh();
                }
                this.selectedTask = downloadTask;
                this.listBoxLog.Enabled = (downloadTask != null);
                if (downloadTask != null)
                {
                    List<DownloadTask.LogMessage> list;
                    // Copies the log messages while holding the collection's lock, and then works
                    // only on the copy outside the lock.
                    lock (downloadTask.LogMessages)
                    {
                        list = new List<DownloadTask.LogMessage>(downloadTask.LogMessages);
                    }
                    // Appends only the entries past the list box's current count. For example,
                    // with 5 lines shown and 8 in the copy, entries 5 to 7 are added and index 7
                    // is selected, which brings the newest line into view.
                    if (this.listBoxLog.Items.Count < list.Count)
                    {
                        this.listBoxLog.BeginUpdate();
                        try
                        {
                            int num = this.listBoxLog.Items.Count;
                            int appended_index;
                            while (num < list.Count)
                            {
                                this.listBoxLog.Items.Add(this.GetLogMessageAsString(list[num]));
                                num++;
                            }
                            appended_index = this.listBoxLog.Items.Count;
                            if (appended_index >= 1)
                            {
                                this.listBoxLog.SelectedIndex = appended_index - 1;
                            }
                        }
                        finally
                        {
                            this.listBoxLog.EndUpdate();
                        }
                    }
                    // The file items are reassigned on every call, but a repaint is forced only
                    // when refresh is true.
                    this.tableFiles.Items = downloadTask.FileItems;
                    if (refresh)
                    {
                        this.tableFiles.Refresh();
                    }
                    // previewEnabled is set before UpdateButtonEnabled runs, because that path
                    // calls DoUpdate again; the nested pass then sees no change and stops there.
                    bool flag = downloadTask.PreviewFile != null;
                    if (flag != this.previewEnabled)
                    {
                        this.previewEnabled = flag;
                        this.UpdateButtonEnabled();
                    }
                }
                if (refresh)
                {
                    this.table.Refresh();
                }
            }
            catch (Exception ex)
            {
                AppLog.Log("Download Wizard", ex);
            }
        }

        /// <summary>
        /// Called when the host selects this tab; it refreshes at once instead of waiting for the
        /// next timer tick.
        /// </summary>
        public void TabSelected()
        {
            this.DoUpdate(true);
        }

        private List<DownloadTask> GetSelectedTasks()
        {
            return this.table.GetSelectedItems();
        }

        /// <summary>
        /// Returns null unless exactly one task is selected, so the single-task commands do nothing
        /// when zero or several tasks are selected.
        /// </summary>
        private DownloadTask GetSelectedTaskSingle()
        {
            List<DownloadTask> selectedTasks = this.GetSelectedTasks();
            if (selectedTasks.Count != 1)
            {
                return null;
            }
            return selectedTasks[0];
        }

        /// <summary>
        /// A FINISHED task that has an output folder opens that folder. Otherwise, if the task's
        /// par file exists, it is opened through Par2RepairManager. If neither applies, nothing
        /// happens.
        /// </summary>
        private void OpenFolder(DownloadTask task)
        {
            if (task == null)
            {
                return;
            }
            if (task.State == DownloadState.FINISHED && task.OutFolder != null)
            {
                WinUtil.OpenFile(task.OutFolder);
                return;
            }
            if (FileUtil.ExistsFile(task.ParFile))
            {
                Par2RepairManager.Instance.Open(task.ParFile, null);
                return;
            }
        }

        /// <summary>
        /// Does nothing for null, FINISHED or PAR_REPAIR tasks, the same states in which the
        /// change-folder button is disabled and the menu item hidden. The dialog starts at the
        /// current folder when one is set. The chosen path is stored with a trailing backslash, so
        /// D:\Files becomes D:\Files\.
        /// </summary>
        private void ChangeFolder(DownloadTask task)
        {
            try
            {
                if (!(task == null || task.State == DownloadState.FINISHED || task.State == DownloadState.PAR_REPAIR))
                {
                    if (StringUtil.IsNotEmpty(task.OutFolder))
                    {
                        this.folderBrowserDialog.SelectedPath = task.OutFolder;
                    }
                    if (this.folderBrowserDialog.ShowDialog(this) == DialogResult.OK)
                    {
                        string text = this.folderBrowserDialog.SelectedPath;
                        if (!text.EndsWith("\\"))
                        {
                            text += "\\";
                        }
                        task.OutFolder = (text);
                    }
                }
            }
            catch (Exception ex)
            {
                AppLog.Log(ex);
            }
        }

        /// <summary>
        /// Opens the task's nfo file only when the path is set, the file exists and
        /// ServerNfo.IsNfoFile accepts it; any exception is logged.
        /// </summary>
        private void NfoFile(DownloadTask task)
        {
            if (task == null)
            {
                return;
            }
            string nfoFile = task.NfoFile;
            if (nfoFile == null || !FileUtil.ExistsFile(nfoFile))
            {
                return;
            }
            try
            {
                if (ServerNfo.IsNfoFile(nfoFile))
                {
                    ServerNfoWindows.OpenNfoFile(nfoFile);
                }
            }
            catch (Exception ex)
            {
                AppLog.Log(ex);
            }
        }

        /// <summary>
        /// Plays the preview file only when a path is set and the file exists; otherwise it
        /// silently does nothing.
        /// </summary>
        private void Preview(DownloadTask task)
        {
            if (task == null)
            {
                return;
            }
            try
            {
                string previewFile = task.PreviewFile;
                if (previewFile != null)
                {
                    if (!FileUtil.ExistsFile(previewFile))
                    {
                        return;
                    }
                    AppCommandsWindows.Instance.PlayVideo(previewFile);
                }
            }
            catch (Exception ex)
            {
                AppLog.Log(ex);
            }
        }

        /// <summary>
        /// Double-clicking a task row acts like the open-folder command.
        /// </summary>
        private void table_DoubleClickItem(DownloadTask task, int index, string column)
        {
            if (task != null)
            {
                this.OpenFolder(task);
            }
        }

        /// <summary>
        /// Toggles the task's pause flag through the manager, leaving FINISHED tasks unchanged.
        /// </summary>
        private void Pause(DownloadTask task)
        {
            if (task != null)
            {
                if (task.State != DownloadState.FINISHED)
                {
                    AutoDownloadManager.Instance.PauseTask(task, !task.Pause);
                }
            }
        }

        /// <summary>
        /// Removes the task with false as the second argument, whereas CmdDelete passes true after
        /// the user confirms.
        /// </summary>
        public void CmdCancel(DownloadTask task)
        {
            if (task != null)
            {
                AutoDownloadManager.Instance.RemoveTask(task, false);
            }
        }

        /// <summary>
        /// Asks for confirmation with the task's name in the message, so a selection of several
        /// tasks shows one prompt per task.
        /// </summary>
        public void CmdDelete(DownloadTask task)
        {
            if (task != null)
            {
				DialogResult dialogResult = System.Windows.Forms.MessageBox.Show(this, resources["msg_delete", task.Name], resources["msg_delete_title"], MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (dialogResult == DialogResult.Yes)
                {
                    AutoDownloadManager.Instance.RemoveTask(task, true);
                }
            }
        }

        /// <summary>
        /// Ignores the list it is passed and rereads the selection from the table, which lets
        /// InitToolbar and UpdateButtonEnabled call it freely. Pause, cancel, now and later need at
        /// least one task. Folder needs exactly one task, and change-folder, preview and comments
        /// each add a condition on state, preview file or thread id. It ends with a full DoUpdate
        /// so the detail panes follow the new selection.
        /// </summary>
        private void table_SelectionChanged(List<DownloadTask> selectedItems)
        {
            List<DownloadTask> selectedTasks = this.GetSelectedTasks();
            bool flag = selectedTasks.Count >= 1;
            bool flag2 = selectedTasks.Count == 1;
            DownloadTask downloadTask = flag2 ? selectedTasks[0] : null;
            this.bPause.Enabled = flag;
            this.bCancel.Enabled = flag;
            this.bFolder.Enabled = flag2;
            // downloadTask is read only when flag2 is true, so the short-circuit && keeps a null
            // task from being dereferenced here and on the next lines.
            this.bChangeFolder.Enabled = (flag2 && downloadTask.State != DownloadState.FINISHED && downloadTask.State != DownloadState.PAR_REPAIR);
            this.bNow.Enabled = flag;
            this.bLater.Enabled = flag;
            this.bPreview.Enabled = (flag2 && downloadTask.PreviewFile != null);
            this.bComments.Enabled = (flag2 && downloadTask.KnownThreadID != 0L);
            this.toolbar.Invalidate();
            this.DoUpdate(true);
        }

        private void UpdateButtonEnabled()
        {
            this.table_SelectionChanged(this.GetSelectedTasks());
        }

        /// <summary>
        /// Toggles each selected task on its own, so a mixed selection swaps its paused and running
        /// tasks rather than setting them all to one state.
        /// </summary>
        private void CmdPause(object src, EventArgs ev)
        {
            foreach (DownloadTask current in this.GetSelectedTasks())
            {
                this.Pause(current);
            }
        }

        /// <summary>
        /// Clears the table selection afterwards so that no removed task stays selected.
        /// </summary>
        private void CmdCancel(object src, EventArgs ev)
        {
            foreach (DownloadTask current in this.GetSelectedTasks())
            {
                this.CmdCancel(current);
            }
            this.SetNoSelection();
        }

        private void CmdFolder(object src, EventArgs ev)
        {
            this.OpenFolder(this.GetSelectedTaskSingle());
        }

        private void CmdChangeFolder(object src, EventArgs ev)
        {
            this.ChangeFolder(this.GetSelectedTaskSingle());
        }

        private void CmdPreview(object src, EventArgs ev)
        {
            this.Preview(this.GetSelectedTaskSingle());
        }

        /// <summary>
        /// Moves each selected task toward the front with moveUp set to true, in selection order.
        /// It then reselects the same tasks and repaints once, since MoveTask itself skips the
        /// repaint.
        /// </summary>
        private void CmdNow(object str, EventArgs ev)
        {
            List<DownloadTask> list = this.GetSelectedTasks();
            foreach (DownloadTask current in list)
            {
                this.MoveTask(current, true);
            }
            this.table.SetSelection(list);
            this.table.Refresh();
        }

        /// <summary>
        /// Moves the tasks toward the back in reverse selection order, the mirror of CmdNow. The
        /// copy keeps the list returned by GetSelectedTasks from being reversed in place.
        /// </summary>
        private void CmdLater(object str, EventArgs ev)
        {
            List<DownloadTask> list = this.GetSelectedTasks();
            list = new List<DownloadTask>(list);
            list.Reverse();
            foreach (DownloadTask current in list)
            {
                this.MoveTask(current, false);
            }
            this.table.SetSelection(list);
            this.table.Refresh();
        }

        private void CmdComments(object str, EventArgs ev)
        {
            this.ShowComments();
        }

        /// <summary>
        /// Needs exactly one task with a nonzero KnownThreadID. It builds a Garnefen that uses the
        /// thread id as GarnefenID and, as text, as MessageID, with the task name as the title, and
        /// opens it in the POSTING view.
        /// </summary>
        private void ShowComments()
        {
            DownloadTask downloadTask = this.GetSelectedTaskSingle();
            if (downloadTask != null && downloadTask.KnownThreadID != 0L)
            {
                NntpApp.nntp.Garnefen garnefen = new NntpApp.nntp.Garnefen();
                garnefen.GarnefenID = downloadTask.KnownThreadID;
                garnefen.Title = downloadTask.Name;
                garnefen.MessageID = downloadTask.KnownThreadID.ToString();
                ServerUtil.OpenGarnefen(this, garnefen, NntpApp.nntp.GarnefenView.POSTING);
            }
        }

        /// <summary>
        /// Same per-task pause toggle as the toolbar's CmdPause.
        /// </summary>
        private void miPause_Click(object sender, EventArgs e)
        {
            foreach (DownloadTask current in this.GetSelectedTasks())
            {
                this.Pause(current);
            }
        }

        /// <summary>
        /// Same removal followed by clearing the selection as the toolbar's CmdCancel.
        /// </summary>
        private void miCancel_Click(object sender, EventArgs e)
        {
            foreach (DownloadTask current in this.GetSelectedTasks())
            {
                this.CmdCancel(current);
            }
            this.SetNoSelection();
        }

        private void SetNoSelection()
        {
            this.table.SetNoSelection();
        }

        private void miFolder_Click(object sender, EventArgs e)
        {
            this.OpenFolder(this.GetSelectedTaskSingle());
        }

        private void menuItem1_Click(object sender, EventArgs e)
        {
            this.ChangeFolder(this.GetSelectedTaskSingle());
        }

        /// <summary>
        /// Uses only the first dragged task, and only when it is FINISHED and has an output folder.
        /// The trailing backslash is stripped before the path goes into a FileDrop data object, so
        /// ...\Movie\ becomes ...\Movie.
        /// </summary>
        private void table_DragDropItems(List<DownloadTask> items)
        {
            if (items.Count == 0)
            {
                return;
            }
            try
            {
                DownloadTask downloadTask = items[0];
                if (downloadTask.State != DownloadState.FINISHED || downloadTask.OutFolder == null)
                {
                    return;
                }
                string text = downloadTask.OutFolder;
                if (text.EndsWith("\\"))
                {
                    text = text.Substring(0, text.Length - 1);
                }
                DataObject dataObject = new DataObject();
                dataObject.SetData(DataFormats.FileDrop, new string[]
				{
					text
				});
                base.DoDragDrop(dataObject, DragDropEffects.Move | DragDropEffects.Link | DragDropEffects.Scroll);
            }
            catch (Exception ex)
            {
                AppLog.Log(ex);
            }
        }

        /// <summary>
        /// Restarts every selected task through the manager. The context menu hides Retry only when
        /// all selected tasks are finished.
        /// </summary>
        private void miRestart_Click(object sender, EventArgs e)
        {
            foreach (DownloadTask current in this.GetSelectedTasks())
            {
                AutoDownloadManager.Instance.RestartTask(current);
            }
        }

        /// <summary>
        /// Clears the task's stored log under its lock, calls AutoDownloadManager.Instance.Save,
        /// and empties the list box. With both now at zero entries, the next _DoUpdate has nothing
        /// to append.
        /// </summary>
        private void miLogDelete_Click(object sender, EventArgs e)
        {
            DownloadTask downloadTask = this.GetSelectedTaskSingle();
            if (downloadTask == null)
            {
                return;
            }
            lock (downloadTask.LogMessages)
            {
                downloadTask.LogMessages.Clear();
            }
            AutoDownloadManager.Instance.Save();
            this.listBoxLog.BeginUpdate();
            this.listBoxLog.Items.Clear();
            this.listBoxLog.EndUpdate();
        }

        /// <summary>
        /// Copies the whole log of the single selected task to the clipboard, one line per message.
        /// </summary>
        private void miLogCopy_Click(object sender, EventArgs e)
        {
            DownloadTask downloadTask = this.GetSelectedTaskSingle();
            if (downloadTask == null)
            {
                return;
            }
            WinUtil.SetClipboard(this.GetLogMessagesAsString(downloadTask));
        }

        /// <summary>
        /// Looks up the message template by its token and replaces each placeholder {0}, {1} and so
        /// on with the matching value, using empty text for null values, then prefixes the
        /// timestamp and " - ". For example, the template "Found {0} files" with values [12] gives
        /// "&lt;time&gt; - Found 12 files". An unknown token returns an empty string with no
        /// timestamp.
        /// </summary>
        private string GetLogMessageAsString(DownloadTask.LogMessage msg)
        {
            string str = Resources.Instance.GetString(msg.MessageToken);
            if (str == null)
            {
                return string.Empty;
            }
            for (int i = 0; i < msg.Values.Length; i++)
            {
                string newValue = (msg.Values[i] == null) ? string.Empty : msg.Values[i].ToString();
                str = str.Replace("{" + i + "}", newValue);
            }
            str = NntpUtil.FormatDateSeconds(msg.TimeStamp) + " - " + str;
            return str;
        }

        /// <summary>
        /// Builds the log text while holding the collection's lock, ending each line with CRLF.
        /// </summary>
        private string GetLogMessagesAsString(DownloadTask task)
        {
            StringBuilder stringBuilder = new StringBuilder();
            lock (task.LogMessages)
            {
                foreach (DownloadTask.LogMessage current in task.LogMessages)
                {
                    stringBuilder.Append(this.GetLogMessageAsString(current));
                    stringBuilder.Append("\r\n");
                }
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Moves the task in the manager's queue and then refreshes without forcing a repaint;
        /// CmdNow and CmdLater repaint once after all of their moves.
        /// </summary>
        private void MoveTask(DownloadTask task, bool moveUp)
        {
            if (task != null)
            {
                AutoDownloadManager.Instance.MoveTask(task, moveUp);
                this.DoUpdate(false);
            }
        }

        public ConfigTarget GetConfigTarget()
        {
            return ConfigTarget.DOWNLOAD_WIZARD;
        }

        private void miComments_Click(object sender, EventArgs e)
        {
            this.ShowComments();
        }

        /// <summary>
        /// Asks for confirmation once per selected task, then clears the selection whether or not
        /// anything was deleted.
        /// </summary>
        private void miDelete_Click(object sender, EventArgs e)
        {
            foreach (DownloadTask current in this.GetSelectedTasks())
            {
                this.CmdDelete(current);
            }
            this.SetNoSelection();
        }

        /// <summary>
        /// The refresh timer starts only on Load, so no tick arrives while the control is being
        /// constructed.
        /// </summary>
        private void AutoDownloadTab_Load(object sender, EventArgs e)
        {
            this.timer.Enabled = true;
            this.timer.Start();
        }

        /// <summary>
        /// Opens the double-clicked file only when it exists, passing along the paths of every file
        /// in the table that exists on disk, the clicked file included.
        /// </summary>
        private void tableFiles_DoubleClickItem(DownloadTask.FileItem dlItem, int index, string column)
        {
            if (dlItem != null && FileUtil.ExistsFile(dlItem.Path))
            {
                List<string> list = new List<string>();
                foreach (DownloadTask.FileItem current in this.tableFiles.Items)
                {
                    if (FileUtil.ExistsFile(current.Path))
                    {
                        list.Add(current.Path);
                    }
                }
                AppCommandsWindows.Instance.OpenFile(dlItem.Path, false, list);
            }
        }

        private void miSelectFolder_Click(object sender, EventArgs e)
        {
            this.CmdChangeFolder(sender, e);
        }

        /// <summary>
        /// Shows menu items according to the size of the selection. When only finished tasks are
        /// selected, pause, cancel and retry are hidden, which leaves delete and, for a single
        /// task, open folder and comments. An empty selection cancels the menu; AreAllFinished
        /// returns true for an empty list, but that case never opens the menu.
        /// </summary>
        private void ctxMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            List<DownloadTask> selectedTasks = this.GetSelectedTasks();
            int count = selectedTasks.Count;
            bool pauseForFinish = this.AreAllFinished(selectedTasks);
            DownloadTask downloadTask = (count == 1) ? selectedTasks[0] : null;
            this.miPause.Visible = (count >= 1 && !pauseForFinish);
            this.miCancel.Visible = (count >= 1 && !pauseForFinish);
            this.miDelete.Visible = (count >= 1);
            this.miRestart.Visible = (count >= 1 && !pauseForFinish);
            this.miFolder.Visible = (count == 1);
            this.miComments.Visible = (count == 1 && downloadTask.KnownThreadID != 0L);
            this.miSelectFolder.Visible = (count == 1 && downloadTask.State != DownloadState.FINISHED && downloadTask.State != DownloadState.PAR_REPAIR);
            if (count == 0)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Runs once the menu is open, after Opening has set each item's visibility, and passes the
        /// menu to WinUtil.FixContextMenuSeperators.
        /// </summary>
        private void ctxMenu_Opened(object sender, System.EventArgs e)
        {
            WinUtil.FixContextMenuSeperators(this.ctxMenu);
        }

		/// <summary>
		/// Returns true when every task is FINISHED, and also for an empty list, because the loop
		/// never finds a counterexample.
		/// </summary>
		private bool AreAllFinished(List<DownloadTask> tasks)
		{
			foreach (DownloadTask task in tasks)
			{
				if (task.State != DownloadState.FINISHED)
				{
					return false;
				}
			}
			return true;
		}
    }
}
