/*
 * Base form for the main window: on each visible resize it records window state and size, writes
 * them to AppConfig and reruns InitMainLayout. It also asks for exit confirmation and reacts to
 * low disk space in the download folder. A ManualResetEvent set on Shown gates that handler, so a
 * NotEnoughSpaceLeft message that arrives before the form is shown blocks its firing thread until
 * the form appears; it then pauses downloads and shows the warning. Subclasses supply the tray
 * icon, tab control, title and layout.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using NntpApp.controls;
using NntpApp.nntp;
using NntpApp.nntp.config;

namespace NntpApp.util {
	public abstract class MainWindow : Form {
		public bool closeConfirmation = true;
		public static Icon AppIcon;
		protected FormWindowState oldWindowState;
		protected Size oldWindowSize;

		/// <summary>
		/// Nothing resets this after Shown sets it, so later waits return at once.
		/// </summary>
		private readonly ManualResetEvent hasShown = new ManualResetEvent(false);
		private bool isMinimizedInTray;

		protected bool listenWindowResize;
		protected XResource resources;

		private static ThreadStart folderWarningAction;

		public MainWindow() {
			resources = new XResource("Main Window");
			Shown += delegate { HasShown.Set(); };
			
			AppEvents.DownloadFolderChanged += delegate(DownloadFolderMessage message) {
				if(message == DownloadFolderMessage.NotEnoughSpaceLeft) {
					// Blocks the thread that raised the event until Shown has fired, so the
					// warning never comes before the window.
					HasShown.WaitOne();
					AppEvents.SetPauseDownloads(true);
					ShowDownloadFolderWarning();
				}
			};

			Resize += Handle_Resize;
		}

		private ManualResetEvent HasShown => hasShown;

		public bool CloseConfirmation {
			get => closeConfirmation;
			set => closeConfirmation = value;
		}

		public bool IsMinimizedInTray => isMinimizedInTray;

		private void Handle_Resize(Object sender, EventArgs e) {
			AppLog.Trace("form", "MainWindow_resize: size is " + Size);
			AppLog.Trace("form", "MainWindow_resize: windowState is " + WindowState);
			AppLog.Trace("form", "MainWindow_resize: visible=  " + Visible);

			if(!Visible) {
				return;
			}

			// Minimized is never stored, so RestoreWindowState after a minimize returns to Normal
			// or Maximized.
			if(WindowState != FormWindowState.Minimized) {
				oldWindowState = WindowState;
			}

			// Only a Normal window's size is saved. A maximized size never overwrites it, so
			// restoring goes back to the last Normal size.
			if(listenWindowResize && WindowState == FormWindowState.Normal) {
				AppConfig.Instance.Set("window.size.width", Width);
				AppConfig.Instance.Set("window.size.height", Height);
				oldWindowSize = Size;
			}

			if(WindowState == FormWindowState.Minimized && AppConfig.Instance.GetMinimizeTray()) {
				PlatformSpecificNntpApp.Instance.SetMinimizedToTray(true);
			}

			if(WindowState == FormWindowState.Normal) {
				AppConfig.Instance.SetWindowMaximized(false);
			}

			if(WindowState == FormWindowState.Maximized) {
				AppConfig.Instance.SetWindowMaximized(true);
			}

			InitMainLayout();
		}

		protected virtual void InitMainLayout() { }

		public abstract NotifyIcon TrayIcon { get; }

		public abstract void SetWindowTitle(int percent);

		public Control GetControl() {
			return this;
		}

		public Icon GetIcon() {
			return Icon;
		}

		public Form GetForm() {
			return this;
		}

		public bool CheckContainsFocus() {
			return ContainsFocus;
		}

		public abstract XTabControl GetTabControl();

		public void Exit() {
			// Cleared before Close so that closing code reading this flag sees it switched off.
			CloseConfirmation = false;
			Close();
		}

		public void RestoreWindowState() {
			WindowState = oldWindowState;
			Size = oldWindowSize;
		}

		protected bool ConfirmExitApp() {
			if(AppConfig.Instance.GetConfirmExit()) {
				var result = MessageBox.Show(this, resources["ask_close"], resources["ask_close_title"], MessageBoxButtons.YesNo,
				                             MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
				return result == DialogResult.Yes;
			}

			return true;
		}

		/// <summary>
		/// Returns at once: a new thread passes the check to RunInMainThreadWait and waits there
		/// instead of the caller.
		/// </summary>
		protected void StartDelayedAccountWizardCheck(bool showAccountWizardIfNecessary, bool showTrialExpiredIfNecessary) {
			ThreadUtil.StartThread("AccountWizard",
							new ThreadStart(delegate {
								ThreadUtilWindows.RunInMainThreadWait(new ThreadStart(() =>
									AppCommandsWindows.Instance.CheckAccountConfigured(showAccountWizardIfNecessary, showTrialExpiredIfNecessary)));
							}));
		}

		private void ShowDownloadFolderWarning() {
			// Built once and cached in a static field shared by all instances. It shows the
			// warning and then opens the files-folder settings.
			if(folderWarningAction == null) {
				folderWarningAction = () => {
					var resources = new XResource("Free Disk Space");
					MessageBox.Show(WinUtil.MainWindow.GetControl(), resources["folder"], resources["folder_title"], MessageBoxButtons.OK, MessageBoxIcon.Warning);
					AppCommands.Instance.ShowConfigForm(ConfigTarget.FilesFolder);
				};
			}

			ThreadUtilWindows.RunInMainThreadWait(folderWarningAction);
		}
	}
}
