namespace NntpApp.nntp.server
{
	/// <summary>
	/// Per provider and address download totals; Speed is in bytes per second.
	/// </summary>
	public class ServerStatistics
	{
		/// <summary>Id paa nntp providder</summary>
		public long ProviderID=0;
		
		/// <summary>Id paa address</summary>
		public long AddressID=0;
		
		/// <summary>Antal downloadede bytes</summary>
		public long BytesDownloaded=0;
		
		/// <summary>Downloadhastighed bytes per sekund</summary>
		public long Speed=0;
	}
}
