/*
 * Hosts the file, image and fulltext search panels on one tab strip, exposed as a single search
 * tab. The constructor builds the designer controls and points each panel's close routine at this
 * tab's Close. It may swap the built-in file panel for an external one when the configured search
 * server is not internal. The searchPanel field tracks the active panel, so switching tabs carries
 * the search text over. The image tab is hidden while the erotic filter is on, and configuration
 * changes add or remove it on the main thread.
 */
using NntpApp.controls;
using NntpApp.nntp;
using NntpApp.nntp.bookmark;
using NntpApp.nntp.server;
using NntpApp.util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using NntpApp.search;
using ZalraDor.search;
using NntpApp.bookmark;

namespace NntpApp.forms
{
	public class SearchForm : SearchTabBase, BookmarkTab, XTabControl.TabSelectedListener
	{
		private static XResource tx = new XResource("SearchForm");
		private SmallTabControl tabs;
		private bool filterErotic = false;

		private System.ComponentModel.Container components = null;

		List<SearchPanel> searchPanels = new List<SearchPanel>();
		SearchPanel searchPanel;

		private System.Windows.Forms.TabPage tabFileSearch;

		private ZalraDorSearchForm useSearchFiles;

		private System.Windows.Forms.TabPage tabImageSearch;
		
		private System.Windows.Forms.TabPage tabArticleSearch;

		private ArticleSearchForm articleSearch;

		private ZalraDorImageSearchForm imageSearch;
		private ConfigChangedHandler configChangedHandler = null;
		private ExternalSearchPanel searchPanelExternal = null;

		public SearchForm()
		{
			// Required for Windows Form Designer support
			InitializeComponent();

			// The designer selects index 0, the file tab, so that panel starts as the active one;
			// initSearchUsenet may replace it below.
			searchPanel = useSearchFiles;
			searchPanels.Add(useSearchFiles);
			searchPanels.Add(imageSearch);
			searchPanels.Add(articleSearch);
			foreach (SearchPanel p in searchPanels)
			{
				// Closing any single panel closes this whole search tab.
				p.SetCloseCommand(new ThreadStart(Close));
			}

			imageSearch.Init(this);
			useSearchFiles.Init(this);
			articleSearch.Init(this);

			// Runs after InitializeComponent because it removes the designer's file panel from
			// tabFileSearch before adding the external panel.
			initSearchUsenet();

			tabFileSearch.Text = tx["TabArticles"];
			tabImageSearch.Text = tx["TabImages"];
			tabArticleSearch.Text = tx["TabFulltext"];

			WinUtil.InitColors(this);

			// The filter value is cached here so that onConfigChanged reacts only when it actually
			// flips.
			filterErotic = AppConfig.Instance.GetFilterErotic();
			if (filterErotic)
			{
				tabs.TabPages.Remove(tabImageSearch);
			}
			configChangedHandler = new ConfigChangedHandler(onConfigChanged);
			// The delegate is kept in a field so Dispose can unsubscribe the same instance.
			AppEvents.ConfigChanged += configChangedHandler;
		}

		private void initSearchUsenet()
		{
			SearchServer usenetSearchServer = SearchServer.GetConfigSearchServer();
			// A null server, or one marked as internal search, keeps the designer's file panel;
			// only a non-internal server switches to the external panel.
			if (usenetSearchServer != null && !usenetSearchServer.IsInternalSearch)
			{
				// remove internal search panel
				tabFileSearch.Controls.Remove(useSearchFiles);

				// create external search panel
				searchPanelExternal = new ExternalSearchPanel();
				searchPanelExternal.Dock = DockStyle.Fill;
				searchPanelExternal.BackColor = WinUtil.ColorControlLight;
				tabFileSearch.Controls.Add(searchPanelExternal);
				searchPanelExternal.Init(this);
				searchPanel = searchPanelExternal;
			}
		}

		public void InitExternalSearchWebsite()
		{
			if (searchPanelExternal != null)
			{
				searchPanelExternal.OpenWebsite();
			}
		}

		private void onConfigChanged()
		{
			// Any config change raises this event, but UI work is posted to the main thread only
			// when the filter value differs from the cached one.
			if (AppConfig.Instance.GetFilterErotic() != filterErotic)
			{
				filterErotic = AppConfig.Instance.GetFilterErotic();
				ThreadUtilWindows.RunInMainThreadNoWait(this, new ThreadStart(onConfigChangedMainThread));
			}
		}

		public static void AlignAndLocalizeControls(Label label, Control textBox, Control button)
		{
			label.Text = tx["Search"];
			button.Text = tx["ButtonSearch"];
		}

		public void Init()
		{
			searchPanel.CmdSelected();
		}

		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (configChangedHandler != null)
				{
					AppEvents.ConfigChanged -= configChangedHandler;
				}

				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.tabs = new NntpApp.controls.SmallTabControl();
			this.tabFileSearch = new System.Windows.Forms.TabPage();
			this.useSearchFiles = new NntpApp.nntp.server.ZalraDorSearchForm();
			this.tabImageSearch = new System.Windows.Forms.TabPage();
			this.imageSearch = new ZalraDor.search.ZalraDorImageSearchForm();
			this.tabArticleSearch = new System.Windows.Forms.TabPage();
			this.articleSearch = new NntpApp.forms.ArticleSearchForm();
			this.tabs.SuspendLayout();
			this.tabFileSearch.SuspendLayout();
			this.tabImageSearch.SuspendLayout();
			this.tabArticleSearch.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabs
			// 
			this.tabs.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.tabs.Controls.Add(this.tabFileSearch);
			this.tabs.Controls.Add(this.tabImageSearch);
			this.tabs.Controls.Add(this.tabArticleSearch);
			this.tabs.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.tabs.ItemSize = new System.Drawing.Size(116, 18);
			this.tabs.Location = new System.Drawing.Point(4, 12);
			this.tabs.Name = "tabs";
			this.tabs.SelectedIndex = 0;
			this.tabs.Size = new System.Drawing.Size(622, 410);
			this.tabs.TabIndex = 0;
			this.tabs.SelectedIndexChanged += new System.EventHandler(this.onTabSelected);
			// 
			// tabFileSearch
			// 
			this.tabFileSearch.Controls.Add(this.useSearchFiles);
			this.tabFileSearch.Location = new System.Drawing.Point(4, 22);
			this.tabFileSearch.Name = "tabFileSearch";
			this.tabFileSearch.Size = new System.Drawing.Size(614, 384);
			this.tabFileSearch.TabIndex = 4;
			this.tabFileSearch.Text = "file search";
			this.tabFileSearch.UseVisualStyleBackColor = true;
			// 
			// useSearchFiles
			// 
			this.useSearchFiles.BackColor = System.Drawing.SystemColors.Control;
			this.useSearchFiles.Dock = System.Windows.Forms.DockStyle.Fill;
			this.useSearchFiles.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
			this.useSearchFiles.Location = new System.Drawing.Point(0, 0);
			this.useSearchFiles.Name = "useSearchFiles";
			this.useSearchFiles.Size = new System.Drawing.Size(614, 384);
			this.useSearchFiles.TabIndex = 0;
			// 
			// tabImageSearch
			// 
			this.tabImageSearch.Controls.Add(this.imageSearch);
			this.tabImageSearch.Location = new System.Drawing.Point(4, 22);
			this.tabImageSearch.Name = "tabImageSearch";
			this.tabImageSearch.Size = new System.Drawing.Size(614, 384);
			this.tabImageSearch.TabIndex = 5;
			this.tabImageSearch.Text = "image search";
			this.tabImageSearch.UseVisualStyleBackColor = true;
			// 
			// imageSearch
			// 
			this.imageSearch.BackColor = System.Drawing.SystemColors.Control;
			this.imageSearch.Dock = System.Windows.Forms.DockStyle.Fill;
			this.imageSearch.Location = new System.Drawing.Point(0, 0);
			this.imageSearch.Name = "imageSearch";
			this.imageSearch.Size = new System.Drawing.Size(614, 384);
			this.imageSearch.TabIndex = 0;
			// 
			// tabArticleSearch
			// 
			this.tabArticleSearch.Controls.Add(this.articleSearch);
			this.tabArticleSearch.Location = new System.Drawing.Point(4, 22);
			this.tabArticleSearch.Name = "tabArticleSearch";
			this.tabArticleSearch.Size = new System.Drawing.Size(614, 384);
			this.tabArticleSearch.TabIndex = 6;
			this.tabArticleSearch.Text = "article search";
			this.tabArticleSearch.UseVisualStyleBackColor = true;
			// 
			// articleSearch
			// 
			this.articleSearch.Dock = System.Windows.Forms.DockStyle.Fill;
			this.articleSearch.Location = new System.Drawing.Point(0, 0);
			this.articleSearch.Name = "articleSearch";
			this.articleSearch.Size = new System.Drawing.Size(614, 384);
			this.articleSearch.TabIndex = 0;
			// 
			// SearchForm
			// 
			this.Controls.Add(this.tabs);
			this.Name = "SearchForm";
			this.Size = new System.Drawing.Size(632, 429);
			this.tabs.ResumeLayout(false);
			this.tabFileSearch.ResumeLayout(false);
			this.tabImageSearch.ResumeLayout(false);
			this.tabArticleSearch.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	
		/// <summary>
		/// The text is read from the previously active panel before CmdSelected runs on the new
		/// one. It is written back only if it differs afterwards. Example: the old panel held "foo"
		/// and the new one shows "" after CmdSelected, so SetSearchText("foo") is called; an
		/// identical text is left untouched.
		/// </summary>
		private void onTabSelected(object sender, EventArgs e)
		{
			// copy search string
			String text = null;
			if (searchPanel != null)
				text = searchPanel.GetSearchText();

			// get new search panel
			SearchPanel s = _getSelectedSearchPanel();

			// init search
			if (s != null)
			{
				s.CmdSelected();

				// set search after init, since the search field might have been deleted in init
				String newText = s.GetSearchText();
				if (!object.Equals(text, newText))
				{
					s.SetSearchText(text);
				}
				searchPanel = s;
			}

			// workaround for XTabControl: close second tab if it should not have been opened
			if (tabs.SelectedTab == tabImageSearch)
			{
				// The image tab stays open only if FSKInfoForm.DoShow returns true. Otherwise
				// selection reverts to the file tab, which raises SelectedIndexChanged and
				// re-enters this handler.
				if (!ZalraDor.forms.FSKInfoForm.DoShow())
				{
					tabs.SelectedTab = tabFileSearch;
				}
			}
		}

		public void Close()
		{
			ZalraDor.forms.ZalraDorForm.Instance.CloseTab(this);
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			// Enter is always consumed, even with no recognised tab selected, so it never reaches
			// the default dialog key handling.
			if (keyData == Keys.Enter)
			{
				SearchPanel p = _getSelectedSearchPanel();
				if (p != null)
					p.CmdStartSearch();
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}

		private SearchPanel _getSelectedSearchPanel()
		{
			TabPage t = tabs.SelectedTab;
			if (t == tabFileSearch)
			{
				// The file tab maps to the external panel whenever initSearchUsenet created one.
				return searchPanelExternal != null ? (SearchPanel) searchPanelExternal : (SearchPanel) useSearchFiles;
			}
			if (t == tabImageSearch)
			{
				return imageSearch;
			}
			if (t == tabArticleSearch)
			{
				return articleSearch;
			}
			return null;
		}

		private void _onDispose(object sender, EventArgs e)
		{
			Dispose(true);
		}

		private void _onTabSelected(object sender, EventArgs e)
		{
			TabSelected();
		}

		/// <summary>
		/// Unlike onTabSelected, this re-runs CmdSelected on the current panel without carrying any
		/// search text across.
		/// </summary>
		public void TabSelected()
		{
			SearchPanel s = _getSelectedSearchPanel();
			if (s != null)
			{
				s.CmdSelected();
			}
		}

		public void SetSearchFile(string searchText, string category)
		{
			tabs.SelectedTab = tabFileSearch;

			// start search together with category
			bool startSearch = StringUtil.IsNotEmpty(searchText);
			if (searchPanelExternal != null)
			{
				searchPanelExternal.OpenSearch(searchText);
			}
			else
			{
				useSearchFiles.OpenSearchFile(searchText, category, startSearch);
			}
		}

		public void SetSearchThread(string searchText, string category)
		{
			tabs.SelectedTab = tabFileSearch;

			// start search together with category
			bool startSearch = StringUtil.IsNotEmpty(searchText);
			if (searchPanelExternal != null)
			{
				searchPanelExternal.OpenSearch(searchText);
			}
			else
			{
				useSearchFiles.OpenSearchThread(searchText, category, startSearch);
			}
		}

		public override void SetSearchFile(SearchQuery query)
		{
			// A null query yields null text, so SetSearchFile opens the tab without starting a
			// search.
			SetSearchFile(query == null ? null : query.SearchText, null);
		}

		public override void SetSearchThread(SearchQuery query)
		{
			SetSearchThread(query == null ? null : query.SearchText, null);
		}

		public override void SetSearchImage(SearchQuery query)
		{
			SetSearchImage(query == null ? null : query.SearchText);
		}

		public override void SetSearchArticle(SearchQuery query)
		{
			tabs.SelectedTab = tabArticleSearch;
			// A search starts only with non-empty text; otherwise the article tab is merely
			// selected.
			if (query != null && StringUtil.IsNotEmpty(query.SearchText))
			{
				articleSearch.SetSearchText(query.SearchText);
				articleSearch.CmdStartSearch();
			}
		}

		public void SetSearchImage(String searchText)
		{
			tabs.SelectedTab = tabImageSearch;

			// start search together with search text
			bool startSearch = StringUtil.IsNotEmpty(searchText);
			imageSearch.OpenSearchImage(new SearchQueryZalraDor(searchText), startSearch);
		}

		public Bookmark GetBookmark()
		{
			// Only panels that also implement BookmarkTab can supply a bookmark; any other panel,
			// or no selection, gives null.
			BookmarkTab s = _getSelectedSearchPanel() as BookmarkTab;
			if (s == null)
			{
				return null;
			}
			return s.GetBookmark();
		}

		private void onConfigChangedMainThread()
		{
			if (filterErotic)
			{
				if (tabs.TabPages.Contains(tabImageSearch))
				{
					tabs.TabPages.Remove(tabImageSearch);
				}
			}
			else
			{
				if (!tabs.TabPages.Contains(tabImageSearch))
				{
					// Index 1 puts the image tab back between the file and fulltext tabs, matching
					// the designer order.
					tabs.TabPages.Insert(1, tabImageSearch);
				}
			}
		}
	}
}
