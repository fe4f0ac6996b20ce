/*
 * Delegate type that receives a Garnefen and its new title string.
 */
using NntpApp.nntp;

namespace NntpApp.garnefen
{
	public delegate void ThreadRenamedDlg(Garnefen thread, string newTitle);
}
