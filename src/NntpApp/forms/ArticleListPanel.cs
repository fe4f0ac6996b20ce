/*
 * Shows the articles of one thread in a sortable, searchable table, with a button bar and a
 * context menu that act on the selection. ThreadSelected loads the thread's articles from
 * SpoolFile, keeps an unfiltered copy in `articles`, and rebuilds the table on the UI thread. The
 * search box filters that copy by subject, and the result is re-sorted by the same `sort` method,
 * which uses the column and direction last reported by the table's Sort event. One nested
 * _ArticleCommands instance gives the button bar, context menu and drag-and-drop the current
 * selection, shown items, group name and thread. The search label and box are hidden when search
 * is switched off or when the button bar would reach them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.util;
using NntpApp.nntp;
using NntpApp.controls;
using System.Runtime.CompilerServices;
using NntpApp.nntp.audio;

namespace NntpApp.forms
{
    public partial class ArticleListPanel : UserControl
    {
		/// <summary>
		/// Localized strings for this panel, used for the search label and the column headers.
		/// </summary>
		private static XResource resource = new XResource("ArticleListPanel");

        public ArticleListPanel()
        {
            InitializeComponent();
			// Must follow InitializeComponent, because it adds columns to the articleTable created
			// there.
			TableInit();

			AppEvents.StatusChanged +=new StatusChangedHandler(NntpWin_StatusChanged);

			// The button bar, context menu and drag-and-drop all get this single instance, so they
			// work on the same selection.
			articleCommands = new _ArticleCommands(this);
			contextMenu.SetArticleCommands(articleCommands);
			articleTable.ContextMenuStrip = contextMenu.GetContextMenu();

			buttonsBar.ArticleCommands = articleCommands;
			buttonsBar.DiscussionVisible = false;
			buttonsBar.ShowAllFilesInfo = true;


			ArticleDragAndDrop.SetupDragAndDropForTable(articleTable, articleCommands);
			labelSearch.Text = resource["Search:"];

			articleTable.RedirectInputToTextbox = TextControlAdapter.New(textboxSearch);
            WinUtil.InitColors(this);
        }

		private _ArticleCommands articleCommands;

        public event NntpApp.controls.SplitterComponent.MoveSplitterHandler SplitterMoving;

		public void SetDiscussionVisible(bool visible)
		{
			buttonsBar.DiscussionVisible = visible;
		}

		public void SetDownloadWizardVisible(bool visible)
		{
			buttonsBar.SetDownloadWizardVisible(visible);
		}

		public void SetOpenGarnefenVisible(bool visible)
		{
			contextMenu.OpenGarnefenVisible = visible;
		}

        /// <summary>
        /// Visibility requested by SetSearchVisible. disableSearchLabel combines it with a space
        /// check and runs again on load, resize, selection change and thread change, so the box can
        /// still be hidden after being requested visible.
        /// </summary>
        private bool showSearch = true;

		public void SetSearchVisible(bool visible)
		{
			showSearch = visible;
			textboxSearch.Visible = visible;
			labelSearch.Visible = visible;
		}

        private Garnefen thread;

		/// <summary>
		/// thread and currentGroup are set at once on the calling thread. Loading and
		/// ThreadAnalyser also run there, and only the table rebuild is posted to the UI thread
		/// without waiting.
		/// </summary>
		public void ThreadSelected(string groupName, Garnefen threadSum)
		{
			thread = threadSum;
			currentGroup = groupName;
			if (threadSum == null)
			{
				ClearArticles();
				return;
			}

			List<Article> articles = SpoolFile.Instance.GetThreadArticles(groupName, threadSum);
           
			ThreadAnalyser analyser = new ThreadAnalyser();
			analyser.Analyse(articles);

            ThreadUtilWindows.RunInMainThreadNoWait(this, delegate()
			{
				// Keeps the full list so that each search filters from all of the thread's
				// articles, not from the last filtered result.
				this.articles = new List<Article>(articles);

				articleTable.SuspendLayout();

				articleTable.Items.Clear();
                articleTable.Items = new List<Article>(articles);
                
                // Sorts in place with the stored column and direction, because replacing Items
                // does not reorder them.
                sort(articleTable.Items);

				articleTable.ScrollTo(0);
				articleTable.SetNoSelection();
				articleTable.SetNoFocus();
				articleTable.ItemsUpdated();
				articleTable.ResumeLayout();
				
				// Selection was just cleared, so the button bar is told about an empty selection.
				SelectedArticlesChanged(new List<Article>());
				articleTable.Refresh();
                textboxSearch.ResetText();
				
				buttonsBar.SetEnabled(true);
				disableSearchLabel();
			});
		}

        private string currentGroup = null;
		
		/// <summary>
		/// Unlike ThreadSelected, this touches the controls directly on the calling thread.
		/// </summary>
		public void ClearArticles()
		{
			currentGroup = null;
			thread = null;
			articleTable.Items.Clear();
			articleTable.ItemsUpdated();
			SelectedArticlesChanged(new List<Article>());
			articles = new List<Article>();
			buttonsBar.SetEnabled(false);
            textboxSearch.ResetText();
            disableSearchLabel();
        }

		public void SelectArticles(List<Article> articles)
		{
			articleCommands.SelectArticles(articles);
		}

		private void TableInit()
		{
			// Icon column for article state, fixed at 20 pixels. A click in it downloads the
			// article (see articleTable_ClickItem).
			Table<Article>.Column column = articleTable.AddColumn("state", "", 20);
			column.AddImage(new Table<Article>.GetImage(GetFileTypeImage), 20);
			column.MaxWidth = 20;
			column = articleTable.AddSizeColumn("size", "Size", new Table<Article>.GetTextStyle(GetSizeColumnStyle), 55);
			column = articleTable.AddColumn("author", "Author", 80);
            column.AddText(new Table<Article>.GetText(GetAuthorColumn));
			column = articleTable.AddDateColumn("date", "Date", new Table<Article>.GetText(GetDateColumn), 70);

            AudioPlayerUtilWindows.AddColumn(articleTable);

            column = articleTable.AddColumn("subject", "Subject", 200);
            column.AddTextStyle(new Table<Article>.GetTextStyle(GetSubjectColumn));

			articleTable.SetSort("date", true);

			// sort() reads these fields, not the table, so they must match the table's initial
			// SetSort.
			currentSortColumn = "date";
			sortAscending = true;

			articleTable.Localize(resource);
			articleTable.LoadConfig("ArticleListTable");
		}

		private string GetAuthorColumn(Article a)
		{
			return NntpUtil.FormatAuthor(a.Author);
		}

		private XTextStyle GetSizeColumnStyle(Article a)
		{
			return NntpUtil.FormatSizeStyle(a.Size);
		}
		
		private string GetDateColumn(Article a)
		{
			return NntpUtil.FormatDate(a.Date);
		}

		private Image GetFileTypeImage(Article a)
		{
			// The icon also depends on the currently selected thread held in `thread`.
			return Images.Get(NntpUtil.GetArticleIcon(a, true, thread));
		}

		private XTextStyle GetSubjectColumn(Article a)
		{
			return NntpUtil.FormatSubject(a);
		}


		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void downloadArticleHandler(object sender, EventArgs e)
		{
			articleCommands.OpenOrDownload();
		}

		/// <summary>
		/// sender is the clicked article. A double-click on the size column always downloads it,
		/// and any other column opens or downloads it.
		/// </summary>
		private void articleTable_DoubleClickItem(object sender, int col, string name)
		{
			if (name == "size")
			{
				articleCommands.DownloadArticle((Article)sender);
			}
			else
			{
				articleCommands.OpenOrDownload((Article)sender);
			}
		}

		private string currentSortColumn;
		private bool sortAscending;
		private void sortHandler(List<Article> list, string column, bool ascending)
		{
			currentSortColumn = column;
			sortAscending = ascending;

			sort(list);
		}

		/// <summary>
		/// Every comparer but "state" is applied, then the list is reversed for descending order.
		/// For example, "size" with ascending false gives SortSize order reversed. SortState takes
		/// the direction itself and returns early so no second reverse happens. A null column
		/// leaves the list unsorted.
		/// </summary>
		private void sort(List<Article> list)
		{
			string column = currentSortColumn;
			if (column == null)
			{
				return;
			}
			bool ascending = sortAscending;

			if (column == "author")
			{
				list.Sort(new Article.SortAuthor());
			}
			if (column == "size")
			{
				list.Sort(new Article.SortSize());
			}
			if (column == "downloaded")
			{
				list.Sort(new Article.SortParts());
			}
			if (column == "date")
			{
				list.Sort(new Article.SortDate());
			}
			if (column == "subject")
			{
				Article.SortBySubject(list);
			}
            if (column == "state")
            {
                list.Sort(new Article.SortState(ascending));
                return;
            }

			if (!ascending)
			{
				list.Reverse();
			}
		}

		private void discussionHandler(object sender, EventArgs e)
		{
			articleCommands.ShowDiscussion();
		}

		private void slideshowHandler(object sender, EventArgs e)
		{
			articleCommands.Slideshow();
		}
        
		private List<Article> getSelectedArticles()
		{
			return articleTable.GetSelectedItems();
		}

		private void articleTable_ClickItem(object sender, int col, string name)
		{
			if (name == "state")
			{
				articleCommands.DownloadArticle((Article)sender);
			}
		}

        private void direction(int width)
		{
			if (SplitterMoving != null)
			{
				SplitterMoving(width);
			}
		}

		/// <summary>
		/// The status event may come from another thread, so the refresh is posted to the UI thread
		/// and skipped while the panel is hidden.
		/// </summary>
		private void NntpWin_StatusChanged()
		{
			ThreadUtilWindows.RunInMainThreadNoWait(this, delegate()
			{
				if (Visible)
				{
					articleTable.Refresh();
				}
			});
		}

		private void SelectedArticlesChanged(List<Article> selectedItems)
		{
			buttonsBar.SelectionChanged();
			disableSearchLabel();
		}

		private void articleTable_KeyDown(object sender, KeyEventArgs e)
		{
			// Only Ctrl alone counts, so Ctrl+Shift+A is left to the table.
			if (e.KeyCode == Keys.A && e.Modifiers == Keys.Control)
			{
				e.Handled = true;
				selectAll();
			}
		}

		private void selectAll()
		{
			articleTable.SelectAll();
			// Notifies explicitly so the button bar updates after the select-all.
			SelectedArticlesChanged(articleTable.Items);
		}

		private void ButtonsBar_BeforeAction()
		{
			articleTable.Focus();
		}

		private List<Article> articles = new List<Article>();

		/// <summary>
		/// Callback for the table's Search event. It lowercases the subject but uses the text as
		/// given.
		/// </summary>
		private bool searchHandler(object item, string text)
		{
			Article article = (Article)item;
			return article.Subject.ToLower().IndexOf(text) != -1;
		}
        
        /// <summary>
        /// Wired to the button bar's Load event. It sizes the label to its preferred width plus 4
        /// and puts it just left of the search box. A preferred width of 44 gives width 48 and Left
        /// 560 - 48 = 512.
        /// </summary>
        private void ArticleListPanel_Load(object sender, EventArgs e)
        {
            int w = labelSearch.PreferredWidth+4;
            labelSearch.Width = w;
            labelSearch.Left = textboxSearch.Left - w;
        }

        private void labelSearch_MouseDown(object sender, MouseEventArgs e)
        {
            textboxSearch.Focus();
        }

        private void textboxSearch_SearchTextChanged(object sender, EventArgs e)
        {
            // Filters this.articles, the full thread list, so removing characters widens the
            // result again.
            List<Article> articles = SearchArticles(this.articles, textboxSearch.Text);

            articleTable.SuspendLayout();

            articleTable.Items.Clear();
            articleTable.Items = new List<Article>(articles);
            sort(articleTable.Items);

            articleTable.ScrollTo(0);
            articleTable.SetNoSelection();
            articleTable.SetNoFocus();
            articleTable.ItemsUpdated();
            articleTable.ResumeLayout();

            SelectedArticlesChanged(new List<Article>());
            articleTable.Refresh();
        }

        private List<Article> SearchArticles(List<Article> articles, string text)
        {
            // Empty or unparsable text returns the input list itself. The caller copies it into a
            // new list before handing it to the table.
            if (StringUtil.IsEmpty(text))
            {
                return articles;
            }

            StringSearch searcher = StringSearch.Parse(text.ToLower());
            if (searcher == null)
            {
                return articles;
            }

            List<Article> found = new List<Article>();
            foreach (Article article in articles)
            {
                if (searcher.Search(article.Subject.ToLower()))
                {
                    found.Add(article);
                }
            }
            return found;
        }

        private void Resize_disable_search_label(object sender, EventArgs e)
        {
            disableSearchLabel();
        }

        private void ArticleListPanel_Load_disable_search_label(object sender, EventArgs e)
        {
            disableSearchLabel();
        }

        private void disableSearchLabel()
        {
            // Shown only when the label starts right of the bar's preferred right edge. With the
            // bar at Left 0 and preferred width 480, a label at 512 is shown. As the panel
            // narrows, the right-anchored label moves left past 480 and both controls hide.
            bool visible = showSearch && labelSearch.Left > buttonsBar.Left + buttonsBar.GetPreferredWidth();
            labelSearch.Visible = visible;
            textboxSearch.Visible = visible;
        }

		/// <summary>
		/// Supplies ArticleCommands with this panel's table contents, group name and thread.
		/// </summary>
		private class _ArticleCommands : ArticleCommands
		{
			private ArticleListPanel panel;

			public _ArticleCommands(ArticleListPanel panel)
			{
				this.panel = panel;
			}

			public override List<Article> GetArticles()
			{
				// The current selection in the table, which is what command actions work on.
				return panel.articleTable.GetSelectedItems();
			}

			public override List<Article> GetAllArticles()
			{
				// The live, filtered and sorted table list, not the unfiltered `articles` copy.
				return panel.articleTable.Items;
			}

			public override string GetGroupName()
			{
				return panel.currentGroup;
			}

			public override Garnefen GetThread()
			{
				return panel.thread;
			}

			public override void SelectArticles(List<Article> articles)
			{
				panel.articleTable.SetSelection(articles);
				panel.articleTable.Refresh();
				// Selecting from code also updates the button bar and search visibility, as a user
				// selection does.
				panel.SelectedArticlesChanged(articles);
			}

			protected override void Refresh()
			{
				panel.articleTable.Refresh();
			}
		}
    }
}
