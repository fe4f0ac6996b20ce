/*
 * Keeps an ordered list of paths and a case-insensitive map from each path to the time it was
 * added. Each public method takes the instance lock, loads the store file on first use, and
 * rewrites the whole file after any change. IOExceptions while reading or writing are logged, and
 * the in-memory list stays in use.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace NntpApp.nntp {
	/// <summary>
	/// The files that arrived in the download folder, with the time each was added, kept in
	/// "downloadhistory.txt" in the configuration folder (one "ticks TAB path" line per file).
	/// Files added during the last day count as new.
	/// </summary>
	public class DownloadHistory {
		public static readonly DownloadHistory Instance = new DownloadHistory();

		private static readonly TimeSpan NewAge = TimeSpan.FromDays(1);

		private readonly List<string> files = new List<string>();
		/// <summary>
		/// Paths are compared ignoring case, so "C:\A.jpg" and "c:\a.jpg" are one entry; RemoveOne
		/// matches the list ignoring case too, keeping list and map in step.
		/// </summary>
		private readonly Dictionary<string, DateTime> added = new Dictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);
		private bool loaded;

		private DownloadHistory() {
		}

		private static string StoreFile {
			get { return Path.Combine(Program.CfgPath, "downloadhistory.txt"); }
		}

		public void AddFile(string path) {
			lock (this) {
				Load();
				// A path already present keeps its first time and place, and nothing is saved.
				if (added.ContainsKey(path)) return;
				files.Add(path);
				added[path] = DateTime.Now;
				Save();
			}
		}

		public void Remove(string path) {
			lock (this) {
				Load();
				if (RemoveOne(path)) Save();
			}
		}

		public void Remove(List<string> paths) {
			lock (this) {
				Load();
				bool changed = false;
				foreach (string p in paths) changed |= RemoveOne(p);
				if (changed) Save();
			}
		}

		/// <summary>All files in the order they came; with onlyExisting, those still on disk.</summary>
		public List<string> GetAllFiles(bool onlyExisting) {
			lock (this) {
				Load();
				List<string> list = new List<string>();
				foreach (string f in files) {
					if (!onlyExisting || File.Exists(f)) list.Add(f);
				}
				return list;
			}
		}

		/// <summary>The files added during the last day.</summary>
		public List<string> GetNewFiles() {
			lock (this) {
				Load();
				// Example: called at noon, since is noon of the day before, so a file added at
				// 11:59 that day is no longer new.
				DateTime since = DateTime.Now - NewAge;
				List<string> list = new List<string>();
				foreach (string f in files) {
					if (added[f] >= since) list.Add(f);
				}
				return list;
			}
		}

		private bool RemoveOne(string path) {
			if (!added.Remove(path)) return false;
			for (int i = 0; i < files.Count; i++) {
				if (string.Compare(files[i], path, true) == 0) {
					files.RemoveAt(i);
					break;
				}
			}
			return true;
		}

		private void Load() {
			if (loaded) return;
			// Set before reading, so a load that fails is not tried again; the next Save then
			// overwrites the file with what is in memory.
			loaded = true;
			try {
				if (!File.Exists(StoreFile)) return;
				foreach (string line in File.ReadAllLines(StoreFile, Encoding.UTF8)) {
					int tab = line.IndexOf('\t');
					long ticks;
					// Lines without a tab, starting with a tab, or with unparsable ticks are
					// skipped.
					if (tab <= 0 || !long.TryParse(line.Substring(0, tab), NumberStyles.Integer, CultureInfo.InvariantCulture, out ticks)) continue;
					string path = line.Substring(tab + 1);
					if (added.ContainsKey(path)) continue;
					files.Add(path);
					added[path] = new DateTime(ticks);
				}
			} catch (IOException ex) {
				AppLog.Log("DownloadHistory.Load", ex);
			}
		}

		private void Save() {
			try {
				StringBuilder sb = new StringBuilder();
				foreach (string f in files) {
					// Lines end with '\n' alone, which ReadAllLines also splits on.
					sb.Append(added[f].Ticks.ToString(CultureInfo.InvariantCulture)).Append('\t').Append(f).Append('\n');
				}
				File.WriteAllText(StoreFile, sb.ToString(), Encoding.UTF8);
			} catch (IOException ex) {
				AppLog.Log("DownloadHistory.Save", ex);
			}
		}
	}
}
