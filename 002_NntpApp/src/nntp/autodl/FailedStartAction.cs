/*
 * Lists the actions for a failed start; None is zero, so an unset value means None.
 */
namespace NntpApp.nntp.autodl {
	public enum FailedStartAction {
		None,
		Info,
		OpenGarnefen,
		LoadAllFiles
	}
}
