/*
 * A search panel that sends a query to a server on a background thread and shows the results
 * either as threads (Garnefen rows) or as single files (Article rows). The two radio buttons pick
 * which kind of result is asked for. StartSearch clears the old state, starts a ServerSearchThread
 * and passes each callback back to the UI thread, where results that are stale or unchanged are
 * dropped. Results are filtered before they are shown, and the raw lists are kept so that typing
 * in the search box can narrow them without a new query. Bookmarks fill the search box's drop-down
 * list, and picking one restores its query, category and target.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using NntpApp.controls;
using NntpApp.forms;
using NntpApp.nntp;
using NntpApp.nntp.bookmark;
using NntpApp.nntp.audio;
using NntpApp.nntp.watch;
using NntpApp.util;
using NntpApp.search;
using ZalraDor.search;
using NntpApp.bookmark;

namespace NntpApp.nntp.server
{
    public class ZalraDorSearchForm : SearchPanel, BookmarkTab
    {
		/// <summary>
		/// Translated strings for labels and column headers come from this resource section.
		/// </summary>
		private static XResource Res = new XResource( "use_next_search_form" );
		/// <summary>
		/// The search that is running now, or null. Callbacks compare their result against this
		/// field to drop output from searches that were replaced or cancelled.
		/// </summary>
		private ServerSearchThread thread = null;
		/// <summary>
		/// Raw thread results from the latest search. This is null until results arrive and after
		/// DestroySearch. Text filtering in switchSearch_TextChanged reads from it.
		/// </summary>
		private List<Garnefen> garnefens = null;
		/// <summary>
		/// Raw file results from the latest search, with the same life cycle as garnefens.
		/// </summary>
		private List<Article> articles = null;
		private StatusChangedHandler statusChangedHandler;
		private ArticleCommands ArticleCommands;
		private BookmarkList.BookmarksChangedHandler bookmarkHandler;
        /// <summary>
        /// Raw result count of the last list that was shown, or -1 when nothing has been shown for
        /// the current search. The ShowSearchResult methods use it to skip callbacks whose count
        /// has not changed.
        /// </summary>
        private int searchId = -1;

		private ZalraDor.forms.ArticleContextMenu articleContextMenu;
		private System.Windows.Forms.Label labelSearch;
		private NntpApp.controls.TableArticle articleList;
		private System.Windows.Forms.Button butSearch;
		private System.ComponentModel.Container components = null;
		private NntpApp.forms.ArticleButtonsBar buttonsBar;
		private System.Windows.Forms.Label labelCategory;
		private System.Windows.Forms.ComboBox switchCategory;
		private NntpApp.controls.TableGarnefen garnefenList;
		private System.Windows.Forms.RadioButton optHeaders;
		private System.Windows.Forms.RadioButton optBinaries;
		private System.Windows.Forms.ComboBox switchSearch;
		private System.Windows.Forms.Button butSearchFromFile;
		private NntpApp.forms.ThreadContextControl threadMenu;
		private NntpApp.forms.ThreadButtonBar threadButtonBar;
		private LanguageSelectControl langSelect;
		private ZalraDorNoResultsControl uiNoResults;

		/// <summary>
		/// Articles goes with optBinaries ("show files") and Garnefens with optHeaders ("show
		/// threads"). GetSelectedSearchTarget and SetSearchTarge map between them.
		/// </summary>
		private enum SearchTarget
		{
			Articles = 0,
			Garnefens = 1
		}
        
        /// <summary>
        /// Both column sets are built before the handlers and the category list are set up. Setting
        /// SelectedIndex to 0 throws if ServerCategory.ListSearch is empty, and it raises
        /// switchCategory_SelectedIndexChanged.
        /// </summary>
        public ZalraDorSearchForm()
        {
			InitializeComponent();
			InitializeColumnsArticles();
			InitializeColumnsGarnefens();
			
			ArticleCommands = new ArticleCommands_this(this);
			articleContextMenu.SetArticleCommands( ArticleCommands );
			articleList.ContextMenuStrip = articleContextMenu.GetContextMenu();

			statusChangedHandler = new StatusChangedHandler(OnStatusChangedHandler);
			AppEvents.StatusChanged += statusChangedHandler;
			
			buttonsBar.ArticleCommands = ArticleCommands;
			
			foreach ( ServerCategory category in ServerCategory.ListSearch )
			{
				switchCategory.Items.Add(category);
			}
			switchCategory.SelectedIndex = 0;
			// These two calls come after the category is selected, so they override any target
			// that the category handler chose, and the panel opens in thread mode with every
			// result view hidden.
			SetSearchTarge( SearchTarget.Garnefens );
			SetViewMode( SearchTarget.Garnefens );

			// Both tables take up the same area because only one of them is shown at a time.
			garnefenList.Width = articleList.Width;
			garnefenList.Left = articleList.Left;
			
			if ( Program.IsAdmin )
				garnefenList.SelectionMode = SelectionMode.MultiExtended;
			
			buttonsBar.DiscussionVisible = false;
			threadMenu.SetSelectionSource( new ThreadContextControl.SelectionSource( GetSelectedGarnefens ) );
			garnefenList.ContextMenuStrip = threadMenu.ctxMenu;
			ArticleDragAndDrop.SetupDragAndDropForTable( articleList, ArticleCommands );
			bookmarkHandler = new BookmarkList.BookmarksChangedHandler(UpdateBookmarks);
			// This subscribes to a shared singleton, so Dispose must remove the handler again.
			BookmarkList.Instance.BookmarksChanged += bookmarkHandler;
			UpdateBookmarks();
			
			uiNoResults.Init(this);
			
			WinUtil.Translate( Res, butSearchFromFile, optHeaders, optBinaries, labelCategory );
			SearchForm.AlignAndLocalizeControls( labelSearch, switchSearch, butSearch );
			
			langSelect.comboBox = switchSearch;
			WinUtil.InitColors( this );
		}
		
		
		/// <summary>
		/// Refills the drop-down list with thread-search bookmarks first, then file-search
		/// bookmarks. StartSearchFromBookmarkAction casts the selected item to Bookmark, so only
		/// Bookmark objects may be added here.
		/// </summary>
		private void UpdateBookmarks()
		{
			List<Bookmark> bookmarks = new List<Bookmark>();
			bookmarks.AddRange( BookmarkList.Instance.GetList( BookmarkType.SearchThread ) );
			bookmarks.AddRange( BookmarkList.Instance.GetList( BookmarkType.SearchFile ) );
			switchSearch.Items.Clear();
			switchSearch.Items.AddRange(bookmarks.ToArray() );
		}
		
		/// <summary>
		/// The keys given to the columns ("last", "size", "files", "newsgroup", "rating",
		/// "subject") are the names SortGarnefensAction matches on. The icon and state columns have
		/// no matching sort branch.
		/// </summary>
		private void InitializeColumnsGarnefens()
		{
			Table<Garnefen>.Column c;
			
			Table<Garnefen> m = garnefenList;
			
			c = m.AddColumn( "iconCol", "", 20 );
			c.MaxWidth = 20;
			c.AddImage( GetGarnefenImage, 20 );
			
			c = m.AddDateColumn( "last", Res.Get("last"), GetGarnefenDate, 70);
			c = m.AddSizeColumn( "size", Res.Get("size"), GetGarnefenSize, 55 ); 
			c = m.AddCountColumn( "files", Res.Get("files"), GetGarnefenCount, 45 );
			c = m.AddColumn( "newsgroup", Res.Get("newsgroup"), 200 );
			c.AddTextStyle( GetGarnefenGroup );
			
			c = m.AddColumn( "state", "", 16 );
			c.AddImage( GetGarnefenIcon, 16 );
			c.CanResize = false;
			c = m.AddRatingColumn( "rating", "", 44 );
			c.AddImage( GetGarnefenRating, 44 );
			
			AudioPlayerUtilWindows.AddColumnGarnefen( m );
			
			c = m.AddColumn( "subject", Res.Get("subject"), 800 );
			c.AddTextStyle( GetGarnefenSubject );
			
			m.Localize( Res, "garnefen_columns" );
			// Saved column settings are loaded after localization, under a key that differs from
			// the article table's key.
			m.LoadConfig( "search_result_garnefen" );
			
			// Keystrokes typed in the table are passed to the search box.
			m.RedirectInputToTextbox = TextControlAdapter.New( switchSearch );
		}
		
		private Image GetGarnefenRating( Garnefen garneFen )
		{
			return Images.Get( NntpUtil.GetThreadRatingStars(garneFen) );
		}
		
		private Image GetGarnefenImage( Garnefen subscr )
		{
			return Images.Get( NntpUtil.GetThreadIcon(subscr, true, true) );
		}
		
		private string GetGarnefenDate( Garnefen garnefen )
		{
			return NntpUtil.FormatDateYear( garnefen.LastDate );
		}
		
		private XTextStyle GetGarnefenSubject( Garnefen garnefen )
		{
			return NntpUtil.GetThreadTitle( garnefen );
		}
		
		private XTextStyle GetGarnefenCount( Garnefen garnefen )
		{
			return new XTextStyle( garnefen.CountFiles.ToString() );
		}
		
		private XTextStyle GetGarnefenGroup( Garnefen garnefen )
		{
			return GetGroupStyle( garnefen.Newsgroup );
		}
		
		private XTextStyle GetGarnefenSize( Garnefen garnefen )
		{
			return NntpUtil.FormatSizeStyle( garnefen.Size );
		}
		
		/// <summary>
		/// Only threads flagged as NFO get an icon. A null image leaves the cell empty.
		/// </summary>
		private Image GetGarnefenIcon( Garnefen garnefen )
		{
			return garnefen.IsNfo
				? Images.InfoSmall
				: null;
		}
        
        /// <summary>
        /// The article columns mirror the thread table. The state column cannot be sorted, and the
        /// keys "size", "poster", "date", "newsgroup" and "subject" are the names SortArticles
        /// checks.
        /// </summary>
        private void InitializeColumnsArticles()
        {
			Table<Article>.Column c = articleList.AddColumn( "stateArticle", "", 20 );
			c.MaxWidth = 20; c.CanSort = false;
			c.AddImage( GetStatus, 20 );
			
			c = articleList.AddSizeColumn( "size", Res.Get("size"), GetSize, 55); 
			
			c = articleList.AddColumn( "poster", Res.Get("poster"), 80 );
			c.AddText( GetAuthor );
			
			c = articleList.AddDateColumn( "date", Res.Get("date"), GetDate, 70); 

			c = articleList.AddColumn( "newsgroup", Res.Get("newsgroup"), 200 );
			c.AddTextStyle( GetNewsgroup );
			
			AudioPlayerUtilWindows.AddColumn( articleList );
			
			c = articleList.AddColumn( "subject", Res.Get("subject"), 800 ); 
			c.AddTextStyle( GetTitle );
			
			articleList.Localize( Res, "article_columns" );
			articleList.LoadConfig( "search_result_article" );
			articleList.RedirectInputToTextbox = TextControlAdapter.New( switchSearch );
		}
		
		public XTextStyle  GetSize( Article article )
		{
			return NntpUtil.FormatSizeStyle( article.Size );
		}
		
		public string  GetAuthor( Article article )
		{
			return NntpUtil.FormatAuthor( article.Author );
		}
		
		public XTextStyle  GetTitle( Article article )
		{
			return NntpUtil.FormatSubject( article);
		}
		
		public XTextStyle  GetNewsgroup( Article article)
		{
			return GetGroupStyle( article.Newsgroup );
		}
		
		/// <summary>
		/// Wraps a newsgroup name so that the table shortens it with the newsgroup rule when the
		/// column is narrow.
		/// </summary>
		private XTextStyle GetGroupStyle( string group )
		{
			XTextStyle r = new XTextStyle( group );
			r.Shorten = TextShortenAlgorithm.Newsgroup;
			return r;
		}
		
		public string GetDate( Article article )
		{
			return NntpUtil.FormatDateYear( article.Date );
		}
		
		public Image  GetStatus ( Article article )
		{
			return Images.Get( NntpUtil.GetArticleIcon(article, true, null) );
		}
		
		/// <summary>
		/// Sorts in place for the table's Sort event. For size, poster and subject the list is
		/// reversed when descending is asked for. For date, newsgroup and audio it is reversed when
		/// ascending is asked for. For example, an ascending date sort runs SortDate and then
		/// reverses. Any other column name leaves the list as it is.
		/// </summary>
		private void SortArticles( System.Collections.Generic.List<Article> list, string column, bool ascending )
		{
			if ( column == "size" )
			{ list.Sort( new Article.SortSize() ); if (!ascending) list.Reverse(); }
			
			if ( column == "poster" )
			{ list.Sort( new Article.SortAuthor() ); if (!ascending) list.Reverse(); }
			
			if ( column == "subject" )
			{ Article.SortBySubject(list); if (!ascending) list.Reverse(); }
			
			if ( column == "date" )
			{ list.Sort( new Article.SortDate() ); if (ascending) list.Reverse(); }
			
			if ( column == "newsgroup" )
			{ list.Sort( new Article.SortNewsgroup() ); if (ascending) list.Reverse(); }
			
			if ( column == "audio" )
			{ list.Sort( new Article.SortAudio() ); if (ascending) list.Reverse(); }
		}
        
        /// <summary>
        /// Cancels any running search and unhooks the handlers on the static and singleton events,
        /// so they stop calling into a disposed control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if( disposing )
            {
				DestroySearch();

				BookmarkList.Instance.BookmarksChanged -= bookmarkHandler;
				AppEvents.StatusChanged -= statusChangedHandler;
				if(components != null)
                    components.Dispose();
            }
            base.Dispose( disposing );
        }
        
        
        #region Designer

        /// <summary>
        /// Designer-built layout. Both tables start hidden at the same spot below the bars, and
        /// buttonsBar and threadButtonBar both sit at (0, 88), since only one of each pair is shown
        /// at a time. butSearch starts disabled until text is typed.
        /// </summary>
        private void InitializeComponent()
        {
			this.labelSearch = new System.Windows.Forms.Label();
			this.articleList = new NntpApp.controls.TableArticle();
			this.butSearch = new System.Windows.Forms.Button();
			this.articleContextMenu = new ZalraDor.forms.ArticleContextMenu();
			this.buttonsBar = new NntpApp.forms.ArticleButtonsBar();
			this.switchCategory = new System.Windows.Forms.ComboBox();
			this.labelCategory = new System.Windows.Forms.Label();
			this.garnefenList = new NntpApp.controls.TableGarnefen();
			this.optHeaders = new System.Windows.Forms.RadioButton();
			this.optBinaries = new System.Windows.Forms.RadioButton();
			this.switchSearch = new System.Windows.Forms.ComboBox();
			this.butSearchFromFile = new System.Windows.Forms.Button();
			this.threadMenu = new NntpApp.forms.ThreadContextControl();
			this.threadButtonBar = new NntpApp.forms.ThreadButtonBar();
			this.uiNoResults = new ZalraDor.search.ZalraDorNoResultsControl();
			this.langSelect = new LanguageSelectControl();
			this.SuspendLayout();
			// 
			// labelSearch
			// 
			this.labelSearch.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.labelSearch.Location = new System.Drawing.Point(8, 16);
			this.labelSearch.Name = "labelSearch";
			this.labelSearch.Size = new System.Drawing.Size(76, 23);
			this.labelSearch.TabIndex = 1;
			this.labelSearch.Text = "Search for:";
			this.labelSearch.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// articleList
			// 
			this.articleList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.articleList.BackColor = System.Drawing.SystemColors.Control;
			this.articleList.CanChangeSelection = true;
			this.articleList.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.articleList.HeaderHeight = 18;
			this.articleList.ItemHeight = 16;
			this.articleList.Location = new System.Drawing.Point(8, 120);
			this.articleList.Name = "articleList";
			this.articleList.ScrollBarAlwaysVisible = false;
			this.articleList.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.articleList.Size = new System.Drawing.Size(768, 447);
			this.articleList.TabIndex = 2;
			this.articleList.Visible = false;
			this.articleList.SelectionChanged += new NntpApp.controls.Table<NntpApp.nntp.Article>.SelectionChangedHandler(articleList_SelectionChanged);
			this.articleList.Search += new NntpApp.controls.Table<NntpApp.nntp.Article>.SearchHandler(articleList_Search);
			this.articleList.Sort += new NntpApp.controls.Table<NntpApp.nntp.Article>.SortEventHandler(SortArticles);
			this.articleList.ClickItem += new NntpApp.controls.Table<NntpApp.nntp.Article>.ClickItemHandler(articleList_Click);
			this.articleList.KeyDown += new System.Windows.Forms.KeyEventHandler(articleList_KeyDown);
			this.articleList.DoubleClickItem += new NntpApp.controls.Table<NntpApp.nntp.Article>.ClickItemHandler(SmallTableArticle_DoubleClick);
			// 
			// butSearch
			// 
			this.butSearch.Enabled = false;
			this.butSearch.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.butSearch.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.butSearch.Location = new System.Drawing.Point(352, 15);
			this.butSearch.Name = "butSearch";
			this.butSearch.Size = new System.Drawing.Size(56, 23);
			this.butSearch.TabIndex = 5;
			this.butSearch.Text = "Search";
			this.butSearch.Click += new System.EventHandler(this.butSearch_Click);
			// 
			// articleContextMenu
			// 
			this.articleContextMenu.Location = new System.Drawing.Point(32, 280);
			this.articleContextMenu.Name = "articleContextMenu";
			this.articleContextMenu.Size = new System.Drawing.Size(120, 20);
			this.articleContextMenu.TabIndex = 9;
			this.articleContextMenu.Visible = false;
			// 
			// buttonsBar
			// 
			this.buttonsBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.buttonsBar.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(240)), ((System.Byte)(240)), ((System.Byte)(240)));
			this.buttonsBar.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
			this.buttonsBar.Location = new System.Drawing.Point(0, 88);
			this.buttonsBar.Name = "buttonsBar";
			this.buttonsBar.ShowSize = true;
			this.buttonsBar.Size = new System.Drawing.Size(784, 32);
			this.buttonsBar.TabIndex = 10;
			this.buttonsBar.Visible = false;
			this.buttonsBar.BeforeAction += new NntpApp.forms.ArticleButtonsBar.BeforeActionHandler(buttonsBar_BeforeAction);
			// 
			// switchCategory
			// 
			this.switchCategory.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.switchCategory.ItemHeight = 13;
			this.switchCategory.Location = new System.Drawing.Point(88, 48);
			this.switchCategory.Name = "switchCategory";
			this.switchCategory.Size = new System.Drawing.Size(120, 21);
			this.switchCategory.TabIndex = 11;
			this.switchCategory.SelectedIndexChanged += new System.EventHandler(this.switchCategory_SelectedIndexChanged);
			// 
			// labelCategory
			// 
			this.labelCategory.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.labelCategory.Location = new System.Drawing.Point(8, 48);
			this.labelCategory.Name = "labelCategory";
			this.labelCategory.Size = new System.Drawing.Size(72, 23);
			this.labelCategory.TabIndex = 12;
			this.labelCategory.Text = "in category:";
			this.labelCategory.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// garnefenList
			// 
			this.garnefenList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
			| System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.garnefenList.BackColor = System.Drawing.SystemColors.Control;
			this.garnefenList.CanChangeSelection = true;
			this.garnefenList.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.garnefenList.HeaderHeight = 18;
			this.garnefenList.ItemHeight = 16;
			this.garnefenList.Location = new System.Drawing.Point(224, 120);
			this.garnefenList.Name = "garnefenList";
			this.garnefenList.ScrollBarAlwaysVisible = false;
			this.garnefenList.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.garnefenList.Size = new System.Drawing.Size(550, 444);
			this.garnefenList.TabIndex = 15;
			this.garnefenList.Visible = false;
			this.garnefenList.SelectionChanged += new NntpApp.controls.Table<NntpApp.nntp.Garnefen>.SelectionChangedHandler(garnefenList_SelectionChanged);
			this.garnefenList.Search += new NntpApp.controls.Table<NntpApp.nntp.Garnefen>.SearchHandler(garnefenList_Search);
			this.garnefenList.Sort += new NntpApp.controls.Table<NntpApp.nntp.Garnefen>.SortEventHandler(SortGarnefens);
			this.garnefenList.DoubleClickItem += new NntpApp.controls.Table<NntpApp.nntp.Garnefen>.ClickItemHandler(garnefenList_DoubleClick);
			// 
			// optHeaders
			// 
			this.optHeaders.Checked = true;
			this.optHeaders.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.optHeaders.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.optHeaders.Location = new System.Drawing.Point(220, 48);
			this.optHeaders.Name = "optHeaders";
			this.optHeaders.Size = new System.Drawing.Size(92, 24);
			this.optHeaders.TabIndex = 18;
			this.optHeaders.TabStop = true;
			this.optHeaders.Text = "show threads";
			this.optHeaders.CheckedChanged += new System.EventHandler(this.optHeaders_CheckedChanged);
			// 
			// optBinaries
			// 
			this.optBinaries.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.optBinaries.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.optBinaries.Location = new System.Drawing.Point(308, 48);
			this.optBinaries.Name = "optBinaries";
			this.optBinaries.Size = new System.Drawing.Size(64, 24);
			this.optBinaries.TabIndex = 19;
			this.optBinaries.Text = "show files";
			// 
			// switchSearch
			// 
			this.switchSearch.ItemHeight = 13;
			this.switchSearch.Location = new System.Drawing.Point(88, 16);
			this.switchSearch.Name = "switchSearch";
			this.switchSearch.Size = new System.Drawing.Size(256, 21);
			this.switchSearch.TabIndex = 20;
			this.switchSearch.TextChanged += new System.EventHandler(this.switchSearch_TextChanged);
			this.switchSearch.SelectedValueChanged += new System.EventHandler(this.switchSearch_SelectedValueChanged);
			// 
			// butSearchFromFile
			// 
			this.butSearchFromFile.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.butSearchFromFile.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.butSearchFromFile.Location = new System.Drawing.Point(412, 15);
			this.butSearchFromFile.Name = "butSearchFromFile";
			this.butSearchFromFile.Size = new System.Drawing.Size(72, 23);
			this.butSearchFromFile.TabIndex = 22;
			this.butSearchFromFile.Text = "from file";
			this.butSearchFromFile.Visible = false;
			this.butSearchFromFile.Click += new System.EventHandler(this.butSearchFromFile_Click);
			// 
			// threadMenu
			// 
			this.threadMenu.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(240)), ((System.Byte)(240)), ((System.Byte)(240)));
			this.threadMenu.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
			this.threadMenu.Location = new System.Drawing.Point(32, 304);
			this.threadMenu.Name = "threadMenu";
			this.threadMenu.Size = new System.Drawing.Size(128, 16);
			this.threadMenu.TabIndex = 23;
			this.threadMenu.Visible = false;
			// 
			// threadButtonBar
			// 
			this.threadButtonBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.threadButtonBar.Location = new System.Drawing.Point(0, 88);
			this.threadButtonBar.Name = "threadButtonBar";
			this.threadButtonBar.Size = new System.Drawing.Size(784, 32);
			this.threadButtonBar.TabIndex = 25;
			this.threadButtonBar.Visible = false;
			// 
			// uiNoResults
			// 
			this.uiNoResults.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(240)), ((System.Byte)(240)), ((System.Byte)(240)));
			this.uiNoResults.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
			this.uiNoResults.Location = new System.Drawing.Point(16, 104);
			this.uiNoResults.Name = "uiNoResults";
			this.uiNoResults.Size = new System.Drawing.Size(656, 250);
			this.uiNoResults.TabIndex = 26;
			this.uiNoResults.Visible = false;
			// 
			// langSelect
			// 
			this.langSelect.Location = new System.Drawing.Point(389, 48);
			this.langSelect.Name = "langSelect";
			this.langSelect.Size = new System.Drawing.Size(216, 24);
			this.langSelect.TabIndex = 27;
			// 
			// ZalraDorSearchForm
			// 
			this.Controls.Add(this.langSelect);
			this.Controls.Add(this.uiNoResults);
			this.Controls.Add(this.threadButtonBar);
			this.Controls.Add(this.threadMenu);
			this.Controls.Add(this.butSearchFromFile);
			this.Controls.Add(this.switchSearch);
			this.Controls.Add(this.optBinaries);
			this.Controls.Add(this.optHeaders);
			this.Controls.Add(this.garnefenList);
			this.Controls.Add(this.switchCategory);
			this.Controls.Add(this.labelCategory);
			this.Controls.Add(this.articleContextMenu);
			this.Controls.Add(this.butSearch);
			this.Controls.Add(this.articleList);
			this.Controls.Add(this.labelSearch);
			this.Controls.Add(this.buttonsBar);
			this.Name = "ZalraDorSearchForm";
			this.Size = new System.Drawing.Size(784, 564);
			this.Load += new System.EventHandler(this.SearchPanelB_Load);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SmallSearchPanel_MouseDown);
			this.ResumeLayout(false);

        }
        #endregion
        
		
		/// <summary>
		/// Each edit turns the Search button on or off and narrows whichever result list is
		/// visible, using the raw results kept from the last search. Nothing happens to a list
		/// whose raw results are null.
		/// </summary>
		private void switchSearch_TextChanged(object sender, EventArgs e)
		{
			butSearch.Enabled = StringUtil.IsNotEmpty( switchSearch.Text );
			if ( articleList.Visible && articles != null )
				ShowFilteredArticlesNoSearch( switchSearch.Text, articles );
			else if ( garnefenList.Visible && garnefens != null )
				ShowFilteredGarnefensNoSearch( switchSearch.Text, garnefens );
			// When the first character arrives with the caret still at 0, the box takes focus and
			// the caret moves after that character, so further typing appends instead of going in
			// front of it.
			if (switchSearch.SelectionStart == 0 && switchSearch.Text.Length == 1) 
			{
				switchSearch.Focus();
				switchSearch.Select(switchSearch.Text.Length, 0);
			}
			
			UpdateSettings();
		}
		
		private void UpdateSettings()
		{
		}
		
		/// <summary>
		/// Keeps the files whose subject plus author match the parsed query. If parsing gives null,
		/// every file is kept. Scroll, sort, selection and focus are reset because the rows no
		/// longer match the old positions.
		/// </summary>
		private void ShowFilteredArticlesNoSearch( string search, List<Article> files )
		{
			List<Article> buffer = new List<Article>();
			StringSearch s = StringSearch.Parse( search );
			if ( s != null )
			{
				foreach ( Article a in files )
					if ( MatchesSearchString( s, a.Subject, a.Author ) )
						buffer.Add( a );
			}
			else
				buffer.AddRange(files);
			
			articleList.ScrollTo(0);
			articleList.SetNoSort();
			articleList.SetNoSelection();
			articleList.SetNoFocus();
			articleList.Items = buffer;
			articleList.Refresh();
		}
		
		/// <summary>
		/// The thread version of the same filter, which matches against title and user.
		/// </summary>
		private void ShowFilteredGarnefensNoSearch( string search, List<Garnefen> garnefens )
		{
			List<Garnefen> buffer = new List<Garnefen>();
			StringSearch s = StringSearch.Parse( search );
			if ( s != null )
			{
				foreach ( Garnefen a in garnefens )
					if ( MatchesSearchString( s, a.Title, a.User ) )
						buffer.Add( a );
			}
			else
				buffer.AddRange(garnefens);
			
			garnefenList.ScrollTo(0);
			garnefenList.SetNoSort();
			garnefenList.SetNoSelection();
			garnefenList.SetNoFocus();
			garnefenList.Items = buffer;
			garnefenList.Refresh();
		}
		
		/// <summary>
		/// Joins the fields, each with a leading space, and runs the query once on the result. For
		/// example, ("Foo", "bob") becomes " Foo bob", so a term can match in either field. A null
		/// query matches nothing.
		/// </summary>
		private bool MatchesSearchString( StringSearch search, params string[] strList )
		{
            if (search == null) return false;
            
            StringBuilder all = new StringBuilder();
			foreach ( string s in strList ) {
				all.Append(" ");
				all.Append( s );
			}
			
			return search.Search( all.ToString() );
		}
		
		
        private void butSearch_Click(object sender, EventArgs e)
        {
			StartSearch();
        }

		/// <summary>
		/// Only sets the Cancel flag. The old thread may still call back, but its callback ignores
		/// a result object that is no longer held in this field.
		/// </summary>
		private void DestroySearch()
		{
			if ( thread != null )
			{
				thread.Cancel = true;
				thread = null;
			}
			
			garnefens = null;
			articles = null;
		}
		
		/// <summary>
		/// DestroySearch runs first, so an empty query or a link still clears the previous results
		/// state. Text that opens a link or a newsgroup does not start a search.
		/// </summary>
		private void StartSearch()
		{
			DestroySearch();
			string searchText = switchSearch.Text;
			string searchCategory = GetSelectedCategory().Code;
			
			if ( StringUtil.IsEmpty(searchText) )
				return;
			
			if ( GoToLinkIfAny( searchText ) )
				return;
			
			// The inputs are disabled and all result views are hidden until the first callback
			// decides what to show.
			WinUtil.SetBusy( this, true );
			EnableUI( false );
			switchSearch.Focus();
			SetSearch( searchText );
			
			articleList.Visible = false;
			garnefenList.Visible = false;
			buttonsBar.Visible = false;
			threadButtonBar.Visible = false;
			uiNoResults.Visible = false;
			butSearchFromFile.Visible = false;

			searchId = -1;
			
			thread = new ServerSearchThread();
			thread.SearchQuery = searchText;
			thread.SearchCategory = searchCategory;
			thread.SearchFiles = GetSelectedSearchTarget() == SearchTarget.Articles;
			
			// The callback runs on the search thread. It gives up if the control is gone or has no
			// window handle, because BeginInvoke needs one. Otherwise it posts the work to the UI
			// thread.
			thread.Start( delegate( ServerSearchThread result, bool finished )
			{
				if ( IsDisposed || !IsHandleCreated )
					return;
                BeginInvoke( new ThreadStart( delegate() 
				{
					// A result that is no longer the current thread belongs to a replaced or
					// cancelled search and is ignored.
					if ( result != thread || IsDisposed )
						return;
					// Busy state and inputs are restored only on the last callback. Earlier
					// partial callbacks still update the list.
					if (finished)
					{
						WinUtil.SetBusy( this, false );
						EnableUI( true );
						switchSearch.Focus();
					}

					if ( result.Error != null )
					{
						ZalraDorUtil.Error( this, result.Error );
						return;
					}

					// The current option decides which list is filled.
					if ( GetSelectedSearchTarget() == SearchTarget.Articles )
					{		
						// Fewer than 50 results outside the "pre1999" category offers to create a
						// watch. For example, 12 results in "other" gives true, and 50 results
						// gives false.
						bool refreshOnMoreResults = result.FoundFiles.Count < 50 && searchCategory != "pre1999"; 
						ShowSearchResultFiles( searchText, result.FoundFiles, refreshOnMoreResults);
						articles = result.FoundFiles;

					}
					else
					{
						bool refreshOnMoreResults = result.FoundFilesgroups.Count < 50 && searchCategory != "pre1999"; 
						ShowSearchResultGarnefens( searchText, result.FoundFilesgroups, refreshOnMoreResults );
						garnefens = result.FoundFilesgroups;
					}
				} ) );
			} );

			
		}
		
		/// <summary>
		/// Turns the inputs on or off during a search. The result lists and bars are not affected.
		/// </summary>
		private void EnableUI( bool enabled )
		{
			switchSearch.Enabled = enabled;
			butSearch.Enabled = enabled;
			butSearchFromFile.Enabled = enabled;
			switchCategory.Enabled = enabled;
			optBinaries.Enabled = enabled;
			optHeaders.Enabled = enabled;
		}
		
		/// <summary>
		/// The raw count is recorded before filtering, so a callback with the same raw count as the
		/// last one shown is skipped. For example, callbacks with 20, 20 and 35 files draw the list
		/// twice. When every file is filtered out, the no-results view is shown instead.
		/// </summary>
		private void ShowSearchResultFiles( string searchText, List<Article> files, bool refreshOnMoreResults  )
		{
			if(searchId == files.Count) {
				return;
			}
			searchId = files.Count;
			FilterSearchResults filteraction = new FilterSearchResults();
			files = filteraction.FilterArticles( files );
			if ( files.Count == 0 )
			{
				ShowNoResults( searchText );
				return;
			}
			HideNoResults();

			// The Search button is turned on here even while the search is still running.
			butSearch.Enabled = true;
			butSearchFromFile.Visible = refreshOnMoreResults && AppConfig.Instance.IsAccountConfigured;
			buttonsBar.Visible = true;

			articleList.SetNoSelection();
			articleList.SetNoFocus();
			articleList.SetNoSort();
			articleList.ScrollTo(0);
			articleList.Items = files;
			articleList.Visible = true;
			articleList.Refresh();
		}
		
		/// <summary>
		/// The thread version of ShowSearchResultFiles, which uses the same count check, filtering
		/// and no-results handling. The results are logged before and after filtering.
		/// </summary>
		private void ShowSearchResultGarnefens( string searchText, List<Garnefen> garnefens, bool refreshOnMoreResults  )
		{
			AppLog.Trace( "[search]", "threads: " + garnefens.Count + " new results arrived");
			if(searchId == garnefens.Count) {
				return;
			}
			searchId = garnefens.Count;
			FilterSearchResults filteraction = new FilterSearchResults();
			garnefens = filteraction.FilterGarnefens( garnefens );
			if ( garnefens.Count == 0 )
			{
				ShowNoResults( searchText );
				return;
			}
			AppLog.Trace( "[search]", "threads: " + garnefens.Count + " have remained after filtering");
			HideNoResults();

			butSearch.Enabled = true;
			butSearchFromFile.Visible = refreshOnMoreResults && AppConfig.Instance.IsAccountConfigured;
			threadButtonBar.Visible = true;

			garnefenList.SetNoSelection();
			garnefenList.SetNoFocus();
			garnefenList.SetNoSort();
			garnefenList.ScrollTo(0);
			garnefenList.Items = garnefens;
			garnefenList.Visible = true;
			garnefenList.Refresh();
		}
		
		/// <summary>
		/// Hides both tables and both bars, and offers the watch button whenever an account is set
		/// up, whatever the result count.
		/// </summary>
		private void ShowNoResults(string searchText)
		{
			garnefenList.Visible = false;
			articleList.Visible = false;
			buttonsBar.Visible = false;
			threadButtonBar.Visible = false;
			uiNoResults.SetSearchText(searchText);
			uiNoResults.Visible = true;
			butSearchFromFile.Visible = AppConfig.Instance.IsAccountConfigured;
		}
		private void HideNoResults()
		{
			uiNoResults.Visible = false;
			butSearchFromFile.Visible = false;
		}
		
		private SearchTarget GetSelectedSearchTarget()
		{
			SearchTarget target;
			if ( optBinaries.Checked )
				target = SearchTarget.Articles;
			else
				target = SearchTarget.Garnefens;
			return target;
		}
		
		/// <summary>
		/// Checking one radio button unchecks the other, which raises optHeaders_CheckedChanged and
		/// so resets the view through SetViewMode.
		/// </summary>
		private void SetSearchTarge( SearchTarget target ) 
		{
			if ( target == SearchTarget.Articles )
				optBinaries.Checked = true;
			else
				optHeaders.Checked = true;
		}
		
		/// <summary>
		/// This cast assumes the combo box holds only ServerCategory items, as filled in the
		/// constructor.
		/// </summary>
		private ServerCategory GetSelectedCategory()
		{
			return (ServerCategory)switchCategory.SelectedItem;
		}
		
        public override void CmdStartSearch()
        {
			butSearch_Click( null, null );
        }
        
        public override void CmdSelected()
        {
			switchSearch.Focus();
		}

		public override string GetSearchText()
		{
			return switchSearch.Text;
		}

		/// <summary>
		/// Ignored while the panel is hidden. Setting Text raises switchSearch_TextChanged before
		/// both tables are emptied.
		/// </summary>
		public override void SetSearchText( string text )
		{
			if ( !Visible )
				return;
			
			switchSearch.Text = text;
			switchSearch.SelectAll();
			
			articleList.Items.Clear();
			articleList.Refresh();
			garnefenList.Items.Clear();
			garnefenList.Refresh();
		}
		
		private void SmallTableSelector_SelectedIndexChanged(object sender, EventArgs e)
		{
			Close();
		}
		
		/// <summary>
		/// Posts a repaint of both tables to the UI thread without waiting, so the handler can be
		/// raised from any thread.
		/// </summary>
		private void OnStatusChangedHandler()
		{
			ThreadUtilWindows.RunInMainThreadNoWait( this, delegate { articleList.Refresh(); garnefenList.Refresh(); } );
		}

		/// <summary>
		/// A double-click downloads when the cell action is "download", and otherwise opens the
		/// file or downloads it.
		/// </summary>
		private void SmallTableArticle_DoubleClick(Article article, int count, string action)
		{			
			if ( action == "download" )
				ArticleCommands.DownloadArticle( article );
			else
				ArticleCommands.OpenOrDownload( article );
		}
		
		/// <summary>
		/// A single click acts only on the "download" action.
		/// </summary>
		private void articleList_Click(Article article, int count, string action )
		{			
			if ( action == "download" )
				ArticleCommands.DownloadArticle( article );
		}

		
		private void buttonsBar_BeforeAction()
		{
			articleList.Focus();
		}

		private void articleList_SelectionChanged(List<Article> selectedItems)
		{
			buttonsBar.SelectionChanged();
		}
		
		/// <summary>
		/// The "jpg" and "dvd" categories switch the target to files, which through the radio event
		/// also hides the current results.
		/// </summary>
		private void switchCategory_SelectedIndexChanged(object sender, EventArgs e)
		{
			if ( GetSelectedCategory().Code == "jpg" || GetSelectedCategory().Code == "dvd" )
				SetSearchTarge( SearchTarget.Articles );
			
			UpdateSettings();
			
			switchSearch.Focus();
		}
		
		/// <summary>
		/// Hides every result view. The stored raw results are kept.
		/// </summary>
		private void SetViewMode( SearchTarget mode )
		{
			SetSearchTarge( mode );
			articleList.Visible = false;
			garnefenList.Visible = false;
			buttonsBar.Visible = false;
			threadButtonBar.Visible = false;
			uiNoResults.Visible = false;
			butSearchFromFile.Visible = false;
		}
		
		private void ClearResults()
		{
			articleList.Items = new List<Article>();
			articleList.ScrollTo(0);
			articleList.SetNoSelection();
			garnefenList.Items = new List<Garnefen>();
			garnefenList.ScrollTo(0);
			garnefenList.SetNoSelection();
			threadButtonBar.SetThreads( new List<Garnefen>() );
			HideNoResults();
		}
		
		private void garnefenList_DoubleClick(Garnefen garnefen, int count, string action)
		{
			AppCommandsWindows.Instance.GarnefenList_OnDoubleClick( this, garnefen, action );
		}

		private void SortGarnefens( List<Garnefen> list, string column, bool ascending )
		{
			// Assigning to the parameter has no effect outside this method. The sort works because
			// SortGarnefensAction changes the caller's list in place.
			list = SortGarnefensAction( list, column, ascending );
		}

		/// <summary>
		/// Garnefens are always sorted in place. For "last", "size" and "files", the ascending
		/// flag is flipped after sorting, so "ascending" puts the largest or latest first, the same
		/// as the date rule for articles. "type" is sorted after that flip, so it keeps the normal
		/// direction. An unknown column leaves the order as it was, but it is still reversed if
		/// descending is asked for.
		/// </summary>
		private List<Garnefen> SortGarnefensAction( List<Garnefen> list, string column, bool ascending )
		{
			if ( column == "last" )
				list.Sort( new Garnefen.SortLastDate() );
			
			if ( column == "size" )
				list.Sort( new Garnefen.SortSize() );
			
			if ( column == "files" )
				list.Sort( new Garnefen.SortCount() );
			
			if ( column == "newsgroup" )
				list.Sort( new Garnefen.SortNewsgroup() );
			
			if ( column == "subject" )
				list.Sort( new Garnefen.SortTitle() );
			
			if ( column == "rating" )
				list.Sort( new Garnefen.SortRating() );
	
			if ( column == "renamed" )
				list.Sort( new Garnefen.SortRenamed() );
			
			if ( column == "nfo" )
				list.Sort( new Garnefen.SortNFO() );
			
			if ( column == "audio" )
				list.Sort( new Garnefen.SortAudio() );
			
			if ( column == "last" || column == "size" || column == "files" )
				ascending = !ascending;
			
			if ( column == "type" )
				list.Sort( new Garnefen.SortType() );
			
			if ( !ascending )
				list.Reverse();
				
			return list;
		}
		
		private Garnefen GetSelectedGarnefen()
		{
			return garnefenList.GetSelectedItem() as Garnefen;
		}
		
		private List<Garnefen> GetSelectedGarnefens()
		{
			return garnefenList.GetSelectedItems();
		}

		
		/// <summary>
		/// Returns null when no file is selected.
		/// </summary>
		private string GetSelectedArticleNewsgroup()
		{
			Article a = articleList.GetSelectedItem() as Article;
			if ( a == null )
				return null;
			
			return a.Newsgroup;
		}
		
		private void optHeaders_CheckedChanged(object sender, EventArgs e)
		{
			switchSearch.Focus();
			SetViewMode( GetSelectedSearchTarget() );
			UpdateSettings();
		}

		/// <summary>
		/// Fills the search box for a file search. Setting Text filters any results still on screen
		/// through switchSearch_TextChanged. The query is sent only if startQuery is true.
		/// </summary>
		public void OpenSearchFile( string searchText, string category, bool startQuery )
		{
			SelectCategory( category );
			SetSearchTarge( SearchTarget.Articles );
			switchSearch.Text = searchText;
			if ( startQuery )
				StartSearch();
		}

		public void OpenSearchThread( string searchText, string category, bool startQuery )
		{
			SelectCategory( category );
			SetSearchTarge( SearchTarget.Garnefens );
			switchSearch.Text = searchText;
			if ( startQuery )
				StartSearch();
		}

		/// <summary>
		/// An unknown code leaves the current selection. If several items share a code, the last
		/// one wins.
		/// </summary>
		private void SelectCategory( string category )
		{
			foreach ( ServerCategory scat in switchCategory.Items )
			{
				if ( scat.Code == category )
					switchCategory.SelectedItem = scat;
			}
		}
		
		/// <summary>
		/// A single selected thread in thread mode gives a bookmark to that thread. Otherwise the
		/// query text, category and target make a search bookmark, and empty text gives null.
		/// </summary>
		public Bookmark  GetBookmark()
		{
            SearchTarget target = GetSelectedSearchTarget();

            if ( target == SearchTarget.Garnefens ) {
                List<Garnefen> items = GetSelectedGarnefens();
                if ( items.Count == 1 ) {
                    return ZalraDorUtil.CreateBookmark( items[0] );
                }
            }

            string searchText = switchSearch.Text;
			if ( StringUtil.IsNotEmpty( searchText ) )
			{
				string category = GetSelectedCategory().Code;

				if ( target == SearchTarget.Articles )
				{
					Bookmark b = new Bookmark();
					b.Name = switchSearch.Text;
					b.Link = ZalraDorLink.NewSearchFileLink( switchSearch.Text, category ).ToString();
					b.TargetType = BookmarkType.SearchFile;
					return b;
				}
				else if ( target == SearchTarget.Garnefens )
				{
					Bookmark b = new Bookmark();
					b.Name = switchSearch.Text;
					b.Link = ZalraDorLink.NewSearchThreadLink( switchSearch.Text, category ).ToString();
					b.TargetType = BookmarkType.SearchThread;
					return b;
				}
			}
			return null;
		}
       
        private void StartSearchFromBookmark()
        {
			StartSearchFromBookmarkAction( false );
        }
        
        /// <summary>
        /// Restores the selected bookmark's query. The file and thread checks are separate, and a
        /// link that cannot be parsed does nothing.
        /// </summary>
        private void StartSearchFromBookmarkAction( bool startQuery )
        {
	        Bookmark bookmark = (Bookmark) switchSearch.SelectedItem;
	        if ( bookmark != null )
	        {
	        	ZalraDorLink link = ZalraDorLink.ParseLink( bookmark.Link );
	        	
	        	if ( link != null && link.IsSearchFile )
	        		OpenSearchFile( link.SearchText, link.SearchCategory, startQuery );
	        	
	        	if ( link != null && link.IsSearchThread )
	        		OpenSearchThread( link.SearchText, link.SearchCategory, startQuery );
			}
        }
        
        /// <summary>
        /// Acts only when the watch button is offered and the inputs are enabled, so it does
        /// nothing during a search.
        /// </summary>
        public void CreateNotification()
        {
        	if ( butSearchFromFile.Visible && butSearchFromFile.Enabled )
        		butSearchFromFile_Click( this, EventArgs.Empty );
        }

		/// <summary>
		/// Prepares a watch for the current query that lasts 30 days and allows at most 10 results,
		/// and opens it in the config dialog instead of saving it directly. An empty category code
		/// becomes "other".
		/// </summary>
		private void butSearchFromFile_Click(object sender, EventArgs e)
		{
			string searchText = GetSearchText();
			string category = GetSelectedCategory().Code;
			if ( category == "" ) category = "other";
			
			Watch watch = new Watch();
			watch.QueryStr = searchText;
			watch.Name = searchText;
			watch.Category = category;
			watch.ValidUntil = DateTime.Now.AddDays(30);
			watch.MaxResults = 10;
			watch.Enabled = true;
			
			AppCommandsWindows.Instance.OpenWatchConfig( watch );
		}
		
		/// <summary>
		/// Ctrl+A selects all files through the commands and marks the key as handled so the table
		/// does not act on it too.
		/// </summary>
		private void articleList_KeyDown(object sender, KeyEventArgs e)
		{
			if ( e.KeyCode == Keys.A && e.Control )
			{
				e.Handled = true;
				ArticleCommands.SelectAll();
        	}
		}
		
		/// <summary>
		/// The subject is lowercased but the text is used as given, so the match ignores case only
		/// when the text is already lowercase.
		/// </summary>
		private bool articleList_Search( object item, string text )
		{
			Article nzbFile = item as Article;
			return nzbFile.Subject.ToLower().IndexOf(text) != -1;
		}
		
		private bool garnefenList_Search( object item, string text )
		{
			return ((Garnefen)item).Title.ToLower().IndexOf(text) != -1;
		}
		
		private void garnefenList_SelectionChanged(List<Garnefen> selectedItems)
		{
			threadButtonBar.SetThreads( selectedItems );
		}
		
		/// <summary>
		/// Deferred with BeginInvoke so the query is restored after the combo box has finished
		/// changing its selection. An index of -1, such as after typing, is ignored.
		/// </summary>
		private void switchSearch_SelectedValueChanged(object sender, EventArgs e)
		{
			if ( switchSearch.SelectedIndex >= 0 ) {
				BeginInvoke( new ThreadStart( StartSearchFromBookmark ) );
			}
		}
		
		
		/// <summary>
		/// Tries a program link first, then a newsgroup name. True means the input was handled and
		/// no search should run.
		/// </summary>
		private bool GoToLinkIfAny(string url)
		{
			if( ZalradorLinkUtil.OpenIfValidLink(this, url, true) ) return true;
			if( GoToNewsgroupIfAny(url) ) return true;
			
			return false;
		}
		
		/// <summary>
		/// A fixed link prefix is removed first. Only names that start with "alt.", do not contain
		/// ".binaries." and appear in the full group list open a group. For example,
		/// "alt.a.binaries.b" returns false.
		/// </summary>
		private bool GoToNewsgroupIfAny( string group)
		{
            group = group.Trim();
			if ( group.StartsWith("http://zalrador.de/#") )
				group = group.Replace("http://zalrador.de/#", "");
			
			if( ! group.StartsWith("alt.") || group.Contains(".binaries.") || ! NewsgroupList.AllGroups.Contains( group ) )
				return false;

			AppCommandsWindows.Instance.OpenNewsgroup( group );
			return true;
		}
		
		private void SearchPanelB_Load(object sender, EventArgs e)
		{
			// Control size depends on language. Calc absolut width
			using ( Graphics g = CreateGraphics() )
			{
				// The labels get at least 60 pixels and the width of the longer label, and each
				// combo box starts 5 pixels to the right of its label.
				int labelWidth = Math.Max( 60, Math.Max( labelSearch.PreferredWidth, labelCategory.PreferredWidth ) );
				labelSearch.Width = labelWidth;
				labelCategory.Width = labelWidth;
				switchSearch.Left = labelSearch.Right + 5;
				switchCategory.Left = labelCategory.Right + 5;
				
				WinUtil.FixButtons( g, butSearch, butSearchFromFile );
				
				WinUtil.FixLayout(g, switchSearch, 4, butSearch, 4, butSearchFromFile);
				WinUtil.FixLayout(g, switchCategory, 10, optHeaders, 4, optBinaries, 6, langSelect );
			}
		}
		
		private void SmallSearchPanel_MouseDown(object sender, MouseEventArgs e)
		{
			switchSearch.Focus();
		}
		
		/// <summary>
		/// Connects the shared article commands, used by the context menu, button bar and drag and
		/// drop, to this panel's file table and search box.
		/// </summary>
		private class ArticleCommands_this : ArticleCommands
		{
			private ZalraDorSearchForm form;
			
			public ArticleCommands_this( ZalraDorSearchForm form )
			{
				this.form = form;
			}
			
			public override List<Article> GetArticles()
			{
				return form.articleList.GetSelectedItems();
			}
			
			public override List<Article> GetAllArticles()
			{
				return new List<Article>( form.articleList.Items );
			}
			
			/// <summary>
			/// Takes the newsgroup from the first row and casts it to ServerArticle. With no rows
			/// it returns null.
			/// </summary>
			public override string GetGroupName()
			{
				if ( form.articleList.Items.Count == 0 )
					return null;
				
				return ((ServerArticle)form.articleList.Items[0]).Newsgroup;
			}
			
			/// <summary>
			/// Builds a thread-like Garnefen from the whole result list, titled with the query.
			/// MessageID is set only when there is at least one article.
			/// </summary>
			public override Garnefen GetThread()
			{
				Garnefen thread = new Garnefen();
				thread.Title = form.switchSearch.Text;
				if ( form.articleList.Items.Count > 0 )
					thread.MessageID = ((ServerArticle)form.articleList.Items[0]).MessageID;
				thread.Articles = GetAllArticles();
				return thread;
			}
			
			/// <summary>
			/// Selects the given files in the table and tells the button bar, so its buttons follow
			/// the new selection.
			/// </summary>
			public override void SelectArticles( List<Article> articles )
			{
				form.articleList.SetSelection( articles );
				form.buttonsBar.SelectionChanged();
				Refresh();
			}
			
			protected override void Refresh()
			{
				form.articleList.Refresh();
			}
		}
	}
}
