/*
 * Shows one garnefen in a user control with a title, a toolbar and up to six tabs: files,
 * thumbnails, comments, NFO, download wizard and similar postings. Open stores the garnefen,
 * derives from its flags which tabs apply, drops cached tab content when the ID changes, and
 * rebuilds the tab set and toolbar before selecting the requested view. Content other than the
 * file list loads lazily: tabControl_Selected dispatches to a Load method per tab, and each checks
 * its loaded flag and IsValid first. NFO, comments and similar postings are fetched through
 * RpcClient in callbacks handed to WinUtil.SetBusy, and the results are applied on the main
 * thread. Bookmarking and the title's rename menu need a positive garnefen ID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using NntpApp.util;
using NntpApp.nntp;
using NntpApp.controls;
using NntpApp.nntp.thumbnail;
using NntpApp.nntp.bookmark;
using NntpApp.nntp.server;

namespace NntpApp.forms
{
    /// <summary>
    /// Garnefen open in tab in bookmark control
    /// </summary>
    public class GarnefenTab : UserControl, BookmarkTab, XTabControl.TabSelectedListener
    {
        /// <summary>
        /// Group the garnefen was opened from. It feeds the toolbar folder item and the thumbnail
        /// panel, and may be null or empty.
        /// </summary>
        private string groupName;
        private Garnefen garnefen;
        /// <summary>
        /// These four flags are set by Open from the garnefen and decide which optional tabs
        /// UpdateUITabControl shows.
        /// </summary>
        private bool isThumbnailGarnefen;
        private bool isNfoGarnefen;
        private bool isDownloadWizardGarnefen;
        private bool isFilelistGarnefen;
        /// <summary>
        /// Copied from IsValid in Open, so the comments tab appears exactly when the ID is
        /// positive.
        /// </summary>
        private bool isCommentsGarnefen = false;
        /// <summary>
        /// Per-tab loaded flags stop a second fetch for the same garnefen. Open resets NFO,
        /// comments, thumbnails and similar when the garnefen changes.
        /// </summary>
        private bool tabNfoLoaded = false;
        private bool tabCommentsLoaded = false;
        private bool tabThumbnailsLoaded = false;
        private bool tabSimilarLoaded = false;
        private bool tabDownloadWizLoaded = false;

        // ********************** CONTROLS (Designer) ********************* //

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage tabFiles;
        private System.Windows.Forms.TabPage tabComments;
        private System.Windows.Forms.TabPage tabNfo;
        private System.Windows.Forms.TabPage tabSimilar;
        private System.Windows.Forms.TabPage tabThumbnail;
        private System.Windows.Forms.TabPage tabDownloadWiz;
        private System.Windows.Forms.Label title;
        private ThreadContentPanel filesPanel;
        private XToolbar toolbar;
        private NntpApp.util.layout.LayoutControl nfoControl;
        private NntpApp.nntp.server.ThreadCommentControl commentsControl;
        private ThumbnailsForThreadPanel thumbnailsControl;
        private NntpApp.forms.GarnefenListPanel similarPostingsControl;
        private NntpApp.nntp.autodl.DownloadWizardSelectPanel downloadWhizPanel;
        private ContextMenuStrip recentContextMenu;
        private ToolStripMenuItem recentContextRename;

        // ********************* CONTROLS (Designer) ********************** //

        /// <summary>
        /// Define the thread which is shown on this tab. This also
        /// triggers the UI update.
        /// </summary>
        /// <param name="groupName">group name (can be null)</param>
        /// <param name="garnefen">garnefen to open</param>
        /// <param name="view">which garnefen view to select initially</param>
        public GarnefenTab(string groupName, Garnefen garnefen, GarnefenView view)
        {
            // Must run before Open, because Open fills the designer-created controls.
            InitializeComponent();

            // Runs before the styling and labels below, so if Open fails its message box appears
            // before the control is styled.
            Open(groupName, garnefen, view);

            // style
            WinUtil.InitColors(this);
            // Replaces the designer's false setting for the comments view.
            commentsControl.WhiteBackground = true;
            foreach (TabPage page in tabControl.TabPages)
            {
                page.BackColor = WinUtil.ColorControl;
            }
            // These containers are given the same control colour as the tab pages, so the optional
            // tabs match the rest of the control.
            foreach (Control control in new Control[] { tabThumbnail, thumbnailsControl, downloadWhizPanel, similarPostingsControl })
            {
                control.BackColor = WinUtil.ColorControl;
            }

            // labels
            tabFiles.Text = XResource.Section("window.garnefen")["tab.files"];
            // Tab captions come from the "window.garnefen" resource section and replace the
            // designer's fixed English texts.
            tabNfo.Text = XResource.Section("window.garnefen")["tab.nfo"];
            tabComments.Text = XResource.Section("window.garnefen")["tab.comments"];
            tabThumbnail.Text = XResource.Section("window.garnefen")["tab.thumbnails"];
            tabSimilar.Text = XResource.Section("window.garnefen")["tab.similar"];
            tabDownloadWiz.Text = XResource.Section("window.garnefen")["tab.downloadwiz"];
            // The title's context menu has a single rename entry, and its icon and caption are
            // also set here.
            recentContextRename.Image = Images.Rename;
            recentContextRename.Text = XResource.Section("window.garnefen")["recent.context.rename"];
        }

        /// <summary>
        /// Open thread files (complete thread loaded from nntp server). Updates the UI.
        /// If the thread is currently shown, the function selects the views/files as configured.
        /// Can also be used for refreshing.
        /// </summary>
        /// <param name="groupName">group name (can be null)</param>
        /// <param name="garnefen">thread</param>
        /// <param name="view">which garnefen view to select initially</param>
        public void Open(string groupName, Garnefen garnefen, GarnefenView view)
        {
            // Any failure while opening is reported with the full exception text in a message box
            // instead of propagating to the caller, and this includes the call from the
            // constructor.
            try
            {
                // A refresh of the same garnefen keeps the loaded NFO, comments, thumbnails and
                // similar tabs. A missing previous garnefen, an ID of zero or below, or a
                // different ID counts as new and drops the cached tab content, so a non-positive
                // ID never reuses it.
                bool newfiles = (this.garnefen == null) ||
                                garnefen.GarnefenID <= 0 ||
                                garnefen.GarnefenID != this.garnefen.GarnefenID;

                // Set internal fields
                this.groupName = groupName;
                this.garnefen = garnefen;
                this.title.Text = garnefen.Title;
                this.isThumbnailGarnefen = garnefen.FlagContainsThumbnails;
                this.isNfoGarnefen = garnefen.IsNfo;
                this.isDownloadWizardGarnefen = garnefen.IsDownloadWizardEnabled();
                // && binds tighter than ||, so Similar is shown for at least 5 comments with an
                // average rating of at least 64, or for at least 10 comments whatever the rating.
                // Example: 5 comments at 64 gives true, 9 comments at 63 gives false, and 10
                // comments at 0 gives true.
                this.isFilelistGarnefen = garnefen.NumComments >= 5 && garnefen.AvgRating >= 64 || garnefen.NumComments >= 10;
                // Comments tab is shown for any garnefen with a positive ID. This must run after
                // this.garnefen is assigned above, because IsValid reads the field.
                this.isCommentsGarnefen = IsValid;

                // Fill files (new thread or refresh?)
                this.filesPanel.SetFiles(groupName, garnefen);
                // The download wizard flag is not reset here, so a loaded wizard is not cleared on
                // a new garnefen.
                if (newfiles)
                {
                    this.tabNfoLoaded = false;
                    this.nfoControl.RemoveAllElements();
                    this.tabCommentsLoaded = false;
                    this.commentsControl.Clear();
                    this.tabThumbnailsLoaded = false;
                    this.thumbnailsControl.Clear();
                    this.tabSimilarLoaded = false;
                    this.similarPostingsControl.Clear();
                }

                // controlbar and tabs
                UpdateUITabControl();
                // The toolbar is rebuilt from the groupName and garnefen fields assigned above.
                UpdateUIControlBar();

                // select view
                SelectView(view);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.ToString());
            }
        }

        /// <summary>
        /// Returns the current thread (or null)
        /// </summary>
        public Garnefen Garnefen { get { return garnefen; } }

        /// <summary>
        /// Select a specific view (in tabs)
        /// </summary>
        public void SelectView(GarnefenView view)
        {
            // Starts from the current tab, so a view value not matched below keeps the current
            // selection, provided that tab is still visible.
            TabPage tabToSelect = tabControl.SelectedTab;
            if (view == GarnefenView.DEFAULT || view == GarnefenView.FILES)
            {
                tabToSelect = tabFiles;
            }
            else if (view == GarnefenView.NFO)
            {
                tabToSelect = tabNfo;
            }
            else if (view == GarnefenView.THUMBNAIL)
            {
                tabToSelect = tabThumbnail;
            }
            else if (view == GarnefenView.COMMENTS)
            {
                tabToSelect = tabComments;
            }
            else if (view == GarnefenView.SIMILAR)
            {
                tabToSelect = tabSimilar;
            }
            else if (view == GarnefenView.DOWNLOADWIZ)
            {
                tabToSelect = tabDownloadWiz;
            }

            // ensure it is a valid tab for this thread
            // if not switch to default FILES view
            if (!tabControl.TabPages.Contains(tabToSelect))
            {
                // A hidden tab, such as NFO for a garnefen without an NFO, is never selected, and
                // Files is used instead.
                tabToSelect = tabFiles;
            }

            // select tab
            if (this.tabControl.SelectedTab != tabToSelect)
            {
                // Runs only when the selection changes. A refresh through Open that keeps the same
                // tab therefore changes nothing here.
                this.tabControl.SelectedTab = tabToSelect;
                // Calls the Selected handler directly so the newly chosen tab runs its lazy load
                // and takes focus.
                tabControl_Selected(this, new TabControlEventArgs(this.tabControl.SelectedTab, this.tabControl.SelectedIndex, TabControlAction.Selected));
            }
        }

        /// <summary>
        /// Select files
        /// </summary>
        public void SelectFiles(List<Article> files)
        {
            filesPanel.SelectArticles(files);
        }

        /// <summary>
        /// Update control bar at top
        /// </summary>
        private void UpdateUIControlBar()
        {
            XToolbarItem item;
            // Clears the designer's left margin of 10 so the first item lines up at the left edge.
            toolbar.MarginLeft = 0;
            // Items are rebuilt from scratch on every Open, so no item from an earlier garnefen
            // remains.
            toolbar.Items.Clear();
            // The newsgroup item appears only for a non-empty group name, and clicking it opens
            // that group.
            if (StringUtil.IsNotEmpty(groupName))
            {
                item = toolbar.AddItem(groupName, Images.Folder, delegate(object sender, EventArgs evt)
                {
                    AppCommandsWindows.Instance.OpenNewsgroup(groupName);
                });
                item.Style = XToolbarStyle.TEXT;
            }
            // Size item text and colour both come from NntpUtil.FormatSizeStyle, and clicking it
            // switches to the Files tab.
            if (garnefen.Size > 0)
            {
                XTextStyle style = NntpUtil.FormatSizeStyle(garnefen.Size);
                item = toolbar.AddItem(style.Text, null, delegate(object sender, EventArgs evt)
                {
                    this.tabControl.SelectedTab = this.tabFiles;
                });
                item.Style = XToolbarStyle.TEXT;
                item.Color = WinUtil.ToColor(style.Color);
            }
            if (garnefen.IsNfo)
            {
                // The icon-only NFO and thumbnail items set SelectedTab directly and do not go
                // through SelectView.
                item = toolbar.AddItem(null, Images.Info, delegate(object sender, EventArgs evt)
                {
                    this.tabControl.SelectedTab = this.tabNfo;
                });
            }
            if (garnefen.ContainsThumbnails)
            {
                item = toolbar.AddItem(null, Images.Image, delegate(object sender, EventArgs evt)
                {
                    this.tabControl.SelectedTab = this.tabThumbnail;
                });
            }
            // An AvgRating of -1 with no comments adds no rating item. Any comment count above
            // zero adds one even when unrated.
            if (garnefen.AvgRating != -1 || garnefen.NumComments > 0)
            {
                XImage image = NntpUtil.GetThreadRatingStarsSmall(garnefen.NumComments, garnefen.AvgRating);
                string text = null;
                if (garnefen.NumComments > 0)
                {
                    // Example: with 3 comments the text after the stars reads " (3)". With 0
                    // comments it stays null and only the stars are shown.
                    text = " (" + garnefen.NumComments + ")";
                }
                item = toolbar.AddItem(text, Images.Get(image), delegate(object sender, EventArgs evt)
                {
                    this.tabControl.SelectedTab = this.tabComments;
                });
                item.Style = XToolbarStyle.IMAGE_TEXT_TEXT;
            }
            // The author item appears only when a main author is found and its formatted form
            // passes IsValidAuthor. Clicking it opens an author search link in this control.
            string author = garnefen.FindMainAuthor();
            if (author != null)
            {
                author = NntpUtil.FormatAuthor(author);
                if (NntpUtil.IsValidAuthor(author))
                {
                    item = toolbar.AddItem(author, null, delegate(object sender, EventArgs evt)
                    {
                        ZalradorLinkUtil.OpenLink(this, ZalraDorLink.NewSearchAuthorLink(author, "FIL").ToString(), false);
                    });
                    item.Style = XToolbarStyle.TEXT;
                }
            }
            // Forces the toolbar to repaint with the rebuilt item list.
            toolbar.Invalidate();
        }

        /// <summary>
        /// Updates the tab control visible tabs and selects one (if none is selected).
        /// </summary>
        private void UpdateUITabControl()
        {
            // Files is always visible and first. The optional tabs follow in the order they are
            // added here.
            List<TabPage> visible = new List<TabPage>();
            visible.Add(tabFiles);
            if (isThumbnailGarnefen)
            {
                visible.Add(tabThumbnail);
            }
            if (isCommentsGarnefen)
            {
                visible.Add(tabComments);
            }
            if (isNfoGarnefen)
            {
                visible.Add(tabNfo);
            }
            if (isDownloadWizardGarnefen)
            {
                visible.Add(tabDownloadWiz);
            }
 
            if(isFilelistGarnefen)
            {   // Similar is usually not shown, only for filelist posters
                visible.Add(tabSimilar);
            }
            // The desired list goes to WinUtil.SyncTabPages. SelectView's TabPages check depends
            // on this result.
            WinUtil.SyncTabPages(tabControl, visible);
        }

        /// <summary>
        /// Selected a selected tab
        /// </summary>
        private void tabControl_Selected(object sender, TabControlEventArgs e)
        {
            // Load failures are logged through AppLog rather than shown to the user, unlike
            // failures in Open.
            try
            {
                if (e.TabPage == tabFiles)
                {
                    filesPanel.Focus();
                }
                else if (e.TabPage == tabNfo)
                {
                    LoadTabNfo();
                }
                else if (e.TabPage == tabComments)
                {
                    LoadTabComments();
                }
                else if (e.TabPage == tabThumbnail)
                {
                    LoadTabThumbnail();
                }
                else if(e.TabPage == tabSimilar)
                {
                    LoadTabSimilar();
                }
                else if(e.TabPage == tabDownloadWiz)
                {
                    LoadTabDownloadWizard();
                }
                // Makes the selected page the active control, after any focus set by the branches
                // above.
                this.ActiveControl = e.TabPage;
            }
            catch (Exception ex)
            {
                AppLog.Log(ex);
            }
        }

        /// <summary>
        /// Load nfo tab
        /// </summary>
        private void LoadTabNfo()
        {
            // Besides a positive ID, this needs the NFO flag. tabNfoLoaded is set only at the end
            // of LoadTabNfoBackground, so a fetch that throws leaves it false and the next
            // selection tries again.
            if (!tabNfoLoaded && IsValid && garnefen.IsNfo)
            {
                WinUtil.SetBusy("Please wait... Loading NFO file...", this, LoadTabNfoBackground);
            }
            // Focus moves to the NFO view whether or not a load was started.
            nfoControl.Focus();
        }

        /// <summary>
        /// Load comments tab
        /// </summary>
        private void LoadTabComments()
        {
            // As with NFO, the flag is set only after LoadTabCommentsBackground completes, so a
            // fetch that throws is retried on the next selection.
            if (!tabCommentsLoaded && IsValid)
            {
                WinUtil.SetBusy("Please wait... Loading comments...", this, LoadTabCommentsBackground);
            }
        }

        /// <summary>
        /// Load thumbnail tab
        /// </summary>
        private void LoadTabThumbnail()
        {
            // The thumbnail panel is opened synchronously and marked loaded at once. It is fetched
            // only once per garnefen until a new one resets the flag.
            if (!tabThumbnailsLoaded && IsValid)
            {
                this.thumbnailsControl.Open(groupName, garnefen.GarnefenID, garnefen.Title);
                tabThumbnailsLoaded = true;
            }
        }

        /// <summary>
        /// Load similar Postings tab
        /// </summary>
        private void LoadTabSimilar()
        {
            if (!tabSimilarLoaded && IsValid)
            {
                // The busy message runs LoadTabSimilarBackground. The flag set after it stays true
                // until Open resets it for a new garnefen.
                WinUtil.SetBusy("Loading similar postings...", this, LoadTabSimilarBackground);
                // Marked loaded right after the busy call, unlike NFO and comments, so a failed
                // load is not retried until a new garnefen is opened.
                tabSimilarLoaded = true;
            }
        }
                
        /// <summary>   
        /// Load DownloadWizard Tab (show if not loaded)
        /// </summary>
        private void LoadTabDownloadWizard()
        {
            // Without an account configured, the wizard is only usable for garnefens flagged as
            // uploads. Otherwise the view falls back to Files.
            if(!garnefen.FlagUpload && !AppCommandsWindows.Instance.CheckAccountConfigured())
            {
                // SelectView switches to Files and runs that tab's handler. The return stops the
                // wizard panel from opening.
                SelectView(GarnefenView.FILES);
                return;
            }

            // Unlike the other tabs, a garnefen without a positive ID can still open the wizard
            // when IsDownloadWizardEnabled returns true. tabDownloadWizLoaded is only read here.
            if (!tabDownloadWizLoaded && (IsValid || garnefen.IsDownloadWizardEnabled()))
            {
                this.downloadWhizPanel.Open(this.garnefen);
            }
        }

        /// <summary>
        /// Server-backed content (NFO, comments, thumbnails, similar, rename, bookmarks) requires a
        /// positive garnefen ID.
        /// </summary>
        private bool IsValid { get { return garnefen != null && garnefen.GarnefenID > 0; } }

        /// <summary>
        /// Implements BookmarkTab. The thumbnail tab may supply its own bookmark; otherwise one is
        /// built for the whole garnefen.
        /// </summary>
        public Bookmark GetBookmark()
        {
            // A garnefen without a positive ID cannot be bookmarked and yields null.
            if ((garnefen != null) && (garnefen.GarnefenID > 0))
            {
                // Special case: Thumbnail
                if (this.tabControl.SelectedTab == this.tabThumbnail)
                {
                    // A null bookmark from the thumbnail panel falls through to the standard
                    // garnefen bookmark.
                    Bookmark tmp = thumbnailsControl.GetBookmark();
                    if(tmp != null)
                    {
                        return tmp;
                    }
                }
                // Standard case (garnefen)
                return ZalraDorUtil.CreateBookmark(garnefen);
            }
            return null;
        }

        /// <summary>
        /// TabSelectedListener
        /// </summary>
        public void TabSelected()
        {
            // Called through XTabControl.TabSelectedListener when this tab becomes active. Focus
            // then moves to the inner view of the current page.
            this.tabControl.SelectedTab.Focus();
            this.ActiveControl = this.tabControl.SelectedTab;
            if (this.tabControl.SelectedTab == this.tabComments)
            {
                this.commentsControl.Focus();
            }
            else if (this.tabControl.SelectedTab == this.tabNfo)
            {
                this.nfoControl.Focus();
            }
            else if (this.tabControl.SelectedTab == this.tabFiles)
            {
                this.filesPanel.Focus();
            }
        }

        /// <summary>
        /// Event: Opening the context menu
        /// </summary>
        private void recentContextMenuPoster_Opening(object sender, CancelEventArgs e)
        {
            // When the garnefen cannot be renamed, the opening is cancelled so the menu does not
            // appear at all.
            bool valid = IsGarnefenValidForRename();
            if (!valid)
            {
                e.Cancel = true;
                return;
            }
            // Always true at this point, because an invalid state returned above.
            this.recentContextRename.Visible = valid;
        }
        
        /// <summary>
        /// check if views garnefen can be renamed
        /// </summary>
        private bool IsGarnefenValidForRename()
        {
            return IsValid && ServerPermission.GarnefenRenameAllowed;
        }
        
        /// <summary>
        /// Event: Click in context menu > rename
        /// </summary>
        private void recentContextRename_Click(object sender, EventArgs e)
        {
            // The permission and the ID are checked again at click time, not only when the menu
            // opened.
            if (!IsGarnefenValidForRename())
            {
                return;
            }
            // OnGarnefenRenamed is passed as the callback that receives the garnefen and its new
            // name.
            ZalraDorUtil.RenameThread(garnefen, OnGarnefenRenamed);
        }

        /// <summary>
        /// Event: The garnefen was renamed
        /// </summary>
        private void OnGarnefenRenamed(Garnefen garnefen, string newname)
        {
            // The callback may arrive after this tab has switched to another garnefen. A rename
            // for an older instance is ignored.
            if (this.garnefen != garnefen)
            {
                return;
            }
            // A null or empty new name leaves both the model title and the label unchanged.
            if (StringUtil.IsNotEmpty(newname))
            {
                // The model title is updated in place, and the label change is marshalled to the
                // main thread, waiting until it is done.
                this.garnefen.Title = newname;
                ThreadUtilWindows.RunInMainThreadWait(delegate
                {
                    this.title.Text = newname;
                });
            }
        }

        #region Components

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The container owns the context menu, which was created with this.components, so
            // disposing it also releases the menu.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabFiles = new System.Windows.Forms.TabPage();
            this.filesPanel = new NntpApp.forms.ThreadContentPanel();
            this.tabThumbnail = new System.Windows.Forms.TabPage();
            this.thumbnailsControl = new NntpApp.nntp.thumbnail.ThumbnailsForThreadPanel();
            this.tabComments = new System.Windows.Forms.TabPage();
            this.commentsControl = new NntpApp.nntp.server.ThreadCommentControl();
            this.tabNfo = new System.Windows.Forms.TabPage();
            this.nfoControl = new NntpApp.util.layout.LayoutControl();
            this.tabDownloadWiz = new System.Windows.Forms.TabPage();
            this.downloadWhizPanel = new NntpApp.nntp.autodl.DownloadWizardSelectPanel();
            this.tabSimilar = new System.Windows.Forms.TabPage();
            this.similarPostingsControl = new NntpApp.forms.GarnefenListPanel();
            this.title = new System.Windows.Forms.Label();
            this.toolbar = new NntpApp.controls.XToolbar();
            this.recentContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.recentContextRename = new System.Windows.Forms.ToolStripMenuItem();
            this.tabControl.SuspendLayout();
            this.tabFiles.SuspendLayout();
            this.tabThumbnail.SuspendLayout();
            this.tabComments.SuspendLayout();
            this.tabNfo.SuspendLayout();
            this.tabDownloadWiz.SuspendLayout();
            this.tabSimilar.SuspendLayout();
            this.recentContextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl
            // 
            this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl.Controls.Add(this.tabFiles);
            this.tabControl.Controls.Add(this.tabThumbnail);
            this.tabControl.Controls.Add(this.tabComments);
            this.tabControl.Controls.Add(this.tabNfo);
            this.tabControl.Controls.Add(this.tabDownloadWiz);
            this.tabControl.Controls.Add(this.tabSimilar);
            this.tabControl.Location = new System.Drawing.Point(11, 64);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Size = new System.Drawing.Size(909, 528);
            this.tabControl.TabIndex = 0;
            this.tabControl.Selected += new System.Windows.Forms.TabControlEventHandler(this.tabControl_Selected);
            // 
            // tabFiles
            // 
            this.tabFiles.Controls.Add(this.filesPanel);
            this.tabFiles.Location = new System.Drawing.Point(4, 22);
            this.tabFiles.Name = "tabFiles";
            this.tabFiles.Padding = new System.Windows.Forms.Padding(3);
            this.tabFiles.Size = new System.Drawing.Size(901, 502);
            this.tabFiles.TabIndex = 1;
            this.tabFiles.Text = "Files";
            this.tabFiles.UseVisualStyleBackColor = true;
            // 
            // filesPanel
            // 
            this.filesPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.filesPanel.Location = new System.Drawing.Point(3, 3);
            this.filesPanel.Name = "filesPanel";
            this.filesPanel.Size = new System.Drawing.Size(895, 496);
            this.filesPanel.TabIndex = 0;
            // 
            // tabThumbnail
            // 
            this.tabThumbnail.BackColor = System.Drawing.SystemColors.Control;
            this.tabThumbnail.Controls.Add(this.thumbnailsControl);
            this.tabThumbnail.Location = new System.Drawing.Point(4, 22);
            this.tabThumbnail.Name = "tabThumbnail";
            this.tabThumbnail.Padding = new System.Windows.Forms.Padding(0, 7, 0, 0);
            this.tabThumbnail.Size = new System.Drawing.Size(901, 502);
            this.tabThumbnail.TabIndex = 5;
            this.tabThumbnail.Text = "Thumbnails";
            // 
            // thumbnailsControl
            // 
            this.thumbnailsControl.BackColor = System.Drawing.SystemColors.Control;
            this.thumbnailsControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.thumbnailsControl.Location = new System.Drawing.Point(0, 7);
            this.thumbnailsControl.Name = "thumbnailsControl";
            this.thumbnailsControl.Size = new System.Drawing.Size(901, 495);
            this.thumbnailsControl.TabIndex = 0;
            // 
            // tabComments
            // 
            this.tabComments.Controls.Add(this.commentsControl);
            this.tabComments.Location = new System.Drawing.Point(4, 22);
            this.tabComments.Name = "tabComments";
            this.tabComments.Size = new System.Drawing.Size(901, 502);
            this.tabComments.TabIndex = 2;
            this.tabComments.Text = "Comments";
            this.tabComments.UseVisualStyleBackColor = true;
            // 
            // commentsControl
            // 
            this.commentsControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.commentsControl.Location = new System.Drawing.Point(0, 0);
            this.commentsControl.Name = "commentsControl";
            this.commentsControl.Size = new System.Drawing.Size(901, 502);
            this.commentsControl.TabIndex = 0;
            this.commentsControl.WhiteBackground = false;
            // 
            // tabNfo
            // 
            this.tabNfo.Controls.Add(this.nfoControl);
            this.tabNfo.Location = new System.Drawing.Point(4, 22);
            this.tabNfo.Name = "tabNfo";
            this.tabNfo.Size = new System.Drawing.Size(901, 502);
            this.tabNfo.TabIndex = 3;
            this.tabNfo.Text = "NFO";
            this.tabNfo.UseVisualStyleBackColor = true;
            // 
            // nfoControl
            // 
            this.nfoControl.AutoScroll = true;
            this.nfoControl.AutoScrollMargin = new System.Drawing.Size(5, 5);
            this.nfoControl.AutoScrollMinSize = new System.Drawing.Size(0, 10);
            this.nfoControl.BackColor = System.Drawing.Color.White;
            this.nfoControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.nfoControl.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.nfoControl.Location = new System.Drawing.Point(0, 0);
            this.nfoControl.Name = "nfoControl";
            this.nfoControl.Size = new System.Drawing.Size(901, 502);
            this.nfoControl.TabIndex = 0;
            // 
            // tabDownloadWiz
            // 
            this.tabDownloadWiz.BackColor = System.Drawing.SystemColors.Control;
            this.tabDownloadWiz.Controls.Add(this.downloadWhizPanel);
            this.tabDownloadWiz.Location = new System.Drawing.Point(4, 22);
            this.tabDownloadWiz.Name = "tabDownloadWiz";
            this.tabDownloadWiz.Size = new System.Drawing.Size(901, 502);
            this.tabDownloadWiz.TabIndex = 6;
            this.tabDownloadWiz.Text = "Download";
            // 
            // downloadWhizPanel
            // 
            this.downloadWhizPanel.BackColor = System.Drawing.SystemColors.Control;
            this.downloadWhizPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.downloadWhizPanel.Location = new System.Drawing.Point(0, 0);
            this.downloadWhizPanel.Name = "downloadWhizPanel";
            this.downloadWhizPanel.Size = new System.Drawing.Size(901, 502);
            this.downloadWhizPanel.TabIndex = 0;
            // 
            // tabSimilar
            // 
            this.tabSimilar.BackColor = System.Drawing.SystemColors.Control;
            this.tabSimilar.Controls.Add(this.similarPostingsControl);
            this.tabSimilar.Location = new System.Drawing.Point(4, 22);
            this.tabSimilar.Name = "tabSimilar";
            this.tabSimilar.Size = new System.Drawing.Size(901, 502);
            this.tabSimilar.TabIndex = 4;
            this.tabSimilar.Text = "Similar";
            // 
            // similarPostingsControl
            // 
            this.similarPostingsControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.similarPostingsControl.Location = new System.Drawing.Point(0, 0);
            this.similarPostingsControl.Name = "similarPostingsControl";
            this.similarPostingsControl.Padding = new System.Windows.Forms.Padding(8, 0, 3, 6);
            this.similarPostingsControl.Size = new System.Drawing.Size(901, 502);
            this.similarPostingsControl.TabIndex = 0;
            // 
            // title
            // 
            this.title.AutoSize = true;
            this.title.ContextMenuStrip = this.recentContextMenu;
            this.title.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.title.Location = new System.Drawing.Point(11, 11);
            this.title.Name = "title";
            this.title.Size = new System.Drawing.Size(35, 16);
            this.title.TabIndex = 1;
            this.title.Text = "title";
            this.title.UseMnemonic = false;
            // 
            // toolbar
            // 
            this.toolbar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.toolbar.BackColor = System.Drawing.SystemColors.Control;
            this.toolbar.BoundsSpacing = 2;
            this.toolbar.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toolbar.ItemSpacing = 10;
            this.toolbar.Location = new System.Drawing.Point(11, 31);
            this.toolbar.MarginBottom = 5;
            this.toolbar.MarginLeft = 10;
            this.toolbar.MarginRight = 10;
            this.toolbar.MarginTop = 5;
            this.toolbar.Name = "toolbar";
            this.toolbar.Size = new System.Drawing.Size(909, 27);
            this.toolbar.TabIndex = 2;
            // 
            // recentContextMenu
            // 
            this.recentContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.recentContextRename});
            this.recentContextMenu.Name = "recentContextMenu";
            this.recentContextMenu.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.recentContextMenu.Size = new System.Drawing.Size(172, 48);
            this.recentContextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.recentContextMenuPoster_Opening);
            // 
            // recentContextRename
            // 
            this.recentContextRename.Name = "recentContextRename";
            this.recentContextRename.Size = new System.Drawing.Size(171, 22);
            this.recentContextRename.Text = "rename";
            this.recentContextRename.Click += new System.EventHandler(this.recentContextRename_Click);
            // 
            // GarnefenTab
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.toolbar);
            this.Controls.Add(this.title);
            this.Controls.Add(this.tabControl);
            this.Name = "GarnefenTab";
            this.Size = new System.Drawing.Size(927, 595);
            this.tabControl.ResumeLayout(false);
            this.tabFiles.ResumeLayout(false);
            this.tabThumbnail.ResumeLayout(false);
            this.tabComments.ResumeLayout(false);
            this.tabNfo.ResumeLayout(false);
            this.tabDownloadWiz.ResumeLayout(false);
            this.tabSimilar.ResumeLayout(false);
            this.recentContextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #endregion

        #region Load NFO

        /// <summary>
        /// Called in a background thread. Loads and sets nfo.
        /// </summary>
        private void LoadTabNfoBackground()
        {
            // A new RPC client is made per load and disposed in the finally block, even when
            // GetNfoFile throws.
            RpcClient rpc = new RpcClient(RpcClient.ServerType.CURRENT);
            byte[] nfoBytes;
            try
            {
                nfoBytes = rpc.GetNfoFile(garnefen.GarnefenID);
            }
            finally
            {
                ((IDisposable)rpc).Dispose();
            }
            // UI work runs on the main thread and is waited for, so tabNfoLoaded becomes true only
            // after the view is filled.
            ThreadUtilWindows.RunInMainThreadWait(delegate
            {
                // The view is cleared first, so a null result leaves an empty NFO view instead of
                // content from an earlier garnefen.
                nfoControl.RemoveAllElements();
                if (nfoBytes != null)
                {
                    // Raw NFO bytes are preprocessed by ServerNfo before NfoToLayoutControl
                    // converts them into elements of nfoControl.
                    NntpApp.nntp.nfo.NfoToLayoutControl.Convert(ServerNfo.PreprocessNfoFile(nfoBytes), nfoControl);
                }
            });
            this.tabNfoLoaded = true;
        }

        #endregion

        #region Load Comments

        /// <summary>
        /// Called in a background thread. Loads and sets comments.
        /// </summary>
        private void LoadTabCommentsBackground()
        {
            RpcClient rpc = new RpcClient(RpcClient.ServerType.CURRENT);
            List<Comment> comments;
            try
            {
                // The garnefen field is read here when the background load runs, not when the tab
                // was selected.
                comments = rpc.GetComments(garnefen.GarnefenID);
            }
            finally
            {
                ((IDisposable)rpc).Dispose();
            }
            ThreadUtilWindows.RunInMainThreadWait(delegate
            {
                // A null list leaves the comments control as it was, but the loaded flag is still
                // set below.
                if (comments != null)
                {
                    commentsControl.Init(this.garnefen, comments);
                }
            });
            tabCommentsLoaded = true;
        }

        #endregion

        #region Load Similar Postings

        /// <summary>
        /// Called in a background thread. Loads and sets similar threads.
        /// </summary>
        private void LoadTabSimilarBackground()
        {
            RpcClient rpc = new RpcClient(RpcClient.ServerType.CURRENT);
            List<Garnefen> garnefens;
            try
            {
                // Requests up to 35 similar garnefens. The meaning of the last argument is
                // defined by the RPC call.
                garnefens = rpc.GetSimilarGarnefens(garnefen.GarnefenID, 35, 1);
            }
            finally
            {
                ((IDisposable)rpc).Dispose();
            }
            // The fetched list, which may be null, is handed to the similar postings panel on the
            // main thread, and this call waits until that is done.
            ThreadUtilWindows.RunInMainThreadWait(this, delegate
            {
                this.similarPostingsControl.Open(garnefens);
            });
        }
        #endregion
    }
}
