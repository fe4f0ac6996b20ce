/*
 * Generic callback that takes a single value of type T.
 */
namespace NntpApp.web
{
	public delegate void SetVarDlg<T>(T item);
}
