namespace NntpApp.nntp {
	/// <summary>
	/// Event, that notifies the user about a change in the application status
	/// </summary>
	/// <param name="sender">Caller object</param>
	/// <param name="text">Text to display</param>
	public delegate void AppStatusChangedHandler(object sender, string text);
}
