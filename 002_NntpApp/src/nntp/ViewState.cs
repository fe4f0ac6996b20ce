namespace NntpApp.nntp {
	/// <summary>
	/// Previewed is the last member, so its underlying value is 8.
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
        Previewed
	}
}
