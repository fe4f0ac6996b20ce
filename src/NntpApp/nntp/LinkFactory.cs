using System;
using System.Text;
using NntpApp.util;

namespace NntpApp.nntp
{
	/// <summary>
	/// Makes and reads the program's links; the program variant sets <see cref="Instance"/> to
	/// its own factory (AppSpecific.CreateLinkFactory), which may make its own kind of search
	/// queries and links.
	/// </summary>
	public class LinkFactory
	{
		public static LinkFactory Instance;

		public LinkFactory() {}

		public virtual string URLScheme {
			get { return "zalrador"; }
		}

		public virtual SearchQuery CreateDefaultQuery(string search)
		{
			return new SearchQuery(search);
		}

		public virtual Link CreateLink(Link.TargetEnum target, SearchQuery query)
		{
			return new Link(target, query);
		}

		#region New links
		public Link NewThreadLink(long id, bool startDownload)
		{
			Link link = CreateLink(Link.TargetEnum.Thread, null);
			link.IDs = new long[] { id };
			link.StartDownload = startDownload;
			return link;
		}

		public Link NewThumbnailThreadLink(long id, string newsgroup, string title)
		{
			Link link = NewThreadLink(id, false);
			link.Thumbnails = true;
			link.Newsgroup = newsgroup;
			link.Title = title;
			return link;
		}

		/// <summary>
		/// A link to the files; null for no ids.
		/// </summary>
		public Link NewFileLink(long[] ids, bool startDownload)
		{
			if (ids == null || ids.Length == 0) {
				return null;
			}
			Link link = CreateLink(Link.TargetEnum.File, null);
			link.IDs = ids;
			link.StartDownload = startDownload;
			return link;
		}

		public Link NewSearchFileLink(SearchQuery query)
		{
			return CreateLink(Link.TargetEnum.SearchFile, query);
		}

		public Link NewSearchFileLink(string search)
		{
			return NewSearchFileLink(CreateDefaultQuery(search));
		}

		public Link NewSearchThreadLink(SearchQuery query)
		{
			return CreateLink(Link.TargetEnum.SearchThread, query);
		}

		public Link NewSearchThreadLink(string search)
		{
			return NewSearchThreadLink(CreateDefaultQuery(search));
		}

		public Link NewSearchImageLink(string search)
		{
			return CreateLink(Link.TargetEnum.SearchImage, CreateDefaultQuery(search));
		}

		/// <summary>
		/// A search for the threads of one poster.
		/// </summary>
		public Link NewSearchAuthorLink(string author)
		{
			return NewSearchThreadLink(NntpUtil.GetUploaderQuery(author));
		}

		public Link NewNewsgroupLink(string newsgroup)
		{
			Link link = CreateLink(Link.TargetEnum.Newsgroup, null);
			link.Newsgroup = newsgroup;
			return link;
		}
		#endregion

		#region Parsing
		/// <summary>
		/// Reads a link of this factory's scheme; null when it is none.
		/// </summary>
		public Link ParseLink(string link)
		{
			if (StringUtil.IsEmpty(link)) {
				return null;
			}
			link = link.Trim();
			string prefix = URLScheme + ":?";
			// "zalrador://?", as the command line and chat hand links on, counts as the prefix
			if (link.StartsWith(URLScheme + "://?", StringComparison.OrdinalIgnoreCase)) {
				link = prefix + link.Substring(URLScheme.Length + 4);
			}
			if (!link.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) {
				return null;
			}
			return ParseLink(QueryStringParser.Parse(link.Substring(prefix.Length), Encoding.UTF8));
		}

		/// <summary>
		/// Reads the parameters of a link: f (file ids), t (thread id, with img, ng and title for
		/// its thumbnails), qt and q (search type t, f, i or a and text), n (newsgroup), v (view)
		/// or user and password; dl asks to start the download.
		/// </summary>
		public virtual Link ParseLink(Map<string, string> param)
		{
			bool startDownload = param.ContainsKey("dl");
			if (param.ContainsKey("f")) {
				return NewFileLink(ZalraDorLink.DecodeNumList(param["f"]), startDownload);
			}
			if (param.ContainsKey("t")) {
				long[] ids = ZalraDorLink.DecodeNumList(param["t"]);
				if (ids.Length == 0) {
					return null;
				}
				if (param.ContainsKey("img") && param.ContainsKey("ng") && param.ContainsKey("title")) {
					return NewThumbnailThreadLink(ids[0], param["ng"], param["title"]);
				}
				return NewThreadLink(ids[0], startDownload);
			}
			if (param.ContainsKey("qt")) {
				string type = param["qt"];
				string search = param["q"];
				if (search == null) {
					return null;
				}
				switch (type) {
				case "f": return NewSearchFileLink(search);
				case "t": return NewSearchThreadLink(search);
				case "i": return NewSearchImageLink(search);
				case "a": return CreateLink(Link.TargetEnum.SearchArticle, CreateDefaultQuery(search));
				}
				return null;
			}
			if (param.ContainsKey("n")) {
				return NewNewsgroupLink(param["n"]);
			}
			if (param.ContainsKey("v")) {
				Link link = CreateLink(Link.TargetEnum.View, null);
				link.View = param["v"];
				link.ViewParams = param;
				return link;
			}
			if (param.ContainsKey("user") && param.ContainsKey("password")) {
				Link link = CreateLink(Link.TargetEnum.ConfigAccount, null);
				link.User = param["user"];
				link.Password = param["password"];
				return link;
			}
			return null;
		}
		#endregion
	}
}
