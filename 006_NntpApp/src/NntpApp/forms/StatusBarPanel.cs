/*
 * A status bar control that shows download statistics, redrawn from a one-second timer that starts
 * only after the Load handler has laid out the labels. Each tick reads one statistics snapshot and
 * writes it into the labels, the speed gauge, the tray tooltip, the window title and, on Windows,
 * the taskbar progress indicator. A status message coming through AppEvents can replace the
 * account status text. SetNewsStatus and the timer share that message and its owner under a lock
 * on this control. Clicking the speed labels or the gauge either resumes paused downloads or opens
 * the speed limit settings.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using NntpApp.nntp.server;
using NntpApp.util;
using NntpApp.nntp;
using System.Threading;

namespace NntpApp.forms {
public class StatusBarPanel : UserControl {
	/// <summary>
	/// The object that set newsStatus; only this owner can clear the message. Both fields are read
	/// and written under lock(this).
	/// </summary>
	private object newsStatusOwner;
	private string newsStatus;

	private static XResource R = new XResource(NntpApp.Resources.Lang);

	/// <summary>
	/// Static and volatile, so every instance sees one value; it is loaded here and reloaded on
	/// each config change.
	/// </summary>
	public static volatile int ConnectionSpeed = 0;

	public System.Windows.Forms.Timer timer;
	private System.Windows.Forms.Panel panel;
	private System.Windows.Forms.Label sizeReceivedText;
	private System.Windows.Forms.Label speedLabel;
	private System.Windows.Forms.Label sizeReceivedLabel;
	private System.Windows.Forms.Label sizeLeftLabel;
	private System.Windows.Forms.Label sizeLeftText;
	private System.Windows.Forms.Label timeLeftText;
	private System.Windows.Forms.Label timeLeftLabel;
	private System.Windows.Forms.Label speedText;
	private NntpApp.controls.SpeedControl speed;
	private System.Windows.Forms.Label accountInfo;
	private System.ComponentModel.IContainer components;

	public StatusBarPanel() {
		newsStatusOwner = null;
		newsStatus = null;

		Progress = ThumbnailProgressState.NoProgress;
		// The -1 start values differ from any real percent, so the first update sends the value
		// even when it is 0.
		taskbarPercent = -1;
		progressPercent = -1;

		InitializeComponent();

		WinUtil.Translate(R, new Control[] { speedLabel, sizeReceivedLabel, sizeLeftText, timeLeftText });
		
		WinUtil.InitColors(this);

		AppEvents.AppStatusChanged += new AppStatusChangedHandler(AppEvents_AppStatusChanged);

		AppEvents.ConfigChanged += new ConfigChangedHandler(Update_ConfigChanged);

		ConnectionSpeed = AppConfig.Instance.GetConnectionSpeed();
	}

	#region NewsStatus

	/// <summary>
	/// The first non-null message wins and stays until its own owner passes null. For example, if A
	/// sets "x" and then B sets "y", "x" stays; a null from B is ignored, and only A's null clears
	/// it.
	/// </summary>
	private void SetNewsStatus(object owner, string value) {
		
		lock (this)
		{
			if (value == null)
			{
				if (newsStatusOwner == owner)
				{
					newsStatusOwner = null;
					newsStatus = null;
				}
			}
			else if (newsStatusOwner == null)
			{
				newsStatusOwner = owner;
				newsStatus = value;
			}
		}
	}

	#endregion

	protected override void Dispose(bool disposing) {
		if (disposing)
		{
			if (components != null)
			{
				components.Dispose();
			}
		}
		base.Dispose(disposing);
	}

	#region Component Designer generated code
	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent() {
		this.components = new System.ComponentModel.Container();
		this.timer = new System.Windows.Forms.Timer(this.components);
		this.panel = new System.Windows.Forms.Panel();
		this.speedText = new System.Windows.Forms.Label();
		this.timeLeftText = new System.Windows.Forms.Label();
		this.sizeLeftText = new System.Windows.Forms.Label();
		this.sizeLeftLabel = new System.Windows.Forms.Label();
		this.speed = new NntpApp.controls.SpeedControl();
		this.timeLeftLabel = new System.Windows.Forms.Label();
		this.speedLabel = new System.Windows.Forms.Label();
		this.sizeReceivedText = new System.Windows.Forms.Label();
		this.sizeReceivedLabel = new System.Windows.Forms.Label();
		this.accountInfo = new System.Windows.Forms.Label();
		this.panel.SuspendLayout();
		this.SuspendLayout();
		// 
		// timer
		// 
		this.timer.Interval = 1000;
		this.timer.Tick += new System.EventHandler(this.timer_Tick);
		// 
		// panel
		// 
		this.panel.BackColor = System.Drawing.Color.Transparent;
		this.panel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
		this.panel.Controls.Add(this.speedText);
		this.panel.Controls.Add(this.timeLeftText);
		this.panel.Controls.Add(this.sizeLeftText);
		this.panel.Controls.Add(this.sizeLeftLabel);
		this.panel.Controls.Add(this.speed);
		this.panel.Controls.Add(this.timeLeftLabel);
		this.panel.Controls.Add(this.speedLabel);
		this.panel.Controls.Add(this.sizeReceivedText);
		this.panel.Controls.Add(this.sizeReceivedLabel);
		this.panel.Controls.Add(this.accountInfo);
		this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
		this.panel.Location = new System.Drawing.Point(0, 0);
		this.panel.Name = "panel";
		this.panel.Size = new System.Drawing.Size(1000, 24);
		this.panel.TabIndex = 0;
		this.panel.Paint += new System.Windows.Forms.PaintEventHandler(this.panel_Paint);
		// 
		// speedText
		// 
		this.speedText.ImeMode = System.Windows.Forms.ImeMode.NoControl;
		this.speedText.Location = new System.Drawing.Point(636, 0);
		this.speedText.Name = "speedText";
		this.speedText.Size = new System.Drawing.Size(108, 24);
		this.speedText.TabIndex = 9;
		// 
		// timeLeftText
		// 
		this.timeLeftText.ImeMode = System.Windows.Forms.ImeMode.NoControl;
		this.timeLeftText.Location = new System.Drawing.Point(576, 0);
		this.timeLeftText.Name = "timeLeftText";
		this.timeLeftText.Size = new System.Drawing.Size(56, 16);
		this.timeLeftText.TabIndex = 6;
		this.timeLeftText.Text = "0:00:00";
		this.timeLeftText.TextAlign = System.Drawing.ContentAlignment.TopRight;
		// 
		// sizeLeftText
		// 
		this.sizeLeftText.ImeMode = System.Windows.Forms.ImeMode.NoControl;
		this.sizeLeftText.Location = new System.Drawing.Point(480, 0);
		this.sizeLeftText.Name = "sizeLeftText";
		this.sizeLeftText.Size = new System.Drawing.Size(40, 24);
		this.sizeLeftText.TabIndex = 5;
		this.sizeLeftText.Text = "388,12";
		this.sizeLeftText.TextAlign = System.Drawing.ContentAlignment.TopRight;
		// 
		// sizeLeftLabel
		// 
		this.sizeLeftLabel.BackColor = System.Drawing.Color.Transparent;
		this.sizeLeftLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
		this.sizeLeftLabel.Location = new System.Drawing.Point(416, 0);
		this.sizeLeftLabel.Name = "sizeLeftLabel";
		this.sizeLeftLabel.Size = new System.Drawing.Size(56, 23);
		this.sizeLeftLabel.TabIndex = 3;
		// 
		// speed
		// 
		this.speed.BackColor = System.Drawing.SystemColors.Control;
		this.speed.Location = new System.Drawing.Point(2, 2);
		this.speed.Name = "speed";
		this.speed.Size = new System.Drawing.Size(94, 12);
		this.speed.TabIndex = 10;
		this.speed.Click += new System.EventHandler(this.speedText_Click);
		// 
		// timeLeftLabel
		// 
		this.timeLeftLabel.BackColor = System.Drawing.Color.Transparent;
		this.timeLeftLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
		this.timeLeftLabel.Location = new System.Drawing.Point(524, 0);
		this.timeLeftLabel.Name = "timeLeftLabel";
		this.timeLeftLabel.Size = new System.Drawing.Size(52, 16);
		this.timeLeftLabel.TabIndex = 8;
		// 
		// speedLabel
		// 
		this.speedLabel.BackColor = System.Drawing.Color.Transparent;
		this.speedLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
		this.speedLabel.Location = new System.Drawing.Point(104, 0);
		this.speedLabel.Name = "speedLabel";
		this.speedLabel.Size = new System.Drawing.Size(88, 23);
		this.speedLabel.TabIndex = 1;
		this.speedLabel.Text = "Bandbreite: ";
		this.speedLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
		this.speedLabel.Click += new System.EventHandler(this.speedText_Click);
		// 
		// sizeReceivedText
		// 
		this.sizeReceivedText.BackColor = System.Drawing.Color.Transparent;
		this.sizeReceivedText.ImeMode = System.Windows.Forms.ImeMode.NoControl;
		this.sizeReceivedText.Location = new System.Drawing.Point(192, 0);
		this.sizeReceivedText.Name = "sizeReceivedText";
		this.sizeReceivedText.Size = new System.Drawing.Size(144, 24);
		this.sizeReceivedText.TabIndex = 0;
		this.sizeReceivedText.Click += new System.EventHandler(this.speedText_Click);
		// 
		// sizeReceivedLabel
		// 
		this.sizeReceivedLabel.BackColor = System.Drawing.Color.Transparent;
		this.sizeReceivedLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
		this.sizeReceivedLabel.Location = new System.Drawing.Point(352, 0);
		this.sizeReceivedLabel.Name = "sizeReceivedLabel";
		this.sizeReceivedLabel.Size = new System.Drawing.Size(72, 23);
		this.sizeReceivedLabel.TabIndex = 2;
		this.sizeReceivedLabel.Text = "Gesaugt:";
		// 
		// accountInfo
		// 
		this.accountInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
		this.accountInfo.ImeMode = System.Windows.Forms.ImeMode.NoControl;
		this.accountInfo.Location = new System.Drawing.Point(760, 0);
		this.accountInfo.Name = "accountInfo";
		this.accountInfo.Size = new System.Drawing.Size(233, 23);
		this.accountInfo.TabIndex = 11;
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
	#endregion Component Designer generated code

	#region Обновление информации

	public void timer_Tick(object sender, System.EventArgs e)
	{
		// Returns before reading server statistics when the control is hosted in the designer.
		if (DesignMode)
		{
			return;
		}

		ServerStatus.Statistics stat = ServerStatus.Instance.GetStatistics();
		
		this.sizeLeftLabel.Text = NntpUtil.FormatSize(stat.BytesReceived);
		this.sizeReceivedText.Text = (stat.SpeedText == null) ? "" : stat.SpeedText;
		// Обновим спидометр
		speed.SetSpeed(stat.Speed, stat.FlatrateRatio);
		// И надписи со скоростью подкрасим тем же цветом
		this.speedLabel.ForeColor = WinUtil.ToColor(stat.SpeedColor);
		this.sizeReceivedText.ForeColor = WinUtil.ToColor(stat.SpeedColor);

		this.timeLeftLabel.Text = NntpUtil.FormatSize(stat.SizeLeft);
		this.speedText.Text = (stat.TimeLeftText == null) ? "-" : stat.TimeLeftText;
		
		// Title taskbar
		if (ZalraDor.Instance.IsMinimizedInTray)
		{
			// The tooltip is the app name plus the speed text (only when speed is above 100), the
			// time left, and the remaining size when it is positive.
			ZalraDor.Instance.trayIcon.Text = (
				Partner.Instance.GetAppName() +
				((stat.Speed > 100 && stat.SpeedText != null) ? (" - " + stat.SpeedText) : "") +
				((stat.TimeLeftText != null) ? (" - " + stat.TimeLeftText) : "") +
				((stat.SizeLeft > 0) ? (" - " + NntpUtil.FormatSize(stat.SizeLeft)) : "")
				);
		}		

		// Обновляем заголовок окна
		if (stat.ProgressPercent != progressPercent)
		{
			progressPercent = stat.ProgressPercent;
			var appForm = ZalraDor.Instance;
			if (appForm != null)
			{
				appForm.SetWindowTitle(stat.ProgressPercent);
			}
		}

		// Обновляем строку статуса
		string newsStatus = stat.AccountStatus;
		// Reads the shared message under the same lock SetNewsStatus uses; a non-empty message
		// takes the place of the account status.
		lock (this)
		{
			if (StringUtil.IsNotEmpty(this.newsStatus))
			{
				newsStatus = this.newsStatus;
			}

		}
		accountInfo.Text = (newsStatus == null) ? "" : newsStatus;

		if (PlatformSpecific.Instance.IsWindows)
		{
			UpdateSystemStatus(stat);
		}

	}

	private ThumbnailProgressState Progress;
	private int taskbarPercent;
	private int progressPercent;

	private void UpdateSystemStatus(ServerStatus.Statistics stat)
	{
		try
		{
			// Windows 7 progress bar
			ThumbnailProgressState newProgress = ThumbnailProgressState.NoProgress;
			int newProgressPercent = 0;
			// A negative raw percent means no progress, which sends NoProgress with value 0.
			// Otherwise pause takes priority over an account error, and Normal is the fallback.
			if (stat.ProgressPercentRaw >= 0)
			{
				newProgressPercent = stat.ProgressPercentRaw;
				if (AppEvents.IsPaused)
				{
					newProgress = ThumbnailProgressState.Paused;
				}
				else if (AccountStatusUpdater.Instance.IsAccountStatusAvailable && !AccountStatusUpdater.Instance.IsAccountOK)
				{
					newProgress = ThumbnailProgressState.Error;
				}
				else
				{
					newProgress = ThumbnailProgressState.Normal;
				}
			}

			// Native taskbar calls happen only when the state or the value changes, not once per
			// tick.
			if (newProgress != Progress)
			{
				Progress = newProgress;
				Windows7Taskbar.SetProgressState(WinUtil.MainWindow.GetForm().Handle, newProgress);
			}

			if (newProgressPercent != taskbarPercent)
			{
				taskbarPercent = newProgressPercent;
				// The value is clamped into 0..100 before the cast to ulong, so 130 becomes 100
				// and -5 becomes 0.
				Windows7Taskbar.SetProgressValue(WinUtil.MainWindow.GetForm().Handle, (ulong)Math.Max(0, Math.Min(newProgressPercent,100)), 100);
			}

		}
		catch(Exception e)
		{
			AppLog.Log(e);
		}
	}

	#endregion

	private void speedText_Click(object sender, System.EventArgs e)
	{
		ToggleAppPause();
	}

	/// <summary>
	/// This never pauses; when not paused, it only opens the speed limit page, and only if the
	/// limiter is enabled.
	/// </summary>
	private void ToggleAppPause() {
		if (AppEvents.IsPaused)
		{
			AppEvents.SetPauseDownloads(false);
		}
		else if (nntp.proxy.SpeedLimitController.Instance.IsEnabled())
		{
			nntp.config.ConfigForm.DoShow(nntp.config.ConfigTarget.SpeedLimit);
		}
	}

	#region Границы элементов

	private void StatusBarPanel_Load(object sender, System.EventArgs e)
	{
		// Labels are chained left to right from speedLabel's designer position, and the timer
		// starts once layout is done.
		int next = this.speedLabel.Left;
		LayoutLabelText(ref next, speedLabel, sizeReceivedText);
		LayoutLabelText(ref next, sizeReceivedLabel, sizeLeftLabel);
		LayoutLabelText(ref next, sizeLeftText, timeLeftLabel);
		LayoutLabelText(ref next, timeLeftText, speedText);
		LayoutLabelText(ref next, null, accountInfo);
		timer.Enabled = true;
		timer.Start();
	}

	/// <summary>
	/// A label is resized to its preferred width, while a text keeps its designer width. For
	/// example, with next=104, a label of width 70 and a text of width 144, next ends at 318.
	/// </summary>
	private void LayoutLabelText(ref int next, Label label, Label text) {
		if (label != null)
		{
			label.Left = next;
			label.Width = label.PreferredWidth;
			next = label.Right;
		}
		if (text != null)
		{
			text.Left = next;
			next = text.Right;
		}
	}

	private void panel_Paint(object sender, PaintEventArgs e) {
		Image back3 = NntpApp.Images.Background3;
		if (back3 != null)
		{
			// The image is stretched over this control's client area, not the panel's.
			e.Graphics.DrawImage(back3, 0, 0, this.ClientRectangle.Width, this.ClientRectangle.Height);
		}
	}

	private void AppEvents_AppStatusChanged(object owner, string newsStatus)
	{
		SetNewsStatus(owner, newsStatus);
	}

	/// <summary>Обновляем значения переменных скоростей.</summary>
	private static void Update_ConfigChanged() {
		ConnectionSpeed = AppConfig.Instance.GetConnectionSpeed();
	}

	#endregion

}
}
