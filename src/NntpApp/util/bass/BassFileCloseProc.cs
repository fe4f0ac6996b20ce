/*
 * Callback that receives the user pointer when the file is closed.
 */
using System;

namespace NntpApp.util.bass {
	public delegate void BassFileCloseProc(IntPtr user);
}
