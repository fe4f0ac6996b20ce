using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using NntpApp.nntp.rar;
using NntpApp.nntp.rar.cmdline;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>
	/// Opening and unpacking an encrypted RAR archive through the system's lsar/unar: without a
	/// password it is refused, with a wrong one the opening fails as a password error and the next
	/// opening asks again. The archive (RAR 2.9 format, one stored file, AES-128 with the SHA-1 key
	/// derivation) is made here, as no RAR packer is packaged.
	/// </summary>
	public class UnrarTests : IDisposable
	{
		private readonly string folder = Path.Combine(Path.GetTempPath(), "rar-" + Guid.NewGuid().ToString("N"));
		private readonly string archive;

		public UnrarTests()
		{
			Directory.CreateDirectory(folder);
			archive = Path.Combine(folder, "secret.rar");
			File.WriteAllBytes(archive, MakeRar("secret.txt", Encoding.ASCII.GetBytes("hello rar world\n"), "right"));
		}

		public void Dispose()
		{
			Directory.Delete(folder, true);
		}

		[Fact]
		public void WrongPasswordFailsAsPasswordError()
		{
			Unrar refused = new Unrar();
			Unrar.UnrarException e1 = Assert.Throws<Unrar.UnrarException>(() => refused.Open(archive, Unrar.OpenMode.Extract));
			Assert.Equal(UnRarErrorCode.Encrypted, e1.ErrorCode);

			// a wrong password is not taken: the opening fails and the next one asks again
			Unrar unrar = new Unrar();
			int asked = 0;
			unrar.PasswordRequired += delegate(object sender, PasswordRequiredEventArgs e) { asked++; e.Password = "wrong"; };
			Unrar.UnrarException e2 = Assert.Throws<Unrar.UnrarException>(() => unrar.Open(archive, Unrar.OpenMode.Extract));
			Assert.Equal(UnRarErrorCode.Encrypted, e2.ErrorCode);
			Assert.Throws<Unrar.UnrarException>(() => unrar.Open(archive, Unrar.OpenMode.Extract));
			Assert.Equal(2, asked);
		}

		/// <summary>
		/// An archive whose headers are encrypted (rar -hp) asks for its password as well, and a wrong
		/// one is refused and not kept: the next opening asks again.
		/// </summary>
		[Fact]
		public void HeaderEncryptedArchiveAsksForItsPassword()
		{
			File.WriteAllBytes(archive, EncryptHeaders(File.ReadAllBytes(archive), "right"));
			Unrar unrar = new Unrar();
			int asked = 0;
			unrar.PasswordRequired += delegate(object sender, PasswordRequiredEventArgs e) { asked++; e.Password = "wrong"; };
			Assert.Equal(UnRarErrorCode.Encrypted, Assert.Throws<Unrar.UnrarException>(() => unrar.Open(archive, Unrar.OpenMode.Extract)).ErrorCode);
			Assert.Throws<Unrar.UnrarException>(() => unrar.Open(archive, Unrar.OpenMode.Extract));
			Assert.Equal(2, asked);
		}

		#region RAR 2.9 writer
		/// <summary>One stored file; encrypted unless password is null.</summary>
		private static byte[] MakeRar(string name, byte[] data, string password)
		{
			byte[] salt = { 1, 2, 3, 4, 5, 6, 7, 8 };
			byte[] packed = data;
			if (password != null) {
				byte[] key, iv;
				DeriveKey(password, salt, out key, out iv);
				packed = Encrypt(data, 0, data.Length, key, iv);
			}
			MemoryStream ms = new MemoryStream();
			BinaryWriter w = new BinaryWriter(ms);
			w.Write(new byte[] { 0x52, 0x61, 0x72, 0x21, 0x1A, 0x07, 0x00 });
			WriteHeader(w, 0x73, 0, new byte[6]);
			byte[] nameBytes = Encoding.ASCII.GetBytes(name);
			MemoryStream fh = new MemoryStream();
			BinaryWriter f = new BinaryWriter(fh);
			f.Write((uint)packed.Length);
			f.Write((uint)data.Length);
			f.Write((byte)3);
			f.Write(Crc32(data, data.Length));
			f.Write(0x5A8C0000u);
			f.Write((byte)29);
			f.Write((byte)0x30);
			f.Write((ushort)nameBytes.Length);
			f.Write(0x20u);
			f.Write(nameBytes);
			if (password != null)
				f.Write(salt);
			WriteHeader(w, 0x74, password != null ? 0x8000 | 0x0400 | 0x0004 : 0x8000, fh.ToArray());
			w.Write(packed);
			WriteHeader(w, 0x7B, 0x4000, new byte[0]);
			return ms.ToArray();
		}

		/// <summary>
		/// The archive as "rar -hp" writes it: its main header flags the headers encrypted, and each
		/// header after it is a salt and then the header, zero-padded to 16 bytes, in AES-128-CBC.
		/// </summary>
		private static byte[] EncryptHeaders(byte[] rar, string password)
		{
			byte[] salt = { 8, 7, 6, 5, 4, 3, 2, 1 };
			byte[] key, iv;
			DeriveKey(password, salt, out key, out iv);
			MemoryStream ms = new MemoryStream();
			BinaryWriter w = new BinaryWriter(ms);
			w.Write(rar, 0, 7);
			WriteHeader(w, 0x73, 0x0080, new byte[6]);
			for (int pos = 20; pos < rar.Length; ) {
				int size = BitConverter.ToUInt16(rar, pos + 5);
				int data = (BitConverter.ToUInt16(rar, pos + 3) & 0x8000) != 0 ? BitConverter.ToInt32(rar, pos + 7) : 0;
				w.Write(salt);
				w.Write(Encrypt(rar, pos, size, key, iv));
				w.Write(rar, pos + size, data);
				pos += size + data;
			}
			return ms.ToArray();
		}

		private static byte[] Encrypt(byte[] data, int offset, int length, byte[] key, byte[] iv)
		{
			byte[] padded = new byte[(length + 15) / 16 * 16];
			Array.Copy(data, offset, padded, 0, length);
			using (Aes aes = Aes.Create()) {
				aes.Mode = CipherMode.CBC;
				aes.Padding = PaddingMode.None;
				using (ICryptoTransform enc = aes.CreateEncryptor(key, iv))
					return enc.TransformFinalBlock(padded, 0, padded.Length);
			}
		}

		private static void WriteHeader(BinaryWriter w, byte type, int flags, byte[] rest)
		{
			MemoryStream ms = new MemoryStream();
			BinaryWriter h = new BinaryWriter(ms);
			h.Write(type);
			h.Write((ushort)flags);
			h.Write((ushort)(7 + rest.Length));
			h.Write(rest);
			byte[] bytes = ms.ToArray();
			w.Write((ushort)(Crc32(bytes, bytes.Length) & 0xFFFF));
			w.Write(bytes);
		}

		/// <summary>
		/// SHA-1 over 0x40000 rounds of password (UTF-16LE), salt and the round number (3 bytes);
		/// the IV takes the last digest byte at every 0x4000th round.
		/// </summary>
		private static void DeriveKey(string password, byte[] salt, out byte[] key, out byte[] iv)
		{
			const int Rounds = 0x40000;
			byte[] raw = new byte[password.Length * 2 + salt.Length];
			Encoding.Unicode.GetBytes(password, 0, password.Length, raw, 0);
			Array.Copy(salt, 0, raw, password.Length * 2, salt.Length);
			int unit = raw.Length + 3;
			byte[] stream = new byte[Rounds * unit];
			for (int i = 0; i < Rounds; i++) {
				Array.Copy(raw, 0, stream, i * unit, raw.Length);
				stream[i * unit + raw.Length] = (byte)i;
				stream[i * unit + raw.Length + 1] = (byte)(i >> 8);
				stream[i * unit + raw.Length + 2] = (byte)(i >> 16);
			}
			iv = new byte[16];
			key = new byte[16];
			using (SHA1 sha = SHA1.Create()) {
				for (int k = 0; k < 16; k++)
					iv[k] = sha.ComputeHash(stream, 0, (k * (Rounds / 16) + 1) * unit)[19];
				byte[] digest = sha.ComputeHash(stream);
				for (int i = 0; i < 16; i++)
					key[i] = digest[i ^ 3];
			}
		}

		private static uint Crc32(byte[] data, int length)
		{
			uint crc = 0xFFFFFFFF;
			for (int i = 0; i < length; i++) {
				crc ^= data[i];
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			return ~crc;
		}
		#endregion
	}
}
