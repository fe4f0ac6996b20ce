/*
 * Callback that receives the ID string of the thread that was updated.
 */
namespace NntpApp.nntp {
	public delegate void ThreadUpdatedHandler(string threadID);
}
