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

		/// <summary>
		/// "u" and the index's file id (as the web interface links and looks up files), or the
		/// message ID when the file has no id.
		/// </summary>
		public override string ID
		{
			get { return FileID > 0 ? "u" + FileID : base.ID; }
		}
	}
}
