using System;
using System.Collections.Generic;
using System.IO;
using NntpApp.util;

namespace NntpApp.nntp
{
	/// <summary>
	/// One posted file or message of a newsgroup: a single article, or (ArticleMultipart) the parts
	/// of a file posted over several articles. Its view state is kept in ArticleStatus by message ID.
	/// </summary>
	public class Article : SerializeObject
	{
		#region Fields
		public string MessageID;
		public string Subject;
		public string Author;
		public string Newsgroup;
		public DateTime Date;
		public long Size;
		public bool IsUploadFile;
		#endregion

		public Article() {}

		#region Properties
		/// <summary>
		/// Unique ID of the article within the program (the message ID).
		/// </summary>
		public virtual string ID
		{
			get { return MessageID; }
		}

		/// <summary>
		/// Local file the article was downloaded to, or null.
		/// </summary>
		public string DownloadFile
		{
			get
			{
				if (MessageID == null) return null;
				ArticleStatus.Status status = ArticleStatus.Instance.Get(MessageID, false);
				return status == null ? null : status.DownloadPath;
			}
			set
			{
				if (MessageID == null) return;
				ArticleStatus.Status status = ArticleStatus.Instance.Get(MessageID, true);
				status.DownloadPath = value;
				status.LastChanged = DateTime.Now;
				ArticleStatus.Instance.Set(MessageID, status);
			}
		}

		/// <summary>
		/// Marked downloaded, or its downloaded file is still there.
		/// </summary>
		public bool IsDownloaded
		{
			get
			{
				ViewState state = GetState();
				if (state == ViewState.Downloaded || state == ViewState.Opened) return true;
				string file = DownloadFile;
				return file != null && File.Exists(file);
			}
		}

		public bool IsRequested
		{
			get
			{
				ViewState state = GetState();
				return state == ViewState.Requested || state == ViewState.Download;
			}
		}
		#endregion

		#region State
		public ViewState GetState()
		{
			if (MessageID == null) return ViewState.New;
			ArticleStatus.Status status = ArticleStatus.Instance.Get(MessageID, false);
			return status == null ? ViewState.New : status.ArticleState;
		}

		public void SetState(ViewState state)
		{
			if (MessageID == null) return;
			ArticleStatus.Status status = ArticleStatus.Instance.Get(MessageID, true);
			status.ArticleState = state;
			status.LastChanged = DateTime.Now;
			ArticleStatus.Instance.Set(MessageID, status);
		}
		#endregion

		#region Parts
		public virtual bool IsComplete()
		{
			return true;
		}

		public virtual bool IsMultipart()
		{
			return false;
		}

		public virtual int CountParts()
		{
			return 1;
		}

		/// <summary>
		/// A single article is its own first and only part.
		/// </summary>
		public virtual Article GetPart(int number)
		{
			return number == 1 ? this : null;
		}
		#endregion

		/// <summary>
		/// The newsgroup the article was read from, else the given one.
		/// </summary>
		public string GetNewsgroup(string newsgroup)
		{
			return Newsgroup != null ? Newsgroup : newsgroup;
		}

		#region Static
		public static long GetSize(List<Article> articles)
		{
			long size = 0;
			foreach (Article a in articles) size += a.Size;
			return size;
		}

		public static void SortBySubject(List<Article> articles)
		{
			articles.Sort(new SortSubject());
		}

		/// <summary>
		/// Makes sure each article has its message ID before the IDs are needed (NZB export,
		/// download): a multipart file without one takes the lowest ID of its parts.
		/// </summary>
		public static void PrefetchMessageIDs(List<Article> articles)
		{
			foreach (Article a in articles)
			{
				ArticleMultipart m = a as ArticleMultipart;
				if (m == null || !StringUtil.IsEmpty(m.MessageID)) continue;
				foreach (int number in m.Parts.Keys)
				{
					Article part = m.Parts[number];
					if (part != null && !StringUtil.IsEmpty(part.MessageID))
						m.MessageID = StringUtil.Min(m.MessageID, part.MessageID);
				}
			}
		}
		#endregion

		#region SerializeObject
		public virtual void Serialize(BinaryWriter w)
		{
			SerializeUtil.WriteStringNull(w, MessageID);
			SerializeUtil.WriteStringNull(w, Subject);
			SerializeUtil.WriteStringNull(w, Author);
			SerializeUtil.WriteStringNull(w, Newsgroup);
			w.Write(Date.Ticks);
			w.Write(Size);
			w.Write(IsUploadFile);
		}

		public virtual void Deserialize(BinaryReader r, int version)
		{
			MessageID = SerializeUtil.ReadStringNull(r);
			Subject = SerializeUtil.ReadStringNull(r);
			Author = SerializeUtil.ReadStringNull(r);
			Newsgroup = SerializeUtil.ReadStringNull(r);
			Date = new DateTime(r.ReadInt64());
			Size = r.ReadInt64();
			IsUploadFile = r.ReadBoolean();
		}

		public int SerializeVersion()
		{
			return 1;
		}

		public virtual void SerializeClear()
		{
			MessageID = null;
			Subject = null;
			Author = null;
			Newsgroup = null;
			Date = DateTime.MinValue;
			Size = 0;
			IsUploadFile = false;
		}
		#endregion

		public override string ToString()
		{
			return Subject;
		}

		#region Sorting
		public class SortSubject : IComparer<Article>
		{
			public int Compare(Article a, Article b)
			{
				return string.Compare(a.Subject, b.Subject, StringComparison.OrdinalIgnoreCase);
			}
		}

		public class SortSize : IComparer<Article>
		{
			public int Compare(Article a, Article b)
			{
				return a.Size.CompareTo(b.Size);
			}
		}

		public class SortDate : IComparer<Article>
		{
			public int Compare(Article a, Article b)
			{
				return a.Date.CompareTo(b.Date);
			}
		}

		public class SortAuthor : IComparer<Article>
		{
			public int Compare(Article a, Article b)
			{
				return string.Compare(a.Author, b.Author, StringComparison.OrdinalIgnoreCase);
			}
		}

		public class SortNewsgroup : IComparer<Article>
		{
			public int Compare(Article a, Article b)
			{
				return string.Compare(a.Newsgroup, b.Newsgroup, StringComparison.OrdinalIgnoreCase);
			}
		}

		public class SortParts : IComparer<Article>
		{
			public int Compare(Article a, Article b)
			{
				return a.CountParts().CompareTo(b.CountParts());
			}
		}

		/// <summary>
		/// Audio files first, then by subject.
		/// </summary>
		public class SortAudio : IComparer<Article>
		{
			public int Compare(Article a, Article b)
			{
				bool aa = NntpUtil.IsAnyExtension(a.Subject, NntpUtil.ExtensionAudio);
				bool ba = NntpUtil.IsAnyExtension(b.Subject, NntpUtil.ExtensionAudio);
				if (aa != ba) return aa ? -1 : 1;
				return string.Compare(a.Subject, b.Subject, StringComparison.OrdinalIgnoreCase);
			}
		}

		public class SortState : IComparer<Article>
		{
			private bool ascending;

			public SortState(bool ascending)
			{
				this.ascending = ascending;
			}

			public int Compare(Article a, Article b)
			{
				int c = ((int)a.GetState()).CompareTo((int)b.GetState());
				if (c == 0) c = string.Compare(a.Subject, b.Subject, StringComparison.OrdinalIgnoreCase);
				return ascending ? c : -c;
			}
		}

		/// <summary>
		/// Order of the download queue: small files (nfo, sfv, par2 index) first, then by subject so
		/// the parts of a set come in order.
		/// </summary>
		public class SortTransferQueue : IComparer<Article>
		{
			public int Compare(Article a, Article b)
			{
				bool sa = a.Size < 100000;
				bool sb = b.Size < 100000;
				if (sa != sb) return sa ? -1 : 1;
				return string.Compare(a.Subject, b.Subject, StringComparison.OrdinalIgnoreCase);
			}
		}
		#endregion
	}
}
