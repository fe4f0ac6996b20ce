/*
 * Callback that receives the path string of a file that was downloaded.
 */
namespace NntpApp.nntp {
	public delegate void FileDownloadedHandler(string path);
}
