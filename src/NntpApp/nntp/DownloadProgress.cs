using System;
using System.Collections.Generic;

namespace NntpApp.nntp {
	/// <summary>
	/// Download progress per thread (keyed by the thread's message ID or garnefen ID): how many
	/// downloads of it are active and how many of its bytes are done. The thread lists read it to
	/// show a thread as queued, in progress or finished.
	/// </summary>
	public static class DownloadProgress {
		#region Types
		public class ProgressEntry {
			public readonly string ID;
			public string groupName;
			public long BytesTotal;
			public long BytesDone;
			public int CountActive;
			private int updating;

			internal ProgressEntry(string id, string groupName) {
				ID = id;
				this.groupName = groupName;
			}

			/// <summary>Begins a change of the counters; callers hold the entry's lock.</summary>
			public void BeginUpdate() {
				updating++;
			}

			public void EndUpdate() {
				if (updating > 0) updating--;
			}

			public bool IsActive {
				get { return CountActive > 0; }
			}

			/// <summary>Nothing running any more and every byte counted done.</summary>
			public bool IsFinished {
				get { return CountActive <= 0 && BytesTotal > 0 && BytesDone >= BytesTotal; }
			}

			/// <summary>0 to 100, or -1 while the size is not known.</summary>
			public int Percent {
				get {
					if (BytesTotal <= 0) return -1;
					return (int)Math.Min(100, BytesDone * 100 / BytesTotal);
				}
			}
		}
		#endregion

		private static readonly Dictionary<string, ProgressEntry> entries = new Dictionary<string, ProgressEntry>();

		/// <summary>The entry of a thread, or null while none of it was downloaded.</summary>
		public static ProgressEntry GetEntry(string id) {
			return GetEntry(id, null, false);
		}

		/// <summary>The entry of a thread; with create, a new one is made when there is none.</summary>
		public static ProgressEntry GetEntry(string id, string groupName, bool create) {
			if (id == null) return create ? new ProgressEntry(null, groupName) : null;
			lock (entries) {
				ProgressEntry e;
				if (!entries.TryGetValue(id, out e) && create) {
					e = new ProgressEntry(id, groupName);
					entries[id] = e;
				}
				return e;
			}
		}
	}
}
