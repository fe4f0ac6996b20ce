namespace ZalraDor.forms
{
  using System;
  using System.Collections.Generic;

  using System.ComponentModel;
  using System.Drawing;
  using System.Windows.Forms;
  using System.IO;

  using NntpApp.controls;
  using NntpApp.forms;
  using NntpApp.nntp;
  using NntpApp.nntp.update;
  using NntpApp.tracking;
  using NntpApp.update;
  using NntpApp.util;

  using ZalraDor;
  using ZalraDor.nntp;
  using NntpApp.nntp.server;

  public class ZalraDorForm : MainWindow, IMessageFilter
  {
    public static ZalraDorForm Instance = null;

    private Splashscreen m_Splashscreen = null;
    public System.Threading.ManualResetEvent startPhaseFinished = new System.Threading.ManualResetEvent(false);

    public ZalraDorMainMenu mainMenu;
    private System.ComponentModel.IContainer components;
    private StatusBarPanel statusbarInfo;
    public OpenFileDialog openNZBFile;
    public NntpApp.controls.XTabControl tabControl;
    public System.Windows.Forms.Panel contentPanel;
    public System.Windows.Forms.SaveFileDialog saveNzb;
    public System.Windows.Forms.SaveFileDialog savePlaylist;
    private System.Windows.Forms.ContextMenu trayContextMenu;
    private System.Windows.Forms.MenuItem trayContextMenuOpen;
    private System.Windows.Forms.MenuItem trayContextMenuPause;
    private System.Windows.Forms.MenuItem trayContextMenuLowBandwidth;
    private System.Windows.Forms.MenuItem trayContextMenuExit;
    public System.Windows.Forms.NotifyIcon trayIcon;
    private System.Windows.Forms.ContextMenu toggleContextMenu;
    private System.Windows.Forms.MenuItem toggleContextMenuItemOpen;
    private System.Windows.Forms.MenuItem toggleContextMenuItemStandardSpeed;
    private System.Windows.Forms.MenuItem toggleContextMenuItemLowBandwidths;
    private System.Windows.Forms.MenuItem toggleContextMenuItemExit;
    private System.Windows.Forms.MenuItem menuItem1;
    private ZalraDorDisclaimerFrame frmDisclaimer1;
    private NntpApp.controls.HDividerControl2 hDividerControl2_1;
    private ZalradorToolbar pbToolbar;
    private NntpApp.controls.HDividerControl2 hDividerControl2_2;
    private DownloadModePanel downloadModePanel2;
    private NntpApp.controls.HDividerControl2 hDividerControl2_3;

    #region WINDOWS Constants
    private const int WM_QUERYENDSESSION = 17;
    private const int WM_ENDSESSION = 22;
    private const int WM_KEYDOWN = 256;
    private const int WM_SysKEYDOWN = 260;
    #endregion

    private bool mouseXButtonChanged = false;

    public ZalraDorForm()
    {
      ZalraDorForm.Instance = this;
      WinUtil.MainWindow = this;

      InitializeComponent();

      TrackingManager.Instance.SetLocalizedTrackingResourceForControl(this, resources);
      TrackingManager.Instance.SetLocalizedTrackingResourceForControl(tabControl, resources);

      mainMenu.Init();

      System.Drawing.Icon icon = this.GetIcon();
      if (icon != null)
      {
        this.Icon = icon;
      }

      try
      {
        if (this.DesignMode)
        {
          // In design mode only the designer-built state is kept, and the runtime setup below is
          // skipped.
          return;
        }

        // set main title
        SetWindowTitle();

        // init tabcontrol
        this.tabControl.SetContentArea(contentPanel);

        // Windows specific actions
        AppCommandsWindowsZalraDor.Init();

        // size
        if (AppConfig.Instance.GetWindowMaximized())
        {
          this.WindowState = FormWindowState.Maximized;
        }
        else
        {
          this.WindowState = FormWindowState.Normal;
        }
        // The saved size is first raised to at least 1024x800 and then capped by the primary
        // screen's working area, so the screen limit wins. Example: a saved 900x600 becomes
        // 1024x800, and on a 1366x728 working area the height ends at 728.
        if (this.WindowState != FormWindowState.Maximized)
        {
          int width = AppConfig.Instance.GetInt("windows.width", this.Width);
          int height = AppConfig.Instance.GetInt("windows.height", this.Height);

          // set hardcoded minimal window size
          width = Math.Max(width, 1024);
          height = Math.Max(height, 800);

          // no bigger than screenspace
          width = Math.Min(width, Screen.PrimaryScreen.WorkingArea.Width);
          height = Math.Min(height, Screen.PrimaryScreen.WorkingArea.Height);
          this.Width = width;
          this.Height = height;
          this.CenterToScreen();
        }

        // register signal handlers        
        // In Windows, to listen to IMessageFilter we need Application.AddMessageFilter Call 
        Application.AddMessageFilter(this);

        this.openNZBFile.Filter = this.resources["FilterNZBFilesCombo"];
        this.saveNzb.Filter = this.resources["FilterNZBFiles"];
        this.savePlaylist.Filter = this.resources["FilterPlaylists"];

        WinUtil.Translate(resources, trayContextMenuOpen, "ShowFormText");
        WinUtil.Translate(resources, trayContextMenuPause, "PauseText");
        WinUtil.Translate(resources, trayContextMenuLowBandwidth, "LowBandwidthText");
        WinUtil.Translate(resources, trayContextMenuExit, "ExitText");

        // Toogle context menu items
        this.toggleContextMenuItemOpen.Text = this.resources["ShowFormTextToggle", resources.AppName];
        this.toggleContextMenuItemStandardSpeed.Text = this.resources["StandardSpeedToggle"];
        this.toggleContextMenuItemLowBandwidths.Text = this.resources["LowBandwidthToggle"];
        this.toggleContextMenuItemExit.Text = this.resources["ExitToggle", resources.AppName];

        // set trayIcon.Icon
        this.trayIcon.Icon = WinUtil.MainWindow.GetIcon();
        this.trayIcon.Text = Partner.Instance.GetAppName();
        // The size is recorded after it was restored and clamped above.
        oldWindowSize = this.Size;
        
        // Colors
        WinUtil.InitColors(this);
      }
      catch (Exception e)
      {
        AppLog.Log("ZalraDorForm.ctor", e);
      }
    }

    public override NotifyIcon TrayIcon
    {
      get
      {
        return this.trayIcon;
      }
    }
    private Icon GetIcon()
    {
      string iconName = Partner.Instance.GetIcon(); 
      if (iconName != null)
      {
        try
        {
          byte[] iconData = ResourceData.Instance.GetData(iconName);
          if (iconData != null && iconData.Length > 0)
          {
            // A missing, empty or unreadable icon yields null, and the caller then keeps the
            // current icon.
            return new Icon(new MemoryStream(iconData));
          }
        }
        catch
        {
          // ignored
        }

      }
      return null;
    }

    public override XTabControl GetTabControl()
    {
      return this.tabControl;
    }

    public void SetWindowTitle()
    {
      this.SetWindowTitle(-1);
    }

    public override void SetWindowTitle(int percent)
    {
      try
      {
        string dockTitle = Partner.Instance.GetWindowTitle();

        if (StringUtil.IsEmpty(dockTitle))
        {
          // This fallback is used when the partner title is empty; {0} receives the version
          // string.
          dockTitle = "{0} 1.x";
        }

        // A percent below zero adds no prefix. Example: 42 gives "42%-" followed by the formatted
        // title.
        this.Text = (percent < 0 ? "" : percent + "%-") + string.Format(dockTitle, Partner.Instance.GetVersion());
      }
      catch (Exception e)
      {
        AppLog.Log(e);
      }
    }


    private void ShowSplashscreen()
    {
      try
      {
        if (NntpApp.nntp.ZalraDorConfig.GetShowSplashscreen() && PlatformSpecific.Instance.IsGUI)
        {
          m_Splashscreen = new Splashscreen();
          m_Splashscreen.Show();
          m_Splashscreen.Refresh();
          m_Splashscreen.Closed += new System.EventHandler(this.frm_SplashscreenClosed);
        }
      }
      catch (Exception e)
      {
        AppLog.Log(e);
      }
    }

    /// <summary>
    /// Tabs are matched by reference to their content control. The dispose flag is applied only
    /// when a new tab is created; an existing tab keeps its own setting.
    /// </summary>
    public XTabControl.Tab SelectTabOrCreate(System.Windows.Forms.Control tab, string name, string title, bool dispose)
    {
      foreach (XTabControl.Tab t in this.tabControl.Tabs)
      {
        if (t.Content == tab)
        {
          this.tabControl.SelectTab(t);
          return t;
        }
      }
      XTabControl.Tab newTab = this.tabControl.AddTabAndSelect(name, title, tab);
      newTab.Dispose = dispose;
      return newTab;
    }

    public void SetTabTitle(System.Windows.Forms.Control tab, string title)
    {
      foreach (XTabControl.Tab t in this.tabControl.Tabs)
      {
        if (t.Content == tab)
        {
          t.Text = title;
          this.tabControl.Invalidate();
          return;
        }
      }
    }

    public void SetTabIcon(System.Windows.Forms.Control tab, Image icon)
    {
      foreach (XTabControl.Tab t in this.tabControl.Tabs)
      {
        if (t.Content == tab)
        {
          t.Image = icon;
          this.tabControl.Invalidate();
          return;
        }
      }
    }

    /// <summary>
    /// This selects the first tab whose content is of the type or derives from it, and returns
    /// false when there is none.
    /// </summary>
    public bool SelectTab(System.Type type)
    {
      foreach (XTabControl.Tab tab in this.tabControl.Tabs)
      {
        if (type.IsInstanceOfType(tab.Content))
        {
          this.tabControl.SelectTab(tab);
          return true;
        }
      }
      return false;
    }

    public bool IsTabOfType(System.Type type)
    {
      foreach (XTabControl.Tab tab in this.tabControl.Tabs)
      {
        if (type.IsInstanceOfType(tab.Content))
        {
          return true;
        }
      }
      return false;
    }

    public bool IsChatTabSelected()
    {
      XTabControl.Tab selectedTab = this.tabControl.SelectedTab;
      return selectedTab != null && selectedTab.Content is NntpApp.nntp.chat.ChatTab;
    }

    public void CloseTab(System.Windows.Forms.Control tab)
    {
      foreach (XTabControl.Tab t in this.tabControl.Tabs)
      {
        if (t.Content == tab)
        {
          this.tabControl.CloseTab(t);
          return;
        }
      }
    }

    /// <summary>
    /// Clean up any resources being used.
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

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ZalraDorForm));
      this.openNZBFile = new System.Windows.Forms.OpenFileDialog();
      this.contentPanel = new System.Windows.Forms.Panel();
      this.saveNzb = new System.Windows.Forms.SaveFileDialog();
      this.savePlaylist = new System.Windows.Forms.SaveFileDialog();
      this.trayContextMenu = new System.Windows.Forms.ContextMenu();
      this.trayContextMenuOpen = new System.Windows.Forms.MenuItem();
      this.trayContextMenuPause = new System.Windows.Forms.MenuItem();
      this.trayContextMenuLowBandwidth = new System.Windows.Forms.MenuItem();
      this.trayContextMenuExit = new System.Windows.Forms.MenuItem();
      this.trayIcon = new System.Windows.Forms.NotifyIcon(this.components);
      this.toggleContextMenu = new System.Windows.Forms.ContextMenu();
      this.toggleContextMenuItemOpen = new System.Windows.Forms.MenuItem();
      this.toggleContextMenuItemStandardSpeed = new System.Windows.Forms.MenuItem();
      this.toggleContextMenuItemLowBandwidths = new System.Windows.Forms.MenuItem();
      this.menuItem1 = new System.Windows.Forms.MenuItem();
      this.toggleContextMenuItemExit = new System.Windows.Forms.MenuItem();
      this.hDividerControl2_3 = new NntpApp.controls.HDividerControl2();
      this.downloadModePanel2 = new ZalraDor.forms.DownloadModePanel();
      this.hDividerControl2_2 = new NntpApp.controls.HDividerControl2();
      this.hDividerControl2_1 = new NntpApp.controls.HDividerControl2();
      this.frmDisclaimer1 = new NntpApp.forms.ZalraDorDisclaimerFrame();
      this.tabControl = new NntpApp.controls.XTabControl();
      this.statusbarInfo = new StatusBarPanel();
      this.pbToolbar = new ZalraDor.forms.ZalradorToolbar();
      this.mainMenu = new ZalraDor.forms.ZalraDorMainMenu();
      this.SuspendLayout();
      // 
      // openNZBFile
      // 
      this.openNZBFile.Filter = "Nzb files (*.nzb)|*.nzb|All files (*.*)|*.*";
      this.openNZBFile.Multiselect = true;
      this.openNZBFile.RestoreDirectory = true;
      // 
      // contentPanel
      // 
      this.contentPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.contentPanel.Location = new System.Drawing.Point(0, 188);
      this.contentPanel.Name = "contentPanel";
      this.contentPanel.Size = new System.Drawing.Size(896, 290);
      this.contentPanel.TabIndex = 14;
      // 
      // saveNzb
      // 
      this.saveNzb.Filter = "Nzb files (*.nzb)|*.nzb";
      this.saveNzb.RestoreDirectory = true;
      // 
      // savePlaylist
      // 
      this.savePlaylist.Filter = "M3u files (*.m3u)|*.m3u";
      this.savePlaylist.RestoreDirectory = true;
      // 
      // trayContextMenu
      // 
      this.trayContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.trayContextMenuOpen,
            this.trayContextMenuPause,
            this.trayContextMenuLowBandwidth,
            this.trayContextMenuExit});
      // 
      // trayContextMenuOpen
      // 
      this.trayContextMenuOpen.Index = 0;
      this.trayContextMenuOpen.Text = "";
      // 
      // trayContextMenuPause
      // 
      this.trayContextMenuPause.Index = 1;
      this.trayContextMenuPause.Text = "";
      // 
      // trayContextMenuLowBandwidth
      // 
      this.trayContextMenuLowBandwidth.Index = 2;
      this.trayContextMenuLowBandwidth.Text = "";
      // 
      // trayContextMenuExit
      // 
      this.trayContextMenuExit.Index = 3;
      this.trayContextMenuExit.Text = "";
      // 
      // trayIcon
      // 
      this.trayIcon.ContextMenu = this.toggleContextMenu;
      this.trayIcon.Text = "notifyIcon1";
      this.trayIcon.MouseDown += new System.Windows.Forms.MouseEventHandler(this.trayIcon_MouseDown);
      // 
      // toggleContextMenu
      // 
      this.toggleContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.toggleContextMenuItemOpen,
            this.toggleContextMenuItemStandardSpeed,
            this.toggleContextMenuItemLowBandwidths,
            this.menuItem1,
            this.toggleContextMenuItemExit});
      this.toggleContextMenu.Popup += new System.EventHandler(this.trayContextMenu_Popup);
      // 
      // toggleContextMenuItemOpen
      // 
      this.toggleContextMenuItemOpen.Index = 0;
      this.toggleContextMenuItemOpen.Text = "Open ";
      this.toggleContextMenuItemOpen.Click += new System.EventHandler(this.toggleContextMenuItemOpen_Click);
      // 
      // toggleContextMenuItemStandardSpeed
      // 
      this.toggleContextMenuItemStandardSpeed.Index = 1;
      this.toggleContextMenuItemStandardSpeed.Text = "Set standard speed";
      this.toggleContextMenuItemStandardSpeed.Click += new System.EventHandler(this.toggleContextMenuItemStandardSpeed_Click);
      // 
      // toggleContextMenuItemLowBandwidths
      // 
      this.toggleContextMenuItemLowBandwidths.Index = 2;
      this.toggleContextMenuItemLowBandwidths.Text = "Toggle low speed";
      this.toggleContextMenuItemLowBandwidths.Click += new System.EventHandler(this.toggleContextMenuItemLowBandwidths_Click);
      // 
      // menuItem1
      // 
      this.menuItem1.Index = 3;
      this.menuItem1.Text = "-";
      // 
      // toggleContextMenuItemExit
      // 
      this.toggleContextMenuItemExit.Index = 4;
      this.toggleContextMenuItemExit.Text = "Exit";
      this.toggleContextMenuItemExit.Click += new System.EventHandler(this.menuItem7_Click);
      // 
      // hDividerControl2_3
      // 
      this.hDividerControl2_3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.hDividerControl2_3.Location = new System.Drawing.Point(684, 71);
      this.hDividerControl2_3.Name = "hDividerControl2_3";
      this.hDividerControl2_3.Size = new System.Drawing.Size(3, 56);
      this.hDividerControl2_3.TabIndex = 21;
      // 
      // downloadModePanel2
      // 
      this.downloadModePanel2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.downloadModePanel2.Location = new System.Drawing.Point(690, 68);
      this.downloadModePanel2.Name = "downloadModePanel2";
      this.downloadModePanel2.Size = new System.Drawing.Size(200, 58);
      this.downloadModePanel2.TabIndex = 20;
      // 
      // hDividerControl2_2
      // 
      this.hDividerControl2_2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.hDividerControl2_2.Location = new System.Drawing.Point(8, 136);
      this.hDividerControl2_2.Name = "hDividerControl2_2";
      this.hDividerControl2_2.Size = new System.Drawing.Size(808, 2);
      this.hDividerControl2_2.TabIndex = 19;
      // 
      // hDividerControl2_1
      // 
      this.hDividerControl2_1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.hDividerControl2_1.Location = new System.Drawing.Point(4, 44);
      this.hDividerControl2_1.Name = "hDividerControl2_1";
      this.hDividerControl2_1.Size = new System.Drawing.Size(808, 2);
      this.hDividerControl2_1.TabIndex = 18;
      // 
      // frmDisclaimer1
      // 
      this.frmDisclaimer1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.frmDisclaimer1.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(236)), ((System.Byte)(233)), ((System.Byte)(216)));
      this.frmDisclaimer1.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
      this.frmDisclaimer1.Location = new System.Drawing.Point(0, 556);
      this.frmDisclaimer1.Name = "frmDisclaimer1";
      this.frmDisclaimer1.Size = new System.Drawing.Size(896, 48);
      this.frmDisclaimer1.TabIndex = 17;
      this.frmDisclaimer1.FrameSizeChanged += new NntpApp.forms.ZalraDorDisclaimerFrame.SizeChangedHandler(this.frm_sizeChanged);
      // 
      // tabControl
      // 
      this.tabControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.tabControl.BackColor = System.Drawing.SystemColors.Control;

      this.tabControl.Location = new System.Drawing.Point(0, 144);
      this.tabControl.Name = "tabControl";
      this.tabControl.Size = new System.Drawing.Size(896, 29);

      this.tabControl.TabIndex = 12;
      // 
      // statusbarInfo
      // 
      this.statusbarInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.statusbarInfo.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(233)))), ((int)(((byte)(216)))));
      this.statusbarInfo.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
      this.statusbarInfo.Location = new System.Drawing.Point(0, 609);
      this.statusbarInfo.Name = "statusbarInfo";
      this.statusbarInfo.Size = new System.Drawing.Size(896, 18);
      this.statusbarInfo.TabIndex = 11;
      // 
      // pbToolbar
      // 
      this.pbToolbar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.pbToolbar.Location = new System.Drawing.Point(0, 68);
      this.pbToolbar.Name = "pbToolbar";
      this.pbToolbar.Size = new System.Drawing.Size(676, 58);
      this.pbToolbar.TabIndex = 16;
      // 
      // mainMenu
      // 
      this.mainMenu.BackColor = System.Drawing.Color.White;
      this.mainMenu.Location = new System.Drawing.Point(0, 0);
      this.mainMenu.Name = "mainMenu";
      this.mainMenu.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
      this.mainMenu.Size = new System.Drawing.Size(896, 24);
      this.mainMenu.TabIndex = 22;
      // 
      // ZalraDorForm
      // 
      this.AllowDrop = true;
      this.BackColor = System.Drawing.SystemColors.Control;
      this.ClientSize = new System.Drawing.Size(896, 626);
      this.Controls.Add(this.contentPanel);
      this.Controls.Add(this.hDividerControl2_3);
      this.Controls.Add(this.downloadModePanel2);
      this.Controls.Add(this.hDividerControl2_2);
      this.Controls.Add(this.hDividerControl2_1);
      this.Controls.Add(this.tabControl);
      this.Controls.Add(this.statusbarInfo);
      this.Controls.Add(this.pbToolbar);
      this.Controls.Add(this.mainMenu);
      this.Controls.Add(this.frmDisclaimer1);
      this.MainMenuStrip = this.mainMenu;
      this.Name = "ZalraDorForm";
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
      this.Text = "mainform";
      this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
      this.Load += new System.EventHandler(this.OnLoad);
      this.Closed += new System.EventHandler(this.ZalraDorForm_OnClosed);
      this.DragDrop += new System.Windows.Forms.DragEventHandler(this.WinMain_DragDrop);
      this.Closing += new System.ComponentModel.CancelEventHandler(this.ZalraDorForm_Closing);
      this.DragEnter += new System.Windows.Forms.DragEventHandler(this.WinMain_DragEnter);
      this.MinimumSize = new System.Drawing.Size(850, 500);

      this.ResumeLayout(false);
      this.PerformLayout();
    }
    #endregion

    #region Forms handlers

    private void ZalraDorForm_OnClosed(System.Object sender, System.EventArgs e)
    {
      if (this.DesignMode)
      {
        return;
      }
      this.Dispose();
    }

    private void OnLoad(object sender, System.EventArgs e)
    {
      AppLog.Log("ZalraDorForm.OnLoad");

      if (this.DesignMode)
      {
        return;
      }

      this.Invalidate();
      ShowSplashscreen();
      
      bool queuedCommands = false;

      try
      {
        InitMainLayout();

        AppCommandsWindowsZalraDor.Instance.OpenGroupListTab();

        if ( NntpApp.util.PlatformSpecific.Instance.IsWindowsGUI || NntpApp.util.PlatformSpecific.Instance.IsMacGUI )
        {
          UpdateCheck.Instance.Run(UpdateCheckMode.Silent);
        }

        // Check Watched Groups
        NntpApp.nntp.watch.WatchCheckThread.Instance.Init();

        SetWindowTitle();

        // The queue flag is read before RunCommands, so it reflects whether commands were pending
        // at start. If commands were queued, the account wizard check below is skipped.
        queuedCommands = ZalraDorController.Instance.HasQueuedCommands;
        ZalraDorController.Instance.RunCommands();

        AppEvents.PartnerInfoChanged += new PartnerInfoChangedHandler(this.OnPartnerInfoChanged);
        AppEvents.AccountChanged += new AccountChangedHandler(AccountChanged);

        // Setting TopMost to true and back to false pushes the window in front of other
        // applications once, without keeping it on top afterwards.
        this.TopMost = true;
        WinUtil.BringToFront(this);
        this.TopMost = false;

        AppLog.Trace("Ctor.OnLoad", "queuePresent=" + queuedCommands);

        if (!queuedCommands)
        {
          // wizard business
          this.StartDelayedAccountWizardCheck(true, true);
        }

        AccountStatusUpdater.Instance.Start();
      } 
      catch (Exception ex)
      {
        AppLog.Log("MainWindows.OnLoad", ex);
      }
      // This is set even when a step above threw, so resize handling is enabled after every load
      // outside design mode.
      listenWindowResize = true;
    }

    private void DelayedCheckAccountConfigured()
    {
      AppLog.Trace("ZalraDorForm.Load", "DelayedCheckAccountConfigured");

      string iD = "IdleTime";

      ThreadUtil.StartThread(iD, new System.Threading.ThreadStart(IdleTime));
    }

    protected override void InitMainLayout()
    {
      try
      {
        // Windows does obviously not resize dock children after window resize...
#if WXWIDGETS
        WxLayoutControl();
#else
        PerformLayout();
#endif

        int height = 0;

        int disclaimerHeightNew = GetDisclaimerHeight();

        bool disclaimerVisible = false;

        // The layout height is never below 10 pixels, whatever is stored; a stored 0 still lays
        // out at 10.
        disclaimerHeightNew = Math.Max(disclaimerHeightNew, 10);
        height = disclaimerHeightNew;

        disclaimerVisible = true;

        // Fix because Mono or WX will "forget" Disclaimer when resizing...
        if (disclaimerVisible)
        {
          // The minimum height keeps the disclaimer at its configured height when the layout is
          // recalculated.
          frmDisclaimer1.MinimumSize = new Size(-1, disclaimerHeightNew);
#if WXWIDGETS
          frmDisclaimer1.WXSizeMightHaveChanged();
#endif
        }

        frmDisclaimer1.Visible = disclaimerVisible; 
#if !WXWIDGETS
        // Stacked as the wx layout does: the disclaimer right above the status bar, the content
        // down to the disclaimer (the designer's anchors leave a gap and lay it over the status bar).
        frmDisclaimer1.SetBounds(frmDisclaimer1.Left, statusbarInfo.Top - height, frmDisclaimer1.Width, height);
        contentPanel.Height = frmDisclaimer1.Top - contentPanel.Top;
#endif
      }
      catch (Exception e)
      {
        AppLog.Log(e);
      }
    }

    private void WinMain_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
    {
      e.Effect = System.Windows.Forms.DragDropEffects.All;
      return;
    }

    private void WinMain_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
    {
      if (e.Data.GetDataPresent(System.Windows.Forms.DataFormats.FileDrop))
      {
        string[] fileNames = (string[])e.Data.GetData(System.Windows.Forms.DataFormats.FileDrop);
        foreach (string fileName in fileNames)
        {
          // Only dropped files with the Newzbin extension are imported; any other file is ignored.
          if (FileNameUtil.IsExtension(fileName, NntpApp.nntp.newzbin.NewzbinFile.NzbExtension))
          {
            NntpApp.nntp.AppCommandsWindows.Instance.ImportNewzbinFile(fileName);
          }
        }
      }
      else
      {
        string data = (string) e.Data.GetData(typeof(string));
        // A dropped string is opened as a link only if it starts with the link tag and also passes
        // validation.
        if (data != null && data.StartsWith(Link.linkTag))
        {
          if (NntpApp.nntp.Link.IsValidLink(data))
          {
            NntpApp.nntp.AppCommandsWindows.Instance.OpenLink(WinUtil.MainWindow.GetControl(), data, true, null);
          }
        }
        else if (NntpApp.nntp.newzbin.NewzbinImport.IsNewzbinURL(data))
        {
          NntpApp.nntp.newzbin.NewzbinImport.ImportNewzbin(data);
        }
      }
    }

    private void menuItem5_Click(object sender, System.EventArgs e)
    {
      AppCommandsWindows.Instance.CloseCurrentTab();
    }

    private void ZalraDorForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      // The exit question is asked only while CloseConfirmation is set. Tray Exit and session end
      // clear it first.
      if (this.CloseConfirmation)
      {
        if (!ConfirmExitForm())
        {
          e.Cancel = true;
          return;
        }
      }
    }
    #endregion

    #region Window handlers

    private bool ConfirmExitForm()
    {
      if (AppConfig.Instance.GetConfirmExit())
      {
        // "Yes" is the default button, so pressing Enter confirms the exit.
        DialogResult result = MessageBox.Show(this, this.resources["AskExit"], this.resources["ConfirmExit"], MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
        return result == DialogResult.Yes;
      }

      return true;
    }
    #endregion


    private int GetDisclaimerHeight()
    {
      return AppConfig.Instance.GetInt("win.disclaimerHeight", 80);
    }

    /// <summary>
    /// The height is persisted before the layout is rebuilt, because InitMainLayout reads it back
    /// from the configuration.
    /// </summary>
    private void SetDisclaimerHeight(int height)
    {
      AppConfig.Instance.Set("win.disclaimerHeight", height);
      InitMainLayout();
    }

    /// <summary>
    /// Storing 0 collapses the disclaimer to the 10 pixel minimum that InitMainLayout enforces.
    /// </summary>
    private void menuItem14_Click(object sender, System.EventArgs e)
    {
      SetDisclaimerHeight(0);
    }

    #region WINDOWS / WX

    /// <summary>
    /// WndProc 
    /// Windows related: allow the WinOS and WinForms App to shutdown by not canceling Close event if it was initialized by WinOS.
    /// </summary>
    protected override void WndProc(ref System.Windows.Forms.Message m)
    {
      // prepare proper CloseApp initialized By WindowsOS
      if ((m.Msg == WM_QUERYENDSESSION) || (m.Msg == WM_ENDSESSION))
      {
        // Do not cancel Closeeconfirmation
        this.CloseConfirmation = false;
        try
        {
          if (!this.IsDisposed)
          {
            this.Close();
          }
        }
        catch
        {
        }
      }
      // Aditionally, the normal base handler is also invoked
      base.WndProc(ref m);
    }
    #endregion



    #region trayicon

    private void trayContextMenu_Popup(object sender, System.EventArgs e)
    {
      // The standard speed item shows a check mark while downloads are paused.
      this.toggleContextMenuItemStandardSpeed.Checked = AppEvents.IsPaused;
      this.toggleContextMenuItemLowBandwidths.Checked = AppConfig.Instance.GetBool("download.lowbandwidth", false);
    }

    private void toggleContextMenuItemOpen_Click(object sender, System.EventArgs e)
    {
      PlatformSpecificNntpApp.Instance.SetMinimizedToTray(false);
    }

    private void toggleContextMenuItemStandardSpeed_Click(object sender, System.EventArgs e)
    {
      AppEvents.SetPauseDownloads( !AppEvents.IsPaused );
    }

    private void toggleContextMenuItemLowBandwidths_Click(object sender, System.EventArgs e)
    {
      // The new value is the inverse of the check state set when the menu opened. It is saved
      // before the download speed is re-initialised.
      AppConfig.Instance.SetBool("download.lowbandwidth", !this.toggleContextMenuItemLowBandwidths.Checked);
      AppConfig.Instance.Save();
      AppConfig.Instance.InitDownloadSpeed();
    }
    
    private void menuItem7_Click(object sender, System.EventArgs e)
    {
      // Exit from the tray closes without the confirmation dialog.
      this.CloseConfirmation = false;
      Close();
    }
    

    #region custom context menu in tray
    private void trayIcon_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Left)
      {
        PlatformSpecificNntpApp.Instance.SetMinimizedToTray(false);
      }
    }
    #endregion




    #endregion trayicon


    #region IMessageFilter Members

    // Transfer from old WM_MOUSEMOVE, WM_MBUTTONDOWN to this: see method PrefilterMessage
    private void CheckMouseXButtons()
    {
      try
      {
        // Check XButton Press
        MouseButtons buttons = Control.MouseButtons;
        bool xButton1Pressed = (buttons & MouseButtons.XButton1) != MouseButtons.None;
        bool xButton2Pressed = (buttons & MouseButtons.XButton2) != MouseButtons.None;

        if (xButton1Pressed || xButton2Pressed)
        {
          // PreFilterMessage calls this for every message, so the flag makes a held X button
          // notify the tab only once per press. The flag is reset once both X buttons are
          // released.
          if (!mouseXButtonChanged)
          {
            // set flag to avoid loops
            mouseXButtonChanged = true;

            // send event to current tabbed page (if listsner exists)
            XTabControl.Tab tab = this.tabControl.SelectedTab;
            if (tab != null && tab.Content is MouseXButtonListener)
            {
              ((MouseXButtonListener)tab.Content).OnMouseXButton(xButton1Pressed, xButton2Pressed);
            }
          }
        }
        else
        {
          // XButton is not pressed, reset flag
          mouseXButtonChanged = false;
        }
      }
      catch (Exception e)
      {
        AppLog.Log(e);
      }
    }


    /// <summary>
    /// Returning true consumes the key so no control receives it. Ctrl and Alt are tested
    /// separately, so Ctrl+Alt+T matches Ctrl+T first and opens search. Ctrl+W and Alt+W both close
    /// the current tab.
    /// </summary>
    public bool PreFilterMessage(ref Message m)
    {
      CheckMouseXButtons();

      if (m.Msg == WM_KEYDOWN || m.Msg == WM_SysKEYDOWN)
      {
        // For key-down messages, WParam holds the virtual key code, which maps directly onto the
        // Keys values.
        Keys keyCode = (Keys) ((int) m.WParam);

        // new-win-styled ddwn hotkeys

        if ((ModifierKeys & Keys.Control) != 0)
        {
          if (keyCode == Keys.W)
          {
            NntpApp.nntp.AppCommandsWindows.Instance.CloseCurrentTab();
            
            return true;
          }
          else if (keyCode == Keys.T)
          {
            NntpApp.nntp.AppCommandsWindows.Instance.OpenSearchTab();
            return true;
          }
        }
        
        if ((ModifierKeys & Keys.Alt) != 0)
        {
          if (keyCode == Keys.S)
          {
            NntpApp.nntp.AppCommandsWindows.Instance.OpenSearchTab();
            
            return true;
          }
          else if (keyCode == Keys.T)
          {
            NntpApp.nntp.AppCommandsWindows.Instance.OpenQueueTab();
            return true;
          }
          else if (keyCode == Keys.F)
          {
            NntpApp.nntp.AppCommandsWindows.Instance.OpenDownloadHistoryTab();
            return true;
          }
          else if (keyCode == Keys.N)
          {
            ZalraDor.nntp.AppCommandsWindowsZalraDor.Instance.OpenGroupListTab();
            return true;
          }
          else if (keyCode == Keys.P)
          {
            AppEvents.SetPauseDownloads( !AppEvents.IsPaused );
            return true;
          }
          else if (keyCode == Keys.W)
          {
            NntpApp.nntp.AppCommandsWindows.Instance.CloseCurrentTab();
            
            return true;
          }
          else if (keyCode == Keys.D)
          {
            NntpApp.nntp.AppCommandsWindows.Instance.OpenAutoDownloadTab();

            return true;
          }
          else if (keyCode == Keys.M)
          {
            PlatformSpecificNntpApp.Instance.SetMinimizedToTray(true);
            
            return true;
          }
          else if (keyCode == Keys.E)
          {
            AppCommandsWindows.Instance.ShowConfigForm();
            return true;
          }
        }

        // F3 is handled regardless of modifier keys.
        if ((keyCode == Keys.F3))
        {
          AppCommandsWindows.Instance.OpenSearchTab();
          return true;
        }
      }

      return false;
    }
    #endregion

    /// <summary>
    /// When happened is true, delta is a change added to the stored height. Otherwise delta is the
    /// new absolute height. Example: with 80 stored, (true, 20) stores 100 and (false, 20) stores
    /// 20.
    /// </summary>
    private void frm_sizeChanged(bool happened, int delta)
    {
      int disclaimerHeightNew = this.GetDisclaimerHeight();
      if (happened)
      {
        disclaimerHeightNew += delta;
      }
      else
      {
        disclaimerHeightNew = delta;
      }
      

      this.SetDisclaimerHeight(disclaimerHeightNew);
    }

    /// <summary>
    /// This runs on the "IdleTime" worker thread. It waits 2 seconds and then marshals the account
    /// check to the UI thread without blocking.
    /// </summary>
    private static void IdleTime()
    {
      System.Threading.Thread.Sleep(TimeSpan.FromSeconds(2));

      ThreadUtilWindows.RunInMainThreadNoWait(new System.Threading.ThreadStart(delegate()
      {
        AppCommandsWindows.Instance.CheckAccountConfigured(true, false);
      }));
    }

    private void OnPartnerInfoChanged()
    {
      // The event may be raised off the UI thread, so the title update is posted to the main
      // thread.
      ThreadUtilWindows.RunInMainThreadNoWait(this, new System.Threading.ThreadStart(SetWindowTitleGUI));
    }

    private void SetWindowTitleGUI()
    {
      SetWindowTitle();
    }

    private void AccountChanged()
    {
      InitMainLayout();
    }

    private void frm_SplashscreenClosed(object sender, System.EventArgs e)
    {
      // This signals waiting threads that the start phase ended when the splash screen closed.
      startPhaseFinished.Set();
    }
  }
}
