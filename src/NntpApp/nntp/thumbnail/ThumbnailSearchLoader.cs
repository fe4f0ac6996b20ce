using System;
using System.Collections.Generic;
using NntpApp.nntp.server;

namespace NntpApp.nntp.thumbnail
{
	/// <summary>
	/// A page of the thumbnails whose file or thread matches the query.
	/// </summary>
	public class ThumbnailSearchLoader : ThumbnailLoader
	{
		private string query;

		public ThumbnailSearchLoader(IThumbnailPanel panel, int page, string query) : base(panel, page)
		{
			this.query = query;
			Start();
		}

		protected override void Load(RpcClient client, int from, int to, ReceiveThumbnailDlg receive)
		{
			int total = 0;
			client.SearchThumbnails(query, from, to, ref total, receive, null);
		}
	}
}
