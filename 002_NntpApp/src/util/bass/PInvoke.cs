/*
 * Declares the callback table handed to the native user-file stream call. It holds four delegates,
 * laid out in sequence and marshalled as function pointers, and each delegate receives the opaque
 * user pointer as its last argument.
 */
using System;
using System.Runtime.InteropServices;

namespace NntpApp.util.bass
{
	[StructLayout(LayoutKind.Sequential)]
	public struct BassFileProcs
	{
		[MarshalAs(UnmanagedType.FunctionPtr)]
		public BassFileCloseProc Close;
		[MarshalAs(UnmanagedType.FunctionPtr)]
		public BassFileLenProc GetLength;
		[MarshalAs(UnmanagedType.FunctionPtr)]
		public BassFileReadProc Read;
		[MarshalAs(UnmanagedType.FunctionPtr)]
		public BassFileSeekProc Seek;
	}

	public delegate void BassFileCloseProc(IntPtr user);

	public delegate long BassFileLenProc(IntPtr user);

	public delegate int BassFileReadProc(IntPtr buffer, int length, IntPtr user);

	public delegate bool BassFileSeekProc(long offset, IntPtr user);
}
