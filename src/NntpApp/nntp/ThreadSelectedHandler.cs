namespace NntpApp.nntp {
	/// <summary>
	/// Passes the group name together with the selected garnefen.
	/// </summary>
	public delegate void ThreadSelectedHandler(string groupName, Garnefen thread);
}
