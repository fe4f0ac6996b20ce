using System;
using System.IO;
using NntpApp.nntp;

namespace NntpApp.util
{
	public static partial class FileUtil
	{
		/// <summary>
		/// After a file (or folder) at path is deleted or moved away: removes the folder that held
		/// it if that is now empty, and so on upwards, but only folders inside the download folder,
		/// never the download folder itself.
		/// </summary>
		public static void CheckEmptyFolder(string path)
		{
			string root = AppConfig.Instance.GetDownloadFolder();
			if (StringUtil.IsEmpty(root) || StringUtil.IsEmpty(path))
				return;
			root = Path.GetFullPath(root).TrimEnd(Path.DirectorySeparatorChar);
			string folder = Path.GetDirectoryName(Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar));
			while (folder != null && folder.Length > root.Length
			       && folder.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase)
			       && Directory.Exists(folder)
			       && Directory.GetFileSystemEntries(folder).Length == 0) {
				AppLog.Log("Removing empty folder " + folder);
				Directory.Delete(folder);
				folder = Path.GetDirectoryName(folder);
			}
		}
	}
}
