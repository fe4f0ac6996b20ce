using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace NntpApp.nntp
{
	/// <summary>
	/// Turns a posting subject into search keywords: the words of its title, without numbers,
	/// one-letter words and repeats.
	/// </summary>
	public static class SubjectToKeywords
	{
		public static string Convert(string subject)
		{
			string title = SubjectToTitle.Convert(subject);
			if (title == null) return "";
			List<string> words = new List<string>();
			foreach (string w in Regex.Split(title, @"[^\p{L}\p{N}']+"))
			{
				if (w.Length < 2 || Regex.IsMatch(w, @"^\d+$")) continue;
				if (!words.Exists(delegate(string x) { return string.Compare(x, w, true) == 0; })) words.Add(w);
			}
			return string.Join(" ", words.ToArray());
		}
	}
}
