/*
 * Maps language names to codes and codes to numbers through one table whose rows hold a code, a
 * key and a number. GetLanguageCode accepts either a code or a key and returns the code;
 * GetLanguageID turns that code into its number. Because GetLanguageID compares exactly, a name
 * from outside should go through GetLanguageCode first.
 */
using System;

namespace NntpApp.server.util {
	/// <summary>
	/// The languages the program knows: their codes, keys and numbers.
	/// </summary>
	public static class I18N {
		/// <summary>
		/// These numbers fill the table's third column; GetLanguageID returns them.
		/// </summary>
		public static class Language {
			public const int ENGLISH = 1;
			public const int GERMAN = 2;
			public const int FRENCH = 3;
			public const int ITALY = 4;
			public const int SPANISH = 5;
			public const int DUTCH = 6;
			public const int PORTUGUESE = 7;
			public const int SWEDISH = 8;
			public const int NORWEGIAN = 9;
			public const int DANISH = 10;
			public const int TURKISH = 11;
			public const int CHINESE = 12;
			public const int JAPANESE = 13;
			public const int RUSSIAN = 14;
		}

		// code, key, number
		private static readonly object[][] languages = new object[][] {
			new object[] { "en", "english", Language.ENGLISH },
			new object[] { "de", "german", Language.GERMAN },
			new object[] { "fr", "french", Language.FRENCH },
			new object[] { "it", "italian", Language.ITALY },
			new object[] { "es", "spanish", Language.SPANISH },
			new object[] { "nl", "dutch", Language.DUTCH },
			new object[] { "pt", "brazilian", Language.PORTUGUESE },
			new object[] { "sv", "swedish", Language.SWEDISH },
			new object[] { "no", "norwegian", Language.NORWEGIAN },
			new object[] { "da", "danish", Language.DANISH },
			new object[] { "tr", "turkish", Language.TURKISH },
			new object[] { "zh", "chinese", Language.CHINESE },
			new object[] { "ja", "japanese", Language.JAPANESE },
			new object[] { "ru", "russian", Language.RUSSIAN },
		};

		/// <summary>
		/// The code of a language given by code or key, ignoring case; null when unknown.
		/// </summary>
		public static string GetLanguageCode(string language) {
			if (language == null)
				return null;
			// Trimming and lower-casing let " German " become "german", which matches the key of
			// the second row and returns "de".
			language = language.Trim().ToLower();
			foreach (object[] l in languages) {
				if ((string)l[0] == language || (string)l[1] == language)
					return (string)l[0];
			}
			return null;
		}

		public static int GetLanguageID(string code) {
			foreach (object[] l in languages) {
				// This comparison is exact and case-sensitive, so "DE", null or an unknown code
				// falls through to English (1).
				if ((string)l[0] == code)
					return (int)l[2];
			}
			return Language.ENGLISH;
		}
	}
}
