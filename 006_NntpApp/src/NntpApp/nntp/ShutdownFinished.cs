/*
 * Lets the user arm an automatic program exit that fires once downloads have finished. SetEnabled
 * asks for confirmation through ShutdownStartForm and starts a single background thread running
 * CheckShutdown, guarded by isRunning under a lock. That thread polls IsDownloadRunning, which
 * asks the task download scheduler and the auto-download manager, and after three idle checks in a
 * row calls DoShutdown. DoShutdown uses Invoke to run DoShutdownImpl on the thread of
 * ZalraDor.Instance. DoShutdownImpl then either closes that form or shows a countdown and passes
 * the configured ShutdownMode to PlatformSpecific.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using NntpApp.forms;
using NntpApp.util;

namespace NntpApp.nntp {

    /// <summary>
    /// Helper class for providing the program exit after all downloads are done.
    /// </summary>
    public class ShutdownFinished {
        static private XResource R = new XResource("NntpApp.nntp.res.ShutdownFinished");
        static public ShutdownFinished Instance = new ShutdownFinished();
        /// <summary>
        /// Both flags are shared by the caller's thread and the polling thread. isEnabled arms the
        /// shutdown, and isRunning records that the polling thread exists so that a second one is
        /// not started.
        /// </summary>
        private volatile bool isEnabled = false;
        private volatile bool isRunning = false;

        private ShutdownFinished() {
        }

        /// <summary>
        /// Check if shutdown enabled.
        /// </summary>
        public bool Enabled {
            get {
                return isEnabled;
            }
        }

        /// <summary>
        /// Enable/disable shutdown.
        /// </summary>
        public bool SetEnabled(bool setEnabled) {
            if (!setEnabled) {
                isEnabled = false;
            }
            // Enabling needs a running download unless developer features are on. Otherwise only a
            // message is shown and isEnabled keeps its previous value. When a download is running,
            // isEnabled becomes true only if the dialog returns OK.
            if (setEnabled) {
                if (!IsDownloadRunning() && !Settings.DeveloperFeaturesEnabled) {
                    MsgNoDownloadRunning();
                } else {
                    using (ShutdownStartForm dlg = new ShutdownStartForm()) {
                        isEnabled = (dlg.ShowDialog(ZalraDor.Instance) == DialogResult.OK);
                    }
                }
            }
            // The lock makes the check and set of isRunning one step, so two calls cannot start
            // two threads. The thread keeps looping once started, so later calls only flip
            // isEnabled.
            lock (this) {
                if (isEnabled && !isRunning) {
                    isRunning = true;
                    ThreadUtil.StartThread("ShutdownFinished", new ThreadStart(this.CheckShutdown));
                }
            }
            return isEnabled;
        }

        /// <summary>
        /// Check if a download is running.
        /// </summary>
        public bool IsDownloadRunning() {
            if (!NntpApp.task.TaskDownloadScheduler.Instance.NoTasksRunning()) {
                return true;
            }
            if (NntpApp.nntp.autodl.AutoDownloadManager.Instance.IsRunning()) {
                return true;
            }
            return false;
        }

        private void MsgNoDownloadRunning() {
            MessageBox.Show(ZalraDor.Instance, R["NoDownloadRunning"], R["NoDownloadRunningTitle"], MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Background thread which shutdowns the program when all downloads are done.
        /// </summary>
        public void CheckShutdown() {
            try {
                Program.SetLanguage();
                // Counts consecutive idle checks. For example, if downloads end just after a
                // check, the next three checks 5 s apart all find none, so shutdown starts about
                // 15 s later. Any running download resets the count to 0.
                int noDownloadCount = 0;
                while (true) {
                    if (!isEnabled) {
                        noDownloadCount = 0;
                        Thread.Sleep(15 * 1000);
                    } else {
                        Thread.Sleep(5 * 1000);
                        if (IsDownloadRunning()) {
                            noDownloadCount = 0;
                        } else {
                            ++noDownloadCount;
                            if (noDownloadCount >= 3) {
                                // The shutdown is disarmed before DoShutdown runs. If the
                                // countdown is cancelled, the loop falls back to the 15 s idle
                                // branch instead of calling DoShutdown again.
                                isEnabled = false;
                                DoShutdown();
                            }
                        }
                    }
                }
            } catch (Exception ex) {
                // Clearing isRunning lets the next SetEnabled(true) start a fresh thread.
                isEnabled = false;
                isRunning = false;
                AppLog.Log("ShutdownFinished", ex);
            }
        }

        /// <summary>
        /// Main program exit when all downloads are done.
        /// </summary>
        public void DoShutdown() {
            AppLog.Trace("ShutdownFinished.DoShutdown 1", "ZalraDor.Instance.InvokeRequired: " + ZalraDor.Instance.InvokeRequired);
            // Invoke blocks this polling thread until DoShutdownImpl has finished on the thread
            // that owns ZalraDor.Instance, where the dialogs and Close run.
            ZalraDor.Instance.Invoke(new ThreadStart(this.DoShutdownImpl));
        }

        /// <summary>
        /// Main program exit when all downloads are done.
        /// </summary>
        private void DoShutdownImpl() {
            AppLog.Trace("ShutdownFinished.DoShutdown 2", "ZalraDor.Instance.InvokeRequired: " + ZalraDor.Instance.InvokeRequired);
            try {
                ShutdownMode mode = AppConfig.Instance.GetShutdownMode();
                if (mode == ShutdownMode.Quit) {
                    // Quit mode clears CloseConfirmation before Close, so no confirmation stops
                    // the exit. Other modes first show a countdown the user can abort, and
                    // aborting returns without calling PlatformSpecific.
                    ZalraDor.Instance.CloseConfirmation = false;
                    ZalraDor.Instance.Close();
                } else {
                    using (ShutdownCountDownForm dlg = new ShutdownCountDownForm()) {
                        dlg.ShowDialog(ZalraDor.Instance);
                        if (!dlg.Shutdown) {
                            return;
                        }
                    }
                    PlatformSpecific.Instance.Shutdown(mode);
                }
            } catch (Exception ex) {
                AppLog.Log("ShutdownFinished.DoShutdown", ex);
            }
        }
    }
}
