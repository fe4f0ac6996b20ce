namespace NntpApp.nntp.server {
	/// <summary>
	/// Values are explicit; OK is 5, not 0, so a default means InvalidName.
	/// </summary>
	public enum AccountStatusEnum {
		InvalidName = 0,
		NotExists = 1,
		PasswordIncorrect = 2,
		Disabled = 3,
		DownloadLimit = 4,
		OK = 5,
		OtherError = 6,
		TrialExpired = 7,
		// A test account is already in use from this address.
		IpInUse = 8,
		// Set by the client when the login or password field is empty; never sent by the server.
		LoginAndPasswordEmpty = 9
	}
}
