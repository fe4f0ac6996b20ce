using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace NntpApp.nntp.rar {
	/// <summary>
	/// Names of RAR archives and their volumes: the new style "name.part01.rar",
	/// "name.part02.rar"..., the old style "name.rar", "name.r00", "name.r01"...
	/// </summary>
	public static class UnRarUtil {
		#region Types
		/// <summary>One volume's place in its set; Part counts from 0 for the first volume.</summary>
		public class RarPart {
			public string BaseName;
			public int Part;

			/// <summary>True when the file name is a volume of the same set.</summary>
			public bool FileMatches(string file) {
				RarPart other = GetPartInfo(file);
				return other != null && string.Compare(other.BaseName, BaseName, true) == 0;
			}
		}
		#endregion

		private static readonly Regex newStyle = new Regex(@"^(.+)\.part(\d+)\.rar$", RegexOptions.IgnoreCase);
		private static readonly Regex oldStyleFirst = new Regex(@"^(.+)\.rar$", RegexOptions.IgnoreCase);
		private static readonly Regex oldStyleNext = new Regex(@"^(.+)\.r(\d\d)$", RegexOptions.IgnoreCase);
		private static readonly byte[] rarMagic = new byte[] { 0x52, 0x61, 0x72, 0x21, 0x1A, 0x07 };

		public static bool IsRarFile(string file) {
			return file != null && GetPartInfo(file) != null;
		}

		/// <summary>True when the file starts with the RAR signature.</summary>
		public static bool FileHasRarHeader(string file) {
			try {
				using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
					byte[] head = new byte[rarMagic.Length];
					if (fs.Read(head, 0, head.Length) < head.Length) return false;
					for (int i = 0; i < head.Length; i++) if (head[i] != rarMagic[i]) return false;
					return true;
				}
			} catch (IOException) {
				return false;
			} catch (UnauthorizedAccessException) {
				return false;
			}
		}

		/// <summary>The volume's set and number, or null for a name that is no RAR volume.</summary>
		public static RarPart GetPartInfo(string file) {
			string name = Path.GetFileName(file);
			RarPart part = new RarPart();
			Match m = newStyle.Match(name);
			if (m.Success) {
				part.BaseName = m.Groups[1].Value;
				part.Part = int.Parse(m.Groups[2].Value) - 1;
				return part;
			}
			m = oldStyleNext.Match(name);
			if (m.Success) {
				part.BaseName = m.Groups[1].Value;
				part.Part = int.Parse(m.Groups[2].Value) + 1;
				return part;
			}
			m = oldStyleFirst.Match(name);
			if (m.Success) {
				part.BaseName = m.Groups[1].Value;
				part.Part = 0;
				return part;
			}
			return null;
		}

		/// <summary>The set's name without volume number and extension.</summary>
		public static string GetBaseName(string file) {
			RarPart part = GetPartInfo(file);
			return part != null ? part.BaseName : Path.GetFileNameWithoutExtension(file);
		}

		public static string RemoveExtension(string file) {
			return GetBaseName(file);
		}

		/// <summary>The volumes of the set found beside the file, first volume first.</summary>
		public static List<string> GetAllFiles(string file) {
			List<string> list = new List<string>();
			foreach (KeyValuePair<int, string> v in FindVolumes(file)) list.Add(v.Value);
			return list;
		}

		/// <summary>The first volume of the set when it is on disk, else null.</summary>
		public static string FindFirstPart(string file) {
			SortedDictionary<int, string> volumes = FindVolumes(file);
			string first;
			return volumes.TryGetValue(0, out first) ? first : null;
		}

		/// <summary>
		/// The names of volumes missing before the last one found (the set's length is not known
		/// past that).
		/// </summary>
		public static List<string> GetMissingParts(string file) {
			List<string> missing = new List<string>();
			RarPart part = GetPartInfo(file);
			if (part == null) return missing;
			SortedDictionary<int, string> volumes = FindVolumes(file);
			int last = -1;
			foreach (int n in volumes.Keys) last = n;
			bool newNames = newStyle.IsMatch(Path.GetFileName(file));
			int digits = 2;
			if (newNames) digits = newStyle.Match(Path.GetFileName(file)).Groups[2].Value.Length;
			for (int n = 0; n <= last; n++) {
				if (volumes.ContainsKey(n)) continue;
				if (newNames) missing.Add(part.BaseName + ".part" + (n + 1).ToString(new string('0', digits)) + ".rar");
				else missing.Add(n == 0 ? part.BaseName + ".rar" : part.BaseName + ".r" + (n - 1).ToString("00"));
			}
			return missing;
		}

		/// <summary>
		/// Where to unpack: the archive's folder for a single file, else a folder named after the
		/// set within it.
		/// </summary>
		public static string SuggestFolder(string file, int numFiles) {
			string folder = Path.GetDirectoryName(Path.GetFullPath(file));
			return numFiles > 1 ? Path.Combine(folder, GetBaseName(file)) : folder;
		}

		private static SortedDictionary<int, string> FindVolumes(string file) {
			SortedDictionary<int, string> volumes = new SortedDictionary<int, string>();
			RarPart part = GetPartInfo(file);
			if (part == null) return volumes;
			string folder = Path.GetDirectoryName(Path.GetFullPath(file));
			foreach (string f in Directory.GetFiles(folder)) {
				RarPart p = GetPartInfo(f);
				if (p != null && string.Compare(p.BaseName, part.BaseName, true) == 0 && !volumes.ContainsKey(p.Part)) {
					volumes[p.Part] = f;
				}
			}
			return volumes;
		}
	}
}
