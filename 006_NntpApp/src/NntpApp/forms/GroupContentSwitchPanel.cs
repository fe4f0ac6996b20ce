/*
 * A user control that shows a newsgroup or a category newsgroup through up to five tab pages, each
 * hosting its own content panel. Open(Newsgroup) ignores a repeat of the same group name within
 * five seconds. Otherwise it starts a worker thread that refreshes the group object, resets the
 * per-panel opened flags and clears every panel on the UI thread, waiting for that to finish. It
 * then picks a view from the stored preference, or from a slow server overview when none is
 * stored, and selects and opens the matching tab on the UI thread. When the user switches tabs,
 * the handler opens that panel once, saves the view as the group's preference and notifies the
 * panel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using NntpApp.nntp;
using NntpApp.nntp.bookmark;
using NntpApp.util;

namespace NntpApp.forms
{
	/// <summary>
	/// Fills both interfaces it implements: GetBookmark serves BookmarkTab and TabSelected serves
	/// XTabControl.TabSelectedListener.
	/// </summary>
	public class GroupContentSwitchPanel: UserControl, BookmarkTab, controls.XTabControl.TabSelectedListener
	{
		/// <summary>
		/// These strings are the values saved under each group's preference key and are compared by
		/// string equality, so changing one makes previously saved preferences fall through to the
		/// default branch in Open().
		/// </summary>
		public const string ViewGarnefensNewest = "threads";
        public const string ViewGarnefensBest = "threads2";
        public const string ViewImages = "thumbs";
        public const string ViewFiles = "dfiles";
        public const string ViewArticles = "files";
        public const string ViewUnknown = "unknown";

        /// <summary>
        /// Supplies the localized tab titles that the constructor sets over the designer texts.
        /// </summary>
        private static XResource info = new XResource("NntpApp.forms.GroupContentSwitchPanel");

        public GroupContentSwitchPanel()
        {
            InitializeComponent();

            // fileSortTab2 sits in threadGroupTab and fileSortTab in fileProfileTab; they differ
            // only in this server rating sort flag.
            fileSortTab2.ServerSortRating = false; // thread tab
            fileSortTab.ServerSortRating = true; // best thread tab
            threadGroupTab.Text = info["ThreadsTab"];
            thumbTab.Text = info["ThumbsTab"];
            garneFenTab.Text = info["FilesTab"];
            fileProfileTab.Text = info["FileProfilesTab"];
            articlesTab.Text = info["ArticlesTab"];

            util.WinUtil.InitColors(this);
            util.WinUtil.InitColors(threadGroupTab);
            util.WinUtil.InitColors(fileProfileTab);
            util.WinUtil.InitColors(garneFenTab);
            util.WinUtil.InitColors(thumbTab);
            util.WinUtil.InitColors(articlesTab);
        }

        /// <summary>
        /// Each flag guards one panel's Open call so a panel loads the current group at most once;
        /// Open() resets all of them before switching groups.
        /// </summary>
        bool mThreadsOpened = false;
        bool mThumbnailsOpened = false;
        bool mFilesOpened = false;
        bool mFileProfilesOpened = false;
        bool mArticlesOpened = false;

        /// <summary>
        /// Time of the last accepted Open(Newsgroup), used for the five-second repeat check.
        /// </summary>
        DateTime mLastOpennedTime = DateTime.MinValue;
        Newsgroup mNewsgroup = null;
	    /// <summary>
	    /// False while SelectTab runs, so tabControl1_SelectedIndexChanged ignores tab changes made
	    /// by code and does not overwrite the saved preference.
	    /// </summary>
	    bool mDidSelectTab = true;

		private NntpApp.controls.SmallTabControl tabControl1;
		private TabPage articlesTab;
		private TabPage thumbTab;
		private GroupContentPanel threadGroupContentPanel;
		private System.ComponentModel.Container components = null;
		private ThumbnailPanel thumbnailPanel;
		private TabPage threadGroupTab;
		private TabPage garneFenTab;
		private NewsgroupFilePanel garneFenListPanel;
		private TabPage fileProfileTab;
		private NewsgroupThreadPanel fileSortTab;
		private NewsgroupThreadPanel fileSortTab2;
	    
        /// <summary>
        /// Example: opening the same group name 3 seconds after the last accepted open returns at
        /// once, while 6 seconds later it reopens; a negative difference, such as after a clock
        /// change, also reopens.
        /// </summary>
        public void Open(Newsgroup newsgroup)
        {
            if (mNewsgroup != null && newsgroup != null && mNewsgroup.Name == newsgroup.Name
                && mLastOpennedTime != DateTime.MinValue)
            {
                double diffSeconds = (DateTime.Now - mLastOpennedTime).TotalSeconds;
                if (diffSeconds >= 0 && diffSeconds <= 5)
                    return;
            }
            mNewsgroup = newsgroup;
            mLastOpennedTime = DateTime.Now;

            // The rest runs on a worker thread because choosing a view may call the server through
            // GetGroupOverview.
            ThreadUtil.StartThread("NntpApp.forms.GroupContentSwitchPanel/Open", new ThreadStart(this.Open));
        }

        public nntp.Newsgroup GetNewsgroup()
        {
            return mNewsgroup;
        }

        void Open()
        {
            try
            {
				// Swaps in the instance held by NewsgroupList.AllGroups with the same name, so the
				// counts read by SelectTab come from that list; category groups are kept as
				// passed.
				if(mNewsgroup != null && !(mNewsgroup is CategoryNewsgroup))
				{
					var ng = NewsgroupList.AllGroups.Find(mNewsgroup.Name);
					if(ng != null)
						mNewsgroup = ng;
				}
				
				mThreadsOpened = false;
				mThumbnailsOpened = false;
				mFilesOpened = false;
				mArticlesOpened = false;
				mFileProfilesOpened = false;
				
				// Waits so that every panel is cleared before a later step can open it for the new
				// group.
				ThreadUtilWindows.RunInMainThreadWait(
				new ThreadStart(
					delegate {
						// The control may have been disposed while the worker thread ran, so the
						// UI work is skipped then.
						if(!IsDisposed)
						{
							threadGroupContentPanel.Clear();
							thumbnailPanel.Clear();
							fileSortTab2.Clear();
							fileSortTab.Clear();
							garneFenListPanel.Clear();
						}
					}
				));
				
				// An unknown preference is replaced by a suggested view and saved, so later opens
				// of the same group skip the server call.
				string preferred = this.GetPreferredView(mNewsgroup);
				if(preferred == ViewUnknown)
				{
					preferred = this.GetSuggestedView(mNewsgroup);
					this.SetPreferredView(mNewsgroup, preferred);
				}
				
				// Not waited for; setting SelectedTab inside SelectTab does not open a panel
				// because the change handler is muted, so OpenSelectedTab is called explicitly.
				ThreadUtilWindows.RunInMainThreadNoWait(
				new ThreadStart(
					delegate {
						if(!IsDisposed)
						{
							// ViewGarnefensNewest opens threadGroupTab. Anything else not matched
							// here, including ViewGarnefensBest, opens fileProfileTab.
							// SelectTab may still pick another tab if the chosen one is not shown,
							// so the panel of the tab actually shown is opened.
							if(preferred == ViewArticles && !(mNewsgroup is CategoryNewsgroup))
							{
								this.SelectArticlesTab();
								this.OpenSelectedTab();
							}
							else if(preferred == ViewImages)
							{
								this.SelectThumbTab();
								this.OpenSelectedTab();
							}
							else if(preferred == ViewFiles)
							{
								this.SelectGarneFenTab();
								this.OpenSelectedTab();
							}
							else if(preferred == ViewGarnefensNewest)
							{
								this.SelectThreadsTab();
								this.OpenSelectedTab();
							}
							else
							{
								this.SelectFilesTab();
								this.OpenSelectedTab();
							}
						}
					}
				));
			}
			catch(Exception e) // thread catch to avoid crashing app
			{
                // Logged rather than rethrown so a failure on the worker thread does not end the
                // process.
                AppLog.Log(e);
			}
        }
        
        /// <summary>
        /// Categories get their category default. Otherwise thumbnails win, then files with a
        /// files-to-threads ratio: 30 files over 10 threads gives 3, below 4, so the newest-threads
        /// view; 40 over 10 gives 4, so the files view; zero threads gives ratio 0. A null
        /// overview, as on a server error, gives the articles view.
        /// </summary>
        string GetSuggestedView(Newsgroup newsgroup)
        {
			if(newsgroup is CategoryNewsgroup)
			{
				return this.GetPreferredCategoryView((CategoryNewsgroup)newsgroup);
			}
			else
			{
            	var overview = GetGroupOverview(newsgroup);
	            if(overview != null)
	            {
	            	if(overview.ExistsThumbnails)
    	        		return ViewImages;
        	    	else if(overview.ExistsFiles)
            		{
            			var fileToThreadRatio = overview.NumThreads > 0 ? (double) overview.NumFiles / (double) overview.NumThreads : 0;
            			return fileToThreadRatio < 4 ? ViewGarnefensNewest : ViewFiles;
            		}
            		else
    		        	return ViewArticles;
	            }
				return ViewArticles;
	        }
        }
        
        void SelectThumbTab()
        {
        	this.SelectTab(thumbTab);
        }

        void SelectThreadsTab()
        {
        	this.SelectTab(threadGroupTab);
        }
        void SelectArticlesTab()
        {
        	this.SelectTab(articlesTab);
        }
        void SelectFilesTab()
        {
        	this.SelectTab(fileProfileTab);
        }
        void SelectGarneFenTab()
        {
        	this.SelectTab(garneFenTab);
        }

		/// <summary>
		/// Decides which tabs the current group supports, rebuilds the tab pages only when they
		/// differ from those shown, and selects the requested tab or a present substitute; the
		/// control is hidden when no tab remains.
		/// </summary>
		void SelectTab(TabPage selectTab)
		{
			mDidSelectTab = false;
			tabControl1.SuspendLayout();
			try
			{
			    bool isCategory = mNewsgroup is CategoryNewsgroup;
				// True when articlesTab is not currently shown.
				bool hasSingleTabs = !tabControl1.TabPages.Contains(articlesTab);
				
				var hasFiles = !isCategory && mNewsgroup != null && mNewsgroup.NumFiles > 0;
				var hasGarnefens = isCategory || mNewsgroup.NumGarneFens > 0;
				// The articles tab needs a configured account and is never shown for a category.
				var hasThreads =  !isCategory && AppConfig.Instance.IsAccountConfigured;

                // A system category shows thumbnails only for the BinaryEroticImage preset; any
                // other category shows them if any subscribed group in it has Thumbnails set.
                bool hasThumbnails;
                if (mNewsgroup is CategoryNewsgroup)
                {
                    hasThumbnails = false;
                    var cat = ((CategoryNewsgroup)mNewsgroup).Category;
                    if (cat is nntp.server.SystemCategory)
                    {
                        if (((nntp.server.SystemCategory)cat).PresetCategory == nntp.server.PresetGroupCategory.BinaryEroticImage)
                            hasThumbnails = true;
                    }
                    else
                    {
                        var groups = NewsgroupList.Subscribed.GetNewsgroupsForCategory(cat);
                        foreach (var ng in groups)
                        {
                            if (ng.Thumbnails)
                                hasThumbnails = true;
                        }
                    }
                }
                else
                {
                    hasThumbnails = mNewsgroup.Thumbnails;
                }

			    
			    // These read which tabs are shown now, to compare with what the group supports.
			    bool hasSingleTabsCategory = tabControl1.TabPages.Contains(thumbTab);
				bool hasSingleTabsGroup = tabControl1.TabPages.Contains(garneFenTab);
				bool hasGroupTabs = tabControl1.TabPages.Contains(threadGroupTab);
				bool hasArticleTabs = tabControl1.TabPages.Contains(articlesTab);
				
				// select other tab if necessary
				if( (selectTab == garneFenTab && !hasFiles) ||
				    (selectTab == threadGroupTab && !hasGarnefens) || 
				    (selectTab == fileProfileTab && !hasGarnefens) || 
                    (selectTab == thumbTab && !hasThumbnails) )
				{
					// articlesTab may itself be absent when no account is configured; the fallback
					// search below covers that case.
					selectTab = articlesTab;
				}
			
				// Rebuilds only when a supported feature and its shown tab disagree, avoiding tab
				// flicker on repeated opens. Pages are re-added in a fixed order: threadGroupTab,
				// fileProfileTab, garneFenTab, thumbTab, articlesTab.
				if(hasGarnefens != hasGroupTabs || isCategory != hasSingleTabs || hasThumbnails != hasSingleTabsCategory || hasSingleTabsGroup != hasFiles || hasArticleTabs != hasThreads)
				{
					tabControl1.TabPages.Clear();
					
					if(hasGarnefens)
					{
						tabControl1.TabPages.Add(threadGroupTab);
						tabControl1.TabPages.Add(fileProfileTab);
					}
					if(hasFiles)
					{
						tabControl1.TabPages.Add(garneFenTab);
					}
                    if (hasThumbnails)
                    {
                        tabControl1.TabPages.Add(thumbTab);
                    }
					if(hasThreads)
						tabControl1.TabPages.Add(articlesTab);

				}
				
				// select the preferred tab, but first, make sure that it exists
				if(!tabControl1.TabPages.Contains(selectTab))
				{
					// fileProfileTab is not listed; it is only ever added together with
					// threadGroupTab, which is listed first.
					TabPage[] tabs = {threadGroupTab, articlesTab, thumbTab, garneFenTab};
					
					foreach(TabPage tab in tabs)
					{
						if(tabControl1.TabPages.Contains(tab))
						{
							selectTab = tab;
							break;
						}
					}
				}
				
				tabControl1.SelectedTab = selectTab;
				// With no tabs left the whole control is hidden.
				Visible = tabControl1.TabPages.Count > 0;
						
			}
			finally
			{
				// Restored in finally so an exception cannot leave the change handler muted.
				mDidSelectTab = true;
				tabControl1.ResumeLayout();
			}
		}
		
        /// <summary>
        /// Reads the key "&lt;group name&gt;.Preferred". A category with no stored value gets its
        /// computed default, which is never ViewUnknown, so Open() does not save a preference for
        /// it.
        /// </summary>
        string GetPreferredView(Newsgroup group)
        {
            var ret = AppConfig.Instance.GetString(group.Name + ".Preferred", ViewUnknown);
            if (ret == ViewUnknown && group is CategoryNewsgroup)
                ret = GetPreferredCategoryView((CategoryNewsgroup)group);

            return ret;
        }

        /// <summary>
        /// A null argument or any category other than the BinaryEroticImage system category yields
        /// the articles view.
        /// </summary>
        string GetPreferredCategoryView(CategoryNewsgroup categoryNewsgroup)
        {
            if (categoryNewsgroup == null)
                return ViewArticles;
            if (categoryNewsgroup.Category is nntp.server.SystemCategory)
            {
                var pre = (nntp.server.SystemCategory) categoryNewsgroup.Category;
                if (pre == nntp.server.SystemCategory.BinaryEroticImage)
                {
                    return ViewImages;
                }
            }
            return ViewArticles;
        }

        void SetPreferredView(Newsgroup group, string value)
        {
            AppConfig.Instance.Set(group.Name + ".Preferred", value);
        }

		/// <summary>
		/// Any exception from creating or using the client yields null, which GetSuggestedView
		/// treats as the articles view; the using block disposes the client on both paths.
		/// </summary>
		nntp.server.RpcClient.GroupOverview GetGroupOverview(Newsgroup newsgroup) // slow function to call
		{
            try
            {
                using (var c = new nntp.server.RpcClient(nntp.server.RpcClient.ServerType.SyncServerAccount))
                {
                    return c.GetGroupOverview(newsgroup.Name);
                }
            }
            catch
            {
                return null;
            }
		}
		
        /// <summary>
        /// Only the articles, thumbnails and garneFenTab panels are notified; the two thread panel
        /// tabs are not.
        /// </summary>
        public void TabSelected()
        {
            var selectedTab = tabControl1.SelectedTab;
            if (selectedTab == articlesTab)
                threadGroupContentPanel.TabSelected();
            else if (selectedTab == thumbTab)
                thumbnailPanel.TabSelected();
            else if (selectedTab == garneFenTab)
                garneFenListPanel.TabSelected();
        }

        protected override void Dispose( bool disposing )
        {
        	// Only managed components are disposed, and only when called from Dispose rather than
        	// a finalizer.
        	if( disposing )
			{
				if(components != null)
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
			this.tabControl1 = new NntpApp.controls.SmallTabControl();
            this.threadGroupTab = new TabPage();
            this.fileSortTab2 = new NewsgroupThreadPanel();
            this.fileProfileTab = new TabPage();
            this.fileSortTab = new NewsgroupThreadPanel();
            this.garneFenTab = new TabPage();
            this.garneFenListPanel = new NewsgroupFilePanel();
            this.thumbTab = new TabPage();
            this.thumbnailPanel = new ThumbnailPanel();
            this.articlesTab = new TabPage();
            this.threadGroupContentPanel = new GroupContentPanel();
            this.tabControl1.SuspendLayout();
            this.threadGroupTab.SuspendLayout();
            this.fileProfileTab.SuspendLayout();
            this.garneFenTab.SuspendLayout();
            this.thumbTab.SuspendLayout();
            this.articlesTab.SuspendLayout();
			this.SuspendLayout();
			
			this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles) (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			this.tabControl1.Controls.Add(this.threadGroupTab);
			this.tabControl1.Controls.Add(this.fileProfileTab);
			this.tabControl1.Controls.Add(this.garneFenTab);
			this.tabControl1.Controls.Add(this.thumbTab);
			this.tabControl1.Controls.Add(this.articlesTab);
			this.tabControl1.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((System.Byte)(0)));
			this.tabControl1.ItemSize = new Size(49, 18);
			this.tabControl1.Location = new Point(0, 4);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new Size(552, 284);
			this.tabControl1.TabIndex = 0;
			this.tabControl1.SelectedIndexChanged += new EventHandler(this.tabControl1_SelectedIndexChanged);
            //
            // threadGroupTab
            //
			this.threadGroupTab.BackColor = Color.Transparent;
			this.threadGroupTab.Controls.Add(this.fileSortTab2);
			this.threadGroupTab.Location = new Point(4, 22);
			this.threadGroupTab.Name = "threadGroupTab";
			this.threadGroupTab.Size = new Size(544, 258);
			this.threadGroupTab.TabIndex = 2;
			this.threadGroupTab.Text = "Baertr\u00E5de";
			this.threadGroupTab.UseVisualStyleBackColor = true;
			//
			// fileSortTab2
			//
			this.fileSortTab2.BackColor = SystemColors.Control;
			this.fileSortTab2.Dock = DockStyle.Fill;
			this.fileSortTab2.ForeColor = Color.FromArgb(0, 0, 0);
			this.fileSortTab2.Location = new Point(0, 0);
			this.fileSortTab2.Name = "fileSortTab2";
			this.fileSortTab2.Size = new Size(544, 258);
			this.fileSortTab2.TabIndex = 0;
            //
            // fileProfileTab
            //
			this.fileProfileTab.BackColor = Color.Transparent;
			this.fileProfileTab.Controls.Add(this.fileSortTab);
			this.fileProfileTab.Location = new Point(4, 22);
			this.fileProfileTab.Name = "fileProfileTab";
			this.fileProfileTab.Size = new Size(192, 74);
			this.fileProfileTab.TabIndex = 4;
			this.fileProfileTab.Text = "Profiler";
			this.fileProfileTab.UseVisualStyleBackColor = true;
			//
			// fileSortTab
			//
			this.fileSortTab.BackColor = Color.FromArgb(240, 240, 240);
			this.fileSortTab.Dock = DockStyle.Fill;
			this.fileSortTab.ForeColor = Color.FromArgb(0, 0, 0);
			this.fileSortTab.Location = new Point(0, 0);
			this.fileSortTab.Name = "fileSortTab";
			this.fileSortTab.Size = new Size(192, 74);
			this.fileSortTab.TabIndex = 1;
            //
            // garneFenTab
            //
			this.garneFenTab.Controls.Add(this.garneFenListPanel);
			this.garneFenTab.Location = new Point(4, 22);
			this.garneFenTab.Name = "garneFenTab";
			this.garneFenTab.Size = new Size(192, 74);
			this.garneFenTab.TabIndex = 3;
			this.garneFenTab.Text = "Indholdsprofiler";
			this.garneFenTab.UseVisualStyleBackColor = true;
			//
			// garneFenListPanel
			//
			this.garneFenListPanel.BackColor = Color.FromArgb(240, 240, 240);
			this.garneFenListPanel.Dock = DockStyle.Fill;
			this.garneFenListPanel.ForeColor = Color.FromArgb(0, 0, 0);
			this.garneFenListPanel.Location = new Point(0, 0);
			this.garneFenListPanel.Name = "garneFenListPanel";
			this.garneFenListPanel.Size = new Size(192, 74);
			this.garneFenListPanel.TabIndex = 0;
            //
            // thumbTab
            //
			this.thumbTab.Controls.Add(this.thumbnailPanel);
			this.thumbTab.Location = new Point(4, 22);
			this.thumbTab.Name = "thumbTab";
			this.thumbTab.Size = new Size(192, 74);
			this.thumbTab.TabIndex = 1;
			this.thumbTab.Text = "Thumbs";
			this.thumbTab.UseVisualStyleBackColor = true;
			//
			// thumbnailPanel
			//
			this.thumbnailPanel.BackColor = Color.FromArgb(240, 240, 240);
			this.thumbnailPanel.Dock = DockStyle.Fill;
			this.thumbnailPanel.ForeColor = Color.FromArgb(0, 0, 0);
			this.thumbnailPanel.Location = new Point(0, 0);
			this.thumbnailPanel.Name = "thumbnailPanel";
			this.thumbnailPanel.Size = new Size(192, 74);
			this.thumbnailPanel.TabIndex = 0;
            //
            // articlesTab
            //
			this.articlesTab.Controls.Add(this.threadGroupContentPanel);
			this.articlesTab.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((System.Byte)(0)));
			this.articlesTab.Location = new Point(4, 22);
			this.articlesTab.Name = "articlesTab";
			this.articlesTab.Size = new Size(544, 258);
			this.articlesTab.TabIndex = 0;
			this.articlesTab.Text = "Artikler";
			this.articlesTab.UseVisualStyleBackColor = true;
			//
			// threadGroupContentPanel
			//
			this.threadGroupContentPanel.BackColor = Color.FromArgb(240, 240, 240);
			this.threadGroupContentPanel.Dock = DockStyle.Fill;
			this.threadGroupContentPanel.ForeColor = Color.FromArgb(0, 0, 0);
			this.threadGroupContentPanel.Location = new Point(0, 0);
			this.threadGroupContentPanel.Name = "threadGroupContentPanel";
			this.threadGroupContentPanel.Size = new Size(544, 258);
			this.threadGroupContentPanel.TabIndex = 0;
            //
            // GroupContentSwitchPanel
            //
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.tabControl1);
			this.Name = "GroupContentSwitchPanel";
			this.Size = new Size(552, 288);
			this.tabControl1.ResumeLayout(false);
			this.threadGroupTab.ResumeLayout(false);
			this.fileProfileTab.ResumeLayout(false);
			this.garneFenTab.ResumeLayout(false);
			this.thumbTab.ResumeLayout(false);
			this.articlesTab.ResumeLayout(false);
			this.ResumeLayout(false);
			
		}
		#endregion
		
        /// <summary>
        /// Guarded by mFilesOpened, so the articles panel loads the current group at most once per
        /// Open(Newsgroup).
        /// </summary>
        void OpenThreadGroup()
        {
            if (!mFilesOpened)
            {
                mFilesOpened = true;
                this.threadGroupContentPanel.Open(mNewsgroup);
            }
        }

        void OpenThumbnails()
        {
            if (!mThumbnailsOpened)
            {
                mThumbnailsOpened = true;
                this.thumbnailPanel.Open(mNewsgroup);
            }
        }
        
        /// <summary>
        /// Loads the newest-threads panel in threadGroupTab once per group.
        /// </summary>
        void OpenThreads()
        {
            if (!mThreadsOpened)
            {
                mThreadsOpened = true;
                this.fileSortTab2.Open(mNewsgroup);
            }
        }
        /// <summary>
        /// Loads the best-threads panel in fileProfileTab once per group.
        /// </summary>
        void OpenThreads2()
        {
            if (!mFileProfilesOpened)
            {
                mFileProfilesOpened = true;
                this.fileSortTab.Open(mNewsgroup);
            }
        }
        /// <summary>
        /// Guarded by mArticlesOpened; this panel receives only the group name, not the Newsgroup
        /// object.
        /// </summary>
        void OpenFiles()
        {
            if (!mArticlesOpened)
            {
                mArticlesOpened = true;
                this.garneFenListPanel.Open(mNewsgroup.Name);
            }
        }

        /// <summary>
        /// Maps the selected page to its open method; a null selection, as when no tab is shown,
        /// opens nothing.
        /// </summary>
        private void OpenSelectedTab()
        {
            var selected = tabControl1.SelectedTab;
            if (selected == articlesTab)
                this.OpenThreadGroup();
            else if (selected == thumbTab)
                this.OpenThumbnails();
            else if (selected == threadGroupTab)
                this.OpenThreads();
            else if (selected == fileProfileTab)
                this.OpenThreads2();
            else if (selected == garneFenTab)
                this.OpenFiles();
        }

        
		/// <summary>
		/// Runs for user tab changes only; programmatic changes from SelectTab return early here.
		/// </summary>
		void tabControl1_SelectedIndexChanged(object sender, EventArgs e)
		{
			if(!mDidSelectTab)
				return;
			
			TabPage selected = tabControl1.SelectedTab;
			
			if(selected == articlesTab) // articles
			{
				// The open is queued through ExecMainThread without waiting, while the preference
				// save and TabSelected run now in this handler.
				ExecMainThread(new ThreadStart(this.OpenThreadGroup));
				this.SetPreferredView(mNewsgroup, ViewArticles);
                this.threadGroupContentPanel.TabSelected();
			}
			else if(selected == thumbTab) // thumbnails
			{
				ExecMainThread(new ThreadStart(this.OpenThumbnails));
				this.SetPreferredView(mNewsgroup, ViewImages);
                this.thumbnailPanel.TabSelected();
			}
			else if(selected == threadGroupTab)
			{
				ExecMainThread(new ThreadStart(this.OpenThreads));
				// This saves ViewGarnefensNewest for threadGroupTab, and Open() maps that value
				// back to threadGroupTab.
				this.SetPreferredView(mNewsgroup, ViewGarnefensNewest);
                this.fileSortTab2.TabSelected();
			}
			else if(selected == fileProfileTab)
			{
				ExecMainThread(new ThreadStart(this.OpenThreads2));
				this.SetPreferredView(mNewsgroup, ViewGarnefensBest);
                this.fileSortTab.TabSelected();
			}
			else if(selected == garneFenTab)
			{
				ExecMainThread(new ThreadStart(this.OpenFiles));
				this.SetPreferredView(mNewsgroup, ViewFiles);
                this.garneFenListPanel.TabSelected();
			}
		}

		/// <summary>
		/// Passes this control to the runner along with the handler, without waiting for it to
		/// finish.
		/// </summary>
		void ExecMainThread(ThreadStart handler)
		{
			ThreadUtilWindows.RunInMainThreadNoWait(this, handler);
		}

        // Required for BookmarkTab interface
        public Bookmark GetBookmark()
        {
            // Only the two thread panel tabs supply their own bookmark. Otherwise, or when they
            // return null, a group bookmark is built for a real newsgroup; a category or no group
            // yields null.
            Bookmark bm = null;


            if (tabControl1.SelectedTab == threadGroupTab)
            {
                bm = fileSortTab2.GetBookmark();
            }
            else if (tabControl1.SelectedTab == fileProfileTab)
            {
                bm = fileSortTab.GetBookmark();
            }

            if (bm == null) // select some other bookmark
            {
                if (mNewsgroup != null && !(mNewsgroup is CategoryNewsgroup))
                {
                    string gname = mNewsgroup.Name;
                    bm = new Bookmark();
                    bm.Name = gname;
                    bm.Link = ZalraDorLink.NewNewsgroupLink(gname).ToString();
                    bm.TargetType = BookmarkType.BookmarkGroup; // goto group bookmark
                    bm.Newsgroup = mNewsgroup;
                }
            }
            return bm;
        }
    }
}
