using System;
using System.Collections.Generic;
using System.Text;

namespace NntpApp.util
{
	/// <summary>
	/// A parsed filter text, as typed into the program's search boxes: words separated by spaces
	/// must all occur in the searched text, "quoted words" occur together, and a word or quote
	/// after '-' must not occur. Case is ignored.
	/// </summary>
	public class StringSearch
	{
		#region variables
		private readonly List<string> required = new List<string>();
		private readonly List<string> excluded = new List<string>();
		#endregion

		private StringSearch()
		{
		}

		/// <summary>
		/// Null when the text holds no word to search for.
		/// </summary>
		public static StringSearch Parse(string text)
		{
			if (text == null)
				return null;
			StringSearch ret = new StringSearch();
			int i = 0;
			while (i < text.Length) {
				if (char.IsWhiteSpace(text[i])) {
					i++;
					continue;
				}
				bool exclude = false;
				if (text[i] == '-' && i + 1 < text.Length && !char.IsWhiteSpace(text[i + 1])) {
					exclude = true;
					i++;
				}
				string term;
				if (text[i] == '"') {
					int end = text.IndexOf('"', i + 1);
					if (end < 0)
						end = text.Length;
					term = text.Substring(i + 1, end - i - 1);
					i = end + 1;
				} else {
					int start = i;
					while (i < text.Length && !char.IsWhiteSpace(text[i]))
						i++;
					term = text.Substring(start, i - start);
				}
				term = term.ToLowerInvariant();
				if (term.Trim().Length == 0)
					continue;
				(exclude ? ret.excluded : ret.required).Add(term);
			}
			if (ret.required.Count == 0 && ret.excluded.Count == 0)
				return null;
			return ret;
		}

		/// <summary>
		/// True when every required word occurs in the text and no excluded one does.
		/// </summary>
		public bool Search(string text)
		{
			if (text == null)
				text = "";
			text = text.ToLowerInvariant();
			foreach (string term in required) {
				if (text.IndexOf(term, StringComparison.Ordinal) < 0)
					return false;
			}
			foreach (string term in excluded) {
				if (text.IndexOf(term, StringComparison.Ordinal) >= 0)
					return false;
			}
			return true;
		}
	}
}
