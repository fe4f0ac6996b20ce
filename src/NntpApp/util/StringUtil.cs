using System;

namespace NntpApp.util
{
	/// <summary>
	/// String helpers. None of them throws on a null string.
	/// </summary>
	public static class StringUtil
	{
		#region constants
		/// <summary>
		/// Line break for text shown in Windows Forms text boxes.
		/// </summary>
		public const string CR = "\r\n";
		#endregion

		#region empty tests
		public static bool IsEmpty(string s)
		{
			return s == null || s.Length == 0;
		}

		public static bool IsNotEmpty(string s)
		{
			return !IsEmpty(s);
		}
		#endregion

		#region conversion
		/// <summary>
		/// Parses a decimal number; null, empty or unparsable text gives def.
		/// </summary>
		public static int ToInt(string s, int def)
		{
			int ret;
			if (s != null && int.TryParse(s.Trim(), out ret))
				return ret;
			return def;
		}

		public static long ToLong(string s, long def)
		{
			long ret;
			if (s != null && long.TryParse(s.Trim(), out ret))
				return ret;
			return def;
		}

		/// <summary>
		/// At least two digits with a leading zero: 5 gives "05", 12 gives "12".
		/// </summary>
		public static string TwoDigits(int n)
		{
			return n.ToString("00");
		}

		/// <summary>
		/// Text for the log: a string in quotes, or null.
		/// </summary>
		public static string Dump(string s)
		{
			return s == null ? "null" : "\"" + s + "\"";
		}
		#endregion

		#region parts
		/// <summary>
		/// Splits at "\r\n" or "\n"; empty lines are kept. Null gives no lines.
		/// </summary>
		public static string[] SplitLines(string s)
		{
			if (s == null)
				return new string[0];
			return s.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
		}

		/// <summary>
		/// The first len characters, or the whole string when it is shorter.
		/// </summary>
		public static string Left(string s, int len)
		{
			if (s == null || s.Length <= len)
				return s;
			return s.Substring(0, len);
		}

		/// <summary>
		/// The lower of two strings by ordinal order; a null string loses to the other.
		/// </summary>
		public static string Min(string a, string b)
		{
			if (a == null)
				return b;
			if (b == null)
				return a;
			return string.CompareOrdinal(a, b) <= 0 ? a : b;
		}
		#endregion

		#region characters
		/// <summary>
		/// True for the ideographic scripts (CJK, kana, hangul), where a line may break between any
		/// two characters.
		/// </summary>
		public static bool IsIdeogramChar(char ch)
		{
			return (ch >= '\u2E80' && ch <= '\u2FDF')   // CJK radicals, Kangxi radicals
				|| (ch >= '\u3000' && ch <= '\u30FF')   // CJK symbols, hiragana, katakana
				|| (ch >= '\u3100' && ch <= '\u31FF')   // bopomofo, hangul compatibility jamo, kanbun
				|| (ch >= '\u3200' && ch <= '\u9FFF')   // enclosed CJK, compatibility, ext. A, unified
				|| (ch >= '\uAC00' && ch <= '\uD7AF')   // hangul syllables
				|| (ch >= '\uF900' && ch <= '\uFAFF')   // CJK compatibility ideographs
				|| (ch >= '\uFF00' && ch <= '\uFFEF');  // half- and full-width forms
		}
		#endregion
	}
}
