/*
 * Static entry points that each create an AutoDownloadLoader; its constructor starts the
 * background work, so the object is not kept, and AddThreads always uses
 * FailedStartAction.StartReader.
 */
using NntpApp.util;
using NntpApp.task;
using NntpApp.nntp.server;
using NntpApp.nntp.codec;

namespace NntpApp.nntp.autodl
{
	public static class AutoDownloadManagerWindows
	{
		public static void AddArticle(string newsgroup, string threadName, Article article)
		{
			new AutoDownloadLoader(newsgroup, threadName, article);
		}

		public static void AddThread(long threadID, FailedStartAction action)
		{
			new AutoDownloadLoader(threadID, action);
		}

		public static void AddThread(Garnefen thread, FailedStartAction action)
		{
			new AutoDownloadLoader(thread, action);
		}

		public static void AddThreads(long[] threads)
		{
			new AutoDownloadLoader(threads, FailedStartAction.StartReader);
		}
	}
}
