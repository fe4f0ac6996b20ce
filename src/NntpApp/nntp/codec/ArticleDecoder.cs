using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using NntpApp.task;
using NntpApp.util;

namespace NntpApp.nntp.codec
{
	/// <summary>
	/// Loads the parts of an article from the news server and decodes them: yEnc (each part
	/// checked by its size and CRC32), UU (each line checked by its length), or plain text. Without
	/// a target path only the first part the server has is read, to learn whether the article is a file and its
	/// name and size. A file is written under its name plus ".incomplete" and renamed when every
	/// part arrived intact; otherwise it keeps that extension.
	/// </summary>
	public class ArticleDecoder
	{
		private const string IncompleteExtension = ".incomplete";

		#region Settings
		public bool UseFlatrate;
		public DownloadProgress.ProgressEntry Progress;
		public Task ProgressTask;
		/// <summary>Parts to decode at most; 0 for all.</summary>
		public int LimitDecodedParts;
		/// <summary>Whether the file may go to the download folder (false for truncated previews).</summary>
		public bool StoreDownloadLocation = true;
		public bool AddIncompleteExtension = true;
		#endregion

		#region Results
		/// <summary>Name of the posted file; null for a text message.</summary>
		public string FileName;
		public long FileSize;
		public bool IsFile;
		/// <summary>The text of a text message.</summary>
		public string Text;
		#endregion

		private string downloadPath;
		private volatile bool canceled;
		private volatile NntpClient client;

		private enum Format { Text, YEnc, UU }

		public string GetDownloadPath()
		{
			return downloadPath;
		}

		public void Cancel()
		{
			canceled = true;
			NntpClient c = client;
			if (c != null) c.Abort();
		}

		public void Decode(string group, Article article, NntpClient.Priority priority, string path)
		{
			client = new NntpClient(priority, UseFlatrate);
			try
			{
				decode(group, article, path);
			}
			finally
			{
				client = null;
			}
		}

		private void decode(string group, Article article, string path)
		{
			int parts = Math.Max(1, article.CountParts());
			int limit = path == null ? 1 : parts;
			if (LimitDecodedParts > 0) limit = Math.Min(limit, LimitDecodedParts);
			group = article.GetNewsgroup(group);

			FileStream output = null;
			string tmpPath = null;
			bool complete = limit == parts;
			Format format = Format.Text;
			StringBuilder text = new StringBuilder();
			long written = 0;
			int fetched = 0;
			try
			{
				// Parts missing on the server are skipped; a probe then reads the next one.
				for (int i = 1; (i <= limit || fetched == 0 && i <= parts) && !canceled; i++)
				{
					Article part = article.GetPart(i);
					if (part == null || part.MessageID == null)
					{
						complete = false;
						continue;
					}
					List<byte[]> lines;
					try
					{
						lines = client.GetArticleBody(group, part.MessageID, article.IsUploadFile);
					}
					catch (IOException e)
					{
						if (canceled) return;
						// A part the server does not have leaves the file incomplete; par2 may
						// repair it.
						AppLog.Log("ArticleDecoder: part " + i + " of " + article.Subject, e);
						complete = false;
						if (parts == 1) throw;
						continue;
					}
					if (fetched++ == 0) format = detect(lines);
					if (format == Format.Text)
					{
						foreach (byte[] l in lines) text.Append(decodeText(l)).Append("\r\n");
						continue;
					}
					if (output == null && path != null)
					{
						downloadPath = path;
						tmpPath = AddIncompleteExtension ? path + IncompleteExtension : path;
						// The folder of the file (a newsgroup's or thread's folder) may not be made yet.
						FileUtil.CreateFolder(FileNameUtil.GetFolder(path));
						output = new FileStream(tmpPath, FileMode.Create, FileAccess.Write);
					}
					long count = format == Format.YEnc ? decodeYEnc(lines, output) : decodeUU(lines, output, i == parts);
					if (count < 0) complete = false;
					else written += count;
					reportProgress(i, limit, part.Size);
				}
			}
			finally
			{
				if (output != null) output.Close();
			}
			if (fetched == 0 && !canceled) throw new IOException("no part of " + article.Subject + " is on the server");
			if (format == Format.Text)
			{
				Text = text.ToString();
				IsFile = false;
				return;
			}
			IsFile = true;
			if (FileSize == 0) FileSize = written;
			if (tmpPath == null || canceled) return;
			if (complete && tmpPath != path)
			{
				if (File.Exists(path)) File.Delete(path);
				File.Move(tmpPath, path);
			}
			downloadPath = complete ? path : tmpPath;
		}

		private void reportProgress(int part, int parts, long bytes)
		{
			if (Progress != null)
			{
				lock (Progress)
				{
					Progress.BeginUpdate();
					Progress.BytesDone += bytes;
					Progress.EndUpdate();
				}
			}
			if (ProgressTask != null) ProgressTask.Progress = part * 100 / parts;
		}

		private Format detect(List<byte[]> lines)
		{
			foreach (byte[] l in lines)
			{
				if (startsWith(l, "=ybegin "))
				{
					Dictionary<string, string> h = yencHeader(l);
					FileName = getValue(h, "name");
					FileSize = StringUtil.ToLong(getValue(h, "size"), 0);
					return Format.YEnc;
				}
				Match m = Regex.Match(Encoding.ASCII.GetString(l), "^begin [0-7]{3,4} (.+)$");
				if (m.Success)
				{
					FileName = m.Groups[1].Value.Trim();
					return Format.UU;
				}
			}
			return Format.Text;
		}

		private static string decodeText(byte[] line)
		{
			try
			{
				return new UTF8Encoding(false, true).GetString(line);
			}
			catch (ArgumentException)
			{
				return NntpConnection.Latin1.GetString(line);
			}
		}

		#region yEnc
		/// <summary>
		/// Decodes one yEnc part into the file at the offset its =ypart line gives. Returns the
		/// bytes decoded, or -1 when the part's size or CRC32 does not match (the data is still
		/// written, so par2 can repair the file).
		/// </summary>
		private long decodeYEnc(List<byte[]> lines, Stream output)
		{
			long begin = 1;
			Dictionary<string, string> trailer = null;
			bool data = false;
			MemoryStream decoded = new MemoryStream();
			foreach (byte[] l in lines)
			{
				if (!data)
				{
					if (startsWith(l, "=ybegin ")) { data = true; continue; }
					continue;
				}
				if (startsWith(l, "=ypart "))
				{
					begin = StringUtil.ToLong(getValue(yencHeader(l), "begin"), 1);
					continue;
				}
				if (startsWith(l, "=yend"))
				{
					trailer = yencHeader(l);
					break;
				}
				for (int i = 0; i < l.Length; i++)
				{
					int b = l[i];
					if (b == '=')
					{
						if (++i >= l.Length) break;
						b = l[i] - 64;
					}
					decoded.WriteByte((byte)(b - 42));
				}
			}
			byte[] bytes = decoded.ToArray();
			if (output != null)
			{
				output.Seek(begin - 1, SeekOrigin.Begin);
				output.Write(bytes, 0, bytes.Length);
			}
			if (trailer == null)
			{
				AppLog.Log("ArticleDecoder: yEnc part without =yend");
				return -1;
			}
			long size = StringUtil.ToLong(getValue(trailer, "size"), -1);
			if (size >= 0 && size != bytes.Length)
			{
				AppLog.Log("ArticleDecoder: yEnc part size " + bytes.Length + ", expected " + size);
				return -1;
			}
			string crc = getValue(trailer, "pcrc32") ?? (trailer.ContainsKey("part") ? null : getValue(trailer, "crc32"));
			if (crc != null)
			{
				uint expected;
				if (!uint.TryParse(crc, System.Globalization.NumberStyles.HexNumber, null, out expected) || expected != Crc32(bytes))
				{
					AppLog.Log("ArticleDecoder: yEnc CRC32 mismatch in " + FileName);
					return -1;
				}
			}
			return bytes.Length;
		}

		private static Dictionary<string, string> yencHeader(byte[] line)
		{
			Dictionary<string, string> h = new Dictionary<string, string>();
			string s = NntpConnection.Latin1.GetString(line);
			int name = s.IndexOf(" name=");
			if (name >= 0)
			{
				h["name"] = s.Substring(name + 6).Trim();
				s = s.Substring(0, name);
			}
			foreach (string f in s.Split(' '))
			{
				int eq = f.IndexOf('=', 1);
				if (eq > 0) h[f.Substring(0, eq)] = f.Substring(eq + 1);
			}
			return h;
		}

		private static string getValue(Dictionary<string, string> h, string key)
		{
			string v;
			return h.TryGetValue(key, out v) ? v : null;
		}

		private static uint[] crcTable;

		/// <summary>
		/// CRC-32 (IEEE 802.3), as yEnc uses it.
		/// </summary>
		internal static uint Crc32(byte[] data)
		{
			if (crcTable == null)
			{
				uint[] t = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
					t[n] = c;
				}
				crcTable = t;
			}
			uint crc = 0xFFFFFFFF;
			foreach (byte b in data) crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			return crc ^ 0xFFFFFFFF;
		}
		#endregion

		#region UU
		/// <summary>
		/// Decodes the UU lines of one part, appended to the file. Returns the bytes decoded, or -1
		/// when a line is shorter than its length character says, or the last part lacks "end".
		/// </summary>
		private long decodeUU(List<byte[]> lines, Stream output, bool lastPart)
		{
			bool data = false, ended = false, damaged = false;
			long count = 0;
			foreach (byte[] l in lines)
			{
				if (!data)
				{
					if (Regex.IsMatch(Encoding.ASCII.GetString(l), "^begin [0-7]{3,4} ")) { data = true; continue; }
					// Later parts carry data lines without a begin line.
					if (l.Length > 0 && l.Length == uuLineLength(l[0])) data = true;
					else continue;
				}
				if (startsWith(l, "end") && l.Length == 3) { ended = true; break; }
				if (l.Length == 0) continue;
				int n = (l[0] - 32) & 63;
				if (n == 0) continue;
				if (l.Length < uuLineLength(l[0]))
				{
					damaged = true;
					continue;
				}
				byte[] outb = new byte[n];
				int o = 0;
				for (int i = 1; o < n; i += 4)
				{
					int c0 = (l[i] - 32) & 63, c1 = (l[i + 1] - 32) & 63, c2 = (l[i + 2] - 32) & 63, c3 = (l[i + 3] - 32) & 63;
					outb[o++] = (byte)(c0 << 2 | c1 >> 4);
					if (o < n) outb[o++] = (byte)(c1 << 4 | c2 >> 2);
					if (o < n) outb[o++] = (byte)(c2 << 6 | c3);
				}
				if (output != null) output.Write(outb, 0, n);
				count += n;
			}
			if (damaged || (lastPart && !ended))
			{
				AppLog.Log("ArticleDecoder: damaged UU data in " + FileName);
				return -1;
			}
			return count;
		}

		/// <summary>
		/// Characters a full UU line with the given length character has: 1 + 4 per 3 bytes.
		/// </summary>
		private static int uuLineLength(byte lengthChar)
		{
			int n = (lengthChar - 32) & 63;
			return 1 + (n + 2) / 3 * 4;
		}
		#endregion

		private static bool startsWith(byte[] line, string prefix)
		{
			if (line.Length < prefix.Length) return false;
			for (int i = 0; i < prefix.Length; i++)
				if (line[i] != prefix[i]) return false;
			return true;
		}
	}
}
