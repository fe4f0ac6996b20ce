using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace NntpApp.util
{
	/// <summary>
	/// Writes a playlist in the PLS format that media players read: a [playlist] section with
	/// FileN, TitleN and LengthN (-1: unknown) per entry, then NumberOfEntries and Version=2.
	/// </summary>
	public class PLSPlaylistCreator
	{
		private List<KeyValuePair<string, string>> entries = new List<KeyValuePair<string, string>>();

		/// <summary>
		/// file is a path or a URL.
		/// </summary>
		public void AddEntry(string file, string title)
		{
			entries.Add(new KeyValuePair<string, string>(file, title));
		}

		public void SaveToFile(string filename)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("[playlist]\r\n");
			for (int i = 0; i < entries.Count; i++)
			{
				int n = i + 1;
				sb.Append("File").Append(n).Append('=').Append(entries[i].Key).Append("\r\n");
				sb.Append("Title").Append(n).Append('=').Append(entries[i].Value).Append("\r\n");
				sb.Append("Length").Append(n).Append("=-1\r\n");
			}
			sb.Append("NumberOfEntries=").Append(entries.Count).Append("\r\n");
			sb.Append("Version=2\r\n");
			File.WriteAllText(filename, sb.ToString(), new UTF8Encoding(false));
		}

		/// <summary>
		/// Saves to a new file with the extension .pls in the temp folder and returns its path.
		/// </summary>
		public string GetAsTempFile()
		{
			string filename = Path.Combine(Path.GetTempPath(), "playlist-" + Guid.NewGuid().ToString("N") + ".pls");
			SaveToFile(filename);
			return filename;
		}
	}
}
