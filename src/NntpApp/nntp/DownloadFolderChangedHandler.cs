namespace NntpApp.nntp {
	/// <summary>Receives what changed about the download folder.</summary>
	public delegate void DownloadFolderChangedHandler(DownloadFolderMessage message);
}
