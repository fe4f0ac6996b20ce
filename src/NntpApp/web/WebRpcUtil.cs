/*
 * Reads comments for a garnefen from the web cache; on a miss, fetches them from the comment
 * server and caches them under that ID.
 */
using System.Collections.Generic;
using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.util;

namespace NntpApp.web
{
	public class WebRpcUtil
	{
		private WebRpcUtil()
		{
		}

		public static List<Comment> GetCommentsForGarnefen(long garnefenID)
		{
			List<Comment> list = WebCache.Instance.GetGarnefenComments(garnefenID);
			if (list == null)
			{
				using (RpcClient client = new RpcClient(RpcClient.ServerType.CommentServer))
				{
					list = client.GetComments(garnefenID);
				}

				WebCache.Instance.SetGarnefenComments(garnefenID, list);
			}

			return list;
		}
	}
}
