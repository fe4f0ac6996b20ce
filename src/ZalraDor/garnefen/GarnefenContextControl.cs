/*
 * A hidden user control that supplies a context menu of actions on the garnefens selected in a
 * host view, using the inherited GetSelectedThreadList and OpenNewsgroupVisible. The constructor
 * builds, translates and decorates the menu, and GetContextMenu hands the strip to callers. Each
 * time the menu opens, OnCMOpening cancels it for an empty selection and otherwise shows or hides
 * items by selection size, admin status, IDs and flags. Click handlers read the selection again
 * and pass it, or its first item, to ServerUtil or AppCommandsWindows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;
using NntpApp;
using NntpApp.garnefen;
using NntpApp.nntp;
using NntpApp.nntp.bookmark;
using NntpApp.nntp.server;
using NntpApp.util;
using NntpApp.wizard;

namespace ZalraDor.garnefen
{
    public class GarnefenContextControl
        : GarnefenContextControlBase
    {
        /// <summary>
        /// Shared resource set used both for the constructor's translations and for the wizard item
        /// title that OnCMOpening switches between the "DownloadWizardMenuItem" and
        /// "DownloadWizardAllMenuItem" keys.
        /// </summary>
        private static XResource res = new XResource("ZalraDor.garnefen.GarnefenContextControl");
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Public, and also returned by GetContextMenu, so hosts can attach or show this strip
        /// directly.
        /// </summary>
        public System.Windows.Forms.ContextMenuStrip ctxMenu;
        private ToolStripMenuItem downloadWizardMenuItem;
        private ToolStripMenuItem previewMenuItem;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem newsgroupMenuItem;
        private ToolStripMenuItem commentsMenuItem;
        private ToolStripMenuItem renameMenuItem;
        private ToolStripMenuItem adminDeleteMenuItem;
        private ToolStripMenuItem lookInNotebookMenuItem;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripMenuItem openNewsgroupToolStripMenuItem;
        private ToolStripMenuItem copyMenuItem;
        private ToolStripMenuItem addToBookmarksMenuItem;
        private ToolStripMenuItem viewNfoMenuItem;
        private ToolStripMenuItem downloadAllMenuItem;
        private System.ComponentModel.IContainer components;

        public GarnefenContextControl()
        {
            // Must run first, because every menu item field stays null until InitializeComponent
            // creates it.
            InitializeComponent();

            // Layout stays suspended while visibility, text and images change, and the finally
            // block resumes it even if a translation or image lookup throws.
            ctxMenu.SuspendLayout(); // startet Layout Engine
            this.SuspendLayout();

            try
            {
                // Administrative Menüfunktionen

                adminDeleteMenuItem.Visible = Program.IsAdmin;
                // These are only starting values; OnCMOpening recomputes both admin items every
                // time the menu opens.
                lookInNotebookMenuItem.Visible = Program.IsAdmin;

                // Anderes

                this.Visible = false;

                // Verfeinertes Übersetzen

                WinUtil.Translate(res, downloadWizardMenuItem, "DownloadWizardMenuItem");
                WinUtil.Translate(res, previewMenuItem, "PreviewMenuItem");
                WinUtil.Translate(res, newsgroupMenuItem, "NewsgroupMenuItem");
                WinUtil.Translate(res, commentsMenuItem, "CommentsMenuItem");
                WinUtil.Translate(res, renameMenuItem, "RenameMenuItem");
                WinUtil.Translate(res, adminDeleteMenuItem, "AdminDeleteMenuItem");
                WinUtil.Translate(res, lookInNotebookMenuItem, "LookInNotebookMenuItem");
                WinUtil.Translate(res, openNewsgroupToolStripMenuItem, "OpenNewsgroupToolStripMenuItem");
                WinUtil.Translate(res, copyMenuItem, "CopyMenuItem");
                WinUtil.Translate(res, addToBookmarksMenuItem, "AddToBookmarksMenuItem");
                WinUtil.Translate(res, viewNfoMenuItem, "ViewNfoMenuItem");
                WinUtil.Translate(res, downloadAllMenuItem, "DownloadAllMenuItem");

                // Images are assigned after translation; the separators and the label get none.
                MainInitUi();
            }
            finally
            {
                ctxMenu.ResumeLayout(false); // beendet Layout Engine
                this.ResumeLayout(false);
            }
        }

        /// <summary>
        /// Returns the same strip instance on every call rather than a new menu.
        /// </summary>
        public override ContextMenuStrip GetContextMenu()
        {
            return ctxMenu;
        }

        /// <summary>
        /// Gives each of the twelve menu items an image from the shared Images set.
        /// </summary>
        private void MainInitUi()
        {
            downloadWizardMenuItem.Image = Images.DownloadWizard;
            previewMenuItem.Image = Images.Preview;
            newsgroupMenuItem.Image = Images.Folder;
            commentsMenuItem.Image = Images.Comments;
            renameMenuItem.Image = Images.Rename;
            adminDeleteMenuItem.Image = Images.AdminDelete;
            lookInNotebookMenuItem.Image = Images.Notebook;
            openNewsgroupToolStripMenuItem.Image = Images.Scroll;
            copyMenuItem.Image = Images.Copy;
            addToBookmarksMenuItem.Image = Images.ScrollAdd;
            viewNfoMenuItem.Image = Images.Info;
            downloadAllMenuItem.Image = Images.Download;
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary>
        /// ctxMenu was created with the components container, so disposing that container also
        /// disposes the menu strip.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.label1 = new System.Windows.Forms.Label();
            this.ctxMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.downloadWizardMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.previewMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.newsgroupMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.commentsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.renameMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.adminDeleteMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.lookInNotebookMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.openNewsgroupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addToBookmarksMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewNfoMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.downloadAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.ctxMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(159, 32);
            this.label1.TabIndex = 0;
            this.label1.Text = "label1";
            // 
            // ctxMenu
            // 
            this.ctxMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.downloadWizardMenuItem,
            this.downloadAllMenuItem,
            this.previewMenuItem,
            this.toolStripMenuItem1,
            this.newsgroupMenuItem,
            this.commentsMenuItem,
            this.renameMenuItem,
            this.adminDeleteMenuItem,
            this.lookInNotebookMenuItem,
            this.toolStripMenuItem2,
            this.openNewsgroupToolStripMenuItem,
            this.copyMenuItem,
            this.addToBookmarksMenuItem,
            this.viewNfoMenuItem});
            this.ctxMenu.Name = "ctxMenu";
            this.ctxMenu.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.ctxMenu.Size = new System.Drawing.Size(220, 302);
            this.ctxMenu.Opening += new System.ComponentModel.CancelEventHandler(this.OnCMOpening);
            // 
            // downloadWizardMenuItem
            // 
            this.downloadWizardMenuItem.Name = "downloadWizardMenuItem";
            this.downloadWizardMenuItem.Size = new System.Drawing.Size(219, 22);
            this.downloadWizardMenuItem.Text = "Download Wizard";
            this.downloadWizardMenuItem.Click += new System.EventHandler(this.OnCMDownloadWizard);
            // 
            // previewMenuItem
            // 
            this.previewMenuItem.Name = "previewMenuItem";
            this.previewMenuItem.Size = new System.Drawing.Size(219, 22);
            this.previewMenuItem.Text = "Preview";
            this.previewMenuItem.Click += new System.EventHandler(this.OnCMPreview);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(216, 6);
            // 
            // newsgroupMenuItem
            // 
            this.newsgroupMenuItem.Name = "newsgroupMenuItem";
            this.newsgroupMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.Control
                        | System.Windows.Forms.Keys.O));
            this.newsgroupMenuItem.Size = new System.Drawing.Size(219, 22);
            this.newsgroupMenuItem.Text = "Newsgroup";
            this.newsgroupMenuItem.Click += new System.EventHandler(this.OnCMNewsgroup);
            // 
            // commentsMenuItem
            // 
            this.commentsMenuItem.Name = "commentsMenuItem";
            this.commentsMenuItem.Size = new System.Drawing.Size(219, 22);
            this.commentsMenuItem.Text = "Comments";
            this.commentsMenuItem.Click += new System.EventHandler(this.OnCMComments);
            // 
            // renameMenuItem
            // 
            this.renameMenuItem.Name = "renameMenuItem";
            this.renameMenuItem.Size = new System.Drawing.Size(219, 22);
            this.renameMenuItem.Text = "Rename";
            this.renameMenuItem.Click += new System.EventHandler(this.OnCMRename);
            // 
            // adminDeleteMenuItem
            // 
            this.adminDeleteMenuItem.Name = "adminDeleteMenuItem";
            this.adminDeleteMenuItem.Size = new System.Drawing.Size(219, 22);
            this.adminDeleteMenuItem.Text = "Admin: Delete this garnefen";
            this.adminDeleteMenuItem.Click += new System.EventHandler(this.OnCMAdminDelete);
            // 
            // lookInNotebookMenuItem
            // 
            this.lookInNotebookMenuItem.Name = "lookInNotebookMenuItem";
            this.lookInNotebookMenuItem.Size = new System.Drawing.Size(219, 22);
            this.lookInNotebookMenuItem.Text = "Admin: Look in Raw Notebook";
            this.lookInNotebookMenuItem.Click += new System.EventHandler(this.OnCMLookInNotebook);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(216, 6);
            // 
            // openNewsgroupToolStripMenuItem
            // 
            this.openNewsgroupToolStripMenuItem.Name = "openNewsgroupToolStripMenuItem";
            this.openNewsgroupToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.Control
                        | System.Windows.Forms.Keys.N));
            this.openNewsgroupToolStripMenuItem.Size = new System.Drawing.Size(219, 22);
            this.openNewsgroupToolStripMenuItem.Text = "Open Newsgroup";
            this.openNewsgroupToolStripMenuItem.Click += new System.EventHandler(this.OnCMOpenNewsgroup);
            // 
            // copyMenuItem
            // 
            this.copyMenuItem.Name = "copyMenuItem";
            this.copyMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.Control
                        | System.Windows.Forms.Keys.C));
            this.copyMenuItem.Size = new System.Drawing.Size(219, 22);
            this.copyMenuItem.Text = "Copy Link to Clipboard";
            this.copyMenuItem.Click += new System.EventHandler(this.OnCMCopy);
            // 
            // addToBookmarksMenuItem
            // 
            this.addToBookmarksMenuItem.Name = "addToBookmarksMenuItem";
            this.addToBookmarksMenuItem.Size = new System.Drawing.Size(219, 22);
            this.addToBookmarksMenuItem.Text = "Add to Bookmarks...";
            this.addToBookmarksMenuItem.Click += new System.EventHandler(this.OnCMAddToBookmarks);
            // 
            // viewNfoMenuItem
            // 
            this.viewNfoMenuItem.Name = "viewNfoMenuItem";
            this.viewNfoMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)(System.Windows.Forms.Keys.Control
                        | System.Windows.Forms.Keys.I));
            this.viewNfoMenuItem.Size = new System.Drawing.Size(219, 22);
            this.viewNfoMenuItem.Text = "View NFO";
            this.viewNfoMenuItem.Click += new System.EventHandler(this.OnCMViewNfo);
            // 
            // downloadAllMenuItem
            // 
            this.downloadAllMenuItem.Name = "downloadAllMenuItem";
            this.downloadAllMenuItem.Size = new System.Drawing.Size(219, 22);
            this.downloadAllMenuItem.Text = "Download Segments of Selected Garnefens";
            this.downloadAllMenuItem.Click += new System.EventHandler(this.OnCMDownloadSegments);
            // 
            // GarnefenContextControl
            // 
            this.Controls.Add(this.label1);
            this.Name = "GarnefenContextControl";
            this.Size = new System.Drawing.Size(159, 32);
            this.ctxMenu.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        #region Event-Handler: Context-Menü

        /// <summary>
        /// Opens only the first selected garnefen; an empty selection yields null, which
        /// OpenGarnefen ignores.
        /// </summary>
        private void OnCMNewsgroup(object sender, EventArgs e)
        {
            OpenGarnefen(GetCMGarnefen());
        }

        private void OpenGarnefen(Garnefen thread)
        {
            if (thread == null)
            {
                return;
            }

            // The owner is the hosting form, not this hidden control.
            ServerUtil.OpenGarnefen(this.ParentForm, thread,
                false, true);
        }

        private void OnCMRename(object sender, EventArgs e)
        {
            // There is no null check here; the item is shown only when exactly one garnefen is
            // selected, and the first one is passed.
            ServerUtil.RenameThread(GetCMGarnefen());
        }

        private void OnCMAdminDelete(object sender, EventArgs e)
        {
            // Acts on the whole selection, unlike the single-item handlers.
            ServerUtil.DeleteThreads(GetSelectedThreadList());
        }

        private void OnCMLookInNotebook(object sender, EventArgs e)
        {
            List<Garnefen> list = GetSelectedThreadList();

            // The visibility check in OnCMOpening can go stale while the menu stays open, so the
            // same rule is checked again here. A single garnefen or a mix of newsgroups does
            // nothing.
            if (list.Count <= 1 || !Garnefen.AreInSameNewsgroup(list))
            {
                return;
            }

            // The full list is passed, so every selected garnefen takes part in the join.
            ServerUtil.JoinThreads(list);
        }

        private void OnCMOpenNewsgroup(object sender, EventArgs e)
        {
            // GetNewsgroup returns null for an empty selection, and that null is passed on
            // unchanged.
            AppCommandsWindows.Instance.OpenNewsgroup(GetNewsgroup());
        }

        private void OnCMCopy(object sender, EventArgs e)
        {
            Garnefen thread = GetCMGarnefen();

            if (thread == null)
            {
                return;
            }

            // Only the first selected garnefen's link is copied, even if several are selected.
            AppCommandsWindows.Instance.CopyThreadLink(thread);
        }

        private void OnCMViewNfo(object sender, EventArgs e)
        {
            Garnefen thread = GetCMGarnefen();

            // An NFO view needs one garnefen whose IsNfo flag is set, matching the visibility
            // rule.
            if (thread == null || !thread.IsNfo)
            {
                return;
            }

            // Here the control itself is the owner argument, where other handlers pass ParentForm
            // or the main window control.
            ServerUtil.OpenGarnefen(this, thread, GarnefenView.Details);
        }

        /// <summary>
        /// The first selected garnefen stands for the whole selection in the single-item actions.
        /// Returns null when nothing is selected.
        /// </summary>
        private Garnefen GetCMGarnefen()
        {
            // Each call reads the selection again, so handlers see its state at click time rather
            // than at menu opening.
            List<Garnefen> list = GetSelectedThreadList();

            if (list.Count == 0)
                return null;

            return list[0];
        }

        private string GetNewsgroup()
        {
            Garnefen file = GetCMGarnefen();

            // The object cast forces a reference comparison, bypassing any == operator Garnefen
            // may overload.
            if ((object)file == null)
            {
                return null;
            }

            return file.Newsgroup;
        }

        private void OnCMDownloadWizard(object sender, EventArgs e)
        {
            List<Garnefen> list = GetSelectedThreadList();

            if (list.Count < 1)
                return;

            // The account check is skipped only when every selected garnefen is an upload. One
            // garnefen that is not an upload is enough to require a configured account.
            if (!NntpUtil.OnlyUploadGarnefens(list)
                && !AppCommandsWindows.Instance.CheckAccountConfigured())
            {
                return;
            }

            // One garnefen opens straight in its download selection view. Several go to the
            // selection form, which receives the whole list.
            if (list.Count == 1)
            {
                // With one garnefen, list[0] is the whole selection.
                ServerUtil.OpenGarnefen(ParentForm, list[0], GarnefenView.DownloadSelect);
            }
            else
            {
                // Show is modeless, so the handler returns at once while the form keeps the list.
                DownloadWizardSelectForm form = new DownloadWizardSelectForm(list);
                form.Show();
            }
        }

        private void OnCMComments(object sender, EventArgs e)
        {
            // GetCMGarnefen may return null here and is passed without a check; the owner is the
            // main window's control, not this control's form.
            ServerUtil.OpenGarnefen(WinUtil.MainWindow.GetControl(), GetCMGarnefen(),
                GarnefenView.Comments);
        }

        private void OnCMAddToBookmarks(object sender, EventArgs e)
        {
            Garnefen file = GetCMGarnefen();

            if ((object)file == null)
            {
                return;
            }

            // CreateBookmark can return null, in which case nothing is added and no message
            // appears here.
            Bookmark bookmark = ServerUtil.CreateBookmark(file);

            if ((object)bookmark != null)
            {
                AppCommandsWindows.Instance.AddBookmark(
                    WinUtil.MainWindow.GetControl(), bookmark);
            }
        }

        private void OnCMPreview(object sender, EventArgs e)
        {
            Garnefen thread = GetCMGarnefen();

            // A missing garnefen, or one without a positive ID, has nothing to preview, so the
            // click does nothing.
            if (thread == null || thread.GarnefenID <= 0)
            {
                return;
            }

            // Preview asks for a configured account unless the garnefen is flagged as an upload,
            // the single-item form of the check in OnCMDownloadWizard.
            if (!thread.FlagUpload
                && !AppCommandsWindows.Instance.CheckAccountConfigured())
            {
                return;
            }

            AppCommandsWindows.Instance.DoGarnefenPreview(thread.GarnefenID, thread.Newsgroup);
        }

        private void OnCMOpening(object sender, CancelEventArgs e)
        {
            // Runs on every opening, so visibility always reflects the current selection.
            List<Garnefen> list = GetSelectedThreadList();
            int size = list.Count;

            if (size == 0)
            {
                // Cancelling stops the strip from appearing at all when nothing is selected.
                e.Cancel = true;
                return;
            }

            // Administrative Menüfunktionen

            adminDeleteMenuItem.Visible =
                Program.IsAdmin && size >= 1;

            // Joining needs at least two garnefens from one newsgroup, the same rule
            // OnCMLookInNotebook checks again before it calls JoinThreads.
            lookInNotebookMenuItem.Visible =
                Program.IsAdmin && size > 1 && Garnefen.AreInSameNewsgroup(list);

            // Anderes

            bool download = ListUtil.ContainsAny(list,
                delegate(Garnefen item) { return item.IsDownloadWizardEnabled(); });

            // Renaming applies to exactly one garnefen with a positive ID, and only when the
            // server permission allows it.
            renameMenuItem.Visible = size == 1
                && list[0].GarnefenID > 0 && ServerPermission.GarnefenRenameAllowed;

            // Needs exactly one garnefen with IsNfo set, the same test OnCMViewNfo repeats.
            viewNfoMenuItem.Visible = size == 1 && list[0].IsNfo;

            // After the visibility settings, the wizard title uses the single-item resource text
            // for one garnefen and the "All" text for several.
            downloadWizardMenuItem.Visible = download;
            newsgroupMenuItem.Visible = size == 1;
            commentsMenuItem.Visible = size == 1;

            // The inherited OpenNewsgroupVisible lets a host hide this item even for a single
            // selection.
            openNewsgroupToolStripMenuItem.Visible = OpenNewsgroupVisible && size == 1;
            copyMenuItem.Visible = size == 1;

            // A GarnefenID of zero or below is treated as having no server entry, so preview and
            // the separator above it are hidden for it.
            bool ext = (size == 1 && list[0].GarnefenID > 0);

            // Example: one garnefen with ID 42 and the wizard enabled shows preview and the first
            // separator, while ID 0 hides both even if the wizard is enabled.
            previewMenuItem.Visible = ext;
            addToBookmarksMenuItem.Visible = size == 1;
            // With two or more garnefens, ext is false, so this separator is hidden; the second
            // separator is hidden too, and only the batch download item appears.
            toolStripMenuItem1.Visible = ext && download;
            toolStripMenuItem2.Visible = size == 1;

            // Batch segment download is offered only when more than one garnefen is selected.
            downloadAllMenuItem.Visible = (size > 1);

            // Titel-Anpassungen

            downloadWizardMenuItem.Text = (size == 1)
                ? res["DownloadWizardMenuItem"] : res["DownloadWizardAllMenuItem"];
        }

        /// <summary>
        /// Uses the same account rule as OnCMDownloadWizard: the check is skipped only if every
        /// selected garnefen is an upload.
        /// </summary>
        private void OnCMDownloadSegments(object sender, EventArgs e)
        {
            List<Garnefen> list = GetSelectedThreadList();

            if (list.Count < 1)
                return;

            if (!NntpUtil.OnlyUploadGarnefens(list)
                && !AppCommandsWindows.Instance.CheckAccountConfigured())
            {
                return;
            }

            // Hands the entire selection to the batch download in one call.
            AppCommandsWindows.Instance.DownloadAllFilesInThreads(list);
        }

        #endregion
    }
}
