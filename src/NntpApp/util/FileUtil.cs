using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using NntpApp.nntp;

namespace NntpApp.util
{
	/// <summary>
	/// File and folder operations on the local disk. (CheckEmptyFolder, which needs the settings,
	/// is in FileUtilDownloadFolder.cs, so that these build without them.)
	/// </summary>
	public static partial class FileUtil
	{
		#region tests
		/// <summary>
		/// File.Exists that takes null or empty paths (false).
		/// </summary>
		public static bool ExistsFile(string path)
		{
			return StringUtil.IsNotEmpty(path) && File.Exists(path);
		}

		/// <summary>
		/// The files of the list that exist, in the same order.
		/// </summary>
		public static List<string> RemoveNonExistingFiles(List<string> files)
		{
			List<string> ret = new List<string>();
			foreach (string file in files) {
				if (ExistsFile(file))
					ret.Add(file);
			}
			return ret;
		}
		#endregion

		#region read and write
		public static byte[] GetFileAsByteArray(string path)
		{
			return File.ReadAllBytes(path);
		}

		public static string GetFileAsString(string path)
		{
			return File.ReadAllText(path, Encoding.UTF8);
		}

		public static void SaveStringToFile(string text, string path)
		{
			File.WriteAllText(path, text, Encoding.UTF8);
		}
		#endregion

		#region folders
		public static void CreateFolder(string folder)
		{
			if (!Directory.Exists(folder))
				Directory.CreateDirectory(folder);
		}

		public static void CreateDownloadFolder(string folder)
		{
			if (!Directory.Exists(folder)) {
				AppLog.Log("Creating download folder " + folder);
				Directory.CreateDirectory(folder);
			}
		}
		#endregion

		#region delete
		/// <summary>
		/// Deletes the file if it exists.
		/// </summary>
		public static void Delete(string path)
		{
			if (ExistsFile(path))
				File.Delete(path);
		}

		/// <summary>
		/// Moves the file to the user's trash (the freedesktop.org trash folder; on Windows the
		/// file is deleted). False when there is no such file.
		/// </summary>
		public static bool DeleteRecycleBin(string path)
		{
			if (!ExistsFile(path))
				return false;
			if (Environment.OSVersion.Platform == PlatformID.Win32NT) {
				File.Delete(path);
				return true;
			}
			string full = Path.GetFullPath(path);
			string dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
			if (StringUtil.IsEmpty(dataHome))
				dataHome = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".local/share");
			string trashFiles = Path.Combine(dataHome, "Trash/files");
			string trashInfo = Path.Combine(dataHome, "Trash/info");
			string infoFile = null;
			try {
				Directory.CreateDirectory(trashFiles);
				Directory.CreateDirectory(trashInfo);
				string name = Path.GetFileName(full);
				string trashName = name;
				for (int i = 2; File.Exists(Path.Combine(trashFiles, trashName)) || File.Exists(Path.Combine(trashInfo, trashName + ".trashinfo")); i++)
					trashName = Path.GetFileNameWithoutExtension(name) + "." + i + Path.GetExtension(name);
				infoFile = Path.Combine(trashInfo, trashName + ".trashinfo");
				File.WriteAllText(infoFile, "[Trash Info]\nPath=" + Uri.EscapeUriString(full)
					+ "\nDeletionDate=" + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss") + "\n");
				File.Move(full, Path.Combine(trashFiles, trashName));
			} catch (Exception e) {
				// e.g. the trash lies on another disk: the file is deleted instead
				AppLog.Log("Moving to trash failed, deleting " + full, e);
				if (infoFile != null && File.Exists(infoFile))
					File.Delete(infoFile);
				File.Delete(full);
			}
			return true;
		}
		#endregion
	}
}
