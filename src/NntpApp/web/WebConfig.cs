/*
 * Reads the web theme ID from the app config, or picks and stores a platform default when none is
 * usable.
 */
using NntpApp.util;
using NntpApp.nntp;

namespace NntpApp.web
{
	public static class WebConfig
	{
		private const string CfgTheme = "Theme";

		public static WebTheme GetTheme()
		{
			// A missing or unknown ID, read as -1 by default, makes GetByID return null. The
			// default is then saved so later calls find it.
			WebTheme byID = WebTheme.GetByID(AppConfig.Instance.GetInt(CfgTheme, -1));
			if (byID == null)
			{
				byID = (PlatformSpecific.Instance.IsMac ? WebTheme.ThemeMac : WebTheme.ThemeVista);
				SetTheme(byID);
			}
			return byID;
		}

		public static void SetTheme(WebTheme theme)
		{
			if (theme != null)
			{
				AppConfig.Instance.Set("Theme", theme.ID);
			}
		}
	}
}
