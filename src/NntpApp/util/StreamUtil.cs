using System.IO;

namespace NntpApp.util
{
	public static class StreamUtil
	{
		/// <summary>
		/// Reads until count bytes are in the buffer or the stream ends (a single Read may return
		/// less); returns the number of bytes read, 0 at the end of the stream.
		/// </summary>
		public static int ReadFully(Stream stream, byte[] buffer, int offset, int count)
		{
			int total = 0;
			while (total < count)
			{
				int n = stream.Read(buffer, offset + total, count - total);
				if (n <= 0)
				{
					break;
				}
				total += n;
			}
			return total;
		}
	}
}
