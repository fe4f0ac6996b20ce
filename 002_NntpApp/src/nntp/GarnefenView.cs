namespace NntpApp.nntp {
	/// <summary>
	/// Declared in SubscriptionImageMode.cs; lists the views a garnefen can show.
	/// </summary>
	public enum GarnefenView {
		Default,
		Files,
		Nfo,
		Comments,
		Thumbnails,
		Download,
		SimilarGarnefens
	}
}
