/*
 * The application's main window. The constructor builds the designer layout, applies a partner
 * icon and translated texts, and restores a saved window size clamped to the screen. Form1_Load
 * then starts the audio player, splashscreen, group list tab, update check, watch thread and
 * queued commands, and subscribes to application events. Tab helpers find tabs by their content
 * control or its type. Resize events save size and maximized state and can hide the window to the
 * tray, whose menu restores, pauses, toggles download mode or exits. The CloseConfirmation flag
 * decides whether ZalraDorClosing asks before closing, and a message filter turns key presses and
 * mouse X buttons into commands.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.util;
using NntpApp.controls;
using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.nntp.bookmark;
using NntpApp.nntp.chat;
using NntpApp.nntp.newzbin;
using NntpApp.nntp.audio;
using NntpApp.nntp.update;
using NntpApp.nntp.watch;

namespace NntpApp.forms {
	/// <summary>
	/// Also registered in the constructor as an application message filter, so PreFilterMessage
	/// sees messages before the focused control does.
	/// </summary>
	public class ZalraDor : System.Windows.Forms.Form, MainWindow, IMessageFilter {
		/// <summary>
		/// Raw Windows message ids: WndProc reacts to the two session messages, PreFilterMessage to
		/// the two key messages.
		/// </summary>
		private const int WM_QUERYENDSESSION = 17;
		private const int WM_ENDSESSION = 22;
		private const int WM_KEYDOWN = 256;
		private const int WM_SYSKEYDOWN = 260;

		/// <summary>
		/// Set at the very start of the constructor; the audio event handlers read it to check
		/// disposal.
		/// </summary>
		public static ZalraDor Instance = null;
		/// <summary>
		/// When true, ZalraDorClosing asks ConfirmExit first; Exit, the tray Exit item and the
		/// session-end branch of WndProc clear it before closing.
		/// </summary>
		public bool CloseConfirmation = true;
		
		/// <summary>
		/// Starts as the designer icon and is replaced only when loadPartnerIcon returns one; the
		/// tray icon uses it.
		/// </summary>
		public static Icon AppIcon = null;
		
		/// <summary>
		/// Set only when MinimizeToTray actually hides the form, cleared by UndoMinimizeToTray.
		/// </summary>
		private bool isMinimizedToTray = false;
		
		private Splashscreen splashscreen = null;
		/// <summary>
		/// Last non-minimized state seen by ZalraDor_Resize; UndoMinimizeToTray restores it, so a
		/// window maximized before minimizing comes back maximized.
		/// </summary>
		private FormWindowState preMinimizedInTrayState = FormWindowState.Normal;
		private Size preMinimizedInTraySize = new Size();
		/// <summary>
		/// Set at the end of Form1_Load; until then ZalraDor_Resize does not store the window size.
		/// </summary>
		private bool constructorFinished = false;
		private XResource res = null;
		/// <summary>
		/// Wanted visibility of the audio player, changed by audioPlayerStatusChanged;
		/// updateAudioPlayerVisibility makes the control match it.
		/// </summary>
		private bool audioPlayerVisible = false;

		/// <summary>
		/// Starts unsignaled; this class sets it only from the splashscreen's Closed handler, so it
		/// stays unsignaled when no splashscreen is shown.
		/// </summary>
		public ManualResetEvent startPhaseFinished = new ManualResetEvent(false);
		public ZalraDorMainMenu mainMenu;
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private StatusBarPanel statusBarPanel;
		public System.Windows.Forms.OpenFileDialog openNZBFile;
		public NntpApp.controls.XTabControl tabControl;
		public System.Windows.Forms.Panel contentPanel;
		public System.Windows.Forms.SaveFileDialog saveNzb;
		public System.Windows.Forms.SaveFileDialog savePlaylist;
		private System.Windows.Forms.ContextMenu contextMenuTray;
		private System.Windows.Forms.MenuItem menuItemCut;
		private System.Windows.Forms.MenuItem menuItemCopy;
		private System.Windows.Forms.MenuItem menuItemPaste;
		private System.Windows.Forms.MenuItem menuItemDelete;
		public System.Windows.Forms.NotifyIcon trayIcon;
		private System.Windows.Forms.ContextMenu contextMenuTrayIcon;
		private System.Windows.Forms.MenuItem menuItemTrayDisplay;
		private System.Windows.Forms.MenuItem menuItemTrayPause;
		private System.Windows.Forms.MenuItem trayIconDownloadMode;
		private System.Windows.Forms.MenuItem menuItemExit;
		private System.Windows.Forms.MenuItem menuItemTrayDownloadSpeed;
		private NntpApp.controls.HDividerControl2 hDividerToolbar;
		private ZalradorToolbar zalradorToolbar;
		private NntpApp.controls.HDividerControl2 hDividerTabs;
		private DownloadModePanel downloadModePanel;
		private AudioPlayerControl audioPlayer;
		private NntpApp.controls.HDividerControl2 hDividerDownloadMode;

		public ZalraDor() {
			Instance = this;

			WinUtil.MainWindow = this;

			// Required for Windows Form Designer support
			InitializeComponent();

			// AppIcon takes the designer icon first so it is not left null when the partner
			// supplies none.
			AppIcon = this.Icon;

			Icon customIcon = loadPartnerIcon();
			if (customIcon != null) {
				Icon = customIcon;
				AppIcon = customIcon;
			}
	
			// Any exception from here on is logged and construction still completes, with the
			// remaining setup steps skipped.
			try {
				res = new XResource(Res.Key(58380));

				if (DesignMode) {
					return;
				}

				//
				// Setup UI
				//
				SetWindowTitle();

				this.tabControl.SetContentArea(contentPanel);

				AppCommandsWindows.Init();

				// Set Width/Height
				//
				WindowState = AppConfig.Instance.GetWindowMaximized() ? FormWindowState.Maximized : FormWindowState.Normal;
				// Stored sizes have a floor of 1024 by 800 and a ceiling of the primary working
				// area: a stored width of 800 becomes 1024, and 2000 on a 1920-wide working area
				// becomes 1920.
				if (WindowState != FormWindowState.Maximized) {
					int width = Math.Max(AppConfig.Instance.GetInt(Res.Key(58406), this.Width), 1024);
					int height = Math.Max(AppConfig.Instance.GetInt(Res.Key(58444), this.Height), 800);
					width = Math.Min(width, Screen.PrimaryScreen.WorkingArea.Width);
					height = Math.Min(height, Screen.PrimaryScreen.WorkingArea.Height);
					
					this.Width = width;
					this.Height = height;
					
					this.CenterToScreen();
				}

				// This class never removes the filter, so it stays registered after the form
				// closes.
				Application.AddMessageFilter(this);

				// Set Filters
				//
				this.openNZBFile.Filter = res[Res.Key(58484)];
				this.saveNzb.Filter = res[Res.Key(58516)];
				this.savePlaylist.Filter = res[Res.Key(58548)];

				// Menu Compatibility
				//
				WinUtil.Translate(res, menuItemCut, Res.Key(58590));
				WinUtil.Translate(res, menuItemCopy, Res.Key(58606));
				WinUtil.Translate(res, menuItemPaste, Res.Key(58630));
				WinUtil.Translate(res, menuItemDelete, Res.Key(58650));

				// Tray Menu
				//
				menuItemTrayDisplay.Text = res.TranslateAppName(res[Res.Key(58670)], false);
				menuItemTrayPause.Text = res[Res.Key(58694)];
				trayIconDownloadMode.Text = res[Res.Key(58720)];
				menuItemExit.Text = res.TranslateAppName(res[Res.Key(58746)], false);

				trayIcon.Icon = AppIcon;
				this.trayIcon.Text = Partner.Instance.GetAppName();
				
				// Seeds the tray restore size so UndoMinimizeToTray has a value even if no
				// Normal-state resize has happened yet.
				preMinimizedInTraySize = this.Size;

				WinUtil.InitColors(this);
			}
			catch (Exception ex) {
				AppLog.Log(Res.Key(58770), ex);
			}
		}
		
		public Control GetControl() {
			return this;
		}
		public Icon GetIcon() {
			return this.Icon;
		}
		
		public Form GetForm() {
			return this;
		}
		
		public bool CheckContainsFocus() {
			return ContainsFocus;
		}

		/// <summary>
		/// Returns null when the partner names no icon, the data is missing or empty, or building
		/// the Icon throws; errors are swallowed so the built-in icon stays.
		/// </summary>
		private Icon loadPartnerIcon() {
			string iconFile = Partner.Instance.GetIcon();
			if (iconFile != null) {
				try {
					byte[] data = ResourceData.Instance.GetData(iconFile);
					if (data != null && data.Length > 0) {
						return new Icon(new MemoryStream(data));
					}
				}
				catch {}
			}
			return null;
		}
		
		public void SetWindowTitle() {
			SetWindowTitle(-1);
		}

		/// <summary>
		/// A negative percent gives the plain title; 42 gives "42" plus a suffix in front. The
		/// partner title, or a fallback when empty, is a format string with the version as its
		/// argument.
		/// </summary>
		public void SetWindowTitle(int percent) {
			try {
				string title = Partner.Instance.GetWindowTitle();
				if (StringUtil.IsEmpty(title)) {
					title = Res.Key(58782);
				}
				
				Text = (percent < 0 ? "" : percent + Res.Key(58810))
					+ string.Format(title, Partner.Instance.GetVersion());
			}
			catch (Exception ex) {
				AppLog.Log(ex);
			}
		}

		//
		// Splashscreen
		//
		private void initSplashscreen() {
			// The splashscreen is shown only when the config enables it and the platform is a GUI;
			// closing it signals startPhaseFinished.
			try {
				if (ZalraDorConfig.GetShowSplashscreen() && PlatformSpecific.Instance.IsGUI) {
					splashscreen = new Splashscreen();
					splashscreen.Show();
					splashscreen.Refresh();
					
					splashscreen.Closed += delegate(object sender, EventArgs ev) {
						startPhaseFinished.Set();
					};
				}
			}
			catch (Exception ex) {
				AppLog.Log(ex);
			}
		}

		//
		// Tabs
		//
		public XTabControl.Tab SelectTabOrCreate(Control tab, string title, bool dispose) {
			foreach (XTabControl.Tab xtab in tabControl.Tabs) {
				if (xtab.Content == tab) {
					this.tabControl.SelectTab(xtab);
					return xtab;
				}
			}
			
			XTabControl.Tab t = this.tabControl.AddTabAndSelect(title, tab);
			t.Dispose = dispose;
			return t;
		}

		/// <summary>
		/// Does nothing when the control is in no tab; invalidating makes the tab strip repaint the
		/// new title.
		/// </summary>
		public void SetTabTitle(Control tab, string title) {
			foreach (XTabControl.Tab xtab in tabControl.Tabs) {
				if (xtab.Content == tab) {
					xtab.Text = title;
					tabControl.Invalidate();
					return;
				}
			}
		}

		public void SetTabIcon(Control tab, Image icon) {
			foreach (XTabControl.Tab xtab in tabControl.Tabs) {
				if (xtab.Content == tab) {
					xtab.Image = icon;
					tabControl.Invalidate();
					return;
				}
			}
		}
		
		/// <summary>
		/// Selects the first tab whose content is an instance of the type or a subclass; returns
		/// false when there is none.
		/// </summary>
		public bool SelectTab(Type type) {
			foreach (XTabControl.Tab xtab in tabControl.Tabs) {
				if (type.IsInstanceOfType(xtab.Content)) {
					this.tabControl.SelectTab(xtab);
					return true;
				}
			}
			return false;
		}

		public bool IsTabOfType(Type type) {
			foreach (XTabControl.Tab xtab in tabControl.Tabs) {
				if (type.IsInstanceOfType(xtab.Content)) {
					return true;
				}
			}
			return false;
		}
		
		public void CloseTab(Control tab) {
			foreach (XTabControl.Tab xtab in tabControl.Tabs) {
				if (xtab.Content == tab) {
					tabControl.CloseTab(xtab);
					return;
				}
			}
		}
		
		public bool IsChatTabSelected() {
			XTabControl.Tab selectedTab = tabControl.SelectedTab;
			if (selectedTab == null) {
				return false;
			}
			return selectedTab.Content is ChatTab;
		}

		/// <summary>
		/// Used by Ctrl+W, Alt+W and closeTabItemClick; does nothing when no tab is selected.
		/// </summary>
		public void CloseCurrentTab() {
			if (tabControl.SelectedTab != null) {
				tabControl.CloseTab(tabControl.SelectedTab);
			}
		}
		
		public XTabControl.Tab GetCurrentTab() {
			return tabControl.SelectedTab;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ZalraDor));
			this.openNZBFile = new System.Windows.Forms.OpenFileDialog();
			this.contentPanel = new System.Windows.Forms.Panel();
			this.saveNzb = new System.Windows.Forms.SaveFileDialog();
			this.savePlaylist = new System.Windows.Forms.SaveFileDialog();
			this.contextMenuTray = new System.Windows.Forms.ContextMenu();
			this.menuItemCut = new System.Windows.Forms.MenuItem();
			this.menuItemCopy = new System.Windows.Forms.MenuItem();
			this.menuItemPaste = new System.Windows.Forms.MenuItem();
			this.menuItemDelete = new System.Windows.Forms.MenuItem();
			this.trayIcon = new System.Windows.Forms.NotifyIcon(this.components);
			this.contextMenuTrayIcon = new System.Windows.Forms.ContextMenu();
			this.menuItemTrayDisplay = new System.Windows.Forms.MenuItem();
			this.menuItemTrayPause = new System.Windows.Forms.MenuItem();
			this.trayIconDownloadMode = new System.Windows.Forms.MenuItem();
			this.menuItemTrayDownloadSpeed = new System.Windows.Forms.MenuItem();
			this.menuItemExit = new System.Windows.Forms.MenuItem();
			this.hDividerDownloadMode = new NntpApp.controls.HDividerControl2();
			this.downloadModePanel = new DownloadModePanel();
			this.hDividerTabs = new NntpApp.controls.HDividerControl2();
			this.hDividerToolbar = new NntpApp.controls.HDividerControl2();
			this.tabControl = new NntpApp.controls.XTabControl();
			this.statusBarPanel = new StatusBarPanel();
			this.zalradorToolbar = new ZalradorToolbar();
			this.mainMenu = new ZalraDorMainMenu();
			this.audioPlayer = new AudioPlayerControl();
			this.SuspendLayout();
			// 
			// openNZBFile
			//
			this.openNZBFile.Filter = "AppCommands Files (*.nzb;*.playlist;*.res;*.config.gzip;*.upgrade)|*.nzb;*.playlist;*.res;*.config.gzip;*.upgrade|NZB Files (*.nzb)|*.nzb|Playlist Files (*.playlist)|*.playlist|All Files (*.*)|*.*";
			this.openNZBFile.Multiselect = true;
			this.openNZBFile.RestoreDirectory = true;
			// 
			// contentPanel
			//
            this.contentPanel.Anchor = (AnchorStyles)((AnchorStyles.Top | AnchorStyles.Bottom) 
				| AnchorStyles.Left) | AnchorStyles.Right;
			this.contentPanel.Location = new System.Drawing.Point(0, 188);
			this.contentPanel.Name = "contentPanel";
			this.contentPanel.Size = new System.Drawing.Size(896, 290);
			this.contentPanel.TabIndex = 14;
			// 
			// saveNzb
			//
			this.saveNzb.Filter = "NZB Files (*.nzb)|*.nzb|All Files (*.*)|*.*";
			this.saveNzb.RestoreDirectory = true;
			// 
			// savePlaylist
			//
			this.savePlaylist.Filter = "Playlist Files (*.playlist)|*.playlist|All Files (*.*)|*.*";
			this.savePlaylist.RestoreDirectory = true;
			// 
			// contextMenuTray
			//
			this.contextMenuTray.MenuItems.AddRange(
				new System.Windows.Forms.MenuItem[] {
					this.menuItemCut,
					this.menuItemCopy,
					this.menuItemPaste,
					this.menuItemDelete
				});
			// 
			// menuItemCut
			//
			this.menuItemCut.Index = 0;
			this.menuItemCut.Text = "";
			// 
			// menuItemCopy
			//
			this.menuItemCopy.Index = 1;
			this.menuItemCopy.Text = "";
			// 
			// menuItemPaste
			//
			this.menuItemPaste.Index = 2;
			this.menuItemPaste.Text = "";
			// 
			// menuItemDelete
			//
			this.menuItemDelete.Index = 3;
			this.menuItemDelete.Text = "";
			// 
			// trayIcon
			//
			this.trayIcon.ContextMenu = this.contextMenuTrayIcon;
			this.trayIcon.Icon = ((System.Drawing.Icon)(resources.GetObject("trayIcon.Icon")));
			this.trayIcon.Text = "AppCommands";
			this.trayIcon.MouseDown += new System.Windows.Forms.MouseEventHandler(this.TrayIconHandleMouseDOWN);
			// 
			// contextMenuTrayIcon
			//
			this.contextMenuTrayIcon.MenuItems.AddRange(
				new System.Windows.Forms.MenuItem[] {
					this.menuItemTrayDisplay,
					this.menuItemTrayPause,
					this.trayIconDownloadMode,
					this.menuItemTrayDownloadSpeed,
					this.menuItemExit
				});
			this.contextMenuTrayIcon.Popup += new System.EventHandler(this.TrayContextMenu_Popup);
			// 
			// menuItemTrayDisplay
			//
			this.menuItemTrayDisplay.Index = 0;
			this.menuItemTrayDisplay.Text = "&Open AppCommands";
			this.menuItemTrayDisplay.Click += new System.EventHandler(this.OpenAppCommandsTrayBarClick);
			// 
			// menuItemTrayPause
			//
			this.menuItemTrayPause.Index = 1;
			this.menuItemTrayPause.Text = "&Pause";
			this.menuItemTrayPause.Click += new System.EventHandler(this.PauseDownloadClick);
			// 
			// trayIconDownloadMode
			//
			this.trayIconDownloadMode.Index = 2;
			this.trayIconDownloadMode.Text = "Show Download &Mode";
			this.trayIconDownloadMode.Click += new System.EventHandler(this.OnTrayIconDownloadMode);
			// 
			// menuItemTrayDownloadSpeed
			//
			this.menuItemTrayDownloadSpeed.Index = 3;
			this.menuItemTrayDownloadSpeed.Text = "-";
			// 
			// menuItemExit
			//
			this.menuItemExit.Index = 4;
			this.menuItemExit.Text = "E&xit AppCommands";
			this.menuItemExit.Click += new System.EventHandler(this.ExitAppCommandsClick);
			// 
			// hDividerDownloadMode
			//
			this.hDividerDownloadMode.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
			this.hDividerDownloadMode.Location = new System.Drawing.Point(684, 71);
			this.hDividerDownloadMode.Name = "hDividerDownloadMode";
			this.hDividerDownloadMode.Size = new System.Drawing.Size(3, 56);
			this.hDividerDownloadMode.TabIndex = 21;
			// 
			// downloadModePanel
			//
            this.downloadModePanel.Anchor = (AnchorStyles)(AnchorStyles.Top | AnchorStyles.Right);
			this.downloadModePanel.BackColor = System.Drawing.SystemColors.Control;
			this.downloadModePanel.Location = new System.Drawing.Point(690, 68);
			this.downloadModePanel.Name = "downloadModePanel";
			this.downloadModePanel.Size = new System.Drawing.Size(200, 58);
			this.downloadModePanel.TabIndex = 20;
			// 
			// hDividerTabs
			//
            this.hDividerTabs.Anchor = (AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) 
				| AnchorStyles.Right);
			this.hDividerTabs.Location = new System.Drawing.Point(8, 136);
			this.hDividerTabs.Name = "hDividerDownloadMode";
			this.hDividerTabs.Size = new System.Drawing.Size(808, 2);
			this.hDividerTabs.TabIndex = 19;
			// 
			// hDividerToolbar
			//
            this.hDividerToolbar.Anchor = (AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) 
				| AnchorStyles.Right);
			this.hDividerToolbar.Location = new System.Drawing.Point(4, 44);
			this.hDividerToolbar.Name = "hDividerToolbar";
			this.hDividerToolbar.Size = new System.Drawing.Size(808, 2);
			this.hDividerToolbar.TabIndex = 18;
			// 
			// tabControl
			//
            this.tabControl.Anchor = (AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
				| AnchorStyles.Right));
			this.tabControl.BackColor = System.Drawing.SystemColors.Control;
			this.tabControl.Location = new System.Drawing.Point(0, 144);
			this.tabControl.Name = "tabControl";
			this.tabControl.Size = new System.Drawing.Size(896, 29);
			this.tabControl.TabIndex = 12;
			// 
			// statusBarPanel
			//
            this.statusBarPanel.Anchor = (AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left) 
				| AnchorStyles.Right));
			this.statusBarPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(233)))), ((int)(((byte)(216)))));
			this.statusBarPanel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
			this.statusBarPanel.Location = new System.Drawing.Point(0, 609);
			this.statusBarPanel.Name = "statusBarPanel";
			this.statusBarPanel.Size = new System.Drawing.Size(896, 18);
			this.statusBarPanel.TabIndex = 11;
			// 
			// toolbarPanel
			//
            this.zalradorToolbar.Anchor = (AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left) 
				| AnchorStyles.Right);
			this.zalradorToolbar.Location = new System.Drawing.Point(0, 68);
			this.zalradorToolbar.Name = "toolbarPanel";
			this.zalradorToolbar.Size = new System.Drawing.Size(676, 58);
			this.zalradorToolbar.TabIndex = 16;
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
			// audioPlayer
			//
            this.audioPlayer.Anchor = (AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left) 
				| AnchorStyles.Right));
			this.audioPlayer.Location = new System.Drawing.Point(0, 489);
			this.audioPlayer.Name = "audioPlayer";
			this.audioPlayer.Size = new System.Drawing.Size(896, 61);
			this.audioPlayer.TabIndex = 23;
			// 
			// ZalraDor
			//
			this.AllowDrop = true;
            this.BackColor = SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(896, 626);
			this.Controls.Add(this.audioPlayer);
			this.Controls.Add(this.contentPanel);
			this.Controls.Add(this.hDividerDownloadMode);
			this.Controls.Add(this.downloadModePanel);
			this.Controls.Add(this.hDividerTabs);
			this.Controls.Add(this.hDividerToolbar);
			this.Controls.Add(this.tabControl);
			this.Controls.Add(this.statusBarPanel);
			this.Controls.Add(this.zalradorToolbar);
			this.Controls.Add(this.mainMenu);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MainMenuStrip = this.mainMenu;
			this.Name = "ZalraDor";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "AppCommands for Windows (ALPHA VERSION)";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Load += new System.EventHandler(this.Form1_Load);
			this.Closed += new System.EventHandler(this.ZalraDorClosed);
			this.DragDrop += new System.Windows.Forms.DragEventHandler(this.LinkDropped);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.ZalraDorClosing);
			this.DragEnter += new System.Windows.Forms.DragEventHandler(this.ZalraDor_DragEnter);
			this.Resize += new System.EventHandler(this.ZalraDor_Resize);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private void ZalraDor_Resize(Object a, EventArgs b) {
			AppLog.Trace(Res.Key(59536), Res.Key(59548) + Size);
			AppLog.Trace(Res.Key(59600), Res.Key(59612) + this.WindowState);
			AppLog.Trace(Res.Key(59678), Res.Key(59690) + Visible);
			
			// While hidden in the tray every resize returns here, so the stored state and size
			// remain those from before minimizing.
			if(Visible == false) {
				return;
			}
			
			if (this.WindowState != FormWindowState.Minimized) {
				preMinimizedInTrayState = this.WindowState;
			}
			
			// Only Normal-state sizes after loading are persisted, so a maximized size never
			// overwrites the saved width and height.
			if(constructorFinished == true && this.WindowState == FormWindowState.Normal) {
				// save the width
				AppConfig.Instance.Set(Res.Key(59746), this.Width);
				AppConfig.Instance.Set(Res.Key(59784), this.Height);
				preMinimizedInTraySize = this.Size;
			}
			
			// MinimizeToTray may decline because of the config, leaving the form minimized
			// normally.
			if(this.WindowState == FormWindowState.Minimized) {
				MinimizeToTray();
			}
			if (this.WindowState == FormWindowState.Normal) {
				AppConfig.Instance.SetWindowMaximized(false);
			}
			if (this.WindowState == FormWindowState.Maximized) {
				AppConfig.Instance.SetWindowMaximized(true);
			}
			
			updateAudioPlayerVisibility();
		}

		/// <summary>
		/// Runs application exit handling, then disposes the form and the components it owns.
		/// </summary>
		private void ZalraDorClosed(Object a, EventArgs b) {
			if (DesignMode) {
				return;
			}
			
			NntpApp.nntp.AppEventsWindows.Exit();
			Dispose();
		}

		public void Exit() {
			// Called by code that has already decided to quit, so ZalraDorClosing will not ask
			// again.
			CloseConfirmation = false;
			Close();
		}

		/// <summary>
		/// Order matters: the audio player exists before its volume is set, the splashscreen
		/// appears before the long startup steps, and event handlers are attached only after queued
		/// commands ran.
		/// </summary>
		private void Form1_Load(object sender, EventArgs e) {
			if (DesignMode) {
				return;
			}
			
			PlatformSpecific.Instance.CreateAudioPlayer.Invoke();
			audioPlayer.InitVolume();

			this.Invalidate();
			
			initSplashscreen();

			try {
				updateAudioPlayerVisibility();
				
				AppCommandsWindows.Instance.OpenGroupListTab();
				if (PlatformSpecific.Instance.IsWindowsGUI || PlatformSpecific.Instance.IsMacGUI) {
					UpdateCheck.Instance.Run(UpdateCheckMode.Full);
				}

				//
				// Check Watched Groups
				//
				WatchCheckThread.Instance.Init();

				SetWindowTitle();

				// Read before RunCommands; when commands were queued at load, the delayed account
				// check is not started.
				bool runCommands = ZalraDorController.Instance.HasQueuedCommands;
				ZalraDorController.Instance.RunCommands();

				AppEvents.PartnerInfoChanged += outsidePartnerInfoChanged;
				AppEvents.AccountChanged += outsideAccountChanged;
				AppEvents.AudioPlayerModeChanged += audioPlayerModeChanged;
				AppEvents.AudioPlayerStatusChanged += audioPlayerStatusChanged;

				// DOTNET : This is needed to bring the process to front (status line Icon) and then hide it again
				//          after a few milliseconds, see http://support.microsoft.com/default.aspx?kbid=828018
				TopMost = true;
				WinUtil.BringToFront(this);
				TopMost = false;

				if(!runCommands) {
					startFirstCommandThread();
				}
				
				AccountStatusUpdater.Instance.Start();
			}
			catch (Exception ex) {
				AppLog.Log(Res.Key(59824), ex);
			}

			// Set even when startup failed and the exception was logged, so size saving in
			// ZalraDor_Resize starts after the first load no matter what.
			constructorFinished = true;
		}
		
		/// <summary>
		/// Waits two seconds on a background thread, then runs the account check on the main thread
		/// and blocks until it finishes.
		/// </summary>
		private void startFirstCommandThread() {
			string threadName = Res.Key(59836);
			ThreadUtil.StartThread(threadName, delegate {
				Thread.Sleep(TimeSpan.FromSeconds(2));
				ThreadUtilWindows.RunInMainThreadWait(delegate {
					AppCommandsWindows.Instance.CheckAccountConfigured();
				});
			});
		}

		/// <summary>
		/// Changes the control and lays out again only when its visibility differs from
		/// audioPlayerVisible, so repeated calls are cheap.
		/// </summary>
		private void updateAudioPlayerVisibility() {
			bool visible = audioPlayer.Visible;
			if (audioPlayerVisible && !visible) {
				this.audioPlayer.Visible = true;
				this.LayoutWxWidgetsControl();
			}
			else if (!audioPlayerVisible) {
				if (visible) {
					this.audioPlayer.Visible = false;
					this.LayoutWxWidgetsControl();
				}
			}
		}


		#region Drag & Drop
		/// <summary>
		/// Accepts every drag, so each drop reaches LinkDropped, which decides what to do with it.
		/// </summary>
		private void ZalraDor_DragEnter(object sender, DragEventArgs e) {
			e.Effect = DragDropEffects.All;
		}
		
		/// <summary>
		/// Dropped files are imported only when their extension matches, others are ignored. Text
		/// starting with the link prefix is opened only if valid; other text is imported only if it
		/// is a Newzbin URL.
		/// </summary>
		private void LinkDropped(object sender, DragEventArgs e) {
			if(e.Data.GetDataPresent(DataFormats.FileDrop)) {
				foreach(string file in (string[])e.Data.GetData(DataFormats.FileDrop)) {
					if (FileNameUtil.IsExtension(file, Res.Key(59866))) {
						AppCommandsWindows.Instance.ImportNewzbinFile(file);
					}
				}
			}
			else {
				string link = (string)e.Data.GetData(typeof(string));

				if (link != null && link.StartsWith(Res.Key(59878))) {
					if(ZalradorLinkUtil.IsValidLink(link)) {
						ZalradorLinkUtil.OpenLink(Instance, link, true);
					}
				}
				else if (NewzbinImport.IsNewzbinURL(link)) {
					NewzbinImport.ImportNewzbin(link);
				}
			}
		}
		#endregion

		private void closeTabItemClick(Object sender, EventArgs e) {
			this.CloseCurrentTab();
		}

		/// <summary>
		/// Cancels the close when confirmation is wanted and the user declines.
		/// </summary>
		private void ZalraDorClosing(object sender, CancelEventArgs e) {
			//
			// Check if we have to Confirm the Exit first ...
			//
			if (CloseConfirmation) {
				if (!ConfirmExit()) {
					e.Cancel = true;
					return;
				}
			}
		}

		/// <summary>
		/// Returns true without asking when the config disables confirmation; otherwise only a Yes
		/// answer lets the close go on.
		/// </summary>
		private bool ConfirmExit() {
			if(AppConfig.Instance.GetConfirmExit()) {
				DialogResult result = MessageBox.Show(this, res.TranslateAppName(res[Res.Key(59898)], false),
					res.TranslateAppName(res[Res.Key(59920)], false), MessageBoxButtons.YesNo,
					MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
				return (result == DialogResult.Yes);
			}
			return true;
		}

		//
		// Returns the Bookmark that is currently open (displayed in an active tab) or null
		//
		public Bookmark GetCurrentBookmark() {
			// Null when no tab is selected or the selected content is not a BookmarkTab.
			XTabControl.Tab tab = GetCurrentTab();
			if (tab == null) {
				return null;
			}
			
			if (!(tab.Content is BookmarkTab)) {
				return null;
			}
			
			return ((BookmarkTab) tab.Content).GetBookmark();
		}

		#region Logoff - Shutdown
		/// <summary>
		/// On logoff or shutdown the prompt is disabled and the form closes so no dialog holds up
		/// the session end; errors are swallowed and the message still reaches the base handler.
		/// </summary>
		protected override void WndProc(ref Message m) {
			if(m.Msg == WM_QUERYENDSESSION || m.Msg == WM_ENDSESSION) {
				//
				// Shutdown in Progress ...
				//
				CloseConfirmation = false;
				try {
					if (!IsDisposed) {
						Close();
					}
				}
				catch {}
			}
			base.WndProc(ref m);
		}
		#endregion

		/// <summary>
		/// Does nothing when tray minimizing is off in the config; otherwise shows the tray icon,
		/// hides the form and sets the flag.
		/// </summary>
		private void MinimizeToTray() {
			try {
				if (!AppConfig.Instance.GetMinimizeTray()) {
					return;
				}
				
				if (trayIcon != null) {
					trayIcon.Visible = true;
				}
				Visible = false;
				
				isMinimizedToTray = true;
			}
			catch (Exception ex) {
				AppLog.Log(Res.Key(59954), ex);
			}
		}

		public bool IsMinimizedInTray {
			get {
				return isMinimizedToTray;
			}
		}

		/// <summary>
		/// Always hides the tray icon, but restores visibility, state and size only when the form
		/// was actually hidden to the tray.
		/// </summary>
		public void UndoMinimizeToTray() {
			trayIcon.Visible = false;
			
			if (IsMinimizedInTray) {
				isMinimizedToTray = false;
				Visible = true;

				this.WindowState = preMinimizedInTrayState;
				Size = preMinimizedInTraySize;
			}
		}


		/// <summary>
		/// Refreshed each time the menu opens so the checkmarks show the current pause state and
		/// stored setting.
		/// </summary>
		private void TrayContextMenu_Popup(Object sender, EventArgs e) {
			menuItemTrayPause.Checked = AppEvents.IsPaused;
			trayIconDownloadMode.Checked = AppConfig.Instance.GetBool(Res.Key(59986), false);
		}

		private void OpenAppCommandsTrayBarClick(Object sender, EventArgs e) {
			UndoMinimizeToTray();
		}

		private void PauseDownloadClick(Object sender, EventArgs e) {
			AppEvents.SetPauseDownloads(!AppEvents.IsPaused);
		}

		private void OnTrayIconDownloadMode(Object sender, EventArgs e) {
			// Stores the inverse of the checkmark set at popup time, saves the config, then
			// re-applies download speed settings.
			AppConfig.Instance.SetBool(Res.Key(60026), !trayIconDownloadMode.Checked);
			AppConfig.Instance.Save();
			AppConfig.Instance.InitDownloadSpeed();
		}

		private void ExitAppCommandsClick(Object sender, EventArgs e) {
			CloseConfirmation = false;
			Close();
		}


		private void TrayIconHandleMouseDOWN(Object sender, System.Windows.Forms.MouseEventArgs e) {
			// Only the left button restores; a right click still opens the context menu.
			if(e.Button == MouseButtons.Left) {
				UndoMinimizeToTray();
			}
		}

		/// <summary>
		/// Latch so a held X button fires once: pressing sets it and notifies the tab, later
		/// messages while held do nothing, and it clears when both X buttons are up.
		/// </summary>
		bool processedMouseXButton2 = false;
		
		private void processMouseXButton() {
			try {
				MouseButtons mouseButton = Control.MouseButtons;
				bool xbutton1 = (mouseButton & MouseButtons.XButton1) != 0;
				bool xbutton2 = (mouseButton & MouseButtons.XButton2) != 0;
				
				if (xbutton1 || xbutton2) {
					if (!processedMouseXButton2) {
						processedMouseXButton2 = true;
						XTabControl.Tab tab = this.tabControl.SelectedTab;
						if (tab != null && tab.Content is MouseXButtonListener) {
							((MouseXButtonListener) tab.Content).OnMouseXButton(xbutton1, xbutton2);
						}
					}
				}
				else {
					processedMouseXButton2 = false;
				}
			}
			catch (Exception ex) {
				AppLog.Log(ex);
			}
		}

		/// <summary>
		/// Called for every message of the thread, so the X button check runs on each one.
		/// Returning true consumes a key so the focused control never gets it; Ctrl+T and Alt+T
		/// open different tabs, and F3 works with any modifiers.
		/// </summary>
		public bool PreFilterMessage(ref System.Windows.Forms.Message m) {
			processMouseXButton();
			if (m.Msg == WM_KEYDOWN || m.Msg == WM_SYSKEYDOWN) {
				// The WParam of a key message carries the virtual key code, which the Keys values
				// match for plain keys.
				Keys key = (Keys) m.WParam.ToInt32();
				if ((Control.ModifierKeys & Keys.Control) != 0) {
					if (key == Keys.W) {
						this.CloseCurrentTab();
						return true;
					}
					if (key == Keys.T) {
						AppCommandsWindows.Instance.OpenSearchTab();
						return true;
					}
				}
				
				if ((Control.ModifierKeys & Keys.Alt) != 0) {
					if (key == Keys.S) {
						AppCommandsWindows.Instance.OpenSearchTab();
						return true;
					}
					if (key == Keys.T) {
						AppCommandsWindows.Instance.OpenQueueTab();
						return true;
					}
					if (key == Keys.F) {
						AppCommandsWindows.Instance.OpenDownloadHistoryTab();
						return true;
					}
					if (key == Keys.N) {
						AppCommandsWindows.Instance.OpenGroupListTab();
						return true;
					}
					if (key == Keys.C) {
						AppCommandsWindows.Instance.OpenChatTab();
						return true;
					}
					if (key == Keys.P) {
						AppEvents.SetPauseDownloads(!AppEvents.IsPaused);
						return true;
					}
					if (key == Keys.W) {
						this.CloseCurrentTab();
						return true;
					}
					if (key == Keys.D) {
						AppCommandsWindows.Instance.OpenAutoDownloadTab();
						return true;
					}
					// Alt+M is consumed even when already in the tray or when the config keeps
					// MinimizeToTray from hiding.
					if (key == Keys.M) {
						// minimize to tray
						if (!IsMinimizedInTray) {
							MinimizeToTray();
						}
						return true;
					}
					if (key == Keys.E) {
						AppCommandsWindows.Instance.ShowSettings();
						return true;
					}
				}
				
				if (key == Keys.F3) {
					AppCommandsWindows.Instance.OpenSearchTab();
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// MainWindow callers get the z-order method of Control, not a focus change.
		/// </summary>
		void MainWindow.BringToFront() {
			base.BringToFront();
		}
		
		private void outsidePartnerInfoChanged() {
			// The event may be raised off the main thread, so the title update is queued there
			// without waiting.
			ThreadUtilWindows.RunInMainThreadNoWait(this, delegate {
				SetWindowTitle();
			});
		}
		
		private void outsideAccountChanged() {
			// Unlike the other handlers, this calls updateAudioPlayerVisibility directly without
			// moving to the main thread.
			updateAudioPlayerVisibility();
		}
		
		private void audioPlayerModeChanged(AudioPlayerObject a) {
			if (!(ZalraDor.Instance.IsDisposed) || AppEvents.ClosingApp) {
				// Refreshes the selected tab's content on the main thread so it repaints for the
				// new player mode.
				ThreadUtilWindows.RunInMainThreadNoWait(delegate {
					if (tabControl.SelectedTab != null) {
						tabControl.SelectedTab.Content.Refresh();
					}
				});
			}
		}

		private void audioPlayerStatusChanged(AudioPlayerInfo a) {
			if (!(ZalraDor.Instance.IsDisposed) || AppEvents.ClosingApp) {
				ThreadUtilWindows.RunInMainThreadNoWait(delegate {
					// Playing or paused shows the player with updated info; any other status hides
					// it, and the flag changes before the update call so that call sees the new
					// value.
					if (a.IsPlaying || a.IsPaused) {
						audioPlayer.UpdateAudioInfo(a);
						if (!this.audioPlayerVisible) {
							this.audioPlayerVisible = true;
							updateAudioPlayerVisibility();
						}
					}
					else {
						if (this.audioPlayerVisible) {
							this.audioPlayerVisible = false;
							updateAudioPlayerVisibility();
						}
					}
				});
			}
		}
	}
}
