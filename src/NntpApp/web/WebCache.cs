/*
 * Keeps a process-wide, in-memory cache of objects under string keys made from a type prefix and a
 * numeric ID. Every access to the dictionary locks on the single instance. Reads never check age,
 * and expired entries are removed only inside Add. That happens when the one-minute interval check
 * passes, and it drops entries 15 or more minutes old. The typed getters return null on a miss.
 */
using System;
using System.Collections.Generic;
using NntpApp.util;
using NntpApp.nntp;
using NntpApp.nntp.server;

namespace NntpApp.web
{
	public class WebCache
	{
		public delegate T GetCachedDlg<T>();
		private const int MaxAgeMinutes = 15;

		public static readonly WebCache Instance = new WebCache();

		private Dictionary<string, Entry> entries = new Dictionary<string, Entry>();

		private EachInterval cleanupEntries = new EachInterval(new TimeSpan(0, 1, 0));

		private WebCache()
		{
		}

		/// <summary>
		/// The lock is released before get() runs, so two threads missing the same key may both
		/// compute it, and the last Add wins. A stored null counts as a hit. A key holding another
		/// type throws InvalidCastException.
		/// </summary>
		public T Get<T>(string key, GetCachedDlg<T> get)
		{
			lock (this)
			{
				if (entries.ContainsKey(key))
				{
					return (T)entries[key].Value;
				}
			}
			T val = get();
			Add(key, val);
			return val;
		}

		public void SetGarnefen(Garnefen fg)
		{
			if (fg != null)
			{
				Add("garnefen:" + fg.GarnefenID, fg);
			}
		}

		public Garnefen GetGarnefen(long garnefenID)
		{
			return (Garnefen)Get("garnefen:" + garnefenID);
		}

		public void SetGarnefenFiles(long fgID, List<Article> files)
		{
			Add("garnefen_files:" + fgID, files);
		}

		public List<Article> GetGarnefenFiles(long fgID)
		{
			return (List<Article>)Get("garnefen_files:" + fgID);
		}

		public void SetGarnefenNFO(long fgID, string nfo)
		{
			Add("garnefen_nfo:" + fgID, nfo);
		}

		public string GetGarnefenNFO(long fgID)
		{
			return (string)Get("garnefen_nfo:" + fgID);
		}

		public void SetGarnefenComments(long fgID, List<Comment> comments)
		{
			Add(GarnefenComments(fgID), comments);
		}

		public List<Comment> GetGarnefenComments(long fgID)
		{
			return (List<Comment>)Get(GarnefenComments(fgID));
		}

		public void RemoveGarnefenComments(long fgID)
		{
			Remove(GarnefenComments(fgID));
		}

		private string GarnefenComments(long fgID)
		{
			return "garnefen_comments:" + fgID;
		}

		/// <summary>
		/// Only ServerArticle instances are stored, keyed by FileID. Other articles are silently
		/// ignored.
		/// </summary>
		public void SetArticle(Article article)
		{
			if (article is ServerArticle)
			{
				Add("article:" + ((ServerArticle)article).FileID, article);
			}
		}

		public Article GetArticle(long fileID)
		{
			return (Article)Get("article:" + fileID);
		}

		private object Get(string key)
		{
			lock (this)
			{
				if (!entries.ContainsKey(key))
				{
					return null;
				}
				return entries[key].Value;
			}
		}

		private void Add(string key, object value)
		{
			lock (this)
			{
				if (cleanupEntries.Check())
				{
					DoCleanupEntries();
				}
				Entry entry = new Entry();
				entry.Value = value;
				entry.Created = DateTime.Now;
				entries[key] = entry;
			}
		}

		private void Remove(string key)
		{
			lock (this)
			{
				if (entries.ContainsKey(key))
				{
					entries.Remove(key);
				}
			}
		}

		private void DoCleanupEntries()
		{
			lock (this)
			{
				// The keys are copied first, because removing from a dictionary while enumerating
				// it throws.
				foreach (string key in new List<string>(entries.Keys))
				{
					Entry entry = entries[key];
					// Math.Abs also expires entries whose creation time lies 15 or more minutes in
					// the future.
					if (Math.Abs((DateTime.Now - entry.Created).TotalMinutes) >= 15.0)
					{
						entries.Remove(key);
					}
				}
			}
		}

		private class Entry
		{
			public object Value;

			public DateTime Created;
		}
	}
}
