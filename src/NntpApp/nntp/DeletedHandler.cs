/*
 * Declares FailedDownloadHandler, a callback that receives the affected TaskDownload instance.
 */
namespace NntpApp.nntp {
	public delegate void FailedDownloadHandler(NntpApp.task.TaskDownload task);
}
