using System;
using NntpApp.nntp;

namespace NntpApp.util {
	/// <summary>
	/// Loads the strings files "strings/&lt;language&gt;.txt" (format of XResourceFile: sections in
	/// brackets, key=value lines) and keeps them by language.
	/// </summary>
	public static class XResourceLoader {
		public const string DefaultLanguage = "en";

		private static Map<string, Map<string, Map<string, string>>> languages = new Map<string, Map<string, Map<string, string>>>();

		/// <summary>
		/// Forgets the files read so far and reads the program's language and English.
		/// </summary>
		public static void Initialize() {
			lock (typeof(XResourceLoader)) {
				languages = new Map<string, Map<string, Map<string, string>>>();
			}
			GetLanguage(Settings.Language);
			GetLanguage(DefaultLanguage);
		}

		/// <summary>
		/// The sections of a language; empty when it has no strings file.
		/// </summary>
		public static Map<string, Map<string, string>> GetLanguage(string language) {
			lock (typeof(XResourceLoader)) {
				Map<string, Map<string, string>> sections = languages[language];
				if (sections == null) {
					string file = "strings/" + language + ".txt";
					if (ResourceData.Instance.GetData(file) != null)
						sections = XResourceFile.Load(file);
					else
						sections = new Map<string, Map<string, string>>();
					languages[language] = sections;
				}
				return sections;
			}
		}
	}
}
