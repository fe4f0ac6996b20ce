/*
 * Shows one newsgroup, or a category of groups, as tabs with up to five views: threads by newest,
 * threads by rating, files, thumbnails and articles. Open records the group and starts _Open on a
 * background thread. _Open clears every panel, then takes the saved view for the group or asks the
 * group indexer for one, and on the main thread calls SwitchTo. SwitchTo rebuilds the tab set from
 * what the group offers and selects the view's tab or a fallback. Each panel is opened only on
 * first use, guarded by the init flags, and a tab the user picks is saved as the group's preferred
 * view.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using NntpApp.nntp;
using NntpApp.util;
using NntpApp.controls;
using NntpApp.forms;
using NntpApp.tracking;
using NntpApp.nntp.bookmark;
using NntpApp.nntp.server;
using System.Threading;

namespace NntpApp.forms {
    [IgnoreInTrackingPath]
	public class GroupContentSwitchPanel : UserControl, XTabControl.TabSelectedListener, NntpApp.bookmark.BookmarkTab {
		private static XResource resources = new XResource("Newsgroup Tab");

        /// <summary>
        /// These strings are stored per group in AppConfig, so changing a value leaves saved
        /// preferences unmatched; note that ViewArticles is "files" and ViewFiles is "dfiles".
        /// </summary>
        public const string ViewGarnefensNewest = "threads";
        public const string ViewGarnefensBest = "threads2";
        public const string ViewImages = "thumbs";
        public const string ViewFiles = "dfiles";
        public const string ViewArticles = "files";
		public const string ViewUnknown = "unknown";

		/// <summary>
		/// One flag per panel, set the first time that panel is opened for the current group and
		/// reset by _Open, so each panel loads a group at most once.
		/// </summary>
		private bool initThreads, initThreads2, initArticles, initThumbs, initFiles;

		private Newsgroup newsgroup = null;
		/// <summary>
		/// Time of the last accepted Open, used to drop repeat opens of the same group.
		/// </summary>
		private DateTime lastSelected = DateTime.MinValue;

		/// <summary>
		/// Set false while SwitchTo changes tabs, so the selection handler neither saves a view nor
		/// opens panels for tab changes the code makes itself.
		/// </summary>
		private bool listenEvents = true;

		private SmallTabControl tabControl;
        private TabPage tabArticles;
        private System.Windows.Forms.TabPage tabThumbs;
		private GroupContentPanel groupContentPanel;
		private System.ComponentModel.Container components = null;
		private ThumbnailPanel thumbnailPanel;
		private System.Windows.Forms.TabPage tabThreads;
        private System.Windows.Forms.TabPage tabFiles;
        private NewsgroupFilePanel newsgroupFilePanel;
        private System.Windows.Forms.TabPage tabThreads2;
        private NewsgroupThreadPanel newsgroupThreadPanel2;
        private NewsgroupThreadPanel newsgroupThreadPanel;

        public GroupContentSwitchPanel() {
			InitializeComponent();
			if (!DesignMode) {
				// The two thread panels differ only in this flag: the first sorts by newest, the
				// second by server rating.
				newsgroupThreadPanel.ServerSortRating = false;
				newsgroupThreadPanel2.ServerSortRating = true;

				tabThreads.Text = resources["tabGarnefenLatest"];
				tabThreads2.Text = resources["tabGarnefenTop"];
				tabArticles.Text = resources["tabArticles"];
				tabFiles.Text = resources["tabFiles"];
				tabThumbs.Text = resources["tabImages"];

				WinUtil.InitColorsTabPages(tabControl, Color.Transparent, WinUtil.ColorInnerTabPage);
				WinUtil.InitColors(this);
				WinUtil.InitColors(this.tabThreads);
				WinUtil.InitColors(this.tabThreads2);
				WinUtil.InitColors(this.tabArticles);
				WinUtil.InitColors(this.tabFiles);
				WinUtil.InitColors(this.tabThumbs);
			}
		}

		public void Open(Newsgroup newsgroup) {
			// A repeat open of the same group name within 0 to 5 seconds of the last one is
			// ignored; for example, a second open after 3 seconds returns, while one after 6
			// seconds reloads.
			if (this.newsgroup != null && newsgroup != null && this.newsgroup.Name == newsgroup.Name && lastSelected != DateTime.MinValue) {
				double sec = (DateTime.Now - lastSelected).TotalSeconds;
				if (sec >= 0 && sec <= 5) return;
			}

			this.newsgroup = newsgroup;
			lastSelected = DateTime.Now;

			ThreadUtil.StartThread("OpenNewsgroup",
				new ThreadStart(_Open));
		}

		public Newsgroup GetNewsgroup() {
			return this.newsgroup;
		}

		private void _Open() {
			try {
				// A non-category group is swapped for the instance held in NewsgroupList.AllGroups
				// when one with the same name exists, so later checks read that instance's flags.
				if (this.newsgroup != null && !(this.newsgroup is CategoryNewsgroup)) {
					Newsgroup lookup = NewsgroupList.AllGroups.Find(newsgroup.Name);
					if (lookup != null) {
						this.newsgroup = lookup;
					}
				}

				// Close all content to stop background fetching
				initArticles = false;
				initThumbs = false;
				initThreads = false;
				initThreads2 = false;
				initFiles = false;

				// The call waits until the clearing finishes on the main thread; IsDisposed guards
				// against the panel having been closed while this thread ran.
				ThreadUtilWindows.RunInMainThreadWait(
					delegate {
						if (!IsDisposed) {
							// Close all content to stop background fetching
							groupContentPanel.Clear();
							thumbnailPanel.Clear();
							newsgroupThreadPanel.Clear();
							newsgroupThreadPanel2.Clear();
							newsgroupFilePanel.Clear();
						}
					});

				string view = GetPreferredView(newsgroup);
				if (view == GroupContentSwitchPanel.ViewUnknown) {
					// The server's answer is saved, so later opens of this group read it from
					// config and skip the query.
					view = QueryServerForPreferredView(newsgroup);
					SetPreferredView(newsgroup, view);
				}

				ThreadUtilWindows.RunInMainThreadNoWait(
					delegate {
						if (!IsDisposed) {
							// A category group with the articles view falls through to the rating
							// view, because categories get no Articles tab.
							if (view == GroupContentSwitchPanel.ViewArticles && !(this.newsgroup is CategoryNewsgroup)) {
								SwitchToFiles();
								InitFiles();
							} else if (view == GroupContentSwitchPanel.ViewImages) {
								SwitchToThumbs();
								InitThumbs();
							} else if (view == GroupContentSwitchPanel.ViewFiles) {
								SwitchToDFiles();
								InitDFiles();
							} else if (view == GroupContentSwitchPanel.ViewGarnefensNewest) {
								SwitchToThreads();
								InitThreads();
							} else {
								SwitchToThreads2();
								InitThreads2();
							}
							// A group without the view's tab is switched to Articles, whose panel is opened.
							if (tabControl.SelectedTab == tabArticles) {
								InitFiles();
							}
						}
					});
			} catch (Exception e) {
				AppLog.Log(e);
			}
		}

		/// <summary>
		/// If the overview is null (server error), this returns the articles view. With thumbnails
		/// it returns images. With files it compares files per thread against 4.
		/// </summary>
		private string QueryServerForPreferredView(Newsgroup newsgroup) {
			if (newsgroup is CategoryNewsgroup) {
				return GetCategoryNewsgroupDefaultView((CategoryNewsgroup) newsgroup);
			}

			RpcClient.GroupOverview information = GetGroupOverview(newsgroup);

			// Check for thumbnails
			if (information != null && information.ExistsThumbnails) {
				return GroupContentSwitchPanel.ViewImages;
			}

			// Check for enough files
			if (information != null && information.ExistsFiles) {
				// For example, 30 files over 10 threads gives 3, which selects the files view, and
				// 50 over 10 gives 5, which selects the rating view; zero threads counts as 0 and
				// also selects files.
				double filesperthread = information.NumThreads <= 0 ? 0 : (double) information.NumFiles / (double) information.NumThreads;
				if (filesperthread < 4) {
					return GroupContentSwitchPanel.ViewFiles;
				} else {
					return GroupContentSwitchPanel.ViewGarnefensBest;
				}
			}

			// Use articles
			return GroupContentSwitchPanel.ViewArticles;
		}

		private void SwitchToThumbs() {
			SwitchTo(tabThumbs);
		}

		private void SwitchToFiles() {
			SwitchTo(tabArticles);
		}

        private void SwitchToThreads() {
            SwitchTo(tabThreads);
        }

        private void SwitchToThreads2() {
            SwitchTo(tabThreads2);
        }

        private void SwitchToDFiles() {
            SwitchTo(tabFiles);
        }

		private void SwitchTo(TabPage tab) {
			// Layout is suspended and listenEvents restored in the finally block, so an exception
			// cannot leave the handler switched off.
			listenEvents = false;
			tabControl.SuspendLayout();
			try {
				bool isCategory = this.newsgroup is CategoryNewsgroup;

				bool hasThumbs;
				// A category has thumbnails if it is the system preset BinaryEroticImage, or if it
				// is another category and any subscribed group in it has thumbnails.
				if (this.newsgroup is CategoryNewsgroup) {
					hasThumbs = false;
					NewsgroupList.Category category = ((CategoryNewsgroup)this.newsgroup).Category;
					if (category is SystemCategory) {
						if (((SystemCategory) category).PresetCategory == PresetGroupCategory.BinaryEroticImage) {
							hasThumbs = true;
						}
					} else {
						List<Newsgroup> catGroups = NewsgroupList.Subscribed.GetNewsgroupsForCategory(category);
						foreach (Newsgroup group in catGroups) {
							if (group.Thumbnails) {
								hasThumbs = true;
							}
						}
					}
				} else {
					hasThumbs = this.newsgroup.Thumbnails;
				}

                // Binary Files only enabled if user knows this newsgroup has some
				bool hasDFiles = !isCategory && this.newsgroup != null && this.newsgroup.NumFiles > 0;
                bool hasNew = isCategory || this.newsgroup.NumGarneFens > 0;
				bool hasArticles = !isCategory && AppConfig.Instance.IsAccountConfigured;

				bool wasNew = tabControl.TabPages.Contains(tabThreads);
				// The previous state is taken as a category when the Articles tab is absent.
				bool wasCategory = !tabControl.TabPages.Contains(tabArticles);

				bool wasThumbs = tabControl.TabPages.Contains(tabThumbs);
				bool wasFiles = tabControl.TabPages.Contains(tabFiles);
				bool wasArticles = tabControl.TabPages.Contains(tabArticles);

				// A requested tab the group cannot show is replaced by Articles; if Articles is
				// absent too, the loop below picks another tab.
				if ((tab == tabFiles && !hasDFiles) || (tab == tabThreads && !hasNew) || (tab == tabThreads2 && !hasNew) || (tab == tabThumbs && !hasThumbs)) {
					tab = tabArticles;
				}

				// Tabs are rebuilt only when some page's presence differs from what is shown, and
				// are added in a fixed order: the two thread tabs, then Files, Images and
				// Articles.
				if (hasNew != wasNew || isCategory != wasCategory || hasThumbs != wasThumbs || hasDFiles != wasFiles || wasArticles != hasArticles) {
					// Mono's tab control keeps its selected index through Clear, and a later page
					// selected there throws once fewer pages are added; the first is selected first.
					this.tabControl.SelectedIndex = 0;
					this.tabControl.TabPages.Clear();
					if (hasNew) {
						tabControl.TabPages.Add(tabThreads);
                        tabControl.TabPages.Add(tabThreads2);
					}
					if (hasDFiles) {
						tabControl.TabPages.Add(tabFiles);
					}
					if (hasThumbs) {
						tabControl.TabPages.Add(tabThumbs);
                    }
					if (hasArticles) {
						tabControl.TabPages.Add(tabArticles);
					}
				}
				if (!tabControl.TabPages.Contains(tab)) {
					// The fallback is the first present page in the order threads, articles,
					// thumbnails, files.
					TabPage[] tabs = { tabThreads, tabArticles, tabThumbs, tabFiles };
					foreach (TabPage page in tabs) {
						if (tabControl.TabPages.Contains(page)) {
							tab = page;
							break;
						}
					}
				}
				tabControl.SelectedTab = tab;
				// The tab actually shown may differ from the requested one, so its panel is opened
				// here as well.
				if (tabControl.SelectedTab == tabArticles) {
					InitFiles();
				} else if (tabControl.SelectedTab == tabThumbs) {
					InitThumbs();
				} else if (tabControl.SelectedTab == tabFiles) {
					InitDFiles();
				} else if (tabControl.SelectedTab == tabThreads) {
					InitThreads();
				} else if (tabControl.SelectedTab == tabThreads2) {
					InitThreads2();
				}
				// With no pages, for example a category without threads, the whole panel is
				// hidden.
				this.Visible = tabControl.TabPages.Count > 0;
			} finally {
				listenEvents = true;
				tabControl.ResumeLayout();
			}
		}

		private string GetPreferredView(Newsgroup group) {
			// The key is the group name plus ":view", for example "alt.test:view"; without a saved
			// value a category gets its default view, and any other group gets ViewUnknown.
			string view = AppConfig.Instance.GetString(group.Name + ":view", GroupContentSwitchPanel.ViewUnknown);
			if (view == GroupContentSwitchPanel.ViewUnknown && group is CategoryNewsgroup) {
				view = GetCategoryNewsgroupDefaultView((CategoryNewsgroup) group);
			}
			return view;
		}

		private string GetCategoryNewsgroupDefaultView(CategoryNewsgroup catGroup) {
			if (catGroup == null) {
				return GroupContentSwitchPanel.ViewUnknown;
			}
			if (catGroup.Category is SystemCategory) {
				SystemCategory category = (SystemCategory) catGroup.Category;
				// Only the BinaryEroticImage system category defaults to images; every other
				// category defaults to the rating view.
				if (category == SystemCategory.BinaryEroticImage) {
					return GroupContentSwitchPanel.ViewImages;
				}
			}
			return GroupContentSwitchPanel.ViewGarnefensBest;
		}

		private void SetPreferredView(Newsgroup group, string view) {
			AppConfig.Instance.Set(group.Name + ":view", view);
		}

		/// <summary>
		/// Any exception from creating the client or from the call gives null, which
		/// QueryServerForPreferredView treats as having neither thumbnails nor files.
		/// </summary>
		private RpcClient.GroupOverview GetGroupOverview(Newsgroup group) {
			try {
				using (RpcClient client = new RpcClient(RpcClient.ServerType.GroupIndexer)) {
					return client.GetGroupOverview(group.Name);
				}
			} catch {
				return null;
			}
		}

		#region TabSelectedListener implementation

		/// <summary>
		/// This passes the selection on only to the articles, thumbnails and files panels; the two
		/// thread panels are not notified here.
		/// </summary>
		public void TabSelected() {
			TabPage selected = this.tabControl.SelectedTab;
			if (selected == tabArticles) {
				groupContentPanel.TabSelected();
			} else if (selected == tabThumbs) {
				thumbnailPanel.TabSelected();
			} else if (selected == tabFiles) {
				newsgroupFilePanel.TabSelected();
			}
		}

		#endregion

		#region Dispose

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if(disposing) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Designer Code

		/// <summary>
		/// All five pages are added here; SwitchTo clears and re-adds them according to each group.
		/// </summary>
		private void InitializeComponent() {
            this.tabControl = new NntpApp.controls.SmallTabControl();
            this.tabThreads = new System.Windows.Forms.TabPage();
            this.newsgroupThreadPanel = new NntpApp.forms.NewsgroupThreadPanel();
            this.tabThreads2 = new System.Windows.Forms.TabPage();
            this.newsgroupThreadPanel2 = new NntpApp.forms.NewsgroupThreadPanel();
            this.tabFiles = new System.Windows.Forms.TabPage();
            this.newsgroupFilePanel = new NntpApp.forms.NewsgroupFilePanel();
            this.tabThumbs = new System.Windows.Forms.TabPage();
            this.thumbnailPanel = new NntpApp.forms.ThumbnailPanel();
            this.tabArticles = new System.Windows.Forms.TabPage();
            this.groupContentPanel = new NntpApp.forms.GroupContentPanel();
            this.tabControl.SuspendLayout();
            this.tabThreads.SuspendLayout();
            this.tabThreads2.SuspendLayout();
            this.tabFiles.SuspendLayout();
            this.tabThumbs.SuspendLayout();
            this.tabArticles.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl.Controls.Add(this.tabThreads);
            this.tabControl.Controls.Add(this.tabThreads2);
            this.tabControl.Controls.Add(this.tabFiles);
            this.tabControl.Controls.Add(this.tabThumbs);
            this.tabControl.Controls.Add(this.tabArticles);
            this.tabControl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabControl.ItemSize = new System.Drawing.Size(49, 18);
            this.tabControl.Location = new System.Drawing.Point(0, 4);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(761, 504);
            this.tabControl.TabIndex = 0;
            this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
            // 
            // tabThreads
            // 
            this.tabThreads.BackColor = System.Drawing.Color.Transparent;
            this.tabThreads.Controls.Add(this.newsgroupThreadPanel);
            this.tabThreads.Location = new System.Drawing.Point(4, 22);
            this.tabThreads.Name = "tabThreads";
            this.tabThreads.Size = new System.Drawing.Size(753, 478);
            this.tabThreads.TabIndex = 2;
            this.tabThreads.Text = "New";
            this.tabThreads.UseVisualStyleBackColor = true;
            // 
            // newsgroupThreadPanel
            // 
            this.newsgroupThreadPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.newsgroupThreadPanel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.newsgroupThreadPanel.Location = new System.Drawing.Point(0, 0);
            this.newsgroupThreadPanel.Name = "newsgroupThreadPanel";
            this.newsgroupThreadPanel.Size = new System.Drawing.Size(753, 478);
            this.newsgroupThreadPanel.TabIndex = 0;
            // 
            // tabThreads2
            // 
            this.tabThreads2.BackColor = System.Drawing.Color.Transparent;
            this.tabThreads2.Controls.Add(this.newsgroupThreadPanel2);
            this.tabThreads2.Location = new System.Drawing.Point(4, 22);
            this.tabThreads2.Name = "tabThreads2";
            this.tabThreads2.Size = new System.Drawing.Size(192, 74);
            this.tabThreads2.TabIndex = 4;
            this.tabThreads2.Text = "Rating";
            this.tabThreads2.UseVisualStyleBackColor = true;
            // 
            // newsgroupThreadPanel2
            // 
            this.newsgroupThreadPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.newsgroupThreadPanel2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.newsgroupThreadPanel2.Location = new System.Drawing.Point(0, 0);
            this.newsgroupThreadPanel2.Name = "newsgroupThreadPanel2";
            this.newsgroupThreadPanel2.Size = new System.Drawing.Size(192, 74);
            this.newsgroupThreadPanel2.TabIndex = 1;
            // 
            // tabFiles
            // 
            this.tabFiles.Controls.Add(this.newsgroupFilePanel);
            this.tabFiles.Location = new System.Drawing.Point(4, 22);
            this.tabFiles.Name = "tabFiles";
            this.tabFiles.Size = new System.Drawing.Size(192, 74);
            this.tabFiles.TabIndex = 3;
            this.tabFiles.Text = "Files";
            this.tabFiles.UseVisualStyleBackColor = true;
            // 
            // newsgroupFilePanel
            // 
            this.newsgroupFilePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.newsgroupFilePanel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.newsgroupFilePanel.Location = new System.Drawing.Point(0, 0);
            this.newsgroupFilePanel.Name = "newsgroupFilePanel";
            this.newsgroupFilePanel.Size = new System.Drawing.Size(192, 74);
            this.newsgroupFilePanel.TabIndex = 0;
            // 
            // tabThumbs
            // 
            this.tabThumbs.Controls.Add(this.thumbnailPanel);
            this.tabThumbs.Location = new System.Drawing.Point(4, 22);
            this.tabThumbs.Name = "tabThumbs";
            this.tabThumbs.Size = new System.Drawing.Size(753, 478);
            this.tabThumbs.TabIndex = 1;
            this.tabThumbs.Text = "Images";
            this.tabThumbs.UseVisualStyleBackColor = true;
            // 
            // thumbnailPanel
            // 
            this.thumbnailPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.thumbnailPanel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.thumbnailPanel.Location = new System.Drawing.Point(0, 0);
            this.thumbnailPanel.Name = "thumbnailPanel";
            this.thumbnailPanel.Size = new System.Drawing.Size(753, 478);
            this.thumbnailPanel.TabIndex = 0;
            // 
            // tabArticles
            // 
            this.tabArticles.Controls.Add(this.groupContentPanel);
            this.tabArticles.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabArticles.Location = new System.Drawing.Point(4, 22);
            this.tabArticles.Name = "tabArticles";
            this.tabArticles.Size = new System.Drawing.Size(192, 74);
            this.tabArticles.TabIndex = 0;
            this.tabArticles.Text = "Articles";
            this.tabArticles.UseVisualStyleBackColor = true;
            // 
            // groupContentPanel
            // 
            this.groupContentPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupContentPanel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.groupContentPanel.Location = new System.Drawing.Point(0, 0);
            this.groupContentPanel.Name = "groupContentPanel";
            this.groupContentPanel.Size = new System.Drawing.Size(192, 74);
            this.groupContentPanel.TabIndex = 0;
            // 
            // GroupContentSwitchPanel
            // 
            this.Controls.Add(this.tabControl);
            this.Name = "GroupContentSwitchPanel";
            this.Size = new System.Drawing.Size(761, 508);
            this.tabControl.ResumeLayout(false);
            this.tabThreads.ResumeLayout(false);
            this.tabThreads2.ResumeLayout(false);
            this.tabFiles.ResumeLayout(false);
            this.tabThumbs.ResumeLayout(false);
            this.tabArticles.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        #region Init

        /// <summary>
        /// This opens groupContentPanel, the panel on the Articles tab.
        /// </summary>
        private void InitFiles() {
			if (!initArticles) {
				initArticles = true;
				groupContentPanel.Open(newsgroup);
			}
		}

		private void InitThumbs() {
			if (!initThumbs) {
				initThumbs = true;
				thumbnailPanel.Open(newsgroup);
			}
		}

		private void InitThreads() {
			if (!initThreads) {
				initThreads = true;
				newsgroupThreadPanel.Open(newsgroup);
			}
		}

		private void InitThreads2() {
			if (!initThreads2) {
				initThreads2 = true;
				newsgroupThreadPanel2.Open(newsgroup);
			}
		}

		private void InitDFiles() {
			if (!initFiles) {
				initFiles = true;
				// The file panel is opened with the group name instead of the group object.
				newsgroupFilePanel.Open(newsgroup.Name);
			}
		}
		#endregion

		/// <summary>
		/// Handles user tab changes: each branch queues the panel's Init on the main thread, saves
		/// the tab as the group's preferred view, and then notifies the panel.
		/// </summary>
		private void tabControl_SelectedIndexChanged(object sender, EventArgs e) {
			if (!listenEvents) return;

			TabPage selected = this.tabControl.SelectedTab;
			if (selected == tabArticles) {
				DoInit(new ThreadStart(InitFiles));
				SetPreferredView(newsgroup, GroupContentSwitchPanel.ViewArticles);
				groupContentPanel.TabSelected();
			} else if (selected == tabThumbs) {
				DoInit(new ThreadStart(InitThumbs));
				SetPreferredView(newsgroup, GroupContentSwitchPanel.ViewImages);
				thumbnailPanel.TabSelected();
			} else if (selected == tabThreads) {
				DoInit(new ThreadStart(InitThreads));
				SetPreferredView(newsgroup, GroupContentSwitchPanel.ViewGarnefensNewest);
				newsgroupThreadPanel.TabSelected();
			} else if (selected == tabThreads2) {
				DoInit(new ThreadStart(InitThreads2));
				SetPreferredView(newsgroup, GroupContentSwitchPanel.ViewGarnefensBest);
				newsgroupThreadPanel2.TabSelected();
			} else if (selected == tabFiles) {
				DoInit(new ThreadStart(InitDFiles));
				SetPreferredView(newsgroup, GroupContentSwitchPanel.ViewFiles);
				newsgroupFilePanel.TabSelected();
			}
		}

		/// <summary>
		/// The Init is queued through this control without waiting, so it runs after the current
		/// selection event returns.
		/// </summary>
		private void DoInit(ThreadStart start) {
			ThreadUtilWindows.RunInMainThreadNoWait(
				this,
				start);
		}

		/// <summary>
		/// The selected thread panel supplies the bookmark when it has one; otherwise a
		/// non-category group gets a plain newsgroup bookmark, and a category gets null.
		/// </summary>
		public Bookmark GetBookmark() {
			Bookmark bookmark = null;
			if (tabControl.SelectedTab == tabThreads) {
				bookmark = newsgroupThreadPanel.GetBookmark();
			} else if (tabControl.SelectedTab == tabThreads2) {
				bookmark = newsgroupThreadPanel2.GetBookmark();
			}

			if (bookmark == null && newsgroup != null && !(newsgroup is CategoryNewsgroup)) {
				string name = newsgroup.Name;
				bookmark = new Bookmark();
				bookmark.Name = name;
				bookmark.Link = LinkFactory.Instance.NewNewsgroupLink(name).ToString();
				bookmark.TargetType = BookmarkType.Newsgroup;
				bookmark.Newsgroup = newsgroup;
			}

			return bookmark;
		}
	}
}
