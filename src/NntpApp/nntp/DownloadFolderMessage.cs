namespace NntpApp.nntp {
	/// <summary>What changed about the download folder, as AppEvents.DownloadFolderChanged tells it.</summary>
	public enum DownloadFolderMessage {
		DownloadFolderChanged,
		DownloadFolderChangedWatchNow,
		DownloadFolderContentsChanged,
		DownloadFolderDeleted,
		NotEnoughSpaceLeft,
		RELOAD_NGTABS
	}
}
