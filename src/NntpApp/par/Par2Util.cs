using System;
using System.Text.RegularExpressions;

namespace NntpApp.par {
	/// <summary>
	/// Names of parity files: PAR2 sets are "name.par2" and "name.volNN+MM.par2", PAR 1.0 sets
	/// "name.par" with volumes "name.p01", "name.p02" and so on.
	/// </summary>
	public static class Par2Util {
		private static readonly Regex par2Regex = new Regex(@"^(.*?)(\.vol\d+[+-]\d+)?\.par2$", RegexOptions.IgnoreCase);
		private static readonly Regex par1Regex = new Regex(@"^(.*)\.(par|p\d\d)$", RegexOptions.IgnoreCase);

		public static bool IsParFile(string file) {
			return IsPar2File(file) || IsPar1File(file);
		}

		public static bool IsPar2File(string file) {
			return file != null && par2Regex.IsMatch(file);
		}

		public static bool IsPar1File(string file) {
			return file != null && par1Regex.IsMatch(file);
		}

		/// <summary>The set's name: "movie.vol03+04.par2" gives "movie".</summary>
		public static string GetPar2Basename(string file) {
			Match m = par2Regex.Match(file);
			return m.Success ? m.Groups[1].Value : file;
		}

		/// <summary>The set's name: "movie.p03" gives "movie".</summary>
		public static string GetPar1Basename(string file) {
			Match m = par1Regex.Match(file);
			return m.Success ? m.Groups[1].Value : file;
		}

		/// <summary>The set's name of a PAR2 or PAR 1.0 file; any other name stays as it is.</summary>
		public static string GetBasename(string file) {
			if (IsPar2File(file)) return GetPar2Basename(file);
			return GetPar1Basename(file);
		}
	}
}
