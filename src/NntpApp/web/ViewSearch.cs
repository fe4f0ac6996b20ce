/*
 * Serves the search page, with three modes chosen by the "type" parameter: "garnefen" (the
 * default), "file" and "img". Print fills the type tabs, category combo and search box. It may end
 * the request with a redirect when the query matches certain prefixes. It runs a search only when
 * both "q" and a "search" parameter are present. Garnefen and file searches collect results
 * streamed from an RPC server through a callback, pass them through FilterSearchResults, and
 * render a table or a no-results block. Image searches are paged and cached per query and offset
 * range.
 */
using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.nntp.thumbnail;
using NntpApp.util;
using System;
using System.Collections.Generic;

namespace NntpApp.web
{
	public class ViewSearch : WebPage
	{
		public ViewSearch()
		{
		}

		/// <summary>
		/// One page of thumbnails plus the total count the server reports, which sizes the paging
		/// control; the web cache stores instances of this class.
		/// </summary>
		public class ImageSearchResult
		{
			public List<Thumbnail> Thumbnails;
			public int NumTotalFound;
		}

		public override void Print(WebContext ctx)
		{
			Title = ctx.GetResource("Toolbar", "bSearch");

			SelectedTab = SelectedTabEnum.Search;
			InitContentBox(ctx);

			string type = ctx.GetParam("type");
			string searchText = ctx.GetParam("q");

			if (StringUtil.IsEmpty(type))
			{
				// The same default is applied in GetSearchTypeTabs so that the selected tab
				// matches.
				type = "garnefen";
			}

			if (StringUtil.IsNotEmpty(searchText))
			{
				Title += ": " + searchText;
			}

			Template template = ctx.GetTemplate("search");

			ctx.Set("searchType", GetSearchTypeTabs(ctx));

			WebComboBox comboCategories = GetCategoriesCombo(ctx, false);
			comboCategories.FindSelected(ctx);
			ctx.Set("category", comboCategories);

			ctx.Set("search", searchText);

			// The redirect check runs before any search, so a matching query never reaches the RPC
			// server.
			CheckRedirectSearch(ctx, searchText);

			// Both the query text and a "search" parameter are required; "q" alone only prefills
			// the form.
			if (StringUtil.IsNotEmpty(searchText) && ctx.IsParam("search"))
			{
				if (type.Equals("garnefen"))
				{
					ctx.Params = "/search?type=garnefen&q=" + HttpUtil.Escape(searchText) + "&search";
					ctx.Set("results", DoSearchGarnefens(ctx, searchText, ctx.GetParam("category")));
				}
				else if (type.Equals("img"))
				{
					ctx.Params = "/search?type=img&q=" + HttpUtil.Escape(searchText) + "&search";
					ctx.Set("results", DoSearchImages(ctx, searchText));
				}
				else if (type.Equals("file"))
				{
					ctx.Params = "/search?type=file&q=" + HttpUtil.Escape(searchText) + "&search";
					ctx.Set("results", DoSearchFiles(ctx, searchText, ctx.GetParam("category")));
				}
			}

			ctx.Set("type", type);

			// Image mode uses its own page template; every other type uses "Main".
			if (type.Equals("img"))
			{
				Add(template.Get("Image Search"));
			}
			else
			{
				Add(template.Get("Main"));
			}

			base.Print(ctx);
		}

		/**
			* Checks if the searched text would generate a different content then simply a search result page. In this case a redirect is generated.
			*/
		private void CheckRedirectSearch(WebContext ctx, string search)
		{
			if (StringUtil.IsNotEmpty(search))
			{
				search = search.Trim();

				// Only a trimmed query without whitespace is checked against the two prefixes. For
				// example, "alt.binaries.test" redirects to "/newsgroup/" followed by the escaped
				// name.
				if (!ContainsWhitespace(search))
				{
					if (search.StartsWith("zalrador:"))
					{
						throw new WebRedirect("/link/" + HttpUtil.Escape(search));
					}
					else if (search.StartsWith("alt.binaries."))
					{
						throw new WebRedirect("/newsgroup/" + HttpUtil.Escape(search));
					}
				}
			}
		}

		private static bool ContainsWhitespace(string str)
		{
			foreach (char ch in str)
			{
				if (char.IsWhiteSpace(ch))
				{
					return true;
				}
			}

			return false;
		}

		private WebElement DoSearchGarnefens(WebContext ctx, string query, string category)
		{
			if (StringUtil.IsEmpty(query))
			{
				return null;
			}

			if (StringUtil.IsEmpty(category))
			{
				// "ALL" matches the first entry of GetCategoriesCombo and is resolved by name like
				// any other category.
				category = "ALL";
			}

			List<Garnefen> garnefens = new List<Garnefen>();

			// The client is disposed when the search call returns; each garnefen arrives through
			// the callback and is appended in arrival order.
			using (RpcClient rpc = new RpcClient(RpcClient.ServerType.VIRTUAL))
			{
				bool relaxed;
				rpc.SearchGarnefensVirtual(query, NewsgroupList.Subscribed.FindCategoryByName(category), false,
				out relaxed, false, delegate (Garnefen garnefen)
					{
						garnefens.Add(garnefen);
					}
				);
			}

			FilterSearchResults filter = new FilterSearchResults();
			garnefens = filter.FilterGarnefens(garnefens);

			if (garnefens.Count == 0)
			{
				return NoResults(ctx, query);
			}

			return new WebTableGarnefens(garnefens, true);
		}

		private WebElement DoSearchFiles(WebContext ctx, string query, string category)
		{
			if (StringUtil.IsEmpty(query))
			{
				return null;
			}

			// An empty category defaults to "ALL", as in DoSearchGarnefens.
			if (StringUtil.IsEmpty(category))
			{
				category = "ALL";
			}

			List<Article> files = new List<Article>();

			using (RpcClient rpc = new RpcClient(RpcClient.ServerType.VIRTUAL))
			{
				rpc.SearchFilesVirtual(query, NewsgroupList.Subscribed.FindCategoryByName(category), false, false,
					delegate (Article article)
					{
						files.Add(article);
					}
				);
			}

			FilterSearchResults filter = new FilterSearchResults();
			files = filter.FilterArticles(files);

			if (files.Count == 0)
			{
				return NoResults(ctx, query);
			}

			// File results replace the page toolbar with the article toolbar.
			Toolbar = new WebToolbarArticles(ctx);
			return new WebTableArticles(files, true);
		}

		private WebElement DoSearchImages(WebContext ctx, string query)
		{
			int numThumbnailsPerPage = AppConfig.Instance.GetThumbnailsPerPageWeb();

			// The page number is forced to at least 1, and a missing or non-numeric value becomes
			// 1.
			int page = Math.Max(1, StringUtil.ToInt(ctx.GetParam("page"), 1));

			ImageSearchResult result = SearchImages(ctx, query, page);

			if (result.Thumbnails.Count == 0)
			{
				return new TemplateElementTextEsc(ctx.GetResource("Image Search", "no_results"));
			}


			WebPaging paging = new WebPaging("page");
			paging.SelectedItem = page.ToString();
			// Rounds up: 45 hits at 20 per page give (45 + 19) / 20 = 3 pages.
			paging.AddNumPages((result.NumTotalFound + numThumbnailsPerPage - 1) / numThumbnailsPerPage);
			paging.NoBox = true;

			ctx.Set("paging", paging);
			ctx.Set("thumbnails", new WebThumbnails(result.Thumbnails));

			ImageRssServlet.SetRSSLink(ctx, ImageRssServlet.GetLinkSearch(query, page));

			return ctx.GetTemplate("search").Get("Image Search Results");
		}

		#region Search Image Cache (cached portion)

		public static ImageSearchResult SearchImages(WebContext ctx, string query, int page)
		{
			int numThumbnailsPerPage = AppConfig.Instance.GetThumbnailsPerPageWeb();

			// Page 3 at 20 per page requests offsets 40 to 60. The cache key holds the query and
			// both offsets, so each page of each query is cached separately.
			int offStart = (page - 1) * numThumbnailsPerPage;
			int offEnd = page * numThumbnailsPerPage;

			ImageSearchResult result = WebCache.Instance.Get<ImageSearchResult>("search_img:" + query + ":" + offStart + ":" + offEnd,
			delegate ()
				{
					ImageSearchResult tmpResult = new ImageSearchResult();
					tmpResult.Thumbnails = new List<Thumbnail>();

					// Only thumbnails with non-empty content are kept; the callback returns true
					// for each one it receives.
					ReceiveThumbnailDlg callback = delegate (Object param, Thumbnail thumbnail, int totalCountThumbnails)
					 {
						 if (thumbnail != null && thumbnail.Content != null && thumbnail.Content.Length > 0)
						 {
							 tmpResult.Thumbnails.Add(thumbnail);
						 }
						 return true;
					 };

					using (RpcClient rpc = new RpcClient(RpcClient.ServerType.THUMBNAILS))
					rpc.SearchThumbnails(query, offStart, offEnd, ref tmpResult.NumTotalFound, callback, null);

					return tmpResult;
				}
			);

			return result;
		}

		#endregion

		public static WebComboBox GetCategoriesCombo(WebContext ctx, bool shortVersion)
		{
			WebComboBox comboCategories = new WebComboBox("category");

			string entryAll = ctx.GetResource("Newsgroup Category", "ALL");
			entryAll = ctx.GetResource("Newsgroup Category", "ALL.short", entryAll);
			// The "ALL" entry ID matches the default the searches apply; each category uses its
			// name as both ID and label, which is what FindCategoryByName later receives.
			comboCategories.AddEntry("ALL", entryAll);

			foreach (NewsgroupList.Category category in NewsgroupList.Subscribed.CategoriesFiltered)
			{
				comboCategories.AddEntry(category.Name, category.Name);
			}
			return comboCategories;
		}

		private WebTabControl GetSearchTypeTabs(WebContext ctx)
		{
			string type = ctx.GetParam("type");
			if (StringUtil.IsEmpty(type))
			{
				type = "garnefen";
			}

			WebTabControl r = new WebTabControl();

			r.Add("tabnav-folder", "javascript:switchView('garnefen')", ctx.GetResource("File Search", "radioTypeThreads"), type.Equals("garnefen"));
			r.Add("tabnav-data", "javascript:switchView('file')", ctx.GetResource("File Search", "radioTypeFiles"), type.Equals("file"));
			// The image tab is offered only when the erotic filter setting is off.
			if (!AppConfig.Instance.GetFilterErotic())
			{
				r.Add("tabnav-picture", "javascript:switchView('img')", ctx.GetResource("Search", "tabImages"), type.Equals("img"));
			}

			return r;
		}

		private WebElement NoResults(WebContext ctx, string searchText)
		{
			Template template = ctx.GetTemplate("search");

			// The "#search#" placeholder in the localized text is replaced with the query.
			ctx.Set("no_results1", ctx.GetResource("No Search Results", "label1").Replace("#search#", searchText));
			ctx.Set("no_results2", ctx.GetResource("No Search Results", "label2"));

			string link = ctx.GetResource("No Search Results", "linkLabel1");
			string exampleSearchQuery = ctx.GetResource("No Search Results", "example_search");

			// Braces in the localized label become the opening and closing anchor tags of a link
			// to an example search in category MOVIE. The example query is URL-encoded, and the
			// result is set without escaping so that the markup survives.
			link = link.Replace("{", "<a href=\"/search?q=" + URLEncoding.Encode(exampleSearchQuery) + "&type=garnefen&category=MOVIE&search\">");
			link = link.Replace("}", "</a>");

			ctx.SetNoEsc("no_results3", link);

			return template.Get("No Results");
		}
	}
}
