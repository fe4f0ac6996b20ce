namespace NntpApp.nntp.autodl {
	/// <summary>
	/// Members are declared in the order a download moves through.
	/// </summary>
	public enum DownloadState {
		Initial,
		Scan,
		Search,
		Download,
		Repair,
		PostProcess,
		Finished,
		Error
	}
}
