using System;
using System.Collections.Generic;
using NntpApp.util;

namespace NntpApp.nntp.server
{
	/// <summary>
	/// Takes out of search results what was deleted in this session and, when the settings say
	/// so, what is in erotic newsgroups; threads get the titles they were renamed to.
	/// </summary>
	public class FilterSearchResults
	{
		public FilterSearchResults() {}

		private static bool IsFiltered(string newsgroup)
		{
			return AppConfig.Instance.GetFilterErotic() && newsgroup != null && NntpUtil.IsEroticNewsgroup(newsgroup);
		}

		public List<Article> FilterArticles(List<Article> articles)
		{
			List<Article> list = new List<Article>();
			foreach (Article a in articles) {
				if (!AdminDeleteFileStatus.Instance.IsDeleted(a) && !IsFiltered(a.Newsgroup)) {
					list.Add(a);
				}
			}
			return list;
		}

		public List<Garnefen> FilterGarnefens(List<Garnefen> threads)
		{
			List<Garnefen> list = new List<Garnefen>();
			foreach (Garnefen g in threads) {
				if (AdminDeleteFileStatus.Instance.IsDeleted(g) || IsFiltered(g.Newsgroup)) {
					continue;
				}
				string title = ServerGarnefenRename.GetTitle(g.GarnefenID);
				if (title != null) {
					g.Title = title;
				}
				list.Add(g);
			}
			return list;
		}
	}
}
