/*
 * Callback whose bool argument gives the new pause state, true when paused.
 */
namespace NntpApp.nntp {
	public delegate void PauseChangedHandler(bool paused);
}
