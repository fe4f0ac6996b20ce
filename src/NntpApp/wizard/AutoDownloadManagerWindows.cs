/*
 * Article and group requests go through these wrappers; the loader object is not kept, so outcomes
 * show only as an opened tab or a fallback action.
 */
using NntpApp.nntp;
using NntpApp.nntp.autodl;

namespace NntpApp.wizard
{
    /// <summary>
    /// Each call starts a loader thread and returns at once.
    /// </summary>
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
            // With a loaded group the loader can skip the server lookup, and the OpenGarnefen and
            // LoadAllFiles fallbacks act only when a group object is present.
            new AutoDownloadLoader(thread, action);
        }

        public static void AddThreads(long[] threads)
        {
            new AutoDownloadLoader(threads, FailedStartAction.Info);
        }
    }
}
