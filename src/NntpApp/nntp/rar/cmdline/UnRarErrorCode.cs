/*
 * Encrypted is zero, so a default UnRarErrorCode reads as Encrypted, not as success.
 */
namespace NntpApp.nntp.rar.cmdline {
	public enum UnRarErrorCode {
		Encrypted = 0,
		CrcFailed = 1,
		IOError = 2,
		PartMissing = 3
	}
}
