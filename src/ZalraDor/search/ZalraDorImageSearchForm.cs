/*
 * Runs image searches from a tabbed panel. The user types a query, or picks a saved image-search
 * bookmark, in a combo box. Each search starts a ThumbnailSearchLoader for the current page and
 * gives it this panel as its IThumbnailPanel. SetupPages and AddThumbnails then show the page
 * links, the navigation bar and the thumbnails. The fields current_page and last_query keep the
 * paging state between searches, and a changed query goes back to page 1. Only the newest loader
 * can re-enable the inputs when it finishes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using NntpApp.bookmark;
using NntpApp.controls;
using NntpApp.nntp;
using NntpApp.nntp.bookmark;
using NntpApp.nntp.thumbnail;
using NntpApp.search;
using NntpApp.util;

namespace ZalraDor.search
{
	public class ZalraDorImageSearchForm : SearchPanel, BookmarkTab, IThumbnailPanel
	{
		/// <summary>
		/// Labels and messages are looked up by key in this resource, so the texts set in
		/// InitializeComponent are replaced after construction.
		/// </summary>
		private static readonly XResource res = new XResource("NntpApp.search.res.ZalraDorImageSearchForm");

		/// <summary>
		/// Holds the loader that is running now, and is replaced on each search. The finish
		/// callback compares its own loader with this field, so a superseded loader cannot
		/// re-enable the inputs.
		/// </summary>
		private ThumbnailLoader loader = null;
		/// <summary>
		/// This is a 1-based page number. SetupPages overwrites it with the page it is given, and
		/// linkClicked sets it before a new search.
		/// </summary>
		private int current_page = 1;
		/// <summary>
		/// Stays null until the first search, so the first search always counts as a new query.
		/// </summary>
		private string last_query = null;

		/// <summary>
		/// Kept in a field so Dispose can remove the same delegate from the singleton BookmarkList.
		/// Without that, the event would keep a reference to this panel.
		/// </summary>
		private BookmarkList.BookmarksChangedHandler BookmarksChangedListener;

		private Label labelQuery;
		private Button buttonSearch;
		private NntpApp.forms.ThumbnailControl thumbPanel;
		private NntpApp.controls.LinkListControl linkListControl1;
		private Label labelPages;
		private ImageButtonBar imageButtonBar1;
		private NntpApp.controls.NavigationButton navigationButtons;
		private ComboBox comboboxSearchText;
		private Label labelResults;
		private IContainer components;

		public ZalraDorImageSearchForm()
		{
			InitializeComponent();

			this.imageButtonBar1.SetArticleCommands(thumbPanel.ArticleCommands);
			this.navigationButtons.PreviousClicked += new EventHandler(ButtonPrevious_Click);
			this.navigationButtons.NextClicked += new EventHandler(ButtonNext_Click);
			this.navigationButtons.AddHandler(this);
			this.navigationButtons.AddHandler(thumbPanel);

			BookmarksChangedListener = () =>
			{
				fillCombobox();
			};
			// The panel subscribes before the first fill, so any later change to the bookmarks
			// rebuilds the drop-down.
			BookmarkList.Instance.BookmarksChanged += BookmarksChangedListener;
			fillCombobox();

			SearchTabBase.AlignAndLocalizeControls(labelQuery, comboboxSearchText, buttonSearch);

			labelPages.Text = res["label.pages"];
			labelResults.Text = res["message.no_images_found"];
		}

		/// <summary>
		/// Only the items are replaced, with the bookmarks of type SearchImage.
		/// </summary>
		private void fillCombobox()
		{
			List<Bookmark> bmlist = new List<Bookmark>();
			bmlist.AddRange(BookmarkList.Instance.GetList(BookmarkType.SearchImage));
			comboboxSearchText.Items.Clear();
			comboboxSearchText.Items.AddRange(bmlist.ToArray());
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				BookmarkList.Instance.BookmarksChanged -= BookmarksChangedListener;
				// Stops a running loader from feeding a panel that has been disposed.
				CancelLoading();
				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new Container();
			this.labelQuery = new Label();
			this.buttonSearch = new Button();
			this.thumbPanel = new NntpApp.forms.ThumbnailControl();
			this.linkListControl1 = new NntpApp.controls.LinkListControl();
			this.labelPages = new Label();
			this.imageButtonBar1 = new ImageButtonBar();
			this.navigationButtons = new NntpApp.controls.NavigationButton();
			this.comboboxSearchText = new ComboBox();
			this.labelResults = new Label();
			base.SuspendLayout();

			this.labelQuery.ImeMode = ImeMode.NoControl;
			this.labelQuery.Location = new Point(8, 16);
			this.labelQuery.Name = "labelQuery";
			this.labelQuery.Size = new Size(80, 23);
			this.labelQuery.TabIndex = 1;
			this.labelQuery.Text = "Search for:";
			this.labelQuery.TextAlign = ContentAlignment.MiddleRight;

			this.buttonSearch.Enabled = false;
			this.buttonSearch.FlatStyle = FlatStyle.System;
			this.buttonSearch.ImeMode = ImeMode.NoControl;
			this.buttonSearch.Location = new Point(352, 15);
			this.buttonSearch.Name = "buttonSearch";
			this.buttonSearch.Size = new Size(56, 23);
			this.buttonSearch.TabIndex = 5;
			this.buttonSearch.Text = "Search";
			this.buttonSearch.Click += new EventHandler(ButtonSearch_Click);

			this.thumbPanel.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right;
			this.thumbPanel.AutoScroll = true;
			this.thumbPanel.AutoScrollMinSize = new Size(1, 15);
			this.thumbPanel.Location = new Point(16, 104);
			this.thumbPanel.Name = "thumbnailControl";
			this.thumbPanel.Size = new Size(768, 240);
			this.thumbPanel.TabIndex = 6;

			this.linkListControl1.Anchor = ((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right);
			this.linkListControl1.ColorMouseOver = Color.Red;
			this.linkListControl1.ColorNormal = Color.MediumBlue;
			this.linkListControl1.ColorText = Color.Black;
			this.linkListControl1.Font = new Font("Tahoma", 8f, FontStyle.Underline);
			this.linkListControl1.FontText = new Font("Tahoma", 8f);
			this.linkListControl1.HSpace = 5;
			this.linkListControl1.Location = new Point(64, 48);
			this.linkListControl1.Name = "linkListControl1";
			this.linkListControl1.Size = new Size(728, 24);
			this.linkListControl1.TabIndex = 7;
			this.linkListControl1.Visible = false;

			this.labelPages.ImeMode = ImeMode.NoControl;
			this.labelPages.Location = new Point(8, 45);
			this.labelPages.Name = "labelPages";
			this.labelPages.Size = new Size(48, 21);
			this.labelPages.TabIndex = 8;
			this.labelPages.Text = "Pages:";
			this.labelPages.TextAlign = ContentAlignment.MiddleRight;
			this.labelPages.Visible = false;

			this.imageButtonBar1.Location = new Point(184, 72);
			this.imageButtonBar1.Name = "imageButtonBar1";
			this.imageButtonBar1.Size = new Size(680, 24);
			this.imageButtonBar1.TabIndex = 11;
			this.imageButtonBar1.Visible = false;

			this.navigationButtons.Location = new Point(16, 72);
			this.navigationButtons.Name = "navigationButtons1";
			this.navigationButtons.Size = new Size(160, 24);
			this.navigationButtons.TabIndex = 12;
			this.navigationButtons.Visible = false;

			this.comboboxSearchText.ItemHeight = 13;
			this.comboboxSearchText.Location = new Point(88, 16);
			this.comboboxSearchText.Name = "comboboxSearchText";
			this.comboboxSearchText.Size = new Size(256, 21);
			this.comboboxSearchText.TabIndex = 13;
			this.comboboxSearchText.SelectionChangeCommitted += new EventHandler(ComboboxSearchText_SelectionChangeCommitted);
			this.comboboxSearchText.TextChanged += new EventHandler(ComboboxSearchText_TextChanged);
			this.comboboxSearchText.SelectedValueChanged += new EventHandler(comboboxSearchText_SelectedIndexChanged);

			this.labelResults.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.labelResults.ImeMode = ImeMode.NoControl;
			this.labelResults.Location = new Point(16, 96);
			this.labelResults.Name = "labelResults";
			this.labelResults.Size = new Size(544, 23);
			this.labelResults.TabIndex = 14;
			this.labelResults.Text = "No images found!";
			this.labelResults.Visible = false;
			this.Controls.Add(this.labelResults);
			this.Controls.Add(this.comboboxSearchText);
			this.Controls.Add(this.navigationButtons);
			this.Controls.Add(this.labelPages);
			this.Controls.Add(this.linkListControl1);
			this.Controls.Add(this.thumbPanel);
			this.Controls.Add(this.buttonSearch);
			this.Controls.Add(this.labelQuery);
			this.Controls.Add(this.imageButtonBar1);
			this.Name = "ZalraDorImageSearchForm";
			this.Size = new Size(800, 357);
			this.Load += new EventHandler(ImageSearchForm_Load);
			base.ResumeLayout(false);
		}

		private void ImageSearchForm_Load(object sender, EventArgs e)
		{
			using (Graphics g = this.CreateGraphics())
			{
				WinUtil.FixButtons(g, buttonSearch);

				// Both labels take the wider preferred width, at least 60. For example, widths 45
				// and 70 give 70, so the combo box and the page links start at the same left edge.
				int t = Math.Max(60, Math.Max(labelQuery.PreferredWidth, labelPages.PreferredWidth));
				labelQuery.Width = t;
				labelPages.Width = t;

				comboboxSearchText.Left = labelQuery.Right + 5;
				linkListControl1.Left = labelPages.Right + 5;

				WinUtil.FixLayout(g, comboboxSearchText, 4, buttonSearch);
			}
		}

		private void testSearchLinks()
		{
		}

		private void ButtonSearch_Click(object sender, EventArgs e)
		{
			StartSearch();
		}

		private void StartSearch()
		{
			string query = comboboxSearchText.Text;

			// For example, "  ab " trims to "ab", whose length is 2. The hint is shown and no
			// search starts.
			if (query.Trim().Length < 3)
			{
				showNoInputHint();
				return;
			}

			SetSearch(query);
			// Clears the old thumbnails and hides the results label before the new load.
			NavigateSearchUrl(query);

			// is this new search?
			if (query != last_query)
			{
				// reset to first page
				current_page = 1;
				linkListControl1.Clear();

				last_query = query;
				// Marks page 1 of the new query as visited, since current_page was just reset.
				VisitedLinks.Instance.SetVisited(getCurrentSearchLinkText(current_page));
			}

			lock (this)
			{
				// The old loader is canceled before the new one is assigned. When the old one
				// finishes, it sees a different this.loader and leaves the inputs alone.
				CancelLoading();
				EnableControls(false);
				loader = new ThumbnailSearchLoader(this, current_page, query);
				loader.Finished += new ThumbnailLoader.FinishedDlg(
					delegate(ThumbnailLoader loader, bool canceled)
					{
						// The re-enable runs on the main thread, and the callback waits for it. It
						// is skipped once the panel has been disposed.
						ThreadStart d = delegate()
						{
							if (this.loader == loader) EnableControls(true);
						};
						if (!IsDisposed) ThreadUtilWindows.RunInMainThreadWait(this, d);
					});
			}
		}

		private void EnableControls(bool enable)
		{
			comboboxSearchText.Enabled = enable;
			buttonSearch.Enabled = enable;
		}

		/// <summary>
		/// Only sets the cancel flag and drops the reference; it does not wait for the loader to
		/// stop.
		/// </summary>
		private void CancelLoading()
		{
			if (loader != null)
			{
				loader.Canceled = true;
				loader = null;
			}
		}

		private void updateAfterDelete()
		{
			thumbPanel.Refresh();
		}

		private void linkClicked(object arg)
		{
			// arg is the boxed page number sent by the page links or the navigation buttons. If
			// the combo text still equals last_query, StartSearch keeps this page; otherwise it
			// resets to page 1.
			current_page = (int)arg;
			VisitedLinks.Instance.SetVisited(getCurrentSearchLinkText(current_page));
			StartSearch();
		}

		private void NavigateSearchUrl(string query)
		{
			thumbPanel.ClearThumbnails();
			labelResults.Visible = false;
		}

		private void showNoInputHint()
		{
			NntpApp.Program.SetLanguage();
			MessageBox.Show(this, res["message.enter_at_least_three_chars"], res["heading.invalid_input"]);
			comboboxSearchText.Focus();
		}

		public override void CmdStartSearch()
		{
			ButtonSearch_Click(null, null);
		}

		public override void CmdSelected()
		{
			comboboxSearchText.Focus();
		}

		public override string GetSearchText()
		{
			return comboboxSearchText.Text;
		}

		public override void SetSearchText(string text)
		{
			comboboxSearchText.Text = text;
			comboboxSearchText.SelectAll();
		}

		private void ButtonPrevious_Click(object sender, EventArgs e)
		{
			if (current_page > 0) linkClicked(current_page - 1);
		}

		private void ButtonNext_Click(object sender, EventArgs e)
		{
			linkClicked(current_page + 1);
		}

		#region BookmarkTab Members

		public void OpenSearchImage(SearchQueryZalraDor query, bool startQuery)
		{
			comboboxSearchText.Text = query.SearchText;
			if (startQuery) StartSearch();
		}

		public Bookmark GetBookmark()
		{
			string query = comboboxSearchText.Text;
			// Empty text gives no bookmark.
			if (StringUtil.IsEmpty(query)) return null;

			Bookmark bookmark = new Bookmark();
			bookmark.Name = query;
			bookmark.Link = LinkFactory.Instance.NewSearchImageLink(query).ToString();
			bookmark.TargetType = BookmarkType.SearchImage;
			return bookmark;
		}

		private void comboboxSearchText_SelectedIndexChanged(object sender, EventArgs e)
		{
		}

		private void formBookmarkSelected()
		{
			formBookmarkSelected(false);
		}

		private void formBookmarkSelected(bool startQuery)
		{
			// The items come from fillCombobox, so a selected item is a Bookmark.
			Bookmark bookmark = (Bookmark)comboboxSearchText.SelectedItem;
			if (bookmark == null) return;

			Link link = LinkFactory.Instance.ParseLink(bookmark.Link);
			if (link != null)
			{
				// Links that parse but are not image searches are ignored.
				if (link.IsSearchImage)
				{
					OpenSearchImage(link.SearchQuery as SearchQueryZalraDor, startQuery);
				}
			}
		}

		private void ComboboxSearchText_SelectionChangeCommitted(object sender, EventArgs e)
		{
			// delay needed here because this seems to be fired first...
			this.BeginInvoke(new ThreadStart(formBookmarkSelected));
		}

		#endregion

		private void ComboboxSearchText_TextChanged(object sender, EventArgs e)
		{
			// Any non-empty text enables the button; the three-character minimum is checked in
			// StartSearch.
			buttonSearch.Enabled = StringUtil.IsNotEmpty(comboboxSearchText.Text);
			testSearchLinks();
		}

		#region IThumbnailPanel Members

		public void SetupPages(int currentPage, int num_pages, int totalCount)
		{
			// No results hides the paging controls and shows the no-images message.
			if (totalCount == 0)
			{
				setupPagesError();
				return;
			}

			labelResults.Visible = false;
			current_page = currentPage;

			// getCurrentSearchLinkText(-1) passes the link text without a page number.
			linkListControl1.SetupPages(currentPage, num_pages, 8, new LinkListControl.LinkClickedHandler(linkClicked), getCurrentSearchLinkText(-1));
			labelPages.Visible = true;
			linkListControl1.Visible = true;
			linkListControl1.Refresh();
			thumbPanel.Focus();

			imageButtonBar1.Visible = true;
			navigationButtons.Visible = true;
			// Previous is enabled only after page 1, and Next only before the last page. On page 3
			// of 3, only Previous is enabled.
			navigationButtons.SetPreviousEnabled(currentPage > 1);
			navigationButtons.SetNextEnabled(currentPage < num_pages);
			Invalidate();
		}

		private void setupPagesError()
		{
			linkListControl1.Visible = false;
			imageButtonBar1.Visible = false;
			navigationButtons.Visible = false;
			labelPages.Visible = false;
			labelResults.Visible = true;
		}

		public void AddThumbnails(List<Thumbnail> thumbnails)
		{
			thumbPanel.AddThumbnails(thumbnails);
			thumbPanel.Refresh();
		}

		#endregion

		#region IThumbnailPanel Members


		public Control GetControl()
		{
			return this;
		}

		#endregion

		/// <summary>
		/// Joins the prefix, last_query, the separator and the page number. When n is -1 the number
		/// is left off, so for the query "cats" and page 2 the text ends in "cats", the separator
		/// and "2".
		/// </summary>
		private string getCurrentSearchLinkText(int n)
		{
			return ZalraDorConst.TN_CURRENT_SEARCHIMAGE_PREFIX + last_query + ZalraDorConst.TN_SEARCHIMAGE_SEPARATOR + (n == -1 ? "" : n.ToString());
		}
	}
}
