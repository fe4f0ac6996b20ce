namespace NntpApp.nntp.verify {
	/// <summary>
	/// Unchecked is zero, so a default VerifyStatus means not yet checked.
	/// </summary>
	public enum VerifyStatus {
		Unchecked,
		NotFound,
		Damaged,
		Correct,
		Found
	}
}
