using System;
using System.IO;
using System.Text.RegularExpressions;
using NntpApp.nntp;
using NntpApp.util;

namespace NntpApp.forms
{
	/// <summary>
	/// The search for more of a downloaded file: the keywords of its name, without the
	/// extensions and the part, volume and episode markers.
	/// </summary>
	public static class FileToSearchQuery
	{
		private static readonly Regex Markers = new Regex(
			@"(\.part\d+|\.vol\d+[+\-]\d+|\.r\d\d|\.\d{3}|[. _-]s\d+e\d+.*|[. _-]\d+x\d+.*)$", RegexOptions.IgnoreCase);

		/// <summary>
		/// Null for no file, or a name that leaves no keyword.
		/// </summary>
		public static string GetSearchQueryForFile(string file)
		{
			if (StringUtil.IsEmpty(file)) {
				return null;
			}
			string name = Path.GetFileNameWithoutExtension(file);
			string shorter;
			while ((shorter = Markers.Replace(name, "")) != name) {
				name = shorter;
			}
			string query = SubjectToKeywords.Convert(name.Replace('.', ' ').Replace('_', ' '));
			return StringUtil.IsEmpty(query) ? null : query;
		}
	}
}
