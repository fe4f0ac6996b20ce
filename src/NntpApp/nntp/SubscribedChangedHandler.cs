/*
 * Parameterless callback for subscription changes; it passes no details to handlers.
 */
namespace NntpApp.nntp {
	public delegate void SubscribedChangedHandler();
}
