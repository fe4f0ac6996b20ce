/*
 * Shows one collection in a tab: a title label, a toolbar of links and a set of inner tab pages
 * for its files, screenshots, comments, NFO text, similar collections and download wizard. Open
 * stores the collection, computes which pages apply, rebuilds the toolbar and selects the
 * requested view. Each page other than the file list is filled lazily on first selection, mostly
 * through server calls that run inside WinUtil.SetBusy and hand their results to the main thread.
 * A set of loaded flags records which pages are filled, and Open clears four of them when a
 * different collection arrives so the next selection fetches again.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

using ZalraDor.nntp;
using NntpApp;
using NntpApp.controls;
using NntpApp.util;
using NntpApp.search;
using NntpApp.nntp;
using NntpApp.nntp.nfo;
using NntpApp.nntp.server;
using NntpApp.nntp.bookmark;

namespace ZalraDor.garnefen
{
    public class GarnefenTab : NntpApp.garnefen.GarnefenTabBase
    {
        #region Fields

        /// <summary>
        /// Owns the context menu, which is created with this container, so disposing the container
        /// in Dispose also disposes the menu.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Each tab page holds exactly one panel, as the indentation shows. By what
        /// InitializeComponent and the init methods put in them, TabPageSimilar holds the NFO
        /// layout, TabPageMeta the comments and TabPageGarnefen the similar-collections list.
        /// </summary>
        private TabControl TabControlThreadMain;
            private TabPage TabPageContentNfo;
                private NntpApp.garnefen.ThreadContentPanel ThreadContentPanel1;
            private TabPage TabPageContentThumbs;
                private NntpApp.garnefen.ThumbnailsForThreadPanel ThumbnailsForThreadPanel1;
            private TabPage TabPageMeta;
                private ThreadCommentControl ThreadCommentControl1;
            private TabPage TabPageSimilar;
                private NntpApp.util.layout.LayoutControl LayoutControlNfo;
            private TabPage TabPageGarnefen;
                private NntpApp.garnefen.GarnefenListPanel GarnefenListPanel1;
            private TabPage TabPageDownload;
                private NntpApp.wizard.DownloadWizardSelectPanel DownloadWizardSelectPanel1;

        /// <summary>
        /// Group name given to Open. It is shown as a toolbar link, passed to the thumbnails panel
        /// and used by TabPageGarnefen_Click to open the group.
        /// </summary>
        private string groupNane;
        /// <summary>
        /// Formatted main author, written by UpdateToolbar and read by Author_Click when the author
        /// link is clicked.
        /// </summary>
        private string author;

        /// <summary>
        /// Resource section handed to every Toolbar.AddItem call in UpdateToolbar.
        /// </summary>
        private XResource resMisc = new XResource(Messages.SectionMisc);

        /// <summary>
        /// Availability flags computed from the collection in Open; UpdateTabPages reads them to
        /// decide which tab pages are shown.
        /// </summary>
        private bool ContainsThumbnails = false;
        private bool HasNfo = false;
        private bool DownloadWizardEnabled = false;
        private bool ContainsGarnefensWithSameAuthor = false;
        private bool IsOnline = false;

        /// <summary>
        /// Loaded flags for the lazily filled pages; each init method sets its own flag, and Open
        /// resets the first four when a different collection is opened.
        /// </summary>
        private bool IsNfoLoaded = false;
        private bool IsCommentsLoaded = false;
        private bool IsAuthorSimilarLoaded = false;
        private bool IsGarnefenListLoaded = false;
        private bool IsDownloadWizardLoaded = false;
        
        private XToolbar Toolbar;
        private Label lblGarnefenTitle;
        private RatingControl RatingControl1;
        private ContextMenuStrip ContextMenuStrip1;
        private ToolStripMenuItem ToolStripMenuItemThreadRename;

        #endregion

        #region Ctors

        /// <summary>
        /// InitializeComponent must run before Open, because Open writes to the label, panels and
        /// toolbar it creates. Passing a null collection leaves the tab empty until Open is called
        /// later.
        /// </summary>
        public GarnefenTab(string groupName, Garnefen garnefen, GarnefenView view)
        {
            InitializeComponent();

            if (garnefen != null)
            {
                Open(groupName, garnefen, view);
            }

            // Colours are applied after Open, so they also cover any controls Open has just
            // changed.
            WinUtil.InitColorsTabPages(TabControlThreadMain, WinUtil.ColorInnerTabPage, WinUtil.ColorInnerTabPage);
            WinUtil.InitColors(this);
            LayoutControlNfo.BackColor = WinUtil.ColorNfoBackground;

            // Designer captions are replaced by resource strings; note the keys cross the page
            // names, so TabPageSimilar gets the NFO caption and TabPageGarnefen the similar
            // caption.
            TabPageContentNfo.Text = XResource.Section(Messages.SectionGarnefen)["tab.content"];
            TabPageSimilar.Text = XResource.Section(Messages.SectionGarnefen)["tab.nfo"];
            TabPageMeta.Text = XResource.Section(Messages.SectionGarnefen)["tab.comments"];
            TabPageContentThumbs.Text = XResource.Section(Messages.SectionGarnefen)["tab.screenshots"];
            TabPageDownload.Text = XResource.Section(Messages.SectionGarnefen)["tab.download"];
            TabPageGarnefen.Text = XResource.Section(Messages.SectionGarnefen)["tab.similar"];
            ToolStripMenuItemThreadRename.Image = Images.Rename;
            ToolStripMenuItemThreadRename.Text = XResource.Section(Messages.SectionMisc)["menu.rename"];
        }

        /// <summary>
        /// The finalizer only writes a log line and releases nothing.
        /// </summary>
        ~GarnefenTab()
        {
            AppLog.Log("GarnefenTab.finalize()");
        }

        #endregion

        #region GarnefenTabBase impl

        /// <summary>
        /// Can be called again on an open tab; the reload test below decides whether already loaded
        /// pages are kept. For example, with the current ID 42, opening ID 42 again keeps them,
        /// while ID 43 or any ID of 0 or less clears them.
        /// </summary>
        public override void Open(string groupName, Garnefen garnefen, GarnefenView view)
        {
            try
            {
                // skip reload on same garnefen
                bool reload = (this.garnefen == null || garnefen.GarnefenID <= 0 || garnefen.GarnefenID != this.garnefen.GarnefenID);
    
                // The fields are assigned before any helper runs, since IsOnlineGarnefen,
                // UpdateTabPages and UpdateToolbar all read them.
                this.groupNane = groupName;
                this.garnefen = garnefen;
                this.lblGarnefenTitle.Text = garnefen.Title;
    
                this.ContainsThumbnails = garnefen.FlagContainsThumbnails;
                this.HasNfo = garnefen.IsNfo;
                this.DownloadWizardEnabled = garnefen.IsDownloadWizardEnabled();
                // The same-author tab is shown only for a collection with at least 5 comments and
                // an average rating of at least 64, or with at least 10 comments whatever the
                // rating. For example, 7 comments at rating 70 qualify, while 7 comments at rating
                // 50 do not.
                this.ContainsGarnefensWithSameAuthor = (garnefen.NumComments >= 5 && garnefen.AvgRating >= 64) || (garnefen.NumComments >= 10);
                
                // Depends on this.garnefen having just been replaced; evaluated earlier, it would
                // describe the previous collection.
                this.IsOnline = IsOnlineGarnefen();

                // The file list is refreshed on every Open, even when the collection is the same,
                // while the lazily loaded tabs below are cleared only on reload.
                this.ThreadContentPanel1.SetFiles(groupName, garnefen);
    
                // Clearing the loaded flags together with their panels makes the next tab
                // selection fetch data for the new collection instead of showing the old one.
                if (reload)
                {
                    IsNfoLoaded = false;
                    LayoutControlNfo.RemoveAllElements();
    
                    IsCommentsLoaded = false;
                    ThreadCommentControl1.Clear();
    
                    IsAuthorSimilarLoaded = false;
                    ThumbnailsForThreadPanel1.Clear();
    
                    IsGarnefenListLoaded = false;
                    GarnefenListPanel1.Clear();
                }
    
                // Visible tabs must be synced before SelectView, because SelectView falls back to
                // the content tab when the requested page is not in the tab control.
                UpdateTabPages();
                // Called after UpdateTabPages, so the toolbar links point only at pages that have
                // already been synced.
                UpdateToolbar();
                SelectView(view);
            }
            catch (Exception ex)
            {
                // Any failure while opening is shown to the user as the full exception text rather
                // than being rethrown to the caller.
                MessageBox.Show(ex.ToString());
            }

        }

        /// <summary>
        /// A view with no matching branch keeps the currently selected tab.
        /// </summary>
        public override void SelectView(GarnefenView view)
        {
            TabPage activeTab = TabControlThreadMain.SelectedTab;
            if (view == GarnefenView.Files || view == GarnefenView.FilesSimple)
            {
                activeTab = TabPageContentNfo;
            }
            else if (view == GarnefenView.FilesThumbs)
            {
                activeTab = TabPageContentThumbs;
            }
            else if (view == GarnefenView.Metadata)
            {
                activeTab = TabPageSimilar;
            }
            else if (view == GarnefenView.Comments)
            {
                activeTab = TabPageMeta;
            }
            else if (view == GarnefenView.Other)
            {
                activeTab = TabPageGarnefen;
            }
            else if (view == GarnefenView.Download)
            {
                activeTab = TabPageDownload;
            }

            // hack: select first tab if it does not exist
            if (!TabControlThreadMain.TabPages.Contains(activeTab))
            {
                // For example, a Comments view for a collection with ID 0 asks for TabPageMeta,
                // which UpdateTabPages left out because IsOnline is false, so the content tab is
                // chosen.
                activeTab = TabPageContentNfo;
            }

            // triger selected event
            if (TabControlThreadMain.SelectedTab != activeTab)
            {
                // The handler is run only when the selection actually changes; asking for the tab
                // already shown does nothing further.
                TabControlThreadMain.SelectedTab = activeTab;
                TabControlThreadMain_Selected(this, new TabControlEventArgs(TabControlThreadMain.SelectedTab,
                                                                            TabControlThreadMain.SelectedIndex, TabControlAction.Selected));
            }
        }

        /// <summary>
        /// Passes the articles to the file list panel without switching to its tab.
        /// </summary>
        public void SelectFiles(List<Article> files)
        {
            ThreadContentPanel1.SelectArticles(files);
        }

        #endregion

        #region UI Stuff

        /// <summary>
        /// The order of additions sets the tab order shown. The content tab is always present; each
        /// other tab depends on a flag computed in Open.
        /// </summary>
        private void UpdateTabPages()
        {
            // The list is rebuilt from the flags on every call. For example, an offline collection
            // with screenshots and an NFO gives content, screenshots and NFO, in that order, with
            // no comments tab.
            List<TabPage> visibleTabs = new List<TabPage>();

            visibleTabs.Add(TabPageContentNfo);

            if (ContainsThumbnails)
            {
                visibleTabs.Add(TabPageContentThumbs);
            }
            if (IsOnline)
            {
                visibleTabs.Add(TabPageMeta);
            }
            if (HasNfo)
            {
                visibleTabs.Add(TabPageSimilar);
            }
            if (DownloadWizardEnabled)
            {
                visibleTabs.Add(TabPageDownload);
            }
            if (ContainsGarnefensWithSameAuthor)
            {
                visibleTabs.Add(TabPageGarnefen);
            }

            // SyncTabPages makes the tab control's pages match this list, so pages from a previous
            // collection that no longer apply are removed.
            WinUtil.SyncTabPages(TabControlThreadMain, visibleTabs);
        }

        private void UpdateToolbar()
        {
            // The toolbar is rebuilt from scratch on each Open, so items from a previous
            // collection never remain.
            Toolbar.MarginLeft = 0;
            Toolbar.Items.Clear();

            if (StringUtil.IsNotEmpty(this.groupNane))
            {
                // The group link opens the newsgroup through TabPageGarnefen_Click, despite that
                // handler's name.
                XToolbarItem item = Toolbar.AddItem(Messages.SectionMisc, resMisc, this.groupNane, Images.Folder, TabPageGarnefen_Click);
                item.Style = XToolbarStyle.Link;
            }

            // A size of zero or less leaves out the size item.
            if (garnefen.Size > 0)
            {
                // The formatter returns both the text and a colour for the size; the colour is
                // converted and set on the item.
                XTextStyle size = NntpUtil.FormatSizeStyle(garnefen.Size);
                XToolbarItem item = Toolbar.AddItem(Messages.SectionGarnefen, resMisc, size.Text, null, TabPageContentNfo_Click);
                item.Style = XToolbarStyle.Link;
                item.Color = WinUtil.ToColor(size.Color);
            }

            if (garnefen.IsNfo)
            {
                // This item and the screenshots item below are icon-only, with null text, and they
                // switch to the NFO and screenshots pages.
                Toolbar.AddItem(Messages.SectionGarnefen, resMisc, null, Images.Info, TabPageSimilar_Click);
            }

            if (garnefen.ContainsThumbnails)
            {
                Toolbar.AddItem(Messages.SectionGarnefen, resMisc, null, Images.Image, TabPageContentThumbs_Click);
            }

            this.RatingControl1.SelectedStar = 5;
            // An average rating of -1 together with no comments marks a collection with no rating
            // data, and then the rating item is left out.
            if (garnefen.AvgRating != -1 || garnefen.NumComments > 0)
            {
                // The star image depends on both the comment count and the average. For example, 3
                // comments give the text "(3)", while 0 comments with an average of 50 give the
                // star with no text.
                XImage star = NntpUtil.GetThreadRatingStarsSmall(garnefen.NumComments, garnefen.AvgRating);

                string text = null;
                if (garnefen.NumComments > 0)
                {
                    text = "(" + garnefen.NumComments.ToString() + ")";
                }

                XToolbarItem item = Toolbar.AddItem(Messages.SectionMisc, resMisc, text, Images.Get(star), TabPageMeta_Click);
                item.Style = XToolbarStyle.Link;
            }

            // The author field is overwritten here and later used by Author_Click, so the author
            // link always searches for the collection shown last.
            author = garnefen.FindMainAuthor();
            if (author != null)
            {
                // If the formatted author fails IsValidAuthor, no link is added, but the field
                // still holds the formatted value.
                author = NntpUtil.FormatAuthor(author);
                if (NntpUtil.IsValidAuthor(author))
                {
                    XToolbarItem item = Toolbar.AddItem(Messages.SectionGarnefen, resMisc, author, null, Author_Click);
                    item.Style = XToolbarStyle.Link;
                }
            }

            // Invalidate asks the toolbar to repaint with the new items.
            Toolbar.Invalidate();
        }

        #endregion

        #region UI Handlers

        /// <summary>
        /// Exceptions are only logged, so a failing tab initialisation never leaves the tab switch
        /// half done in front of the user.
        /// </summary>
        private void TabControlThreadMain_Selected(object sender, TabControlEventArgs e)
        {
            try
            {
                // The content page needs no loading and only receives focus; every other page goes
                // through its init method, which checks its own loaded flag.
                if (e.TabPage == TabPageContentNfo)
                {
                    this.ThreadContentPanel1.Focus();
                }
                else if (e.TabPage == TabPageMeta)
                {
                    TabPageMeta_Init();
                }
                else if (e.TabPage == TabPageSimilar)
                {
                    TabPageSimilar_Init();
                }
                else if (e.TabPage == TabPageContentThumbs)
                {
                    TabPageContentThumbs_Init();
                }
                else if (e.TabPage == TabPageGarnefen)
                {
                    TabPageGarnefen_Init();
                }
                else if (e.TabPage == TabPageDownload)
                {
                    TabPageDownload_Init();
                }

                // hack: highlight the selected tabpage instead of doing the correct thing
                base.ActiveControl = e.TabPage;
            }
            catch (Exception ex)
            {
                AppLog.Log(ex);
            }
        }

        /// <summary>
        /// This is the NFO page's loader; it runs when TabPageSimilar is selected.
        /// </summary>
        private void TabPageSimilar_Init()
        {
            // NFO text is fetched only once per collection, and only for online collections
            // flagged as having an NFO. Focus still moves to the NFO view every time.
            if (! IsNfoLoaded && IsOnlineGarnefen() && this.garnefen.IsNfo)
            {
                // The fetch runs in the SetBusy callback under the loading-NFO message, and the
                // layout is then filled through RunInMainThreadWait.
                WinUtil.SetBusy(Messages.MsgLoadingNfo, this, delegate
                {
                    byte[] nfo = null;
                    // The using block disposes the RPC client before the UI is touched. The raw
                    // NFO bytes are requested by collection ID.
                    using (RpcClient rpc = new RpcClient(RpcClient.ServerType.MetaService))
                    {
                        nfo = rpc.GetNfoFile(this.garnefen.GarnefenID);
                    }

                    // call ui in mainthread
                    ThreadUtilWindows.RunInMainThreadWait(delegate
                    {
                        // Old elements are removed even when the server returns null, leaving an
                        // empty NFO view that still counts as loaded.
                        LayoutControlNfo.RemoveAllElements();
                        if (nfo != null)
                        {
                            // The bytes are preprocessed first and then converted into layout
                            // elements inside LayoutControlNfo.
                            NfoToLayoutControl.Convert(ServerNfo.PreprocessNfoFile(nfo), LayoutControlNfo);
                        }
                    });

                    // The loaded flag is set after the UI update, so an exception in the fetch
                    // leaves it false and the next selection tries again.
                    IsNfoLoaded = true;
                });
            }

            LayoutControlNfo.Focus();
        }

        /// <summary>
        /// Fills the comments page. Unlike the NFO loader, it sets no focus, and failures are
        /// caught inside the callback.
        /// </summary>
        private void TabPageMeta_Init()
        {
            if (!IsCommentsLoaded && IsOnlineGarnefen())
            {
                WinUtil.SetBusy(Messages.MsgLoadingComments, this, delegate
                {
                    try
                    {
                        List<NntpApp.nntp.server.Comment> comments;
                        using (RpcClient rpc = new RpcClient(RpcClient.ServerType.MetaService))
                        {
                            comments = rpc.GetComments(this.garnefen.GarnefenID);
                        }

                        // call ui in mainthread
                        ThreadUtilWindows.RunInMainThreadWait(delegate
                        {
                            // A null list leaves the comment control as Open last cleared it.
                            if (comments != null)
                            {
                                ThreadCommentControl1.Init(this.garnefen, comments);
                            }
                        });

                        // The flag is set only after a successful fetch. A null comment list still
                        // counts as loaded, so no retry is made.
                        IsCommentsLoaded = true;
                    }
                    catch (Exception ex)
                    {
                        AppLog.Log(ex);
                        // Besides the log entry, the error is passed on to the application's
                        // notification path.
                        AppEvents.ErrorWithNotification(ex, false);
                    }
                });
            }
        }

        /// <summary>
        /// The flag has this name but guards the screenshots page; Open resets it together with
        /// ThumbnailsForThreadPanel1.Clear.
        /// </summary>
        private void TabPageContentThumbs_Init()
        {
            if (!IsAuthorSimilarLoaded && IsOnlineGarnefen())
            {
                ThumbnailsForThreadPanel1.Open(groupNane, this.garnefen.GarnefenID, this.garnefen.Title);
                // The thumbnail panel loads its content itself, so the flag is set right after
                // Open without waiting for a result.
                IsAuthorSimilarLoaded = true;
            }
        }

        /// <summary>
        /// Fills the similar-collections page shown on TabPageGarnefen.
        /// </summary>
        private void TabPageGarnefen_Init()
        {
            if (!IsGarnefenListLoaded && IsOnlineGarnefen())
            {
                WinUtil.SetBusy(Messages.MsgLoadingSimiliar, this, delegate
                {
                    List<Garnefen> garnefens;
                    using (RpcClient rpc = new RpcClient(RpcClient.ServerType.MetaService))
                    {
                        // Similar collections are requested with the arguments 35 and 1 for this
                        // collection ID.
                        garnefens = rpc.GetSimilarGarnefens(this.garnefen.GarnefenID, 35, 1);
                    }

                    // call ui in mainthread
                    ThreadUtilWindows.RunInMainThreadWait(this, delegate
                    {
                        // This RunInMainThreadWait overload also takes this control, unlike the
                        // other loaders.
                        GarnefenListPanel1.Open(garnefens);
                    });
                });

                // This flag is set right after SetBusy is started rather than inside the callback,
                // so a failed fetch is not retried until a reload clears the flag.
                IsGarnefenListLoaded = true;
            }
        }

        /// <summary>
        /// The account check comes before the loaded-flag test, so it is repeated on every
        /// selection of the download page.
        /// </summary>
        private void TabPageDownload_Init()
        {
            // Collections flagged as uploads skip the account check. Other collections need a
            // configured account, and without one the view returns to the file list.
            if (! this.garnefen.FlagUpload)
            {
                // verify account
                if (! AppCommandsWindows.Instance.CheckAccountConfigured())
                {
                    // Switching back to Files runs SelectView again, which selects the content tab
                    // and runs its handler.
                    SelectView(GarnefenView.Files);
                    return;
                }
            }

            // IsDownloadWizardLoaded is only cleared at construction, so this early return keeps
            // the download panel from being opened again.
            if (IsDownloadWizardLoaded)
            {
                return;
            }

            // Offline collections are still opened here when the download wizard is enabled for
            // them.
            if (IsOnlineGarnefen() || this.garnefen.IsDownloadWizardEnabled())
            {
                DownloadWizardSelectPanel1.Open(this.garnefen);
            }
        }

        /// <summary>
        /// Open caches this result in IsOnline, but the loaders call this method again so that they
        /// read the current collection.
        /// </summary>
        private bool IsOnlineGarnefen()
        {
            // An ID greater than zero marks a collection known to the server, and every server
            // call in this class is gated on it.
            return (this.garnefen != null && this.garnefen.GarnefenID > 0);
        }

        /// <summary>
        /// Uses the same ID test as IsOnlineGarnefen.
        /// </summary>
        public override Bookmark GetBookmark()
        {
            if (this.garnefen != null && this.garnefen.GarnefenID > 0)
            {
                // check if tts is selected
                if (TabControlThreadMain.SelectedTab == TabPageContentThumbs)
                {
                    // The screenshots panel can supply a more specific bookmark; when it returns
                    // null, the collection bookmark below is used instead.
                    Bookmark bookmark = ThumbnailsForThreadPanel1.GetBookmark();
                    if (bookmark != null)
                    {
                        return bookmark;
                    }
                }

                // default bookmark is the garnefen
                return ServerUtil.CreateBookmark(this.garnefen);
            }

            // Offline collections cannot be bookmarked.
            return null;
        }

        #endregion

        #region UI Other Handlers

        /// <summary>
        /// Focus first goes to the inner tab page, then to the main control of the comments, NFO or
        /// content page; the other pages keep focus on the tab page itself.
        /// </summary>
        public override void TabSelected()
        {
            // hack: select the child tabpage control
            TabControlThreadMain.SelectedTab.Focus();
            base.ActiveControl = TabControlThreadMain.SelectedTab;

            // hack: we should focus the first control of panel holding the control
            if (TabControlThreadMain.SelectedTab == TabPageMeta)
            {
                ThreadCommentControl1.Focus();
            }
            else if (TabControlThreadMain.SelectedTab == TabPageSimilar)
            {
                LayoutControlNfo.Focus();
            }
            else if (TabControlThreadMain.SelectedTab == TabPageContentNfo)
            {
                ThreadContentPanel1.Focus();
            }
        }

        #endregion

        #region UI Context

        private bool IsRenameAllowed()
        {
            // Renaming needs both an online collection and the server-side permission, and this
            // check is repeated at click time because the state may change after the menu opened.
            return IsOnlineGarnefen() && ServerPermission.GarnefenRenameAllowed;
        }

        private void ContextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            bool enabled = this.IsRenameAllowed();
            // Cancelling the opening hides the whole menu, since it only holds the rename item.
            if (! enabled)
            {
                e.Cancel = true;
                return;
            }
            
            // Execution only reaches here when enabled is true, so the item is always made
            // visible.
            ToolStripMenuItemThreadRename.Visible = enabled;
        }

        private void ToolStripMenuItemThreadRename_Click(object sender, EventArgs e)
        {
            if (IsRenameAllowed())
            {
                // RenameThread is given OnThreadRenamed as its callback and does the rename
                // itself; the title is updated only through that callback.
                NntpApp.util.ServerUtil.RenameThread(this.garnefen, this.OnThreadRenamed);
            }
        }

        #endregion

        #region Handler

        /// <summary>
        /// The callback is ignored if the tab now shows a different collection object or the new
        /// name is empty. The title is stored first, and the label is updated on the main thread
        /// because the callback may arrive from another thread.
        /// </summary>
        private void OnThreadRenamed(Garnefen f, string newName)
        {
            if (this.garnefen == f && StringUtil.IsNotEmpty(newName))
            {
                this.garnefen.Title = newName;

                ThreadUtilWindows.RunInMainThreadWait(delegate
                {
                    lblGarnefenTitle.Text = newName;
                });
            }
        }

        private void Author_Click(object sender, EventArgs e)
        {
            // The link is built from the author field as last set by UpdateToolbar.
            AppCommandsWindows.Instance.OpenLink(this, LinkFactory.Instance.NewSearchAuthorLink(author).ToString(), false, null);
        }

        private void TabPageGarnefen_Click(object sender, EventArgs e)
        {
            AppCommandsWindows.Instance.OpenNewsgroup(groupNane);
        }

        /// <summary>
        /// This handler and the three below are the toolbar link targets from UpdateToolbar; each
        /// one only changes the selected inner tab.
        /// </summary>
        private void TabPageContentNfo_Click(object sender, EventArgs e)
        {
            TabControlThreadMain.SelectedTab = TabPageContentNfo;
        }

        private void TabPageSimilar_Click(object sender, EventArgs e)
        {
            TabControlThreadMain.SelectedTab = TabPageSimilar;
        }

        private void TabPageContentThumbs_Click(object sender, EventArgs e)
        {
            TabControlThreadMain.SelectedTab = TabPageContentThumbs;
        }

        private void TabPageMeta_Click(object sender, EventArgs e)
        {
            TabControlThreadMain.SelectedTab = TabPageMeta;
        }

        #endregion

        #region Windows Stuff

        /// <summary>
        /// Disposing components also disposes the context menu, since it was created with that
        /// container.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds every control and adds all six tab pages; UpdateTabPages later cuts them down to
        /// the visible set. The title label carries the context menu, so right-clicking the title
        /// offers rename. The Selected and Opening handlers are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.TabControlThreadMain = new System.Windows.Forms.TabControl();
            this.TabPageContentNfo = new System.Windows.Forms.TabPage();
            this.ThreadContentPanel1 = new NntpApp.garnefen.ThreadContentPanel();
            this.TabPageContentThumbs = new System.Windows.Forms.TabPage();
            this.ThumbnailsForThreadPanel1 = new NntpApp.garnefen.ThumbnailsForThreadPanel();
            this.TabPageMeta = new System.Windows.Forms.TabPage();
            this.ThreadCommentControl1 = new ThreadCommentControl();
            this.TabPageSimilar = new System.Windows.Forms.TabPage();
            this.LayoutControlNfo = new NntpApp.util.layout.LayoutControl();
            this.TabPageDownload = new System.Windows.Forms.TabPage();
            this.DownloadWizardSelectPanel1 = new NntpApp.wizard.DownloadWizardSelectPanel();
            this.TabPageGarnefen = new System.Windows.Forms.TabPage();
            this.GarnefenListPanel1 = new NntpApp.garnefen.GarnefenListPanel();
            this.lblGarnefenTitle = new System.Windows.Forms.Label();
            this.Toolbar = new NntpApp.controls.XToolbar();
            this.ContextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.ToolStripMenuItemThreadRename = new System.Windows.Forms.ToolStripMenuItem();
            this.RatingControl1 = new NntpApp.controls.RatingControl(true);
            this.TabControlThreadMain.SuspendLayout();
            this.TabPageContentNfo.SuspendLayout();
            this.TabPageContentThumbs.SuspendLayout();
            this.TabPageMeta.SuspendLayout();
            this.TabPageSimilar.SuspendLayout();
            this.TabPageDownload.SuspendLayout();
            this.TabPageGarnefen.SuspendLayout();
            this.ContextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // TabControlThreadMain
            // 
            this.TabControlThreadMain.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.TabControlThreadMain.Controls.Add(this.TabPageContentNfo);
            this.TabControlThreadMain.Controls.Add(this.TabPageContentThumbs);
            this.TabControlThreadMain.Controls.Add(this.TabPageMeta);
            this.TabControlThreadMain.Controls.Add(this.TabPageSimilar);
            this.TabControlThreadMain.Controls.Add(this.TabPageDownload);
            this.TabControlThreadMain.Controls.Add(this.TabPageGarnefen);
            this.TabControlThreadMain.Location = new System.Drawing.Point(11, 64);
            this.TabControlThreadMain.Name = "TabControlThreadMain";
            this.TabControlThreadMain.SelectedIndex = 0;
            this.TabControlThreadMain.Size = new System.Drawing.Size(909, 528);
            this.TabControlThreadMain.TabIndex = 0;
            this.TabControlThreadMain.Selected += new System.Windows.Forms.TabControlEventHandler(this.TabControlThreadMain_Selected);
            // 
            // TabPageContentNfo
            // 
            this.TabPageContentNfo.Controls.Add(this.ThreadContentPanel1);
            this.TabPageContentNfo.Location = new System.Drawing.Point(4, 22);
            this.TabPageContentNfo.Name = "TabPageContentNfo";
            this.TabPageContentNfo.Padding = new System.Windows.Forms.Padding(3);
            this.TabPageContentNfo.Size = new System.Drawing.Size(901, 502);
            this.TabPageContentNfo.TabIndex = 1;
            this.TabPageContentNfo.Text = "Inhalt";
            this.TabPageContentNfo.UseVisualStyleBackColor = true;
            // 
            // ThreadContentPanel1
            // 
            this.ThreadContentPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ThreadContentPanel1.Location = new System.Drawing.Point(3, 3);
            this.ThreadContentPanel1.Name = "ThreadContentPanel1";
            this.ThreadContentPanel1.Size = new System.Drawing.Size(895, 496);
            this.ThreadContentPanel1.TabIndex = 0;
            // 
            // TabPageContentThumbs
            // 
            this.TabPageContentThumbs.BackColor = System.Drawing.SystemColors.Control;
            this.TabPageContentThumbs.Controls.Add(this.ThumbnailsForThreadPanel1);
            this.TabPageContentThumbs.Location = new System.Drawing.Point(4, 22);
            this.TabPageContentThumbs.Name = "TabPageContentThumbs";
            this.TabPageContentThumbs.Padding = new System.Windows.Forms.Padding(0, 7, 0, 0);
            this.TabPageContentThumbs.Size = new System.Drawing.Size(901, 502);
            this.TabPageContentThumbs.TabIndex = 5;
            this.TabPageContentThumbs.Text = "Screenshots";
            // 
            // ThumbnailsForThreadPanel1
            // 
            this.ThumbnailsForThreadPanel1.BackColor = System.Drawing.SystemColors.Control;
            this.ThumbnailsForThreadPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ThumbnailsForThreadPanel1.Location = new System.Drawing.Point(0, 7);
            this.ThumbnailsForThreadPanel1.Name = "ThumbnailsForThreadPanel1";
            this.ThumbnailsForThreadPanel1.Size = new System.Drawing.Size(901, 495);
            this.ThumbnailsForThreadPanel1.TabIndex = 0;
            // 
            // TabPageMeta
            // 
            this.TabPageMeta.Controls.Add(this.ThreadCommentControl1);
            this.TabPageMeta.Location = new System.Drawing.Point(4, 22);
            this.TabPageMeta.Name = "TabPageMeta";
            this.TabPageMeta.Size = new System.Drawing.Size(901, 502);
            this.TabPageMeta.TabIndex = 2;
            this.TabPageMeta.Text = "Meta";
            this.TabPageMeta.UseVisualStyleBackColor = true;
            // 
            // ThreadCommentControl1
            // 
            this.ThreadCommentControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ThreadCommentControl1.Location = new System.Drawing.Point(0, 0);
            this.ThreadCommentControl1.Name = "ThreadCommentControl1";
            this.ThreadCommentControl1.Size = new System.Drawing.Size(901, 502);
            this.ThreadCommentControl1.TabIndex = 0;
            // 
            // TabPageSimilar
            // 
            this.TabPageSimilar.Controls.Add(this.LayoutControlNfo);
            this.TabPageSimilar.Location = new System.Drawing.Point(4, 22);
            this.TabPageSimilar.Name = "TabPageSimilar";
            this.TabPageSimilar.Size = new System.Drawing.Size(901, 502);
            this.TabPageSimilar.TabIndex = 3;
            this.TabPageSimilar.Text = "NFO";
            this.TabPageSimilar.UseVisualStyleBackColor = true;
            // 
            // LayoutControlNfo
            // 
            this.LayoutControlNfo.AutoScroll = true;
            this.LayoutControlNfo.AutoScrollMargin = new System.Drawing.Size(5, 5);
            this.LayoutControlNfo.AutoScrollMinSize = new System.Drawing.Size(0, 10);
            this.LayoutControlNfo.BackColor = System.Drawing.Color.White;
            this.LayoutControlNfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.LayoutControlNfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
            this.LayoutControlNfo.Location = new System.Drawing.Point(0, 0);
            this.LayoutControlNfo.Name = "LayoutControlNfo";
            this.LayoutControlNfo.Size = new System.Drawing.Size(901, 502);
            this.LayoutControlNfo.TabIndex = 0;
            // 
            // TabPageDownload
            // 
            this.TabPageDownload.BackColor = System.Drawing.SystemColors.Control;
            this.TabPageDownload.Controls.Add(this.DownloadWizardSelectPanel1);
            this.TabPageDownload.Location = new System.Drawing.Point(4, 22);
            this.TabPageDownload.Name = "TabPageDownload";
            this.TabPageDownload.Size = new System.Drawing.Size(901, 502);
            this.TabPageDownload.TabIndex = 6;
            this.TabPageDownload.Text = "Download";
            // 
            // DownloadWizardSelectPanel1
            // 
            this.DownloadWizardSelectPanel1.BackColor = System.Drawing.SystemColors.Control;
            this.DownloadWizardSelectPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DownloadWizardSelectPanel1.Location = new System.Drawing.Point(0, 0);
            this.DownloadWizardSelectPanel1.Name = "DownloadWizardSelectPanel1";
            this.DownloadWizardSelectPanel1.Size = new System.Drawing.Size(901, 502);
            this.DownloadWizardSelectPanel1.TabIndex = 0;
            // 
            // TabPageGarnefen
            // 
            this.TabPageGarnefen.BackColor = System.Drawing.SystemColors.Control;
            this.TabPageGarnefen.Controls.Add(this.GarnefenListPanel1);
            this.TabPageGarnefen.Location = new System.Drawing.Point(4, 22);
            this.TabPageGarnefen.Name = "TabPageGarnefen";
            this.TabPageGarnefen.Size = new System.Drawing.Size(901, 502);
            this.TabPageGarnefen.TabIndex = 4;
            this.TabPageGarnefen.Text = "Gruppe";
            // 
            // GarnefenListPanel1
            // 
            this.GarnefenListPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.GarnefenListPanel1.Location = new System.Drawing.Point(0, 0);
            this.GarnefenListPanel1.Name = "GarnefenListPanel1";
            this.GarnefenListPanel1.Padding = new System.Windows.Forms.Padding(8, 0, 3, 6);
            this.GarnefenListPanel1.Size = new System.Drawing.Size(901, 502);
            this.GarnefenListPanel1.TabIndex = 0;
            // 
            // lblGarnefenTitle
            // 
            this.lblGarnefenTitle.AutoSize = true;
            this.lblGarnefenTitle.ContextMenuStrip = this.ContextMenuStrip1;
            this.lblGarnefenTitle.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblGarnefenTitle.Location = new System.Drawing.Point(11, 11);
            this.lblGarnefenTitle.Name = "lblGarnefenTitle";
            this.lblGarnefenTitle.Size = new System.Drawing.Size(35, 16);
            this.lblGarnefenTitle.TabIndex = 1;
            this.lblGarnefenTitle.Text = "label1";
            this.lblGarnefenTitle.UseMnemonic = false;
            // 
            // Toolbar
            // 
            this.Toolbar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.Toolbar.BoundsSpacing = 2;
            this.Toolbar.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Toolbar.ItemSpacing = 10;
            this.Toolbar.Location = new System.Drawing.Point(11, 31);
            this.Toolbar.MarginBottom = 5;
            this.Toolbar.MarginLeft = 10;
            this.Toolbar.MarginRight = 10;
            this.Toolbar.MarginTop = 5;
            this.Toolbar.Name = "Toolbar";
            this.Toolbar.Size = new System.Drawing.Size(909, 27);
            this.Toolbar.TabIndex = 2;
            // 
            // ContextMenuStrip1
            // 
            this.ContextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ToolStripMenuItemThreadRename});
            this.ContextMenuStrip1.Name = "ContextMenuStrip1";
            this.ContextMenuStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.ContextMenuStrip1.Size = new System.Drawing.Size(172, 48);
            this.ContextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.ContextMenuStrip1_Opening);
            // 
            // ToolStripMenuItemThreadRename
            // 
            this.ToolStripMenuItemThreadRename.Name = "ToolStripMenuItemThreadRename";
            this.ToolStripMenuItemThreadRename.Size = new System.Drawing.Size(171, 22);
            this.ToolStripMenuItemThreadRename.Text = "Umbenennen...";
            this.ToolStripMenuItemThreadRename.Click += new System.EventHandler(this.ToolStripMenuItemThreadRename_Click);
            // 
            // RatingControl1
            // 
            this.RatingControl1.Size = new System.Drawing.Size(60, 10);
            this.RatingControl1.Name = "ratingControl1";
            // 
            // GarnefenTab
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.Toolbar);
            this.Controls.Add(this.lblGarnefenTitle);
            this.Controls.Add(this.TabControlThreadMain);
            this.Name = "GarnefenTab";
            this.Size = new System.Drawing.Size(927, 595);
            this.TabControlThreadMain.ResumeLayout(false);
            this.TabPageContentNfo.ResumeLayout(false);
            this.TabPageContentThumbs.ResumeLayout(false);
            this.TabPageMeta.ResumeLayout(false);
            this.TabPageSimilar.ResumeLayout(false);
            this.TabPageDownload.ResumeLayout(false);
            this.TabPageGarnefen.ResumeLayout(false);
            this.ContextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }  
}
