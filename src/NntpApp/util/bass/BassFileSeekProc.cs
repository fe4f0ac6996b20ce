/*
 * Callback given a 64-bit offset and a user pointer; it returns a bool.
 */
using System;

namespace NntpApp.util.bass {
	public delegate bool BassFileSeekProc(Int64 offset, IntPtr user);
}
