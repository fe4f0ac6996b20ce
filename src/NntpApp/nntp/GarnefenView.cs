namespace NntpApp.nntp {
	/// <summary>
	/// Declared in SubscriptionImageMode.cs; lists the views a garnefen can show. The names after
	/// SimilarGarnefens are aliases of the views they mean.
	/// </summary>
	public enum GarnefenView {
		Default,
		Files,
		Nfo,
		Comments,
		Thumbnails,
		Download,
		SimilarGarnefens,
		Normal = Default,
		Auto = Default,
		Overview = Default,
		Details = Default,
		Garnefen = Default,
		Thread = Default,
		IconStubInfo = Default,
		FILES = Files,
		File = Files,
		FilesSimple = Files,
		DIR = Files,
		LIST = Files,
		POSTING = Files,
		NFO = Nfo,
		Metadata = Nfo,
		Comment = Comments,
		Tree = Comments,
		Expanded = Comments,
		Thumb = Thumbnails,
		Thumbnial = Thumbnails,
		FilesThumbs = Thumbnails,
		Visuals = Thumbnails,
		DOWNLOAD = Download,
		DownloadWizard = Download,
		DownloadSelect = Download,
		AutoDl = Download,
		Other = SimilarGarnefens
	}
}
