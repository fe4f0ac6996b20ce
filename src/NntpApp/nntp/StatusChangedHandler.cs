/*
 * Parameterless callback for status changes; it passes no details to handlers.
 */
namespace NntpApp.nntp {
	public delegate void StatusChangedHandler();
}
