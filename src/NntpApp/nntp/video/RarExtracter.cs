using System;
using System.Collections.Generic;
using NntpApp.nntp.audio;
using NntpApp.nntp.rar;

namespace NntpApp.nntp.video {
	/// <summary>
	/// Finds the data of files stored (not compressed) in a RAR archive, so a video inside can
	/// be played straight from the archive while it is still downloading.
	/// </summary>
	public static class RarExtracter {
		/// <summary>One block per stored, unencrypted file the player can play: where its data lies in the archive.</summary>
		public static List<FileBlock> ExtractBlocks(string file) {
			List<FileBlock> blocks = new List<FileBlock>();
			foreach (RARFileInfo e in List(file)) {
				if (e.IsDirectory || !e.IsStored || e.IsEncrypted || e.DataLength <= 0 || !Player.CanPlayFile(e.FileName)) continue;
				FileBlock b = new FileBlock();
				b.Filename = e.FileName;
				b.Offset = e.DataOffset;
				b.Length = e.DataLength;
				blocks.Add(b);
			}
			return blocks;
		}

		public static bool ContainsPlayableFiles(string file) {
			return ContainsPlayableFiles(file, false);
		}

		/// <summary>
		/// True when the archive holds a file the player can play; with onlyStored, only a
		/// stored one counts, as only that can be played from the archive itself.
		/// </summary>
		public static bool ContainsPlayableFiles(string file, bool onlyStored) {
			try {
				foreach (RARFileInfo e in List(file)) {
					if (e.IsDirectory || (onlyStored && !e.IsStored)) continue;
					if (Player.CanPlayFile(e.FileName)) return true;
				}
			} catch (Unrar.UnrarException) {
			}
			return false;
		}

		private static List<RARFileInfo> List(string file) {
			List<RARFileInfo> list = new List<RARFileInfo>();
			Unrar unrar = new Unrar();
			unrar.Open(file, Unrar.OpenMode.List);
			try {
				while (unrar.ReadHeader()) list.Add(unrar.CurrentFile);
			} finally {
				unrar.Close();
			}
			return list;
		}
	}
}
