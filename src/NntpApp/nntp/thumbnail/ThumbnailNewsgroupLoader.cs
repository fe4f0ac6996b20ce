using System;
using System.Collections.Generic;
using NntpApp.nntp.server;

namespace NntpApp.nntp.thumbnail
{
	/// <summary>
	/// A page of the thumbnails of a newsgroup (or of the groups of a category) of one day
	/// (yyyymmdd; -1 for all days).
	/// </summary>
	public class ThumbnailNewsgroupLoader : ThumbnailLoader
	{
		private int date;
		private Newsgroup newsgroup;

		public ThumbnailNewsgroupLoader(IThumbnailPanel panel, int page, int date, Newsgroup newsgroup) : base(panel, page)
		{
			this.date = date;
			this.newsgroup = newsgroup;
			Start();
		}

		protected override void Load(RpcClient client, int from, int to, ReceiveThumbnailDlg receive)
		{
			int total = 0;
			CategoryNewsgroup category = newsgroup as CategoryNewsgroup;
			if (category == null) {
				client.GetThumbnailsForGroup(newsgroup.Name, date, from, to, ref total, receive, null);
				return;
			}
			List<string> names = new List<string>();
			foreach (Newsgroup g in NewsgroupList.Subscribed.GetNewsgroupsForCategory(category.Category)) {
				names.Add(g.Name);
			}
			client.GetThumbnailsForGroupVirtual(names, date, from, to, ref total, receive, null);
		}
	}
}
