using NntpApp.nntp.watch;

namespace NntpApp.controls
{
	/// <summary>
	/// The generic table with the watch result as its row type, so the watch results form can
	/// name it as a concrete type (like the tables in StandardTable.cs).
	/// </summary>
	public class TableWatchResult : Table<WatchResult> {}
}
