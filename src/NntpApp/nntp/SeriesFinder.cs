using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace NntpApp.nntp {
	/// <summary>
	/// Finds the series a post belongs to: the posts whose subject is the same except for one
	/// number (an episode or part number). Of the numbers in the subject, the one that gives the
	/// most posts wins; the series is the posts ordered by that number, and MissingInfo names
	/// the numbers missing between the lowest and the highest.
	/// </summary>
	public class SeriesFinder {
		private static readonly Regex numberRegex = new Regex(@"\d+");

		public List<Article> FoundArticles = new List<Article>();
		public List<string> MissingInfo = new List<string>();

		/// <summary>
		/// True when the post is part of a series of two or more posts; with onlyCheck, it stops
		/// at the first series found and leaves the results empty.
		/// </summary>
		public bool Find(List<Article> articles, Article article, bool onlyCheck) {
			FoundArticles = new List<Article>();
			MissingInfo = new List<string>();
			if (article == null || article.Subject == null) return false;
			string subject = article.Subject;
			SortedDictionary<long, Article> best = null;
			Match bestNumber = null;
			foreach (Match number in numberRegex.Matches(subject)) {
				Regex pattern = new Regex("^" + Regex.Escape(subject.Substring(0, number.Index)) + @"(\d+)" +
					Regex.Escape(subject.Substring(number.Index + number.Length)) + "$");
				SortedDictionary<long, Article> found = new SortedDictionary<long, Article>();
				foreach (Article a in articles) {
					if (a.Subject == null) continue;
					Match m = pattern.Match(a.Subject);
					long n;
					if (m.Success && long.TryParse(m.Groups[1].Value, out n) && !found.ContainsKey(n)) found[n] = a;
				}
				if (found.Count < 2) continue;
				if (onlyCheck) return true;
				if (best == null || found.Count > best.Count) {
					best = found;
					bestNumber = number;
				}
			}
			if (best == null) return false;
			FoundArticles.AddRange(best.Values);
			long first = -1, last = -1;
			foreach (long n in best.Keys) {
				if (first < 0) first = n;
				last = n;
			}
			for (long n = first + 1; n < last; n++) {
				if (best.ContainsKey(n)) continue;
				string text = n.ToString().PadLeft(bestNumber.Length, '0');
				MissingInfo.Add(subject.Substring(0, bestNumber.Index) + text + subject.Substring(bestNumber.Index + bestNumber.Length));
			}
			return true;
		}
	}
}
