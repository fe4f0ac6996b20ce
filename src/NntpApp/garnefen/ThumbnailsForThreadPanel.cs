/*
 * Shows the thumbnails of one newsgroup thread, one page at a time, inside a tab. Open is the
 * single entry point: it cancels any running loader, clears the old thumbnails, stores the
 * thread's newsgroup, ID, title and page, and creates a ThumbnailsForThreadLoader with the panel
 * itself as its target. SetupPages fills the page link list and enables the previous/next buttons,
 * and AddThumbnails appends thumbnails to the display. Page links, the navigation buttons and the
 * mouse side buttons all lead back to Open through OpenPage. The loader field and the thread
 * fields are changed under a lock on the panel instance.
 */
namespace NntpApp.garnefen
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using NntpApp;
    using NntpApp.bookmark;
    using NntpApp.controls;
    using NntpApp.nntp;
    using NntpApp.nntp.bookmark;
    using NntpApp.util;

    public class ThumbnailsForThreadPanel : UserControl, NntpApp.controls.XTabControl.TabSelectedListener, global::NntpApp.nntp.thumbnail.IThumbnailPanel, BookmarkTab
    {
        /// <summary>
        /// Shared by every instance; it is used only to translate the page label.
        /// </summary>
        private static XResource resources = new XResource("Garnefen Thumbnails");
        private NavigationButton navigationButtons;
        private LinkListControl linkListPage;
        private global::NntpApp.forms.ThumbnailControl thumbnailControl;
        private ImageButtonBar imageButtonBar;
        private Label labelPage;
        private IContainer components;
        /// <summary>
        /// These two flags copy the enabled state that SetupPages gives the navigation buttons, so
        /// the mouse side-button handler can check it.
        /// </summary>
        private bool isPrevious;
        private bool isNext;
        private string newsgroup;
        private long threadID;
        /// <summary>
        /// The page number starts at 1: the three-argument Open uses 1, and PreviousPage will not
        /// go below it.
        /// </summary>
        private int page;
        private string title;
        /// <summary>
        /// This is the loader for the page now shown. It is replaced on each Open and canceled by
        /// StopLoading.
        /// </summary>
        private global::NntpApp.nntp.thumbnail.ThumbnailsForThreadLoader loader;

        public ThumbnailsForThreadPanel()
        {
            this.InitializeComponent();
            this.navigationButtons.PreviousClicked += new EventHandler(this.navigationButtons_PreviousClicked);
            this.navigationButtons.NextClicked += new EventHandler(this.navigationButtons_NextClicked);
            this.navigationButtons.AddHandler(this);
            this.navigationButtons.AddHandler(this.thumbnailControl);
            this.thumbnailControl.miOpenThread.Visible = false;
            // The button bar shares the thumbnail control's ArticleCommands, so its commands act
            // on the Garnefen that Open sets.
            this.imageButtonBar.SetArticleCommands(this.thumbnailControl.ArticleCommands);
            WinUtil.Translate(resources, new Control[] { this.labelPage });
            WinUtil.InitColors(this);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The running loader is flagged as canceled before the child components are
                // disposed.
                this.StopLoading();
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.navigationButtons = new NntpApp.controls.NavigationButton();
            this.linkListPage = new NntpApp.controls.LinkListControl();
            this.labelPage = new System.Windows.Forms.Label();
            this.thumbnailControl = new NntpApp.forms.ThumbnailControl();
            this.imageButtonBar = new NntpApp.controls.ImageButtonBar();
            this.SuspendLayout();
            // 
            // navigationButtons
            // 
            this.navigationButtons.Location = new System.Drawing.Point(8, 32);
            this.navigationButtons.Name = "navigationButtons";
            this.navigationButtons.Size = new System.Drawing.Size(136, 24);
            this.navigationButtons.TabIndex = 15;
            // 
            // linkListPage
            // 
            this.linkListPage.Anchor = ((System.Windows.Forms.AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.linkListPage.ColorMouseOver = System.Drawing.Color.Red;
            this.linkListPage.ColorNormal = System.Drawing.Color.MediumBlue;
            this.linkListPage.ColorText = System.Drawing.Color.Black;
            this.linkListPage.ColorVisited = System.Drawing.Color.FromArgb(50, 25, 139);
            this.linkListPage.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, ((System.Drawing.FontStyle)(System.Drawing.FontStyle.Underline)));
            this.linkListPage.FontText = new System.Drawing.Font("Microsoft Sans Serif", 9F);
            this.linkListPage.HSpace = 5;
            this.linkListPage.Location = new System.Drawing.Point(56, 8);
            this.linkListPage.Name = "linkListPage";
            this.linkListPage.Size = new System.Drawing.Size(496, 16);
            this.linkListPage.TabIndex = 10;
            // 
            // labelPage
            // 
            this.labelPage.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelPage.Location = new System.Drawing.Point(16, 8);
            this.labelPage.Name = "labelPage";
            this.labelPage.Size = new System.Drawing.Size(40, 16);
            this.labelPage.TabIndex = 12;
            this.labelPage.Text = "Page:";
            this.labelPage.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // thumbnailControl
            // 
            this.thumbnailControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.thumbnailControl.AutoScroll = true;
            this.thumbnailControl.AutoScrollMinSize = new System.Drawing.Size(1, 15);
            this.thumbnailControl.BackColor = System.Drawing.SystemColors.ControlLight;
            this.thumbnailControl.Location = new System.Drawing.Point(8, 64);
            this.thumbnailControl.Name = "thumbnailControl";
            this.thumbnailControl.Size = new System.Drawing.Size(768, 408);
            this.thumbnailControl.TabIndex = 11;
            this.thumbnailControl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.thumbnailControl_MouseDown);
            // 
            // imageButtonBar
            // 
            this.imageButtonBar.BackColor = System.Drawing.SystemColors.ControlLight;
            this.imageButtonBar.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
            this.imageButtonBar.Location = new System.Drawing.Point(160, 32);
            this.imageButtonBar.Name = "imageButtonBar";
            this.imageButtonBar.Size = new System.Drawing.Size(616, 26);
            this.imageButtonBar.TabIndex = 14;
            // 
            // ThumbnailsForThreadPanel
            // 
            this.BackColor = System.Drawing.SystemColors.ControlLight;
            this.Controls.Add(this.navigationButtons);
            this.Controls.Add(this.linkListPage);
            this.Controls.Add(this.labelPage);
            this.Controls.Add(this.thumbnailControl);
            this.Controls.Add(this.imageButtonBar);
            this.Name = "ThumbnailsForThreadPanel";
            this.Size = new System.Drawing.Size(784, 480);
            this.Load += new EventHandler(this.ThumbnailsForThreadPanel_Load);
            this.ResumeLayout(false);
        }

        private void StopLoading()
        {
            // Open calls this method while already holding the same lock. C# monitors are
            // reentrant, so this does not deadlock.
            lock (this)
            {
                if (this.loader != null)
                {
                    // The loader is only flagged as canceled, not stopped directly. Dropping the
                    // reference lets Open set a new loader.
                    this.loader.Canceled = true;
                    this.loader = null;
                }
            }
        }

        public void SetupPages(int curPage, int numPages, int totalCount)
        {
            // GetLink(-1) gives the link prefix with an empty page part. For thread 123 that is
            // "thread_thumbnails:123:", while page 2 gives "thread_thumbnails:123:2".
            this.linkListPage.SetupPages(curPage, numPages, 8, new LinkListControl.LinkClickedHandler(this.SwitchPage), this.GetLink(-1));
            // For example, page 1 of 3 disables Previous and enables Next, while page 3 of 3
            // disables Next.
            this.isPrevious = curPage > 1;
            this.navigationButtons.SetPreviousEnabled(this.isPrevious);
            this.isNext = curPage < numPages;
            this.navigationButtons.SetNextEnabled(this.isNext);
        }

        private string GetLink(int page)
        {
            return "thread_thumbnails:" + this.threadID + ":" + ((page == -1) ? string.Empty : page.ToString());
        }

        public void SetNoResults()
        {
        }

        private void SwitchPage(object page)
        {
            // The link list passes the page back as an object. It is unboxed as an int, so any
            // other type throws here.
            this.OpenPage((int) page);
        }

        private void NextPage()
        {
            this.OpenPage(this.page + 1);
        }

        private void PreviousPage()
        {
            if (this.page > 1)
            {
                this.OpenPage(this.page - 1);
            }
        }

        public void AddThumbnails(List<global::NntpApp.nntp.thumbnail.Thumbnail> thumbnails)
        {
            this.thumbnailControl.AddThumbnails(thumbnails);
            // Refresh repaints the control at once instead of waiting for the next paint cycle.
            this.thumbnailControl.Refresh();
        }

        private void OpenPage(int page)
        {
            VisitedLinks.Instance.SetVisited(this.GetLink(page));
            this.Open(this.newsgroup, this.threadID, this.title, page);
        }

        public void Open(string newsgroup, long threadID, string title)
        {
            this.Open(newsgroup, threadID, title, 1);
        }

        public void Open(string newsgroup, long threadID, string title, int page)
        {
            lock (this)
            {
                // The old loader is canceled and its thumbnails cleared before the fields for the
                // new page are set.
                this.StopLoading();
                this.thumbnailControl.ClearThumbnails();
                this.newsgroup = newsgroup;
                this.threadID = threadID;
                this.page = page;
                this.title = title;
                VisitedLinks.Instance.SetVisited(this.GetLink(page));
                // The loader gets the panel, the thread ID and the page.
                this.loader = new global::NntpApp.nntp.thumbnail.ThumbnailsForThreadLoader(this, threadID, page);
                Garnefen ag = new Garnefen();
                // The thread ID serves as both the message ID and the garnefen ID, so the article
                // commands act on the whole thread.
                ag.MessageID = threadID.ToString();
                ag.Title = title;
                ag.Newsgroup = newsgroup;
                ag.GarnefenID = threadID;
                this.thumbnailControl.ArticleCommands.Garnefen = ag;
            }
        }

        public void Clear()
        {
            this.thumbnailControl.ClearThumbnails();
        }

        private void navigationButtons_PreviousClicked(object sender, EventArgs e)
        {
            this.PreviousPage();
        }

        private void navigationButtons_NextClicked(object sender, EventArgs e)
        {
            this.NextPage();
        }

        public Control GetControl()
        {
            return this;
        }

        public void TabSelected()
        {
            this.thumbnailControl.Focus();
        }

        public Bookmark GetBookmark()
        {
            // Both fields stay null until Open has run, so a panel that was never opened gives no
            // bookmark.
            if ((this.newsgroup == null) || (this.title == null))
            {
                return null;
            }
            string str = this.title;
            // The title is cut to 40 characters and used as both the link text and the bookmark
            // name.
            str = NntpApp.util.StringUtil.Left(str, 40);
            Bookmark bookmark = new Bookmark();
            bookmark.Link = NntpApp.nntp.LinkFactory.Instance.NewThumbnailThreadLink(this.threadID, this.newsgroup, str).ToString();
            bookmark.Name = str;
            bookmark.TargetType = BookmarkType.Garnefen;
            return bookmark;
        }

        private void ThumbnailsForThreadPanel_Load(object sender, EventArgs e)
        {
            // A Graphics object is created only for the layout fixes and is released by the using
            // block.
            using (Graphics graphics = this.CreateGraphics())
            {
                WinUtil.FixLayout(graphics, new object[] { this.labelPage, 8, this.linkListPage });
                WinUtil.FixLayout(graphics, new object[] { this.navigationButtons, this.imageButtonBar });
            }
        }

        private void thumbnailControl_MouseDown(object sender, MouseEventArgs e)
        {
            // XButton1 is the mouse's back side button and XButton2 its forward one. Both flags
            // are cleared before the page changes, so more side clicks do nothing until SetupPages
            // sets them again for the new page.
            if (e.Button == MouseButtons.XButton1)
            {
                if (this.isPrevious)
                {
                    this.isPrevious = this.isNext = false;
                    this.PreviousPage();
                }
            }
            else if ((e.Button == MouseButtons.XButton2) && this.isNext)
            {
                this.isPrevious = this.isNext = false;
                this.NextPage();
            }
        }
    }
}
