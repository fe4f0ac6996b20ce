using System;
using System.Collections.Generic;

namespace NntpApp.util {
	/// <summary>
	/// What to do with a downloaded file of a given extension: only store it, or store and open
	/// it. An extension never chosen for has the entry of no action.
	/// </summary>
	public class FileType {
		#region Types
		public enum ActionEnum {
			NONE,
			DOWNLOAD,
			Download,
			Open
		}

		public class Entry {
			public readonly string Extension;
			public ActionEnum Action = ActionEnum.NONE;

			public Entry(string extension) {
				Extension = extension;
			}
		}
		#endregion

		public static readonly FileType Instance = new FileType();

		private readonly Dictionary<string, Entry> entries = new Dictionary<string, Entry>(StringComparer.OrdinalIgnoreCase);

		private FileType() {
		}

		/// <summary>The entry of an extension (without the dot), made on first use.</summary>
		public Entry Get(string extension) {
			if (extension == null) extension = "";
			lock (entries) {
				Entry e;
				if (!entries.TryGetValue(extension, out e)) {
					e = new Entry(extension);
					entries[extension] = e;
				}
				return e;
			}
		}
	}
}
