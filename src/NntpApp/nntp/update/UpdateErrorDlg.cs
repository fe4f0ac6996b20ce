/*
 * Callback that receives the UpdateVersionInfo and the Exception raised for it.
 */
using System;

namespace NntpApp.nntp.update {
	public delegate void UpdateErrorDlg(UpdateVersionInfo info, Exception error);
}
