/*
 * Keeps a fixed table of search providers and the user's choice among them. The first entry is the
 * in-app search and has no links. The others are web search pages whose URL template has a '#'
 * placeholder for the query. The choice is stored by ID in AppConfig, and reading it falls back to
 * the first entry when the stored ID matches none.
 */
using System;
using System.Collections.Generic;
using System.Text;

using NntpApp.nntp;
using NntpApp.util;

namespace NntpApp.search {
public class SearchServer {
	private const string ConfigEntrySearchServer = "search_server";

	/// <summary>
	/// ID 1 is the internal search (IsInternalSearch) with null Link and LinkSearch, so
	/// CreateSearchLink applies only to the web entries.
	/// </summary>
	public static readonly SearchServer[] List = new SearchServer[] {
		new SearchServer(1, "Lorvino Usenet Index", null, null, "utf-8"),
		new SearchServer(2, "binsearch.info", "http://binsearch.info/",
			"http://binsearch.info/?q=#&max=25&adv_age=7&server=",
			"iso-8859-1"),
		new SearchServer(3, "nzbindex.nl", "http://www.nzbindex.nl/",
			"http://www.nzbindex.nl/search/?q=#&age=&max=25&minage=&sort=agedesc&minsize=&maxsize=&dq=&poster=&nfo=&hidespam=0&hidespam=1&more=0",
			"iso-8859-1"),
		new SearchServer(4, "nzbclub.com", "http://www.nzbclub.com/",
			"http://www.nzbclub.com/search.aspx?q=#",
			"iso-8859-1")
		};

	private int id;
	private string name;
	private string link;
	private string linkSearch;
	/// <summary>
	/// Name of the character set passed to Encoding.GetEncoding when the query is URL-encoded.
	/// </summary>
	private string encoding;

	private SearchServer(int id, string name, string link, string linkSearch,string encoding) {
		this.id = id;
		this.name = name;
		this.link = link;
		this.linkSearch = linkSearch;
		this.encoding = encoding;
	}

	public int ID {
		get { return id; }
	}

	public string Name {
		get { return name; }
		set { name = value; }
	}

	public string Link {
		get { return link; }
	}

	public string LinkSearch {
		get { return linkSearch; }
	}

	public string StrEncoding {
		get { return encoding; }
	}

	public bool IsInternalSearch {
		get { return id == 1; }
	}

	public override string ToString() {
		return Name;
	}

	public string CreateSearchLink(string search) {
		// Every '#' in the template is replaced with the query, encoded in this server's character
		// set; for example, the last entry yields its search page address ending in "?q=" plus the
		// encoded query.
		return LinkSearch.Replace("#", HttpUtil.UrlEncode(search, Encoding.GetEncoding(encoding)));
	}

	public static SearchServer GetByID(int id) {
		foreach (SearchServer entry in List) {
			if (entry.ID == id) {
				return entry;
			}
		}
		// Null for an ID that is not in the table.
		return null;
	}

	public static SearchServer GetConfigSearchServer() {
		// ID 1, the internal search, is the default when nothing is stored.
		SearchServer server = GetByID(AppConfig.Instance.GetInt(ConfigEntrySearchServer, 1));
		if (server == null) {
			server = List[0];
		}
		return server;
	}

	public static void SetConfigSearchServer(SearchServer server) {
		// A null server leaves the stored choice unchanged.
		if (server != null) {
			AppConfig.Instance.Set(ConfigEntrySearchServer, server.id);
		}
	}
}
}
