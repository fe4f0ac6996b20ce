namespace NntpApp.nntp.verify {
	/// <summary>
	/// Unchecked is zero, so a default VerifyStatus means not yet checked. The states after Found
	/// came later; the other names are aliases of the states they mean.
	/// </summary>
	public enum VerifyStatus {
		Unchecked,
		NotFound,
		Damaged,
		Correct,
		Found,
		Incomplete,
		IncompleteIncoherent,
		Recoverable,
		UNKNOWN = Unchecked,
		FileNotFound = NotFound,
		FileDamaged = Damaged,
		CORRUPT = Damaged,
		FileOk = Correct,
		OK = Correct,
		COMPLETE = Correct,
		FileIncomplete = Incomplete,
		FileIncompleteIncoherent = IncompleteIncoherent,
		RECOVERABLE = Recoverable
	}
}
