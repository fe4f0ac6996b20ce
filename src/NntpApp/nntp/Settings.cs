using System;
using NntpApp.server.util;
using NntpApp.util;

namespace NntpApp.nntp {
	/// <summary>
	/// Settings fixed for one run of the program: the language, the partner, switches read from
	/// the environment and the provider's web addresses. The user's own settings are in AppConfig.
	/// </summary>
	public static class Settings {
		#region variables
		public static string	Language = "en";
		public static int		LanguageID = I18N.Language.ENGLISH;
		public static string	PartnerID = "";
		public static char		PartnerType = ' ';
		public static bool		Started;
		public static bool		LogToConsole = IsEnvSet("DEBUG");
		public static bool		DeveloperFeaturesEnabled = IsEnvSet("DEVELOPER");
		public static bool		EnablePipelining;
		public static bool		FireTableLayerTimers = true;
		public static long		ChatRoomID = 1;

		public const string		PROTOCOL_SCHEME = "zalrador";

		public static string	AppVersion {
			get { return NntpAppVersion.Version; }
		}

		// provider web addresses; UrlForum is followed by the site of the language and a path
		public static string	UrlHomepage = "http://www.zalrador.example/";
		public static string	UrlSupport = "http://www.zalrador.example/support/";
		public static string	UrlFaq = "http://www.zalrador.example/faq/";
		public static string	UrlManual = "http://www.zalrador.example/manual/";
		public static string	UrlClientStartpage = "http://www.zalrador.example/client/";
		public static string	UrlArticleSearch = "http://www.zalrador.example/search?q=%s";
		public static string	UrlWinAmp = "http://www.winamp.com/";
		public static string	UrlVLCPlayer = "http://www.videolan.org/vlc/";
		public static string	UrlForum = "http://";
		public static string	UrlForumPost = "/forum/index.cfm?dl=post&";
		public static string	UrlForumRenewal = "/index.cfm?dl=renewal";
		public static string	UrlForumCreateAnAccount = "/index.cfm?dl=am&";
		public static string	UrlForumUpgradeAccount = "/index.cfm?dl=upgrade&";

		public static string	FormatSearchSingleFile = "\"";
		public static string	FormatSearchSingleFileDefaultSuffix = "\"";
		#endregion

		#region public methods
		/// <summary>
		/// Takes a language code ("de") or a language key ("german"); null, empty or unknown keeps
		/// the current language.
		/// </summary>
		public static void InitLanguage(string language) {
			string code = I18N.GetLanguageCode(language);
			if (code == null)
				return;

			Language = code;
			LanguageID = I18N.GetLanguageID(code);
			AppLog.Trace("lang", "InitLanguage(" + language + "): " + Language);
		}
		#endregion

		#region private methods
		/// <summary>
		/// "true" in any case or "1" counts as set.
		/// </summary>
		private static bool IsEnvSet(string name) {
			string value = Environment.GetEnvironmentVariable(name);
			return value != null && (value.ToLower() == "true" || value == "1");
		}
		#endregion
	}
}
