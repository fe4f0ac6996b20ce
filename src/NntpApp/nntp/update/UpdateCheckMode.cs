namespace NntpApp.nntp.update {
	/// <summary>
	/// Decides whether an update check may prompt the user or runs silently without interaction.
	/// </summary>
	public enum UpdateCheckMode {
		/// <summary>
		/// Silently updates without user requests
		/// </summary>
		Silent,
		/// <summary>
		/// User request
		/// </summary>
		UserRequest,
		/// <summary>
		/// Update test
		/// </summary>
		UpdateTest,
		/// <summary>
		/// Forced update
		/// </summary>
		Forced,
		/// <summary>
		/// Check right after the account is registered
		/// </summary>
		PostRegister
	}
}
