using System;
using NntpApp.util;

namespace NntpApp.nntp
{
	/// <summary>
	/// A link of the program's own scheme ("zalrador:?..."): to threads or files of the service
	/// (by id, optionally starting the download), a search, a newsgroup, a view of the program or
	/// an account to configure. <see cref="LinkFactory"/> makes and parses them; id lists are
	/// coded as <see cref="ZalraDorLink"/> codes them.
	/// </summary>
	public class Link
	{
		public enum TargetEnum { Thread, File, SearchFile, SearchThread, SearchImage, SearchArticle, Newsgroup, View, ConfigAccount }

		#region Fields
		private TargetEnum target;
		public SearchQuery SearchQuery;
		public long[] IDs = new long[0];
		public string Newsgroup;
		public string Title;
		public string View;
		public Map<string, string> ViewParams;
		public string User;
		public string Password;
		public bool StartDownload;
		public bool Thumbnails;
		/// <summary>
		/// The start of every link of the scheme, "zalrador:?".
		/// </summary>
		protected string urlscheme = LinkFactory.Instance.URLScheme + ":?";
		#endregion

		#region Constructor
		public Link(TargetEnum target, SearchQuery query)
		{
			this.target = target;
			this.SearchQuery = query;
		}
		#endregion

		#region Properties
		/// <summary>
		/// The scheme part every link starts with ("zalrador:").
		/// </summary>
		public static string linkTag {
			get { return LinkFactory.Instance.URLScheme + ":"; }
		}

		public long ID {
			get { return IDs.Length > 0 ? IDs[0] : -1; }
		}

		public bool IsThreadLink { get { return target == TargetEnum.Thread; } }
		public bool IsFileLink { get { return target == TargetEnum.File; } }
		public bool IsSearchThread { get { return target == TargetEnum.SearchThread; } }
		public bool IsSearchFile { get { return target == TargetEnum.SearchFile; } }
		public bool IsSearchImage { get { return target == TargetEnum.SearchImage; } }
		public bool IsSearchArticle { get { return target == TargetEnum.SearchArticle; } }
		public bool IsSearch {
			get { return IsSearchThread || IsSearchFile || IsSearchImage || IsSearchArticle; }
		}
		public bool IsNewsgroup { get { return target == TargetEnum.Newsgroup; } }
		public bool IsView { get { return target == TargetEnum.View; } }
		public bool IsConfigAccount { get { return target == TargetEnum.ConfigAccount; } }
		#endregion

		/// <summary>
		/// Whether the text is a link the factory can read; never throws.
		/// </summary>
		public static bool IsValidLink(string link)
		{
			try {
				return link != null && LinkFactory.Instance.ParseLink(link) != null;
			} catch (Exception) {
				return false;
			}
		}

		public void OpenView()
		{
			AppCommands.Instance.OpenView(this);
		}

		public override string ToString()
		{
			if (IsThreadLink || IsFileLink) {
				if (IDs.Length == 0 || (IsThreadLink && IDs.Length > 1)) {
					return null;
				}
				string s = urlscheme + (IsThreadLink ? "t=" : "f=") + ZalraDorLink.EncodeNumList(IDs);
				if (IsThreadLink && Thumbnails) {
					return s + "&img&ng=" + URLEncoding.Encode(Newsgroup) + "&title=" + URLEncoding.Encode(Title);
				}
				return StartDownload ? s + "&dl" : s;
			}
			if (IsSearch) {
				string type = IsSearchThread ? "t" : IsSearchFile ? "f" : IsSearchImage ? "i" : "a";
				return urlscheme + "q=" + URLEncoding.Encode(SearchQuery.SearchText) + "&qt=" + type;
			}
			if (IsNewsgroup) {
				return urlscheme + "n=" + URLEncoding.Encode(Newsgroup);
			}
			if (IsView) {
				return urlscheme + "v=" + URLEncoding.Encode(View);
			}
			if (IsConfigAccount) {
				return urlscheme + "user=" + URLEncoding.Encode(User) + "&password=" + URLEncoding.Encode(Password);
			}
			return null;
		}
	}
}
