/*
 * Shows one newsgroup's files as a sortable table, one page of up to 250 articles at a time. Open
 * and every page change go through UpdatePageList, which signals any running DoSearchThread to
 * stop and starts a new one. That thread fetches the page through RpcClient off the UI thread and
 * hands the list back with Invoke to __ListArticles. __ListArticles sorts the list, fills the
 * table and rebuilds the page links and the previous/next buttons. MyArticleCommands gives the
 * buttons bar, context menu and drag and drop access to the table's selection and items.
 */
using NntpApp.nntp;
using NntpApp.controls;
using NntpApp.nntp.server;
using NntpApp.util;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.nntp.audio;

namespace NntpApp.forms
{
	public class NewsgroupFilePanel : UserControl
	{
		private static readonly XResource res = new XResource( "ng" );
		
		/// <summary>
		/// Number of articles requested per page; it is also the divisor when the total count is
		/// turned into a page count.
		/// </summary>
		const int PAGESIZE = 250;
		
		/// <summary>
		/// The fetch in progress, if any; it is replaced under lock(this), and a replaced one is
		/// only flagged through Stop, so it must check ShouldQuit before listing its result.
		/// </summary>
		private DoSearchThread searcher = null;
		private string groupName;
		private ArticleCommands articleCommands;
		/// <summary>
		/// Sort column and direction applied to every newly listed page; the table's Sort event
		/// updates them.
		/// </summary>
		private string __sortby = "Date";
		private NavigationButton navigationButton;
		private LinkListControl pageList;
		private TableArticle table;
		private bool __ascending = true;
		/// <summary>
		/// One-based page number; it stays 0 until Open sets it to 1.
		/// </summary>
		private int selectedPage = 0;
		private Label label1;
		private ArticleContextMenu articleCtxMenu;
		private StatusChangedHandler statusChangedListener;
		private ArticleButtonsBar articleButtonsBar;
		private System.ComponentModel.Container components = null;

		public NewsgroupFilePanel()
		{
			InitializeComponent();
			
			articleCommands = new MyArticleCommands( this );
			articleButtonsBar.ArticleCommands = articleCommands;
			articleCtxMenu.SetArticleCommands( articleCommands );
			
			navigationButton.NextClicked += SelectNext;
			navigationButton.PreviousClicked += SelectPrevious;
			
			navigationButton.AddHandler( this );
			
			navigationButton.AddHandler( table );
			
			this.table.ContextMenuStrip = articleCtxMenu.ctxMenu;
			
			__InitTable();
			
			ArticleDragAndDrop.SetupDragAndDropForTable( table, articleCommands );
			
			// The delegate is held in a field so Dispose can unsubscribe the same instance from
			// the static AppEvents event.
			statusChangedListener = StatusChanged;
			AppEvents.StatusChanged += statusChangedListener;
			
			WinUtil.Translate( res, label1 );
			
			articleCtxMenu.OpenNewsgroupVisible = false;
			
			WinUtil.InitColors(this);
		}

		public void Open( string newsgroup )
		{
			this.groupName = newsgroup;
			
			table.Focus();
			
			selectedPage = 1;
			// Marks page 1 visited using the same key format that __MakePageList builds for the
			// page links.
			VisitedLinks.Instance.SetVisited( __MakePageList(1 ) );
			
			UpdatePageList();
		}
		
		private void __InitTable()
		{
			// The icon column is pinned to 20 pixels wide.
			TableColumn column = table.AddColumn( "002", "", 20 );
			column.AddImage( __GetImage, 20 );
			column.MaxWidth = 20;
				
			column = table.AddDateColumn( "011", "012", __GetDate, 70 );
				
			column = table.AddColumn( "013", "014", 60 );
			column.AddText( __GetUsername );
			
			column = table.AddSizeColumn( "015", "016", __GetSize, 55 );
			AudioPlayerUtilWindows.AddColumn( table );
				
			column = table.AddColumn( "017", "018", 200 );
			column.AddText( __GetSubject );
				
			__sortby = "Date";
			__ascending = true;

			// The default sort is by date, ascending, and matches the fields so the first listed
			// page is ordered the same way the header shows.
			table.SetSort( __sortby, __ascending );
			table.Localize( res );
			table.LoadConfig( "newsgroup" );
		}

		private string __GetUsername( Article a )
		{
			return NntpUtil.FormatAuthor( a.Author );
		}

		private XTextStyle __GetSize( Article a )
		{
			return NntpUtil.FormatSizeStyle( a.Size );
		}

		private string __GetDate( Article a )
		{
			return NntpUtil.FormatDate( a.Date );
		}
		
		Image __GetImage( Article a )
		{
			return Images.Get( NntpUtil.GetArticleIcon( a, true, null ) );
		}
		
		string __GetSubject( Article a )
		{
			return a.Subject;
		}

		private void StatusChanged()
		{
			// StatusChanged can be raised off the UI thread, so the repaint is handed to the main
			// thread instead of touching the table here.
			ThreadUtilWindows.RunInMainThreadNoWait( this, __Refresh );
		}
		
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				// Stopping the searcher here lets a running fetch see Stop and return instead of
				// listing into a disposed panel.
				__StopSearcher();
				AppEvents.StatusChanged -= statusChangedListener;
				
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		#region Windows Form erzeugter Code

		private void InitializeComponent()
		{
			this.navigationButton = new NntpApp.controls.NavigationButton();
			this.pageList = new LinkListControl();
			this.table = new TableArticle();
			this.articleCtxMenu = new ArticleContextMenu();
			this.label1 = new System.Windows.Forms.Label();
			this.articleButtonsBar = new ArticleButtonsBar();
			this.SuspendLayout();
			this.navigationButton.Location = new System.Drawing.Point( 4, 36 );
			this.navigationButton.Name = "navigationButton";
			this.navigationButton.Size = new System.Drawing.Size( 140, 28 );
			this.navigationButton.TabIndex = 26;
			this.navigationButton.Visible = false;
			this.pageList.ColorMouseOver = System.Drawing.Color.Red;
			this.pageList.ColorNormal = System.Drawing.Color.MediumBlue;
			this.pageList.ColorText = System.Drawing.Color.Black;
			this.pageList.Font = new System.Drawing.Font( "Tahoma", 8F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
			this.pageList.FontText = new System.Drawing.Font( "Tahoma", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
			this.pageList.HSpace = 5;
			this.pageList.Location = new System.Drawing.Point( 200, 40 );
			this.pageList.Name = "pageList";
			this.pageList.Size = new System.Drawing.Size( 400, 20 );
			this.pageList.TabIndex = 24;
			this.pageList.Visible = false;
			this.table.Anchor = System.Windows.Forms.AnchorStyles.Bottom|(System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top|System.Windows.Forms.AnchorStyles.Left)|System.Windows.Forms.AnchorStyles.Right));
			this.table.BackColor = System.Drawing.SystemColors.Control;
			this.table.CanChangeSelection = true;
			this.table.Font = new System.Drawing.Font( "Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
			this.table.HeaderHeight = 18;
			this.table.ItemHeight = 16;
			this.table.Location = new System.Drawing.Point( 0, 68 );
			this.table.Name = "table";
			this.table.ScrollBarAlwaysVisible = false;
			this.table.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.table.Size = new System.Drawing.Size( 696, 332 );
			this.table.TabIndex = 23;
			this.table.SelectionChanged += this.ArticlesSelected;
			this.table.Search += this.SearchArticle;
			this.table.Sort += this.__Sort;
			this.table.ClickItem += this.TableClickItem;
			this.table.KeyDown += this.TableKeyDown;
			this.table.DoubleClickItem += this.TableDoubleClickItem;
			this.articleCtxMenu.Location = new System.Drawing.Point( 92, 240 );
			this.articleCtxMenu.Name = "contextMenu";
			this.articleCtxMenu.Size = new System.Drawing.Size( 75, 23 );
			this.articleCtxMenu.TabIndex = 29;
			this.articleCtxMenu.Visible = false;
			this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label1.Location = new System.Drawing.Point( 160, 40 );
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size( 40, 20 );
			this.label1.TabIndex = 30;
			this.label1.Text = "Messages";
			this.label1.Visible = false;
			this.articleButtonsBar.Anchor = ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
			| System.Windows.Forms.AnchorStyles.Right;
			this.articleButtonsBar.BackColor = System.Drawing.SystemColors.Control;
			this.articleButtonsBar.ForeColor = System.Drawing.Color.FromArgb( ( (int)( ( (byte)( 0 ) ) ) ), ( (int)( ( (byte)( 0 ) ) ) ), ( (int)( ( (byte)( 0 ) ) ) ) );
			this.articleButtonsBar.Location = new System.Drawing.Point(0, 0);
			this.articleButtonsBar.Name = "articleButtonsBar";
			this.articleButtonsBar.ShowSize = true;
			this.articleButtonsBar.Size = new System.Drawing.Size(696, 36);
			this.articleButtonsBar.TabIndex = 31;
			this.Controls.Add( this.navigationButton );
			this.Controls.Add( this.articleButtonsBar );
			this.Controls.Add( this.pageList );
			this.Controls.Add( this.label1 );
			this.Controls.Add( this.articleCtxMenu );
			this.Controls.Add( this.table );
			this.Name = "NewsgroupFilePanel";
			this.Size = new System.Drawing.Size( 696, 400 );
			this.Load += this.NewsgroupFilePanelLoad;
			this.ResumeLayout( false );
		}

		#endregion

		/// <summary>
		/// Handler for the table's Sort event: it remembers the choice so later pages are sorted
		/// the same way, then sorts the given list in place.
		/// </summary>
		void __Sort( List<Article> list, string a, bool c )
		{
			__sortby = a;
			__ascending = c;
			
			__Sort( list );
		}

		private void __Sort( List<Article> list )
		{
			NntpUtil.SortArticles( list, __sortby, __ascending );
		}
		
		void ArticlesSelected( List<Article> selectedItems )
		{
			articleButtonsBar.SelectionChanged();
		}
		
		void TableClickItem( object a, int col, string e )
		{
			// Only the "click" action starts a download; any other action string is ignored.
			if (e == "click")
				articleCommands.DownloadArticle( (Article)a );
		}
		
		void TableDoubleClickItem( object a, int col, string e )
		{
			articleCommands.OpenOrDownload( (Article)a );
		}
		
		/// <summary>
		/// Runs on the UI thread through Invoke from DoSearchThread and resets scroll position,
		/// focus and selection for the new page.
		/// </summary>
		private void __ListArticles( List<Article> articles, int countPages )
		{
			__Sort( articles );
			table.Items = articles;
			
			table.ScrollTo( 0 );
			table.SetNoFocus();
			table.SetNoSelection();
			table.Refresh();
			
			this.pageList.Visible = true;
			this.pageList.SetupPages( this.selectedPage, countPages, 8, this.__ClickPage, __MakePageList(-1) );
			this.label1.Visible = true;
			
			this.articleButtonsBar.SelectionChanged();

			navigationButton.Visible = true;
			// Previous is enabled from page 2 on; Next is enabled while pages remain after the
			// current one.
			navigationButton.SetPreviousEnabled( selectedPage > 1 );
			navigationButton.SetNextEnabled( selectedPage < countPages );
		}
		
		string __MakePageList( int p )
		{
			// For example, group "alt.x" and page 3 give "=Group=alt.x&page=3"; p = -1 leaves the
			// number off, giving the prefix passed to SetupPages.
			return "=Group=" + this.groupName + "&page=" + (p == -1 ? "" : p.ToString());
		}

		public void Clear()
		{
			table.Items = new List<Article>();
			table.ScrollTo( 0 );
			table.SetNoSelection();
			table.SetNoFocus();
			table.Refresh();
		}

		public void TabSelected()
		{
			table.Focus();
		}
		
		/// <summary>
		/// a is the boxed int page number from a page link or from SelectNext/SelectPrevious.
		/// </summary>
		private void __ClickPage( object a )
		{
			this.selectedPage = (int)a;
			VisitedLinks.Instance.SetVisited( __MakePageList(this.selectedPage) );
			
			UpdatePageList();
		}
		
		private void UpdatePageList()
		{
			// The lock keeps stop-and-replace as one step relative to __StopSearcher, which
			// Dispose also calls.
			lock (this)
			{
				__StopSearcher();
				table.Clear();
				this.searcher = new DoSearchThread( this, this.groupName, this.selectedPage );
			}
		}
		
		private void __StopSearcher()
		{
			lock (this)
			{
				if (this.searcher != null)
				{
					searcher.Stop = true;
					this.searcher = null;
				}
			}
		}
		
		private class DoSearchThread
		{
			private NewsgroupFilePanel newsgroupPanel;
			private string groupName;
			private int selectedPage;
			private volatile bool stop = false;
			
			internal DoSearchThread( NewsgroupFilePanel newsgroupPanel, string groupName, int selectedPage )
			{
				this.newsgroupPanel = newsgroupPanel;
				this.groupName = groupName;
				this.selectedPage = selectedPage;
				
				ThreadUtil.StartThread( "DoSearchNG", run );
			}
			
			private void run()
			{
				try
				{
					if (ShouldQuit())
						return;
					
					WinUtil.SetBusy(true);
					try
					{
						// Pages are one-based, so page 3 starts at index (3-1)*250 = 500.
						int startIndex = (selectedPage-1)*PAGESIZE;
						int totalCount;
						
						List<Article> list;
						using (RpcClient client = new RpcClient(RpcClient.ServerType.Download))
						{
							list = client.GetGroupFiles( groupName, startIndex, PAGESIZE, out totalCount );
						}
						
						if (ShouldQuit())
							return;
						
						// Rounds up: 501 articles give (501+249)/250 = 3 pages. Max keeps the
						// current page inside the range, so 0 articles on page 1 still yields 1.
						int countPages = (totalCount + PAGESIZE - 1) / PAGESIZE;
						countPages = Math.Max( countPages, this.selectedPage );
						
						// Invoke waits until __ListArticles has finished on the UI thread.
						newsgroupPanel.Invoke( new DelListArticles( newsgroupPanel.__ListArticles ), new object[] { list, countPages } );
					}
					finally
					{
						WinUtil.SetBusy(false);
					}
				}
				catch (Exception ex)
				{
					// Errors from a fetch that was stopped or whose panel was disposed are dropped
					// without a message.
					if (!ShouldQuit())
						MessageBox.Show( ex.Message );
				}
			}
			
			private bool ShouldQuit()
			{
				return Stop || newsgroupPanel.IsDisposed;
			}
			
			internal bool Stop { get { return stop; } set { stop = value; } }
		}
		
		private delegate void DelListArticles( List<Article> articles, int p1 );
		
		private void SelectNext( Object sender, System.EventArgs b )
		{
			// No upper bound is checked here; SelectNext relies on __ListArticles disabling Next
			// on the last page.
			this.__ClickPage( this.selectedPage + 1 );
		}
		
		private void SelectPrevious( Object sender, System.EventArgs b )
		{
			if (this.selectedPage > 1)
				this.__ClickPage( this.selectedPage - 1 );
		}
		
		private void TableKeyDown( object sender, KeyEventArgs args )
		{
			if (args.KeyCode == Keys.A && args.Control)
			{
				args.Handled = true;
				articleCommands.SelectAll();
			}
		}
		
		private bool SearchArticle( object o, string s )
		{
			Article a = (Article)o;
			
			// Matches when the lowercased subject contains s exactly as given.
			return a.Subject.ToLower().IndexOf( s ) != -1;
		}
		
		private void NewsgroupFilePanelLoad( Object sender, EventArgs args )
		{
			using (Graphics graphics = CreateGraphics())
				WinUtil.FixLayout( graphics, navigationButton, label1, pageList );
		}
		
		private void __Refresh()
		{
			table.Refresh();
		}
		
		class MyArticleCommands : ArticleCommands
		{
			private NewsgroupFilePanel panel;
			
			public MyArticleCommands( NewsgroupFilePanel a )
			{
				this.panel = a;
			}

			public override List<Article> GetArticles()
			{
				return panel.table.GetSelectedItems();
			}

			public override List<Article> GetAllArticles()
			{
				return panel.table.Items;
			}

			public override string GetGroupName()
			{
				return panel.groupName;
			}
			
			/// <summary>
			/// Wraps the whole listed page as one pseudo-thread, using the group name as both
			/// MessageID and Newsgroup.
			/// </summary>
			public override Garnefen GetThread()
			{
				Garnefen t = new Garnefen();
				t.MessageID = panel.groupName;
				t.Newsgroup = panel.groupName;
				t.Title = "";
				t.Articles = GetAllArticles();
				return t;
			}

			public override void SelectArticles( List<Article> articles )
			{
				panel.table.SetSelection( articles );
				// Besides selecting rows, this also updates the buttons bar, the same as a user
				// selection does.
				panel.ArticlesSelected( articles );
				
				panel.table.Refresh();
			}

			protected override void Refresh()
			{
				panel.table.Refresh();
			}
		}
	}
}
