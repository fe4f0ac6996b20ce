/*
 * Shows one page of a newsgroup's files in a sortable table and loads each page on a background
 * thread. Open and every page switch set currentPage and call StartRequest. StartRequest cancels
 * any running Loader, clears the table and starts a new Loader. The Loader fetches up to PageSize
 * articles from the file-tracking RPC server and hands them to ShowResults on the UI thread, which
 * sorts them by the current sort settings, fills the table and sets up the page links and
 * previous/next buttons. The toolbar, context menu and drag-and-drop reach the table's items and
 * selection through ArticleCommandsImpl.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.controls;
using NntpApp.controls.tablelayer;
using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.tracking;
using NntpApp.util;
using System.Collections.Generic;

namespace NntpApp.forms
{

    [IgnoreInTrackingPath]
    public class NewsgroupFilePanel : UserControl
    {

        /// <summary>
        /// Name of the group set by Open; it is used in every RPC request, page link and the result
        /// of ArticleCommandsImpl.GetGroupName.
        /// </summary>
        private string newsgroup;

        private static XResource resources = new XResource("Newsgroup Files Tab");

        private ArticleCommands articleCommands;

        /// <summary>
        /// The current sort column and direction are kept so each newly loaded page is sorted the
        /// way the user last chose, not only the page that was showing when the header was clicked.
        /// </summary>
        private string sortColumn;
        private bool sortDown;

        /// <summary>
        /// Page number starting at 1; the RPC offset is derived from it.
        /// </summary>
        private int currentPage;

        /// <summary>
        /// The only loader whose results may still be shown; StartRequest replaces it and
        /// StopRequest clears it.
        /// </summary>
        private Loader loader;

        private const int PageSize = 250;

        /// <summary>
        /// Kept in a field so Dispose can remove the same delegate instance from
        /// AppEvents.StatusChanged.
        /// </summary>
        private StatusChangedHandler myStatusChangedHandler;

        private Timer<Article> articleTimer;

        /// <summary>
        /// Fetches one page on its own thread. Canceling only sets a flag: the thread still
        /// finishes its RPC but then drops the result instead of showing it.
        /// </summary>
        private class Loader
        {
            private NewsgroupFilePanel panel;
            private string newsgroup;
            private int page;
            /// <summary>
            /// Volatile because the UI thread sets it while the worker thread reads it.
            /// </summary>
            private volatile bool canceled;

            public Loader(NewsgroupFilePanel panel, string newsgroup, int page)
            {
                this.panel = panel;
                this.newsgroup = newsgroup;
                this.page = page;
                // The thread starts inside the constructor, so the fields above must be assigned
                // first.
                ThreadUtil.StartThread("LoadFilesForNewsgroup", delegate() { Run(); });
            }

            public bool Canceled
            {
                get { return canceled; }
                set { canceled = value; }
            }

            /// <summary>
            /// A failed load is shown to the user in a message, unless the loader was canceled or
            /// the panel disposed meanwhile.
            /// </summary>
            private void Run()
            {
                try
                {
                    if (CheckCanceled()) return;
                    // The finally block below resets the busy state on every path out, including
                    // the early return after cancelation and any exception.
                    WinUtil.SetBusy(true);
                    try
                    {
                        // Zero-based offset of the first article, for example page 3 gives (3 - 1)
                        // * 250 = 500.
                        int from = (page - 1) * PageSize;

                        List<Article> list;
                        int totalCount;

                        using (RpcClient client = new RpcClient(RpcClient.ServerType.FileTracking))
                        {
                            list = client.GetGroupFiles(newsgroup, from, PageSize, out totalCount);
                        }
                        // Drops the result if a newer request or Dispose canceled this loader
                        // during the RPC.
                        if (CheckCanceled()) return;

                        // Rounds up, for example 501 files give (501 + 249) / 250 = 3 pages and 0
                        // files give 0.
                        int numPages = (totalCount + PageSize - 1) / PageSize;
                        // Keeps the current page in range, so an empty result on page 1 still
                        // yields 1 page and the page links show it.
                        numPages = Math.Max(numPages, page);

                        // Controls may only be changed on the UI thread; Invoke waits there until
                        // ShowResults has finished.
                        panel.Invoke(new ShowResultsDlg(panel.ShowResults), new object[] { list, numPages });
                    }
                    finally
                    {
                        WinUtil.SetBusy(false);
                    }
                }
                catch (Exception ex)
                {
                    // Errors are shown only for a request that is still current, and the message
                    // box is posted without waiting so the worker thread can end.
                    if (!CheckCanceled())
                        ThreadUtilWindows.RunInMainThreadNoWait(panel, delegate { MessageBox.Show(panel, ex.Message); });
                }
            }

            /// <summary>
            /// True once StopRequest has flagged this loader or the panel is disposed.
            /// </summary>
            private bool CheckCanceled()
            {
                return Canceled || panel.IsDisposed;
            }
        }

        /// <summary>
        /// Lets the shared article commands work on this panel's table selection, current page and
        /// newsgroup.
        /// </summary>
        private class ArticleCommandsImpl : ArticleCommands
        {
            private NewsgroupFilePanel panel;

            public ArticleCommandsImpl(NewsgroupFilePanel panel)
            {
                this.panel = panel;
            }

            public override List<nntp.Article> GetArticles()
            {
                return panel.table.GetSelectedItems();
            }

            public override List<nntp.Article> GetAllArticles()
            {
                return panel.table.Items;
            }

            public override string GetGroupName()
            {
                return panel.newsgroup;
            }

            /// <summary>
            /// Wraps the whole current page in a Garnefen whose MessageID and Newsgroup are both
            /// the newsgroup name and whose Title is empty.
            /// </summary>
            public override Garnefen GetThread()
            {
                Garnefen tg = new Garnefen();
                tg.MessageID = panel.newsgroup;
                tg.Newsgroup = panel.newsgroup;
                tg.Title = String.Empty;
                tg.Articles = GetAllArticles();
                return tg;
            }

            /// <summary>
            /// After changing the selection it calls the panel's selection handler directly so the
            /// toolbar updates, then repaints.
            /// </summary>
            public override void SelectArticles(List<Article> articles)
            {
                panel.table.SetSelection(articles);
                panel.table_SelectionChanged(articles);
                panel.table.Refresh();
            }

            protected override void Refresh()
            {
                panel.table.Refresh();
            }

        }

        private delegate void ShowResultsDlg(List<Article> articles, int numPages);

        public NewsgroupFilePanel()
        {
            InitializeComponent();

            // Created before the toolbar, context menu, table layer and drag-and-drop setup below,
            // all of which receive it.
            articleCommands = new ArticleCommandsImpl(this);
            articleButtonsBar.ArticleCommands = articleCommands;

            // Swaps the designer's placeholder menu for the app-specific one built around the same
            // commands.
            articleContextMenu = (ArticleContextMenuBase) GraphicsUtil.ReplaceSimpleControls(this, articleContextMenu, AppSpecific.Instance.CreateArticleContextMenu(articleCommands));

            navigationButtons.NextClicked += new EventHandler(navigationButtons_NextClicked);
            navigationButtons.PreviousClicked += new EventHandler(navigationButtons_PreviousClicked);

            navigationButtons.AddHandler(this);
            navigationButtons.AddHandler(table);

            table.ContextMenuStrip = articleContextMenu.GetContextMenu();
            // The menu control is needed only for its ContextMenuStrip, so it is taken out of the
            // control tree.
            Controls.Remove(articleContextMenu);

            InitTable();
            nntp.audio.ArticleDragAndDrop.SetupDragAndDropForTable(table, articleCommands);

            // Status changes repaint the table so the status icons stay current.
            myStatusChangedHandler = new StatusChangedHandler(StatusChanged);
            AppEvents.StatusChanged += myStatusChangedHandler;

            WinUtil.Translate(resources, new Control[] { labelPage });

            articleContextMenu.OpenNewsgroupVisible = false;

            WinUtil.InitColors(this);
            WinUtil.InheritBackColor(this, articleButtonsBar);
            WinUtil.InheritBackColor(this, navigationButtons);
        }

        /// <summary>
        /// Always starts at page 1 and marks that page's link as visited before loading.
        /// </summary>
        public void Open(string newsgroup)
        {
            this.newsgroup = newsgroup;
            table.Focus();

            this.currentPage = 1;
            VisitedLinks.Instance.SetVisited(GetLink(1));

            StartRequest();
        }

        private void InitTable()
        {
            // The key "status" is checked by table_ClickItem to start downloads.
            Table<Article>.Column colStatus = table.AddColumn("status", String.Empty, 20);
            colStatus.AddImage(new Table<Article>.GetImage(this.colStatus), 20);
            colStatus.MaxWidth = 20;

            table.AddDateColumn("date", "Date", new Table<Article>.GetText(colDate), 70);

            Table<Article>.Column colAuthor = table.AddColumn("author", "Author", 60);
            colAuthor.AddText(new Table<Article>.GetText(this.colAuthor));

            table.AddSizeColumn("size", "Size", new Table<Article>.GetTextStyle(colSize), 55);

            Table<Article>.Column colSubject = table.AddColumn("subject", "Name", 200);
            colSubject.AddText(new Table<Article>.GetText(this.colSubject));

            // Default order is by subject; the table is told about it so its header matches.
            this.sortColumn = "subject";
            this.sortDown = true;

            table.SetSort(sortColumn, sortDown);

            table.AddLayerElement(new ArticleLayerElement(articleCommands));

            table.Localize(resources);

            // Loads saved layout under "NewsgroupFile" after every column exists.
            table.LoadConfig("NewsgroupFile");
        }

        private string colAuthor(Article article)
        {
            return NntpUtil.FormatAuthor(article.Author);
        }

        private XTextStyle colSize(Article article)
        {
            return NntpUtil.FormatSizeStyle(article.Size);
        }

        private string colDate(Article article)
        {
            return NntpUtil.FormatDate(article.Date);
        }

        private Image colStatus(Article article)
        {
            return Images.Get(NntpUtil.GetArticleIcon(article, true, (Garnefen)null));
        }

        private string colSubject(Article article)
        {
            return article.Subject;
        }

        private void StatusChanged()
        {
            // The event may arrive on any thread, so the repaint is posted to the UI thread.
            ThreadUtilWindows.RunInMainThreadNoWait(this, delegate() { table.Refresh(); });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Cancels the loader so its thread does not invoke into a disposed panel, and
                // unsubscribes so the event no longer references this panel.
                StopRequest();
                AppEvents.StatusChanged -= myStatusChangedHandler;

                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #region Designer

        private NavigationButton navigationButtons;
        private LinkListControl linkListPages;
        private TableArticle table;
        private Label labelPage;

        private ArticleContextMenuBase articleContextMenu;

        private ArticleToolbar articleButtonsBar;

        private Container components = null;

        private void InitializeComponent()
        {
            this.navigationButtons = new NntpApp.controls.NavigationButton();
            this.linkListPages = new NntpApp.controls.LinkListControl();
            this.table = new NntpApp.controls.TableArticle();
            this.articleContextMenu = new NntpApp.controls.ArticleContextMenuBase();
            this.labelPage = new System.Windows.Forms.Label();
            this.articleButtonsBar = new NntpApp.controls.ArticleToolbar();
            this.SuspendLayout();
            // navigationButtons
            this.navigationButtons.Location = new System.Drawing.Point(4, 36);
            this.navigationButtons.Name = "navigationButtons";
            this.navigationButtons.Size = new System.Drawing.Size(140, 28);
            this.navigationButtons.TabIndex = 26;
            this.navigationButtons.Visible = false;
            // linkListPages
            this.linkListPages.ColorMouseOver = System.Drawing.Color.Red;
            this.linkListPages.ColorNormal = System.Drawing.Color.MediumBlue;
            this.linkListPages.ColorText = System.Drawing.Color.Black;
            this.linkListPages.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Underline);
            this.linkListPages.FontText = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            this.linkListPages.HSpace = 5;
            this.linkListPages.Location = new System.Drawing.Point(200, 40);
            this.linkListPages.Name = "linkListPages";
            this.linkListPages.Size = new System.Drawing.Size(400, 20);
            this.linkListPages.TabIndex = 24;
            this.linkListPages.Visible = false;
            // table
            this.table.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right);
            this.table.BackColor = System.Drawing.SystemColors.Control;
            this.table.CanChangeSelection = true;
            this.table.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.table.HeaderHeight = 18;
            this.table.ItemHeight = 16;
            this.table.Location = new System.Drawing.Point(0, 68);
            this.table.Name = "table";
            this.table.ScrollBarAlwaysVisible = false;
            this.table.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.table.Size = new System.Drawing.Size(696, 332);
            this.table.TabIndex = 23;
            this.table.SelectionChanged += new NntpApp.controls.Table<NntpApp.nntp.Article>.SelectionChangedHandler(this.table_SelectionChanged);
            this.table.Search += new NntpApp.controls.Table<NntpApp.nntp.Article>.SearchHandler(this.table_Search);
            this.table.Sort += new NntpApp.controls.Table<NntpApp.nntp.Article>.SortEventHandler(this.table_Sort);
            this.table.ClickItem += new NntpApp.controls.Table<NntpApp.nntp.Article>.ClickItemHandler(this.table_ClickItem);
            this.table.KeyDown += new System.Windows.Forms.KeyEventHandler(this.table_KeyDown);
            this.table.DoubleClickItem += new NntpApp.controls.Table<NntpApp.nntp.Article>.ClickItemHandler(this.table_DoubleClickItem);
            // articleContextMenu
            this.articleContextMenu.Location = new System.Drawing.Point(92, 240);
            this.articleContextMenu.Name = "articleContextMenu";
            this.articleContextMenu.Size = new System.Drawing.Size(75, 23);
            this.articleContextMenu.TabIndex = 29;
            this.articleContextMenu.Visible = false;
            // labelPage
            this.labelPage.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelPage.Location = new System.Drawing.Point(160, 40);
            this.labelPage.Name = "labelPage";
            this.labelPage.Size = new System.Drawing.Size(40, 20);
            this.labelPage.TabIndex = 30;
            this.labelPage.Text = "Seite:";
            this.labelPage.Visible = false;
            // articleButtonsBar
            this.articleButtonsBar.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right);
            this.articleButtonsBar.BackColor = System.Drawing.SystemColors.Control;
            this.articleButtonsBar.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.articleButtonsBar.Location = new System.Drawing.Point(0, 0);
            this.articleButtonsBar.Name = "articleButtonsBar";
            this.articleButtonsBar.ShowSize = true;
            this.articleButtonsBar.Size = new System.Drawing.Size(696, 36);
            this.articleButtonsBar.TabIndex = 31;
            // NewsgroupFilePanel
            this.Controls.Add(this.navigationButtons);
            this.Controls.Add(this.articleButtonsBar);
            this.Controls.Add(this.linkListPages);
            this.Controls.Add(this.labelPage);
            this.Controls.Add(this.articleContextMenu);
            this.Controls.Add(this.table);
            this.Name = "NewsgroupFilePanel";
            this.Size = new System.Drawing.Size(696, 400);
            this.Load += new System.EventHandler(this.NewsgroupFilePanel_Load);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Records the user's choice for later pages, then sorts the given list in place.
        /// </summary>
        private void table_Sort(List<Article> list, string column, bool down)
        {
            this.sortColumn = column;
            this.sortDown = down;

            Sort(list);
        }

        private void Sort(List<Article> list)
        {
            NntpUtil.SortArticles(list, sortColumn, sortDown);
        }

        private void table_SelectionChanged(List<Article> selectedItems)
        {
            articleButtonsBar.SelectionChanged();
        }

        private void table_ClickItem(object item, int index, string column)
        {
            // Only a click on the status icon downloads; clicks on other columns just select.
            if (column == "status")
            {
                this.articleCommands.DownloadArticle((Article)item);
            }
        }

        private void table_DoubleClickItem(object item, int index, string column)
        {
            this.articleCommands.OpenOrDownload((Article)item);
        }

        /// <summary>
        /// Runs on the UI thread via Invoke; the list is sorted before being assigned so the view
        /// opens in the remembered order, scrolled to the top with nothing selected.
        /// </summary>
        private void ShowResults(List<Article> articles, int numPages)
        {
            Sort(articles);
            table.Items = articles;
            table.ScrollTo(0);

            table.SetNoFocus();
            table.SetNoSelection();
            table.Refresh();

            linkListPages.Visible = true;
            // Shows up to 8 page links; clicks go to SwitchPage, and GetLink(-1) supplies the link
            // prefix without a page number.
            linkListPages.SetupPages(currentPage, numPages, 8, new LinkListControl.LinkClickedHandler(SwitchPage), GetLink(-1));

            labelPage.Visible = true;

            this.articleButtonsBar.SelectionChanged();

            navigationButtons.Visible = true;
            // For example page 1 of 3 disables Previous and enables Next.
            navigationButtons.SetPreviousEnabled(currentPage > 1);
            navigationButtons.SetNextEnabled(currentPage < numPages);
        }

        /// <summary>
        /// Builds ".ng_file:&lt;newsgroup&gt;:&lt;page&gt;"; page -1 leaves the page part empty.
        /// </summary>
        private string GetLink(int page)
        {
            return ".ng_file:" + newsgroup + ":" + (page == -1 ? String.Empty : page.ToString());
        }

        /// <summary>
        /// Empties the view only; a running loader is not canceled and can still fill it.
        /// </summary>
        public void Clear()
        {
            table.Items = new List<Article>();
            table.ScrollTo(0);

            table.SetNoSelection();
            table.SetNoFocus();
            table.Refresh();
        }

        public void TabSelected()
        {
            table.Focus();
        }

        /// <summary>
        /// Page numbers arrive boxed from the page links and from the navigation handlers.
        /// </summary>
        private void SwitchPage(object page)
        {
            currentPage = (int)page;
            VisitedLinks.Instance.SetVisited(GetLink(currentPage));
            StartRequest();
        }

        private void StartRequest()
        {
            lock (this)
            {
                // Canceling first ensures only the newest loader's results reach the table;
                // clearing hides the old page during the load.
                StopRequest();

                table.Clear();

                loader = new Loader(this, newsgroup, currentPage);
            }
        }

        private void StopRequest()
        {
            // Uses the same lock as StartRequest so a cancel and a start cannot interleave.
            lock (this)
            {
                if (loader != null)
                {
                    loader.Canceled = true;
                    loader = null;
                }
            }
        }

        private void navigationButtons_NextClicked(object sender, EventArgs e)
        {
            SwitchPage(currentPage + 1);
        }

        private void navigationButtons_PreviousClicked(object sender, EventArgs e)
        {
            // Keeps the page number from going below 1.
            if (currentPage > 1) SwitchPage(currentPage - 1);
        }

        private void table_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+A selects all through the commands; Handled stops the table's own key handling.
            if (e.KeyCode == Keys.A && e.Control)
            {
                e.Handled = true;
                articleCommands.SelectAll();
            }
        }

        private bool table_Search(object obj, string search)
        {
            Article article = (Article)obj;

            // Matches when the search text occurs in the lowercased subject.
            return article.Subject.ToLower().IndexOf(search) >= 0;
        }

        private void NewsgroupFilePanel_Load(object sender, EventArgs e)
        {
            articleTimer = new Timer<Article>(this, this.table);

            // The Graphics object is only needed to measure for FixLayout and is disposed right
            // after.
            using (Graphics graphics = CreateGraphics())
            {
                WinUtil.FixLayout(graphics, new Object[] { navigationButtons, labelPage, linkListPages });
            }
        }

    }
}
