using System;
using System.IO;
using NntpApp.nntp;
using NntpApp.util;

namespace NntpApp {
	/// <summary>
	/// The program's start and its command line.
	/// </summary>
	public static partial class Program {
		/// <summary>
		/// The platform and app singletons must be set before RunApplication, which uses them.
		/// </summary>
		[STAThread]
		public static void Main(string[] args) {
			PlatformSpecific.Instance = new PlatformSpecificWindows();
			AppSpecific.Instance = new ZalraDor.AppSpecificZalraDor();

			PlatformSpecific.Instance.RunApplication(args);
		}

		/// <summary>
		/// Hands the command line on to the running program: a link with the app scheme, an
		/// existing .nzb file, "--standby" or "--active"; anything else is ignored. When no other
		/// instance runs, the commands wait for this one's main window.
		/// </summary>
		public static void ProcessCommandLine(string cmdline) {
			if (StringUtil.IsEmpty(cmdline))
				return;

			if (cmdline.StartsWith(Settings.PROTOCOL_SCHEME + "://")) {
				ZalraDorController.Instance.OpenZalradorLink(cmdline);
			} else if (FileNameUtil.IsExtension(cmdline, AppFileConstants.NZB_FILE_EXT) && FileUtil.ExistsFile(cmdline)) {
				// The list is opened from a copy in the temp folder, so the caller can remove or
				// change the original; if copying fails, the original path is used.
				ZalraDorController.Instance.OpenNZBFile(CreateTempCopy(cmdline));
			} else if (cmdline == "--standby") {
				ZalraDorController.Instance.Pause(true);
			} else if (cmdline == "--active") {
				ZalraDorController.Instance.Pause(false);
			}
		}

		private static string CreateTempCopy(string file) {
			try {
				string newfilename = FileNameUtil.MakeUnique(Path.GetTempPath(), FileNameUtil.GetFilenameWithoutFolder(file));
				File.Copy(file, newfilename, true);
				return newfilename;
			} catch (Exception ex) {
				AppLog.Log(ex);
				return file;
			}
		}
	}
}
