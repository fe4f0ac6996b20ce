/*
 * Watches for running downloads and, once none has been seen for a while, closes the application
 * or shuts down the computer. SetEnabled sets a shared enabled flag after a confirmation dialog,
 * and the first time the flag is true it starts one background thread that runs CheckShutdown.
 * That loop keeps going and only sleeps while the flag is false. When it finds the download
 * scheduler and the auto download manager idle three checks in a row, it clears the flag and
 * DoShutdown hands control to the UI thread. There the configured mode either closes the main
 * window or shows a countdown dialog before the platform shutdown.
 */
using System;
using System.Threading;
using System.Windows.Forms;

using NntpApp.forms;
using NntpApp.nntp;
using NntpApp.task;
using NntpApp.util;

namespace NntpApp.scheduler {

public class ShutdownFinished {
	private static XResource resources = new XResource("Shutdown Finished");

	public static ShutdownFinished Instance = new ShutdownFinished();

	/// <summary>
	/// Both flags are volatile because the UI thread writes them while the watcher thread reads
	/// them.
	/// </summary>
	private volatile bool enabled;
	private volatile bool threadRunning;

	private ShutdownFinished() {}

	public bool Enabled {
		get { return enabled; }
	}

	public bool SetEnabled(bool setEnabled) {
		if (!setEnabled) {
			enabled = false;
		}
		if (setEnabled) {
			if (!IsDownloadRunning()) {
				// With no download running, only developer builds get the dialog; otherwise an
				// info box is shown and enabled keeps its previous value.
				if (!Settings.DeveloperFeaturesEnabled) {
					ShowInfoNotRunning();
				} else {
					using (ShutdownStartForm form = new ShutdownStartForm()) {
						DialogResult result = form.ShowDialog(WinUtil.MainWindow.GetForm());
						enabled = (result == DialogResult.OK);
					}
				}
			} else {
				using (ShutdownStartForm form = new ShutdownStartForm()) {
					DialogResult result = form.ShowDialog(WinUtil.MainWindow.GetForm());
					enabled = (result == DialogResult.OK);
				}
			}
		}
		// The lock stops two calls from both starting a watcher; threadRunning stays true while
		// the loop runs, so a later enable reuses the same thread.
		lock (this) {
			if (enabled && !threadRunning) {
				threadRunning = true;
				ThreadUtil.StartThread("ShutdownPC", new ThreadStart(this.CheckShutdown));
			}
		}
		return enabled;
	}

	public bool IsDownloadRunning() {
		if (!TaskDownloadScheduler.Instance.NoTasksRunning()) {
			return true;
		} else if (nntp.autodl.AutoDownloadManager.Instance.IsRunning()) {
			return true;
		}
		return false;
	}

	private void ShowInfoNotRunning() {
		MessageBox.Show(WinUtil.MainWindow.GetForm(),
			resources["nodl_msg"], resources["nodl_title"],
			MessageBoxButtons.OK, MessageBoxIcon.Information);
	}

	public void CheckShutdown() {
		try {
			Program.SetLanguage();
			// Counts consecutive idle checks; with 5-second sleeps, three idle checks mean
			// shutdown after about 15 seconds without downloads.
			int isRunningCount = 0;
			while (true) {
				if (!enabled) {
					isRunningCount = 0;
					Thread.Sleep(15000);
				} else {
					Thread.Sleep(5000);
					if (IsDownloadRunning()) {
						isRunningCount = 0;
					} else {
						isRunningCount++;
						if (isRunningCount >= 3) {
							// The flag is cleared before DoShutdown, so a cancelled countdown does
							// not trigger again until SetEnabled(true) is called.
							enabled = false;
							DoShutdown();
						}
					}
				}
			}
		} catch (Exception e) {
			enabled = false;
			// Resetting threadRunning lets the next SetEnabled(true) start a fresh watcher thread.
			threadRunning = false;
			AppLog.Log("Shutdown", e);
		}
	}

	public void DoShutdown() {
		AppLog.Trace("app", "DoShutDown: invoke required= " + WinUtil.MainWindow.GetForm().InvokeRequired);
		// Invoke blocks this watcher thread until _DoShutdown2 has finished on the UI thread.
		WinUtil.MainWindow.GetForm().Invoke(new ThreadStart(this._DoShutdown2));
	}

	private void _DoShutdown2() {
		AppLog.Trace("app", "DoShutDown2: invoke required= " + WinUtil.MainWindow.GetForm().InvokeRequired);
		try {
			ShutdownMode mode = AppConfig.Instance.GetShutdownMode();
			if (mode == ShutdownMode.Exit) {
				WinUtil.MainWindow.CloseConfirmation = false;
				WinUtil.MainWindow.GetForm().Close();
			} else {
				AppLog.Trace("shutdownfinished", "about to open shutdown countdown form");
				using (ShutdownCountDownForm form = new ShutdownCountDownForm()) {
					form.ShowDialog(WinUtil.MainWindow.GetForm());
					AppLog.Trace("shutdownfinished", "shutdown countdown form.endmodal finished. ");
					// Leaving the countdown without the Shutdown flag set skips the platform
					// shutdown; the watcher stays disabled.
					if (!form.Shutdown) {
						return;
					}
				}
				PlatformSpecific.Instance.Shutdown(mode);
			}
		} catch (Exception e) {
			AppLog.Log("Shutdown2",e);
		}
	}
}
}
