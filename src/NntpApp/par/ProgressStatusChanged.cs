/*
 * Callback that receives a title string and an integer percent for progress.
 */
namespace NntpApp.par {
	public delegate void ProgressStatusChanged(string title, int percent);
}
