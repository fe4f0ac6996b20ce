/*
 * Callback that receives the UpdateVersionInfo together with an integer percent value.
 */
namespace NntpApp.nntp.update {
	public delegate void UpdateProgressDlg(UpdateVersionInfo info, int percent);
}
