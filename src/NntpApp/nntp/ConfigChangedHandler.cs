/*
 * Parameterless callback that carries no data, so handlers must read settings elsewhere.
 */
namespace NntpApp.nntp {
	public delegate void ConfigChangedHandler();
}
