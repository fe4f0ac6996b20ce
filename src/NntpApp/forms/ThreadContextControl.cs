/*
 * A user control that is kept hidden and serves only as the owner of a context menu for a list of
 * Garnefen items. The host hands it a delegate through SetSelectionSource, and the control calls
 * that delegate on demand, with no cached copy. Each time the menu opens, the opening handler
 * reads the selection and shows or hides items by how many are selected and what they are. Each
 * click handler reads the selection again and passes it to ZalraDorUtil, AppCommandsWindows or a
 * wizard form. If no source has been set, the selection is empty and the menu is cancelled before
 * it shows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

using System.Windows.Forms;

using NntpApp.nntp;
using NntpApp.nntp.autodl;
using NntpApp.nntp.bookmark;
using NntpApp.nntp.server;
using NntpApp.util;
using NntpApp.wizard;

namespace NntpApp.forms
{
  public class ThreadContextControl : UserControl
  {
    /// <summary>
    /// Shared by all instances: the constructor translates each menu item by key, and the opening
    /// handler takes the single or multiple wizard caption from it.
    /// </summary>
    static XResource TEXTS = new XResource("workcontextuall");

    /// <summary>
    /// Called on every menu open and every click, so each handler sees the selection as it is at
    /// that moment.
    /// </summary>
    public delegate List<Garnefen> SelectionSource();

    /// <summary>
    /// When false, the scroll-down item stays hidden even for a single selection. It is only read
    /// in the opening handler, so a change takes effect the next time the menu opens.
    /// </summary>
    public bool OpenNewsgroupVisible;

    /// <summary>
    /// Null until SetSelectionSource is called. While null, every selection query returns an empty
    /// list.
    /// </summary>
    SelectionSource m_selectionSource;

    #region -------- constructor and dispose --------
    public ThreadContextControl()
    {
      OpenNewsgroupVisible = true;

      InitializeComponent();
      // Layout is suspended again so that the translations and images below are applied as one
      // batch. The finally block resumes layout even if a translation throws.
      ctxMenu.SuspendLayout();
      SuspendLayout();

      try
      {
        // Only a starting value: the opening handler recomputes both admin items from the
        // selection each time.
        pmDeleteThreadsAdmin.Visible = Program.IsAdmin;
        pmJoinThreadsAdmin.Visible = Program.IsAdmin;

        // The control itself is never meant to show; only ctxMenu is used.
        Visible = false;

        WinUtil.Translate(TEXTS, pmDownloadWizard, "pmDownloadWizard");
        WinUtil.Translate(TEXTS, pmPreview, "pmPreview");
        WinUtil.Translate(TEXTS, pmOpenNewsgroup, "pmOpenNewsgroup");
        WinUtil.Translate(TEXTS, pmOpenComments, "pmOpenDetails");
        WinUtil.Translate(TEXTS, pmRenameThread, "pmRenameThread");
        WinUtil.Translate(TEXTS, pmDeleteThreadsAdmin, "pmDeleteThreadsAdmin");
        WinUtil.Translate(TEXTS, pmJoinThreadsAdmin, "pmJoinThreadsAdmin");
        WinUtil.Translate(TEXTS, pmScrollDownAllFiles, "pmScrollDownAllFiles");
        WinUtil.Translate(TEXTS, pmCopyAllFilesLink, "pmCopyAllFilesLinkMS");
        WinUtil.Translate(TEXTS, pmAddAsBookmark, "pmAddAsBookmark");
        WinUtil.Translate(TEXTS, pmShowComments, "pmShowComments");
        WinUtil.Translate(TEXTS, pmDownloadAll, "pmDownloadAll");

        SetImages();
      }
      finally
      {
        ctxMenu.ResumeLayout(false);
        ResumeLayout(false);
      }
    }

    private void SetImages()
    {
      pmDownloadWizard.Image = Images.DownloadWizard;
      pmPreview.Image = Images.Preview;
      pmOpenNewsgroup.Image = Images.Folder;
      pmOpenComments.Image = Images.Comments;
      pmRenameThread.Image = Images.Rename;
      pmDeleteThreadsAdmin.Image = Images.AdminDelete;
      pmJoinThreadsAdmin.Image = Images.Notebook;
      pmScrollDownAllFiles.Image = Images.Scroll;
      pmCopyAllFilesLink.Image = Images.Copy;
      pmAddAsBookmark.Image = Images.ScrollAdd;
      pmShowComments.Image = Images.Info;
      pmDownloadAll.Image = Images.Download;
    }

    /// <summary>
    /// Replaces any earlier source. Passing null brings back the empty-selection behaviour.
    /// </summary>
    public void SetSelectionSource(SelectionSource source)
    {
      this.m_selectionSource = source;
    }

    protected override void Dispose(bool disposing)
    {
      // ctxMenu was created inside the components container, so disposing the container also
      // disposes the menu.
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
    #endregion

    #region -------- InitializeComponent --------
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.lblTitle = new System.Windows.Forms.Label();
      this.ctxMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.pmDownloadWizard = new System.Windows.Forms.ToolStripMenuItem();
      this.pmPreview = new System.Windows.Forms.ToolStripMenuItem();
      this.pmOpenNewsgroupSplit = new System.Windows.Forms.ToolStripSeparator();
      this.pmOpenNewsgroup = new System.Windows.Forms.ToolStripMenuItem();
      this.pmOpenComments = new System.Windows.Forms.ToolStripMenuItem();
      this.pmRenameThread = new System.Windows.Forms.ToolStripMenuItem();
      this.pmDeleteThreadsAdmin = new System.Windows.Forms.ToolStripMenuItem();
      this.pmJoinThreadsAdmin = new System.Windows.Forms.ToolStripMenuItem();
      this.pmFilelistSplit = new System.Windows.Forms.ToolStripSeparator();
      this.pmScrollDownAllFiles = new System.Windows.Forms.ToolStripMenuItem();
      this.pmCopyAllFilesLink = new System.Windows.Forms.ToolStripMenuItem();
      this.pmAddAsBookmark = new System.Windows.Forms.ToolStripMenuItem();
      this.pmShowComments = new System.Windows.Forms.ToolStripMenuItem();
      this.pmDownloadAll = new System.Windows.Forms.ToolStripMenuItem();
      this.ctxMenu.SuspendLayout();
      this.SuspendLayout();
      // 
      // lblTitle
      // 
      this.lblTitle.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lblTitle.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this.lblTitle.Location = new System.Drawing.Point(0, 0);
      this.lblTitle.Name = "LblCEBCCA";
      this.lblTitle.Size = new System.Drawing.Size(159, 32);
      this.lblTitle.TabIndex = 0;
      this.lblTitle.Text = "ThreadContextControl";
      // 
      // ctxMenu
      // 
      this.ctxMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.pmDownloadWizard,
            this.pmDownloadAll,
            this.pmPreview,
            this.pmOpenNewsgroupSplit,
            this.pmOpenNewsgroup,
            this.pmOpenComments,
            this.pmRenameThread,
            this.pmDeleteThreadsAdmin,
            this.pmJoinThreadsAdmin,
            this.pmFilelistSplit,
            this.pmScrollDownAllFiles,
            this.pmCopyAllFilesLink,
            this.pmAddAsBookmark,
            this.pmShowComments});
      this.ctxMenu.Name = "ctxMenu";
      this.ctxMenu.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
      this.ctxMenu.Size = new System.Drawing.Size(220, 302);
      this.ctxMenu.Opening += new System.ComponentModel.CancelEventHandler(this.ContextMenuStrip1Opening);
      // 
      // pmDownloadWizard
      // 
      this.pmDownloadWizard.Name = "pmDownloadWizard";
      this.pmDownloadWizard.Size = new System.Drawing.Size(219, 22);
      this.pmDownloadWizard.Text = "pmDownloadWizard";
      this.pmDownloadWizard.Click += new System.EventHandler(this.PmDownloadWizardClick);
      // 
      // pmPreview
      // 
      this.pmPreview.Name = "pmPreview";
      this.pmPreview.Size = new System.Drawing.Size(219, 22);
      this.pmPreview.Text = "pmPreview";
      this.pmPreview.Click += new System.EventHandler(this.PmPreviewClick);
      // 
      // pmOpenNewsgroupSplit
      // 
      this.pmOpenNewsgroupSplit.Name = "pmOpenNewsgroupSplit";
      this.pmOpenNewsgroupSplit.Size = new System.Drawing.Size(216, 6);
      // 
      // pmOpenNewsgroup
      // 
      this.pmOpenNewsgroup.Name = "pmOpenNewsgroup";
      this.pmOpenNewsgroup.ShortcutKeys = System.Windows.Forms.Keys.O | System.Windows.Forms.Keys.Control;
      this.pmOpenNewsgroup.Size = new System.Drawing.Size(219, 22);
      this.pmOpenNewsgroup.Text = "pmOpenNewsgroup";
      this.pmOpenNewsgroup.Click += new System.EventHandler(this.PmOpenNewsgroupClick);
      // 
      // pmOpenComments
      // 
      this.pmOpenComments.Name = "pmOpenComments";
      this.pmOpenComments.Size = new System.Drawing.Size(219, 22);
      this.pmOpenComments.Text = "pmOpenComments";
      this.pmOpenComments.Click += new System.EventHandler(this.PmOpenCommentsClick);
      // 
      // pmRenameThread
      // 
      this.pmRenameThread.Name = "pmRenameThread";
      this.pmRenameThread.Size = new System.Drawing.Size(219, 22);
      this.pmRenameThread.Text = "pmRenameThread";
      this.pmRenameThread.Click += new System.EventHandler(this.PmRenameThreadClick);
      // 
      // pmDeleteThreadsAdmin
      // 
      this.pmDeleteThreadsAdmin.Name = "pmDeleteThreadsAdmin";
      this.pmDeleteThreadsAdmin.Size = new System.Drawing.Size(219, 22);
      this.pmDeleteThreadsAdmin.Text = "pmDeleteThreadsAdmin";
      this.pmDeleteThreadsAdmin.Click += new System.EventHandler(this.PmDeleteThreadsAdminClick);
      // 
      // pmJoinThreadsAdmin
      // 
      this.pmJoinThreadsAdmin.Name = "pmJoinThreadsAdmin";
      this.pmJoinThreadsAdmin.Size = new System.Drawing.Size(219, 22);
      this.pmJoinThreadsAdmin.Text = "pmJoinThreadsAdmin";
      this.pmJoinThreadsAdmin.Click += new System.EventHandler(this.PmJoinThreadsAdminClick);
      // 
      // pmFilelistSplit
      // 
      this.pmFilelistSplit.Name = "pmFilelistSplit";
      this.pmFilelistSplit.Size = new System.Drawing.Size(216, 6);
      // 
      // pmScrollDownAllFiles
      // 
      this.pmScrollDownAllFiles.Name = "pmScrollDownAllFiles";
      this.pmScrollDownAllFiles.ShortcutKeys = System.Windows.Forms.Keys.N | System.Windows.Forms.Keys.Control;
      this.pmScrollDownAllFiles.Size = new System.Drawing.Size(219, 22);
      this.pmScrollDownAllFiles.Text = "pmScrollDownAllFiles";
      this.pmScrollDownAllFiles.Click += new System.EventHandler(this.PmScrollDownAllFilesClick);
      // 
      // pmCopyAllFilesLink
      // 
      this.pmCopyAllFilesLink.Name = "pmCopyAllFilesLink";
      this.pmCopyAllFilesLink.ShortcutKeys = System.Windows.Forms.Keys.C | System.Windows.Forms.Keys.Control;
      this.pmCopyAllFilesLink.Size = new System.Drawing.Size(219, 22);
      this.pmCopyAllFilesLink.Text = "pmCopyAllFilesLink";
      this.pmCopyAllFilesLink.Click += new System.EventHandler(this.CopyLinkClick);
      // 
      // pmAddAsBookmark
      // 
      this.pmAddAsBookmark.Name = "pmAddAsBookmark";
      this.pmAddAsBookmark.Size = new System.Drawing.Size(219, 22);
      this.pmAddAsBookmark.Text = "pmAddAsBookmark";
      this.pmAddAsBookmark.Click += new System.EventHandler(this.AsBookmarkClick);
      // 
      // pmShowComments
      // 
      this.pmShowComments.Name = "pmShowComments";
      this.pmShowComments.ShortcutKeys = System.Windows.Forms.Keys.I | System.Windows.Forms.Keys.Control;
      this.pmShowComments.Size = new System.Drawing.Size(219, 22);
      this.pmShowComments.Text = "pmShowComments";
      this.pmShowComments.Click += new System.EventHandler(this.PmShowCommentsClick);
      // 
      // pmDownloadAll
      // 
      this.pmDownloadAll.Name = "pmDownloadAll";
      this.pmDownloadAll.Size = new System.Drawing.Size(219, 22);
      this.pmDownloadAll.Text = "pmDownloadAll";
      this.pmDownloadAll.Click += new System.EventHandler(this.DownloadAllClick);
      // 
      // ThreadContextControl
      // 
      this.Controls.Add(this.lblTitle);
      this.Name = "ThreadContextControl";
      this.Size = new System.Drawing.Size(159, 32);
      this.ctxMenu.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion

    private System.Windows.Forms.Label lblTitle;
    /// <summary>
    /// Public so that the host can attach this menu to its own list control.
    /// </summary>
    public System.Windows.Forms.ContextMenuStrip ctxMenu;
    private System.Windows.Forms.ToolStripMenuItem pmDownloadWizard;
    private System.Windows.Forms.ToolStripMenuItem pmPreview;
    private System.Windows.Forms.ToolStripSeparator pmOpenNewsgroupSplit;
    private System.Windows.Forms.ToolStripMenuItem pmOpenNewsgroup;
    private System.Windows.Forms.ToolStripMenuItem pmOpenComments;
    private System.Windows.Forms.ToolStripMenuItem pmRenameThread;
    private System.Windows.Forms.ToolStripMenuItem pmDeleteThreadsAdmin;
    private System.Windows.Forms.ToolStripMenuItem pmJoinThreadsAdmin;
    private System.Windows.Forms.ToolStripSeparator pmFilelistSplit;
    private System.Windows.Forms.ToolStripMenuItem pmScrollDownAllFiles;
    private System.Windows.Forms.ToolStripMenuItem pmCopyAllFilesLink;
    private System.Windows.Forms.ToolStripMenuItem pmAddAsBookmark;
    private System.Windows.Forms.ToolStripMenuItem pmShowComments;
    private System.Windows.Forms.ToolStripMenuItem pmDownloadAll;
    private System.ComponentModel.IContainer components;

    /// <summary>
    /// With an empty selection, OpenGarnefen receives null and does nothing.
    /// </summary>
    private void PmOpenNewsgroupClick(object a, EventArgs b)
    {
      OpenGarnefen(SelectedGarnefen());
    }

    private void OpenGarnefen(Garnefen file)
    {
      if (file != null)
        ZalraDorUtil.OpenGarnefen(this.ParentForm, file, false, true);
    }

    private void PmRenameThreadClick(object a, EventArgs b)
    {
      ZalraDorUtil.RenameThread(SelectedGarnefen());
    }

    private void PmDeleteThreadsAdminClick(object sender, EventArgs e)
    {
      ZalraDorUtil.DeleteThreads(SelectedGarnefens());
    }

    /// <summary>
    /// Repeats the opening handler's rule against a fresh read of the selection: at least two
    /// items, all in the same newsgroup, otherwise nothing happens.
    /// </summary>
    private void PmJoinThreadsAdminClick(object sender, EventArgs e)
    {
      List<Garnefen> files = SelectedGarnefens();
      if (files.Count <= 1)
        return;
      if (!Garnefen.AreInSameNewsgroup(files))
        return;

      ZalraDorUtil.JoinThreads(files);
    }

    /// <summary>
    /// Passes the newsgroup of the first selected item, or null when nothing is selected.
    /// </summary>
    private void PmScrollDownAllFilesClick(object a, EventArgs b)
    {
      AppCommandsWindows.Instance.OpenNewsgroup(SelectedNewsgroup());
    }

    private void CopyLinkClick(object a, EventArgs b)
    {
      Garnefen file = SelectedGarnefen();
      if (file == null)
        return;
      ZalradorLinkUtil.CopyThreadLink(file);
    }

    /// <summary>
    /// Same Nfo condition that makes the item visible, checked again at click time.
    /// </summary>
    private void PmShowCommentsClick(object a, EventArgs b)
    {
      Garnefen file = SelectedGarnefen();
      if (file != null && file.IsNfo)
        ZalraDorUtil.OpenGarnefen(this, file, GarnefenView.Nfo);
    }

    /// <summary>
    /// Only the first entry counts. For example, with three items selected, index 0 is returned;
    /// with none selected, null is returned.
    /// </summary>
    private Garnefen SelectedGarnefen()
    {
      List<Garnefen> files = SelectedGarnefens();
      if (files.Count == 0)
        return null;
      return files[0];
    }

    /// <summary>
    /// Returns an empty list rather than null, so callers can check Count without a null test.
    /// </summary>
    private List<Garnefen> SelectedGarnefens()
    {
      if (m_selectionSource == null)
        return new List<Garnefen>();
      return m_selectionSource();
    }

    private string SelectedNewsgroup()
    {
      Garnefen file = SelectedGarnefen();
      if (file == null)
        return null;
      return file.Newsgroup;
    }

    /// <summary>
    /// The account check is skipped only when NntpUtil.OnlyUploadGarnefens accepts the whole list.
    /// One item opens directly in the AutoDl view; two or more open a modeless selection form.
    /// </summary>
    private void PmDownloadWizardClick(object a, EventArgs b)
    {
      List<Garnefen> files = SelectedGarnefens();
      if (files.Count < 1)
        return;
      if (!NntpUtil.OnlyUploadGarnefens(files))
      {
        if (!AppCommandsWindows.Instance.CheckAccountConfigured())
          return;
      }
      if (files.Count == 1)
      {
        ZalraDorUtil.OpenGarnefen(this.ParentForm, files[0], GarnefenView.AutoDl);
      }
      else
      {
        DownloadWizardSelectForm f = new DownloadWizardSelectForm(files);
        f.Show();
      }
    }

    /// <summary>
    /// Uses the main form instance as the owner, not ParentForm as the open-newsgroup handler does.
    /// </summary>
    private void PmOpenCommentsClick(object a, EventArgs b)
    {
      ZalraDorUtil.OpenGarnefen(ZalraDor.forms.ZalraDorForm.Instance, SelectedGarnefen(), GarnefenView.Comments);
    }

    private void AsBookmarkClick(object a, EventArgs e)
    {
      Garnefen file = SelectedGarnefen();
      if (file != null)
      {
        // The bookmark is added only if creation returns a non-null result.
        Bookmark bookmark = ZalraDorUtil.CreateBookmark(file);
        if (bookmark != null)
          AppCommandsWindows.Instance.AddBookmark(ZalraDor.forms.ZalraDorForm.Instance, bookmark);
      }
    }

    private void PmPreviewClick(object a, EventArgs b)
    {
      Garnefen file = SelectedGarnefen();
      // A GarnefenID of zero or less has no server-side preview, matching the visibility rule in
      // the opening handler.
      if (file == null || file.GarnefenID <= 0)
        return;
      // Items with FlagUpload set skip the account check.
      if (!file.FlagUpload)
      {
        if (!AppCommandsWindows.Instance.CheckAccountConfigured())
          return;
      }
      AppCommandsWindows.Instance.DoGarnefenPreview(file.GarnefenID, file.Newsgroup);
    }

    /// <summary>
    /// Cancelling on an empty selection stops the menu from appearing at all. Example: with two
    /// items in one newsgroup and an admin user, n is 2, so delete, join and download-all are shown
    /// and all single-item entries are hidden.
    /// </summary>
    private void ContextMenuStrip1Opening(object a, CancelEventArgs b)
    {
      List<Garnefen> files = SelectedGarnefens();
      int n = files.Count;
      if (n == 0)
      {
        b.Cancel = true;
        return;
      }

      pmDeleteThreadsAdmin.Visible = Program.IsAdmin && n >= 1;
      pmJoinThreadsAdmin.Visible = Program.IsAdmin && n > 1 && Garnefen.AreInSameNewsgroup(files);
      bool anyDownloadWizard = ListUtil.ContainsAny<Garnefen>(files, IsDownloadWizardAvailable);
      // Renaming needs exactly one item with a positive GarnefenID and the server permission flag.
      pmRenameThread.Visible = n == 1 && files[0].GarnefenID > 0 && NntpApp.nntp.server.ServerPermission.GarnefenRenameAllowed;
      pmShowComments.Visible = n == 1 && files[0].IsNfo;
      pmDownloadWizard.Visible = anyDownloadWizard;
      pmOpenComments.Visible = n == 1;
      pmOpenNewsgroup.Visible = n == 1;
      pmScrollDownAllFiles.Visible = OpenNewsgroupVisible && n == 1;
      pmCopyAllFilesLink.Visible = n == 1;
      bool visPreview = n == 1 && files[0].GarnefenID > 0;
      pmPreview.Visible = visPreview;
      pmAddAsBookmark.Visible = n == 1;
      // The separator appears only when both the preview item and at least one wizard-capable item
      // are present.
      pmOpenNewsgroupSplit.Visible = visPreview && anyDownloadWizard;
      pmFilelistSplit.Visible = n == 1;
      pmDownloadAll.Visible = n > 1;

      // The caption switches between the single and multiple texts, because the wizard handler
      // opens a different view for each case.
      pmDownloadWizard.Text = (n == 1) ? TEXTS["pmDownloadWizard"] : TEXTS["pmDownloadWizardMulti"];
    }

    private void DownloadAllClick(object a, EventArgs b)
    {
      List<Garnefen> files = SelectedGarnefens();
      if (files.Count < 1)
        return;
      // Same account rule as the wizard handler; the whole selection goes to a single call.
      if (!NntpUtil.OnlyUploadGarnefens(files))
      {
        if (!AppCommandsWindows.Instance.CheckAccountConfigured())
          return;
      }

      AppCommandsWindows.Instance.DownloadAllFilesInThreads(files);
    }

    /// <summary>
    /// Adapter so that ListUtil.ContainsAny can take a method group when checking whether any
    /// selected item allows the wizard.
    /// </summary>
    static bool IsDownloadWizardAvailable(Garnefen fg)
    {
      return fg.IsDownloadWizardEnabled();
    }
  }
}
