/*
 * Callback given a buffer pointer, a length and a user pointer; it returns an int.
 */
using System;

namespace NntpApp.util.bass {
	public delegate int BassFileReadProc(IntPtr buffer, int length, IntPtr user);
}
