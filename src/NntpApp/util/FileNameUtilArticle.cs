using NntpApp.nntp;

namespace NntpApp.util
{
	public static partial class FileNameUtil
	{
		/// <summary>
		/// True when the article's subject names a RAR archive or volume.
		/// </summary>
		public static bool IsArchiveArticle(Article article)
		{
			return article != null && article.Subject != null && ArchiveSubject.IsMatch(article.Subject);
		}
	}
}
