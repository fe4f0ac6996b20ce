using System;

namespace NntpApp.nntp.server
{
	/// <summary>
	/// The program's name in texts: the placeholder $appname$.
	/// </summary>
	public static class PartnerUtil
	{
		public const string AppNamePlaceholder = "$appname$";

		/// <summary>
		/// The text with the placeholder replaced by the name, or taken out (with the space
		/// before it) when removeName is set.
		/// </summary>
		public static string ReplaceAppName(string text, bool removeName, string appName)
		{
			if (text == null) {
				return null;
			}
			if (removeName) {
				return text.Replace(" " + AppNamePlaceholder, "").Replace(AppNamePlaceholder, "");
			}
			return text.Replace(AppNamePlaceholder, appName);
		}
	}
}
