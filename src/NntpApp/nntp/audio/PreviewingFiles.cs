using System;

namespace NntpApp.nntp.audio {
	/// <summary>
	/// Counts the open media windows that play files being previewed: each Enter is matched by
	/// one Leave when the window goes away.
	/// </summary>
	public class PreviewingFiles {
		public static readonly PreviewingFiles Instance = new PreviewingFiles();

		private int count;

		private PreviewingFiles() {
		}

		public void Enter() {
			lock (this) count++;
		}

		public void Leave() {
			lock (this) {
				if (count > 0) count--;
			}
		}
	}
}
