/*
 * Parameterless callback for when no update is found; nothing is passed.
 */
namespace NntpApp.nntp.update {
	public delegate void UpdateNotFoundDlg();
}
