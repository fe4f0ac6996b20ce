/*
 * Hosts a context menu for a list of newsgroup articles and turns each menu click into one call on
 * a shared ArticleCommands object. The constructor builds the menu, swaps the resource-key texts
 * for translated strings and sets icons. Each time the menu opens, the Opening handler reads the
 * current articles from the commands object to decide which items show and whether texts are
 * singular or plural. The Opened handler then tidies the separators. Callers should hand in their
 * own commands object through SetArticleCommands before the menu is used.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using NntpApp.util;
using NntpApp.nntp;
using NntpApp.nntp.server;

namespace NntpApp.forms
{
    /// <summary>
    /// The control itself only shows a docked label; callers get the real menu through
    /// GetContextMenu or the public ctxMenu field.
    /// </summary>
    public class ArticleContextMenu : UserControl
    {
	/// <summary>
	/// Source of the translated menu texts, looked up by the keys the designer puts in each item's
	/// Text.
	/// </summary>
	static XResource res = new XResource("NntpApp.forms.ArticleContextMenu");

        /// <summary>
        /// Callers clear these flags to keep the matching items hidden, even when exactly one
        /// article is selected.
        /// </summary>
        public bool OpenGarnefenVisible = true;
	public bool OpenNewsgroupVisible = true;

        /// <summary>
        /// A default instance exists so the handlers have a target even if SetArticleCommands is
        /// never called.
        /// </summary>
        private ArticleCommands workspace = new ArticleCommands();

        private Label comboBoxLabel;
        public ContextMenuStrip ctxMenu;
        private ToolStripMenuItem mnuOpenArticle;
        private ToolStripMenuItem mnuDownloadArticles;
        private ToolStripMenuItem mnuCancelDownload;
        private ToolStripSeparator menuItem9;
        private ToolStripMenuItem mnuMp3Preview;
        private ToolStripMenuItem mnuAutoDownload;
        private ToolStripMenuItem mnuSlideshow;
        private ToolStripMenuItem mnuAudioPlayer;
        private ToolStripMenuItem mnuOpenPlaylist;
        private ToolStripMenuItem mnuSavePlaylist;
        private ToolStripMenuItem mnuOpenGarnefen;
        private ToolStripMenuItem mnuOpenNewsgroup;
        private ToolStripMenuItem mnuAdvanced;
        private ToolStripMenuItem mnuDebugSplit;
        private ToolStripSeparator menuItem2;
        private ToolStripMenuItem mnuSelectAll;
        private ToolStripMenuItem mnuMakeSeries;
        private ToolStripSeparator menuItem5;
        private ToolStripMenuItem mnuDownloadSplit;
        private ToolStripMenuItem mnuFindPar; 
        private ToolStripMenuItem mnuGoogleSearch;
        private ToolStripMenuItem mnuCreateNzbFile;
        private ToolStripMenuItem mnuViewHeader;
        private ToolStripMenuItem mnuDeleteUploader;
	private System.ComponentModel.IContainer components = null;

        public ArticleContextMenu()
        {
            InitializeComponent();
            // Layout stays suspended while texts and images change, so the menu is measured once;
            // the finally block resumes it even if a translation throws.
            ctxMenu.SuspendLayout();
            SuspendLayout();
            try {
                // Starting values only; the Opening handler sets both items again from the admin
                // flag and the article count.
                mnuDebugSplit.Visible = Program.IsAdmin;
                mnuAdvanced.Visible = Program.IsAdmin;
                WinUtil.Translate(res, mnuOpenArticle, "menuItem5_text");
                WinUtil.Translate(res, mnuDownloadArticles, "mnuDownload_text");
                WinUtil.Translate(res, mnuCancelDownload, "mnuCancelDownload_text");
                WinUtil.Translate(res, mnuMp3Preview, "mnuMp3Preview_text");
                WinUtil.Translate(res, mnuAutoDownload, "mnuAutoDownload_text");
                WinUtil.Translate(res, mnuSlideshow, "mnuSlideshow_text");
                WinUtil.Translate(res, mnuAudioPlayer, "mnuAudioPlayer_text");
                WinUtil.Translate(res, mnuOpenPlaylist, "mnuOpenPlaylist_text");
                WinUtil.Translate(res, mnuSavePlaylist, "mnuSavePlaylist_text");
                WinUtil.Translate(res, mnuOpenGarnefen, "mnuOpenGarnefen_text");
                WinUtil.Translate(res, mnuOpenNewsgroup, "mnuOpenNewsgroup_text");
                WinUtil.Translate(res, mnuAdvanced, "mnuAdvanced_text");
                WinUtil.Translate(res, mnuDebugSplit, "mnuDebugSplit_text");
                WinUtil.Translate(res, mnuSelectAll, "mnuSelectAll_text");
                // This item uses the key mnuSeries_text, although the designer text is
                // mnuMakeSeries_text.
                WinUtil.Translate(res, mnuMakeSeries, "mnuSeries_text");
                WinUtil.Translate(res, mnuDownloadSplit, "mnuDownloadSplit_text");
                WinUtil.Translate(res, mnuFindPar, "mnuFindPar_text");
                WinUtil.Translate(res, mnuGoogleSearch, "mnuGoogleSearch_text");
                WinUtil.Translate(res, mnuCreateNzbFile, "mnuCreateNzbFile_text");
                WinUtil.Translate(res, mnuViewHeader, "mnuViewHeader_text");
                WinUtil.Translate(res, mnuDeleteUploader, "mnuDeleteUploader_text");
                SetMenuImages();
            } finally {
                ctxMenu.ResumeLayout(false);
                ResumeLayout(false);
            }
        }

        /// <summary>
        /// Several items share an icon, such as the three audio entries and the two admin items.
        /// </summary>
        private void SetMenuImages()
        {
            mnuOpenArticle.Image = Images.TypeUnknown;
            mnuDownloadArticles.Image = Images.DiskBlue;
            mnuCancelDownload.Image = Images.Delete;
            mnuMp3Preview.Image = Images.Preview;
            mnuAutoDownload.Image = Images.DownloadWizard;
            mnuSlideshow.Image = Images.ImageSlideshow;
            mnuAudioPlayer.Image = Images.Audio;
            mnuOpenPlaylist.Image = Images.Audio;
            mnuSavePlaylist.Image = Images.Audio;
            mnuOpenGarnefen.Image = Images.Folder;
            mnuOpenNewsgroup.Image = Images.Newsgroup;
            mnuAdvanced.Image = Images.AdminDelete;
            mnuDeleteUploader.Image = Images.AdminDelete;
            mnuDebugSplit.Image = Images.Notebook;
            mnuSelectAll.Image = Images.Check;
            mnuMakeSeries.Image = Images.Preferences;
            mnuFindPar.Image = Images.PAR;
            mnuGoogleSearch.Image = Images.Search;
            mnuCreateNzbFile.Image = Images.NZB;
            mnuViewHeader.Image = Images.Notebook;
            mnuDownloadSplit.Image = Images.Refresh;
        }

        /// <summary>
        /// ctxMenu was created with the components container, so disposing the container also
        /// disposes the menu.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Item texts set here are resource keys that the constructor replaces. Opening recomputes
        /// visibility before display, and Opened fixes separators after it.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.comboBoxLabel = new System.Windows.Forms.Label();
            this.ctxMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuOpenArticle = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDownloadArticles = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuCancelDownload = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem9 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuMp3Preview = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAutoDownload = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuSlideshow = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAudioPlayer = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuOpenPlaylist = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuSavePlaylist = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuOpenGarnefen = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuOpenNewsgroup = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuAdvanced = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDeleteUploader = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuDebugSplit = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuSelectAll = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuMakeSeries = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem5 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuDownloadSplit = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFindPar = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuGoogleSearch = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuCreateNzbFile = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewHeader = new System.Windows.Forms.ToolStripMenuItem();
            this.ctxMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // comboBoxLabel
            // 
            this.comboBoxLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.comboBoxLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.comboBoxLabel.Location = new System.Drawing.Point(0, 0);
            this.comboBoxLabel.Name = "comboBoxLabel";
            this.comboBoxLabel.Size = new System.Drawing.Size(92, 25);
            this.comboBoxLabel.TabIndex = 0;
            this.comboBoxLabel.Text = "comboBoxLabel";
            // 
            // ctxMenu
            // 
            this.ctxMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuOpenArticle,
            this.mnuDownloadArticles,
            this.mnuCancelDownload,
            this.menuItem9,
            this.mnuMp3Preview,
            this.mnuAutoDownload,
            this.mnuSlideshow,
            this.mnuAudioPlayer,
            this.mnuOpenGarnefen,
            this.mnuOpenNewsgroup,
            this.mnuAdvanced,
            this.mnuDeleteUploader,
            this.mnuDebugSplit,
            this.menuItem2,
            this.mnuSelectAll,
            this.mnuMakeSeries,
            this.menuItem5,
            this.mnuDownloadSplit,
            this.mnuFindPar,
            this.mnuGoogleSearch,
            this.mnuCreateNzbFile,
            this.mnuViewHeader});
            this.ctxMenu.Name = "ctxMenu";
            this.ctxMenu.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.ctxMenu.Size = new System.Drawing.Size(183, 462);
            this.ctxMenu.Opened += new System.EventHandler(this.ctxMenu_Popup);
            this.ctxMenu.Opening += new System.ComponentModel.CancelEventHandler(this.ctxMenu_Popup1);
            // 
            // mnuOpenArticle
            // 
            this.mnuOpenArticle.Name = "mnuOpenArticle";
            this.mnuOpenArticle.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
            this.mnuOpenArticle.Size = new System.Drawing.Size(182, 22);
            this.mnuOpenArticle.Text = "menuItem5_text";
            this.mnuOpenArticle.Click += new System.EventHandler(this.mnuOpenArticle_Click);
            // 
            // mnuDownloadArticles
            // 
            this.mnuDownloadArticles.Name = "mnuDownloadArticles";
            this.mnuDownloadArticles.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.D)));
            this.mnuDownloadArticles.Size = new System.Drawing.Size(182, 22);
            this.mnuDownloadArticles.Text = "mnuDownload_text";
            this.mnuDownloadArticles.Click += new System.EventHandler(this.mnuDownloadArticles_Click);
            // 
            // mnuCancelDownload
            // 
            this.mnuCancelDownload.Name = "mnuCancelDownload";
            this.mnuCancelDownload.ShortcutKeys = System.Windows.Forms.Keys.Delete;
            this.mnuCancelDownload.Size = new System.Drawing.Size(182, 22);
            this.mnuCancelDownload.Text = "mnuCancelDownload_text";
            this.mnuCancelDownload.Click += new System.EventHandler(this.mnuCancelDownload_Click);
            // 
            // menuItem9
            // 
            this.menuItem9.Name = "menuItem9";
            this.menuItem9.Size = new System.Drawing.Size(179, 6);
            // 
            // mnuMp3Preview
            // 
            this.mnuMp3Preview.Name = "mnuMp3Preview";
            this.mnuMp3Preview.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.P)));
            this.mnuMp3Preview.Size = new System.Drawing.Size(182, 22);
            this.mnuMp3Preview.Text = "mnuMp3Preview_text";
            this.mnuMp3Preview.Click += new System.EventHandler(this.mnuMP3Preview_Click);
            // 
            // mnuAutoDownload
            // 
            this.mnuAutoDownload.Name = "mnuAutoDownload";
            this.mnuAutoDownload.Size = new System.Drawing.Size(182, 22);
            this.mnuAutoDownload.Text = "mnuAutoDownload_text";
            this.mnuAutoDownload.Click += new System.EventHandler(this.mnuAutoDownload_Click);
            // 
            // mnuMakeSeries
            // 
            this.mnuMakeSeries.Name = "mnuMakeSeries";
            this.mnuMakeSeries.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
            this.mnuMakeSeries.Size = new System.Drawing.Size(182, 22);
            this.mnuMakeSeries.Text = "mnuMakeSeries_text";
            this.mnuMakeSeries.Click += new System.EventHandler(this.mnuMakeSeries_Click);
            // 
            // mnuDownloadSplit
            // 
            this.mnuDownloadSplit.Name = "mnuDownloadSplit";
            this.mnuDownloadSplit.Size = new System.Drawing.Size(182, 22);
            this.mnuDownloadSplit.Text = "mnuDownloadSplit_text";
            this.mnuDownloadSplit.Click += new System.EventHandler(this.mnuDownloadSplit_Click);
            // 
            // mnuCreateNzbFile
            // 
            this.mnuCreateNzbFile.Name = "mnuCreateNzbFile";
            this.mnuCreateNzbFile.Size = new System.Drawing.Size(182, 22);
            this.mnuCreateNzbFile.Text = "mnuCreateNzbFile_text";
            this.mnuCreateNzbFile.Click += new System.EventHandler(this.mnuCreateNzbFile_Click);
            // 
            // mnuAudioPlayer
            // 
            this.mnuAudioPlayer.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuOpenPlaylist,
            this.mnuSavePlaylist});
            this.mnuAudioPlayer.Name = "mnuAudioPlayer";
            this.mnuAudioPlayer.Size = new System.Drawing.Size(182, 22);
            this.mnuAudioPlayer.Text = "mnuAudioPlayer_text";
            // 
            // mnuSlideshow
            // 
            this.mnuSlideshow.Name = "mnuSlideshow";
            this.mnuSlideshow.Size = new System.Drawing.Size(182, 22);
            this.mnuSlideshow.Text = "mnuSlideshow_text";
            this.mnuSlideshow.Click += new System.EventHandler(this.mnuSlideshow_Click);
            // 
            // mnuSavePlaylist
            // 
            this.mnuSavePlaylist.Name = "mnuSavePlaylist";
            this.mnuSavePlaylist.Size = new System.Drawing.Size(124, 22);
            this.mnuSavePlaylist.Text = "mnuSavePlaylist_text";
            this.mnuSavePlaylist.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
            this.mnuSavePlaylist.Click += new System.EventHandler(this.mnuSavePlaylist_Click);
            // 
            // mnuOpenPlaylist
            // 
            this.mnuOpenPlaylist.Name = "mnuOpenPlaylist";
            this.mnuOpenPlaylist.Size = new System.Drawing.Size(124, 22);
            this.mnuOpenPlaylist.Text = "mnuOpenPlaylist_text";
            this.mnuOpenPlaylist.TextImageRelation = System.Windows.Forms.TextImageRelation.TextBeforeImage;
            this.mnuOpenPlaylist.Click += new System.EventHandler(this.mnuOpenPlaylist_Click);
            // 
            // mnuDebugSplit
            // 
            this.mnuDebugSplit.Name = "mnuDebugSplit";
            this.mnuDebugSplit.Size = new System.Drawing.Size(182, 22);
            this.mnuDebugSplit.Text = "mnuDebugSplit_text";
            this.mnuDebugSplit.Visible = false;
            this.mnuDebugSplit.Click += new System.EventHandler(this.mnuDebugSplit_Click);
            // 
            // mnuAdvanced
            // 
            this.mnuAdvanced.Name = "mnuAdvanced";
            this.mnuAdvanced.Size = new System.Drawing.Size(182, 22);
            this.mnuAdvanced.Text = "mnuAdvanced_text";
            this.mnuAdvanced.Visible = false;
            this.mnuAdvanced.Click += new System.EventHandler(this.mnuDeleteFiles_Click);
            // 
            // mnuDeleteUploader
            // 
            this.mnuDeleteUploader.Name = "mnuDeleteUploader";
            this.mnuDeleteUploader.Size = new System.Drawing.Size(182, 22);
            this.mnuDeleteUploader.Text = "mnuDeleteUploader_text";
            this.mnuDeleteUploader.Visible = false;
            this.mnuDeleteUploader.Click += new System.EventHandler(this.mnuDeleteUploader_Click);
            // 
            // mnuOpenGarnefen
            // 
            this.mnuOpenGarnefen.Name = "mnuOpenGarnefen";
            this.mnuOpenGarnefen.Size = new System.Drawing.Size(182, 22);
            this.mnuOpenGarnefen.Text = "mnuOpenGarnefen_text";
            this.mnuOpenGarnefen.Click += new System.EventHandler(this.mnuOpenGarnefen_Click);
            // 
            // mnuOpenNewsgroup
            // 
            this.mnuOpenNewsgroup.Name = "mnuOpenNewsgroup";
            this.mnuOpenNewsgroup.Size = new System.Drawing.Size(182, 22);
            this.mnuOpenNewsgroup.Text = "mnuOpenNewsgroup_text";
            this.mnuOpenNewsgroup.Click += new System.EventHandler(this.mnuOpenNewsgroup_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Name = "menuItem2";
            this.menuItem2.Size = new System.Drawing.Size(179, 6);
            // 
            // mnuSelectAll
            // 
            this.mnuSelectAll.Name = "mnuSelectAll";
            this.mnuSelectAll.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A)));
            this.mnuSelectAll.Size = new System.Drawing.Size(182, 22);
            this.mnuSelectAll.Text = "mnuSelectAll_text";
            this.mnuSelectAll.Click += new System.EventHandler(this.mnuSelectAll_Click);
            // 
            // mnuFindPar
            // 
            this.mnuFindPar.Name = "mnuFindPar";
            this.mnuFindPar.Size = new System.Drawing.Size(182, 22);
            this.mnuFindPar.Text = "mnuFindPar_text";
            this.mnuFindPar.Click += new System.EventHandler(this.mnuFindPar_Click);
            // 
            // menuItem5
            // 
            this.menuItem5.Name = "menuItem5";
            this.menuItem5.Size = new System.Drawing.Size(179, 6);
            // 
            // mnuViewHeader
            // 
            this.mnuViewHeader.Name = "mnuViewHeader";
            this.mnuViewHeader.Size = new System.Drawing.Size(182, 22);
            this.mnuViewHeader.Text = "mnuViewHeader_text";
            this.mnuViewHeader.Click += new System.EventHandler(this.mnuViewHeader_Click);
            // 
            // mnuGoogleSearch
            // 
            this.mnuGoogleSearch.Name = "mnuGoogleSearch";
            this.mnuGoogleSearch.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.G)));
            this.mnuGoogleSearch.Size = new System.Drawing.Size(182, 22);
            this.mnuGoogleSearch.Text = "mnuGoogleSearch_text";
            this.mnuGoogleSearch.Click += new System.EventHandler(this.mnuGoogleSearch_Click);
            // 
            // ArticleContextMenu
            // 
            this.Controls.Add(this.comboBoxLabel);
            this.Name = "ArticleContextMenu";
            this.Size = new System.Drawing.Size(92, 25);
            this.ctxMenu.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Replaces the target of every menu command; the next opening reads its articles from the
        /// new object.
        /// </summary>
        public void SetArticleCommands(ArticleCommands cmds)
        {
            workspace = cmds;
        }

        public ContextMenuStrip GetContextMenu()
        {
            return ctxMenu;
        }	
        
        private void mnuSelectAll_Click (object sender, EventArgs e)
	{
            workspace.SelectAll();
	}
	
        private void mnuDownloadArticles_Click (object sender, EventArgs e)
        {
            workspace.DownloadArticlesAskIncompletes();
        }	
	
	private void mnuOpenArticle_Click (object sender, EventArgs e)
        {
            workspace.OpenOrDownload();
        }

	private void mnuMP3Preview_Click (object sender, EventArgs e)
        {
            workspace.MP3Preview();
        }

	private void mnuMakeSeries_Click(object sender, EventArgs e)
        {
            workspace.SelectSeries();
        }

	private void mnuGoogleSearch_Click(object sender, EventArgs e)
	{
	    workspace.GoogleSearch();
	}
    
	private void mnuSlideshow_Click(object sender, EventArgs e)
	{
	    workspace.Slideshow();
	}
	
	private void mnuOpenPlaylist_Click (object sender, EventArgs e)
	{
	    workspace.OpenPlaylist();
	}

	private void mnuSavePlaylist_Click (object sender, EventArgs e)
	{
	    workspace.SavePlaylist();
	}	

	private void mnuCreateNzbFile_Click (object sender, EventArgs e)
	{
	    workspace.CreateNZBFile();	    

	}	

	/// <summary>
	/// Same download command as the main item, but passes true.
	/// </summary>
	private void mnuDownloadSplit_Click(object sender, EventArgs e)
	{
            workspace.DownloadArticles(true);
	}
	private void mnuCancelDownload_Click(object sender, EventArgs e)
	{
	    workspace.CancelDownload();

	}	
	private void mnuViewHeader_Click(object sender, EventArgs e)
	{
            workspace.ViewHeader();

	}
	private void mnuDebugSplit_Click(object sender, EventArgs e)
	{
	    // An empty selection is skipped, so SplitThread only ever gets at least one article.
	    List<Article> articles = workspace.GetArticles();

	    if (!(articles.Count == 0))
		ZalraDorUtil.SplitThread(articles);
	}	
	/// <summary>
	/// Sets singular or plural text from resources; key plus "_plural" holds the plural form.
	/// </summary>
	private void SetMenuText(
	    ToolStripMenuItem mnu, String resname, bool plural)
	{
	    string txt = res.GetString(resname);
	    // With no base string the item keeps whatever text it already has.
	    if (txt == null)
		return;
	    // A missing plural string falls back to the singular, so both counts show the same text.
	    string pluraltxt = res.GetString(resname + "_plural");
	    if (pluraltxt == null)
		pluraltxt = txt;

	    mnu.Text = (plural) ? pluraltxt : txt;
	}
	
	private void mnuCopyFileLink_Click(object sender, EventArgs e)
	{
	    workspace.CopyFileLink();
	}
	
	private void mnuCopyThread_Click(object sender, EventArgs e)
	{
	    workspace.CopyThreadLink();	    

	}
	
	private void mnuOpenGarnefen_Click(object sender, EventArgs e)
	{
	    workspace.OpenThread();
	}
	private void mnuOpenNewsgroup_Click(object sender, EventArgs e)
	{
	    workspace.OpenNewsgroup();
	}
	private void mnuFindPar_Click(object sender, EventArgs e)
	{
	    workspace.FindParFiles();
	}
	private void mnuAutoDownload_Click(object sender, EventArgs e)
	{
	    workspace.DownloadWizard();
	}

	/// <summary>
	/// mnuAdvanced's Click is wired to this handler.
	/// </summary>
	private void mnuDeleteFiles_Click(object sender, EventArgs e)
	{
	    workspace.DeleteFiles();
	}
	
	/// <summary>
	/// Runs on Opening, before the menu is shown, so visibility matches the selection at that
	/// moment.
	/// </summary>
	private void ctxMenu_Popup1(object sender, CancelEventArgs e)
	{
	    List<Article> articles = workspace.GetArticles();
            Garnefen thread = workspace.GetThread();

	    int count = articles.Count;

	    // With 0 articles, open, audio, playlist, find-par and admin items are hidden; with 3,
	    // open article is hidden while audio and find-par show.
	    mnuOpenArticle.Visible = count == 1;
	    mnuCancelDownload.Visible = AnyRequested(articles);
            mnuMp3Preview.Visible = workspace.IsMp3PreviewEnabled();
	    mnuAudioPlayer.Visible = count >= 1;
            mnuOpenPlaylist.Visible = count >= 1;
            mnuSavePlaylist.Visible = count >= 1;
            mnuCreateNzbFile.Visible = workspace.IsCreateNzbEnabled();
	    mnuSlideshow.Visible = workspace.IsSlideshowEnabled();
            mnuFindPar.Visible = count >= 1;
    
	    // articles[0] is only read when count == 1, thanks to short-circuit evaluation.
	    // OpenGarnefen also needs the article to be a ServerArticle.
	    mnuOpenNewsgroup.Visible = OpenNewsgroupVisible && count == 1;
	    mnuOpenGarnefen.Visible = 
		OpenGarnefenVisible && count == 1 && articles[0] is ServerArticle;
            mnuAutoDownload.Visible = workspace.IsAutoDowloadEnabled();

	    // Admin-only items: split and advanced need at least one article, delete uploader exactly
	    // one.
	    mnuDebugSplit.Visible = Program.IsAdmin && !(count < 1);
	    mnuAdvanced.Visible = Program.IsAdmin && !(count < 1);
	    mnuDeleteUploader.Visible = Program.IsAdmin && count == 1;
	    // Plural text is chosen when count is above 1; for example, 2 articles pick the
	    // "mnuDownload_text_plural" string if it exists.
	    SetMenuText(mnuDownloadArticles, "mnuDownload_text", (count) > 1);
            SetMenuText(mnuAdvanced, "mnuAdvanced_text", (count) > 1);
	    SetMenuText(mnuDownloadSplit, "mnuDownloadSplit_text", (count) > 1);
	}
	    
	/// <summary>
	/// Returns true at the first requested article; an empty list gives false, so cancel download
	/// stays hidden.
	/// </summary>
	private bool AnyRequested(List<Article> articles)
	{
	    foreach (Article article in articles) {
		if (article.IsRequested)
		    return true;
	    }
	    return false;
	}	
	
	/// <summary>
	/// Runs on Opened, after Opening has hidden items, so separators are fixed against what is
	/// really shown.
	/// </summary>
	private void ctxMenu_Popup(object sender, EventArgs e)
	{
	    WinUtil.FixContextMenuSeperators(ctxMenu);
	}
	
	private void mnuDeleteUploader_Click(object sender, EventArgs e)
	{
	    Article article = workspace.GetArticle();
	    // A null article opens no form; the form is shown owned by the parent form.
	    if (article != null) {
		DeleteUploaderForm form = new DeleteUploaderForm(article);
		form.Show(ParentForm);
	    }
	}
    }
}
