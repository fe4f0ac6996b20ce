using System;
using System.IO;
using System.Text;

namespace NntpApp.nntp.server
{
	/// <summary>
	/// NFO files: the text that comes with a release, written in the DOS code page 437 so that its
	/// box and block characters draw the text art.
	/// </summary>
	public class ServerNfo
	{
		private static readonly Encoding NfoEncoding = Encoding.GetEncoding(437);

		public static bool IsNfoFile(string filename)
		{
			return filename != null && string.Compare(Path.GetExtension(filename), ".nfo", true) == 0;
		}

		/// <summary>
		/// The text of an NFO file's bytes: code page 437, or UTF-8 when the file starts with its
		/// byte order mark.
		/// </summary>
		public static string PreprocessNfoFile(byte[] data)
		{
			if (data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF)
				return Encoding.UTF8.GetString(data, 3, data.Length - 3);
			return NfoEncoding.GetString(data);
		}
	}
}
