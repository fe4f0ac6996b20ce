/*
 * Callback that receives the path string of a file that was deleted.
 */
namespace NntpApp.nntp {
	public delegate void FileDeletedHandler(string path);
}
