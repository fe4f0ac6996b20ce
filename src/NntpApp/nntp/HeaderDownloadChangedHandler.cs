/*
 * Parameterless callback for header download changes; it passes no details to handlers.
 */
namespace NntpApp.nntp {
	public delegate void HeaderDownloadChangedHandler();
}
