/*
 * Builds the right-click menu for article lists and forwards each menu choice to the command
 * object held in cmds. The constructor creates the items, hides admin-only entries, applies
 * translated captions and assigns icons. Each time the menu opens, ctxMenu_Opening reads the
 * current selection from cmds and sets which items are visible and whether some captions use their
 * single or multi-article text. After the menu is shown, its separators are adjusted. Clicking an
 * item runs a short handler that calls one cmds method; two handlers do a little more before
 * acting.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Drawing;
using NntpApp.util;
using NntpApp.controls;
using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpCore;
using NntpApp.forms;
using NntpApp;

namespace ZalraDor.forms
{
    public class ArticleContextMenu : NntpApp.controls.ArticleContextMenuBase
    {
        /// <summary>
        /// Static, so every menu instance shares one resource reader; it supplies the translated
        /// captions and the single/multi texts looked up by SetOpenMenuItemText.
        /// </summary>
        private static NntpApp.util.XResource resArticleContextMenuR2 = new NntpApp.util.XResource("ZalraDor.forms.ArticleContextMenu");
        /// <summary>
        /// Only miFileUrl takes its text from this second resource set, the main form's, rather
        /// than from the menu's own.
        /// </summary>
        private static NntpApp.util.XResource resMainForm             = new NntpApp.util.XResource("ZalraDor.forms.MainForm");

        /// <summary>
        /// The parameterless constructor does not hand a command object to SetArticleCommands, so
        /// the caller must do that before any handler or the Opening event runs, since these read
        /// cmds.
        /// </summary>
        public ArticleContextMenu()
        {
            this.InitializeComponent();
            // Layout is suspended in a try/finally so that both the strip and the control resume
            // layout even if a translation call throws.
            this.ctxMenu.SuspendLayout();
            this.SuspendLayout();
            try
            {
                // These two admin flags only set the starting state. ctxMenu_Opening recomputes
                // them from Program.IsAdmin and the selection every time the menu opens.
                this.mnSplitThread.Visible = Program.IsAdmin;
                this.mnAdminDelete.Visible = Program.IsAdmin;

                // Each default text holds a caption, with '&' marking the access key, followed by
                // a description after '|'. The default applies when the resource has no entry for
                // the item.
                WinUtil.Translate(resArticleContextMenuR2, this.mnOpen,           "&Open|Open>file");
                WinUtil.Translate(resArticleContextMenuR2, this.mnDownload,       "&Download|Download the selected articles");
                WinUtil.Translate(resArticleContextMenuR2, this.mnCancel,         "&Cancel|Cancel downloading all selected articles");
                WinUtil.Translate(resArticleContextMenuR2, this.mnPreview,        "&Preview|Open>File with default player");
                WinUtil.Translate(resArticleContextMenuR2, this.mnDownloadWizard, "D&ownload wizard...|Open>Download buttons and settings");
                WinUtil.Translate(resArticleContextMenuR2, this.mnSlideshow,      "Slide&show|Start a slide show with all selected images");
                WinUtil.Translate(resArticleContextMenuR2, this.mnPlayList,       "Pla&y|Play the selected files");
                WinUtil.Translate(resArticleContextMenuR2, this.mnPlaylist,       "P&laylist...|Open>the playlist in the preview player");
                WinUtil.Translate(resArticleContextMenuR2, this.mnSaveList,       "Sa&ve playlist...|Save>the playlist to a file or newsgroup");
                WinUtil.Translate(resArticleContextMenuR2, this.mnOpenGarnefen,  "Open Garnefen|Open the Garnefen of the first selected article");
                WinUtil.Translate(resArticleContextMenuR2, this.mnOpenNewsgroup,  "Open Newsgroup|Open the Newsgroup of the first selected article");
                WinUtil.Translate(resArticleContextMenuR2, this.mnAdminDelete,    "Delete...|Delete selected articles");
                WinUtil.Translate(resArticleContextMenuR2, this.mnDeleteGroup,    "Delete Garnefens...|Delete all garnefens of the selected file");
                WinUtil.Translate(resArticleContextMenuR2, this.mnSplitThread,    "Split Thread|Split the thread of the selected articles");
                WinUtil.Translate(resArticleContextMenuR2, this.mnSelectAll,      "Select All|Select All");
                WinUtil.Translate(resArticleContextMenuR2, this.mnSelectSeries,   "Select Series|Select all articles of the series");
                WinUtil.Translate(resArticleContextMenuR2, this.mnParFiles,       "PA&R-Files|Download the required PAR-files for the selected files");
                WinUtil.Translate(resArticleContextMenuR2, this.mnFindPar,        "Find PAR-Files|Find the PAR-files for the selected files");
                WinUtil.Translate(resArticleContextMenuR2, this.miGoogle,         "Google-Search|Search for the selected name");
                WinUtil.Translate(resArticleContextMenuR2, this.mnCreateNZB,      "Create &NZB-File...|Create an NZB file from the selected articles");
                WinUtil.Translate(resArticleContextMenuR2, this.mnViewHeader,     "View Header|View the header of the selected article");
                WinUtil.Translate(resArticleContextMenuR2, this.miDeleteUploader, "Move Fileone.pro folder/file to download folder|Move Fileone.pro folder/file to download folder");
                WinUtil.Translate(resMainForm, this.miFileUrl, "Search for this name on nzbs.org|Context01 \x0025 File name");

                SetImages();
            }
            finally
            {
                this.ctxMenu.ResumeLayout(false);
                this.ResumeLayout(false);
            }
        }
        /// <summary>
        /// Chains to the parameterless constructor first, so all items exist before the command
        /// object is attached.
        /// </summary>
        public ArticleContextMenu(ArticleCommands cmds) :this()
        {
            SetArticleCommands(cmds);
        }

        /// <summary>
        /// Several items share an icon: three playlist entries use Audio, and the three admin
        /// delete or move entries use AdminDelete. miFileUrl and the separators get no image.
        /// </summary>
        private void SetImages()
        {
            this.mnOpen                 .Image = Images.TypeUnknown;
            this.mnDownload             .Image = Images.DiskBlue;
            this.mnCancel               .Image = Images.Delete;
            this.mnPreview              .Image = Images.Preview;
            this.mnDownloadWizard       .Image = Images.DownloadWizard;
            this.mnSlideshow            .Image = Images.ImageSlideshow;
            this.mnPlayList             .Image = Images.Audio;
            this.mnPlaylist             .Image = Images.Audio;
            this.mnSaveList             .Image = Images.Audio;
            this.mnOpenGarnefen        .Image = Images.Folder;
            this.mnOpenNewsgroup        .Image = Images.Newsgroup;
            this.mnAdminDelete          .Image = Images.AdminDelete;
            this.mnDeleteGroup          .Image = Images.AdminDelete;
            this.miDeleteUploader       .Image = Images.AdminDelete;
            this.mnSplitThread          .Image = Images.Notebook;
            this.mnSelectAll            .Image = Images.Check;
            this.mnSelectSeries         .Image = Images.Preferences;
            this.mnFindPar              .Image = Images.PAR;
            this.miGoogle               .Image = Images.Search;
            this.mnCreateNZB            .Image = Images.NZB;
            this.mnViewHeader           .Image = Images.Notebook;
            this.mnParFiles             .Image = Images.Refresh;
        }

        /// <summary>
        /// Hands out the strip built here, so the host shows this menu rather than the control
        /// itself.
        /// </summary>
        public override ContextMenuStrip GetContextMenu()
        {
            return this.ctxMenu;
        }

        #region init comp
        IContainer components;

        /// <summary>
        /// ctxMenu was created with the components container, so disposing components also disposes
        /// the menu strip and its items.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if (disposing && components != null)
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
            this.label1 = new System.Windows.Forms.Label();
            this.ctxMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.mnDownload = new System.Windows.Forms.ToolStripMenuItem();
            this.mnCancel = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnPreview = new System.Windows.Forms.ToolStripMenuItem();
            this.mnDownloadWizard = new System.Windows.Forms.ToolStripMenuItem();
            this.mnSlideshow = new System.Windows.Forms.ToolStripMenuItem();
            this.mnPlayList = new System.Windows.Forms.ToolStripMenuItem();
            this.mnPlaylist = new System.Windows.Forms.ToolStripMenuItem();
            this.mnSaveList = new System.Windows.Forms.ToolStripMenuItem();
            this.mnOpenGarnefen = new System.Windows.Forms.ToolStripMenuItem();
            this.mnOpenNewsgroup = new System.Windows.Forms.ToolStripMenuItem();
            this.mnAdminDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.miDeleteUploader = new System.Windows.Forms.ToolStripMenuItem();
            this.mnSplitThread = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.mnSelectAll = new System.Windows.Forms.ToolStripMenuItem();
            this.mnSelectSeries = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator11 = new System.Windows.Forms.ToolStripSeparator();
            this.mnParFiles = new System.Windows.Forms.ToolStripMenuItem();
            this.mnFindPar = new System.Windows.Forms.ToolStripMenuItem();
            this.miGoogle = new System.Windows.Forms.ToolStripMenuItem();
            this.mnCreateNZB = new System.Windows.Forms.ToolStripMenuItem();
            this.mnViewHeader = new System.Windows.Forms.ToolStripMenuItem();
            this.miFileUrl = new System.Windows.Forms.ToolStripMenuItem();
            this.mnDeleteGroup = new System.Windows.Forms.ToolStripMenuItem();
            this.ctxMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(92, 25);
            this.label1.TabIndex = 0;
            this.label1.Text = "label1";
            // 
            // ctxMenu
            // 
            this.ctxMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnOpen,
            this.mnDownload,
            this.mnCancel,
            this.toolStripSeparator1,
            this.mnPreview,
            this.mnDownloadWizard,
            this.mnSlideshow,
            this.mnPlayList,
            this.mnOpenGarnefen,
            this.mnOpenNewsgroup,
            this.mnAdminDelete,
            this.mnDeleteGroup,
            this.miDeleteUploader,
            this.mnSplitThread,
            this.toolStripSeparator7,
            this.mnSelectAll,
            this.mnSelectSeries,
            this.toolStripSeparator11,
            this.mnParFiles,
            this.mnFindPar,
            this.miGoogle,
            this.mnCreateNZB,
            this.mnViewHeader,
            this.miFileUrl});
            this.ctxMenu.Name = "contextMenuStrip1";
            this.ctxMenu.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.ctxMenu.Size = new System.Drawing.Size(183, 462);
            this.ctxMenu.Opened += new System.EventHandler(this.OnCtxMenuOpened);
            this.ctxMenu.Opening += new System.ComponentModel.CancelEventHandler(this.ctxMenu_Opening);
            // 
            // mnOpen
            // 
            this.mnOpen.Name = "mnOpen";
            this.mnOpen.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
            this.mnOpen.Size = new System.Drawing.Size(182, 22);
            this.mnOpen.Text = "&Open";
            this.mnOpen.Click += new System.EventHandler(this.mnDBClick);
            // 
            // mnDownload
            // 
            this.mnDownload.Name = "mnDownload";
            this.mnDownload.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.D)));
            this.mnDownload.Size = new System.Drawing.Size(182, 22);
            this.mnDownload.Text = "&Download";
            this.mnDownload.Click += new System.EventHandler(this.mnPreview_Click);
            // 
            // mnCancel
            // 
            this.mnCancel.Name = "mnCancel";
            this.mnCancel.ShortcutKeys = System.Windows.Forms.Keys.Delete;
            this.mnCancel.Size = new System.Drawing.Size(182, 22);
            this.mnCancel.Text = "&Cancel";
            this.mnCancel.Click += new System.EventHandler(this.mnCancel_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(179, 6);
            // 
            // mnPreview
            // 
            this.mnPreview.Name = "mnPreview";
            this.mnPreview.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.P)));
            this.mnPreview.Size = new System.Drawing.Size(182, 22);
            this.mnPreview.Text = "&Preview";
            this.mnPreview.Click += new System.EventHandler(this.mnMP3Preview_Click);
            // 
            // mnDownloadWizard
            // 
            this.mnDownloadWizard.Name = "mnDownloadWizard";
            this.mnDownloadWizard.Size = new System.Drawing.Size(182, 22);
            this.mnDownloadWizard.Text = "D&ownload wizard...";
            this.mnDownloadWizard.Click += new System.EventHandler(this.mnDownloadWizard_Click);
            // 
            // mnSlideshow
            // 
            this.mnSlideshow.Name = "mnSlideshow";
            this.mnSlideshow.Size = new System.Drawing.Size(182, 22);
            this.mnSlideshow.Text = "Slide&show";
            this.mnSlideshow.Click += new System.EventHandler(this.mnSlideshow_Click);
            // 
            // mnPlayList
            // 
            this.mnPlayList.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnPlaylist,
            this.mnSaveList});
            this.mnPlayList.Name = "mnPlayList";
            this.mnPlayList.Size = new System.Drawing.Size(182, 22);
            this.mnPlayList.Text = "Pla&y";
            // 
            // mnPlaylist
            // 
            this.mnPlaylist.Name = "mnPlaylist";
            this.mnPlaylist.Size = new System.Drawing.Size(124, 22);
            this.mnPlaylist.Text = "P&laylist...";
            this.mnPlaylist.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
            this.mnPlaylist.Click += new System.EventHandler(this.mnPlaylist_Click);
            // 
            // mnSaveList
            // 
            this.mnSaveList.Name = "mnSaveList";
            this.mnSaveList.Size = new System.Drawing.Size(124, 22);
            this.mnSaveList.Text = "Sa&ve playlist...";
            this.mnSaveList.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
            this.mnSaveList.Click += new System.EventHandler(this.mnSaveList_Click);
            // 
            // mnOpenGarnefen
            // 
            this.mnOpenGarnefen.Name = "mnOpenGarnefen";
            this.mnOpenGarnefen.Size = new System.Drawing.Size(182, 22);
            this.mnOpenGarnefen.Text = "Open Garnefen";
            this.mnOpenGarnefen.Click += new System.EventHandler(this.mnOpenNotebook_Click);
            // 
            // mnOpenNewsgroup
            // 
            this.mnOpenNewsgroup.Name = "mnOpenNewsgroup";
            this.mnOpenNewsgroup.Size = new System.Drawing.Size(182, 22);
            this.mnOpenNewsgroup.Text = "Open Newsgroup";
            this.mnOpenNewsgroup.Click += new System.EventHandler(this.mnOpenNewsgroup_Click);
            // 
            // mnAdminDelete
            // 
            this.mnAdminDelete.Name = "mnAdminDelete";
            this.mnAdminDelete.Size = new System.Drawing.Size(182, 22);
            this.mnAdminDelete.Text = "Delete...";
            this.mnAdminDelete.Visible = false;
            this.mnAdminDelete.Click += new System.EventHandler(this.OnDeleteClick);
            // 
            // mnDeleteGroup
            // 
            this.mnDeleteGroup.Name = "mnDeleteGroup";
            this.mnDeleteGroup.Size = new System.Drawing.Size(182, 22);
            this.mnDeleteGroup.Text = "Delete Garnefens...";
            this.mnDeleteGroup.Visible = false;
            this.mnDeleteGroup.Click += new System.EventHandler(this.OnDeleteGroupClick);
            // 
            // miDeleteUploader
            // 
            this.miDeleteUploader.Name = "miDeleteUploader";
            this.miDeleteUploader.Size = new System.Drawing.Size(182, 22);
            this.miDeleteUploader.Text = "Move Fileone.pro folder/file to download folder";
            this.miDeleteUploader.Visible = false;
            this.miDeleteUploader.Click += new System.EventHandler(this.miDeleteUploader_Click);
            // 
            // mnSplitThread
            // 
            this.mnSplitThread.Name = "mnSplitThread";
            this.mnSplitThread.Size = new System.Drawing.Size(182, 22);
            this.mnSplitThread.Text = "Split Thread";
            this.mnSplitThread.Visible = false;
            this.mnSplitThread.Click += new System.EventHandler(this.miSlideshow_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(179, 6);
            // 
            // mnSelectAll
            // 
            this.mnSelectAll.Name = "mnSelectAll";
            this.mnSelectAll.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A)));
            this.mnSelectAll.Size = new System.Drawing.Size(182, 22);
            this.mnSelectAll.Text = "Select All";
            this.mnSelectAll.Click += new System.EventHandler(this.mnOpenThread_Click);
            // 
            // mnSelectSeries
            // 
            this.mnSelectSeries.Name = "mnSelectSeries";
            this.mnSelectSeries.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
            this.mnSelectSeries.Size = new System.Drawing.Size(182, 22);
            this.mnSelectSeries.Text = "Select Series";
            this.mnSelectSeries.Click += new System.EventHandler(this.mnSelectSeries_Click);
            // 
            // toolStripSeparator11
            // 
            this.toolStripSeparator11.Name = "toolStripSeparator11";
            this.toolStripSeparator11.Size = new System.Drawing.Size(179, 6);
            // 
            // mnParFiles
            // 
            this.mnParFiles.Name = "mnParFiles";
            this.mnParFiles.Size = new System.Drawing.Size(182, 22);
            this.mnParFiles.Text = "PA&R-Files";
            this.mnParFiles.Click += new System.EventHandler(this.mnParFiles_Click);
            // 
            // mnFindPar
            // 
            this.mnFindPar.Name = "mnFindPar";
            this.mnFindPar.Size = new System.Drawing.Size(182, 22);
            this.mnFindPar.Text = "Find PAR-Files";
            this.mnFindPar.Click += new System.EventHandler(this.mnFindParClick);
            // 
            // miGoogle
            // 
            this.miGoogle.Name = "miGoogle";
            this.miGoogle.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.G)));
            this.miGoogle.Size = new System.Drawing.Size(182, 22);
            this.miGoogle.Text = "Google-Search";
            this.miGoogle.Click += new System.EventHandler(this.mnGoogleClick);
            // 
            // mnCreateNZB
            // 
            this.mnCreateNZB.Name = "mnCreateNZB";
            this.mnCreateNZB.Size = new System.Drawing.Size(182, 22);
            this.mnCreateNZB.Text = "Create &NZB-File...";
            this.mnCreateNZB.Click += new System.EventHandler(this.mnCreateNZB_Click);
            // 
            // mnViewHeader
            // 
            this.mnViewHeader.Name = "mnViewHeader";
            this.mnViewHeader.Size = new System.Drawing.Size(182, 22);
            this.mnViewHeader.Text = "View Header";
            this.mnViewHeader.Click += new System.EventHandler(this.mnSequenzaViewHeader_Click);
            // 
            // miFileUrl
            // 
            this.miFileUrl.Name = "miFileUrl";
            this.miFileUrl.Size = new System.Drawing.Size(182, 22);
            this.miFileUrl.Text = "Copy File Link to Clipboard";
            this.miFileUrl.Click += new System.EventHandler(this.miFileUrl_Click);
            // 
            // ArticleContextMenu
            // 
            this.Controls.Add(this.label1);
            this.Name = "ArticleContextMenu";
            this.Size = new System.Drawing.Size(92, 25);
            this.ctxMenu.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
        #endregion
        #region variables

        private Label label1;
        /// <summary>
        /// Public, so code outside the class can reach the strip directly as well as through
        /// GetContextMenu.
        /// </summary>
        public ContextMenuStrip ctxMenu;
        private ToolStripMenuItem mnOpen;
        private ToolStripMenuItem mnDownload;
        private ToolStripMenuItem mnCancel;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem mnPreview;
        private ToolStripMenuItem mnDownloadWizard;
        private ToolStripMenuItem mnSlideshow;
        private ToolStripMenuItem mnPlayList;
        private ToolStripMenuItem mnPlaylist;
        private ToolStripMenuItem mnSaveList;
        private ToolStripMenuItem mnOpenGarnefen;
        private ToolStripMenuItem mnOpenNewsgroup;
        private ToolStripMenuItem mnAdminDelete;
        private ToolStripMenuItem mnDeleteGroup;
        private ToolStripMenuItem mnSplitThread;
        private ToolStripSeparator toolStripSeparator7;
        private ToolStripMenuItem mnSelectAll;
        private ToolStripMenuItem mnSelectSeries;
        private ToolStripSeparator toolStripSeparator11;
        private ToolStripMenuItem mnParFiles;
        private ToolStripMenuItem mnFindPar;
        private ToolStripMenuItem miGoogle;
        private ToolStripMenuItem mnCreateNZB;
        private ToolStripMenuItem mnViewHeader;
        private ToolStripMenuItem miDeleteUploader;
        private ToolStripMenuItem miFileUrl;
        #endregion
        #region events
        /// <summary>
        /// Despite its name, this is the Download item's handler (Ctrl+D). It starts a download
        /// that may ask about incomplete articles.
        /// </summary>
        void mnPreview_Click(object sender, EventArgs e)
        {
            cmds.DownloadArticlesAskIncompletes();
        }
        void mnDBClick(object sender, EventArgs e)
        {
            cmds.OpenOrDownload();
        }
        /// <summary>
        /// Handles the Preview item. That item is visible only while cmds.IsMp3PreviewEnabled()
        /// returns true.
        /// </summary>
        void mnMP3Preview_Click(object sender, EventArgs e)
        {
            cmds.MP3Preview();
        }
        void mnSelectSeries_Click(object sender, EventArgs e)
        {
            cmds.SelectSeries();
        }
        void mnGoogleClick(object sender, EventArgs e)
        {
            cmds.GoogleSearch();
        }
        void mnSlideshow_Click(object sender, EventArgs e)
        {
            cmds.Slideshow();
        }

        void mnPlaylist_Click(object sender, EventArgs e)
        {
            cmds.OpenPlaylist();
        }

        void mnSaveList_Click(object sender, EventArgs e)
        {
            cmds.SavePlaylist();
        }

        void mnCreateNZB_Click(object sender, EventArgs e)
        {
            cmds.CreateNZBFile();
        }
        /// <summary>
        /// Handles the PAR-Files item. It calls the same DownloadArticles path with true, whereas
        /// the plain Download item goes through DownloadArticlesAskIncompletes.
        /// </summary>
        void mnParFiles_Click(object sender, System.EventArgs e)
        {
            cmds.DownloadArticles(true);
        }

        void mnCancel_Click(object sender, EventArgs e)
        {
            cmds.CancelDownload();
        }

        void mnSequenzaViewHeader_Click(object sender, EventArgs a)
        {
            cmds.ViewHeader();
        }

        /// <summary>
        /// This is the handler wired to the admin Split Thread item. An empty selection returns
        /// before ServerUtil.SplitThread is called, so it never receives an empty list.
        /// </summary>
        void miSlideshow_Click(object sender, System.EventArgs e)
        {
            List<Article> arts = cmds.GetArticles();
            if (arts.Count==0) return;
            ServerUtil.SplitThread(arts);
        }

        /// <summary>
        /// Sets a caption from resources according to how many articles are selected. If resid has
        /// no entry, the item keeps its current text. In multi mode it looks up resid plus "Multi"
        /// and falls back to the single text when that is missing. For example, with 3 articles
        /// selected, mnParFiles gets "ArticleContextMenu.mnParFiles.TextMulti" if that entry
        /// exists.
        /// </summary>
        private void SetOpenMenuItemText(ToolStripMenuItem item, string resid, bool multi)
        {
            string sSingle = resArticleContextMenuR2.GetString(resid);
            if (sSingle == null) return;
            string sMulti = resArticleContextMenuR2.GetString(resid + "Multi");
            if (sMulti == null) sMulti = sSingle;
            item.Text = multi ? sMulti : sSingle;
        }

        void miFileUrl_Click(object sender, System.EventArgs e)
        {
            cmds.CopyFileLink();
        }

        void mnCopyThreadlink_Click(object sender, EventArgs e)
        {
            cmds.CopyThreadLink();
        }

        /// <summary>
        /// Handles the Select All item (Ctrl+A), not a thread-opening item.
        /// </summary>
        void mnOpenThread_Click(object sender, EventArgs e)
        {
            cmds.SelectAll();
        }

        void mnOpenNotebook_Click(object sender, EventArgs e)
        {
            // Wired to the Open Garnefen item, which is shown only for a single ServerArticle.
            cmds.OpenThread();
        }

        void mnOpenNewsgroup_Click(object sender, EventArgs e)
        {
            cmds.OpenNewsgroup();
        }

        void mnFindParClick(object sender, EventArgs e)
        {
            cmds.FindParFiles();
        }

        void mnDownloadWizard_Click(object sender, EventArgs e)
        {
            cmds.DownloadWizard();
        }

        void OnDeleteClick(object sender, EventArgs e)
        {
            cmds.DeleteFiles();
        }

        void OnDeleteGroupClick(object sender, EventArgs e)
        {
            cmds.DeleteAllGarnefensForFile();
        }

        /// <summary>
        /// Runs before every display, so visibility always reflects the selection at that moment.
        /// For example, with one selected ServerArticle and OpenGarnefenVisible set, Open, Open
        /// Garnefen and the admin single-item entries appear. With two selected articles those
        /// entries are hidden, and Download, Delete and PAR-Files switch to their multi texts.
        /// </summary>
        void ctxMenu_Opening(object sender, CancelEventArgs e)
        {
            List<Article> list = cmds.GetArticles();
            Garnefen fg = cmds.GetThread();

            int iCount = list.Count;

            mnOpen            .Visible = iCount == 1;
            // Cancel appears only if at least one selected article is already requested; an empty
            // selection hides it.
            mnCancel          .Visible = HasRequestedArticles(list);
            mnPreview         .Visible = cmds.IsMp3PreviewEnabled();
            mnPlayList        .Visible = iCount >= 1;
            mnPlaylist        .Visible = iCount >= 1;
            mnSaveList        .Visible = iCount >= 1;
            mnCreateNZB       .Visible = cmds.IsCreateNzbEnabled();
            mnSlideshow       .Visible = cmds.IsSlideshowEnabled();
            mnFindPar         .Visible = iCount >= 1;
            // OpenNewsgroupVisible and OpenGarnefenVisible let the host suppress these items
            // whatever the selection.
            mnOpenNewsgroup   .Visible = OpenNewsgroupVisible && iCount == 1;
            // The iCount == 1 test comes before list[0], so short-circuit evaluation prevents
            // indexing an empty list.
            mnOpenGarnefen   .Visible = OpenGarnefenVisible && iCount == 1 && list[0] is ServerArticle;
            mnDownloadWizard  .Visible = cmds.IsAutoDowloadEnabled();
            mnSplitThread     .Visible = Program.IsAdmin && iCount > 0;
            mnAdminDelete     .Visible = Program.IsAdmin && iCount > 0;
            // Deleting garnefens and the uploader move act on a single article only. Delete and
            // Split Thread accept any non-empty selection.
            mnDeleteGroup     .Visible = Program.IsAdmin && iCount == 1;
            miDeleteUploader  .Visible = Program.IsAdmin && iCount == 1;
            miFileUrl         .Visible = iCount >= 1;
            // The Download item's caption is looked up under the mnOpenNotebook resource key. Any
            // rename of resource keys has to keep this string in step.
            SetOpenMenuItemText(mnDownload, "ArticleContextMenu.mnOpenNotebook.Text", iCount > 1);
            SetOpenMenuItemText(mnAdminDelete, "ArticleContextMenu.mnAdminDelete.Text", iCount > 1);
            SetOpenMenuItemText(mnParFiles, "ArticleContextMenu.mnParFiles.Text", iCount > 1);
        }
        /// <summary>
        /// Stops at the first requested article. It returns false for an empty list.
        /// </summary>
        bool HasRequestedArticles(List<Article> articles)
        {
            foreach (Article a in articles)
            {
                if (a.IsRequested) return true;
            }
            return false;
        }

        /// <summary>
        /// Opened fires after Opening has settled which items are visible, so the separator
        /// adjustment sees the final set of items.
        /// </summary>
        void OnCtxMenuOpened(object sender, EventArgs e)
        {
            WinUtil.FixContextMenuSeperators(this.ctxMenu);
        }

        /// <summary>
        /// The item is shown only for an admin with exactly one article selected. If GetArticle
        /// still returns null, nothing happens. The dialog opens modeless, owned by the parent
        /// form, so the menu handler returns at once.
        /// </summary>
        void miDeleteUploader_Click(object sender, EventArgs e)
        {
            Article articles = cmds.GetArticle();
            if (articles == null) return;
            DeleteUploaderForm frmDlg = new DeleteUploaderForm(articles);
            frmDlg.Show(this.ParentForm);
        }
        #endregion
    }
}
