using System;
using NntpApp.nntp.server;

namespace NntpApp.nntp.thumbnail
{
	/// <summary>
	/// A page of the thumbnails of the images of one thread.
	/// </summary>
	public class ThumbnailsForThreadLoader : ThumbnailLoader
	{
		private long threadID;

		public ThumbnailsForThreadLoader(IThumbnailPanel panel, long threadID, int page) : base(panel, page)
		{
			this.threadID = threadID;
			Start();
		}

		protected override void Load(RpcClient client, int from, int to, ReceiveThumbnailDlg receive)
		{
			client.GetThumbnailsForThread(threadID, from, to - from, receive, null);
		}
	}
}
