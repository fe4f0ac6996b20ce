using System;
using NntpApp.util;

namespace NntpApp.nntp.server
{
	/// <summary>
	/// Administrator actions on comments, run on a worker thread; a failure is logged.
	/// </summary>
	public static class CommentUtil
	{
		public static void DeleteComment(long commentID)
		{
			Run("DeleteComment", commentID);
		}

		/// <summary>
		/// Keeps the author of the comment from writing comments.
		/// </summary>
		public static void BanWritingComments(long commentID)
		{
			Run("BanCommentAuthor", commentID);
		}

		private static void Run(string call, long commentID)
		{
			ThreadUtil.StartThread(call, delegate {
				try {
					using (RpcClient client = RpcClient.Edit()) {
						client.Call(call, false);
						client.str.SendLong(commentID);
						client.CheckError();
					}
				} catch (Exception e) {
					AppLog.Log(call, e);
				}
			});
		}
	}
}
