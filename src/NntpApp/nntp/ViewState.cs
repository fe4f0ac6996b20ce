namespace NntpApp.nntp {
	/// <summary>
	/// Previewed is 8; the states after it came later, and the other names are aliases of the
	/// states they mean, so stored byte values keep their meaning.
	/// </summary>
	public enum ViewState {
		New,
		Seen,
		Requested,
		Download,
		Error,
		Updated,
		Watched,
		Ignored,
        Previewed,
		Downloaded,
		Opened,
		Incomplete,
		Spam,
		ManuallyInteresting,
		None = New,
		Unseen = New,
		AlreadyRead = Seen,
		Waiting = Requested,
		Pending = Requested,
		Queued = Requested,
		WaitingDownload = Requested,
		ARTICLE_REQUESTED = Requested,
		Downloading = Download,
		DOWNLOADING = Download,
		DownloadRun = Download,
		PREVIEW = Previewed,
		ARTICLE_DOWNLOADED = Downloaded,
		ARTICLE_INCOMPLETE = Incomplete
	}
}
