/*
 * Shows download statistics in a one-row status strip and mirrors them into the tray tooltip, the
 * window title and, on Windows, the taskbar button progress. On load the labels are packed left to
 * right by caption width, the panel refreshes once, and only then does it subscribe to statistics
 * events. Each event is posted to the main thread without waiting, and the refresh reads a fresh
 * ServerStatus snapshot. A separate status event lets the first sender with non-null text claim
 * the account-status label until that same sender clears it. Clicking the speed bar or the speed
 * labels either resumes paused downloads or opens the network speed settings.
 */
namespace ZalraDor.forms
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Threading;
	using ZalraDor.controls;
	using NntpApp.util;
	using NntpApp.config;
	using NntpApp.nntp;
	using NntpApp.nntp.config;
	using NntpApp.nntp.proxy;
	using NntpApp.nntp.server;

	/// <summary>Summary description for StatusBarPanel</summary>
	public class StatusBarPanel : UserControl
	{
		/// <summary>Translations.</summary>
		private static XResource resource;

		/// <summary>Current status of main account.</summary>
		private object mainAccountStatus = null;

		/// <summary>Current status of main account.</summary>
		private string mainAccountStatusText = null;

		/// <summary>Panel.</summary>
		private Panel panel;

		/// <summary>Status is downloading.</summary>
		private Label downloading;

		/// <summary>Speed.</summary>
		private Label speed;

		/// <summary>Download.</summary>
		private Label download;

		/// <summary>Abschluss.</summary>
		private Label eta;

		/// <summary>Remaining.</summary>
		private Label remaining;

		/// <summary>Speed (KB/s).</summary>
		private Label speedText;

		/// <summary>ETA</summary>
		private Label etaText;

		/// <summary>Speed bar.</summary>
		private SpeedControl speedControl;

		/// <summary>Connection status.</summary>
		private Label connection;

		/// <summary>Main account status.</summary>
		private Label MainAccountInfo;

		/// <summary>Container.</summary>
		private System.ComponentModel.IContainer components;

		/// <summary>Current state of taskbar button thumbnail progress.</summary>
		private ThumbnailProgressState thumbnailState = ThumbnailProgressState.NoProgress;

		/// <summary>Current percent of taskbar button thumbnail progress.</summary>
		private int thumbnailPercent = -1;

		/// <summary>Current percent shown in the window title.</summary>
		private int titlePercent = -1;

		/// <summary>Handler for config changes.</summary>
		private static ConfigChangedHandler configChangedHandler;

		/// <summary>Maximum connection speed in Bytes/sec.</summary>
		public static volatile int ConnectionSpeed = 0;

		/// <summary>Initialize.</summary>
		public StatusBarPanel()
		{
			// required for winforms designer
			this.InitializeComponent();

			// translations
			WinUtil.Translate(resource, this.downloading, this.eta, this.speedText, this.remaining);

			// colors
			WinUtil.InitColors(this);

			AppEvents.AppStatusChanged += HandleAppStatusChanged;
			// The config handler is static and created on first construction, so every instance
			// registers the same delegate object.
			if (StatusBarPanel.configChangedHandler == null) StatusBarPanel.configChangedHandler = new ConfigChangedHandler(HandleConfigChanged);
			AppEvents.ConfigChanged += StatusBarPanel.configChangedHandler;
			// Seeds the shared speed ceiling that SetSpeed receives as its second argument;
			// HandleConfigChanged refreshes it later.
			StatusBarPanel.ConnectionSpeed = AppConfig.Instance.GetConnectionSpeed();
		}

		/// <summary>Handle application status change.</summary>
		/// <param name="sender">Sender.</param>
		/// <param name="statusText">Status text or null if none.</param>
		private void HandleAppStatusChanged(object sender, string statusText)
		{
			// Locks on the instance because HandleStatisticsUpdated reads mainAccountStatusText
			// under the same lock.
			lock (this)
			{
				if (statusText == null)
				{
					// Only the sender that claimed the slot can release it; a null from any other
					// sender is ignored.
					if (this.mainAccountStatus == sender)
					{
						this.mainAccountStatus = null;
						this.mainAccountStatusText = null;
					}
				}
				else
				{
					// First come wins: while one sender holds the slot, text from other senders is
					// dropped, not queued.
					if (this.mainAccountStatus == null)
					{
						this.mainAccountStatus = sender;
						this.mainAccountStatusText = statusText;
					}
				}
			}
		}

		/// <summary>Dispose.</summary>
		/// <param name="disposing">true if disposing.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// components
				if (this.components != null) this.components.Dispose();
				// Removes the subscription added in StatusBarPanel_Load; a new delegate over the
				// same instance method compares equal, so the removal matches it.
				AppEvents.StatisticsUpdated -= new StatisticsUpdatedHandler(this.onStatisticsUpdated);
			}

			// base
			base.Dispose(disposing);
		}

		/// <summary>UI.</summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.panel = new System.Windows.Forms.Panel();
			this.etaText = new System.Windows.Forms.Label();
			this.remaining = new System.Windows.Forms.Label();
			this.speedText = new System.Windows.Forms.Label();
			this.download = new System.Windows.Forms.Label();
			this.speedControl = new ZalraDor.controls.SpeedControl();
			this.connection = new System.Windows.Forms.Label();
			this.downloading = new System.Windows.Forms.Label();
			this.speed = new System.Windows.Forms.Label();
			this.eta = new System.Windows.Forms.Label();
			this.MainAccountInfo = new System.Windows.Forms.Label();
			this.panel.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel
			// 
			this.panel.BackColor = System.Drawing.Color.Transparent;
			this.panel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel.Controls.Add(this.etaText);
			this.panel.Controls.Add(this.remaining);
			this.panel.Controls.Add(this.speedText);
			this.panel.Controls.Add(this.download);
			this.panel.Controls.Add(this.speedControl);
			this.panel.Controls.Add(this.connection);
			this.panel.Controls.Add(this.downloading);
			this.panel.Controls.Add(this.speed);
			this.panel.Controls.Add(this.eta);
			this.panel.Controls.Add(this.MainAccountInfo);
			this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel.Location = new System.Drawing.Point(0, 0);
			this.panel.Name = "panel";
			this.panel.Size = new System.Drawing.Size(1000, 24);
			this.panel.TabIndex = 0;
			this.panel.Paint += new System.Windows.Forms.PaintEventHandler(this.panel_Paint);
			// 
			// etaText
			// 
			this.etaText.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.etaText.Location = new System.Drawing.Point(636, 0);
			this.etaText.Name = "etaText";
			this.etaText.Size = new System.Drawing.Size(108, 24);
			this.etaText.TabIndex = 9;
			// 
			// remaining
			// 
			this.remaining.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.remaining.Location = new System.Drawing.Point(576, 0);
			this.remaining.Name = "remaining";
			this.remaining.Size = new System.Drawing.Size(56, 16);
			this.remaining.TabIndex = 6;
			this.remaining.Text = "Resting:";
			this.remaining.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// speedText
			// 
			this.speedText.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.speedText.Location = new System.Drawing.Point(480, 0);
			this.speedText.Name = "speedText";
			this.speedText.Size = new System.Drawing.Size(40, 24);
			this.speedText.TabIndex = 5;
			this.speedText.Text = "KB/s";
			this.speedText.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// download
			// 
			this.download.BackColor = System.Drawing.Color.Transparent;
			this.download.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.download.Location = new System.Drawing.Point(416, 0);
			this.download.Name = "download";
			this.download.Size = new System.Drawing.Size(56, 23);
			this.download.TabIndex = 3;
			// 
			// speedControl
			// 
			this.speedControl.BackColor = System.Drawing.SystemColors.Control;
			this.speedControl.Location = new System.Drawing.Point(2, 2);
			this.speedControl.Name = "speedControl";
			this.speedControl.Size = new System.Drawing.Size(94, 12);
			this.speedControl.TabIndex = 10;
			this.speedControl.Click += new System.EventHandler(this.speedControl_Click);
			// 
			// connection
			// 
			this.connection.BackColor = System.Drawing.Color.Transparent;
			this.connection.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.connection.Location = new System.Drawing.Point(524, 0);
			this.connection.Name = "connection";
			this.connection.Size = new System.Drawing.Size(52, 16);
			this.connection.TabIndex = 8;
			// 
			// downloading
			// 
			this.downloading.BackColor = System.Drawing.Color.Transparent;
			this.downloading.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.downloading.Location = new System.Drawing.Point(104, 0);
			this.downloading.Name = "downloading";
			this.downloading.Size = new System.Drawing.Size(88, 23);
			this.downloading.TabIndex = 1;
			this.downloading.Text = "Downloading:";
			this.downloading.TextAlign = System.Drawing.ContentAlignment.TopRight;
			this.downloading.Click += new System.EventHandler(this.Downloading_Click);
			// 
			// speed
			// 
			this.speed.BackColor = System.Drawing.Color.Transparent;
			this.speed.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.speed.Location = new System.Drawing.Point(192, 0);
			this.speed.Name = "speed";
			this.speed.Size = new System.Drawing.Size(144, 24);
			this.speed.TabIndex = 0;
			this.speed.Click += new System.EventHandler(this.speed_Click);
			// 
			// eta
			// 
			this.eta.BackColor = System.Drawing.Color.Transparent;
			this.eta.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.eta.Location = new System.Drawing.Point(352, 0);
			this.eta.Name = "eta";
			this.eta.Size = new System.Drawing.Size(72, 23);
			this.eta.TabIndex = 2;
			this.eta.Text = "ETA:";
			// 
			// MainAccountInfo
			// 
			this.MainAccountInfo.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.MainAccountInfo.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.MainAccountInfo.Location = new System.Drawing.Point(760, 0);
			this.MainAccountInfo.Name = "MainAccountInfo";
			this.MainAccountInfo.Size = new System.Drawing.Size(233, 23);
			this.MainAccountInfo.TabIndex = 11;
			// 
			// StatusBarPanel
			// 
			this.Controls.Add(this.panel);
			this.Name = "StatusBarPanel";
			this.Size = new System.Drawing.Size(1000, 24);
			this.Load += new System.EventHandler(this.StatusBarPanel_Load);
			this.panel.ResumeLayout(false);
			this.ResumeLayout(false);
         
		}

		/// <summary>Handle statistics updated in server layer.</summary>
		public void HandleStatisticsUpdated()
		{
			try
			{
				// Skips the server query when the control is hosted in the designer.
				if (this.DesignMode)
					return;

				ServerStatus.Statistics stats = ServerStatus.Instance.GetStatistics();

				// update
				this.download.Text = NntpUtil.FormatSize(stats.BytesReceived);
				this.speed.Text = (stats.SpeedText == null ? "" : stats.SpeedText);
				this.speedControl.SetSpeed(stats.Speed, StatusBarPanel.ConnectionSpeed, stats.FlatrateRatio);
				this.downloading.ForeColor = this.speed.ForeColor = WinUtil.ToColor(stats.SpeedColor);
				this.connection.Text = NntpUtil.FormatSize(stats.SizeLeft);
				// A null time-left means no estimate and is shown as the infinity sign.
				this.etaText.Text = (stats.TimeLeftText == null ? "∞" : stats.TimeLeftText);

				// minimized in tray?
				if (PlatformSpecificNntpApp.Instance.IsMinimizedInTray)
				{
					// The tooltip is the app name followed by each part only when present: speed
					// text (only when Speed exceeds 100.0), time left, and size left above zero;
					// for example, speed and time with zero size left give "Name - speed, time".
					ZalraDorForm.Instance.trayIcon.Text = Partner.Instance.GetAppName() + 
						(stats.Speed > 100.0 && stats.SpeedText != null ? " - " + stats.SpeedText : "") +
						(stats.TimeLeftText == null ? "" : ", " + stats.TimeLeftText) +
						(stats.SizeLeft <= 0 ? "" : ", " + NntpUtil.FormatSize(stats.SizeLeft));
				}

				// title
				if (stats.ProgressPercent != titlePercent)
				{
					// Caching the last percent means the title is rewritten only when the value
					// changes.
					titlePercent = stats.ProgressPercent;
					if (WinUtil.MainWindow.GetControl() != null) WinUtil.MainWindow.SetWindowTitle(stats.ProgressPercent);
				}

				// states
				string status = stats.AccountStatus;
				lock (this)
				{
					// A status text claimed through HandleAppStatusChanged overrides the
					// statistics' own account status, but only when it is non-empty.
					if (StringUtil.IsNotEmpty(this.mainAccountStatusText)) status = this.mainAccountStatusText;
				}

				// status
				this.MainAccountInfo.Text = (status == null ? "" : status);

				// on Windows update taskbar progress
				if (PlatformSpecific.Instance.IsWindows)
				{
					this.UpdateWindowsTaskbarUi(stats);
				}
			}
			catch(Exception ex)
			{
				// Any failure during the refresh is shown in a message box rather than thrown back
				// into the event loop.
				MessageBox.Show(ex.ToString());
			}
		}

		/// <summary>Update Windows taskbar UI.</summary>
		private void UpdateWindowsTaskbarUi(ServerStatus.Statistics stats)
		{
			try
			{
				// state and percent
				ThumbnailProgressState state = ThumbnailProgressState.NoProgress;
				int percent = 0;
				// A negative raw percent yields NoProgress with 0; otherwise pause outranks an
				// account error, which outranks Normal.
				if (stats.ProgressPercentRaw >= 0)
				{
					percent = stats.ProgressPercentRaw;
					if (AppEvents.IsPaused)
					{
						state = ThumbnailProgressState.Paused;
					}
					else if (AccountManager.Instance.MainAccount.IsAccountStatusAvailable && !AccountManager.Instance.MainAccount.IsAccountOK)
					{
						// Error requires the main account to have a known status that is not OK;
						// an unknown status counts as Normal.
						state = ThumbnailProgressState.Error;
					}
					else
					{
						state = ThumbnailProgressState.Normal;
					}
				}

				// update state
				if (state != this.thumbnailState)
				{
					// Only changes are pushed to the taskbar, so repeated events with the same
					// state make no native call.
					this.thumbnailState = state;
					Windows7Taskbar.SetProgressState(WinUtil.MainWindow.GetForm().Handle, state);
				}

				// update percent
				if (percent != this.thumbnailPercent)
				{
					this.thumbnailPercent = percent;
					// Clamps the value to 0..100 against a maximum of 100; for example, 130 is
					// shown as 100.
					Windows7Taskbar.SetProgressValue(WinUtil.MainWindow.GetForm().Handle, (UInt64)Math.Max(0, Math.Min(percent, 100)), 100);
				}
			}
			catch (Exception ex)
			{
				// Taskbar errors are logged and swallowed here, unlike the message box the caller
				// uses for its own failures.
				AppLog.Log(ex);
			}
		}

		/// <summary>Bandwidth control.</summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void speedControl_Click(object sender, EventArgs e)
		{
			// All three click handlers share one action.
			onSpeedOrStatus_Click();
		}

		/// <summary>On status click.</summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void Downloading_Click(object sender, EventArgs e)
		{
			onSpeedOrStatus_Click();
		}

		/// <summary>On speed click.</summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void speed_Click(object sender, EventArgs e)
		{
			onSpeedOrStatus_Click();
		}

		/// <summary>On account status click.</summary>
		private void onSpeedOrStatus_Click()
		{
			// start or pause
			if (AppEvents.IsPaused)
			{
				// When paused, any click resumes downloads; otherwise the speed settings open only
				// if the speed limit controller is enabled, and nothing happens when it is not.
				AppEvents.SetPauseDownloads(false);
			}
			else if (SpeedLimitController.Instance.IsEnabled())
			{
				ConfigForm.DoShow(ConfigTarget.NetworkSpeed);
			}
		}

		/// <summary>Load.</summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void StatusBarPanel_Load(object sender, EventArgs e)
		{
			// layout
			int x = this.downloading.Left;
			// Each pair is a caption set to its preferred width followed by a value at its
			// designer width, packed rightward from the first caption's position; for example,
			// downloading at 104 with preferred width 80 puts speed at 184 and the next caption at
			// 328.
			UpdateLeft(ref x, this.downloading, this.speed);
			UpdateLeft(ref x, this.eta, this.download);
			UpdateLeft(ref x, this.speedText, this.connection);
			UpdateLeft(ref x, this.remaining, this.etaText);
			// There is no caption here, so the account info simply starts after the ETA text.
			UpdateLeft(ref x, null, this.MainAccountInfo);

			// status events
			this.HandleStatisticsUpdated();
			// Subscribes only after the synchronous refresh, so the panel shows data before any
			// event arrives.
			AppEvents.StatisticsUpdated +=new StatisticsUpdatedHandler(this.onStatisticsUpdated);
		}
      
		/// <summary>Update coordinates.</summary>
		/// <param name="x">X.</param>
		/// <param name="a">Label a.</param>
		/// <param name="b">Label b.</param>
		private void UpdateLeft(ref int x, Label a, Label b)
		{
			// A null label is skipped and leaves x unchanged.
			if (a != null)
			{
				a.Left = x;
				a.Width = a.PreferredWidth;
				x = a.Right;
			}

			if (b != null)
			{
				b.Left = x;
				x = b.Right;
			}
		}

		/// <summary>Panel paint.</summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="PaintEventArgs"/> instance containing the event data.</param>
		private void panel_Paint(object sender, PaintEventArgs e)
		{
			// Stretches the background image over the whole client area; with no image, nothing
			// extra is drawn.
			var backgroundImage = NntpApp.Images.Background3; if (backgroundImage != null) e.Graphics.DrawImage(backgroundImage, 0, 0, this.ClientRectangle.Width, this.ClientRectangle.Height);
		}

		/// <summary>on statistics event.</summary>
		private void onStatisticsUpdated()
		{
			// Posts the refresh to the main thread without blocking the caller, since the labels
			// and the tray icon are updated there.
			ThreadUtilWindows.RunInMainThreadNoWait(new ThreadStart(this.HandleStatisticsUpdated));
		}

		static StatusBarPanel()
		{
			// Loads the translations once per type, before any constructor passes them to
			// Translate.
			resource = new XResource("forms.statusBarPanel");
		}

		/// <summary>Account config changed.</summary>
		private static void HandleConfigChanged()
		{
			// Refreshes the shared speed ceiling, which is read on the next statistics refresh.
			StatusBarPanel.ConnectionSpeed = AppConfig.Instance.GetConnectionSpeed();
		}
	}
}
