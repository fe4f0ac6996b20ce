using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using NntpApp.util;

namespace NntpApp.par
{
	/// <summary>
	/// Search words for the files of a repair set that are still missing: the words that all of
	/// the set's file names share.
	/// </summary>
	public static class FindMoreFilesUtil
	{
		private static readonly Regex Word = new Regex("[A-Za-z0-9]+");

		/// <summary>
		/// The words (three characters or more, not only digits) found in every file name, in the
		/// order of the first name, at most max of them; compared without case.
		/// </summary>
		public static List<string> FindKeywords(string[] filenames, int max)
		{
			List<string> keywords = new List<string>();
			if (filenames == null || filenames.Length == 0)
			{
				return keywords;
			}
			List<HashSet<string>> wordsPerName = new List<HashSet<string>>();
			foreach (string name in filenames)
			{
				HashSet<string> words = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
				foreach (Match m in Word.Matches(FileNameUtil.GetFilenameWithoutExtension(name ?? string.Empty)))
				{
					words.Add(m.Value);
				}
				wordsPerName.Add(words);
			}
			foreach (Match m in Word.Matches(FileNameUtil.GetFilenameWithoutExtension(filenames[0] ?? string.Empty)))
			{
				string word = m.Value;
				if (keywords.Count >= max)
				{
					break;
				}
				if (word.Length < 3 || Regex.IsMatch(word, "^[0-9]+$") || keywords.Exists(k => string.Equals(k, word, StringComparison.OrdinalIgnoreCase)))
				{
					continue;
				}
				if (wordsPerName.TrueForAll(words => words.Contains(word)))
				{
					keywords.Add(word);
				}
			}
			return keywords;
		}
	}
}
