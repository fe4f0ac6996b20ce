using System;

namespace NntpApp.nntp.server
{
	/// <summary>
	/// A file as the service's index knows it: its parts plus the index's file id and the id of
	/// the thread it belongs to.
	/// </summary>
	public class ServerArticle : ArticleMultipart
	{
		#region Fields
		public long FileID;
		public long ThreadID;
		#endregion

		public ServerArticle() {}
	}
}
