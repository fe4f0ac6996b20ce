using System;
using System.IO;
using System.Text;

namespace NntpApp.util
{
	/// <summary>
	/// Checks of names that come from outside (posts, par2 files) before they are used on disk.
	/// </summary>
	public static class SecurityUtil
	{
		/// <summary>
		/// The bare file name, without any folder part, drive or "..": with replaceInvalid each
		/// character a file name cannot hold becomes '_', else such a name gives null. An empty
		/// result gives null.
		/// </summary>
		public static string CheckFilename(string name, bool replaceInvalid)
		{
			if (name == null) {
				return null;
			}
			name = name.Replace('\\', '/');
			name = name.Substring(name.LastIndexOf('/') + 1).Trim();
			StringBuilder sb = new StringBuilder(name.Length);
			char[] invalid = Path.GetInvalidFileNameChars();
			foreach (char c in name) {
				if (Array.IndexOf(invalid, c) >= 0 || c == ':' || c < ' ') {
					if (!replaceInvalid) {
						return null;
					}
					sb.Append('_');
				} else {
					sb.Append(c);
				}
			}
			string result = sb.ToString().Trim('.', ' ');
			return result.Length == 0 ? null : result;
		}
	}
}
