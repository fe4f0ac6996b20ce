/*
 * Severity levels from Success to Error; Success is zero and thus the default.
 */
namespace NntpApp.nntp.server {
	public enum ErrorType {
		Success,
		Info,
		Warning,
		Error
	}
}
