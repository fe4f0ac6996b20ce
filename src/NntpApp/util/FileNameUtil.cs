using System;
using System.Text;
using System.Text.RegularExpressions;

namespace NntpApp.util
{
	/// <summary>
	/// File name rules. Both '/' and '\' count as folder separators, since names come from the
	/// local disk as well as from posted subjects. (The rule on articles is in
	/// FileNameUtilArticle.cs, so that these build without the article classes.)
	/// </summary>
	public static partial class FileNameUtil
	{
		#region variables
		private static readonly char[] Separators = new char[] { '/', '\\' };

		/// <summary>
		/// RAR archives and their volumes: ".rar", ".r00"-".r99", ".s00"-".s99"; split files ".001"-".999".
		/// </summary>
		private static readonly Regex ArchiveFile = new Regex(@"\.(rar|r\d\d|s\d\d|\d\d\d)$", RegexOptions.IgnoreCase);
		private static readonly Regex ArchiveSubject = new Regex(@"\.(rar|r\d\d|s\d\d|\d\d\d)\b", RegexOptions.IgnoreCase);

		private static readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".jpe", ".gif", ".png", ".bmp", ".tif", ".tiff" };

		/// <summary>
		/// Types that run code when opened.
		/// </summary>
		private static readonly string[] DangerousExtensions = {
			".exe", ".com", ".bat", ".cmd", ".scr", ".pif", ".msi", ".msp", ".cpl", ".hta", ".jar",
			".js", ".jse", ".vbs", ".vbe", ".wsf", ".wsh", ".ps1", ".reg", ".lnk", ".inf"
		};
		#endregion

		#region parts of a path
		/// <summary>
		/// The name after the last separator: "a\b\c.txt" gives "c.txt".
		/// </summary>
		public static string GetFilenameWithoutFolder(string path)
		{
			if (path == null)
				return null;
			return path.Substring(path.LastIndexOfAny(Separators) + 1);
		}

		/// <summary>
		/// The folder with its trailing separator, so a name can be appended directly: "a\b\c.txt"
		/// gives "a\b\". A bare name gives "".
		/// </summary>
		public static string GetFolder(string path)
		{
			if (path == null)
				return null;
			return path.Substring(0, path.LastIndexOfAny(Separators) + 1);
		}

		/// <summary>
		/// The extension in lower case with its dot: "Movie.AVI" gives ".avi". A name without a dot
		/// gives "".
		/// </summary>
		public static string GetExtension(string path)
		{
			string name = GetFilenameWithoutFolder(path);
			if (name == null)
				return null;
			int dot = name.LastIndexOf('.');
			return dot < 0 ? "" : name.Substring(dot).ToLowerInvariant();
		}

		/// <summary>
		/// The name without folder and without its last extension: "a\b\c.vol01.par2" gives
		/// "c.vol01".
		/// </summary>
		public static string GetFilenameWithoutExtension(string path)
		{
			string name = GetFilenameWithoutFolder(path);
			if (name == null)
				return null;
			int dot = name.LastIndexOf('.');
			return dot < 0 ? name : name.Substring(0, dot);
		}

		/// <summary>
		/// True when the name ends in the extension, given with or without its dot; case is ignored.
		/// </summary>
		public static bool IsExtension(string path, string extension)
		{
			if (path == null || StringUtil.IsEmpty(extension))
				return false;
			if (!extension.StartsWith("."))
				extension = "." + extension;
			return path.EndsWith(extension, StringComparison.OrdinalIgnoreCase);
		}
		#endregion

		#region file types
		public static bool IsArchiveFile(string path)
		{
			return path != null && ArchiveFile.IsMatch(path.Trim());
		}

		public static bool IsImageFile(string path)
		{
			return Array.IndexOf(ImageExtensions, GetExtension(path)) >= 0;
		}

		/// <summary>
		/// Takes a file name or an extension alone (".exe").
		/// </summary>
		public static bool IsDangerousType(string pathOrExtension)
		{
			return Array.IndexOf(DangerousExtensions, GetExtension(pathOrExtension)) >= 0;
		}
		#endregion

		#region download names
		/// <summary>
		/// Makes a title usable as a file name on any system: folder separators, the characters
		/// Windows forbids and control characters become '_', and trailing dots and spaces go.
		/// </summary>
		public static string FixDownloadFilename(string name)
		{
			if (name == null)
				return null;
			StringBuilder sb = new StringBuilder(name.Length);
			foreach (char ch in name) {
				if (ch < ' ' || "\\/:*?\"<>|".IndexOf(ch) >= 0)
					sb.Append('_');
				else
					sb.Append(ch);
			}
			return sb.ToString().Trim().TrimEnd('.', ' ');
		}

		/// <summary>
		/// A path in folder for name that no file or folder has yet: the name itself, else
		/// "name (2).ext", "name (3).ext" and so on.
		/// </summary>
		public static string MakeUnique(string folder, string name)
		{
			string path = System.IO.Path.Combine(folder, name);
			string stem = GetFilenameWithoutExtension(name);
			int dot = name.LastIndexOf('.');
			string ext = dot < 0 ? "" : name.Substring(dot);
			for (int i = 2; System.IO.File.Exists(path) || System.IO.Directory.Exists(path); i++)
				path = System.IO.Path.Combine(folder, stem + " (" + i + ")" + ext);
			return path;
		}
		#endregion
	}
}
