/*
 * Reads at most the first 16 bytes of the file, sharing it with writers, and checks them against a
 * table of byte prefixes in table order; the first prefix found whole gives the MIME type, and
 * IsImageType then tells whether that type is an image.
 */
using System;
using System.IO;

namespace NntpApp.util {
	/// <summary>
	/// Tells a file's type by its first bytes rather than by its name, as a MIME type; null when
	/// the bytes match no known type or the file cannot be read.
	/// </summary>
	public static class FileTypeIdentifier {
		/// <summary>
		/// Each row pairs a MIME type with its prefix; a type may have more than one row.
		/// </summary>
		private static readonly object[][] signatures = new object[][] {
			new object[] { "image/jpeg", new byte[] { 0xFF, 0xD8, 0xFF } },
			new object[] { "image/png", new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A } },
			new object[] { "image/gif", new byte[] { 0x47, 0x49, 0x46, 0x38 } },
			new object[] { "image/bmp", new byte[] { 0x42, 0x4D } },
			new object[] { "image/tiff", new byte[] { 0x49, 0x49, 0x2A, 0x00 } },
			new object[] { "image/tiff", new byte[] { 0x4D, 0x4D, 0x00, 0x2A } },
			new object[] { "application/x-rar", new byte[] { 0x52, 0x61, 0x72, 0x21, 0x1A, 0x07 } },
			new object[] { "application/zip", new byte[] { 0x50, 0x4B, 0x03, 0x04 } },
			new object[] { "application/x-par2", new byte[] { 0x50, 0x41, 0x52, 0x32, 0x00, 0x50, 0x4B, 0x54 } },
		};

		public static string GetFileType(string path) {
			byte[] head = new byte[16];
			int n;
			try {
				using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
					n = fs.Read(head, 0, head.Length);
				}
			} catch (IOException) {
				// Only I/O and access errors give null; an invalid path still throws.
				return null;
			} catch (UnauthorizedAccessException) {
				return null;
			}
			foreach (object[] sig in signatures) {
				byte[] magic = (byte[])sig[1];
				// A short file or short read leaves n below the prefix length, so the unread zero
				// bytes of head are never compared.
				if (n < magic.Length) continue;
				bool match = true;
				for (int i = 0; i < magic.Length && match; i++) match = head[i] == magic[i];
				if (match) return (string)sig[0];
			}
			return null;
		}

		/// <summary>
		/// A null type, from an unknown or unreadable file, gives false.
		/// </summary>
		public static bool IsImageType(string type) {
			return type != null && type.StartsWith("image/", StringComparison.Ordinal);
		}
	}
}
