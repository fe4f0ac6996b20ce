/*
 * A Windows Forms user control that lists one newsgroup's threads in a sortable table, 250 rows
 * per page. Open stores the group, restores its saved sort, and starts a background LoadThread.
 * That worker queries a local RpcClient and hands the result back to the UI thread through Invoke
 * into OnThreadsLoaded, which fills the table and rebuilds the page-link strip in LoadShown. Page
 * links, the previous/next buttons and client-update events all go through OnPageSelected into
 * LoadThreads, which cancels any running worker before starting another. The sort column and
 * direction are shared fields, persisted per group in AppConfig.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

using System.Threading;

using NntpApp.controls;
using NntpApp.nntp;

using NntpApp.util;
using NntpApp.nntp.audio;
using NntpApp.nntp.server;
using NntpApp.nntp.bookmark;
using NntpApp.bookmark;
using X=XServer;

namespace NntpApp.forms {
	public class NewsgroupThreadPanel : System.Windows.Forms.UserControl, BookmarkTab {
		/// <summary>
		/// Static resource table used to translate labelPage, the column captions and the group
		/// column caption.
		/// </summary>
		private static XResource res = new XResource(X.x("FwQXFRUGFAgXXzoODSsHDgsaCU83C10RHFtd", 452));

		/// <summary>
		/// Rows requested per load and the divisor for page arithmetic; for example, 1000 threads
		/// make 4 pages.
		/// </summary>
		private const int PAGE_SIZE = 250;

		/// <summary>
		/// Chooses the first default sort column, the date format in GetAge, the settings-key
		/// suffix and the visited-link key, and its negation is sent to GetGroupThreads.
		/// </summary>
		public bool ServerSortRating = false;

		/// <summary>
		/// Written by OnSort and LoadSortSettings, saved by SaveSortSettings, and reapplied to the
		/// table after every load.
		/// </summary>
		private string sortCol;
		private bool sortAsc;

		private NntpApp.nntp.Newsgroup newsgroup = null;
		/// <summary>
		/// Total reported by the server; together with PAGE_SIZE it gives numPages in LoadShown.
		/// </summary>
		private int numThreads = 0;
		private int pageShown = 0;
		private int numPages = 0;
		private List<Garnefen> threads = new List<Garnefen>();
		/// <summary>
		/// While false, SaveSortSettings writes nothing; it stays false until the first
		/// LoadSortSettings call and is cleared again while stored values are read.
		/// </summary>
		private bool needLoad = false;
		/// <summary>
		/// The current worker, replaced only under lock(this) so that two loads never both stay
		/// live.
		/// </summary>
		private LoadThread loadThread = null;
		/// <summary>
		/// Built once but placed in the table only for CategoryNewsgroup results.
		/// </summary>
		private NntpApp.controls.Table<Garnefen>.Column threadsGroupCol;
		/// <summary>
		/// Kept so Dispose can unsubscribe the same delegate from the static event.
		/// </summary>
		private ClientUpdatedHandler clientUpdatedHandler = null;

		private TableGarnefen tblGarnefen;
		private NntpApp.controls.NavigationButton navigationButton;

		private System.Windows.Forms.Label labelPage;
		private NntpApp.controls.LinkListControl linkListControl;
		private ThreadContextControl ctxThread;
		private ThreadButtonBar xthreadBar;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Makes Open pick the default sort only on the first call, so a later group keeps the
		/// current sort unless it has stored settings.
		/// </summary>
		private bool loaded = false;

		public NewsgroupThreadPanel() : base() {
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			// Must follow InitializeComponent, which creates tblGarnefen.
			InitializeColumns();
			if(Program.IsAdmin) tblGarnefen.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			
			navigationButton.PreviousClicked += new EventHandler(OnPreviousClicked);
			navigationButton.NextClicked += new EventHandler(OnNextClicked);
			navigationButton.AddHandler(this);
			navigationButton.AddHandler(tblGarnefen);
			
			clientUpdatedHandler = new ClientUpdatedHandler(OnClientUpdated);
			// Static event subscription; Dispose removes it so the event does not keep this panel
			// alive.
			nntp.AppEvents.ClientUpdated += clientUpdatedHandler;
			
			// The context menu asks this panel for its targets through GetThreadsSelection at the
			// moment it acts.
			ctxThread.SetSelectionSource(new ThreadContextControl.SelectionSource(GetThreadsSelection));
			ctxThread.OpenNewsgroupVisible = false;
			
			tblGarnefen.ContextMenuStrip = ctxThread.ctxMenu;

			WinUtil.Translate(res, new System.Windows.Forms.Control[] { labelPage });
			WinUtil.InitColors(this);
		}

		/// <summary>
		/// Adds the visible columns in display order, prepares the group column without adding it,
		/// and applies an initial sort.
		/// </summary>
		private void InitializeColumns() { 
			NntpApp.controls.Table<Garnefen>.Column col0 = tblGarnefen.AddColumn(X.x("HTs9", 61), "", 20);
			col0.MaxWidth = 20;
			col0.AddImage(new NntpApp.controls.Table<Garnefen>.GetImage(GetINfo), 20);

			tblGarnefen.AddDateColumn(X.x("HTtAHhkkCgg6KRkSAQ==", 69), X.x("HTtAHhkkGxoOFjo/Hg==", 81), new NntpApp.controls.Table<Garnefen>.GetText(GetAge), 70);
			tblGarnefen.AddSizeColumn(X.x("HTtAHhkkGxois", 93), X.x("HTtAHhkkGxoo", 105), new NntpApp.controls.Table<Garnefen>.GetTextStyle(GetSizeText), 55);
			tblGarnefen.AddCountColumn(X.x("HTtAHhkkDBorEw==", 113), X.x("HTtAHhkkDBorEyIQOT4H", 129), new NntpApp.controls.Table<Garnefen>.GetTextStyle(GetPartsText), 30);

			NntpApp.controls.Table<Garnefen>.Column col2 = tblGarnefen.AddColumn(X.x("HisbEywvDBorEw==", 149), "", 16);
			col2.AddImage(new NntpApp.controls.Table<Garnefen>.GetImage(GetINfoSmall), 16);
			col2.CanResize = false;

			NntpApp.controls.Table<Garnefen>.Column col1 = tblGarnefen.AddRatingColumn(X.x("HisbEywqDAYsIyEO", 165), "", 44);
			col1.AddImage(new NntpApp.controls.Table<Garnefen>.GetImage(GetRatingStars), 44);

			nntp.audio.AudioPlayerUtilWindows.AddColumnGarnefen(tblGarnefen);
			tblGarnefen.AddColumn(X.x("HisQHTofBQgWGjs/HA==", 181), X.x("HisQHTofBQgWChwT", 189), 300).AddTextStyle(new NntpApp.controls.Table<Garnefen>.GetTextStyle(GetSubject));

			threadsGroupCol = new NntpApp.controls.Table<Garnefen>.Column();
			threadsGroupCol.AddTextStyle(new NntpApp.controls.Table<Garnefen>.GetTextStyle(GetGroup));
			threadsGroupCol.Width = 90;
			threadsGroupCol.Name = X.x("GjsYEw==", 157);
			threadsGroupCol.Caption = res.GetString(X.x("FSYKIgkdANoGKT8CHNkVBDYSGT8WEys=", 209));
			
			sortCol = X.x("GCgMUmkbAho=", 231);
			sortAsc = true;
			tblGarnefen.SetSort(sortCol, sortAsc);
			tblGarnefen.Localize(res);
		}
		private Image GetINfo(Garnefen item) {
			return Images.Get(NntpUtil.GetThreadIcon(item, true, true));
		}
		private Image GetRatingStars(Garnefen item) {
			XImage simg = NntpUtil.GetThreadRatingStars(item);
			Image img = Images.Get(simg);
			return img;
		}
		private XTextStyle GetSubject(Garnefen item) {
			return NntpUtil.GetThreadTitle(item);
		}
		private XTextStyle GetPartsText(Garnefen item) {
			XTextStyle txt = new XTextStyle(item.CountFiles.ToString());
			txt.Align = 0;
			// Threads with at most one file show their count dimmed.
			if(item.CountFiles <= 1) txt.Color = XColor.DimGray;
			return txt;
		}
		private XTextStyle GetSizeText(Garnefen item) {
			return NntpUtil.FormatSizeStyle(item.Size);
		}
		private XTextStyle GetGroup(Garnefen item) {
			XTextStyle st = new XTextStyle(item.Newsgroup);
			st.Shorten = NntpApp.util.TextShortenAlgorithm.Newsgroup;
			
			return st;
		}
		private string GetAge(Garnefen item) {
			return ServerSortRating ? NntpUtil.FormatDateYear(item.LastDate) : NntpUtil.FormatDate(item.LastDate);
		}
		private Image GetINfoSmall(Garnefen item) {
			return item.IsNfo ? Images.InfoSmall : null;
		}

		/// <summary>
		/// Picks the default sort on the first call only, then lets LoadSortSettings replace it
		/// with any per-group stored values, and loads page 1 from offset 0.
		/// </summary>
		public void Open(Newsgroup newsgroup) {	
			this.newsgroup = newsgroup;

			if(!loaded) {
				loaded = true;
				if(ServerSortRating) {
					sortCol = X.x("FSYKIgkcDhYo", 274);
					sortAsc = true;
				}
				else {
					sortCol = X.x("HiwXERgbDDg=", 282);
					sortAsc = true;
				}
			}

			this.LoadSortSettings();

			// Until the real count arrives, this makes LoadShown compute numPages = 1, so only
			// page 1 appears.
			numThreads = PAGE_SIZE;
			this.LoadThreads(X.x("HyA9ChMdCA0B", 290), 0, PAGE_SIZE, 1);
		}
		/// <summary>
		/// Runs under lock(this): it cancels the old worker, clears the table and redraws the page
		/// strip, marshalling both steps with Invoke when called off the UI thread, then starts a
		/// new worker. Errors are logged, not rethrown.
		/// </summary>
		private void LoadThreads(string search, long firstDateUtc, int numRows, int page) {
			lock(this) {
				try {
					UnloadThread();
					pageShown = page;
					if(this.InvokeRequired) {
						this.Invoke(new LoadClearDelegate(LoadClear));
					}
					else {
						LoadClear();
					}
					if(this.InvokeRequired) {
						this.Invoke(new LoadShownDelegate(LoadShown));
					}
					else {
						LoadShown();
					}
			
					// The constructor starts the worker thread at once.
					loadThread = new LoadThread(this.newsgroup, this, search, firstDateUtc, numRows, page);
				}
				catch(Exception e) {
					AppLog.Log(X.x("HjcHGlkGCT8TWyc7PFkLBjAWFDgM", 332), e);
				}
			}
		}
		private void LoadClear() {
			tblGarnefen.Items.Clear();
			tblGarnefen.Refresh();
			tblGarnefen.ScrollTo(0);
		}
		/// <summary>
		/// Cancel only raises a flag; the worker checks it between its steps.
		/// </summary>
		private void UnloadThread() {
			lock(this) {
				if(loadThread != null) {
					loadThread.Cancel();
					loadThread = null;
				}
			}
		}
		/// <summary>
		/// Runs on the UI thread through Invoke. It returns early if the panel is already disposed,
		/// because the result may arrive late.
		/// </summary>
		private void OnThreadsLoaded(RpcClient.GroupThreadsResult result, int page) {
			try {
				if(this.IsDisposed) return;

				pageShown = page;
				// The old selection is gone, so the button bar is reset to no threads.
				xthreadBar.SetThreads(new List<Garnefen>());
				if(this.newsgroup is CategoryNewsgroup) {
					tblGarnefen.InsertColumn(X.x("HTs9", 61), threadsGroupCol);
				}
				else {
					tblGarnefen.RemoveColumn(threadsGroupCol);
				}
				tblGarnefen.SetSort(sortCol, sortAsc);
				
				// threads must be set before SetThreads and numThreads before LoadShown, since
				// both read these fields.
				threads = result.Threads;
				SetThreads();

				numThreads = result.NumThreads;
				LoadShown();
			}
			catch(Exception e) {
				AppLog.Log(X.x("GywHEB4EHw==", 342), e);
			}
		}
		/// <summary>
		/// Example: 3000 threads give numPages 12. On page 10, loMin becomes 4 and loMax stays 12,
		/// so the strip is 1, a separator, then 4 to 12. On page 1 it is 1 to 7, a separator, then
		/// 12. With 0 threads no links appear and next is disabled.
		/// </summary>
		private void LoadShown() {
			numPages = (numThreads + PAGE_SIZE - 1) / PAGE_SIZE;
			linkListControl.Clear();

			int loMin = 1;
			int loMax = numPages;
			int LO_COUNT = 6;
			// Trims only when more than 6 pages lie on that side, so up to 13 numbered links show
			// around the current page.
			if(pageShown - loMin > LO_COUNT) loMin = pageShown - LO_COUNT;
			if(loMax - pageShown > LO_COUNT) loMax = pageShown + LO_COUNT;

			if(loMin != 1) {
				AddLink(1);
				linkListControl.AddText(X.x("", 352));
			}
			for(int lo=loMin; lo<=loMax; lo++) {
				AddLink(lo);
			}
			if(loMax != numPages) {
				linkListControl.AddText(X.x("", 364));
				AddLink(numPages);
			}

			labelPage.Visible = true;
			linkListControl.Visible = true;
			linkListControl.Invalidate();

			navigationButton.SetPreviousEnabled(pageShown > 1);
			navigationButton.SetNextEnabled(pageShown < numPages);
			navigationButton.Visible = true;
		}
		/// <summary>
		/// The current page is plain text. Other pages become links that carry their number as the
		/// tag for OnPageSelected.
		/// </summary>
		private void AddLink(int par) {
			if(par == pageShown) {
				linkListControl.AddText(par.ToString());
			}
			else {
				bool visited = VisitedLinks.Instance.Contains(GetVisitedLinkName(par));
				linkListControl.AddLink(par.ToString(), visited, new LinkListControl.LinkClickedHandler(OnPageSelected), par);
			}
		}
		/// <summary>
		/// The key combines the group name, ServerSortRating and the page, and -1 leaves the page
		/// part empty. LoadThread.Run marks it visited when a page loads.
		/// </summary>
		private string GetVisitedLinkName(int par) {
			return X.x("Tg==", 372) + X.x("V3QKBxYRXhoCMygPAQcDUA==", 375) + this.newsgroup.Name + X.x("UHEDUA==", 406) + ServerSortRating + X.x("UHEXIkc=", 413) + (par == -1 ? "" : par.ToString());
		}
		public void Clear() {
			tblGarnefen.Items = new List<Garnefen>();
			tblGarnefen.SetNoSelection();
			tblGarnefen.Refresh();
			linkListControl.Clear();
		}
		/// <summary>
		/// Returns false when no group is open. The stored sort is used only if a column name was
		/// saved, with ascending as the default direction. The finally block reapplies the sort
		/// either way.
		/// </summary>
		private bool LoadSortSettings() {
			if(this.newsgroup == null) return false;
			needLoad = false;
			try {
				string key = GetSortKey(this.newsgroup.Name);
				string s = AppConfig.Instance.GetString(key + X.x("UnEEGw==", 424));
				if(StringUtil.IsNotEmpty(s)) {
					sortCol = s;
					sortAsc = AppConfig.Instance.GetBool(key + X.x("UnEZEwsN", 432), true);
				}
			}
			finally {
				needLoad = true;
				tblGarnefen.SetSort(sortCol, sortAsc);
			}
			return true;
		}
		/// <summary>
		/// Keeps separate sort settings for each ServerSortRating mode of the same group.
		/// </summary>
		private string GetSortKey(string group) { 
			return group + (this.ServerSortRating ? X.x("Vm8KDycDHQEBKiA=", 438) : X.x("Vm8cACYWGxkdPQ==", 449));
		}
		private void SaveSortSettings() {
			if(this.newsgroup == null) return;
			if(!needLoad) return;
			
			string key = GetSortKey(this.newsgroup.Name);

			AppConfig.Instance.Set(key + X.x("UnEEGw==", 424), sortCol);
			AppConfig.Instance.SetBool(key + X.x("UnEZEwsN", 432), sortAsc);
		}
		public void TabSelected() {
			tblGarnefen.Focus();
		}
		private Garnefen GetCurrThread() {
			return tblGarnefen.GetSelectedItem();
		}
		private void DownloadCurr() {
			ZalraDorUtil.OpenGarnefen(this, GetCurrThread(), false, true);
		}

		/// <summary>
		/// Cancels the worker and detaches from the static event before the base disposes the
		/// control.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				UnloadThread();
				
				nntp.AppEvents.ClientUpdated -= clientUpdatedHandler;
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent() {
			this.tblGarnefen = new NntpApp.controls.TableGarnefen();
			this.navigationButton = new NntpApp.controls.NavigationButton();
			this.labelPage = new System.Windows.Forms.Label();
			this.linkListControl = new NntpApp.controls.LinkListControl();
			this.ctxThread = new NntpApp.forms.ThreadContextControl();
			this.xthreadBar = new NntpApp.forms.ThreadButtonBar();
			this.SuspendLayout();
			// 
			// tblGarnefen
			// 
			this.tblGarnefen.Anchor = (System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.tblGarnefen.BackColor = System.Drawing.SystemColors.Control;
			this.tblGarnefen.CanChangeSelection = true;
			this.tblGarnefen.Font = new System.Drawing.Font(X.x("EzEYNQkbKgQLADE=", 460), 8.25F);
			this.tblGarnefen.HeaderHeight = 18;
			this.tblGarnefen.ItemHeight = 16;
			this.tblGarnefen.Location = new System.Drawing.Point(0, 64);
			this.tblGarnefen.Name = X.x("HisQHQ==", 478);
			this.tblGarnefen.ScrollBarAlwaysVisible = false;
			this.tblGarnefen.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.tblGarnefen.Size = new System.Drawing.Size(836, 384);
			this.tblGarnefen.TabIndex = 0;
			this.tblGarnefen.SelectionChanged += new NntpApp.controls.Table<Garnefen>.SelectionChangedHandler(this.OnSelectionChanged);
			this.tblGarnefen.Search += new NntpApp.controls.Table<Garnefen>.SearchHandler(this.OnSearch);
			this.tblGarnefen.Sort += new NntpApp.controls.Table<Garnefen>.SortEventHandler(this.OnSort);
			this.tblGarnefen.DoubleClickItem += new NntpApp.controls.Table<Garnefen>.ClickItemHandler(this.OnDoubleClickItem);
			// 
			// navigationButton
			// 
			this.navigationButton.Location = new System.Drawing.Point(4, 36);
			this.navigationButton.Name = X.x("Jz0cEyUKMBsdJCsVECw=", 489);
			this.navigationButton.Size = new System.Drawing.Size(152, 24);
			this.navigationButton.TabIndex = 19;
			this.navigationButton.Visible = false;
			// 
			// labelPage
			// 
			this.labelPage.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.labelPage.Location = new System.Drawing.Point(160, 40);
			this.labelPage.Name = X.x("FyoLEyQtDgweAD8=", 507);
			this.labelPage.Size = new System.Drawing.Size(40, 20);
			this.labelPage.TabIndex = 17;
			this.labelPage.Text = X.x("EhcXGRQVAAYdGjR4", 575);
			this.labelPage.Visible = false;
			// 
			// linkListControl
			// 
			this.linkListControl.ColorMouseOver = System.Drawing.Color.Red;
			this.linkListControl.ColorNormal = System.Drawing.Color.MediumBlue;
			this.linkListControl.ColorText = System.Drawing.Color.Black;
			this.linkListControl.Font = new System.Drawing.Font(X.x("C0EhAA==", 585), 8F, System.Drawing.FontStyle.Underline);
			this.linkListControl.FontText = new System.Drawing.Font(X.x("EAcVEyc=", 593), 8F);
			this.linkListControl.HSpace = 5;
			this.linkListControl.Location = new System.Drawing.Point(200, 40);
			this.linkListControl.Name = X.x("FDAOGQkIPxkOMSI=", 601);
			this.linkListControl.Size = new System.Drawing.Size(268, 20);
			this.linkListControl.TabIndex = 16;
			this.linkListControl.Visible = false;
			// 
			// ctxThread
			// 
			this.ctxThread.BackColor = System.Drawing.Color.FromArgb(((int) (((byte) (240)))), ((int) (((byte) (240)))), ((int) (((byte) (240)))));
			this.ctxThread.ForeColor = System.Drawing.Color.FromArgb(((int) (((byte) (0)))), ((int) (((byte) (0)))), ((int) (((byte) (0)))));
			this.ctxThread.Location = new System.Drawing.Point(40, 204);
			this.ctxThread.Name = X.x("LisHDxkbAQ4rMio=", 614);
			this.ctxThread.Size = new System.Drawing.Size(128, 20);
			this.ctxThread.TabIndex = 22;
			this.ctxThread.Visible = false;
			// 
			// xthreadBar
			// 
			this.xthreadBar.Anchor = (System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.xthreadBar.Location = new System.Drawing.Point(0, 0);
			this.xthreadBar.Name = X.x("IiwfBxUAHQocIRAE", 640);
			this.xthreadBar.Size = new System.Drawing.Size(832, 36);
			this.xthreadBar.TabIndex = 23;
			// 
			// NewsgroupThreadPanel
			// 
			this.Controls.Add(this.xthreadBar);
			this.Controls.Add(this.ctxThread);
			this.Controls.Add(this.navigationButton);
			this.Controls.Add(this.labelPage);
			this.Controls.Add(this.linkListControl);
			this.Controls.Add(this.tblGarnefen);
			this.Name = X.x("JzobPQINHxscO0cCKQUQQDUQEA==", 654);
			this.Size = new System.Drawing.Size(836, 448);
			this.Load += new System.EventHandler(this.OnLoad);
			this.ResumeLayout(false);

		}
		private void OnDoubleClickItem(Garnefen item, int col, string part) {
			NntpApp.nntp.AppCommandsWindows.Instance.GarnefenList_OnDoubleClick(this, item, part);
		}
		/// <summary>
		/// Raised by the table when the user sorts. It stores the new order, sorts the given list
		/// in place and persists the choice.
		/// </summary>
		private void OnSort(List<Garnefen> list, string col, bool isAsc) {
			sortCol = col;
			sortAsc = isAsc;
			Sort(list);
			SaveSortSettings();
		}
		private void Sort(List<Garnefen> list) {
			NntpUtil.SortGarnefens(list, sortCol, sortAsc);
		}
		private void OnPreviousClicked(object sender, EventArgs e) {
			// Does nothing on page 1 or before any load, which keeps the offset from going
			// negative.
			if(pageShown <= 1) return;
			OnPageSelected(pageShown - 1);
		}
		private void OnNextClicked(object sender, EventArgs e) {
			// Does nothing on the last page, or when numPages is 0.
			if(pageShown >= numPages) return;
			OnPageSelected(pageShown + 1);
		}
		private void OnPageSelected(object par) {
			int page = (int)par;
			// The page number is turned into the offset argument passed to the worker, here as
			// (page - 1) * 250, so page 1 starts at 0.
			long firstdateutc = ((long)(page - 1) * PAGE_SIZE);
			int numrows = PAGE_SIZE;
			this.LoadThreads(X.x("", 666), firstdateutc, numrows, page);
		}
		/// <summary>
		/// Reloads the current page with the offset recomputed from pageShown.
		/// </summary>
		private void ReloadPage() {
			OnPageSelected(pageShown);
		}
		/// <summary>
		/// Sorts the loaded list in place and clears the selection before swapping in the items, so
		/// no stale selection refers to the old list.
		/// </summary>
		private void SetThreads() {
			List<Garnefen> threads = this.threads;
			Sort(threads);
			tblGarnefen.SetNoSelection();
			tblGarnefen.Items = threads;
			tblGarnefen.ScrollTo(0);
			tblGarnefen.Refresh();
		}
		private List<Garnefen> GetThreadsSelection() { 
			return tblGarnefen.GetSelectedItems();
		}
		/// <summary>
		/// Reacts only to updates for the open group; LoadThreads handles marshalling if this runs
		/// off the UI thread.
		/// </summary>
		private void OnClientUpdated(string id) {
			if(newsgroup != null && newsgroup.Name == id) ReloadPage();
		}
		/// <summary>
		/// Only the title is lowercased; the search text is compared as given.
		/// </summary>
		private bool OnSearch(Garnefen item, string text) {
			return item.Title.ToLower().IndexOf(text) != -1;
		}
		private void OnSelectionChanged(List<Garnefen> selectedItems) {
			xthreadBar.SetThreads(selectedItems);
		}
		private void OnLoad(object sender, EventArgs e) {
			// The Graphics object is created only to measure for FixLayout and is disposed right
			// after.
			using(Graphics g = CreateGraphics()) {
				WinUtil.FixLayout(g, new object[] { navigationButton, labelPage, linkListControl });
			}
		}
		/// <summary>
		/// A one-shot worker. Each request gets a new instance, and an instance is abandoned
		/// through Cancel rather than reused.
		/// </summary>
		private class LoadThread {
			private delegate void LoadedDelegate(RpcClient.GroupThreadsResult result, int page);

			private NntpApp.nntp.Newsgroup newsgroup;
			private NewsgroupThreadPanel form;
			private string search;
			private long firstDateUtc;
			private int numRows;
			private int page;

			/// <summary>
			/// Volatile because Cancel writes it on the UI thread while Run reads it on the worker.
			/// </summary>
			private volatile bool cancel = false;

			public LoadThread(NntpApp.nntp.Newsgroup newsgroup, NewsgroupThreadPanel newsgroupThreadPanel, string search, long firstDateUtc, int numRows, int page) {
				this.newsgroup = newsgroup;
				this.form = newsgroupThreadPanel;
				this.search = search;
				this.firstDateUtc = firstDateUtc;
				this.numRows = numRows;
				this.page = page;
				this.cancel = false;

				ThreadUtil.StartThread(X.x("GDwHHA==", 676), new ThreadStart(Run));
			}
			/// <summary>
			/// Checks cancel at the start, before and after the RPC, and in the catch, so a
			/// replaced request neither updates the table nor reports errors. The busy state is
			/// always cleared in finally, and Invoke blocks until OnThreadsLoaded has finished.
			/// </summary>
			private void Run() {
				if(cancel) return;
				VisitedLinks.Instance.SetVisited(form.GetVisitedLinkName(page));
				try {
					WinUtil.SetBusy(form, true);
					RpcClient.GroupThreadsResult result;
					using(RpcClient client = new RpcClient(RpcClient.ServerType.Local)) {
						if(cancel) return;
						result = client.GetGroupThreads(newsgroup, search, firstDateUtc, numRows, !form.ServerSortRating);
					}
					if(cancel) return;
					form.Invoke(new LoadedDelegate(form.OnThreadsLoaded), new object[] { result, page });
				}
				catch(Exception ex) {
					if(cancel) return;
					AppEvents.Error(ex);
				}
				finally {
					WinUtil.SetBusy(form, false);
				}
			}
			public void Cancel() {
				cancel = true;
			}
		}
		/// <summary>
		/// A bookmark is made only when exactly one thread is selected; otherwise it returns null.
		/// </summary>
		public Bookmark GetBookmark() {
			List<Garnefen> threads = GetThreadsSelection();
			if(threads.Count != 1) return null;
			return ZalraDorUtil.CreateBookmark(threads[0]);
		}	

		/// <summary>
		/// Delegate types used by LoadThreads to Invoke LoadShown and LoadClear on the UI thread.
		/// </summary>
		private delegate void LoadShownDelegate();
		private delegate void LoadClearDelegate();
	}
}
