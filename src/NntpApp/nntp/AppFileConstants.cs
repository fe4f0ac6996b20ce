namespace NntpApp.nntp {
	/// <summary>
	/// File name parts of the files the program reads and writes.
	/// </summary>
	public static class AppFileConstants {
		public const string NZB_FILE_EXT = ".nzb";
	}
}
