/*
 * Parameterless callback for flatrate changes; it passes no details to handlers.
 */
namespace NntpApp.nntp {
	public delegate void FlatrateChangedHandler();
}
