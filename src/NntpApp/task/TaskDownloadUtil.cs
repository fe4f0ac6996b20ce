using System;

namespace NntpApp.task {
	/// <summary>
	/// Names of files still being downloaded: the decoder writes a file under its final name
	/// plus ".incomplete" until it is complete (unless told otherwise).
	/// </summary>
	public static class TaskDownloadUtil {
		private const string IncompleteExtension = ".incomplete";

		public static bool IsIncompleteFile(string file) {
			return file != null && file.EndsWith(IncompleteExtension, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>The final name of an incomplete file; any other name is returned as it is.</summary>
		public static string RemoveIncompleteExtension(string file) {
			if (!IsIncompleteFile(file)) return file;
			return file.Substring(0, file.Length - IncompleteExtension.Length);
		}
	}
}
