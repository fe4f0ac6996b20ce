/*
 * Shows upload wishlist entries as a link table and lets the user view, open or remove the
 * selected ones from the toolbar, the context menu or a double-click. Loading and deleting go
 * through RpcClientUtil.Call with a small helper object (LoadCall or DeleteCall) that holds this
 * form and the affected list. Its Run does the server request, and its Finished clears the busy
 * state. On success, Finished changes the table through RunInMainThreadWait. The number of
 * selected rows decides which commands are offered: edit and open need exactly one, and remove
 * needs one or more.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;

using NntpCore;
using NntpApp.nntp;
using NntpApp.nntp.upload;
using NntpApp.controls;
using NntpApp.forms;
using NntpApp.nntp.server;
using NntpApp.util;

namespace NntpApp.nntp.upload {
   public class UploadWebsiteAdminForm : Form {

      private XToolbarItem m_ItemEdit;
      private XToolbarItem m_ItemOpenLink;
      private XToolbarItem m_ItemRemove;
      private IContainer components;
      private TableUploadWishlist m_Table;
      private XToolbar m_Toolbar;
      private ContextMenuStrip m_MenuItemStrip;
      private ToolStripMenuItem m_MenuItemEdit;
      private ToolStripMenuItem m_MenuItemOpenLink;
      private ToolStripMenuItem m_MenuItemDelete;

      public UploadWebsiteAdminForm() {
         components = null;
         // InitializeComponent must run first because it creates the toolbar, table and menu items
         // that the Init methods below dereference.
         InitializeComponent();   
         WinUtil.InitColors (this);
         Icon = ZalraDor.Instance.Icon;   
         InitToolbar();
         InitTable();         
         InitMenu();
      }

      private void InitMenu() {
         m_MenuItemEdit.Image = Images.Info;
         m_MenuItemOpenLink.Image = Images.HelpEarth;
         m_MenuItemDelete.Image = Images.Edit;
      }

      private void InitTable() {
         // The first column is a fixed 20-pixel icon column that cannot be sorted, moved or
         // resized. The second column holds the link text and can be resized but not sorted or
         // moved.
         Table<UploadWishlist>.Column col = m_Table.AddColumn("", "", 20);
         col.AddImage(new Table<UploadWishlist>.GetImage (GetLinkImage
            ), 20);
         col.CanSort = false;
         col.CanMove = false;
         col.CanResize = false;

         col = m_Table.AddColumn(DataText.Link, DataText.Link_desc, 200);
         col.AddText (new Table<UploadWishlist>.GetText (GetLinkText
            ));
         col.CanSort = false;
         col.CanMove = false;     
      }

      /// <summary>
      /// Every row gets the same image whatever entry it holds.
      /// </summary>
      private static Image GetLinkImage(UploadWishlist uploadWishlist) {
         return Images.HelpEarth;
      }

      private static string GetLinkText(UploadWishlist uploadWishlist) {
         return uploadWishlist.Link;
      }

      private void InitToolbar () {
         m_ItemEdit = m_Toolbar.AddItem(DataText.ItemEdit, Images.Edit, new EventHandler(m_ItemEdit_Click));
         m_ItemOpenLink = m_Toolbar.AddItem(DataText.ItemOpenLink, Images.HelpEarth, new EventHandler(m_ItemOpenLink_Click));
         m_ItemRemove = m_Toolbar.AddItem(DataText.Remove, Images.Delete, new EventHandler(m_ItemRemove_Click));
         GraphicsUtil.InitDefaultToolbar(m_Toolbar);
         ToolbarRefresh();
      }

      /// <summary>
      /// With 0 selected, all three buttons are disabled. With 1 selected, all are enabled. With 3
      /// selected, only remove stays enabled.
      /// </summary>
      private void ToolbarRefresh(int selectedItems) {
         m_ItemEdit.Enabled = selectedItems == 1;
         m_ItemOpenLink.Enabled = selectedItems == 1;
         m_ItemRemove.Enabled = selectedItems >= 1;
         m_Toolbar.Refresh();
      }

      /// <summary>
      /// Called during toolbar setup, before the table has any selection.
      /// </summary>
      private void ToolbarRefresh() {
         ToolbarRefresh(0);
      }

      private void deleteUploadWishlist() {
         deleteUploadWishlist(getSelectedUploadWishlists());
      }

      /// <summary>
      /// The list is kept in DeleteCall, so Finished removes exactly the rows whose IDs were sent,
      /// not whatever is selected when the call ends.
      /// </summary>
      private void deleteUploadWishlist(List<UploadWishlist> list) {

         DeleteCall obj = new DeleteCall();
         obj.list = list;
         obj.form = this;
         WinUtil.SetBusy (this, true);
         RpcClientUtil.Call("898", nntp.server.RpcClient.ServerType.Information, 3, 200, new RpcClientUtil.RunActionDlg(obj.Run
            ), new RpcClientUtil.ActionFinishedDlg(obj.Finished)
         );         
      }

      private void editOpenLink() {
         editOpenLink(getSelectedUploadWishlists());
      }

      private void editOpenLink(List<UploadWishlist> list) {
         
         // Each entry whose link passes IsValidUploadLink with false is opened. Entries that fail
         // the check are skipped without notice. The toolbar and menu only offer this command for
         // one row, but the loop handles any count.
         foreach(UploadWishlist uploadWishlist in list) {
            if(UploadUtil.IsValidUploadLink(uploadWishlist.Link, false)) {
               WinUtil.OpenURL(uploadWishlist.Link);
            }
         }
      }


      private void editStart() {
         editStart(getSelectedUploadWishlists());
      }

      /// <summary>
      /// Does nothing unless exactly one entry is given. The view dialog is modal, and if it
      /// reports the entry deleted, the row is dropped locally without reloading from the server.
      /// </summary>
      private void editStart(List<UploadWishlist> list) {
         if(list.Count == 1) {
            UploadWishlist uploadWishlist = list[0];
            using(UploadWebsiteViewForm form = new UploadWebsiteViewForm(uploadWishlist)) {
               form.ShowDialog (this);
               if (form.UploadWishlistDeleted) {
                  m_Table.Items.Remove (uploadWishlist);
                  m_Table.SetNoSelection();
                  m_Table.Refresh();
               }
            }
         }
      }


      /// <summary>
      /// Disposing on close releases the components container and the form's controls.
      /// </summary>
      void UploadWishlistAdminForm_FormClosed(object sender, FormClosedEventArgs e) {
         Dispose();
      }

      void m_MenuItemEdit_Click(object sender, EventArgs e) {
         editStart();
      }

      void m_MenuItemOpenLink_Click(object sender, EventArgs e) {
         editOpenLink();
      }

      void m_MenuItemDelete_Click(object sender, EventArgs e) {
         deleteUploadWishlist();
      }

      void m_ItemEdit_Click(object sender, EventArgs e) {
         editStart();
      }

      void m_ItemOpenLink_Click(object sender, EventArgs e) {
         editOpenLink();
      }

      void m_ItemRemove_Click(object sender, EventArgs e) {
         deleteUploadWishlist();
      }


      private List<UploadWishlist> getSelectedUploadWishlists() {
         return m_Table.GetSelectedItems();
      }

      /// <summary>
      /// Cancelling when nothing is selected keeps an empty menu from appearing. With one row
      /// selected, all three items show. With two or more rows selected, only delete shows.
      /// </summary>
      void m_MenuItemStrip_Opening(object sender, CancelEventArgs e) {
         int count = getSelectedUploadWishlists().Count;
         if(count == 0) {
            e.Cancel = true;
            return;
         }
         m_MenuItemDelete.Visible = count >= 1;
         m_MenuItemEdit.Visible = count == 1;
         m_MenuItemOpenLink.Visible = count == 1;
      }

      void m_Table_SelectionChanged(List<UploadWishlist> list) {
         ToolbarRefresh(list.Count);
      }

      /// <summary>
      /// A null clicked item is ignored. Otherwise the item is wrapped in a one-element list so
      /// that editStart opens it just as it opens a single selection.
      /// </summary>
      void m_Table_DoubleClickItem(UploadWishlist clickedItem, int column, string fieldText) {
         if(clickedItem != null) {
            List<UploadWishlist> list = new List<UploadWishlist>();
            list.Add(clickedItem);
            editStart(list);
         }
      }

      void UploadWishlistAdminForm_Load(object sender, EventArgs e) {
         loadUploadWishlist();
      }

      /// <summary>
      /// list starts as null so that Finished replaces the table contents only when Run actually
      /// assigned a result.
      /// </summary>
      private void loadUploadWishlist() {
         LoadCall obj = new LoadCall();
         obj.form = this;
         obj.list = null;

         WinUtil.SetBusy (this, true);
         RpcClientUtil.Call("898", nntp.server.RpcClient.ServerType.Information, 3, 250, new RpcClientUtil.RunActionDlg(obj.Run), new RpcClientUtil.ActionFinishedDlg(obj.Finished));
      }


      /// <summary>
      /// F5 is handled both here and at form level, and both reload the whole list from the server.
      /// </summary>
      private void m_Table_KeyDown(object sender, KeyEventArgs e) {
         if(e.KeyCode == Keys.F5) {
            loadUploadWishlist();
            e.Handled = true;
         }
      }

      void WebsiteAdmin_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e) {
         if(e.KeyCode == System.Windows.Forms.Keys.F5) {
            loadUploadWishlist();
            e.Handled = true;
         }
      }

      protected override void Dispose(bool disposing) {
         if (disposing && components != null) {
            components.Dispose();
         }
         base.Dispose(disposing);
      }

      private void InitializeComponent() {
         components = new Container();
         m_MenuItemStrip = new ContextMenuStrip(components);
         m_MenuItemEdit = new ToolStripMenuItem();
         m_MenuItemOpenLink = new ToolStripMenuItem();
         m_MenuItemDelete = new ToolStripMenuItem();
         m_Toolbar = new XToolbar();
         m_Table = new TableUploadWishlist();
         m_MenuItemStrip.SuspendLayout();
         SuspendLayout();
         // 
         // m_MenuItemStrip
         // 
         m_MenuItemStrip.Items.AddRange(new ToolStripItem[] {
            m_MenuItemEdit,
            m_MenuItemOpenLink,
            m_MenuItemDelete});
         m_MenuItemStrip.Name = "m_MenuItemStrip";
         m_MenuItemStrip.RenderMode = ToolStripRenderMode.System;
         m_MenuItemStrip.Size = new Size(133, 70);
         m_MenuItemStrip.Opening += new CancelEventHandler(m_MenuItemStrip_Opening);
         // 
         // m_MenuItemEdit
         // 
         m_MenuItemEdit.Name = "m_MenuItemEdit";
         m_MenuItemEdit.Size = new Size(132, 22);
         m_MenuItemEdit.Text = DataText.ItemEdit;
         m_MenuItemEdit.Click += new EventHandler(m_MenuItemEdit_Click);
         // 
         // m_MenuItemOpenLink
         // 
         m_MenuItemOpenLink.Name = "m_MenuItemOpenLink";
         m_MenuItemOpenLink.Size = new Size(132, 22);
         m_MenuItemOpenLink.Text = DataText.ItemOpenLink;
         m_MenuItemOpenLink.Click += new EventHandler(m_MenuItemOpenLink_Click);
         // 
         // m_MenuItemDelete
         // 
         m_MenuItemDelete.Name = "m_MenuItemDelete";
         m_MenuItemDelete.Size = new Size(132, 22);
         m_MenuItemDelete.Text = DataText.Remove;
         m_MenuItemDelete.Click += new EventHandler(m_MenuItemDelete_Click);
         // 
         // m_Toolbar
         // 
         m_Toolbar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
         m_Toolbar.BackColor = SystemColors.Control;
         m_Toolbar.BoundsSpacing = 2;
         m_Toolbar.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
         m_Toolbar.ItemSpacing = 10;
         m_Toolbar.Location = new Point(0, 0);
         m_Toolbar.MarginBottom = 5;
         m_Toolbar.MarginLeft = 10;
         m_Toolbar.MarginRight = 10;
         m_Toolbar.MarginTop = 5;
         m_Toolbar.Name = "m_Toolbar";
         m_Toolbar.Size = new Size(669, 36);
         m_Toolbar.TabIndex = 1;
         // 
         // m_Table
         // 
         m_Table.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
         m_Table.BackColor = SystemColors.Control;
         m_Table.CanChangeSelection = true;
         m_Table.ContextMenuStrip = m_MenuItemStrip;
         m_Table.Font = new Font("Microsoft Sans Serif", 8.25F);
         m_Table.HeaderHeight = 18;
         m_Table.ItemHeight = 16;
         m_Table.Location = new Point(2, 36);
         m_Table.Name = "m_Table";
         m_Table.ScrollBarAlwaysVisible = false;
         m_Table.SelectionMode = SelectionMode.MultiExtended;
         m_Table.Size = new Size(663, 468);
         m_Table.TabIndex = 0;
         m_Table.SelectionChanged += new Table<UploadWishlist>.SelectionChangedHandler(m_Table_SelectionChanged);
         m_Table.KeyDown += new KeyEventHandler(m_Table_KeyDown);
         m_Table.DoubleClickItem += new Table<UploadWishlist>.ClickItemHandler(m_Table_DoubleClickItem);
         // 
         // UploadWebsiteAdminForm
         // 
         AutoScaleDimensions = new SizeF(6F, 13F);
         AutoScaleMode = AutoScaleMode.Font;
         ClientSize = new Size(667, 506);
         Controls.Add(m_Toolbar);
         Controls.Add(m_Table);
         Name = "UploadWebsiteAdminForm";
         StartPosition = FormStartPosition.CenterScreen;
         Text = "Upload Website Admin";
         FormClosed += new FormClosedEventHandler(UploadWishlistAdminForm_FormClosed);
         KeyDown += new KeyEventHandler(WebsiteAdmin_KeyDown);
         Load += new EventHandler(UploadWishlistAdminForm_Load);
         m_MenuItemStrip.ResumeLayout(false);
         ResumeLayout(false);
      }

      /// <summary>
      /// Carries the rows to delete from the UI into the remote call and back into the completion
      /// handler.
      /// </summary>
      private sealed class DeleteCall {
         internal List<UploadWishlist> list;
         internal UploadWebsiteAdminForm form;

         /// <summary>
         /// IDs are collected in list order and sent in one delete request.
         /// </summary>
         internal void Run(RpcClient rpc) {
            List<long> ids = new List<long>();
            foreach(UploadWishlist uploadWishlist in list) {
               ids.Add(uploadWishlist.ID);
            }
            UploadWishlistRpc.DeleteUploadWishlist(rpc, ids);
         }

         /// <summary>
         /// The busy state is cleared whether or not the call succeeded. On failure the table is
         /// left unchanged.
         /// </summary>
         internal void Finished(bool success) {
            WinUtil.SetBusy (form, false);
            if(success) {
               // Table items are changed through RunInMainThreadWait so that updates go through
               // the form's thread.
               ThreadUtilWindows.RunInMainThreadWait(form, new ThreadStart(delegate {
                  foreach(UploadWishlist uploadWishlist in list) {
                     form.m_Table.Items.Remove(uploadWishlist);
                  }
                  form.m_Table.SetNoSelection();
                  form.m_Table.Refresh();
               }));
            }
         }
      }

      /// <summary>
      /// Carries the query result from Run to Finished through its list field.
      /// </summary>
      private sealed class LoadCall {
         internal List<UploadWishlist> list;
         internal UploadWebsiteAdminForm form;

         internal void Run(RpcClient rpc) {
            list = UploadWishlistRpc.QueryUploadWishlist(rpc);
         }

         internal void Finished(bool success) {
            WinUtil.SetBusy (form, false);
            if(success) {
               ThreadUtilWindows.RunInMainThreadWait(form, new ThreadStart(delegate {
                  // A null result leaves the current rows in place. Otherwise the whole item list
                  // is replaced, selection and focus are cleared, and the view scrolls back to the
                  // first row.
                  if(list != null) {
                     form.m_Table.Items = list;
                     form.m_Table.SetNoSelection();
                     form.m_Table.SetNoFocus();
                     form.m_Table.ScrollTo(0);
                     form.m_Table.Refresh();
                  }
               }));
            }
         }
      }
   }
}
