namespace NntpApp.nntp
{
	/// <summary>
	/// What went wrong, as carried by an AppException: the login was refused, or the server
	/// failed. Both are shown to the user; other errors are only logged.
	/// </summary>
	public enum ErrorCode
	{
		ErrLoginFailed,
		ErrServer
	}
}
