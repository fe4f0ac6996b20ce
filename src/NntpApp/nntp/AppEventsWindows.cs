/*
 * Startup and shutdown hooks for the Windows build. The config setup reads an optional partner
 * file, initialises the app config, makes sure the config folder exists and picks the UI language.
 * Language comes from the saved config first, then a command-line option, then English. Init
 * registers an RPC server lookup and hands AppEvents.Init a list of delegates, each starting one
 * service or handler. Exit hands over one delegate that hides the main form. The error handler
 * logs every reported exception and shows a warning box only for login or server failures.
 */
using System;
using NntpApp.forms;
using NntpApp.nntp;
using NntpApp.nntp.api;
using NntpApp.nntp.autodl;
using NntpApp.nntp.bookmark;
using NntpApp.nntp.scheduler;
using NntpApp.nntp.server;
using NntpApp.util;
using NntpApp.web;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace NntpApp.nntp {
    public static class AppEventsWindows {

        /// <summary>
        /// Lighter variant of InitMainConfig that only sets the started flag and reads the partner
        /// file. It ignores cmdline and silently discards any exception.
        /// </summary>
        public static void InitSetupConfig(string cmdline) {
            try {
                Settings.Started = true;
                ReadPartnerFile();
            } catch { }
            return;
        }

        public static void InitMainConfig(string cmdline) {
            try {
                Settings.Started = true;
                ReadPartnerFile();
                // Each step has its own try, so a failed config load or folder creation does not
                // stop language setup. InitLanguage has no guard of its own, so its failures reach
                // the outer catch and are logged.
                try {
                    AppConfig.Instance.Init();
                } catch { }
                try {
                    if (!Directory.Exists(Program.CfgPath)) {
                        Directory.CreateDirectory(Program.CfgPath);
                    }
                } catch { }
                InitLanguage(cmdline);
            }
            catch(Exception e) {
                AppLog.Log("Error: InitMainConfig", e);
            }
            return;
        }

        /// <summary>
        /// Line one of the file is the partner ID, trimmed. Line two sets the partner type only if
        /// it is exactly one character long, untrimmed, so "A " is ignored. An optional third line
        /// is a language code. A file with a single line sets nothing.
        /// </summary>
        private static void ReadPartnerFile() {
            try {
                string file = Path.Combine(Application.StartupPath, "partner.cfg");
                if (File.Exists(file)) {
                    string[] lines = File.ReadAllLines(file);
                    if (lines.Length >= 2) {
                        Settings.PartnerID = lines[0].Trim();
                        if (lines[1].Length == 1) {
                            Settings.PartnerType = lines[1][0];
                        }
                    }
                    if (lines.Length >= 3) {
                        // On the main config path, InitLanguage runs afterwards and calls
                        // Settings.InitLanguage again, so this value only lasts on the setup path.
                        Settings.InitLanguage(lines[2].Trim());
                    }
                }
            } catch(Exception e) {
                AppLog.Log(e);
            }
            // Guarded separately, so partner init still runs with whatever Settings already holds
            // when the file is missing or unreadable.
            try {
                ZalraDorPartner.InitPartner(Settings.PartnerType, Settings.PartnerID);
            } catch (Exception e) {
                AppLog.Log(e);
            }
        }

        /// <summary>
        /// Example: the config has no language and cmdline holds the option followed by "DE", so
        /// "de" is saved and applied. Because the language is then stored, later command-line
        /// options are never consulted.
        /// </summary>
        public static void InitLanguage(string cmdline) {
            AppLog.Log("InitLanguage - cmdline: " + cmdline);
            string lang = AppConfig.Instance.GetLanguage();
            AppLog.Log("InitLanguage - lang read from config: " + lang);
            if (StringUtil.IsEmpty(lang)) {
                lang = GetLanguageFromCmdLine(cmdline);
                AppLog.Log("InitLanguage - lang initialized from cmdline: " + lang);
                if (StringUtil.IsNotEmpty(lang)) {
                    AppConfig.Instance.SetLanguage(lang); //first start, language is saved to config
                    AppConfig.Instance.Save();
                }
            }
            if (StringUtil.IsEmpty(lang)) {
                lang = "en"; //first start in case we did not get a language id
                AppConfig.Instance.SetLanguage(lang); //first start, language is saved to config
                AppConfig.Instance.Save();
            }
            Settings.InitLanguage(lang);
        }

        /// <summary>
        /// Takes the two characters right after the first occurrence of Program.lang_option and
        /// lowercases them. Only the eight listed codes are accepted. Anything else, including "en"
        /// or fewer than two remaining characters, returns null so the caller falls back.
        /// </summary>
        public static string GetLanguageFromCmdLine(string cmdline) {
            if (StringUtil.IsEmpty(cmdline)) {
                return null;
            }
            int idx = cmdline.IndexOf(Program.lang_option);
            if (idx == -1) {
                return null;
            }
            string tmp = cmdline.Substring(idx + Program.lang_option.Length);
            if (tmp.Length < 2) {
                return null;
            }
            tmp = tmp.Substring(0, 2).ToLower();
            if (tmp == "de") {
                return "de";
            }
            else if (tmp == "fr") {
                return "fr";
            }
            else if (tmp == "zh") {
                return "zh";
            }
            else if (tmp == "it") {
                return "it";
            }
            else if (tmp == "ja") {
                return "ja";
            }
            else if (tmp == "pt") {
                return "pt";
            }
            else if (tmp == "ru") {
                return "ru";
            }
            else if (tmp == "es") {
                return "es";
            }
            else {
                return null;//en
            }
        }

        public static void Init() {
            // Assigned before the startup delegates are handed over. Each wrapper below forwards
            // to one service's Init or Run.
            AppEvents.GetRpcServerForType = new GetRpcServerForTypeHandler(ZalraDorSettings.GetRpcServerForType);
            AppEvents.Init(new ThreadStart[] { new ThreadStart(BookmarkExistsWorker), new ThreadStart(DownloadFolderWatcher), new ThreadStart(AutoDownloadWorker), 
                new ThreadStart(DeleteEmptyThread), new ThreadStart(WebServer), new ThreadStart(APIServer), 
                new ThreadStart(RulesTimer), new ThreadStart(ErrorEventHandler), new ThreadStart(SystemCategoryCleanUp) });
        }
        private static void BookmarkExistsWorker() {
            BookmarkExistsCheck.Instance.Run();
        }
        private static void DownloadFolderWatcher() {
            util.DownloadFolderWatcher.Instance.Init();
        }
        private static void AutoDownloadWorker() {
            AutoDownloadManager.Instance.Init();
        }
        private static void DeleteEmptyThread() {
            DeleteEmptyFoldersThread.Instance.Init();
        }
        private static void WebServer() {
            web.WebServer.Instance.Init();
        }
        private static void APIServer() {
            api.APIServer.Instance.Init();
        }
        private static void RulesTimer() {
            SchedulerTimer.Instance.Init();
        }
        private static void ErrorEventHandler() {
            AppEvents.AppError += new AppError(AppEvents_AppError);
        }
        private static void SystemCategoryCleanUp() {
            SystemCategoryUtil.DeleteOldNewsgroupWizardCategories();
        }

        public static void Exit() {
            AppEvents.Exit(new ThreadStart[] { new ThreadStart(ExitAppThread) });
        }

        /// <summary>
        /// Hides the main form rather than closing it, and only for the Windows or Mac GUI when the
        /// form instance exists.
        /// </summary>
        private static void CloseForm() {
            if (PlatformSpecific.Instance.IsWindowsGUI || PlatformSpecific.Instance.IsMacGUI) {
                if (ZalraDor.forms.ZalraDorForm.Instance != null) {
                    ZalraDor.forms.ZalraDorForm.Instance.Visible = false;
                }
            }
        }

        private static void AppEvents_AppError(Exception e) {
            AppLog.Log(e);
            bool dsb = false;
            // Only AppException carries a code, so other exception types are logged and nothing is
            // shown.
            if (e is AppException) {
                AppException ex = (AppException)e;
                if (ex.Code == ErrorCode.ErrLoginFailed || ex.Code == ErrorCode.ErrServer) {
                    dsb = true;
                }
            }
            if (dsb) {
                // Posted to the main thread without waiting, so the thread reporting the error is
                // not blocked by the dialog. The main form is the owner.
                ThreadUtilWindows.RunInMainThreadNoWait(delegate {
                    MessageBox.Show(ZalraDor.forms.ZalraDorForm.Instance, e.Message, XResource.MSGBOX_TITLE_ZalraDor, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                });
            }
        }
        private static void ExitAppThread() {
            CloseForm();
        }

    }
}
