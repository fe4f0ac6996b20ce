/*
 * Parameterless callback for webserver settings changes; it passes no details to handlers.
 */
namespace NntpApp.nntp {
	public delegate void WebserverSettingsChangedHandler();
}
