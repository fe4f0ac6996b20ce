/*
 * Reads what a verification file describes and checks files against it. ListFiles walks PAR2 files
 * packet by packet and reads .sfv and .md5 files line by line. Each parser sets the Is* flag of
 * every value it fills, and Verify picks its checks from those flags, so an .sfv entry is checked
 * by CRC only and a PAR2 entry by size and MD5.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using NntpApp.par;

namespace NntpApp.nntp.verify {
	/// <summary>
	/// Lists the files that a verification file describes (PAR2 file descriptions, .sfv and .md5
	/// lists) and checks a file on disk against such a description: size first, then MD5 or
	/// CRC32 where the description has one.
	/// </summary>
	public static class VerifyManager {
		/// <summary>
		/// The 16-byte packet type, compared at offset 48 of each header, that marks a file
		/// description packet.
		/// </summary>
		private static readonly byte[] fileDescType = Encoding.ASCII.GetBytes("PAR 2.0\0FileDesc");

		/// <summary>The described files, or null for a file of no known kind.</summary>
		public static List<VerifyFileInfo> ListFiles(string file) {
			string lower = file.ToLowerInvariant();
			if (Par2Util.IsPar2File(file)) return ListPar2(file);
			if (lower.EndsWith(".sfv")) return ListSfv(file);
			if (lower.EndsWith(".md5")) return ListMd5(file);
			return null;
		}

		private static List<VerifyFileInfo> ListPar2(string file) {
			List<VerifyFileInfo> list = new List<VerifyFileInfo>();
			// File IDs already listed, in hex, so a description packet that appears more than once
			// gives a single entry, the first.
			Dictionary<string, bool> seen = new Dictionary<string, bool>();
			using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			using (BinaryReader r = new BinaryReader(fs)) {
				// The walk ends when no full header remains, a header lacks the magic, or its
				// length is shorter than a header or runs past the file.
				while (fs.Length - fs.Position >= Par2Reader.HeaderLength) {
					long start = fs.Position;
					byte[] header = r.ReadBytes(Par2Reader.HeaderLength);
					if (!StartsWith(header, 0, Par2Reader.Magic)) break;
					long length = BitConverter.ToInt64(header, 8);
					if (length < Par2Reader.HeaderLength || start + length > fs.Length) break;
					if (StartsWith(header, 48, fileDescType)) {
						// After the header come the file ID, MD5 and MD5_16k (16 bytes each) and
						// the 8-byte size, 56 bytes in all; the name fills the rest of the packet,
						// with its NUL padding trimmed.
						byte[] fileId = r.ReadBytes(16);
						VerifyFileInfo inf = new VerifyFileInfo();
						inf.MD5 = r.ReadBytes(16);
						inf.IsMD5 = true;
						inf.MD5_16k = r.ReadBytes(16);
						inf.IsMD5_16k = true;
						inf.Size = r.ReadInt64();
						inf.IsSize = true;
						byte[] name = r.ReadBytes((int)(length - Par2Reader.HeaderLength - 56));
						inf.Filename = Encoding.UTF8.GetString(name).TrimEnd('\0');
						string key = VerifyUtil.ToHex(fileId);
						if (!seen.ContainsKey(key)) {
							seen[key] = true;
							list.Add(inf);
						}
					}
					// Seeks by the declared length rather than by the bytes read, so packets of
					// other types are skipped whole.
					fs.Position = start + length;
				}
			}
			return list;
		}

		private static List<VerifyFileInfo> ListSfv(string file) {
			List<VerifyFileInfo> list = new List<VerifyFileInfo>();
			foreach (string raw in File.ReadAllLines(file)) {
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith(";")) continue;
				// The CRC follows the last space, so a name with spaces stays whole; a line with
				// no space is skipped.
				int space = line.LastIndexOf(' ');
				if (space <= 0) continue;
				int crc;
				// HexNumber parsing keeps the bit pattern, so FFFFFFFF becomes -1, and Verify
				// casts it back to uint before comparing; a value that does not parse drops the
				// line.
				if (!int.TryParse(line.Substring(space + 1), System.Globalization.NumberStyles.HexNumber, null, out crc)) continue;
				VerifyFileInfo inf = new VerifyFileInfo();
				inf.Filename = line.Substring(0, space).Trim();
				inf.CRC = crc;
				inf.IsCRC = true;
				list.Add(inf);
			}
			return list;
		}

		private static List<VerifyFileInfo> ListMd5(string file) {
			List<VerifyFileInfo> list = new List<VerifyFileInfo>();
			foreach (string raw in File.ReadAllLines(file)) {
				string line = raw.Trim();
				// A line needs 32 hex digits plus at least a separator and one character of name;
				// lines starting with ';' or '#' are skipped as comments.
				if (line.Length < 34 || line.StartsWith(";") || line.StartsWith("#")) continue;
				byte[] md5 = ParseHex(line.Substring(0, 32));
				if (md5 == null) continue;
				VerifyFileInfo inf = new VerifyFileInfo();
				inf.Filename = line.Substring(32).TrimStart(' ', '*');
				inf.MD5 = md5;
				inf.IsMD5 = true;
				list.Add(inf);
			}
			return list;
		}

		/// <summary>
		/// Checks a file against its description: shorter than described is Incomplete (a partial
		/// download), other differences are Damaged.
		/// </summary>
		public static VerifyStatus Verify(VerifyFileInfo inf, string path) {
			FileInfo fi = new FileInfo(path);
			if (!fi.Exists) return VerifyStatus.NotFound;
			// Sizes are compared before any hashing, so a wrong size costs no read: against a
			// described 1000 bytes, 900 gives Incomplete and 1100 gives Damaged.
			if (inf.IsSize && fi.Length < inf.Size) return VerifyStatus.Incomplete;
			if (inf.IsSize && fi.Length != inf.Size) return VerifyStatus.Damaged;
			if (inf.IsMD5) {
				using (MD5 md5 = MD5.Create())
				using (FileStream fs = fi.OpenRead()) {
					return Same(md5.ComputeHash(fs), inf.MD5) ? VerifyStatus.Correct : VerifyStatus.Damaged;
				}
			}
			if (inf.IsCRC) {
				return Crc32(path) == (uint)inf.CRC ? VerifyStatus.Correct : VerifyStatus.Damaged;
			}
			return VerifyStatus.Found;
		}

		#region Helpers
		private static bool StartsWith(byte[] data, int offset, byte[] prefix) {
			if (data.Length < offset + prefix.Length) return false;
			for (int i = 0; i < prefix.Length; i++) if (data[offset + i] != prefix[i]) return false;
			return true;
		}

		private static bool Same(byte[] a, byte[] b) {
			if (a == null || b == null || a.Length != b.Length) return false;
			for (int i = 0; i < a.Length; i++) if (a[i] != b[i]) return false;
			return true;
		}

		private static byte[] ParseHex(string hex) {
			byte[] b = new byte[hex.Length / 2];
			for (int i = 0; i < b.Length; i++) {
				if (!byte.TryParse(hex.Substring(i * 2, 2), System.Globalization.NumberStyles.HexNumber, null, out b[i])) return null;
			}
			return b;
		}

		private static uint[] crcTable;

		/// <summary>
		/// Table-driven CRC-32 with the reflected polynomial 0xEDB88320: the register starts at all
		/// ones, takes one table lookup per byte and is inverted at the end; the table is built on
		/// first use.
		/// </summary>
		private static uint Crc32(string path) {
			if (crcTable == null) {
				uint[] t = new uint[256];
				for (uint n = 0; n < 256; n++) {
					uint c = n;
					for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					t[n] = c;
				}
				crcTable = t;
			}
			uint crc = 0xFFFFFFFFu;
			byte[] buffer = new byte[65536];
			using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
				int read;
				while ((read = fs.Read(buffer, 0, buffer.Length)) > 0) {
					for (int i = 0; i < read; i++) crc = crcTable[(crc ^ buffer[i]) & 0xFF] ^ (crc >> 8);
				}
			}
			return crc ^ 0xFFFFFFFFu;
		}
		#endregion
	}
}
