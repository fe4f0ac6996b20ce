/*
 * Shows a list of upload wishlist entries, each with a link, loaded from the Newsgroup_Info RPC
 * server, and lets the user view, open or delete them. LoadTable fills the table when the form
 * loads and again on F5. DeleteUploadWishlists removes entries on the server first and then from
 * the table. The toolbar buttons and the context menu call the same private methods, and both
 * enable or show their actions by how many rows are selected. The table's Items list is the form's
 * only local copy: each load replaces it, and each successful delete or dialog-reported deletion
 * removes entries from it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using NntpApp;
using NntpApp.util;
using NntpApp.controls;
using NntpApp.nntp.upload;
using NntpApp.nntp.server;

namespace ZalraDor.upload
{
    #region UploadWebsiteAdminForm

    /* @class UploadWebsiteAdminForm
     */
    public class UploadWebsiteAdminForm : Form
    {
        /// <summary>
        /// Resource lookup used in InitToolbar for button labels and tooltip texts.
        /// </summary>
        private static XResource RES = new XResource("ZalraDor.upload.UploadWebsiteAdminForm");
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Multi-select table of wishlist entries; its Items list is replaced on each load and
        /// shrunk after deletes rather than reloaded.
        /// </summary>
        private TableUploadWishlist tbl_link;
        private XToolbar tlb_link;
        private XToolbarItem tlbi_edit;
        private ContextMenuStrip menu_list;
        private XToolbarItem tlbi_open;
        private XToolbarItem tlbi_delete;
        private ToolStripMenuItem menu_delete;
        private ToolStripMenuItem menu_open;
        private ToolStripMenuItem menu_edit;

        #region UploadWebsiteAdminForm()

        /* @constructor UploadWebsiteAdminForm()
         */
        public UploadWebsiteAdminForm()
        {
            // Must run first, because every later line uses the controls it creates.
            InitializeComponent();

            WinUtil.InitColors(this);
            Icon = WinUtil.MainWindow.GetIcon();

            // init images
            menu_edit.Image = Images.Info;
            menu_open.Image = Images.HelpEarth;
            menu_delete.Image = Images.Edit;

            InitTable();
            // InitToolbar creates the tlbi_* fields that UpdateToolbarState writes to, and then
            // disables them through ResetSelection.
            InitToolbar();
        }

        #endregion


        #region void InitTable()

        /* @method void InitTable()
         */
        private void InitTable()
        {
            // # -> image
            TableUploadWishlist.Column col = tbl_link.AddColumn("", "", 20);
            // The first column shows the same icon for every entry and cannot be sorted, moved or
            // resized.
            col.AddImage(
                delegate (UploadWishlist item)
                {
                    return Images.HelpEarth;
                },
                20);
            col.CanSort = false;
            col.CanMove = false;
            col.CanResize = false;

            // URL -> text
            col = tbl_link.AddColumn("url", "URL", 200);
            // The second column shows the entry's Link as text.
            col.AddText(delegate(UploadWishlist item) { return item.Link; });
            col.CanSort = false;
            col.CanMove = false;
        }

        #endregion

        #region void InitToolbar()

        /* @method void InitToolbar()
         */
        private void InitToolbar()
        {
            // Each toolbar item calls the same method as its context menu entry, so both paths
            // share selection handling and behaviour.
            tlbi_edit = tlb_link.AddItem("edit", RES, RES["edit_tooltip"], Images.Edit, delegate(object sender, EventArgs e) { ShowUploadWishlist(); });
            tlbi_open = tlb_link.AddItem("open", RES, RES["open_tooltip"], Images.HelpEarth, delegate(object sender, EventArgs e) { StartWebsites(); });
            tlbi_delete = tlb_link.AddItem("delete", RES, RES["delete_tooltip"], Images.Delete, delegate(object sender, EventArgs e) { DeleteUploadWishlist(); });

            // init toolbar
            GraphicsUtil.InitDefaultToolbar(tlb_link);
            // No rows are selected yet, so every button starts disabled.
            ResetSelection();
        }

        #endregion


        #region void UpdateToolbarState()

        /* @method void UpdateToolbarState()
         */
        private void UpdateToolbarState(int sel_count)
        {
            // Edit and open need exactly one selected row; delete needs at least one. For example,
            // with 3 rows selected only delete is enabled, and with 0 rows none are.
            tlbi_edit.Enabled = sel_count == 1;
            tlbi_open.Enabled = sel_count == 1;
            tlbi_delete.Enabled = sel_count >= 1;

            tlb_link.Refresh();
        }

        #endregion

        #region void ResetSelection()

        /* @method void ResetSelection()
         */
        private void ResetSelection()
        {
            UpdateToolbarState(0);
        }

        #endregion


        #region void LoadTable()

        /* @method void LoadTable()
         */
        private void LoadTable()
        {
            // Shared by both delegates below: the RUN delegate fills it and the DONE delegate
            // reads it.
            List<UploadWishlist> link_list = null;
            WinUtil.SetBusy(this, true);

            RpcClientUtil.Call("UploadWebsiteAdmin.Load", RpcClient.ServerType.Newsgroup_Info, 3, 250,
                // RUN
                delegate(RpcClient rpc)
                {
                    link_list = UploadWishlistRpc.QueryUploadWishlist(rpc);
                },
                    // DONE
                delegate(bool success)
                {
                    // The busy state is cleared whether or not the call succeeded.
                    WinUtil.SetBusy(this, false);
                    if (success)
                    {
                        // The table is updated inside this delegate, which RunInMainThreadWait is
                        // given together with the form.
                        ThreadUtilWindows.RunInMainThreadWait(this,
                            delegate
                            {
                                // If the query returned null, the table keeps its old contents.
                                if (link_list != null)
                                {
                                    // The new list replaces the items; selection, focus and scroll
                                    // position are reset so nothing points at rows from the old
                                    // list.
                                    tbl_link.Items = link_list;
                                    tbl_link.SetNoSelection();
                                    tbl_link.SetNoFocus();
                                    tbl_link.ScrollTo(0);

                                    tbl_link.Refresh();
                                }
                            });
                    }
                });
        }

        #endregion


        #region void StartWebsites()

        /* @method void StartWebsites()
         */
        private void StartWebsites()
        {
            List<UploadWishlist> uwsList = GetSelection();
            // The buttons only allow this with one selected row, but the overload handles any
            // number.
            StartWebsites(uwsList);
        }

        #endregion

        #region void StartWebsites(List<UploadWishlist> list)

        /* @method void StartWebsites(List<UploadWishlist> list)
         */
        private void StartWebsites(List<UploadWishlist> list)
        {
            foreach (UploadWishlist group in list)
            {
                // Links that fail IsValidUploadLink are skipped without notice; each valid link is
                // passed to WinUtil.OpenURL.
                if (UploadUtil.IsValidUploadLink(group.Link, false))
                {
                    WinUtil.OpenURL(group.Link);
                }
            }
        }

        #endregion


        #region void ShowUploadWishlist()

        /* @method void ShowUploadWishlist()
         */
        private void ShowUploadWishlist()
        {
            List<UploadWishlist> linkList = GetSelection();
            ShowUploadWishlists(linkList);
        }

        #endregion

        #region void ShowUploadWishlists(List<UploadWishlist> linkList)

        /* @method void ShowUploadWishlists(List<UploadWishlist> linkList)
         */
        private void ShowUploadWishlists(List<UploadWishlist> linkList)
        {
            // Does nothing unless the list holds exactly one entry; a double-click always passes a
            // one-entry list.
            if (linkList.Count == 1)
            {
                UploadWishlist link = linkList[0];
                using (UploadWebsiteViewForm dlg = new UploadWebsiteViewForm(link))
                {
                    dlg.ShowDialog(this);
                    // When the dialog reports that the entry was deleted, it is removed from the
                    // table directly instead of reloading from the server.
                    if (dlg.UploadWishlistDeleted)
                    {
                        tbl_link.Items.Remove(link);
                        tbl_link.SetNoSelection();
                        tbl_link.Refresh();
                    }
                }
            }
        }

        #endregion


        #region void DeleteUploadWishlist()

        /* @method void DeleteUploadWishlist()
         */
        private void DeleteUploadWishlist()
        {
            List<UploadWishlist> linkList = GetSelection();
            DeleteUploadWishlists(linkList);
        }

        #endregion

        #region void DeleteUploadWishlists(List<UploadWishlist> linkList)

        /* @method void DeleteUploadWishlists(List<UploadWishlist> linkList)
         */
        private void DeleteUploadWishlists(List<UploadWishlist> linkList)
        {
            // The busy state stays set until the DONE delegate runs.
            WinUtil.SetBusy(this, true);

            RpcClientUtil.Call("UploadWebsiteAdmin.Delete", RpcClient.ServerType.Newsgroup_Info, 3, 200,
                // RUN
                delegate(RpcClient rpc)
                {
                    // All selected IDs are collected into one list, so a single RPC deletes every
                    // selected entry.
                    List<long> id_list = new List<long>();
                    foreach (UploadWishlist item in linkList)
                    {
                        id_list.Add(item.ID);
                    }

                    UploadWishlistRpc.DeleteUploadWishlist(rpc, id_list);
                },
                    // DONE
                delegate (bool success)
                {
                    // The busy state is cleared whether or not the delete succeeded.
                    WinUtil.SetBusy(this, false);
                    if (success)
                    {
                        // Rows are removed only after the server call succeeds; on failure the
                        // table still lists every entry.
                        ThreadUtilWindows.RunInMainThreadWait(this,
                            delegate
                            {
                                // Removal uses the same object references taken from the
                                // selection, so the entries leave the table's Items list.
                                foreach (UploadWishlist item in linkList)
                                {
                                    tbl_link.Items.Remove(item);
                                }

                                tbl_link.SetNoSelection();
                                tbl_link.Refresh();
                            });
                    }
                });
        }

        #endregion


        #region void KeyEvent(object sender, KeyEventArgs e)

        /* @method void KeyEvent(object sender, KeyEventArgs e)
         */
        private void KeyEvent(object sender, KeyEventArgs e)
        {
            // KeyDown on both the table and the form is routed here, so F5 reloads wherever focus
            // is; other keys are left unhandled.
            if (e.KeyCode == Keys.F5)
            {
                LoadTable();
                e.Handled = true;
            }
        }

        #endregion

        #region void ItemDblClickEvent(UploadWishlist item, int col, string columnID)

        /* @method void ItemDblClickEvent(UploadWishlist item, int col, string columnID)
         */
        private void ItemDblClickEvent(UploadWishlist item, int col, string columnID)
        {
            // A null item is ignored.
            if (item != null)
            {
                List<UploadWishlist> linkList = new List<UploadWishlist>();
                linkList.Add(item);
                ShowUploadWishlists(linkList);
            }
        }

        #endregion

        #region void SelectionChangedEvent(List<UploadWishlist> list)

        /* @method void SelectionChangedEvent(List<UploadWishlist> list)
         */
        private void SelectionChangedEvent(List<UploadWishlist> list)
        {
            // The count alone sets which toolbar buttons are enabled.
            UpdateToolbarState(list.Count);
        }

        #endregion

        #region void ContextMenu_Opening(Object sender, CancelEventArgs e)

        /* @method void ContextMenu_Opening(Object sender, CancelEventArgs e)
         */
        private void ContextMenu_Opening(Object sender, CancelEventArgs e)
        {
            // The selection is read fresh each time the menu opens, not from the last
            // SelectionChanged event.
            List<UploadWishlist> list = GetSelection();
            int count = list.Count;

            // no item selected
            if (count == 0)
            {
                // Cancelling keeps the menu from showing at all when no row is selected.
                e.Cancel = true;
                return;
            }

            // Same rules as UpdateToolbarState: delete for one or more rows, open and edit for
            // exactly one.
            menu_delete.Visible = count >= 1;
            menu_open.Visible = count == 1;
            menu_edit.Visible = count == 1;
        }

        #endregion


        #region void XForm_Load(object sender, EventArgs e)

        /* @method void XForm_Load(object sender, EventArgs e)
         */
        private void XForm_Load(object sender, EventArgs e)
        {
            // The first load runs on Load, not in the constructor, so the form already exists when
            // the RPC call starts.
            LoadTable();
        }

        #endregion

        #region void XForm_FormClosed(object sender, FormClosedEventArgs e)

        /* @method void XForm_FormClosed(object sender, FormClosedEventArgs e)
         */
        private void XForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Disposes the form and its components as soon as it is closed.
            Dispose();
        }

        #endregion


        #region List<UploadWishlist> GetSelection()

        /* @method List<UploadWishlist> GetSelection()
         */
        private List<UploadWishlist> GetSelection()
        {
            return tbl_link.GetSelectedItems();
        }

        #endregion


        #region Dispose()

        /* @method void Dispose(bool disposing)
         */
        protected override void Dispose(bool disposing)
        {
            // Only the container from InitializeComponent is disposed here; base.Dispose handles
            // the rest.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region InitializeComponent()

        /* @method void InitializeComponent()
         */
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.menu_list = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menu_delete = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_open = new System.Windows.Forms.ToolStripMenuItem();
            this.menu_edit = new System.Windows.Forms.ToolStripMenuItem();
            this.tlb_link = new NntpApp.controls.XToolbar();
            this.tbl_link = new NntpApp.controls.TableUploadWishlist();
            this.menu_list.SuspendLayout();
            this.SuspendLayout();
            //
            // menu_list
            //
            this.menu_list.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menu_edit,
            this.menu_open,
            this.menu_delete});
            this.menu_list.Name = "menu_list";
            this.menu_list.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.menu_list.Size = new System.Drawing.Size(133, 70);
            this.menu_list.Opening += new System.ComponentModel.CancelEventHandler(this.ContextMenu_Opening);
            //
            // menu_delete
            //
            this.menu_delete.Name = "menu_delete";
            this.menu_delete.Size = new System.Drawing.Size(132, 22);
            this.menu_delete.Text = "Delete";
            this.menu_delete.Click += new System.EventHandler(this.menu_delete_Click);
            //
            // menu_open
            //
            this.menu_open.Name = "menu_open";
            this.menu_open.Size = new System.Drawing.Size(132, 22);
            this.menu_open.Text = "Open";
            this.menu_open.Click += new System.EventHandler(this.menu_open_Click);
            //
            // menu_edit
            //
            this.menu_edit.Name = "menu_edit";
            this.menu_edit.Size = new System.Drawing.Size(132, 22);
            this.menu_edit.Text = "Edit...";
            this.menu_edit.Click += new System.EventHandler(this.menu_edit_Click);
            //
            // tlb_link
            //
            this.tlb_link.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tlb_link.BoundsSpacing = 2;
            this.tlb_link.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tlb_link.ItemSpacing = 10;
            this.tlb_link.Location = new System.Drawing.Point(0, 0);
            this.tlb_link.MarginBottom = 5;
            this.tlb_link.MarginLeft = 10;
            this.tlb_link.MarginRight = 10;
            this.tlb_link.MarginTop = 5;
            this.tlb_link.Name = "tlb_link";
            this.tlb_link.Size = new System.Drawing.Size(669, 36);
            this.tlb_link.TabIndex = 1;
            //
            // tbl_link
            //
            this.tbl_link.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tbl_link.BackColor = System.Drawing.SystemColors.Control;
            this.tbl_link.CanChangeSelection = true;
            this.tbl_link.ContextMenuStrip = this.menu_list;
            this.tbl_link.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.tbl_link.HeaderHeight = 18;
            this.tbl_link.ItemHeight = 16;
            this.tbl_link.Location = new System.Drawing.Point(2, 36);
            this.tbl_link.Name = "tbl_link";
            this.tbl_link.ScrollBarAlwaysVisible = false;
            this.tbl_link.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.tbl_link.Size = new System.Drawing.Size(663, 468);
            this.tbl_link.TabIndex = 0;
            this.tbl_link.SelectionChanged += new NntpApp.controls.Table<NntpApp.nntp.upload.UploadWishlist>.SelectionChangedHandler(this.SelectionChangedEvent);
            this.tbl_link.DoubleClickItem += new NntpApp.controls.Table<NntpApp.nntp.upload.UploadWishlist>.ClickItemHandler(this.ItemDblClickEvent);
            this.tbl_link.KeyDown += new System.Windows.Forms.KeyEventHandler(this.KeyEvent);
            //
            // UploadWebsiteAdminForm
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(667, 506);
            this.Controls.Add(this.tlb_link);
            this.Controls.Add(this.tbl_link);
            this.Name = "UploadWebsiteAdminForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "UploadWebsiteAdminForm";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.XForm_FormClosed);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.KeyEvent);
            this.Load += new System.EventHandler(this.XForm_Load);
            this.menu_list.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// The context menu handlers go through the same methods as the toolbar, including reading
        /// the current selection.
        /// </summary>
        private void menu_edit_Click(object sender, EventArgs e)
        {
            ShowUploadWishlist();
        }

        private void menu_open_Click(object sender, EventArgs e)
        {
            // Opens every selected entry whose link passes IsValidUploadLink.
            StartWebsites();
        }

        private void menu_delete_Click(object sender, EventArgs e)
        {
            // Deletes all selected entries in one RPC call.
            DeleteUploadWishlist();
        }
    }

    #endregion
}
