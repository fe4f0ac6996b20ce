using System.Collections.Generic;

namespace NntpApp.nntp
{
	/// <summary>
	/// A news server the downloads may use, with its share of the connections (Weight) and of the
	/// speed (WeightSpeed). Upload servers hold the files of the provider's upload area, flatrate
	/// servers serve flatrate accounts.
	/// </summary>
	public class NewsServer
	{
		public int ID;
		public string Name;
		public List<NewsServerAddress> Addresses = new List<NewsServerAddress>();
		public string Login;
		public string Password;
		public int Weight = 1;
		public int WeightSpeed = 1;
		public bool UploadServer;
		public bool Flatrate;
		/// <summary>Connections the server allows at most.</summary>
		public int MaxConnections;

		public override string ToString()
		{
			return Name;
		}
	}
}
