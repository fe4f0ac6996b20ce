namespace NntpApp.nntp.bookmark {
	/// <summary>
	/// Stored as numbers, so new members go at the end and no value shifts.
	/// </summary>
	public enum BookmarkType {
		Garnefen,
		SearchFile,
		SearchThread,
		SearchImage,
		Newsgroup,
		GarnefenThumbnails,
		// An NZB file, a web page (plain, YouTube, Vevo) and a bookmark folder.
		NZB,
		PAGE,
		YOUTUBE,
		VEVO,
		Directory
	}
}
