/*
 * Callback that receives the UpdateVersionInfo of the finished update.
 */
namespace NntpApp.nntp.update {
	public delegate void UpdateFinishedDlg(UpdateVersionInfo info);
}
