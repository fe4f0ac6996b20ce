/*
 * Callback that returns a 64-bit length for the file behind the user pointer.
 */
using System;

namespace NntpApp.util.bass {
	public delegate Int64 BassFileLenProc(IntPtr user);
}
