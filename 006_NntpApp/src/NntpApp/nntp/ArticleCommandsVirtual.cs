/*
 * Runs the commands over a fixed list of articles held in memory, where the selection and the full
 * list are the same articles. The thread and group name are fixed at construction and derived from
 * the articles when not given. SelectArticles is a no-op.
 */
using System.Collections.Generic;
using NntpApp.util;

namespace NntpApp.nntp
{
	public class ArticleCommandsVirtual :
		ArticleCommands
	{
		public ArticleCommandsVirtual(List<Article> articles) :
			this(articles, null, null)
		{
		}
		
		public ArticleCommandsVirtual(List<Article> articles, Garnefen thread) :
			this(articles, thread, null)
		{
		}
		
		/// <summary>
		/// A null list becomes empty, and an empty group name comes from the first article with a
		/// non-empty newsgroup, else "". Without a thread, one is built with summed sizes, the file
		/// count, and the first article's title and message ID; sizes 100 and 250 give Size 350 and
		/// CountFiles 2.
		/// </summary>
		public ArticleCommandsVirtual(List<Article> articles, Garnefen thread, string groupname)
		{
			if (articles == null)
			{
				articles = new List<Article>();
			}
			this.articles = articles;
			if (StringUtil.IsEmpty(groupname))
			{
				foreach (Article article in articles)
				{
					groupname = article.Newsgroup;
					if (StringUtil.IsNotEmpty(groupname))
					{
						break;
					}
				}
				if (StringUtil.IsEmpty(groupname))
				{
					groupname = "";
				}
			}
			this.groupname = groupname;
			if (thread == null)
			{
				thread = new Garnefen();
				thread.Newsgroup = groupname;
				thread.Articles = articles;
				thread.Size = 0L;
				foreach (Article article2 in articles)
				{
					thread.Size += article2.Size;
				}
				thread.CountFiles = articles.Count;
				Article obj = (articles.Count >= 1) ? articles[0] : null;
				if (obj != null)
				{
					thread.Title = obj.Subject;
					thread.MessageID = obj.MessageID;
				}
				else
				{
					thread.Title = "";
					thread.MessageID = "";
				}
			}
			this.thread = thread;
		}
		
		/// <summary>
		/// Each call returns a new list, so callers can change it without touching the stored
		/// articles.
		/// </summary>
		public override List<Article> GetArticles()
		{
			return new List<Article>(this.articles);
		}
		
		public override List<Article> GetAllArticles()
		{
			return new List<Article>(this.articles);
		}
		
		public override Garnefen GetThread()
		{
			return this.thread;
		}
		
		public override string GetGroupName()
		{
			return this.groupname;
		}
		
		public override void SelectArticles(List<Article> articles)
		{
		}
		
		private List<Article> articles;
		
		private Garnefen thread;
		
		private string groupname;
	}
}
