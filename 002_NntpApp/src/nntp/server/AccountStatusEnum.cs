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
		TrialExpired = 7
	}
}
