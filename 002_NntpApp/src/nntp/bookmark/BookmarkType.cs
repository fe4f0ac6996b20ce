namespace NntpApp.nntp.bookmark {
	/// <summary>
	/// GarnefenThumbnails is last, so adding members earlier shifts its value.
	/// </summary>
	public enum BookmarkType {
		Garnefen,
		SearchFile,
		SearchThread,
		SearchImage,
		Newsgroup,
		GarnefenThumbnails
	}
}
