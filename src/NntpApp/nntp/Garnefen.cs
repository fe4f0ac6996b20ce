using System;
using System.Collections.Generic;
using NntpApp.util;

namespace NntpApp.nntp
{
	/// <summary>
	/// A thread: the set of articles posted together that make up one or more files. Threads of
	/// the provider's index carry a GarnefenID &gt; 0; local ones (made from articles) carry 0.
	/// Its view state is kept in ArticleStatus under its MessageID.
	/// </summary>
	public class Garnefen
	{
		/// <summary>
		/// Values of ThreadType (the low 10 bits); bit 1024 tells that the thread holds par2 files.
		/// </summary>
		public enum NThreadTypeEnum
		{
			unknown = 0,
			image = 1,
			audio = 2,
			video = 3,
			compressed = 4
		}

		public const int ThreadTypeContainsPar = 1024;

		public const int FLAG_UPLOAD = 1;
		public const int FLAG_CONTAINS_THUMBNAILS = 2;
		public const int FLAG_UPDATING = 4;
		public const int FLAG_DELETING = 8;

		#region Fields
		public long GarnefenID;
		public string MessageID;
		public string Title;
		public string Newsgroup;
		public string User;
		public List<Article> Articles;
		public long Size;
		public int CountFiles;
		public DateTime FirstDate;
		public DateTime LastDate;
		public int NumComments;
		/// <summary>-1 when the thread has no rating.</summary>
		public int AvgRating = -1;
		public int ThreadType;
		public bool IsNfo;
		/// <summary>Whether the thread is an index of other threads' files.</summary>
		public bool IsIndex;
		/// <summary>The FLAG_* bits.</summary>
		public int Flags;
		/// <summary>The upload the thread was made from, or null.</summary>
		public NntpApp.nntp.upload.Upload Upload;
		public long HighlightCommentID;
		private string niceTitle;
		#endregion

		public Garnefen() {}

		#region Properties
		/// <summary>
		/// The title to show: set explicitly, else made from the subject-like Title.
		/// </summary>
		public string NiceTitle
		{
			get
			{
				if (niceTitle != null) return niceTitle;
				return SubjectToTitle.Convert(Title);
			}
			set { niceTitle = value; }
		}

		public bool ContainsThumbnails
		{
			get { return FlagContainsThumbnails; }
		}

		/// <summary>Posted through the provider's upload area.</summary>
		public bool FlagUpload
		{
			get { return (Flags & FLAG_UPLOAD) != 0; }
			set { setFlag(FLAG_UPLOAD, value); }
		}

		public bool FlagContainsThumbnails
		{
			get { return (Flags & FLAG_CONTAINS_THUMBNAILS) != 0; }
			set { setFlag(FLAG_CONTAINS_THUMBNAILS, value); }
		}

		/// <summary>The service is changing the thread.</summary>
		public bool FlagUpdating
		{
			get { return (Flags & FLAG_UPDATING) != 0; }
			set { setFlag(FLAG_UPDATING, value); }
		}

		/// <summary>The service is deleting the thread.</summary>
		public bool FlagDeleting
		{
			get { return (Flags & FLAG_DELETING) != 0; }
			set { setFlag(FLAG_DELETING, value); }
		}

		private void setFlag(int flag, bool on)
		{
			if (on) Flags |= flag;
			else Flags &= ~flag;
		}
		#endregion

		public bool IsGarnefenType(NThreadTypeEnum type)
		{
			return (ThreadType & (ThreadTypeContainsPar - 1)) == (int)type;
		}

		/// <summary>
		/// The download wizard works on threads of the index that hold archives or par2 files, or on
		/// a thread whose article list holds such files.
		/// </summary>
		public bool IsDownloadWizardEnabled()
		{
			if (GarnefenID > 0 && ((ThreadType & ThreadTypeContainsPar) != 0 || IsGarnefenType(NThreadTypeEnum.compressed)))
				return true;
			if (Articles != null)
			{
				foreach (Article a in Articles)
				{
					if (a.Subject == null) continue;
					string s = a.Subject.ToLower();
					if (s.Contains(".par2") || s.Contains(".rar") || s.Contains(".r00")) return true;
				}
			}
			return false;
		}

		#region State
		public ViewState GetState()
		{
			if (StringUtil.IsEmpty(MessageID)) return ViewState.New;
			ArticleStatus.Status status = ArticleStatus.Instance.Get(MessageID, false);
			return status == null ? ViewState.New : status.ThreadState;
		}

		public void SetState(ViewState state)
		{
			if (StringUtil.IsEmpty(MessageID)) return;
			ArticleStatus.Status status = ArticleStatus.Instance.Get(MessageID, true);
			status.ThreadState = state;
			status.LastChanged = DateTime.Now;
			ArticleStatus.Instance.Set(MessageID, status);
		}

		/// <summary>
		/// A new or updated thread becomes seen; watched and ignored ones keep their state.
		/// </summary>
		public void SetSeen()
		{
			ViewState state = GetState();
			if (state == ViewState.New || state == ViewState.Updated)
				SetState(ViewState.Seen);
		}
		#endregion

		/// <summary>
		/// The author who posted most of the articles, else the thread's user.
		/// </summary>
		public string FindMainAuthor()
		{
			if (Articles == null || Articles.Count == 0) return User;
			Dictionary<string, int> count = new Dictionary<string, int>();
			string best = null;
			int bestCount = 0;
			foreach (Article a in Articles)
			{
				if (a.Author == null) continue;
				int n;
				count.TryGetValue(a.Author, out n);
				count[a.Author] = ++n;
				if (n > bestCount) { best = a.Author; bestCount = n; }
			}
			return best ?? User;
		}

		public override string ToString()
		{
			return NiceTitle;
		}

		#region Static
		public static long CalculateSize(List<Article> articles)
		{
			return Article.GetSize(articles);
		}

		public static bool AreInSameNewsgroup(List<Garnefen> threads)
		{
			string group = null;
			foreach (Garnefen g in threads)
			{
				if (group == null) group = g.Newsgroup;
				else if (g.Newsgroup != group) return false;
			}
			return true;
		}
		#endregion

		#region Sorting
		public class SortTitle : IComparer<Garnefen>
		{
			public int Compare(Garnefen a, Garnefen b)
			{
				return string.Compare(a.Title, b.Title, StringComparison.OrdinalIgnoreCase);
			}
		}

		public class SortNiceTitle : IComparer<Garnefen>
		{
			public int Compare(Garnefen a, Garnefen b)
			{
				return string.Compare(a.NiceTitle, b.NiceTitle, StringComparison.OrdinalIgnoreCase);
			}
		}

		public class SortSize : IComparer<Garnefen>
		{
			public int Compare(Garnefen a, Garnefen b)
			{
				return a.Size.CompareTo(b.Size);
			}
		}

		public class SortCount : IComparer<Garnefen>
		{
			public int Compare(Garnefen a, Garnefen b)
			{
				return a.CountFiles.CompareTo(b.CountFiles);
			}
		}

		public class SortLastDate : IComparer<Garnefen>
		{
			public int Compare(Garnefen a, Garnefen b)
			{
				return a.LastDate.CompareTo(b.LastDate);
			}
		}

		public class SortNewsgroup : IComparer<Garnefen>
		{
			public int Compare(Garnefen a, Garnefen b)
			{
				return string.Compare(a.Newsgroup, b.Newsgroup, StringComparison.OrdinalIgnoreCase);
			}
		}

		public class SortRating : IComparer<Garnefen>
		{
			public int Compare(Garnefen a, Garnefen b)
			{
				int c = a.AvgRating.CompareTo(b.AvgRating);
				return c != 0 ? c : a.NumComments.CompareTo(b.NumComments);
			}
		}

		public class SortNFO : IComparer<Garnefen>
		{
			public int Compare(Garnefen a, Garnefen b)
			{
				return a.IsNfo.CompareTo(b.IsNfo);
			}
		}

		public class SortType : IComparer<Garnefen>
		{
			public int Compare(Garnefen a, Garnefen b)
			{
				return a.ThreadType.CompareTo(b.ThreadType);
			}
		}

		public class SortAudio : IComparer<Garnefen>
		{
			public int Compare(Garnefen a, Garnefen b)
			{
				return a.IsGarnefenType(NThreadTypeEnum.audio).CompareTo(b.IsGarnefenType(NThreadTypeEnum.audio));
			}
		}

		/// <summary>
		/// Threads renamed by the user (NiceTitle differs from the title) first.
		/// </summary>
		public class SortRenamed : IComparer<Garnefen>
		{
			public int Compare(Garnefen a, Garnefen b)
			{
				bool ra = a.niceTitle != null && a.niceTitle != a.Title;
				bool rb = b.niceTitle != null && b.niceTitle != b.Title;
				return rb.CompareTo(ra);
			}
		}
		#endregion
	}
}
