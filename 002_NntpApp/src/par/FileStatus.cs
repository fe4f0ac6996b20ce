namespace NntpApp.par {
	/// <summary>
	/// Unknown is zero, so a default FileStatus means not yet determined.
	/// </summary>
	public enum FileStatus {
		Unknown,
		Missing,
		Incomplete,
		Renamed,
		Complete,
		Found
	}
}
