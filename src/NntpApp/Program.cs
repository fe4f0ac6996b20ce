using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using NntpApp.nntp;
using NntpApp.util;

namespace NntpApp {
	/// <summary>
	/// The program's start on Windows Forms, its folders, its language and the rights of the
	/// signed-in account.
	/// </summary>
	public static partial class Program {
		#region variables
		/// <summary>
		/// Names a folder that replaces the configuration folder (for tests and CI runs).
		/// </summary>
		public const string CfgPathVariable = "NNTPAPP_CFGPATH";
		public const string lang_option = "-lang=";

		public static string	AppPath = AppDomain.CurrentDomain.BaseDirectory;

		private static string	cfgPath;
		private static Mutex	mutex;
		private static readonly ManualResetEvent exitEvent = new ManualResetEvent(false);

		public static bool		IsAdmin;
		public static bool		IsChatAdmin;
		public static bool		IsFreezoneAdmin;
		public static bool		RenameAllowed;
		public static bool		UploadAllowed;
		#endregion

		#region public methods
		/// <summary>
		/// The folder of the user's settings and logs; the environment variable NNTPAPP_CFGPATH
		/// replaces it when set.
		/// </summary>
		public static string CfgPath {
			get {
				string path = Environment.GetEnvironmentVariable(CfgPathVariable);
				if (StringUtil.IsNotEmpty(path))
					return Path.GetFullPath(path);
				if (cfgPath == null)
					cfgPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ZalraDor");
				return cfgPath;
			}
			set { cfgPath = value; }
		}

		/// <summary>
		/// The arguments as one line: a link, a .nzb file, --standby, --active and -lang=xx; an
		/// empty string when there are none.
		/// </summary>
		public static string GetCommandLineParam(string[] args) {
			if (args == null)
				return "";
			return String.Join(" ", args).Trim();
		}

		/// <summary>
		/// Sets the program's language (Settings.Language) as the culture of the calling thread,
		/// so texts and formats of this thread follow it.
		/// </summary>
		public static void SetLanguage() {
			try {
				CultureInfo culture = CultureInfo.GetCultureInfo(Settings.Language);
				Thread.CurrentThread.CurrentUICulture = culture;
				Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(Settings.Language);
			} catch (Exception ex) {
				AppLog.Log("SetLanguage " + Settings.Language, ex);
			}
		}

		/// <summary>
		/// Takes the rights of the account from its mode: a list of "admin", "chatadmin",
		/// "freezoneadmin", "rename" and "upload", separated by commas; anything else gives none.
		/// </summary>
		public static void SetAdminPermissions(string mode) {
			string[] flags = (mode == null ? "" : mode.ToLower()).Split(new char[] { ',', ' ', ';' }, StringSplitOptions.RemoveEmptyEntries);

			IsAdmin = Array.IndexOf(flags, "admin") != -1;
			IsChatAdmin = IsAdmin || Array.IndexOf(flags, "chatadmin") != -1;
			IsFreezoneAdmin = IsAdmin || Array.IndexOf(flags, "freezoneadmin") != -1;
			RenameAllowed = IsAdmin || Array.IndexOf(flags, "rename") != -1;
			UploadAllowed = IsAdmin || Array.IndexOf(flags, "upload") != -1;
			AppLog.Trace("app", "SetAdminPermissions(" + mode + ")");
		}

		/// <summary>
		/// False when another program of this user already holds the mutex.
		/// </summary>
		public static bool CreateMutex() {
			bool created;
			Mutex m = new Mutex(true, "NntpApp-" + GetAppNameLink() + "-" + Environment.UserName, out created);
			if (created)
				mutex = m;
			else
				m.Close();
			return created;
		}

		public static void ReleaseMutex() {
			if (mutex != null) {
				mutex.ReleaseMutex();
				mutex.Close();
				mutex = null;
			}
		}

		/// <summary>
		/// Without a window the program serves its web interface until DoExit is called.
		/// </summary>
		public static void RunWebGUI() {
			AppLog.Log("Running without window, web interface only");
			exitEvent.WaitOne();
		}

		/// <summary>
		/// Ends the program, with or without a window.
		/// </summary>
		public static void DoExit() {
			AppLog.Log("Program.DoExit");
			exitEvent.Set();
			if (PlatformSpecific.Instance.IsGUI)
				PlatformSpecific.Instance.ExecuteInMainThreadNoWait(ExitWindows);
		}

		private static void ExitWindows() {
			// Asked for from outside (the web control, an update's setup): nobody is asked.
			WinUtil.MainWindow.CloseConfirmation = false;
			// Under Mono a quit asked within a modal screen's loop (the account wizard's) is lost for
			// the window's loop: the screen is closed first, and the exit asked once its loop has ended.
			Form modal = System.Linq.Enumerable.LastOrDefault(System.Linq.Enumerable.Cast<Form>(Application.OpenForms), f => f.Modal);
			if (modal == null) {
				Application.Exit();
				return;
			}
			modal.Close();
			System.Windows.Forms.Timer wait = new System.Windows.Forms.Timer();
			wait.Interval = 100;
			wait.Tick += delegate {
				if (!modal.Modal) {
					wait.Stop();
					ExitWindows();
				}
			};
			wait.Start();
		}

		public static void Application_ThreadException(object sender, ThreadExceptionEventArgs e) {
			AppLog.Log("Application_ThreadException", e.Exception);
			AppEvents.Error(e.Exception);
		}

		public static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e) {
			AppLog.Log("CurrentDomain_UnhandledException (terminating: " + e.IsTerminating + ")", e.ExceptionObject as Exception);
			AppLog.FlushLogFile();
		}
		#endregion

		#region private methods
		private static string GetAppNameLink() {
			return nntp.server.Partner.Instance == null ? "NntpApp" : nntp.server.Partner.Instance.GetAppNameLink();
		}

		#endregion
	}
}
