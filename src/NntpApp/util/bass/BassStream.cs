/*
 * A channel backed by a native stream handle. The static factories open a path or a URL through
 * Bass, and _Free releases the handle through StreamFree.
 */
using System;

namespace NntpApp.util.bass
{
	public class BassStream : BassChannel
	{
		public BassStream(int handle)
			: base(handle)
		{}

		public static BassStream CreateFile(String path)
		{
			return Bass.StreamCreateFile(path);
		}

		public static BassStream CreateURL(String url)
		{
			return Bass.StreamCreateURL(url);
		}

		public Int64 GetFilePosition(BassFilePos mode)
		{
			return Bass.StreamGetFilePosition(this, mode);
		}

		protected override void _Free()
		{
			Bass.StreamFree(this);
		}
	}
}
