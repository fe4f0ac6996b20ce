using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace NntpApp.nntp.server
{
	/// <summary>
	/// The typed value stream of one connection to the service. Every value goes out as a one-byte
	/// tag and its data in network byte order: 'B' bool (1 byte), 'I' int (4), 'L' long (8),
	/// 'D' double (8), 'S' string (int length, -1 for null, UTF-8), 'Y' bytes (int length, -1 for
	/// null), 'E' the end of a request. A value read with the wrong tag is a protocol error.
	/// </summary>
	public class RpcStream
	{
		#region Fields
		private Stream stream;
		private BufferedStream output;
		#endregion

		#region Constructor
		internal RpcStream(Stream stream)
		{
			this.stream = stream;
			this.output = new BufferedStream(stream, 0x10000);
		}
		#endregion

		#region Send
		public void SendBool(bool value)
		{
			output.WriteByte((byte)'B');
			output.WriteByte((byte)(value ? 1 : 0));
		}

		public void SendInt(int value)
		{
			output.WriteByte((byte)'I');
			WriteRaw(BitConverter.GetBytes(value));
		}

		public void SendLong(long value)
		{
			output.WriteByte((byte)'L');
			WriteRaw(BitConverter.GetBytes(value));
		}

		internal void SendDouble(double value)
		{
			output.WriteByte((byte)'D');
			WriteRaw(BitConverter.GetBytes(value));
		}

		public void SendString(string value)
		{
			output.WriteByte((byte)'S');
			if (value == null) {
				WriteRaw(BitConverter.GetBytes(-1));
				return;
			}
			byte[] data = Encoding.UTF8.GetBytes(value);
			WriteRaw(BitConverter.GetBytes(data.Length));
			output.Write(data, 0, data.Length);
		}

		public void SendByteArray(byte[] data, int offset, int length)
		{
			output.WriteByte((byte)'Y');
			if (data == null) {
				WriteRaw(BitConverter.GetBytes(-1));
				return;
			}
			WriteRaw(BitConverter.GetBytes(length));
			output.Write(data, offset, length);
		}

		internal void SendEnd()
		{
			output.WriteByte((byte)'E');
		}

		public void Flush()
		{
			output.Flush();
			stream.Flush();
		}

		private void WriteRaw(byte[] littleEndian)
		{
			if (BitConverter.IsLittleEndian) {
				Array.Reverse(littleEndian);
			}
			output.Write(littleEndian, 0, littleEndian.Length);
		}
		#endregion

		#region Get
		public bool GetBool()
		{
			Expect('B');
			return ReadRaw(1)[0] != 0;
		}

		public int GetInt()
		{
			Expect('I');
			return BitConverter.ToInt32(ReadNumber(4), 0);
		}

		public long GetLong()
		{
			Expect('L');
			return BitConverter.ToInt64(ReadNumber(8), 0);
		}

		internal double GetDouble()
		{
			Expect('D');
			return BitConverter.ToDouble(ReadNumber(8), 0);
		}

		public string GetString()
		{
			Expect('S');
			int length = BitConverter.ToInt32(ReadNumber(4), 0);
			if (length < 0) {
				return null;
			}
			return Encoding.UTF8.GetString(ReadRaw(length));
		}

		/// <summary>
		/// Reads a byte array of at most maxLength bytes; a longer one is a protocol error.
		/// </summary>
		public byte[] GetByteArray(int maxLength)
		{
			Expect('Y');
			int length = BitConverter.ToInt32(ReadNumber(4), 0);
			if (length < 0) {
				return null;
			}
			if (length > maxLength) {
				throw new RpcException("byte array of " + length + " bytes exceeds " + maxLength);
			}
			return ReadRaw(length);
		}

		private void Expect(char tag)
		{
			int b = stream.ReadByte();
			if (b < 0) {
				throw new RpcException("connection closed by the server");
			}
			if (b != tag) {
				throw new RpcException("protocol error: expected '" + tag + "', got '" + (char)b + "'");
			}
		}

		private byte[] ReadNumber(int count)
		{
			byte[] data = ReadRaw(count);
			if (BitConverter.IsLittleEndian) {
				Array.Reverse(data);
			}
			return data;
		}

		private byte[] ReadRaw(int count)
		{
			byte[] data = new byte[count];
			int pos = 0;
			while (pos < count) {
				int n = stream.Read(data, pos, count - pos);
				if (n <= 0) {
					throw new RpcException("connection closed by the server");
				}
				pos += n;
			}
			return data;
		}
		#endregion
	}
}
