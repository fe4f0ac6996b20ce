/*
 * Fixed set of web themes, each with a numeric ID used in resource paths and a localized display
 * name.
 */
using NntpApp.util;
using NntpApp.nntp;

namespace NntpApp.web
{
	public class WebTheme
	{
		public static WebTheme Current
		{
			get { return WebConfig.GetTheme(); }
		}

		/// <summary>
		/// Must stay above the theme fields because static initializers run in text order, and the
		/// constructor reads this for TranslatedName.
		/// </summary>
		private static XResource resources = new XResource("Config: Web");

		public static readonly WebTheme ThemeVista = new WebTheme(1, "Vista");
		public static readonly WebTheme ThemeMac = new WebTheme(2, "Mac");

		public static readonly WebTheme[] AllThemes = new WebTheme[]
		{
			ThemeVista,
			ThemeMac,
		};

		public int ID;
		public string Name;
		public string TranslatedName;

		public WebTheme(int ID, string name)
		{
			this.ID = ID;
			this.Name = name;
			this.TranslatedName = resources.Get("theme_" + Name);
		}

		/// <summary>
		/// Linear search over AllThemes; an unknown ID gives null.
		/// </summary>
		public static WebTheme GetByID(int ID)
		{
			foreach (WebTheme theme in AllThemes)
			{
				if (theme.ID == ID)
					return theme;
			}

			return null;
		}

		public override string ToString()
		{
			return TranslatedName;
		}
	}
}
