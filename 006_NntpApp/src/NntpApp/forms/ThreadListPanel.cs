/*
 * Shows the threads of one newsgroup in a sortable table, with a text filter, hide-read and
 * large-binaries checkboxes, a toolbar that starts or stops header downloads, and a context menu
 * of thread actions. ShowThreads switches the group on the UI thread, loads that group's saved
 * settings and calls FillThreads. FillThreads reloads the group summary from the spool, applies
 * the filters and the dupFinder bookkeeping, then sorts. Selecting a row marks it seen, notifies
 * ThreadSelected listeners and builds a ThreadAnalyser; its flags decide what the context menu
 * shows and what a double-click does. Header-download events pass through fillTask, which
 * re-enables or disables the toolbar buttons from the group's current update command.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Text;
using System.Threading;

using NntpApp.controls;
using NntpApp.nntp;
using NntpApp.nntp.newzbin;
using NntpApp.task;
using NntpApp.util;

namespace NntpApp.forms {
	public class ThreadListPanel : UserControl, XTabControl.TabSelectedListener {
		/// <summary>
		/// Strings are looked up by keys that begin with a dot, such as ".statusQueued".
		/// </summary>
		private static XResource resources = new XResource("forms.ThreadListPanel");

		/// <summary>
		/// Rebuilt on every selection change and reset to null on a group change. While it is null,
		/// the context menu keeps its previous state and a double-click does nothing.
		/// </summary>
		private ThreadAnalyser analyser = null;
		/// <summary>
		/// MessageIDs of threads that FillThreads kept as not-read. Such a thread stays listed
		/// under hide-read after it turns AlreadyRead, until the set is cleared by a group change,
		/// a checkbox change or mark-all-read.
		/// </summary>
		private Map<string,bool> dupFinder = new Map<string, bool>();

		/// <summary>
		/// Holds one of the column ids "Date", "Size", "Count", "Thread" or "Status", which
		/// sortThreads switches on. While it is null, sorting is skipped.
		/// </summary>
		private string sortType = null;
		private bool sortAscending = false;
		private DelayedTask fillTask = null;

		/// <summary>
		/// Null before the first group and "" after Clear. FillThreads does nothing while it is
		/// empty, and ShowThreads compares against it to skip reloading the same group.
		/// </summary>
		private string group = null;
		private XToolbarItem itemUpdate = null;
		private XToolbarItem itemUpdateAll = null;
		private XToolbarItem itemStop = null;
		private XToolbarItem itemWrite = null;

		private string statusEmpty;
		private string statusQueued;
		private string statusDownloadingPause;
		private string statusFavorite;
		private string statusDownloaded;
		private string statusComplete;
		private string statusIncomplete;

		/// <summary>
		/// Kept in a field so that Dispose can unsubscribe the same delegate instance that was
		/// added.
		/// </summary>
		private HeaderDownloadChangedHandler onUpdated = null;

		System.ComponentModel.Container components = null;
		private TableGarnefen tableThreads;
		private CheckBox checkHideRead;
		private ContextMenu contextItem;
		private MenuItem menuDownloadThread;
		private MenuItem menuDownloadFile;
		private MenuItem menuOpenFile;
		private MenuItem menuThreadDiscussion;
		private MenuItem menuShowSlideshow;
		private MenuItem menuShowFiles;
		private MenuItem menuMarkNewzbin;
		private MenuItem menuThreadInteresting;
		private MenuItem menuMarkSpam;
		private MenuItem menuSeparator1;
		private MenuItem menuMarkAllRead;
		private TextBox filterName;
		private Label labelFilter;
		private CheckBox checkAllBinaries;
		private CloseButton filterClose;
		private XToolbar theToolbar;
		private MenuItem menuHideRead;

		/// <summary>
		/// False while loadConfig applies stored values. The checkbox handlers fired by those
		/// assignments then call saveConfig, which returns early instead of writing half-loaded
		/// settings back.
		/// </summary>
		private bool configLoaded = false;
		private ThreadSelectedHandler threadSelected = null;

		public ThreadListPanel() {
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			createTable();
			createToolbar();

			// add events
			AppEvents.ThreadUpdated += new ThreadUpdatedHandler(threadUpdated);

			// These assignments fire the CheckedChanged handlers. FillThreads and saveConfig both
			// return early because no group is set yet.
			checkHideRead.Checked = false;
			checkAllBinaries.Checked = true;

			onUpdated = new HeaderDownloadChangedHandler(requestedFiles);
			AppEvents.HeaderDownloadChanged += onUpdated;

			// Must be created before the next line, because requestedFiles calls fillTask.Run.
			fillTask = new DelayedTask(300, new ThreadStart(doFillStatus));
			requestedFiles();

			statusQueued = resources[".statusQueued"];
			statusFavorite = resources[".statusDownloadingActive"];
			statusDownloadingPause = resources[".statusDownloadingPause"];
			statusComplete = resources[".statusComplete"];
			statusIncomplete = resources[".statusIncomplete"];
			statusDownloaded = resources[".statusDownloaded"];
			statusEmpty = resources[".statusEmpty"];

			// translate everything
			WinUtil.Translate(resources, new Control[]{
					 														checkAllBinaries, checkHideRead,
					 														labelFilter});
			WinUtil.Translate(resources, menuDownloadThread, ".menuDownloadThread");
			WinUtil.Translate(resources, menuDownloadFile, ".menuPauseThread");
			WinUtil.Translate(resources, menuShowFiles, ".menuShowFiles");
			WinUtil.Translate(resources, menuOpenFile, ".menuDeleteThread");
			WinUtil.Translate(resources, menuThreadDiscussion, ".menuThreadDiscussion");
			WinUtil.Translate(resources, menuShowSlideshow, ".menuShowSlideshow");
			WinUtil.Translate(resources, menuThreadInteresting, ".menuThreadInteresting");
			WinUtil.Translate(resources, menuMarkNewzbin, ".menuMarkNewzbin");
			WinUtil.Translate(resources, menuMarkAllRead, ".menuMarkAllRead");
			WinUtil.Translate(resources, menuMarkSpam, ".menuMarkSpam");
			WinUtil.Translate(resources, menuHideRead, ".menuReadAgain");

			WinUtil.InitColors(this);
		}

		/// <summary>
		/// Wraps the private delegate, so the panel can null-check it before invoking it with
		/// (group, thread).
		/// </summary>
		public event ThreadSelectedHandler ThreadSelected {
			add {
				threadSelected += value;
			}
			remove {
				threadSelected -= value;
			}
		}

		private void createToolbar() {
			itemUpdate = theToolbar.AddItem(resources[".itemVerify"], Images.ScrollRefresh,
						 																	new EventHandler(doItemControl));
			// The update buttons stay disabled until doFillStatus reports that no header update is
			// running for the group.
			itemUpdate.Enabled = false;
			itemUpdateAll = theToolbar.AddItem(resources[".itemImages"], Images.Scroll,
						  																new EventHandler(doItemVerify));
			itemUpdateAll.Enabled = false;
			itemStop = theToolbar.AddItem(resources[".itemWrite"], Images.Delete, new EventHandler(doItemDelete));
			itemStop.Enabled = false;
			itemWrite = theToolbar.AddItem(resources[".itemCatchup"],
							  																 Images.Notebook, new EventHandler(menuWrite_Click));
			itemWrite.BeginGroup = true;

			GraphicsUtil.InitDefaultToolbar(theToolbar);

			theToolbar.MarginLeft = 5;
		}

		private void createTable() {
			// The column ids given here are the strings that sortThreads and tableThreads_Sort
			// compare against.
			Table<Garnefen>.Column c = tableThreads.AddColumn("", "", 20);
			c.AddImage(new Table<Garnefen>.GetImage(getIcon), 20);


			c = tableThreads.AddDateColumn("Date", resources[".columnDate"], new Table<Garnefen>.GetText(getLastDate), 70);

			c = tableThreads.AddSizeColumn("Size", "Size", new Table<Garnefen>.GetTextStyle(getSize), 55);

			c = tableThreads.AddCountColumn("Count", "Count",
				  													new Table<Garnefen>.GetTextStyle(getCountFiles), 30);

			// status, when updating headers
			c = tableThreads.AddColumn("Status", "Status", 65);
			c.AddTextStyle(new Table<Garnefen>.GetTextStyle(getThreadDownloadStatus));

			c = tableThreads.AddColumn("Thread", "Thread", 300);
			c.AddTextStyle(new Table<Garnefen>.GetTextStyle(getTitle));

			// default: sort by date descending
			sortType = "Date";
			// With sortAscending true, sortThreads reverses the SortLastDate order for "Date".
			// LoadConfig below and a stored per-group setting can replace this.
			sortAscending = true;
			tableThreads.SetSort(sortType, sortAscending);

			tableThreads.Localize(resources);
			tableThreads.LoadConfig(".table");
		}

		private Image getIcon(Garnefen a) {
			return Images.Get(NntpUtil.GetThreadIcon(a, false, true));
		}

		private XTextStyle getTitle(Garnefen a) {
			XTextStyle style = new XTextStyle(a.NiceTitle);

			// The title colour follows the explicit view states; every other state keeps the
			// default colour.
			ViewState st = a.GetState();
			if(st == ViewState.AlreadyRead)
				style.Color = XColor.DimGray;
			else if(st == ViewState.ManuallyInteresting)
				style.Color = XColor.DarkBlue;
			else if(st == ViewState.Spam)
				style.Color = XColor.DarkRed;

			return style;
		}


		private XTextStyle getCountFiles(Garnefen a) {
			int count = a.CountFiles;
			XTextStyle style = new XTextStyle(count.ToString());
			style.Align = 0;

			// Threads with zero or one file are dimmed.
			if(count <= 1)
				style.Color = XColor.DimGray;

			return style;
		}

		private XTextStyle getSize(Garnefen a) {
			return NntpUtil.FormatSizeStyle(a.Size);
		}

		private XTextStyle getThreadDownloadStatus(Garnefen a) {
			XTextStyle style = new XTextStyle();
			// A download-progress entry takes precedence over the thread's view state. SortIndex
			// orders the Status column in SortStatus, lowest first.
			DownloadProgress.ProgressEntry prog = DownloadProgress.GetEntry(a.MessageID);
			if(prog == null) {
				ViewState x = a.GetState();
				if(x == ViewState.Queued) {
					style.Text = statusQueued;
					style.SortIndex = 500;
				} else if(x == ViewState.AlreadyRead) {
					style.Text = statusEmpty;
					style.SortIndex = 600;
				} else if(x == ViewState.ManuallyInteresting) {
					style.Text = statusFavorite;
					style.SortIndex = -100;
				} else if(x == ViewState.Spam) {
					style.Text = statusIncomplete;
					style.SortIndex = 1000;
				} else {
					style.Text = statusDownloaded;
					style.SortIndex = 400;
				}
			} else {
				if(prog.IsFinished) {
					style.Text = statusComplete;
					style.SortIndex = 100;
				} else if(!prog.IsActive || prog.Percent < 0) {
					style.Text = statusDownloadingPause;
					style.SortIndex = 300;
				} else {
					style.Text = prog.Percent + "%";
					// Nearer completion sorts earlier. At 30% the index is 200 + 70 = 270, and at
					// 90% it is 210, so any active download from 0 to 100% lands between complete
					// (100) and paused (300).
					style.SortIndex = 200 + (100 - prog.Percent);
				}
			}
			return style;
		}

		private string getLastDate(Garnefen a) {
			return NntpUtil.FormatDate(a.LastDate);
		}

		// singlethreaded
		public void ShowThreads(Newsgroup group) {
			// Asking again for the currently shown group name returns without resetting the
			// filter, the selection or the list.
			if(group == null)
				return;
			if(this.group != null && this.group == group.Name)
				return;

			// Runs on the UI thread without waiting. Because this.group is assigned inside the
			// delegate, a second call made before the delegate runs still passes the check above.
			ThreadUtilWindows.RunInMainThreadNoWait(this, delegate() {
				// if we load new group: update it first
				SpoolMaintenance.CheckUpdate(group.Name, false);
				requestedFiles();

				// prepare to show group
				this.group = group.Name;

				filterName.Enabled = true;
				filterName.Text = "";

				tableThreads.Items = new List<Garnefen>();
				tableThreads.ScrollTo(0);

				// Clearing the analyser makes the context menu and double-click inert until a
				// thread is selected in the new group.
				analyser = null;

				// When no sorting is stored for the group, defaults apply. Setting the checkboxes
				// triggers their handlers, which also refill the list and save.
				if(!loadConfig()) {
					checkHideRead.Checked = false;
					checkAllBinaries.Checked = NewsgroupFilter.AllBinaries.Filter(group, true);
				}

				FillThreads(true);
				// A null thread tells listeners that the group changed and no thread is selected.
				if(threadSelected != null)
					threadSelected(group.Name, null);
			});
		}

		public void Clear() {
			// An empty name makes later FillThreads calls no-ops. It also lets ShowThreads reload
			// any group, since "" never matches a group name.
			this.group = "";
			tableThreads.Items.Clear();
			tableThreads.ItemsUpdated();
		}

		// re-request file list
		public void FillThreads(bool changedGroup) {
			ThreadUtilWindows.RunInMainThreadNoWait(this, delegate() {
				// Clear and a not-yet-shown group both leave this empty, so nothing is filled.
				if(StringUtil.IsEmpty(group))
					return;

				// filter conditions
				StringSearch filter = null;
				// The filter text is lower-cased before StringSearch.Parse. An empty box means no
				// filter.
				string txt = filterName.Text.ToLower();
				if(StringUtil.IsNotEmpty(txt))
					filter = StringSearch.Parse(txt);

				// save thread before changes
				Garnefen prevThread = (Garnefen)tableThreads.GetSelectedItem();

				// new thread file list
				GroupSummary summary = SpoolFile.Instance.LoadGroupSummary(group, false);

				// Layout is suspended while the items are rebuilt and sorted, and resumed at the
				// end.
				tableThreads.SuspendLayout();
				// and fill it
				tableThreads.Items.Clear();
				List<Garnefen> list = summary.Threads;

				// A group change forgets which threads were kept earlier. Refills for the same
				// group keep that memory.
				if(changedGroup)
					dupFinder.Clear();
				bool hideread = checkHideRead.Checked;
				bool allbinaries = checkAllBinaries.Checked;
				// While a text filter is active, read threads are listed too.
				if(filter != null)
					hideread = false;
				foreach(Garnefen f in list) {
					if(filter != null && !filter.Search(f.Title))
						continue;

					ViewState state = f.GetState();
					// hideAnyway true means the thread is listed even when hide-read is on. That
					// holds for any non-read thread, and for read threads that have a download
					// entry or a MessageID already in dupFinder.
					bool hideAnyway = state != ViewState.AlreadyRead;
          
					if(!hideAnyway && DownloadProgress.GetEntry(f.MessageID) != null)
						hideAnyway = true;

					// find doubles
					if(!hideAnyway && dupFinder.ContainsKey(f.MessageID))
						hideAnyway = true;
					else if(hideAnyway && !dupFinder.ContainsKey(f.MessageID))
						dupFinder[f.MessageID] = true;

					// Spam is never exempt, so spam threads vanish whenever hide-read applies.
					if(state == ViewState.Spam)
						hideAnyway = false;

					// apply filter
					if(hideread && !hideAnyway)
						continue;
					// The size rule applies after the read rule, whatever the thread's state.
					if(allbinaries && !isAllBinaries(f))
						continue;

					tableThreads.Items.Add(f);
				}
				sortThreads();

				// After a group change nothing is selected. Otherwise the previously selected
				// object is looked up by reference; if it is no longer in the list, IndexOf gives
				// -1.
				if(changedGroup) {
					tableThreads.SetNoFocus();
					tableThreads.SetNoSelection();
				} else {
					int prevIdx = -1;
					if(prevThread != null)
						prevIdx = tableThreads.Items.IndexOf(prevThread);
					tableThreads.SetSelectedIndex(prevIdx);
				}
				tableThreads.ResumeLayout();
				tableThreads.Refresh();
			});
		}

		// only threads with at least one megabyte of files
		private bool isAllBinaries(Garnefen f) {
			// Only threads with files totalling at least 1,000,000 bytes pass: 999,999 fails and
			// 1,000,000 passes. A thread with no files always fails.
			if(f.CountFiles == 0)
				return false;	// should not happen
			return f.Size >= 1000000L;
		}

		protected override void Dispose(bool disposing) {
			if(disposing) {
				AppEvents.HeaderDownloadChanged -= onUpdated;
				// Removing a freshly created delegate works because delegates compare equal by
				// target and method.
				AppEvents.ThreadUpdated -= new ThreadUpdatedHandler(threadUpdated);
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.checkHideRead = new CheckBox();
			this.tableThreads = new TableGarnefen();
			this.contextItem = new System.Windows.Forms.ContextMenu();
			this.menuDownloadThread = new System.Windows.Forms.MenuItem();
			this.menuDownloadFile = new System.Windows.Forms.MenuItem();
			this.menuOpenFile = new System.Windows.Forms.MenuItem();
			this.menuThreadDiscussion = new System.Windows.Forms.MenuItem();
			this.menuShowSlideshow = new System.Windows.Forms.MenuItem();
			this.menuShowFiles = new System.Windows.Forms.MenuItem();
			this.menuMarkNewzbin = new System.Windows.Forms.MenuItem();
			this.menuThreadInteresting = new System.Windows.Forms.MenuItem();
			this.menuMarkSpam = new System.Windows.Forms.MenuItem();
			this.menuSeparator1 = new System.Windows.Forms.MenuItem();
			this.menuHideRead = new System.Windows.Forms.MenuItem();
			this.menuMarkAllRead = new System.Windows.Forms.MenuItem();
			this.filterName = new System.Windows.Forms.TextBox();
			this.labelFilter = new System.Windows.Forms.Label();
			this.checkAllBinaries = new System.Windows.Forms.CheckBox();
			this.filterClose = new NntpApp.controls.CloseButton();
			this.theToolbar = new NntpApp.controls.XToolbar();
			this.SuspendLayout();
			// checkHideRead
			// 
			this.checkHideRead.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.checkHideRead.Checked = true;
			this.checkHideRead.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkHideRead.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkHideRead.ForeColor = System.Drawing.SystemColors.ControlText;
			this.checkHideRead.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.checkHideRead.Location = new System.Drawing.Point(572, 6);
			this.checkHideRead.Name = "checkHideRead";
			this.checkHideRead.Size = new System.Drawing.Size(88, 24);
			this.checkHideRead.TabIndex = 9;
			this.checkHideRead.Text = "hideRead";
			this.checkHideRead.CheckedChanged += new System.EventHandler(this.checkHide_CheckedChanged);
			// 
			// tableThreads
			// 
			this.tableThreads.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tableThreads.BackColor = System.Drawing.SystemColors.Control;
			this.tableThreads.CanChangeSelection = true;
			this.tableThreads.ContextMenu = this.contextItem;
			this.tableThreads.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.tableThreads.HeaderHeight = 18;
			this.tableThreads.ItemHeight = 16;
			this.tableThreads.Location = new System.Drawing.Point(0, 33);
			this.tableThreads.Name = "tableThreads";
			this.tableThreads.ScrollBarAlwaysVisible = true;
			this.tableThreads.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.tableThreads.Size = new System.Drawing.Size(848, 279);
			this.tableThreads.TabIndex = 4;
			this.tableThreads.SelectionChanged += new NntpApp.controls.Table<NntpApp.nntp.Garnefen>.SelectionChangedHandler(this.tableThreads_SelectionChanged);
			this.tableThreads.Sort += new NntpApp.controls.Table<NntpApp.nntp.Garnefen>.SortEventHandler(this.tableThreads_Sort);
			this.tableThreads.DoubleClickItem += new NntpApp.controls.Table<NntpApp.nntp.Garnefen>.ClickItemHandler(this.tableThreads_DoubleClickItem);
			// 
			// contextItem
			// 
			this.contextItem.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.menuDownloadThread,
																						 this.menuDownloadFile,
																						 this.menuOpenFile,
																						 this.menuThreadDiscussion,
																						 this.menuShowSlideshow,
																						 this.menuShowFiles,
																						 this.menuMarkNewzbin,
																						 this.menuThreadInteresting,
																						 this.menuMarkSpam,
																						 this.menuSeparator1,
																						 this.menuHideRead,
																						 this.menuMarkAllRead});
			this.contextItem.Popup += new System.EventHandler(this.contextItem_Popup);
			// 
			// menuDownloadThread
			// 
			this.menuDownloadThread.Index = 0;
			this.menuDownloadThread.Shortcut = System.Windows.Forms.Shortcut.CtrlD;
			this.menuDownloadThread.Text = "menuDownloadThread";
			this.menuDownloadThread.Click += new System.EventHandler(this.menuDownloadFileset_Click);
			// 
			// menuDownloadFile
			// 
			this.menuDownloadFile.Index = 1;
			this.menuDownloadFile.Shortcut = System.Windows.Forms.Shortcut.CtrlD;
			this.menuDownloadFile.Text = "menuPauseThread";
			this.menuDownloadFile.Click += new System.EventHandler(this.menuDownloadFile_Click);
			// 
			// menuOpenFile
			// 
			this.menuOpenFile.Index = 2;
			this.menuOpenFile.Text = "menuDeleteThread";
			this.menuOpenFile.Click += new System.EventHandler(this.menuViewFiles_Click);
			// 
			// menuThreadDiscussion
			// 
			this.menuThreadDiscussion.Index = 3;
			this.menuThreadDiscussion.Text = "menuThreadDiscussion";
			this.menuThreadDiscussion.Click += new System.EventHandler(this.menuDiscuss_Click);
			// 
			// menuShowSlideshow
			// 
			this.menuShowSlideshow.Index = 4;
			this.menuShowSlideshow.Text = "XmenuShowSlideshow";
			this.menuShowSlideshow.Click += new System.EventHandler(this.menuSlideshow_Click);
			// 
			// menuShowFiles
			// 
			this.menuShowFiles.Index = 5;
			this.menuShowFiles.Text = "menuShowFiles";
			this.menuShowFiles.Click += new System.EventHandler(this.menuShowFiles_Click);
			// 
			// menuMarkNewzbin
			// 
			this.menuMarkNewzbin.Index = 6;
			this.menuMarkNewzbin.Text = "menuMarkNewzbin";
			this.menuMarkNewzbin.Click += new System.EventHandler(this.mnuCreateNZB_Click);
			// 
			// menuThreadInteresting
			// 
			this.menuThreadInteresting.Index = 7;
			this.menuThreadInteresting.Text = "menuThreadInteresting";
			this.menuThreadInteresting.Click += new System.EventHandler(this.menuFavorite_Click);
			// 
			// menuMarkSpam
			// 
			this.menuMarkSpam.Index = 8;
			this.menuMarkSpam.Text = "menuMarkSpam";
			this.menuMarkSpam.Click += new System.EventHandler(this.menuSpam_Click);
			// 
			// menuSeparator1
			// 
			this.menuSeparator1.Index = 9;
			this.menuSeparator1.Text = "-";
			// 
			// menuHideRead
			// 
			this.menuHideRead.Index = 10;
			this.menuHideRead.Text = "menuReadAgain";
			this.menuHideRead.Click += new System.EventHandler(this.menuMarkRead_Click);
			// 
			// menuMarkAllRead
			// 
			this.menuMarkAllRead.Index = 11;
			this.menuMarkAllRead.Text = "menuMarkAllRead";
			this.menuMarkAllRead.Click += new System.EventHandler(this.menuItemAllRead_Click);
			// 
			// filterName
			// 
			this.filterName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.filterName.Enabled = false;
			this.filterName.Location = new System.Drawing.Point(696, 6);
			this.filterName.Name = "filterName";
			this.filterName.Size = new System.Drawing.Size(124, 20);
			this.filterName.TabIndex = 12;
			this.filterName.TextChanged += new System.EventHandler(this.filterName_TextChanged);
			// 
			// labelFilter
			// 
			this.labelFilter.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.labelFilter.ForeColor = System.Drawing.SystemColors.ControlText;
			this.labelFilter.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.labelFilter.Location = new System.Drawing.Point(644, 6);
			this.labelFilter.Name = "labelFilter";
			this.labelFilter.Size = new System.Drawing.Size(48, 23);
			this.labelFilter.TabIndex = 13;
			this.labelFilter.Text = "Filter";
			this.labelFilter.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// checkAllBinaries
			// 
			this.checkAllBinaries.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.checkAllBinaries.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkAllBinaries.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.checkAllBinaries.Location = new System.Drawing.Point(476, 6);
			this.checkAllBinaries.Name = "checkAllBinaries";
			this.checkAllBinaries.Size = new System.Drawing.Size(88, 24);
			this.checkAllBinaries.TabIndex = 14;
			this.checkAllBinaries.Text = "allBinaries";
			this.checkAllBinaries.CheckedChanged += new System.EventHandler(this.checkAllBinaries_CheckedChanged);
			// 
			// filterClose
			// 
			this.filterClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.filterClose.Location = new System.Drawing.Point(824, 9);
			this.filterClose.Name = "filterClose";
			this.filterClose.Size = new System.Drawing.Size(16, 16);
			this.filterClose.TabIndex = 17;
			this.filterClose.Visible = false;
			this.filterClose.ButtonClicked += new System.EventHandler(this.filterClose_ButtonClicked);
			// 
			// theToolbar
			// 
			this.theToolbar.BackColor = System.Drawing.SystemColors.Control;
			this.theToolbar.BoundsSpacing = 2;
			this.theToolbar.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.theToolbar.ItemSpacing = 10;
			this.theToolbar.Location = new System.Drawing.Point(0, 0);
			this.theToolbar.MarginBottom = 5;
			this.theToolbar.MarginLeft = 10;
			this.theToolbar.MarginRight = 10;
			this.theToolbar.MarginTop = 5;
			this.theToolbar.Name = "theToolbar";
			this.theToolbar.Size = new System.Drawing.Size(449, 34);
			this.theToolbar.TabIndex = 18;
			// 
			// ThreadListPanel
			// 
			this.Controls.Add(this.tableThreads);
			this.Controls.Add(this.theToolbar);
			this.Controls.Add(this.filterClose);
			this.Controls.Add(this.labelFilter);
			this.Controls.Add(this.filterName);
			this.Controls.Add(this.checkHideRead);
			this.Controls.Add(this.checkAllBinaries);
			this.Name = "ThreadListPanel";
			this.Size = new System.Drawing.Size(848, 312);
			this.Load += new System.EventHandler(this.ThreadListPanel_Load);
			this.Resize += new System.EventHandler(this.ThreadListPanel_Resize);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void filterName_TextChanged(object sender, EventArgs e) {
			// A non-empty filter shows the close button and disables the hide-read checkbox, since
			// FillThreads ignores it while filtering.
			bool filter = StringUtil.IsNotEmpty(filterName.Text);
			filterClose.Visible = filter;
			checkHideRead.Enabled = !filter;
			if(group != null) {
				tableThreads.ScrollTo(0);
				FillThreads(true);
			}
		}

		private void tableThreads_SelectionChanged(List<Garnefen> selected) {
			// Only the first selected thread is marked seen, reported to listeners and analysed,
			// so for a multi-selection the menus reflect that thread.
			if(selected.Count == 0) return;
			Garnefen f = (Garnefen)selected[0];
			ViewState st = f.GetState();
			// Explicit states such as favourite, spam and read are kept. SetSeen is called only
			// for the other states.
			if(st != ViewState.ManuallyInteresting && st != ViewState.AlreadyRead && st != ViewState.Spam)
				f.SetSeen();

			if(threadSelected != null)
				threadSelected(group, f);

			List<Article> arts = SpoolFile.Instance.GetThreadArticles(group, f);
			//analysing
			analyser = new ThreadAnalyser();
			analyser.Analyse(arts);
		}

		private void ThreadListPanel_Resize(object sender, EventArgs e) {
			// Each checkbox is hidden when the toolbar reaches into it. Each filter control is
			// hidden once its left edge reaches zero or less.
			checkAllBinaries.Visible = theToolbar.Right < checkAllBinaries.Left;
			checkHideRead.Visible = theToolbar.Right < checkHideRead.Left;
			labelFilter.Visible = labelFilter.Left > 0;
			filterName.Visible = filterName.Left > 0;
		}

		private void tableThreads_DoubleClickItem(Garnefen item, int posX, string hitColumn) {
			if(analyser == null)
				return;
			// The action comes from the analyser built at the last selection change. OpenLink
			// deliberately does nothing.
			switch(analyser.SuggestedAction) {
			case ThreadAnalyser.Action.Discussion:
				doThreadDiscussion();
				break;

			case ThreadAnalyser.Action.Download:
				doThreadView();
				break;

			case ThreadAnalyser.Action.OpenLink:
				// nothing
				break;

			case ThreadAnalyser.Action.Images:
				doThreadImages();
				break;
			}
		}

		private void tableThreads_Sort(List<Garnefen> list, string type, bool ascend) {
			sortType = type;
			sortAscending = ascend;
			sortThreads();
			// Every header-click sort is stored per group, subject to configLoaded.
			saveConfig();
		}

		private void sortThreads() {
			if(sortType == null) return;

			List<Garnefen> files = tableThreads.Items;
			// The Date, Size and Count comparers are reversed when sortAscending is true. The
			// Thread and Status comparers are reversed when it is false. For an unrecognised type
			// no sort runs, but the list is still reversed when sortAscending is true.
			bool doReverse = true;
			if(sortType == "Date") files.Sort(new Garnefen.SortLastDate());
			if(sortType == "Size") files.Sort(new Garnefen.SortSize());
			if(sortType == "Count") files.Sort(new Garnefen.SortCount());
			if(sortType == "Thread") { files.Sort(new Garnefen.SortNiceTitle()); doReverse = false; }
			if(sortType == "Status") {
				files.Sort(new SortStatus<Garnefen>(new Table<Garnefen>.GetTextStyle(getThreadDownloadStatus)));
				doReverse = false;
			}

			// Reversal happens when sortAscending equals doReverse. Thread with ascending true
			// gives true ^ false = true, so it is not reversed. Date with ascending true gives
			// true ^ true = false, so it is reversed.
			if(!((sortAscending) ^ (doReverse)))
				files.Reverse();
		}

		private class SortStatus<T> : IComparer<T> {
			Table<T>.GetTextStyle getStatus;
			public SortStatus(Table<T>.GetTextStyle getStatus) {
				this.getStatus = getStatus;
			}
			public int Compare(T x, T y) {
				XTextStyle sx = getStatus(x), sy = getStatus(y);
				// Only the sign of the SortIndex difference is returned.
				double val = sx.SortIndex - sy.SortIndex;
				if(val > 0)
					return 1;
				else if(val < 0)
					return -1;
				else return 0;
			}
		}

		private void checkHide_CheckedChanged(object sender, EventArgs e) {
			// This is treated as a group change, so dupFinder and the selection are reset.
			tableThreads.ScrollTo(0);
			FillThreads(true);
			saveConfig();
		}

		private void contextItem_Popup(object sender, EventArgs e) {
			if(analyser == null) return; // no selection
			List<Garnefen> selected = tableThreads.GetSelectedItems();
			bool first = selected.Count == 1;
			Garnefen fg0 = getSelectedThread();

			// decide about menu contents
			menuDownloadThread.Visible = (first && analyser.DownloadListEnabled) || selected.Count >= 2;
			menuDownloadFile.Visible = first && analyser.DownloadSingleEnabled;
			menuOpenFile.Visible = first && analyser.DownloadSingleEnabled;
			menuShowSlideshow.Visible = selected.Count >= 1 && analyser.SlideshowEnabled;
			menuThreadDiscussion.Visible = first && analyser.DiscussionEnabled;
			menuMarkNewzbin.Visible = first && (analyser.DownloadSingleEnabled || analyser.DownloadListEnabled);
			if(fg0 != null) {
				menuThreadInteresting.Visible = first;
				menuThreadInteresting.Checked =  fg0.GetState() == ViewState.ManuallyInteresting;
			} else {
				menuThreadInteresting.Visible = false;
			}

			if(fg0 != null) {
				menuMarkSpam.Visible = first;
				menuMarkSpam.Checked =  fg0.GetState() == ViewState.Spam;
			} else {
				menuMarkSpam.Visible = false;
			}
		}

		private void menuDiscuss_Click(object sender, EventArgs e) {
			doThreadDiscussion();
		}

		private void menuSlideshow_Click(object sender, EventArgs e) {
			doThreadImages();
		}

		// collect all files from selected threads
		private List<Article> getSelectedArticles() {
			// Concatenates the spool articles of every selected thread. Returns null rather than
			// an empty list when there are none.
			List<Article> arts = new List<Article>();

			foreach(Garnefen fg in tableThreads.GetSelectedItems()) {
				List<Article> list = SpoolFile.Instance.GetThreadArticles(group, fg);
				if(list != null)
					arts.AddRange(list);
			}

			if(arts.Count == 0)
				return null;	// nothing to do
			return arts;
		}

		private void doThreadDiscussion() {
			List<Article> arts = getSelectedArticles();
			if(arts == null) return;

			TaskViewDiscussion dlg = new TaskViewDiscussion(group, arts);
			// The discussion task is queued only when the selected articles include text messages.
			if(dlg.ExistTextMessages())
				TaskManager.Instance.AddTask(dlg);
		}


		private void doThreadImages() {
			List<Article> selected = getSelectedArticles();
			if(selected == null || selected.Count < 1)
				return;

			// All articles from all selected threads are handed to the slideshow viewer.
			IImageViewer view = PlatformSpecific.Instance.CreateImageViewer();
			view.ImageList.Newsgroup = group;
			view.ImageList.AddArticles(selected);
			view.StartSlideshow();
		}

		private string getSelectedMessageID() {
			Garnefen fg = tableThreads.GetSelectedItem();
			return fg == null ? null : fg.MessageID;
		}

		// are we sure to click on a valid garnefen? otherwise NULL
		private Garnefen getSelectedThread() {
			return tableThreads.GetSelectedItem();
		}

		private void menuViewFiles_Click(object sender, EventArgs e) {
			doThreadView();
		}

		private void doThreadView() {
			// The file comes from the analyser, which was built from the first selected thread;
			// the thread passed along is the table's current selected item.
			if(analyser == null || analyser.DownloadFile == null)
				return;

			Task task = new TaskDownloadOpen(group, getSelectedThread(), analyser.DownloadFile);
			TaskManager.Instance.AddTask(task);
		}

		private void threadUpdated(string group) {
			// The group argument is ignored. The list is refilled with the selection kept.
			FillThreads(false);
		}

		// download all files from thread
		private void menuDownloadFileset_Click(object sender, EventArgs e) {
			List<Article> arts = getSelectedArticles();
			if(arts == null) return;

			List<Article> todo = new List<Article>();
			foreach(Article a in arts) {
				if(a.IsRequested || a.IsDownloaded || !a.IsComplete())
					continue;
				todo.Add(a);
			}

			Garnefen fg = getSelectedThread();
			if(fg != null)
				new TaskDownload(group, fg.MessageID, fg.Title, todo, true);
		}

		private void menuDownloadFile_Click(object sender, EventArgs e) {
			if(analyser == null || analyser.DownloadFile == null)
				return;

			Garnefen fg = getSelectedThread();
			if(fg != null) {
				TaskDownload task = new TaskDownload(group, fg.MessageID, fg.Title, analyser.DownloadFile);
				task.Start();
			}
		}

		private void menuItemAllRead_Click(object sender, EventArgs e) {
			foreach(Garnefen fg in tableThreads.Items) {
				ViewState state = fg.GetState();
				// Only threads in state None or Queued are marked seen. Favourite and spam threads
				// keep their state.
				if(state == ViewState.None || state == ViewState.Queued)
					fg.SetSeen();
			}
			// Clearing dupFinder lets the newly read threads drop out under hide-read on the
			// refill.
			dupFinder.Clear();
			FillThreads(false);
		}

		private void DownloadChanged(DownloadProgress.ProgressEntry entry) {
			if(entry.groupName == group)
				tableThreads.Refresh();
		}

		private void mnuCreateNZB_Click(object sender, EventArgs e) {
			Garnefen fg = getSelectedThread();
			if(fg == null)
				return;

			List<Article> selectedArts = getSelectedArticles();
			if(selectedArts == null)
				return;

			List<NewzbinFile.NFile> arts = new List<NewzbinFile.NFile>();
			foreach(Article art in selectedArts) {
				// Articles that may be text messages are left out of the NZB list. The NZB name
				// comes from the selected thread.
				if(NntpUtil.IsMaybeTextMessage(art))
					continue;
				arts.Add(NewzbinUtil.Convert(art, group));
			}
			AppCommandsWindows.Instance.CreateNZB(this, arts, fg.Title);
		}

		private void menuFavorite_Click(object sender, EventArgs e) {
			setThreadState(ViewState.ManuallyInteresting);
		}

		private void menuSpam_Click(object sender, EventArgs e) {
			setThreadState(ViewState.Spam);
		}

		private void setThreadState(ViewState state) {
			Garnefen fg = getSelectedThread();
			if(fg == null) return;
			// Toggles the state: choosing the same state again sets AlreadyRead, for example spam
			// then spam gives AlreadyRead. Refresh only repaints, so the hide filters take effect
			// at the next fill.
			bool already = fg.GetState() == state;
			fg.SetState(already ? ViewState.AlreadyRead : state);
			tableThreads.Refresh();
		}

		private void menuMarkRead_Click(object sender, EventArgs e) {
			// When the box was unchecked, its handler already refills. The explicit call below
			// covers the case where it was already checked.
			checkHideRead.Checked = true;
			FillThreads(true);
		}

		private void menuShowFiles_Click(object sender, EventArgs e) {
			Garnefen fgroup = getSelectedThread();
			if(fgroup == null)
				return;

			bool dummy;
			AppCommandsWindows.Instance.ShowThreadFiles(group, fgroup, fgroup.Title, GarnefenView.Independent, out dummy);
		}

		// refresh the update buttons after a short delay
		private void requestedFiles() {
			// Hands off to fillTask, which was built with a 300 delay and doFillStatus, instead of
			// querying the update state directly.
			fillTask.Run();
		}
		private void doFillStatus() {
			// May run off the UI thread; setUpdateButtonText marshals its work to the UI thread.
			if(group != null) {
				setUpdateButtonText(SpoolMaintenance.GetCurrentUpdateTask(group));
			}
		}
		
		// status was changed
		private void setUpdateButtonText(HeaderUpdateCommand cmd) {
			ThreadUtilWindows.RunInMainThreadNoWait(this, delegate() {
			// EndUpdate enables both fetch buttons and disables stop. The three running commands
			// do the reverse. Any other command leaves the buttons as they are but still repaints.
			if(cmd == HeaderUpdateCommand.EndUpdate) {
				// update is done - so permit more updates
				itemUpdateAll.Enabled = true;
				itemUpdate.Enabled = true;
				itemStop.Enabled = false;
			} else if(cmd == HeaderUpdateCommand.MarkAllCompletely || cmd == HeaderUpdateCommand.MarkOnlyChanged || cmd == HeaderUpdateCommand.CheckUpdated) {
				// update is running - only stopping is possible
				itemUpdateAll.Enabled = false;
				itemUpdate.Enabled = false;
				itemStop.Enabled = true;
			}
			theToolbar.Refresh();
			});
		}
		
		// fetch new headers
		private void doItemControl(object sender, EventArgs e) {
    	if(group == null) return;
    	SpoolMaintenance.DownloadMoreHeaders(group);
			// The buttons switch to "running" at once. requestedFiles then re-reads the actual
			// state after the delay.
			setUpdateButtonText(HeaderUpdateCommand.MarkOnlyChanged);
			requestedFiles();
		}

		// fetch all headers
		private void doItemVerify(object sender, EventArgs e) {
    	if(group == null) return;
			SpoolMaintenance.DownloadAllHeaders(group);
			setUpdateButtonText(HeaderUpdateCommand.MarkAllCompletely);
			requestedFiles();
		}

		// stop
		private void doItemDelete(object sender, EventArgs e) {
			if(group == null) return;
			// Nothing is cancelled when no update is running. Otherwise the buttons switch back
			// before CancelUpdate is called.
			if(SpoolMaintenance.GetCurrentUpdateTask(group) == HeaderUpdateCommand.EndUpdate) return;

			setUpdateButtonText(HeaderUpdateCommand.EndUpdate);
	    	SpoolMaintenance.CancelUpdate(group);
		}

		private void filterClose_ButtonClicked(object sender, EventArgs e) {
			filterName.Text = "";
		}

		public void TabSelected() {
			// Called when the tab becomes active, so typing goes straight into the filter box.
			filterName.SelectAll();
			filterName.Focus();
		}

		private void checkAllBinaries_CheckedChanged(object sender, EventArgs e) {
			tableThreads.ScrollTo(0);
			FillThreads(true);
			saveConfig();
		}

		/// <summary>
		/// Settings are stored under the group name plus ".Sorting", ".SortingAsc", ".AllBinaries"
		/// and ".HideRead". Returns false, leaving the checkboxes untouched, when no sorting is
		/// stored.
		/// </summary>
		private bool loadConfig() {
			if(group == null)
				return false;

			configLoaded = false;
			try {
				string st = AppConfig.Instance.GetString(group + ".Sorting");
				if(StringUtil.IsEmpty(st))
					return false;
				sortType = st;
				sortAscending = AppConfig.Instance.GetBool(group + ".SortingAsc", true);
				tableThreads.SetSort(st, sortAscending);

				checkAllBinaries.Checked = AppConfig.Instance.GetBool(group + ".AllBinaries", true);
				checkHideRead.Checked = AppConfig.Instance.GetBool(group + ".HideRead", false);
			} finally {
				// Set even on the early return, so later checkbox changes for the group are saved.
				configLoaded = true;
			}
			return true;
		}

		private void saveConfig() {
			if(group == null)
				return;
			// Skipped until loadConfig has finished at least once, including while it is applying
			// values.
			if(!configLoaded)
				return;
			
			AppConfig.Instance.Set(group + ".Sorting", sortType);
			AppConfig.Instance.SetBool(group + ".SortingAsc", sortAscending);
			AppConfig.Instance.SetBool(group + ".AllBinaries", checkAllBinaries.Checked);
			AppConfig.Instance.SetBool(group + ".HideRead", checkHideRead.Checked);
		}
		
		private void menuWrite_Click(object sender, EventArgs e) {
			// Opens a new-message form for the current group.
			WriteMessageForm frm = new WriteMessageForm(group, null, null);
			frm.Show();
		}
		
		private void ThreadListPanel_Load(object sender, EventArgs e) {
			using(Graphics g = this.CreateGraphics()) {
				// Two layout passes. After the first, checkAllBinaries moves right so that
				// filterClose ends 4 pixels from the right edge, and the second pass lays out the
				// row again from there. With Width 848 and filterClose.Right 840, the shift is 848
				// - 840 - 4 = 4.
				for(int i = 0; i < 2; i++) {
					WinUtil.FixLayout(g,
						checkAllBinaries, 4,
						checkHideRead, 8,
						labelFilter, 4,
						filterName, filterClose
					);

					if(i == 0) {
						checkAllBinaries.Left += Width - filterClose.Right - 4;
					}
				}
				theToolbar.Width = theToolbar.GetPreferredWidth();
			}
		}

	}
}
