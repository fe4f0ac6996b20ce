using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace NntpApp.nntp
{
	/// <summary>
	/// Helpers of ArticleCommands.
	/// </summary>
	public static class ArticleCommandsUtil
	{
		/// <summary>
		/// A file search for the par2 files of the selected post's set (else of the first post):
		/// the set's name, without part, volume and extension, and "par2". Null without a post.
		/// </summary>
		public static string GetFindParFilesQuery(Article selected, List<Article> all)
		{
			Article article = selected;
			if (article == null && all != null && all.Count > 0) article = all[0];
			if (article == null || article.Subject == null) return null;
			string name = article.Subject;
			Match quoted = Regex.Match(name, "\"([^\"]+)\"");
			if (quoted.Success) name = quoted.Groups[1].Value;
			name = Regex.Replace(name, @"(\.vol\d+\+\d+)?\.par2$|\.part\d+\.rar$|\.(rar|r\d\d|\d\d\d|par2|sfv|nfo|nzb)$", "", RegexOptions.IgnoreCase);
			string title = SubjectToTitle.Convert(name);
			if (string.IsNullOrEmpty(title)) return null;
			return title + " par2";
		}
	}
}
