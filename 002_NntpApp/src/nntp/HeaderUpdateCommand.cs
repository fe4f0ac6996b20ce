namespace NntpApp.nntp {
	/// <summary>
	/// None is the last member, so its underlying value is 3.
	/// </summary>
	public enum HeaderUpdateCommand {
		NewHeaders,
		MoreHeaders,
		AllHeaders,
		None
	}
}
