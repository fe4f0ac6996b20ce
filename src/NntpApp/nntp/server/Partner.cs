using System;
using NntpApp.util;

namespace NntpApp.nntp.server {
	/// <summary>
	/// The branding of the partner the program is shipped by: its name, window title, icon,
	/// links and ports. ZalraDorPartner sets Instance at the start.
	/// </summary>
	public abstract class Partner {
		#region variables
		public static Partner	Instance;

		protected string	windowTitle;
		protected string	icon;
		protected string	linkTitle;
		protected string	linkURL;
		protected string	rewriteDisclaimer;
		protected bool		showHybridLogo;
		protected string	appName;
		protected string	appNameLink;
		protected int		controllerPort;
		protected string	version;
		protected string	accountPrefix;
		protected int		apiPort;
		protected string	testAccountURL;
		protected string	createAccountURL;
		protected string	createAccountExternalURL;
		protected string	splashScreen;
		#endregion

		#region public methods
		public string GetAppName() {
			return appName;
		}

		/// <summary>
		/// The name in links and folders (the configuration folder is named after it).
		/// </summary>
		public string GetAppNameLink() {
			return appNameLink;
		}

		/// <summary>
		/// The window title; "{0}" in it takes the version.
		/// </summary>
		public string GetWindowTitle() {
			return windowTitle;
		}

		public string GetIcon() {
			return icon;
		}

		public string GetLinkTitle() {
			return linkTitle;
		}

		public string GetLinkURL() {
			return linkURL;
		}

		public string GetRewriteDisclaimer() {
			return rewriteDisclaimer;
		}

		public bool GetShowHybridLogo() {
			return showHybridLogo;
		}

		public string GetVersion() {
			return version;
		}

		public int GetControllerPort() {
			return controllerPort;
		}

		public int GetApiPort() {
			return apiPort;
		}

		public bool IsCustomSplashscreen() {
			return splashScreen != null;
		}

		public string GetCustomSplashscreen() {
			return splashScreen;
		}

		public void SetTestAccountURL(string url) {
			testAccountURL = url;
		}

		public void SetCreateAccountURL(string url) {
			createAccountURL = url;
		}

		public virtual string GetTestAccountURL() {
			return testAccountURL;
		}

		public virtual string GetCreateAccountURL() {
			return createAccountURL;
		}

		public virtual string GetCreateAccountExternalURL() {
			return createAccountExternalURL != null ? createAccountExternalURL : GetCreateAccountURL();
		}

		/// <summary>
		/// Puts the partner's name into a text, or takes it out with removeName.
		/// </summary>
		public abstract string TranslateAppName(string str, bool removeName);
		#endregion
	}
}
