using System;
using System.Collections.Generic;
using NntpApp.nntp.config;
using NntpApp.nntp.scheduler;
using NntpApp.util;

namespace NntpApp.nntp {
	/// <summary>
	/// The commands the menus, toolbars, web interface and partner API call. AppCommandsWindows
	/// carries them out with forms; Instance is set when the main window is made.
	/// </summary>
	public abstract class AppCommands {
		#region variables
		public static AppCommands Instance;

		public static XResource resources = new XResource("AppCommands");
		#endregion

		#region commands
		public abstract void OpenView(Link link);
		public abstract bool OpenFile(string path, bool inExternalApp, List<string> allFiles, List<Article> articles);

		public bool OpenFile(string path, bool inExternalApp, List<string> allFiles) {
			return OpenFile(path, inExternalApp, allFiles, null);
		}

		public abstract void OpenNewsgroup(string groupname);
		public abstract void ShowGarnefenFiles(string groupName, Garnefen thread, string title, GarnefenView view);
		public abstract void ShowConfigForm(ConfigTarget target);
		public abstract void ShowProviderInfo();
		public abstract void ShowAccountInvalidInfo();
		public abstract void ShowAccountDisabledInfo();
		public abstract void ShowAccountNotExistsInfo();
		public abstract void ShowDownloadLimitInfo();
		public abstract void ShowFlatrateInfo();
		public abstract void ShowFlatrateNotAvailable();
		public abstract string AskRarArchivePassword(out bool allowSubmitPassword);
		public abstract void RunSchedulerAction(SchedulerAction action);
		public abstract void RunUpdateCheck();
		public abstract void InstallSetup(string setupPath);
		public abstract void UpdateGUI();
		#endregion

		#region flat rate
		/// <summary>
		/// Switches the flat rate on or off. Only an account that has the flat rate can switch it
		/// on; otherwise nothing changes and, with showInfo, the user is told it is not available.
		/// Switched on with showInfo, the flat rate's terms are shown.
		/// </summary>
		public void SetFlatrateActivated(bool activate, bool showInfo) {
			if (activate && !AppConfig.Instance.GetFlatrateEnabled()) {
				AppLog.Log("Flat rate not available for this account");
				if (showInfo)
					ShowFlatrateNotAvailable();
				return;
			}
			if (activate == AppConfig.Instance.GetFlatrateActivated())
				return;

			AppConfig.Instance.SetBool("FlatrateActivated", activate);
			AppConfig.Instance.Save();
			AppEvents.FireFlatrateChanged();

			if (activate && showInfo)
				ShowFlatrateInfo();
		}

		public void ToggleFlatrate(bool showInfo) {
			SetFlatrateActivated(!AppConfig.Instance.GetFlatrateActivated(), showInfo);
		}
		#endregion
	}
}
