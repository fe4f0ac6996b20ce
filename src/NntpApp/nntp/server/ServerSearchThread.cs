using System;
using System.Collections.Generic;
using System.Threading;
using NntpApp.util;

namespace NntpApp.nntp.server
{
	/// <summary>
	/// Runs one search of the service on a worker thread: files or threads matching the query
	/// in a server category; reports the result, or the error, when done.
	/// </summary>
	public class ServerSearchThread
	{
		public delegate void ResultDlg(ServerSearchThread result, bool finished);

		#region Fields
		public string SearchQuery;
		public string SearchCategory;
		public bool SearchFiles;
		/// <summary>
		/// Set to drop the result: the callback is not called any more.
		/// </summary>
		public bool Cancel;
		public List<Article> FoundFiles = new List<Article>();
		public List<Garnefen> FoundFilesgroups = new List<Garnefen>();
		public bool Relaxed;
		public Exception Error;
		#endregion

		public void Start(ResultDlg result)
		{
			ThreadUtil.StartThread("ServerSearch", delegate {
				try {
					using (RpcClient client = new RpcClient(RpcClient.ServerType.Search)) {
						if (SearchFiles) {
							FoundFiles = client.SearchFiles(SearchQuery, SearchCategory, true, true);
						} else {
							FoundFilesgroups = client.SearchGarnefens(SearchQuery, SearchCategory, out Relaxed);
						}
					}
				} catch (Exception e) {
					Error = e;
				}
				if (!Cancel) {
					result(this, true);
				}
			});
		}
	}
}
