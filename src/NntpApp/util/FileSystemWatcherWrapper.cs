using System.IO;

namespace NntpApp.util
{
	/// <summary>
	/// The framework's file system watcher behind the watcher interface the download folder
	/// watcher uses, so a platform can hand out another kind of watcher.
	/// </summary>
	public class FileSystemWatcherWrapper : FileSystemWatcher, IFileSystemWatcher
	{
	}
}
