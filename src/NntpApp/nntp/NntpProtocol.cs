namespace NntpApp.nntp
{
	/// <summary>
	/// Callbacks of the group list transfer: each newsgroup received is handed over together with
	/// the number of groups the whole list has, so a caller can show its progress.
	/// </summary>
	public static class NntpProtocol
	{
		public delegate void GroupReceiver(Newsgroup group, int numberOfGroups);
	}
}
