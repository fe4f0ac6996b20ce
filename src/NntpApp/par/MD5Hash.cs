using System;
using System.Text;

namespace NntpApp.par
{
	/// <summary>
	/// A 16-byte MD5 hash as the PAR2 packets carry it (file ids, file hashes, slice checksums).
	/// Two hashes are equal when their bytes are.
	/// </summary>
	public class MD5Hash
	{
		public readonly byte[] Bytes;

		public MD5Hash(byte[] bytes)
		{
			if (bytes == null || bytes.Length != 16)
				throw new ArgumentException("an MD5 hash has 16 bytes");
			Bytes = (byte[])bytes.Clone();
		}

		public override bool Equals(object obj)
		{
			MD5Hash other = obj as MD5Hash;
			if (other == null)
				return false;
			for (int i = 0; i < 16; i++) {
				if (Bytes[i] != other.Bytes[i])
					return false;
			}
			return true;
		}

		public override int GetHashCode()
		{
			return BitConverter.ToInt32(Bytes, 0);
		}

		/// <summary>
		/// 32 hex digits in lower case.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder(32);
			foreach (byte b in Bytes)
				sb.Append(b.ToString("x2"));
			return sb.ToString();
		}
	}
}
