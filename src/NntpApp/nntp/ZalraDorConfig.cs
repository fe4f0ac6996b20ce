/*
 * Decides whether the splash screen is shown. When a partner is loaded, has a non-empty app name
 * other than ZalraDor and has no custom splash, the splash is suppressed. In every other case the
 * stored ShowSplashscreen flag decides, and it defaults to true when nothing is stored.
 */
using NntpApp.nntp.server;
using NntpApp.util;

namespace NntpApp.nntp {

	public static class ZalraDorConfig {

		private const string ShowSplashscreen = "ShowSplashscreen";

		public static bool GetShowSplashscreen() {
			if( IsSplashscreenDisabled() )
				return false;

			return AppConfig.Instance.GetBool( ShowSplashscreen, true );
		}

		public static bool IsSplashscreenDisabled() {
			// Partner.Instance may be absent; only a loaded partner can supply its own splash.
			if( Partner.Instance != null && Partner.Instance.IsCustomSplashscreen() )
				return false;

			// With no partner, appName stays null, and the empty check below treats that like the
			// ZalraDor name.
			var appName = Partner.Instance == null ? null : Partner.Instance.GetAppName();
			if( StringUtil.IsEmpty( appName ) || appName == "ZalraDor" )
				return false;

			return true;
		}

		public static void SetShowSplashscreen( bool val ) {
			AppConfig.Instance.SetBool( ShowSplashscreen, val );
		}

	}

}
