/*
 * Parameterless callback for server list changes; it passes no details to handlers.
 */
namespace NntpApp.nntp {
	public delegate void ServerListChangedHandler();
}
