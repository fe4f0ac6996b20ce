/*
 * Checks for a newer application version on a background thread, only on Windows or Mac, with at
 * most one check running at a time. Run stores the mode and starts Exec behind a lock-guarded
 * running flag. Exec skips the check when no account is configured, and otherwise gets the result
 * from GetNewVersion. It then marshals to the main form's UI thread to show a new-version dialog,
 * or a "no update" message for user-requested and post-register checks. The flag is cleared when
 * Exec ends, whatever the outcome.
 */
using System;

using NntpApp.util;
using NntpApp.forms;
using System.Threading;
using System.Windows.Forms;
using NntpApp.nntp.server;
using NntpApp.update;

namespace NntpApp.nntp.update
{
    public class UpdateCheck
    {
        /// <summary>
        /// Single shared instance; the private constructor prevents others.
        /// </summary>
        public static readonly UpdateCheck Instance = new UpdateCheck();

        /// <summary>
        /// Set under the lock in Run and reset in Exec's finally, which lets a later Run start a
        /// new check.
        /// </summary>
        private bool running;
        /// <summary>
        /// Written by Run and read on the worker thread by Exec and ShowNewVersion.
        /// </summary>
        private UpdateCheckMode mode;
        private delegate void ShowNewVersionDelegate(UpdateVersionInfo version);

        private UpdateCheck()
        {
            this.running = false;
        }

        public void Run(UpdateCheckMode mode)
        {
            if (!PlatformSpecific.Instance.IsWindows && !PlatformSpecific.Instance.IsMac)
            {
                // nur fuer Windows und Mac
                return;
            }
            lock (this)
            {
                // A Run call made while a check is still running is ignored, and its mode is
                // discarded.
                if (!this.running)
                {
                    this.running = true;
                    this.mode = mode;
                    ThreadUtil.StartThread("1658", new ThreadStart(Exec));
                }
            }
        }

        private void Exec()
        {
            try
            {
                // Returning early still reaches the finally, so the running flag is reset.
                if (AppConfig.Instance.IsAccountConfigured == false)
                {
                    // login noch nicht konfiguriert => nicht ausfuehren
                    return;
                }

                UpdateVersionInfo nv = GetNewVersion(this.mode);
                if (nv == null)
                {
                    // Other modes, including Silent, stay quiet when no newer version is found.
                    if (this.mode == UpdateCheckMode.UserRequest || this.mode == UpdateCheckMode.PostRegister) 
                    {
                        if (!ZalraDor.forms.ZalraDorForm.Instance.IsDisposed)
                        {
                            ZalraDor.forms.ZalraDorForm.Instance.Invoke(new ThreadStart(this.ShowMsgNoNewVersion));
                        }
                    }
                }
                else
                {
                    if (!ZalraDor.forms.ZalraDorForm.Instance.IsDisposed)
                    {
                        // Waits for the main form's startPhaseFinished signal; this blocks only
                        // the worker thread.
                        ZalraDor.forms.ZalraDorForm.Instance.startPhaseFinished.WaitOne();
                        // Invoke is synchronous and the dialog is modal, so running stays true
                        // until the user closes the dialog.
                        ZalraDor.forms.ZalraDorForm.Instance.Invoke(new ShowNewVersionDelegate(this.ShowNewVersion), new Object[] { nv });
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are logged rather than shown to the user.
                AppLog.Log("1678", e);
            }
            finally
            {
                this.running = false;
            }
        }

        private void ShowNewVersion(UpdateVersionInfo newVersion) 
        {
            try 
	        {
                NewVersionForm f = new NewVersionForm(newVersion, this.mode);
                ZalraDor.forms.ZalraDorForm.Instance.AddOwnedForm(f);
                f.ShowDialog(ZalraDor.forms.ZalraDorForm.Instance);
            }
            catch (Exception e)
            {
                AppLog.Log("1706", e);
            }
        }

        private void ShowMsgNoNewVersion() 
        {
            try 
	        {
                DownloadUpdateForm.ShowMsgNoUpdate();
            }
            catch (Exception e)
            {
                AppLog.Log("1734", e);
            }
        }

        /// <summary>
        /// Returns null when the server reports nothing, or when the reported version is not newer
        /// than the running one. The busy cursor is shown only for non-silent modes and is cleared
        /// in the finally.
        /// </summary>
        private UpdateVersionInfo GetNewVersion(UpdateCheckMode mode)
        {
            if (mode != UpdateCheckMode.Silent)
	        {
        		// busy cursor
        		WinUtil.SetBusy(true);
	        }
            try
            {
                using (RpcClient client = new RpcClient(RpcClient.ServerType.zalraDorKeepAliveCheck))
                {
                    UpdateVersionInfo version = client.UpdateCheck(mode);
                    if (version != null && version.IsNewerThanCurrentVersion == false)
                    {
                        // nur neuere Versionen interessieren
                        version = null;
                    }
                    return version;
                }
            }
            finally
            {
                if (mode != UpdateCheckMode.Silent)
                {
                    WinUtil.SetBusy(false);
                }
            }
        }
	}
}
