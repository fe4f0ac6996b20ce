/*
 * Release channels; Official is zero, so an unset ReleaseType reads as Official.
 */
namespace NntpApp.nntp.update {
	public enum ReleaseType {
		Official,
		Beta,
		Internal
	}
}
