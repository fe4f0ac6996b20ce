using System;
using System.IO;
using System.Text;

namespace NntpApp.par {
	/// <summary>
	/// Reads PAR2 packets. Each packet starts with the magic "PAR2\0PKT", its length (8 bytes),
	/// its MD5 (16), the recovery set ID (16) and its type (16), then the body.
	/// </summary>
	public static class Par2Reader {
		internal static readonly byte[] Magic = Encoding.ASCII.GetBytes("PAR2\0PKT");
		internal const int HeaderLength = 64;

		/// <summary>The recovery set ID of the first packet, or null for a file that is no PAR2 file.</summary>
		public static MD5Hash GetRecoverySetID(string file) {
			using (FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
				byte[] header = new byte[HeaderLength];
				if (fs.Read(header, 0, HeaderLength) < HeaderLength) return null;
				for (int i = 0; i < Magic.Length; i++) {
					if (header[i] != Magic[i]) return null;
				}
				byte[] id = new byte[16];
				Array.Copy(header, 32, id, 0, 16);
				return new MD5Hash(id);
			}
		}
	}
}
