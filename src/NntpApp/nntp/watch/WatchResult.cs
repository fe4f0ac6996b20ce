namespace NntpApp.nntp.watch
{
	/// <summary>
	/// Search results
	/// </summary>
	public class WatchResult
	{
		/// <summary>
		/// Pairs a watch with one matching Garnefen.
		/// </summary>
		public Watch Watch;
		public Garnefen Thread;

		public WatchResult()
		{
			
		}		
	}
}
