using System.Text.RegularExpressions;

namespace NntpApp.nntp
{
	/// <summary>
	/// Makes a readable title from a posting subject: drops part counters ("[01/20]", "(1/5)"),
	/// the "yEnc" tag, quotes, file extensions and the size in bytes, and joins the rest.
	/// </summary>
	public static class SubjectToTitle
	{
		public static string Convert(string subject)
		{
			if (subject == null) return null;
			string s = subject;
			s = Regex.Replace(s, @"[\[(]\s*\d+\s*/\s*\d+\s*[\])]", " ");
			s = Regex.Replace(s, @"\byEnc\b", " ", RegexOptions.IgnoreCase);
			s = Regex.Replace(s, @"\b\d+(\.\d+)?\s*(bytes|[kmg]b)\b", " ", RegexOptions.IgnoreCase);
			s = Regex.Replace(s, @"\.(vol\d+\+\d+\.par2|part\d+\.rar|par2|rar|r\d\d|\d\d\d|nzb|nfo|sfv|zip|7z|avi|mkv|mp4|mp3|jpg|jpeg|png|gif)\b", " ", RegexOptions.IgnoreCase);
			s = s.Replace("\"", " ");
			s = Regex.Replace(s, @"\s\d{5,}\s*$", " ");
			s = Regex.Replace(s, @"\s+-\s*$", " ");
			s = Regex.Replace(s, @"\s+", " ").Trim();
			s = s.Trim('-', ' ');
			return s.Length > 0 ? s : subject.Trim();
		}
	}
}
