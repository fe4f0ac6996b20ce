/*
 * Adapts a managed data source to the native user-file stream callbacks. Subclasses implement
 * Close, Seek, GetLength and Read. The constructor binds private adapters with the native
 * signatures into the BassFileProcs table that StreamCreateFileUser hands over. Each adapter
 * catches every exception and answers with a neutral result: nothing, 0 or false.
 */
using System;
using System.Runtime.InteropServices;

namespace NntpApp.util.bass
{
	public abstract class BassFile
	{
		#region Private

		/// <summary>
		/// Holding the delegates here keeps them reachable as long as this object is.
		/// </summary>
		private BassFileProcs procs;

		#endregion

		#region Public

		public abstract void Close();

		public abstract bool Seek(long offset);

		public abstract long GetLength();

		public abstract int Read(byte[] data, int length);

		public BassFile()
		{
			this.procs = new BassFileProcs();
			this.procs.Close = new BassFileCloseProc(this.Close);
			this.procs.GetLength = new BassFileLenProc(this.Length);
			this.procs.Seek = new BassFileSeekProc(this.Seek);
			this.procs.Read = new BassFileReadProc(this.Read);
		}

		public BassFileProcs GetFileProcs()
		{
			return this.procs;
		}

		private void Close(IntPtr user)
		{
			try
			{
				this.Close();
			}
			catch
			{}
		}

		private long Length(IntPtr user)
		{
			long length;
			try
			{
				length = this.GetLength();
			}
			catch
			{
				length = 0;
			}
			return length;
		}

		private bool Seek(long offset, IntPtr user)
		{
			bool ret;
			try
			{
				ret = this.Seek(offset);
			}
			catch
			{
				ret = false;
			}
			return ret;
		}

		private int Read(IntPtr data, int length, IntPtr user)
		{
			try
			{
				// For example, a request for 4096 bytes where Read returns 1000 copies 1000 bytes
				// into the native buffer and reports 1000; a result of 0 or less reports 0.
				byte[] buf = new byte[length];
				int l = this.Read(buf, length);
				if (l <= 0)
				{
					return 0;
				}
				Marshal.Copy(buf, 0, data, l);
				return l;
			}
			catch
			{
				return 0;
			}
		}

		#endregion
	}
}
