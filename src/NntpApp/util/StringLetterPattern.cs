using System.Text;

namespace NntpApp.util
{
	/// <summary>
	/// The pattern of a name is the name in lower case with each run of digits put as '#', so the
	/// parts of one set share it: "Show.S01E02.part03.rar" and "show.s01e02.part14.rar" both give
	/// "show.s#e#.part#.rar".
	/// </summary>
	public static class StringLetterPattern
	{
		public static string GetPattern(string name)
		{
			if (name == null)
				return null;
			StringBuilder sb = new StringBuilder(name.Length);
			bool inDigits = false;
			foreach (char ch in name.ToLowerInvariant()) {
				if (char.IsDigit(ch)) {
					if (!inDigits)
						sb.Append('#');
					inDigits = true;
				} else {
					sb.Append(ch);
					inDigits = false;
				}
			}
			return sb.ToString();
		}

		public static bool MatchesPattern(string name, string pattern)
		{
			return pattern != null && pattern == GetPattern(name);
		}
	}
}
