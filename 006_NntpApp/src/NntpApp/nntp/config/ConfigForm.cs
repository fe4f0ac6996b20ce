/*
 * A single-instance settings dialog that hosts seven configuration tab panels, switches between
 * them from a toolbar, and commits them in three passes: validate, save and finish. DoShow reuses
 * the open instance or builds a new one, then selectTab maps a ConfigTarget onto a tab and hands
 * it to onSelect. onSelect asks the outgoing tab to CfgSwitch, places the new tab over the hidden
 * mpForms panel's bounds, moves the toolbar check mark through tbItems, and calls CfgLoad the
 * first time a tab is shown. Save only touches tabs recorded in selectedFormsList, so tabs never
 * opened are neither validated nor saved. Closing clears the static instance and disposes the
 * form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using NntpApp;
using NntpApp.controls;
using NntpApp.nntp;
using NntpApp.util;

namespace NntpApp.nntp.config {
  public class ConfigForm : System.Windows.Forms.Form {
    
    private static NntpApp.util.XResource res = new NntpApp.util.XResource("ConfigForm");
    
    /// <summary>
    /// Holds the open dialog for DoShow and SendToBackground. It is set in the constructor and
    /// cleared in onClosed, and callers also check IsDisposed.
    /// </summary>
    private static NntpApp.nntp.config.ConfigForm instance=null;
    
    #region "Construction"
    private ConfigForm() {
      initInstanceVars();
      instance = this;
      InitializeComponent();
      this.Icon = NntpApp.util.WinUtil.MainWindow.GetIcon();
      
      this.Text = res.Title;
      bCancel.Text = res.Cancel;
      bOk.Text = res.OK;
      
      // initForms must run before initToolbar, because tbItems is keyed by the tab objects created
      // here.
      initForms();
      initToolbar();
      NntpApp.util.WinUtil.InitColors(this);
    }
    #endregion
    
    #region "Forms"
    
    // Forms
    private NntpApp.nntp.config.ConfigTabServer tServer;
    private NntpApp.nntp.config.ConfigTabDownload tDownload;
    private NntpApp.nntp.config.ConfigTabChat tChat;
    private NntpApp.nntp.config.ConfigTabApplication tApplication;
    private NntpApp.nntp.config.ConfigTabWatch tWatch;
    private NntpApp.nntp.config.ConfigTabProxy tProxy;
    private NntpApp.nntp.config.ConfigTabWeb tWeb;

    private void initForms() {
      tServer = new ConfigTabServer();
      tDownload = new ConfigTabDownload();
      tChat = new ConfigTabChat();
      tApplication = new ConfigTabApplication();
      tWatch = new ConfigTabWatch();
      tProxy = new ConfigTabProxy();
      tWeb = new ConfigTabWeb();
      // The order of this array is the order in which Save validates, saves and finishes the tabs.
      tForms = new ConfigTab[] { tServer, tDownload, tChat, tApplication, tWatch, tProxy, tWeb };      
      foreach (ConfigTab form in tForms) {
        // Tabs go straight into the form's Controls, not into mpForms, and stay hidden until
        // onSelect positions and shows one.
        form.Visible = false;
        this.Controls.Add(form);
      }      
    }
    
    #endregion

    #region "Toolbar"    
    // Toolbar
    private void initToolbar() {
      toolbar.SetDefaultStyle(XToolbarStyle.ImageAboveText);
      XToolbarItem tbi;
      
      // Each toolbar item is mapped to its tab so that onSelect can check the new tab's item and
      // uncheck the old one.
      tbi = toolbar.AddItem(res["menu.server"], Images.Identity_32x32, new EventHandler(onServer));
      tbItems[tServer] = tbi;
      tbi = toolbar.AddItem(res["menu.transferlist"], Images.ToolbarTransferlist, new EventHandler(onDownload));
      tbItems[tDownload] = tbi;
      
      tbi = toolbar.AddItem(res["menu.chat"], Images.ToolbarChat, new EventHandler(onChat));
      tbItems[tChat] = tbi;
      tbi = toolbar.AddItem(res["menu.app"], Images.ToggleLog_32x32, new EventHandler(onApp));
      tbItems[tApplication] = tbi;
      tbi = toolbar.AddItem(res["menu.watch"], Images.MailGeneric_32x32, new EventHandler(onWatch));
      tbItems[tWatch] = tbi;
      tbi = toolbar.AddItem(res["menu.proxy"], Images.Window_32x32, new EventHandler(onProxy));
      tbItems[tProxy] = tbi;
      tbi = toolbar.AddItem(res["menu.web"], Images.Browser_32x32, new EventHandler(onWeb));
      tbItems[tWeb] = tbi;
    }

    private void onServer(object sndr, EventArgs evnt) { onSelect(tServer); }
    private void onDownload(object sndr, EventArgs evnt) { onSelect(tDownload); }
    private void onChat(object sndr, EventArgs evnt) { onSelect(tChat); }
    private void onApp(object sndr, EventArgs evnt) { onSelect(tApplication); }
    private void onWatch(object sndr, EventArgs evnt) { onSelect(tWatch); }
    private void onProxy(object sndr, EventArgs evnt) { onSelect(tProxy); }
    private void onWeb(object sndr, EventArgs evnt) { onSelect(tWeb); }

    #endregion

    #region Dispose
    protected override void Dispose( bool disposing ) {
      if( disposing ) {
        if (components != null) {
          components.Dispose();
        }
      }
      base.Dispose( disposing );
    }
    #endregion

    #region Designer    
	private void InitializeComponent() {
      this.bOk = new System.Windows.Forms.Button();
      this.bCancel = new System.Windows.Forms.Button();
      this.toolbar = new NntpApp.controls.XToolbar();
      this.mpForms = new System.Windows.Forms.Panel();
      this.hDivider = new NntpApp.controls.HDividerControl2();
      this.SuspendLayout();
      // 
      // bOk
      // 
      this.bOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.bOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.bOk.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this.bOk.Location = new System.Drawing.Point(464, 433);
      this.bOk.Name = "bOk";
      this.bOk.Size = new System.Drawing.Size(79, 23);
      this.bOk.TabIndex = 2;
      this.bOk.Text = "OK";
      this.bOk.Click += new System.EventHandler(this.bOk_Click);
      // 
      // bCancel
      // 
      this.bCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.bCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.bCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.bCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
      this.bCancel.Location = new System.Drawing.Point(546, 433);
      this.bCancel.Name = "bCancel";
      this.bCancel.Size = new System.Drawing.Size(79, 23);
      this.bCancel.TabIndex = 3;
      this.bCancel.Text = "Cancel";
      this.bCancel.Click += new System.EventHandler(this.bCancel_Click);
      // 
      // toolbar
      // 
      this.toolbar.BackColor = System.Drawing.SystemColors.ControlLight;
      this.toolbar.BoundsSpacing = 2;
      this.toolbar.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
      this.toolbar.ItemSpacing = 10;
      this.toolbar.Location = new System.Drawing.Point(0, 0);
      this.toolbar.MarginBottom = 5;
      this.toolbar.MarginLeft = 10;
      this.toolbar.MarginRight = 10;
      this.toolbar.MarginTop = 5;
      this.toolbar.Name = "toolbar";
      this.toolbar.Size = new System.Drawing.Size(636, 56);
      this.toolbar.TabIndex = 4;
      this.toolbar.TabStop = false;
      // 
      // mpForms
      // 
      this.mpForms.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
        | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
      this.mpForms.Location = new System.Drawing.Point(4, 60);
      this.mpForms.Name = "mpForms";
      this.mpForms.Size = new System.Drawing.Size(628, 364);
      this.mpForms.TabIndex = 1;
      this.mpForms.Visible = false;
      // 
      // hDivider
      // 
      this.hDivider.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
        | System.Windows.Forms.AnchorStyles.Right)));
      this.hDivider.Location = new System.Drawing.Point(0, 56);
      this.hDivider.Name = "hDivider";
      this.hDivider.Size = new System.Drawing.Size(636, 3);
      this.hDivider.TabIndex = 6;
      // 
      // ConfigForm
      // 
      this.AcceptButton = this.bOk;
      this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
      this.BackColor = System.Drawing.SystemColors.Control;
      this.CancelButton = this.bCancel;
      this.ClientSize = new System.Drawing.Size(634, 464);
      this.Controls.Add(this.hDivider);
      this.Controls.Add(this.mpForms);
      this.Controls.Add(this.toolbar);
      this.Controls.Add(this.bCancel);
      this.Controls.Add(this.bOk);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ConfigForm";
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "Configuration";
      this.Load += new System.EventHandler(this.onLoad);
      this.Closed += new System.EventHandler(this.onClosed);
      this.Activated += new System.EventHandler(this.onActivated);
      this.ResumeLayout(false);

    }

#endregion

    private void bCancel_Click(object sender, EventArgs evnt) { Close(); }
    /// <summary>
    /// The dialog stays open when Save reports a failure, so the user can correct the tab it
    /// switched to.
    /// </summary>
    private void bOk_Click(object sender, EventArgs evnt) { if (Save()) Close(); }
    
    /// <summary>
    /// Every visited tab is validated before any is saved, so a validation error leaves all
    /// settings untouched. A later save error still leaves earlier tabs saved. The first exception
    /// in any pass clears the busy state, shows the failing tab with its message, and returns
    /// false.
    /// </summary>
    public bool Save() {
      WinUtil.SetBusy(this, true);
      try {      
        // validate
        // on validate-exception we abort with warning
        foreach (ConfigTab form in tForms) {
          if (selectedFormsList.Contains(form)) {          
            try {
              form.CfgValidate();
            } catch (Exception exc) {      
              WinUtil.SetBusy(this, false);
              handleCfgException(form, exc);
              return false;
            }
          }
        }        
        // save data
        // on save-exception we abort with warning
        foreach (ConfigTab form in tForms) {
          if (selectedFormsList.Contains(form)) {          
            try {
              form.CfgSave();
            } catch (Exception exc) {
              WinUtil.SetBusy(this, false);
              handleCfgException(form, exc);
              return false;
            }
          }
        }
        // run finished-step
        // on finished-exception we abort with warning
        foreach (ConfigTab form in tForms) {
          if (selectedFormsList.Contains(form)) {          
            try {
              form.CfgFinished();
            } catch (Exception exc) {
              WinUtil.SetBusy(this, false);
              handleCfgException(form, exc);
              return false;
            }
          }
        }
      } finally {
        WinUtil.SetBusy(this, false);
      }
      return true;    
    }




    /// <summary>
    /// Clearing instance makes the next DoShow build a fresh dialog, with every tab unloaded again.
    /// </summary>
    private void onClosed(object sender, EventArgs e) {
      instance = null;
      this.Dispose(true);      
    }
    
    /// <summary>
    /// Selects the failing tab and focuses the control carried by a ConfigException, both before
    /// and after the message box, so focus lands there once the box closes. With an empty message,
    /// only the tab switch and focus happen.
    /// </summary>
    private void handleCfgException(ConfigTab form, Exception exc) {
      onSelect(form);      
      string msg = exc.Message;         
      Control control = null;
      if (exc is ConfigException) {
        control = ((ConfigException)exc).Control;
      }
      if (control!=null) control.Focus();
      if (StringUtil.IsNotEmpty(msg)) {
        MessageBox.Show(this, msg, res["message.error"], MessageBoxButtons.OK, MessageBoxIcon.Information); 
      }
      if (control!=null) control.Focus();
    }
    
    #region "Select Cfg-Tab"
    // select structure
    private void onSelect(ConfigTab tab) {
      // Selecting null, or the tab already shown, does nothing.
      if (tab==null || tab==selectedForm) return;     
      if (selectedForm!=null) {
        try {
          // CfgSwitch lets the current tab refuse to be left. If it throws, the switch is
          // abandoned and the current tab stays visible.
          selectedForm.CfgSwitch();
        } catch (Exception exc) {
          AppLog.Log(exc);
          handleCfgException(selectedForm, exc);
          return;
        }         
      }      
      try {
        // The new tab takes the bounds of the invisible mpForms panel, which only serves as a
        // layout template.
        WinUtil.SetBounds(tab, mpForms.Left, mpForms.Top, mpForms.Width, mpForms.Height);
        tab.Visible = true;
        XToolbarItem tbi;
        if (selectedForm!=null) {
          selectedForm.Visible = false;
          tbi = (XToolbarItem)tbItems[selectedForm];
          if (tbi!=null) { tbi.Checked = false; toolbar.Invalidate(); }
        }
        selectedForm = tab;
        tbi = (XToolbarItem)tbItems[tab];
        if (tbi!=null) { tbi.Checked = true; toolbar.Invalidate(); }        
      } catch (Exception exc) { AppLog.Log(exc); }
      try {
        // CfgLoad runs once per tab for the dialog's lifetime, so edits survive switching away and
        // back. Later visits only call CfgSelected.
        if (!selectedFormsList.Contains(tab)) {
          tab.CfgLoad();
          selectedFormsList.Add(tab);          
        }
        tab.CfgSelected();
      } catch (Exception exc) { AppLog.Log(exc); handleCfgException(tab, exc); }
    }

    // event, occurs on form activation
    private void onActivated(object sender, EventArgs e) {
      // Each reactivation calls CfgSelected again, giving the visible tab a chance to refresh.
      if (selectedForm!=null) {
        try {
          selectedForm.CfgSelected(); 
        } catch (Exception exc) { AppLog.Log(exc); handleCfgException(selectedForm, exc); }
      }            
    }
    
    /// <summary>
    /// Some targets also pass the target to the tab through SetConfigTarget before selecting it.
    /// DownloadPath opens the watch tab. A target not listed here changes nothing, so a newly
    /// created dialog is shown with no tab selected.
    /// </summary>
    private void selectTab(ConfigTarget target) {    
      if (target==ConfigTarget.ConfigServerSample || target==ConfigTarget.ConfigServerList) {
        tServer.SetConfigTarget(target);
        onSelect(tServer);
      } else if (target==ConfigTarget.DownloadPath) {
        onSelect(tWatch);
      } else if (target==ConfigTarget.DisplayOptions) {
        tChat.SetConfigTarget(target);
        onSelect(tChat);      
      } else if (target==ConfigTarget.TransferList) {
        onSelect(tDownload);      
      } else if (target==ConfigTarget.ShowDownloadList) {
        tDownload.SetConfigTarget(target);
        onSelect(tDownload);
      } else if (target==ConfigTarget.ChatOptions) {
        onSelect(tChat);
      } else if (target==ConfigTarget.ApplicationOptions) {
        onSelect(tApplication);
      }
    }
        
    
    #endregion

    #region Shared
    
    // shows config-dialog
    public static void DoShow(ConfigTarget target) {
      DoShow(target, null, null);      
    }
    /// <summary>
    /// Restores an existing dialog from the minimized state and brings it forward, or creates one
    /// and selects the tab before Show. For ConfigServerList, the credentials go to the server tab,
    /// the main window is raised and the dialog is then forced to the foreground. Errors are only
    /// logged.
    /// </summary>
    public static void DoShow(ConfigTarget target, string user, string password) {
      try {
        ConfigForm wnd;
        if (instance!=null && !instance.IsDisposed) {
          instance.WindowState = FormWindowState.Normal; // get out of minimized state 
          instance.BringToFront();          
          instance.selectTab(target);
          wnd = instance;
        } else {          
          wnd = new ConfigForm();          
          wnd.selectTab(target);
          wnd.Show();          
        }
        if (target==ConfigTarget.ConfigServerList) {
          wnd.tServer.ConfigAccount(user, password);
          WinUtil.BringToFront(WinUtil.MainWindow.GetForm());
          WinUtil.SetForegroundWindow(wnd.Handle);
        }
      } catch (Exception exc) { AppLog.Log(exc); }
    }
    
    public static void SendToBackground() {
      ConfigForm wnd = instance;
      // Does nothing when no dialog is open or it has been disposed.
      if (wnd!=null && !wnd.IsDisposed) wnd.SendToBack();
    }


    #endregion
    
    
    private void fixControls() {
      // The Graphics object is only needed for button measuring and is released by the using
      // block.
      using (Graphics g = this.CreateGraphics()) {       
        WinUtil.FixOKCancel(this, bOk, bCancel);
        WinUtil.FixButtons(g, new Button[] { bOk, bCancel });
      }      
    }
    
    private void onLoad(object sender, System.EventArgs e) { fixControls(); }
    
    #region "Instance members"    
    
    private ConfigTab[] tForms;
    /// <summary>
    /// Tabs loaded at least once. This set is what Save iterates over.
    /// </summary>
    private NntpApp.util.Set<ConfigTab> selectedFormsList = new NntpApp.util.Set<ConfigTab>();      
    
    private NntpApp.util.Map<ConfigTab, NntpApp.controls.XToolbarItem> tbItems = new NntpApp.util.Map<ConfigTab, NntpApp.controls.XToolbarItem>();
    
    /// <summary>
    /// The visible tab, or null before the first successful onSelect.
    /// </summary>
    private ConfigTab selectedForm = null;
    
    private System.Windows.Forms.Button bOk;
    private System.Windows.Forms.Button bCancel;
    private NntpApp.controls.XToolbar toolbar;
    /// <summary>
    /// Never shown. Only its position and size are read by onSelect.
    /// </summary>
    private System.Windows.Forms.Panel mpForms;
    private NntpApp.controls.HDividerControl2 hDivider;
  
    /// Required designer variable.
    private System.ComponentModel.Container components = null;           

    /// <summary>
    /// Runs before InitializeComponent and resets the selection and designer container to null.
    /// </summary>
    private void initInstanceVars() {
      selectedForm = null;
      components = null;
    }    
    
    #endregion
  }
}
