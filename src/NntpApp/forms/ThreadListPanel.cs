/*
 * Lists the Garnefen items of one newsgroup from the spool's group summary in a sortable table,
 * filtered by a search box and the "only new" and "only files" checkboxes, and offers download,
 * view, NZB and state actions on the selection. ShowThreads switches group, restores that group's
 * sort and filters from AppConfig and calls FillThreads, which rebuilds the table through
 * ThreadUtilWindows.RunInMainThreadNoWait. AppEvents.ThreadUpdated and the filter controls also
 * call FillThreads. Selecting a row marks it seen and analyses its articles into threadInfo, which
 * the context menu, the double click and the open and single-download actions read. The header
 * download buttons follow SpoolMaintenance's current update task for the group.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using NntpApp.controls;
using NntpApp.controls.tablelayer;
using static NntpApp.controls.XTabControl;
using NntpApp.nntp;
using NntpApp.nntp.newzbin;
using NntpApp.task;
using NntpApp.util;

namespace NntpApp.forms
{
	public class ThreadListPanel : UserControl, TabSelectedListener
	{
		private static XResource resources = new XResource("Articles Tab: Garnefens");
		/// <summary>
		/// While false, SaveGroupSettings writes nothing. LoadGroupSettings clears it so that
		/// checkbox changes it makes do not write back. It starts false and becomes true after the
		/// first LoadGroupSettings call that gets past its null check.
		/// </summary>
		private bool _saveGroupSettings;
		/// <summary>
		/// Analysis of the first selected thread's articles. It is null until a row is selected and
		/// is reset on each group change. Double click, the context menu, DoOpenFile and
		/// miDownloadSingle_Click all return early while it is null.
		/// </summary>
		private ThreadAnalyser threadInfo;
		/// <summary>
		/// Column key of the current sort, compared by Sort against "date", "size", "count",
		/// "title" and "status". Together with sortDown it is persisted per group.
		/// </summary>
		private string sort;
		private bool sortDown;
		private DelayedTask updateButtons;
		private string groupName;
		private XToolbarItem bMoreHeaders;
		private XToolbarItem bAllHeaders;
		private XToolbarItem bCancelHeaders;
		private XToolbarItem bPost;
		private string strUpdated;
		private string strSeen;
		private string strWatched;
		private string strIgnored;
		private string strNew;
		private string strFinished;
		private string strWaiting;
		public event ThreadSelectedHandler ThreadSelected;
		/// <summary>
		/// Message IDs of threads seen as not-Seen since the current group was shown. FillThreads
		/// keeps them under "only new" after they turn Seen. It is cleared on a group change, by
		/// FillThreads(true) and by miMarkRead_Click.
		/// </summary>
		Map<string, bool> newThreads = new Map<string, bool>();
		
		public ThreadListPanel()
		{
			InitializeComponent();
			InitTable();
			InitToolbar();

			// Any thread update rebuilds the list without changing group, so the selection is
			// restored rather than cleared.
			AppEvents.ThreadUpdated += new ThreadUpdatedHandler(AppEvents_ThreadUpdated);

			// Sticky checkboxes don't work, we don't want them
			chkOnlyNew.Checked = false;
			chkOnlyFiles.Checked = true;

			myHeaderDownloadChanged = new HeaderDownloadChangedHandler(
				onHeaderDownloadChanged);
			AppEvents.HeaderDownloadChanged += myHeaderDownloadChanged;
			// The HeaderDownloadChanged handler only calls updateButtons.Run(). The button refresh
			// itself is _onHeaderDownloadChanged, handed over here together with 300.
			updateButtons = new DelayedTask(300,
				new ThreadStart(_onHeaderDownloadChanged));
			// groupName is still null here, so _onHeaderDownloadChanged changes nothing, and the
			// header buttons stay disabled as InitToolbar left them until a group is shown.
			onHeaderDownloadChanged();
			strFinished = resources["status_finished"];
			strNew = resources["status_new"];
			strIgnored = resources["status_ignored"];
			strWatched = resources["status_watched"];
			strSeen = resources["status_seen"];
			strUpdated = resources["status_updated"];
			strWaiting = resources["status_waiting"];

			WinUtil.Translate(resources, new Control[] { chkOnlyFiles, chkOnlyNew, label1 });
			WinUtil.Translate(resources, miDownloadAll, "miDownloadAll");
			WinUtil.Translate(resources, miDownloadSingle, "miDownloadSingle");
			WinUtil.Translate(resources, miOpen, "miOpen");
			WinUtil.Translate(resources, miViewDiscussion, "miViewDiscussion");
			WinUtil.Translate(resources, miSlideshow, "miSlideshow");
			WinUtil.Translate(resources, miNewTab, "miNewTab");
			WinUtil.Translate(resources, miCreateNzb, "miCreateNzb");
			WinUtil.Translate(resources, miWatchThread, "miWatchThread");
			WinUtil.Translate(resources, miIgnoreThread, "miIgnoreThread");
			WinUtil.Translate(resources, miClearSeen, "miClearSeen");
			WinUtil.Translate(resources, miMarkRead, "miMarkRead");
			WinUtil.InitColors(this);
		}

		private void InitToolbar()
		{
			// All three header buttons start disabled; SetHeaderButton enables them once a group's
			// update task is known.
			this.bMoreHeaders = toolbar.AddItem("bHeaders", resources, resources["buttonHeaders"],
				Images.ScrollRefresh, new EventHandler(buttonHeaders_Click));
			this.bMoreHeaders.Enabled = false;
			this.bAllHeaders = toolbar.AddItem("bAllHeaders", resources, resources["buttonAllHeaders"],
				Images.Scroll, new EventHandler(buttonAllHeaders_Click));
			this.bAllHeaders.Enabled = false;
			this.bCancelHeaders = toolbar.AddItem("bCancel", resources, resources["button_cancel"],
				Images.Delete, new EventHandler(buttonCancelHeaders_Click));
			this.bCancelHeaders.Enabled = false;

			this.bPost = toolbar.AddItem("bPost", resources, resources["buttonPost"], Images.Notebook,
				new EventHandler(buttonPost_Click));
			this.bPost.BeginGroup = true;

			GraphicsUtil.InitDefaultToolbar(toolbar);
			toolbar.MarginLeft = 5;
		}

		private void InitTable()
		{
			Table<Garnefen>.Column col;
			col = table.AddColumn("icon", String.Empty, 20);
			col.AddImage(new Table<Garnefen>.GetImage(GetIcon), 20);
			col = table.AddDateColumn("date", resources["Date"], new Table<Garnefen>.GetText(getDate), 70);
			col = table.AddSizeColumn("size", "Size", new Table<Garnefen>.GetTextStyle(getSize), 55);
			col = table.AddCountColumn("count", "Num", new Table<Garnefen>.GetTextStyle(getCount), 30);
			col = table.AddColumn("status", "State", 65);
			col.AddTextStyle(new Table<Garnefen>.GetTextStyle(getStatus));
			col = table.AddColumn("title", "Title", 300);
			col.AddTextStyle(new Table<Garnefen>.GetTextStyle(getTitle));

			// Sort is set to date descending before LoadConfig, so these values hold unless the
			// stored table config changes them.
			table.AddLayerElement(new GarnefenLayerElement());

			sort = "date";
			sortDown = true;
			table.SetSort(sort, sortDown);

			table.Localize(resources);
			table.LoadConfig("ThreadListPanel");
		}

		private Image GetIcon(Garnefen fg)
		{
			XImage icon = NntpUtil.GetThreadIcon(fg, false, true);
			return Images.Get(icon);
		}

		private XTextStyle getTitle(Garnefen thread)
		{
			XTextStyle ts = new XTextStyle(thread.NiceTitle);
			ViewState state = thread.GetState();
			// The title color encodes the view state: dim gray for seen, dark blue for watched,
			// dark red for ignored. Any other state keeps the default color.
			if (state == ViewState.Seen)
				ts.Color = XColor.DimGray;
			else
				if (state == ViewState.Watched)
					ts.Color = XColor.DarkBlue;
			else
				if (state == ViewState.Ignored)
					ts.Color = XColor.DarkRed;
			return ts;
		}

		private XTextStyle getCount(Garnefen fg)
		{
			int cnt = fg.CountFiles;
			XTextStyle ts = new XTextStyle(cnt.ToString());
			ts.Align = 0;
			// Threads with zero or one file show their count in gray.
			if (cnt <= 1)
			    ts.Color = XColor.DimGray;
			return ts;
		}

		private XTextStyle getSize(Garnefen fg)
		{
			return NntpUtil.FormatSizeStyle(fg.Size);
		}

		private XTextStyle getStatus(Garnefen fg)
		{
			XTextStyle ts = new XTextStyle();
			// An entry in DownloadProgress takes priority, and the view state is shown only when
			// the thread has none. SortIndex orders the status column ascending: watched -100,
			// finished 100, downloading 200 to 300, waiting 300, new 400, updated 500, seen 600,
			// ignored 1000.
			DownloadProgress.ProgressEntry pe = DownloadProgress.GetEntry(fg.MessageID);
			if (pe == null)
			{
				ViewState vs = fg.GetState();
				if (vs == ViewState.Updated)
				{
					ts.Text = strUpdated;
					ts.SortIndex = 500;
				}			
				else
				    if (vs == ViewState.Seen)
				    {
				    	ts.Text = strSeen;
				    	ts.SortIndex = 600;
				    }
				else
				    if (vs == ViewState.Watched)
				    {
				    	ts.Text = strWatched;
				    	ts.SortIndex = -100;
				    }
				else
				    if (vs == ViewState.Ignored)
				    {
				    	ts.Text = strIgnored;
				    	ts.SortIndex = 1000;
				    }
				else
				{
					ts.Text = strNew;
					ts.SortIndex = 400;
				}
			}
			else
				if (pe.IsFinished)
				{
					ts.Text = strFinished;
					ts.SortIndex = 100;
				}
			else
				if (!pe.IsActive || pe.Percent < 0)
			{
				ts.Text = strWaiting;
				ts.SortIndex = 300;
			}
				else
				{
					ts.Text = pe.Percent + "%";
					// Higher progress sorts earlier. For example, 80% gives 200 + 20 = 220, 30%
					// gives 270, and 100% gives 200.
					ts.SortIndex = 200 + (100 - pe.Percent);
				}

			return ts;
		}

		private string getDate(Garnefen fg)
		{
			return NntpUtil.FormatDate(fg.LastDate);
		}

		public void ShowThreads(Newsgroup group)
		{
			if (group == null)
				return;
			// Showing the group already shown does nothing. After Clear, groupName is empty, so
			// any group is loaded again.
			if (groupName != null && groupName == group.Name)
				return;

			ThreadUtilWindows.RunInMainThreadNoWait(this,
				() => {
					SpoolMaintenance.CheckUpdate(group.Name, false);
					onHeaderDownloadChanged();

					// groupName must be set before LoadGroupSettings, which builds its config keys
					// from it and returns false while it is null.
					groupName = group.Name;
					find.Enabled = true;
					find.Text = String.Empty;
					table.Items = new List<Garnefen>();
					table.ScrollTo(0);
					threadInfo = null;

					// Without a saved sort for this group, "only new" is switched off and "only
					// files" follows NewsgroupFilter.AllBinaries for the group. Either path can
					// fire the checkbox handlers, which also refill and save.
					if (!LoadGroupSettings())
					{
						chkOnlyNew.Checked = false;
						chkOnlyFiles.Checked = NewsgroupFilter.AllBinaries.Filter(group, true);
					}

					FillThreads(true);

					// A null thread tells listeners that a group is selected without any thread.
					if (ThreadSelected != null)
						ThreadSelected(group.Name, null);
				});
		}

		public void Clear()
		{
			groupName = String.Empty;
			table.Items.Clear();
			table.ItemsUpdated();
		}

		public void FillThreads(bool changedGroup)
		{
			ThreadUtilWindows.RunInMainThreadNoWait(this,
				() => {
				// Clear sets groupName to an empty string, so a pending or later refill does
				// nothing until ShowThreads runs again.
				if (StringUtil.IsEmpty(groupName))
					return;

				StringSearch searcher = null;
				string text = find.Text.ToLower();
				if (StringUtil.IsNotEmpty(text))
					searcher = StringSearch.Parse(text);

				// The selected item is read before the list is cleared so that a refill without a
				// group change can select it again.
				Garnefen selected = table.GetSelectedItem();
				GroupSummary summary = SpoolFile.Instance.LoadGroupSummary(groupName, false);

				table.SuspendLayout();
				table.Items.Clear();
				List<Garnefen> threads = summary.Threads;
				if (changedGroup)
					newThreads.Clear();

				bool onlyNew = chkOnlyNew.Checked;
				bool onlyFiles = chkOnlyFiles.Checked;
				// A search ignores "only new", which is why find_TextChanged disables that
				// checkbox while text is entered.
				if (searcher != null)
					onlyNew = false;
				foreach (Garnefen thread in threads)
				{
					if (searcher != null && !searcher.Search(thread.Title))
						continue;

					ViewState state = thread.GetState();
					// For example, a thread selected once turns Seen but stays listed under "only
					// new" because its ID was put in newThreads while it was new. A thread that is
					// being downloaded also stays.
					bool wasNew = (state != ViewState.Seen);
					if (!wasNew && DownloadProgress.GetEntry(thread.MessageID) != null)
						// Item is currently being downloaded
						wasNew = true;
					if (!wasNew && newThreads.ContainsKey(thread.MessageID))
						// Was new once, keep it in list
						wasNew = true;
					else if (wasNew && !newThreads.ContainsKey(thread.MessageID))
						newThreads[thread.MessageID] = true;

					// Ignored threads never count as new, even when a download entry or newThreads
					// would keep them.
					if (state == ViewState.Ignored)
						wasNew = false;

					if (onlyNew && !wasNew)
						continue;

					if (onlyFiles)
						if (!IsThreadFiles(thread))
							continue;

					table.Items.Add(thread);
				}

				Sort();

				if (changedGroup)
				{
					// On a group change nothing is selected or focused. Otherwise the old
					// selection is looked up again, and -1 is passed when it was filtered out or
					// nothing was selected.
					table.SetNoFocus();
					table.SetNoSelection();
				}
				else
				{
					int index = -1;
					if (selected != null)
						index = table.Items.IndexOf(selected);
					table.SetSelectedIndex(index);
				}

				table.ResumeLayout();
				table.Refresh();
			});
		}

		private bool IsThreadFiles(Garnefen thread)
		{
			if (thread.CountFiles == 0)
				return false;
			// A garnefen counts as files only with at least one file and a total size of at least
			// 1,000,000.
			return thread.Size >= 1000000;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				// The handler is kept in a field so that it can be removed here. ThreadUpdated is
				// subscribed in the constructor and is removed here too.
				AppEvents.HeaderDownloadChanged -= myHeaderDownloadChanged;
				AppEvents.ThreadUpdated -= new ThreadUpdatedHandler(AppEvents_ThreadUpdated);
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Designer
		private System.ComponentModel.Container components = null;
		private NntpApp.controls.TableGarnefen table;
		private System.Windows.Forms.CheckBox chkOnlyNew;
		private System.Windows.Forms.ContextMenu contextMenu;
		private System.Windows.Forms.MenuItem miOpen;
		private System.Windows.Forms.MenuItem miDownloadAll;
		private System.Windows.Forms.MenuItem miViewDiscussion;
		private System.Windows.Forms.MenuItem miSlideshow;
		private System.Windows.Forms.MenuItem miDownloadSingle;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem miMarkRead;
		private System.Windows.Forms.MenuItem miCreateNzb;
		private System.Windows.Forms.MenuItem miWatchThread;
		private System.Windows.Forms.MenuItem miIgnoreThread;
		private System.Windows.Forms.MenuItem miNewTab;
		private System.Windows.Forms.TextBox find;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckBox chkOnlyFiles;
		private NntpApp.controls.CloseButton resetSearchButton;
		private NntpApp.controls.XToolbar toolbar;
		private System.Windows.Forms.MenuItem miClearSeen;
		private HeaderDownloadChangedHandler myHeaderDownloadChanged;
		private Timer<NntpApp.nntp.Garnefen> garnefenTimer;

		private void InitializeComponent()
		{
			this.chkOnlyNew = new System.Windows.Forms.CheckBox();
			this.table = new NntpApp.controls.TableGarnefen();
			this.contextMenu = new System.Windows.Forms.ContextMenu();
			this.miDownloadAll = new System.Windows.Forms.MenuItem();
			this.miDownloadSingle = new System.Windows.Forms.MenuItem();
			this.miOpen = new System.Windows.Forms.MenuItem();
			this.miViewDiscussion = new System.Windows.Forms.MenuItem();
			this.miSlideshow = new System.Windows.Forms.MenuItem();
			this.miNewTab = new System.Windows.Forms.MenuItem();
			this.miCreateNzb = new System.Windows.Forms.MenuItem();
			this.miWatchThread = new System.Windows.Forms.MenuItem();
			this.miIgnoreThread = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.miClearSeen = new System.Windows.Forms.MenuItem();
			this.miMarkRead = new System.Windows.Forms.MenuItem();
			this.find = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.chkOnlyFiles = new System.Windows.Forms.CheckBox();
			this.resetSearchButton = new NntpApp.controls.CloseButton();
			this.toolbar = new NntpApp.controls.XToolbar();
			this.SuspendLayout();
			// 
			// chkOnlyNew
			// 
			this.chkOnlyNew.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			this.chkOnlyNew.Checked = true;
			this.chkOnlyNew.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkOnlyNew.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkOnlyNew.ForeColor = System.Drawing.SystemColors.ControlText;
			this.chkOnlyNew.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.chkOnlyNew.Location = new System.Drawing.Point(572, 6);
			this.chkOnlyNew.Name = "chkOnlyNew";
			this.chkOnlyNew.Size = new System.Drawing.Size(88, 24);
			this.chkOnlyNew.TabIndex = 9;
			this.chkOnlyNew.Text = "Nur neue";
			this.chkOnlyNew.CheckedChanged += new System.EventHandler(this.chkOnlyNew_CheckedChanged);
			// 
			// table
			// 
			this.table.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Top) 
				| System.Windows.Forms.AnchorStyles.Right) 
				| System.Windows.Forms.AnchorStyles.Bottom)));
			this.table.BackColor = System.Drawing.SystemColors.Control;
			this.table.CanChangeSelection = true;
			this.table.ContextMenu = this.contextMenu;
			this.table.Font = new System.Drawing.Font("Arial", 8.25F);
			this.table.HeaderHeight = 18;
			this.table.ItemHeight = 16;
			this.table.Location = new System.Drawing.Point(0, 33);
			this.table.Name = "table";
			this.table.ScrollBarAlwaysVisible = true;
			this.table.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.table.Size = new System.Drawing.Size(848, 279);
			this.table.TabIndex = 4;
			this.table.SelectionChanged += new NntpApp.controls.Table<NntpApp.nntp.Garnefen>.SelectionChangedHandler(this.table_SelectionChanged);
			this.table.Sort += new NntpApp.controls.Table<NntpApp.nntp.Garnefen>.SortEventHandler(this.table_Sort);
			this.table.DoubleClickItem += new NntpApp.controls.Table<NntpApp.nntp.Garnefen>.ClickItemHandler(this.table_DoubleClickItem);
			// 
			// contextMenu
			// 
			this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						this.miDownloadAll,
																						this.miDownloadSingle,
																						this.miOpen,
																						this.miViewDiscussion,
																						this.miSlideshow,
																						this.miNewTab,
																						this.miCreateNzb,
																						this.miWatchThread,
																						this.miIgnoreThread,
																						this.menuItem1,
																						this.miClearSeen,
																						this.miMarkRead});
			this.contextMenu.Popup += new System.EventHandler(this.contextMenu_Popup);
			// 
			// miDownloadAll
			// 
			this.miDownloadAll.Index = 0;
			this.miDownloadAll.Shortcut = System.Windows.Forms.Shortcut.CtrlD;
			this.miDownloadAll.Text = "Alle Downloaden";
			this.miDownloadAll.Click += new System.EventHandler(this.miDownloadAll_Click);
			// 
			// miDownloadSingle
			// 
			this.miDownloadSingle.Index = 1;
			this.miDownloadSingle.Shortcut = System.Windows.Forms.Shortcut.CtrlD;
			this.miDownloadSingle.Text = "Downloaden";
			this.miDownloadSingle.Click += new System.EventHandler(this.miDownloadSingle_Click);
			// 
			// miOpen
			// 
			this.miOpen.Index = 2;
			this.miOpen.Text = "Datei öffnen";
			this.miOpen.Click += new System.EventHandler(this.miOpen_Click);
			// 
			// miViewDiscussion
			// 
			this.miViewDiscussion.Index = 3;
			this.miViewDiscussion.Text = "Diskussion zeigen";
			this.miViewDiscussion.Click += new System.EventHandler(this.miViewDiscussion_Click);
			// 
			// miSlideshow
			// 
			this.miSlideshow.Index = 4;
			this.miSlideshow.Text = "Diashow";
			this.miSlideshow.Click += new System.EventHandler(this.miSlideshow_Click);
			// 
			// miNewTab
			// 
			this.miNewTab.Index = 5;
			this.miNewTab.Text = "In neuen Tab öffnen";
			this.miNewTab.Click += new System.EventHandler(this.miNewTab_Click);
			// 
			// miCreateNzb
			// 
			this.miCreateNzb.Index = 6;
			this.miCreateNzb.Text = "NZB Datei erstellen";
			this.miCreateNzb.Click += new System.EventHandler(this.miCreateNzb_Click);
			// 
			// miWatchThread
			// 
			this.miWatchThread.Index = 7;
			this.miWatchThread.Text = "Dateigruppe beobachten";
			this.miWatchThread.Click += new System.EventHandler(this.miWatchThread_Click);
			// 
			// miIgnoreThread
			// 
			this.miIgnoreThread.Index = 8;
			this.miIgnoreThread.Text = "Dateigruppe ignorieren";
			this.miIgnoreThread.Click += new System.EventHandler(this.miIgnoreThread_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 9;
			this.menuItem1.Text = "-";
			// 
			// miClearSeen
			// 
			this.miClearSeen.Index = 10;
			this.miClearSeen.Text = "Gesehene ausblenden";
			this.miClearSeen.Click += new System.EventHandler(this.miClearSeen_Click);
			// 
			// miMarkRead
			// 
			this.miMarkRead.Index = 11;
			this.miMarkRead.Text = "Als gelesen markieren";
			this.miMarkRead.Click += new System.EventHandler(this.miMarkRead_Click);
			// 
			// find
			// 
			this.find.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			this.find.Enabled = false;
			this.find.Location = new System.Drawing.Point(696, 6);
			this.find.Name = "find";
			this.find.Size = new System.Drawing.Size(124, 20);
			this.find.TabIndex = 12;
			this.find.TextChanged += new System.EventHandler(this.find_TextChanged);
			// 
			// label1
			// 
			this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			this.label1.ForeColor = System.Drawing.SystemColors.ControlText;
			this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label1.Location = new System.Drawing.Point(644, 6);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(48, 23);
			this.label1.TabIndex = 13;
			this.label1.Text = "Suche:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// chkOnlyFiles
			// 
			this.chkOnlyFiles.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			this.chkOnlyFiles.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.chkOnlyFiles.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.chkOnlyFiles.Location = new System.Drawing.Point(476, 6);
			this.chkOnlyFiles.Name = "chkOnlyFiles";
			this.chkOnlyFiles.Size = new System.Drawing.Size(88, 24);
			this.chkOnlyFiles.TabIndex = 14;
			this.chkOnlyFiles.Text = "Nur Dateien";
			this.chkOnlyFiles.CheckedChanged += new System.EventHandler(this.chkOnlyFiles_CheckedChanged);
			// 
			// resetSearchButton
			// 
			this.resetSearchButton.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right));
			this.resetSearchButton.Location = new System.Drawing.Point(824, 9);
			this.resetSearchButton.Name = "resetSearchButton";
			this.resetSearchButton.Size = new System.Drawing.Size(16, 16);
			this.resetSearchButton.TabIndex = 17;
			this.resetSearchButton.Visible = false;
			this.resetSearchButton.ButtonClicked += new System.EventHandler(this.resetSearchButton_ButtonClicked);
			// 
			// toolbar
			// 
			this.toolbar.BoundsSpacing = 2;
			this.toolbar.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.toolbar.ItemSpacing = 10;
			this.toolbar.Location = new System.Drawing.Point(0, 0);
			this.toolbar.MarginBottom = 5;
			this.toolbar.MarginLeft = 10;
			this.toolbar.MarginRight = 10;
			this.toolbar.MarginTop = 5;
			this.toolbar.Name = "toolbar";
			this.toolbar.Size = new System.Drawing.Size(449, 34);
			this.toolbar.TabIndex = 18;
			// 
			// ThreadListPanel
			// 
			this.Controls.Add(this.table);
			this.Controls.Add(this.toolbar);
			this.Controls.Add(this.resetSearchButton);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.find);
			this.Controls.Add(this.chkOnlyNew);
			this.Controls.Add(this.chkOnlyFiles);
			this.Name = "ThreadListPanel";
			this.Size = new System.Drawing.Size(848, 312);
			this.Load += new System.EventHandler(this.ThreadListPanel_Load);
			this.Resize += new System.EventHandler(this.ThreadList_Layout);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		private void find_TextChanged(object sender, EventArgs e)
		{
			// The reset button shows only while there is search text, and "only new" is disabled
			// then because FillThreads ignores it during a search.
			bool visible = StringUtil.IsNotEmpty(find.Text);
			resetSearchButton.Visible = visible;
			chkOnlyNew.Enabled = !visible;

			if (groupName != null)
			{
				table.ScrollTo(0);
				FillThreads(true);
			}
		}

		private void table_SelectionChanged(List<Garnefen> selected)
		{
			// Only the first selected thread is analysed. Multi-selection actions that read
			// threadInfo therefore use the first thread's analysis.
			if (selected.Count == 0)
				return;

			// check only first for analysis.
			Garnefen thread = selected[0];

			// Unseen and Updated threads become Seen on selection. Watched and Ignored keep their
			// state, so selecting does not undo a watch or an ignore.
			ViewState state = thread.GetState();
			if (state != ViewState.Watched && state != ViewState.Seen && state != ViewState.Ignored)
				thread.SetSeen();
		
			if (ThreadSelected != null)
				ThreadSelected(groupName, thread);

			List<Article> articles = SpoolFile.Instance.GetThreadArticles(groupName, thread);
			threadInfo = new ThreadAnalyser();
			threadInfo.Analyse(articles);
		}

		private void ThreadList_Layout(object sender, EventArgs e)
		{
			// Controls are hidden when the narrowed panel would push them over the toolbar or past
			// the left edge. Mono moves no hidden control by its anchors: a hidden "only files" is
			// put back beside "only new" first.
			if (!chkOnlyFiles.Visible) chkOnlyFiles.Left = chkOnlyNew.Left - 4 - chkOnlyFiles.Width;
			// A checkbox is shown only while its left edge lies to the right of the toolbar's
			// right edge.
			chkOnlyFiles.Visible = toolbar.Right < chkOnlyFiles.Left;
			chkOnlyNew.Visible = toolbar.Right < chkOnlyNew.Left;
			label1.Visible = (label1.Left > 0);
			find.Visible = (find.Left > 0);
		}

		private void table_DoubleClickItem(Garnefen fg, int index, string column)
		{
			// The clicked item and column are not used. The action comes from the analysis made
			// when the selection changed, so a double click before any selection does nothing.
			if (threadInfo == null)
				return;

			switch (threadInfo.SuggestedAction)
			{
				case ThreadAnalyser.Action.Discussion:
					DoViewDiscussion();
					break;
				case ThreadAnalyser.Action.OpenFile:
					DoOpenFile();
					break;
				case ThreadAnalyser.Action.None:
					break;
				case ThreadAnalyser.Action.Slideshow:
					DoShowSlideshow();
					break;
			}
		}

		private void table_Sort(List<Garnefen> list, string column, bool down)
		{
			sort  = column;
			sortDown = down;
			Sort();
			SaveGroupSettings();
		}
		
		private void Sort()
		{
			if (sort == null)
				return;
			List<Garnefen> list = table.Items;
			bool down = true;

			// Each comparer sorts in one direction, and the list is reversed when sortDown equals
			// that column's down flag. For example, date with sortDown true is reversed, while
			// title with sortDown true is not, because down is false for title and status. Any
			// other column name leaves the table's current order.
			if (sort == "date")
				list.Sort(new Garnefen.SortLastDate());
			if (sort == "size")
				list.Sort(new Garnefen.SortSize());
			if (sort == "count")
				list.Sort(new Garnefen.SortCount());
			if (sort == "title")
			{
				list.Sort(new Garnefen.SortNiceTitle());
				down = false;
			}
			if (sort == "status")
			{
				list.Sort(new SortStatus<Garnefen>(getStatus));
				down = false;
			}

			if (!(sortDown ^ down))
				list.Reverse();
		}
		
		private void chkOnlyNew_CheckedChanged(object sender, System.EventArgs e)
		{
			table.ScrollTo(0);
			FillThreads(true);
			SaveGroupSettings();
		}

		private void contextMenu_Popup(object sender, System.EventArgs e)
		{
			if (threadInfo == null)
				return;

			List<Garnefen> items = table.GetSelectedItems();
			bool hasOneItem = (items.Count == 1);

			Garnefen thread = GetThread();
			// "Download all" shows for a single thread whose analysis allows a list download, and
			// always when two or more rows are selected. Slideshow also relies on the first
			// thread's analysis even with several rows.
			miDownloadAll.Visible = hasOneItem && threadInfo.DownloadListEnabled || items.Count >= 2;
			miDownloadSingle.Visible = hasOneItem && threadInfo.DownloadSingleEnabled;
			miOpen.Visible = hasOneItem && threadInfo.DownloadSingleEnabled;
			miSlideshow.Visible = items.Count >= 1 && threadInfo.SlideshowEnabled;
			miViewDiscussion.Visible = hasOneItem && threadInfo.DiscussionEnabled;
			miCreateNzb.Visible = hasOneItem && (threadInfo.DownloadSingleEnabled || threadInfo.DownloadListEnabled);
			// Watch and ignore are offered only for a single selection, with the check mark
			// showing whether that thread already has that state.
			if (thread != null)
			{
				miWatchThread.Visible = hasOneItem;
				miWatchThread.Checked = thread.GetState() == ViewState.Watched;
			}
			else
				miWatchThread.Visible = false;
			if (thread != null)
			{
				miIgnoreThread.Visible = hasOneItem;
				miIgnoreThread.Checked = thread.GetState() == ViewState.Ignored;
			}
			else
				miIgnoreThread.Visible = false;
		}

		/// <summary>
		/// Open the Discussion view of these articles
		/// </summary>
		private void miViewDiscussion_Click(object sender, EventArgs e)
		{
			DoViewDiscussion();
		}

		private void miSlideshow_Click(object sender, EventArgs e)
		{
			DoShowSlideshow();
		}

		private List<Article> GetCurrentArticles() 
		{
			// Articles of all selected threads are joined in selection order. The result is null
			// instead of empty when none are found, and every caller checks for null.
			List<Article> articles = new List<Article>();
			foreach (Garnefen fg in table.GetSelectedItems())
			{
				List<Article> part = SpoolFile.Instance.GetThreadArticles(groupName, fg);
				if (part != null)
					articles.AddRange(part);
			}
			if (articles.Count == 0)
				return null;

			return articles;
		}

		/// <summary>
		/// Open the Discussion view of these articles
		/// </summary>
		private void DoViewDiscussion()
		{
			List<Article> articles = GetCurrentArticles();
			if (articles == null)
				return;

			TaskViewDiscussion task = new TaskViewDiscussion(groupName, articles);
			// The discussion task is queued only when the articles contain text messages.
			if (task.ExistTextMessages())
				TaskManager.Instance.AddTask(task);
		}

		/// <summary>
		/// Start a slideshow
		/// </summary>
		private void DoShowSlideshow()
		{
			List<Article> articles = GetCurrentArticles();
			if (articles != null && articles.Count >= 1)
			{
				IImageViewer viewer = PlatformSpecific.Instance.GetImageViewer();
				viewer.ImageList.Newsgroup = groupName;
				viewer.ImageList.AddArticles(articles);
				viewer.StartSlideshow();
			}
		}

		private string GetThreadID()
		{
			Garnefen thread = table.GetSelectedItem();
			return (thread == null) ? null : thread.MessageID;
		}

		private Garnefen GetThread()
		{
			return table.GetSelectedItem();
		}

		/// <summary>
		/// Download and open the selected file
		/// </summary>
		private void miOpen_Click(object sender, System.EventArgs e)
		{
			DoOpenFile();
		}

		private void DoOpenFile()
		{
			// Make sure we have analized the articles
			if (threadInfo == null || threadInfo.DownloadFile == null)
				return;

			// The file chosen by the analysis of the first selected row is opened, with GetThread
			// giving the selected item.
			TaskDownloadOpen tdo = new TaskDownloadOpen(groupName, GetThread(), threadInfo.DownloadFile);
			TaskManager.Instance.AddTask(tdo);
		}

		private void AppEvents_ThreadUpdated(string threadID)
		{
			FillThreads(false);
		}

		private void miDownloadAll_Click(object sender, System.EventArgs e)
		{
			List<Article> articles = GetCurrentArticles();
			if (articles == null)
				return;

			// Articles already requested or downloaded, and incomplete ones, are left out. The
			// list may end up empty, and the task is still created and run for the selected
			// thread.
			List<Article> complete = new List<Article>();
			foreach (Article article in articles)
			{
				if (article.IsRequested || article.IsDownloaded)
					continue;
				
				if (!article.IsComplete())
					continue;
				
				complete.Add(article);
			}
			Garnefen thread = GetThread();
			if (thread != null)
			{
				// Start a background download task
				new TaskDownload(groupName, thread.MessageID, thread.Title, complete, true).Run();
			}
		}

		/// <summary>
		/// Download based on the item selected in the listview
		/// </summary>
		private void miDownloadSingle_Click(object sender, System.EventArgs e)
		{
			// Make sure we have analized the articles
			if (threadInfo == null || threadInfo.DownloadFile == null)
				return;

			Garnefen thread = GetThread();
			if (thread != null)
			{
				TaskDownload td = new TaskDownload(groupName, thread.MessageID, thread.Title, threadInfo.DownloadFile);
				td.Start();
			}
		}

		private void miMarkRead_Click(object sender, System.EventArgs e)
		{
			foreach (Garnefen thread in table.Items)
			{
				ViewState state = thread.GetState();
				// Only the rows currently in the table are marked, so threads hidden by the
				// filters or the search keep their state.
				if (state != ViewState.Unseen && state != ViewState.Updated)
					continue;
				thread.SetSeen();
			}

			// Clearing newThreads stops the marked threads from being kept under "only new".
			newThreads.Clear();
			FillThreads(false);
		}

		private void DownloadProgress_Progress(DownloadProgress.ProgressEntry entry)
		{
			if (entry.groupName == groupName)
				table.Refresh();
		}

		private void miCreateNzb_Click(object sender, System.EventArgs e)
		{
			Garnefen fg = GetThread();
			if (fg == null)
				return;

			List<Article> articles = GetCurrentArticles();
			if (articles == null)
				return;

			List<NewzbinFile.NFile> files = new List<NewzbinFile.NFile>();
			foreach (Article article in articles)
			{
				// Articles that NntpUtil.IsMaybeTextMessage accepts are left out of the NZB; every
				// other article of the selection becomes one file entry.
				if (NntpUtil.IsMaybeTextMessage(article))
					continue;

				files.Add(NewzbinUtil.Convert(article, groupName));
			}
			
			AppCommandsWindows.Instance.CreateNZB(this, files, fg.Title);
		}

		private void miWatchThread_Click(object sender, System.EventArgs e)
		{
			ToggleState(ViewState.Watched);
		}

		private void miIgnoreThread_Click(object sender, System.EventArgs e)
		{
			ToggleState(ViewState.Ignored);
		}

		private void ToggleState(ViewState state)
		{
			Garnefen fg = GetThread();
			if (fg == null)
				return;
			// Choosing the state the thread already has sets it back to Seen, and choosing the
			// other one replaces it. For example, an ignored thread set to watch becomes Watched.
			// Only a repaint follows, so the row is not filtered again until the next refill.
			bool wasState = (fg.GetState() == state);
			fg.SetState(wasState ? ViewState.Seen : state);
			table.Refresh();
		}

		private void miClearSeen_Click(object sender, System.EventArgs e)
		{
			// Setting the checkbox fires its handler when it was off. FillThreads(true) then
			// clears newThreads, so threads kept only because they were once new drop out.
			chkOnlyNew.Checked = true;
			FillThreads(true);
		}

		private void miNewTab_Click(object sender, System.EventArgs e)
		{
			Garnefen fg = GetThread();
			if (fg == null)
				return;
			bool isNew;
			AppCommandsWindows.Instance.ShowThreadFiles(groupName, fg, fg.Title, GarnefenView.DOWNLOAD, out isNew);
		}

#region Buttons Over Table
		void onHeaderDownloadChanged()
		{
			updateButtons.Run();
		}

		void _onHeaderDownloadChanged()
		{
			// Nothing changes before a group is shown.
			if (groupName != null)
				SetHeaderButton(SpoolMaintenance.GetCurrentUpdateTask(groupName));
		}

		void SetHeaderButton(HeaderUpdateCommand cmd)
		{
			ThreadUtilWindows.RunInMainThreadNoWait(this,
				() => {
					// IDLE allows starting a header download and disables cancel, and FILL,
					// MISSING and INIT do the opposite. Any other command leaves all three buttons
					// as they are and only repaints the toolbar.
					if (cmd == HeaderUpdateCommand.IDLE)
					{
						this.bAllHeaders.Enabled = true;
						this.bMoreHeaders.Enabled = true;
						this.bCancelHeaders.Enabled = false;
					}
					else if (cmd == HeaderUpdateCommand.FILL ||
						cmd == HeaderUpdateCommand.MISSING ||
						cmd == HeaderUpdateCommand.INIT)
						
					{
						this.bAllHeaders.Enabled = false;
						this.bMoreHeaders.Enabled = false;
						this.bCancelHeaders.Enabled = true;
					}
					this.toolbar.Refresh();
				});
		}

		private void buttonHeaders_Click(object sender, System.EventArgs e)
		{
			if (groupName != null)
			{
				SpoolMaintenance.DownloadMoreHeaders(groupName);
				// The buttons are switched at once to the running state, then
				// onHeaderDownloadChanged reads the real task state for the group.
				SetHeaderButton(HeaderUpdateCommand.MISSING);
				onHeaderDownloadChanged();
			}
		}

		private void buttonAllHeaders_Click(object sender, System.EventArgs e)
		{
			if (groupName != null)
			{
				SpoolMaintenance.DownloadAllHeaders(groupName);
				SetHeaderButton(HeaderUpdateCommand.FILL);
				onHeaderDownloadChanged();
			}
		}

		private void buttonCancelHeaders_Click(object sender, System.EventArgs e)
		{
			if (groupName != null)
			{
				// Cancel acts only while a task runs. The buttons are reset to idle before
				// CancelUpdate is called.
				if (SpoolMaintenance.GetCurrentUpdateTask(groupName) != HeaderUpdateCommand.IDLE)
				{
					SetHeaderButton(HeaderUpdateCommand.IDLE);
					SpoolMaintenance.CancelUpdate(groupName);
				}
			}
		}
#endregion

		private void buttonFindClear_Click(object sender, System.EventArgs e)
		{
			find.Text = String.Empty;
		}

		// TabSelectedListener
		public void TabSelected()
		{
			find.SelectAll();
			find.Focus();
		}

		private void chkOnlyFiles_CheckedChanged(object sender, System.EventArgs e)
		{
			table.ScrollTo(0);
			FillThreads(true);
			SaveGroupSettings();
		}

		private bool LoadGroupSettings()
		{
			if (groupName == null)
				return false;

			// The finally block turns saving back on on every path, including the early return
			// when no sort is stored.
			_saveGroupSettings = false;
			try
			{
				string sort = AppConfig.Instance.GetString(groupName + ":sort");
				if (StringUtil.IsEmpty(sort))
					return false;
				this.sort = sort;
				this.sortDown = AppConfig.Instance.GetBool(groupName + ":sortDown", true);
				this.table.SetSort(sort, sortDown);

				// Stored values default to "only files" on and "only new" off, and sortDown
				// defaults to true.
				chkOnlyFiles.Checked = AppConfig.Instance.GetBool(groupName + ":onlyFiles", true);
				chkOnlyNew.Checked = AppConfig.Instance.GetBool(groupName + ":onlyNew", false);
			}
			finally
			{
				_saveGroupSettings = true;
			}
			return true;
		}

		void SaveGroupSettings()
		{
			if (groupName == null)
				return;

			if (!_saveGroupSettings)
				return;

			// Settings are stored under keys made of the group name and a suffix, such as name +
			// ":sort", which LoadGroupSettings reads back.
			AppConfig.Instance.Set(this.groupName + ":sort", this.sort);
			AppConfig.Instance.SetBool(this.groupName + ":sortDown", this.sortDown);
			AppConfig.Instance.SetBool(this.groupName + ":onlyFiles", chkOnlyFiles.Checked);
			AppConfig.Instance.SetBool(this.groupName + ":onlyNew", chkOnlyNew.Checked);
		}

		private void buttonPost_Click(object sender, System.EventArgs e)
		{
			WriteMessageForm f = new WriteMessageForm(groupName, null, null);
			f.Show();
		}

		private void ThreadListPanel_Load(object sender, System.EventArgs e)
		{
			garnefenTimer = new Timer<Garnefen>(this, table);

			using (Graphics g = this.CreateGraphics())
			{
				// FixLayout gets the row's controls and gaps. After the first pass, chkOnlyFiles
				// moves right by the space left between resetSearchButton's right edge plus 4 and
				// the panel width, and the second pass runs with that start. For example, with a
				// width of 848 and a right edge of 800, the shift is 44.
				for (int pass = 0; pass < 2; pass++)
				{
					WinUtil.FixLayout(g, chkOnlyFiles, 4, chkOnlyNew, 8, label1, 4, find, resetSearchButton);

					if (pass == 0)
						chkOnlyFiles.Left += base.Width - resetSearchButton.Right - 4;
				}
				// The toolbar is narrowed to its preferred width, and ThreadList_Layout compares
				// the checkboxes against that edge.
				toolbar.Width = toolbar.GetPreferredWidth();
			}
			// the row and the toolbar have moved since the last resize: which of them show is decided anew
			ThreadList_Layout(this, EventArgs.Empty);
		}

		private void resetSearchButton_ButtonClicked(object sender, EventArgs e)
		{
			find.Text = String.Empty;
		}

		class SortStatus<T> : IComparer<T>
		{
			Table<T>.GetTextStyle getStatus;

			public SortStatus(Table<T>.GetTextStyle getStatus)
			{
				this.getStatus = getStatus;
			}

			public int Compare(T ox, T oy)
			{
				XTextStyle x = getStatus(ox);
				XTextStyle y = getStatus(oy);

				// Orders by the SortIndex set in getStatus, ascending, returning only -1, 0 or 1.
				// Both styles are recomputed on each comparison, so download progress is read at
				// the time of sorting.
				double index = x.SortIndex - y.SortIndex;
				if (index > 0)
					return 1;
				else if (index < 0)
					return -1;
				else
					return 0;
			}
		}
	}
}
