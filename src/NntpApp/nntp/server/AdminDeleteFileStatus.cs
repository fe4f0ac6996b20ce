/*
 * Keeps file ids, thread ids and poster names in three sets that the Set methods fill, and answers
 * whether an article or thread matches any of them.
 */
using System;
using NntpApp.util;

namespace NntpApp.nntp.server
{
	/// <summary>
	/// The files, threads and posters an administrator deleted on the service in this session,
	/// so that lists already loaded stop showing them.
	/// </summary>
	public class AdminDeleteFileStatus
	{
		public static readonly AdminDeleteFileStatus Instance = new AdminDeleteFileStatus();

		private Set<long> files = new Set<long>();
		private Set<long> threads = new Set<long>();
		private Set<string> uploaders = new Set<string>();

		private AdminDeleteFileStatus() {}

		public void SetFileDeleted(long fileID)
		{
			// Every Set method and both checks lock the same instance, so additions and checks
			// never interleave.
			lock (this) {
				files.Add(fileID);
			}
		}

		public void SetGarnefenDeleted(Garnefen thread)
		{
			lock (this) {
				threads.Add(thread.GarnefenID);
			}
		}

		public void SetUploaderDeleted(string poster)
		{
			lock (this) {
				uploaders.Add(poster);
			}
		}

		internal bool IsDeleted(Article article)
		{
			ServerArticle a = article as ServerArticle;
			lock (this) {
				// Only a ServerArticle can match by file or thread id, but any article with a
				// deleted author matches.
				return (a != null && (files.Contains(a.FileID) || threads.Contains(a.ThreadID)))
					|| (article.Author != null && uploaders.Contains(article.Author));
			}
		}

		internal bool IsDeleted(Garnefen thread)
		{
			lock (this) {
				// A thread matches by its own id or by its User among the deleted posters.
				return threads.Contains(thread.GarnefenID) || (thread.User != null && uploaders.Contains(thread.User));
			}
		}
	}
}
