using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace NntpApp.nntp.rar {
	/// <summary>
	/// Files split into numbered pieces: "movie.avi.001", "movie.avi.002" and so on, joined back
	/// into "movie.avi".
	/// </summary>
	public static class JoinFileUtil {
		private static readonly Regex splitRegex = new Regex(@"^(.+)\.(\d{3})$");

		public static bool IsSplitFile(string file) {
			return file != null && splitRegex.IsMatch(Path.GetFileName(file));
		}

		/// <summary>The joined file's name, with the folder or without it.</summary>
		public static string GetBaseName(string file, bool withFolder) {
			Match m = splitRegex.Match(Path.GetFileName(file));
			string name = m.Success ? m.Groups[1].Value : Path.GetFileName(file);
			return withFolder ? Path.Combine(Path.GetDirectoryName(Path.GetFullPath(file)), name) : name;
		}

		/// <summary>The pieces on disk, in order, from .001 to the highest number found.</summary>
		public static List<string> GetAllFiles(string file) {
			List<string> list = new List<string>();
			foreach (KeyValuePair<int, string> piece in FindPieces(file)) list.Add(piece.Value);
			return list;
		}

		/// <summary>The names of the pieces missing up to the highest number found.</summary>
		public static List<string> GetMissingFileNames(string file) {
			List<string> missing = new List<string>();
			SortedDictionary<int, string> pieces = FindPieces(file);
			int last = 0;
			foreach (int n in pieces.Keys) last = n;
			string baseName = GetBaseName(file, false);
			for (int n = 1; n <= last; n++) {
				if (!pieces.ContainsKey(n)) missing.Add(baseName + "." + n.ToString("000"));
			}
			return missing;
		}

		private static SortedDictionary<int, string> FindPieces(string file) {
			SortedDictionary<int, string> pieces = new SortedDictionary<int, string>();
			string folder = Path.GetDirectoryName(Path.GetFullPath(file));
			string baseName = GetBaseName(file, false);
			foreach (string f in Directory.GetFiles(folder)) {
				Match m = splitRegex.Match(Path.GetFileName(f));
				if (m.Success && string.Compare(m.Groups[1].Value, baseName, true) == 0) {
					pieces[int.Parse(m.Groups[2].Value)] = f;
				}
			}
			return pieces;
		}
	}
}
