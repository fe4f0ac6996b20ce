/*
 * Lists the user's watches in a table and lets the user add, edit and delete them through a
 * toolbar, double click and the Escape key. The list is fetched with RpcClient on a background
 * thread started when the toolbar loads, and the result is applied on the UI thread. New and
 * edited watches go through a modal WatchEditForm; deleting asks for confirmation, deletes on the
 * server first and only then removes the row. Open and Remove stay disabled until a row is
 * selected.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;
using System.Threading;


using NntpApp.util;
using NntpApp.controls;
using NntpApp.nntp.server;

namespace NntpApp.nntp.watch {
  public class WatchCfgForm : Form {
    /// <summary>
    /// Upper limit on the number of watches NewWatch accepts in the table.
    /// </summary>
    private const int MAX_WATCH = 20;
    private static XResource res = new XResource("NntpApp.nntp.watch.WatchCfgFormText");
    /// <summary>
    /// Set to the newest form and cleared in Dispose.
    /// </summary>
    public static WatchCfgForm Instance = null;

    #region Controls
    private TableWatch table;
    private XToolbar toolbar;
    private XToolbarItem tbarEdit;
    private XToolbarItem tbarNew;
    private XToolbarItem tbarOpen;
    private XToolbarItem tbarRemove;
    private System.ComponentModel.IContainer components = null;
    #endregion

    #region Constructors
    public WatchCfgForm() {
      components = null;
      Instance = this;

      InitializeComponent();
      base.Icon = ZalraDor.forms.ZalraDorForm.AppIcon;
      InitToolbar();
      InitTable();
      this.Text = res.Title;
      WinUtil.InitColors(this);
    }
    #endregion

    #region InitTable
    private void InitTable() {
      TableWatch.Column file = table.AddColumn(WatchVARS.Col_Name, WatchVARS.Hdr_Name, 350);
      file.AddImage(Icon, MAX_WATCH);
      file.AddTextStyle(new Table<Watch>.GetTextStyle(Style));
      file.CanSort = false;
      this.table.Localize(res);
      this.table.LoadConfig(WatchVARS.Table);
    }
    /// <summary>
    /// Disabled watches are drawn in dim gray.
    /// </summary>
    private XTextStyle Style(Watch watch) {
      XTextStyle xs = new XTextStyle(watch.Name);
      if (!watch.Enabled) {
        xs.Color = XColor.DimGray;
      }
      return xs;
    }
    /// <summary>
    /// Loads on a named worker thread so the RPC call does not block the UI.
    /// </summary>
    private void LoadTable() {
      ThreadUtil.StartThread(WatchVARS.LoadThreadName, new ThreadStart(LoadTableWorker));
    }
    #endregion

    #region InitToolbar
    /// <summary>
    /// Open and Remove start disabled because nothing is selected yet; OnSelectionChanged turns
    /// them on.
    /// </summary>
    private void InitToolbar() {
      tbarEdit = toolbar.AddItem(res[WatchVARS.Menu_Config], Images.Edit, new EventHandler(OnConfig));
      tbarNew = toolbar.AddItem(res[WatchVARS.Menu_Add], Images.New, new EventHandler(OnNewWatch));
      tbarNew.BeginGroup = true;
      tbarOpen = toolbar.AddItem(res[WatchVARS.Menu_Edit], Images.Notebook, new EventHandler(OnOpenWatch));
      tbarOpen.Enabled = false;
      tbarRemove = toolbar.AddItem(res[WatchVARS.Menu_Remove], Images.Delete, new EventHandler(OnRemoveWatch));
      tbarRemove.Enabled = false;
      GraphicsUtil.InitDefaultToolbar(toolbar);
    }
    #endregion

    #region InitializeComponent, Dispose
    protected override void Dispose( bool disposing ) {
      if( disposing ) {
        Instance = null;
        if( components != null ) {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }
    /// <summary>
    /// The table sits just below the 36-pixel toolbar; Escape is handled on both table and form,
    /// and the toolbar's Load event starts the first load.
    /// </summary>
    private void InitializeComponent() {
      this.table = new NntpApp.controls.TableWatch();
      this.toolbar = new NntpApp.controls.XToolbar();
      this.SuspendLayout();
      // 
      // table
      // 
      this.table.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right;
      this.table.BackColor = System.Drawing.SystemColors.Control;
      this.table.CanChangeSelection = true;
      this.table.Font = new System.Drawing.Font("Tahoma", 8.25F);
      this.table.HeaderHeight = 18;
      this.table.ItemHeight = 16;
      this.table.Location = new System.Drawing.Point(0, 36);
      this.table.Name = "table";
      this.table.ScrollBarAlwaysVisible = false;
      this.table.SelectionMode = SelectionMode.One;
      this.table.Size = new System.Drawing.Size(726, 444);
      this.table.TabIndex = 0;
      this.table.SelectionChanged += new NntpApp.controls.Table<Watch>.SelectionChangedHandler(OnSelectionChanged);
      this.table.KeyDown += new KeyEventHandler(OnKeyDown);
      this.table.DoubleClickItem += new Table<Watch>.ClickItemHandler(OnDoubleClickItem);
      // 
      // toolbar
      // 
      this.toolbar.Anchor = ((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right);
      this.toolbar.BackColor = System.Drawing.SystemColors.Control;
      this.toolbar.BoundsSpacing = 2;
      this.toolbar.Font = new System.Drawing.Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
      this.toolbar.ItemSpacing = 10;
      this.toolbar.Location = new System.Drawing.Point(0, 0);
      this.toolbar.MarginBottom = 5;
      this.toolbar.MarginLeft = 10;
      this.toolbar.MarginRight = 10;
      this.toolbar.MarginTop = 5;
      this.toolbar.Name = "toolbar";
      this.toolbar.Size = new System.Drawing.Size(726, 36);
      this.toolbar.TabIndex = 1;
      this.toolbar.Load += new System.EventHandler(OnLoad);
      // 
      // WatchCfgForm
      // 
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.ClientSize = new System.Drawing.Size(726, 481);
      this.Controls.Add(this.toolbar);
      this.Controls.Add(this.table);
      this.Name = "WatchCfgForm";
      this.SizeGripStyle = SizeGripStyle.Hide;
      this.StartPosition = FormStartPosition.CenterScreen;
      this.Text = "Watch";
      this.Closed += new System.EventHandler(this.OnClosed);
      this.KeyDown += new KeyEventHandler(OnKeyDown);
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Closing the window disposes it, which clears Instance.
    /// </summary>
    private void OnClosed(object o, EventArgs a) {
      Dispose();
    }
    #endregion

    #region Toolbar handling
    private void OnConfig(object o, EventArgs e) {
      NntpApp.config.ConfigForm.DoShow(nntp.config.ConfigTarget.Watch);
    }
    private void OnNewWatch(object o, EventArgs e) {
      NewWatch(null);
    }
    /// <summary>
    /// With 20 watches already listed a message is shown instead of the editor. The dialog gets the
    /// current list, and only an OK result adds its watch to the table; nothing is sent to the
    /// server from here.
    /// </summary>
    public void NewWatch(Watch watch) {
      if (table.Items.Count >= MAX_WATCH) {
        MessageBox.Show(this, String.Format(res[WatchVARS.Err_TooManyWatchEditors], MAX_WATCH), res[WatchVARS.Err_OpenEditor_Title], MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
        return;
      }
      using (WatchEditForm dlg = new WatchEditForm(watch, GetItems())) {
        DialogResult result = dlg.ShowDialog(this);
        if (result == DialogResult.OK) {
          table.Items.Add(dlg.GetWatch());
          table.Refresh();
        }
      }
    }
    private List<Watch> GetItems() {
      return table.Items;
    }
    private void OnRemoveWatch(object o, EventArgs e) {
      OnDeleteRequest(table.GetSelectedItem());
    }
    private void OnOpenWatch(object o, EventArgs e) {
      OnEditRequest(table.GetSelectedItem());
    }
    #endregion

    #region Table event handling
    /// <summary>
    /// A null item, such as no selection, opens nothing; the table is not refreshed after the
    /// dialog closes.
    /// </summary>
    private void OnEditRequest(Watch item) {
      if (item == null) {
        return;
      }
      using (WatchEditForm dlg = new WatchEditForm(item, GetItems())) {
        dlg.ShowDialog(this);
      }
    }
    private void OnDeleteRequest(Watch item) {
      if (item == null) {
        return;
      }
      // Any answer other than Yes cancels the delete.
      if (MessageBox.Show(this, String.Format(res[WatchVARS.Msg_ConfirmDeleteSingle], item.Name), res[WatchVARS.Msg_Delete_Title], MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) != DialogResult.Yes) {
        return;
      }
      // If the server delete fails the error is shown and the row stays, keeping the table in step
      // with the server.
      try {
        using (RpcClient c = new RpcClient()) {
          c.WatchDelete(item.WatchID);
        }
      } catch (Exception e) {
        ZalraDorUtil.Error(this, e);
        return;
      }
      table.Items.Remove(item);
      table.SetNoSelection();
      table.Refresh();
      // Called directly with an empty list so Open and Remove are disabled once the row is gone.
      OnSelectionChanged(new List<Watch>());
    }

    private void OnDoubleClickItem(Object o, int col, String url) {
      OnEditRequest((Watch) o);
    }
    /// <summary>
    /// Open and Remove are enabled when at least one row is selected; Invalidate repaints the
    /// toolbar with the new states.
    /// </summary>
    private void OnSelectionChanged(List<Watch> selectedItems) {
      bool b = selectedItems.Count >= 1;
      tbarOpen.Enabled = b;
      tbarRemove.Enabled = b;
      toolbar.Invalidate();
    }

    private void OnKeyDown(Object o, KeyEventArgs e) {
      if (e.KeyCode == Keys.Escape) {
        Close();
      }
    }
    private void OnLoad(object o, EventArgs e) {
      LoadTable();
    }
    #endregion

    #region Table Icons
    static Image Icon(Watch i) {
      return Images.SearchSmall;
    }
    #endregion

    #region LoadThread
    /// <summary>
    /// Runs on the worker thread: marks the form busy, fetches the list over RPC and applies it on
    /// the UI thread unless the form was already disposed. A failure shows the error and closes the
    /// form on the UI thread, and the busy state is cleared in every case.
    /// </summary>
    private void LoadTableWorker() {
      WinUtil.SetBusy(this, true);
      try {
        List<Watch> list;
        using (RpcClient c = new RpcClient()) {
          list = c.WatchList();
        }
        if (!IsDisposed) {
          ThreadUtilWindows.RunInMainThreadWait(this, delegate {
            table.Items = list;
            table.Refresh();
          });
        }
      } catch (Exception e) {
        ThreadUtilWindows.RunInMainThreadWait(this, delegate {
          ZalraDorUtil.Error(this, e);
          try {
            Close();
          } catch {
          }
        });
      } finally {
        WinUtil.SetBusy(this, false);
      }
    }
    #endregion

  }
}
