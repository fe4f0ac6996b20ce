namespace NntpApp.nntp
{
	/// <summary>
	/// Where a news server is reached.
	/// </summary>
	public class NewsServerAddress
	{
		public string Host;
		public int Port;
		public bool SSL;

		public NewsServerAddress(string host, int port, bool ssl)
		{
			Host = host;
			Port = port;
			SSL = ssl;
		}
	}
}
