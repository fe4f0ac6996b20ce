/*
 * A fixed table of search providers, each holding an ID, a display name, a link, a search URL
 * template and the text encoding used for queries. The entry with ID 1 has no links and marks the
 * internal search. The chosen provider is stored as its ID in the application config and mapped
 * back to an entry when read, falling back to the first entry.
 */
using System;
using NntpApp.nntp;
using NntpApp.util;

namespace NntpApp.nntp.zalrador
{
	public class SearchServer
	{
		private const string CONF = "search_server";
		
		private int id;
		private string name;
		private string link;
		private string linkSearch;
		private string stdEncoding;

		private SearchServer( int id, string name, string link, string linkSearch, string encoding )
		{
			this.id = id;
			this.name = name;
			this.link = link;
			this.linkSearch = linkSearch;
			this.stdEncoding = encoding;
		}

		public int ID {
			get { return id; }
		}

		public string Name {
			get { return name; }
		}

		public string Link {
			get { return link; }
		}

		public string LinkSearch {
			get { return linkSearch; }
		}

		public string StrEncoding {
			get { return stdEncoding; }
		}

		public override string ToString() 
		{
			return Name;
		}

		public bool IsInternalSearch {
			// Only the entry with ID 1 counts as internal.
			get { return id==1; }
		}

		/// <summary>
		/// Puts the query, URL-encoded in this server's encoding, in place of every ${searchparam}
		/// in the template. The internal entry has no template, so this is only for the other
		/// entries.
		/// </summary>
		public string CreateSearchLink( string search )
		{
			return LinkSearch.Replace( "${searchparam}", 
				HttpUtil.UrlEncode( search, System.Text.Encoding.GetEncoding(stdEncoding) ) );
		}

		public static readonly SearchServer [] List = {
			new SearchServer( 1, "fenlaria Internal Search", null, null, "windows-1252" ),
			new SearchServer( 5, "Yabse", "http://www.yabse.com/upsearch/search_v0.6.php",
			"http://www.yabse.com/upsearch/search_v0.6.php?search=${searchparam}&lines=0&days=0&size_min=&size_max=", "utf-8" ),
			new SearchServer( 6, "OmgWTF", "http://www.omgwtf.com",
			"http://www.omgwtf.com/filter.php?t=searchin&S=New+Search&q=${searchparam}&s=size&order=desc&results=50", "iso-8859-1" ),
			new SearchServer( 7, "FindNZB", "http://www.findnzb.net",
			"http://www.findnzb.net/mininzb.php?s=1&search=${searchparam}", "utf-8" )
		};

		public static SearchServer GetByID( int id )
		{
			foreach ( SearchServer s in List )
				if ( s.ID == id )
					return s;

			return null;
		}

		public static SearchServer GetConfigSearchServer()
		{
			// ID 1 is the default when nothing is stored; an ID no longer in the table also falls
			// back to the first entry.
			SearchServer s = SearchServer.GetByID( AppConfig.Instance.GetInt( CONF, 1 ) );
			if ( s == null )
				s = List[0];

			return s;
		}

		public static void SetConfigSearchServer( SearchServer server )
		{
			// A null server leaves the stored choice unchanged.
			if ( server != null )
				AppConfig.Instance.Set( CONF, server.id );
		}
	}
}
