namespace NntpApp.nntp {
	/// <summary>
	/// Adds the ThreadAnalyser result to the group name and garnefen.
	/// </summary>
	public delegate void ThreadSelectedInfoHandler(string groupName, Garnefen thread, ThreadAnalyser info);
}
