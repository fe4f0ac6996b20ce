using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

using NntpApp;
using NntpApp.controls;
using NntpApp.forms;
using NntpApp.nntp;
using NntpApp.nntp.config;
using NntpApp.nntp.server;
using NntpApp.util;

using System.Windows.Forms;


namespace NntpApp.nntp.watch
{
	/// <summary>
	/// Form to display watch results.
	/// </summary>
	public class WatchResultsForm : System.Windows.Forms.UserControl, IConfigTargetTab, XTabControl.TabSelectedListener
	{
        private delegate void AddWatchesHandler(List<WatchResult> watchResults);

        private delegate void ShowHandler(List<WatchResult> watchResults);

		private static XResource resources = new XResource("NntpApp.nntp.watch.WatchResultsForm");

		/// <summary>
		/// The one and only instance. Null if no instance.
		/// </summary>
		public static WatchResultsForm Instance = null;


		/// <summary>
		/// The watch.
		/// </summary>
		private Watch watchAll = null;

		/// <summary>
		/// Whether window initialized.
		/// </summary>
		private bool initialized = false;

		/// <summary>
		/// The value of the sortKey.
		/// </summary>
		private string sortKey = "anc";

		/// <summary>
		/// The value of the sortReverse.
		/// </summary>
		private bool sortReverse = true;

		/// <summary>
		/// The results of new watches. Or null.
		/// </summary>
		private List<WatchResult> newWatchResults = null;

		/// <summary>
		/// The results of all watches. Or null.
		/// </summary>
		private List<WatchResult> allWatchResults = null;

		/// <summary>
		/// The value of the newResults.
		/// </summary>
		private bool newResults = false;

		/// <summary>
		/// The table control.
		/// </summary>
		private TableWatchResult table = null;

		/// <summary>
		/// The check box.
		/// </summary>
		private System.Windows.Forms.CheckBox cbNew = null;

		/// <summary>
		/// The combo.
		/// </summary>
		private System.Windows.Forms.ComboBox cboWatch = null;

		/// <summary>
		/// The label.
		/// </summary>
        private System.Windows.Forms.Label label1 = null;

		/// <summary>
		/// The control.
		/// </summary>
		private ThreadContextControl threadContextControl1 = null;

		/// <summary>
		/// The label.
		/// </summary>
		private System.Windows.Forms.LinkLabel linkLabel1 = null;

		/// <summary>
		/// The bar.
		/// </summary>
		private ThreadButtonBar barThread = null;

        /// <summary>Required designer variable.</summary>
	    private System.ComponentModel.Container components = null;

		/// <summary>
		/// The selected items.
		/// </summary>
		private Set<long> watchIds = new Set<long>();


		/// <summary>
		/// Create form.
		/// </summary>
		public WatchResultsForm(List<WatchResult> watchResults, bool newResults)
		{
			this.newResults = newResults;

			// Required for Win Form Designer support.
			InitializeComponent();

			// Create.
			Init();

			// Add watches to drop-down.
			watchAll = new Watch();
			watchAll.Name = resources.GetString("All");
			cboWatch.Items.Add(watchAll);
			cboWatch.SelectedItem = watchAll;

			// Update list.
			if (newResults) {
				// The passed list seeds the cache for its mode, so GetWatchResults does not fetch
				// it again.
				newWatchResults = watchResults;
			} else {
				allWatchResults = watchResults;
			}
			// Setting Checked can raise CheckedChanged, and setting SelectedItem can raise
			// SelectedIndexChanged. Both handlers do nothing until initialized is true, so they
			// don't refetch or redisplay during construction.
			cbNew.Checked = newResults;
			table.SetSort(sortKey, sortReverse);

			// With no list given, the fetch runs in the background and fills the combo from there.
			// With a list, no fetch happens, so the combo is filled here.
			if (watchResults == null) {
				// Get watches in thread.
				ThreadUtil.StartThread("WatchResultsForm.GetWatchResults", new System.Threading.ThreadStart(GetWatchResultsInThread));
			} else {
				// The combo still shows the "All" entry here, so no watch filter is needed.
				Show(watchResults);
				AddWatches(watchResults);
			}

			// Initialized.
			initialized = true;

			// Handle events.
			Instance = this;

			// Context.
			threadContextControl1.SetSelectionSource(new ThreadContextControl.SelectionSource(GetSelectedThreads));
			// The hidden context control supplies its menu to the table and reads the selection
			// through GetSelectedThreads.
			table.ContextMenuStrip = threadContextControl1.ctxMenu;

			// Translate.
			WinUtil.Translate(resources, new Control[] {
				cbNew,
				label1,
				linkLabel1
			});

			// Colors.
			WinUtil.InitColors(this);
		}


		/// <summary>
		/// Get watch results in new thread.
		/// </summary>
		private void GetWatchResultsInThread()
		{
			WinUtil.SetBusy(this, true);
			try {
				List<WatchResult> watchResults = GetWatchResults(newResults);
				// Calling Invoke on a disposed control throws, so the result is dropped if the tab
				// has closed. Show checks again, because disposal can happen before the call runs.
				if (!IsDisposed) {
					Invoke(new ShowHandler(Show), new object[] { watchResults });
				}
			} catch (Exception ex) {
				// Errors on this thread are only logged. The busy state is cleared in finally
				// either way.
				AppLog.Log(ex);
			} finally {
				WinUtil.SetBusy(this, false);
			}
		}


		/// <summary>
		/// Display table watch results list.
		/// </summary>
		private void Show(List<WatchResult> watchResults)
		{
			if (IsDisposed) {
				return;
			}
			if (watchResults == null) {
				return;
			}
			// The results are for the initial mode. If the check box now shows the other mode,
			// UpdateDisplay has already filled the table.
			if (cbNew.Checked != newResults) {
				return;
			}

			// Filter list by watch.
			watchResults = FilterByWatch(watchResults, (Watch)cboWatch.SelectedItem);
			
			// Remove duplicates.
			watchResults = RemoveDuplicates(watchResults);

			// Sort.
			watchResults = SortList(watchResults, sortKey, sortReverse);

			// Show.
			table.Items = watchResults;
			table.Refresh();
		}


		/// <summary>
		/// Create table columns.
		/// </summary>
		private void Init()
		{
			TableWatchResult.Column c;

			// Getting new.
			c = table.AddColumn("ncczg", "", 20);
			c.MaxWidth = 20;
			c.CanSort = false;
			c.AddImage(new TableWatchResult.GetImage(GetThreadImage), 20);
			
			// Date.
			c = table.AddDateColumn("EgKgQWmZ9", "RDY6FfdN9", new TableWatchResult.GetText(GetDate), 70);

			// Query.
			c = table.AddColumn("VwtLPFmE2", "XgE1v4HuY", 75);
			c.AddText(new TableWatchResult.GetText(GetQuery));

			// Size.
			c = table.AddSizeColumn("lk8Z5nRWO", "lk8Z5nRWO", new TableWatchResult.GetTextStyle(GetSizeStyle), 55);

			// Count.
			c = table.AddCountColumn("YMR7xoQut", "YMR7xoQut", new TableWatchResult.GetTextStyle(GetCountStyle), 50);

			// Group.
			c = table.AddColumn("Groups", "Groups", 100);
			c.AddTextStyle(new TableWatchResult.GetTextStyle(GetGroupStyle));

			// Icon column.
			c = table.AddColumn("ZJBzQotaDfo", "", 16);
			c.AddImage(new TableWatchResult.GetImage(GetNfoImage), 16);
			c.CanResize = false;
			c.CanSort = false;
			
			// Name.
			c = table.AddColumn("Name", "Name", 800);
			c.AddTextStyle(new TableWatchResult.GetTextStyle(GetTitleStyle));
			
			// Localize.
			table.Localize(resources);
			table.LoadConfig("WatchResultsForm");
		}


		/// <summary>
		/// Get.
		/// </summary>
		private System.Drawing.Image GetThreadImage(WatchResult a)
		{
			return Images.Get(NntpUtil.GetThreadIcon(a.Thread, true, false));
		}


		/// <summary>
		/// Get.
		/// </summary>
		private string GetQuery(WatchResult a)
		{
			return a.Watch.QueryStr;
		}


		/// <summary>
		/// Get.
		/// </summary>
		private string GetDate(WatchResult a)
		{
			return NntpUtil.FormatDate(a.Thread.LastDate);
		}


		/// <summary>
		/// Get.
		/// </summary>
		private XTextStyle GetTitleStyle(WatchResult a)
		{
			return NntpUtil.GetThreadTitle(a.Thread);
		}


		/// <summary>
		/// Get.
		/// </summary>
		private XTextStyle GetCountStyle(WatchResult a)
		{
			return new XTextStyle(a.Thread.CountFiles.ToString());
		}


		/// <summary>
		/// Get.
		/// </summary>
		private XTextStyle GetGroupStyle(WatchResult a)
		{
			return GetNewsgroupStyle(a.Thread.Newsgroup);
		}


		/// <summary>
		/// Get.
		/// </summary>
		private XTextStyle GetSizeStyle(WatchResult a)
		{
			return NntpUtil.FormatSizeStyle(a.Thread.Size);
		}


		/// <summary>
		/// Get.
		/// </summary>
		private Image GetNfoImage(WatchResult a)
		{
			return a.Thread.IsNfo ? Images.InfoSmall : null;
		}


		/// <summary>
		/// Style newsgroup.
		/// </summary>
		private XTextStyle GetNewsgroupStyle(string a)
		{
			XTextStyle s = new XTextStyle(a);
			s.Shorten = TextShortenAlgorithm.Newsgroup;
			return s;
		}


		/// <summary>
		/// Get watch results from server.
		/// </summary>
		private List<WatchResult> GetWatchResults(bool a)
		{
			// New results.
			if (a && newWatchResults != null) {
				return newWatchResults;
			}

			// All results.
			if (!a && allWatchResults != null) {
				return allWatchResults;
			}

			// Get results.
			List<WatchResult> outList;
			try {
				List<WatchResult> list = new List<WatchResult>();
				using (RpcClient cl = new RpcClient()) {
					list = cl.WatchResults(a, a);
				}

				// Save cache.
				if (a) {
					newWatchResults = list;
				} else {
					allWatchResults = list;
				}
				
				// Add watches to combo.
				if (!IsDisposed) {
					// This method runs on the background thread from the constructor and on the UI
					// thread from UpdateDisplay, so the combo is updated through Invoke when
					// needed.
					if (InvokeRequired) {
						Invoke(new AddWatchesHandler(AddWatches), new object[] { list });
					} else {
						AddWatches(list);
					}
				}
				
				outList = list;
			} catch (Exception ex) {
				ZalraDorUtil.Error(this, ex);
				// On failure an empty list is returned after the error is reported, so callers
				// never get null.
				outList = new List<WatchResult>();
			}
			return outList;
		}


		/// <summary>
		/// Add watches to combo.
		/// </summary>
		private void AddWatches(List<WatchResult> watchResults)
		{
			if (watchResults == null) {
				return;
			}
			
			// Add.
			foreach (WatchResult wr in watchResults) {
				// Only the first Watch object seen for each ID goes into the combo. The "All"
				// entry is never in this set.
				if (watchIds.Add(wr.Watch.WatchID)) {
					cboWatch.Items.Add(wr.Watch);
				}
			}
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				// The static Instance is cleared so no one can reach a disposed tab through it.
				Instance = null;
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}


		/// <summary>
		/// Initialize form.
		/// </summary>
		private void InitializeComponent()
		{
			this.table = new TableWatchResult();
			this.cbNew = new System.Windows.Forms.CheckBox();
			this.cboWatch = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.threadContextControl1 = new ThreadContextControl();
			this.linkLabel1 = new System.Windows.Forms.LinkLabel();
			this.barThread = new ThreadButtonBar();
			this.SuspendLayout();
			// 
			// table
			// 
			this.table.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.table.BackColor = System.Drawing.SystemColors.Control;
			this.table.CanChangeSelection = true;
			this.table.Font = new System.Drawing.Font("Arial Unicode MS", 8.25F);
			this.table.HeaderHeight = 18;
			this.table.ItemHeight = 16;
			this.table.Location = new System.Drawing.Point(8, 78);
			this.table.Name = "table";
			this.table.ScrollBarAlwaysVisible = false;
			this.table.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.table.Size = new System.Drawing.Size(708, 266);
			this.table.TabIndex = 0;
			this.table.SelectionChanged += new NntpApp.controls.TableWatchResult.SelectionChangedHandler(this.table_SelectionChanged);
			this.table.Sort += new NntpApp.controls.TableWatchResult.SortEventHandler(this.table_Sort);
			this.table.DoubleClickItem += new NntpApp.controls.TableWatchResult.ClickItemHandler(this.table_DoubleClickItem);
			// 
			// cbNew
			// 
			this.cbNew.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbNew.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.cbNew.Location = new System.Drawing.Point(16, 8);
			this.cbNew.Name = "cbNew";
			this.cbNew.Size = new System.Drawing.Size(188, 24);
			this.cbNew.TabIndex = 1;
			this.cbNew.Text = "D6362t8S5";
			this.cbNew.CheckedChanged += new System.EventHandler(this.cbNew_CheckedChanged);
			// 
			// cboWatch
			// 
			this.cboWatch.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboWatch.ItemHeight = 13;
			this.cboWatch.Location = new System.Drawing.Point(308, 8);
			this.cboWatch.Name = "cboWatch";
			this.cboWatch.Size = new System.Drawing.Size(144, 21);
			this.cboWatch.TabIndex = 2;
			this.cboWatch.SelectedIndexChanged += new System.EventHandler(this.cboWatch_SelectedIndexChanged);
			// 
			// label1
			// 
			this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label1.Location = new System.Drawing.Point(188, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(116, 23);
			this.label1.TabIndex = 3;
			this.label1.Text = "5MxBv7UqQ";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// threadContextControl1
			// 
			this.threadContextControl1.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(240)), ((System.Byte)(240)), ((System.Byte)(240)));
			this.threadContextControl1.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
			this.threadContextControl1.Location = new System.Drawing.Point(40, 136);
			this.threadContextControl1.Name = "threadContextControl1";
			this.threadContextControl1.Size = new System.Drawing.Size(128, 20);
			this.threadContextControl1.TabIndex = 20;
			this.threadContextControl1.Visible = false;
			// 
			// linkLabel1
			// 
			this.linkLabel1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.linkLabel1.LinkArea = new System.Windows.Forms.LinkArea(0, 21);
			this.linkLabel1.LinkColor = System.Drawing.Color.DarkBlue;
			this.linkLabel1.Location = new System.Drawing.Point(496, 12);
			this.linkLabel1.Name = "linkLabel1";
			this.linkLabel1.Size = new System.Drawing.Size(192, 24);
			this.linkLabel1.TabIndex = 21;
			this.linkLabel1.TabStop = true;
			this.linkLabel1.Text = "s6hBb97pH";
			this.linkLabel1.UseCompatibleTextRendering = true;
			this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
			// 
			// barThread
			// 
			this.barThread.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.barThread.Location = new System.Drawing.Point(12, 40);
			this.barThread.Name = "barThread";
			this.barThread.Size = new System.Drawing.Size(704, 32);
			this.barThread.TabIndex = 22;
			// 
			// WatchResultsForm
			// 
			this.Controls.Add(this.barThread);
			this.Controls.Add(this.linkLabel1);
			this.Controls.Add(this.threadContextControl1);
			this.Controls.Add(this.cboWatch);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.cbNew);
			this.Controls.Add(this.table);
			this.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.Name = "WatchResultsForm";
			this.Size = new System.Drawing.Size(724, 352);
			this.Load += new System.EventHandler(this.WatchResultsForm_Load);
			this.ResumeLayout(false);

		}
		

		/// <summary>
		/// Change display.
		/// </summary>
		private void cbNew_CheckedChanged(object a, System.EventArgs b)
		{
			if (initialized) {
				UpdateDisplay();
			}
		}

		/// <summary>
		/// Change display.
		/// </summary>
		private void cboWatch_SelectedIndexChanged(object a, System.EventArgs b)
		{
			if (initialized) {
				UpdateDisplay();
			}
		}

		/// <summary>
		/// Update table display.
		/// </summary>
		private void UpdateDisplay()
		{
			// Get results.
			bool newResults = cbNew.Checked;
			// This runs on the UI thread. If the chosen mode is not cached yet, the server call
			// blocks here.
			List<WatchResult> watchResults = GetWatchResults(newResults);
			
			// Get watch.
			Watch w = (Watch)cboWatch.SelectedItem;
			
			// Filter list by watch.
			watchResults = FilterByWatch(watchResults, w);

			// Remove duplicates.
			watchResults = RemoveDuplicates(watchResults);

			// Sort.
			watchResults = SortList(watchResults, sortKey, sortReverse);

			// Display.
			table.Items = watchResults;
			// The items are replaced, so the old selection, focus and scroll position no longer
			// apply.
			table.SetNoSelection();
			table.SetNoFocus();
			table.ScrollTo(0);
			table.Refresh();
		}


		/// <summary>
		/// Filter watch results: Remove dupes.
		/// </summary>
		private List<WatchResult> RemoveDuplicates(List<WatchResult> list)
		{
			List<WatchResult> outList = new List<WatchResult>();

			Set<string> exist = new Set<string>();
			foreach (WatchResult wr in list) {
				// Two results count as duplicates when title and file count match, e.g. "Foo/3",
				// even if they come from different groups or watches. Only the first one met is
				// kept, so this runs before sorting, and input order decides which one survives.
				string a = wr.Thread.Title + "/" + wr.Thread.CountFiles;
				if (exist.Add(a)) {
					outList.Add(wr);
				}
			}

			return outList;
		}


		/// <summary>
		/// Filter watch results.
		/// </summary>
		private List<WatchResult> FilterByWatch(List<WatchResult> watchResults, Watch a)
		{
			// No filter.
			if (a == watchAll) {
				return watchResults;
			}
		
			// Filter list.
			List<WatchResult> list = new List<WatchResult>();
			foreach (WatchResult wr in watchResults) {
				if (wr.Watch.WatchID == a.WatchID) {
					list.Add(wr);
				}
			}

			return list;
		}


		/// <summary>
		/// Sort list by column.
		/// </summary>
		/// <param name="list">The list to be sorted.</param>
		/// <param name="a">The column key.</param>
		/// <param name="b">True to sort ascending.</param>
		/// <returns>Sorted list.</returns>
		private List<WatchResult> SortList(List<WatchResult> list, string a, bool b)
		{
			// Query.
			if (a == "anc") {
				list.Sort(new QueryComparer());
			}
			
			// Date.
			if (a == "kvq") {
				list.Sort(new ThreadComparer(new Garnefen.SortLastDate()));
			}

			// Size.
			if (a == "rvx") {
				list.Sort(new ThreadComparer(new Garnefen.SortSize()));				
			}
			
			// Count
			if (a == "aoa") {
				list.Sort(new ThreadComparer(new Garnefen.SortCount()));
			}
			
			// Newsgroup.
			if (a == "Groups") {
				list.Sort(new ThreadComparer(new Garnefen.SortNewsgroup()));
			}
			
			// Title.
			if (a == "Name") {
				list.Sort(new ThreadComparer(new Garnefen.SortTitle()));
			}
			
			// For the query, date and size keys the flag is inverted before use, so for those keys
			// true reverses the list and for every other key false does. With the defaults "anc"
			// and true, b becomes false and the query-sorted list is reversed. An unknown key
			// leaves the list unsorted, but it may still be reversed.
			if (a == "anc" || a == "kvq" || a == "rvx") {
				b = !b;
			}
			if (!b) {
				list.Reverse();
			}
			
			return list;
		}
		
		
        /// <summary>
        /// Comparer.
        /// </summary>
		private class QueryComparer : DelegateComparer<WatchResult>
		{
            public override IComparable Get(WatchResult a)
            {
				return a.Watch.QueryStr;
            }

            public override IComparable Get2(WatchResult a)
            {
				return a.Thread.Title;
            }
        }

		
		/// <summary>
		/// Comparer.
		/// </summary>
		private class ThreadComparer : IComparer<WatchResult>
		{
		    /// <summary>
		    /// The value of the threadComparer.
		    /// </summary>
		    private IComparer<Garnefen> threadComparer = null;
		    
		    
		    /// <summary>
		    /// Create instance.
		    /// </summary>
		    public ThreadComparer(IComparer<Garnefen> threadComparer)
		    {
				this.threadComparer = threadComparer;
		    }
		

		
		    /// <summary>
		    /// Compare values.
		    /// </summary>
		    public int Compare(WatchResult a, WatchResult b)
		    {
				return threadComparer.Compare(a.Thread, b.Thread);
		    }
		}

		
		/// <summary>
		/// Sort list by column.
		/// </summary>
		private void table_Sort(List<WatchResult> list, string a, bool b)
		{
			sortKey = a;
			sortReverse = b;
			// The return value is ignored because List.Sort and List.Reverse work in place, so the
			// table's own list is reordered. The stored key and flag are reused by Show and
			// UpdateDisplay.
			SortList(list, a, b);
		}


		/// <summary>
		/// Get selected threads.
		/// </summary>
		private List<Garnefen> GetSelectedThreads()
		{
			List<Garnefen> list = new List<Garnefen>();

			foreach (WatchResult w in table.GetSelectedItems()) {
				list.Add(w.Thread);
			}

			return list;
		}


		/// <summary>
		/// Select.
		/// </summary>
		private void table_DoubleClickItem(WatchResult a, int b, string c)
		{
			// A double-click can report no item.
			if (a == null) {
				return;
			}
			// The nfo view opens only for a click reported on the "thumbnail" column of a thread
			// with IsNfo. Every other double-click opens the garnefen view.
			if (c == "thumbnail" && a.Thread.IsNfo) {
				ZalraDorUtil.OpenGarnefen(this, a.Thread, GarnefenView.Nfo, false, true);
			} else {
				ZalraDorUtil.OpenGarnefen(this, a.Thread, GarnefenView.Garnefen, false, true);
			}
		}


		/// <summary>
		/// Show tab.
		/// </summary>
		public void TabSelected()
		{
			table.Focus();
		}


		/// <summary>
		/// Get config target.
		/// </summary>
		public ConfigTarget GetConfigTarget()
		{
			return ConfigTarget.Watch;
		}


		/// <summary>
		/// Open watch dialog.
		/// </summary>
		private void linkLabel1_LinkClicked(object a, LinkLabelLinkClickedEventArgs b)
		{
			AppCommandsWindows.Instance.OpenWatchConfig();
		}


		/// <summary>
		/// Selection change. Update thread buttons.
		/// </summary>
		private void table_SelectionChanged(List<WatchResult> selectedItems)
		{
			// Setup threads.
			List<Garnefen> threads = new List<Garnefen>();
			foreach (WatchResult wr in selectedItems) {
				threads.Add(wr.Thread);
			}

			// Setup.
			barThread.SetThreads(threads);
		}


		/// <summary>
		/// Form load.
		/// </summary>
		private void WatchResultsForm_Load(object a, System.EventArgs b)
		{
			using (Graphics g = CreateGraphics()) {
				WinUtil.FixLayout(g,
					cbNew, 20,
					label1, 5,
					cboWatch, 30,
					linkLabel1);
			}
		}
	}
}
