using System;
using System.Collections.Generic;
using System.Threading;
using NntpApp.nntp.server;
using NntpApp.util;

namespace NntpApp.nntp.thumbnail
{
	/// <summary>
	/// Loads one page of thumbnails from the service on a worker thread and hands them to the
	/// panel in batches, then sets up the panel's page links. Setting Canceled stops the handing
	/// over; Finished is raised in any case.
	/// </summary>
	public abstract class ThumbnailLoader
	{
		public delegate void FinishedDlg(ThumbnailLoader loader, bool canceled);

		public event FinishedDlg Finished;

		/// <summary>
		/// Thumbnails handed to the panel at once.
		/// </summary>
		private const int BatchSize = 10;

		public volatile bool Canceled;

		private IThumbnailPanel panel;
		private int page;
		private int perPage;

		protected ThumbnailLoader(IThumbnailPanel panel, int page)
		{
			this.panel = panel;
			this.page = Math.Max(1, page);
			this.perPage = Math.Max(1, AppConfig.Instance.GetThumbnailsPerPage());
		}

		/// <summary>
		/// Starts the loading; the subclass calls it once its fields are set.
		/// </summary>
		protected void Start()
		{
			ThreadUtil.StartThread(GetType().Name, new ThreadStart(Run));
		}

		/// <summary>
		/// Asks the service for the thumbnails from index from to index to.
		/// </summary>
		protected abstract void Load(RpcClient client, int from, int to, ReceiveThumbnailDlg receive);

		private void Run()
		{
			List<Thumbnail> batch = new List<Thumbnail>();
			int total = 0;
			try {
				using (RpcClient client = new RpcClient(RpcClient.ServerType.Thumbnail)) {
					int from = (page - 1) * perPage;
					Load(client, from, from + perPage, delegate(object param, Thumbnail thumbnail, int count) {
						total = count;
						batch.Add(thumbnail);
						if (batch.Count >= BatchSize) {
							Hand(batch);
							batch = new List<Thumbnail>();
						}
						return !Canceled;
					});
				}
				Hand(batch);
				if (!Canceled) {
					int pages = (total + perPage - 1) / perPage;
					ThreadUtilWindows.RunInMainThreadWait(panel.GetControl(), delegate {
						panel.SetupPages(page, pages, total);
					});
				}
			} catch (Exception e) {
				AppLog.Log(GetType().Name, e);
			} finally {
				FinishedDlg dlg = Finished;
				if (dlg != null) {
					dlg(this, Canceled);
				}
			}
		}

		private void Hand(List<Thumbnail> thumbnails)
		{
			if (Canceled || thumbnails.Count == 0 || panel.GetControl().IsDisposed) {
				return;
			}
			ThreadUtilWindows.RunInMainThreadWait(panel.GetControl(), delegate {
				panel.AddThumbnails(thumbnails);
			});
		}
	}
}
