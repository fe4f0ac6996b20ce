namespace NntpApp.nntp {
	/// <summary>
	/// Handler for an event, that informs that nntp account has changed
	/// </summary>
	public delegate void AccountChangedHandler();
}
