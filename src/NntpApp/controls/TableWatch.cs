using NntpApp.nntp.watch;

namespace NntpApp.controls
{
	/// <summary>
	/// The generic table with the watch query as its row type, so the watch settings form can
	/// name it as a concrete type (like the tables in StandardTable.cs).
	/// </summary>
	public class TableWatch : Table<Watch> {}
}
