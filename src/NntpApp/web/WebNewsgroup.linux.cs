/*
 * Renders the web page for one newsgroup or category as one of four views: latest garnefens, top
 * garnefens, files or image thumbnails. Print takes the view from the "view" parameter or a
 * computed default, records it in AppConfig, builds the tab bar and includes template sections
 * around the chosen view's content. Each view's data comes from an RpcClient call to the search or
 * thumbnail server, made inside WebCache.Instance.Get under a key built from view, group or
 * category identity, date, offset and count. Plain newsgroups, categories spanning subscribed
 * groups and system categories each take their own branch, chosen by the isCategory and
 * systemCategory fields the constructor sets once.
 */
using System.Collections.Generic;
using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.nntp.thumbnail;
using NntpApp.util;

namespace NntpApp.web {
	public class ViewNewsgroup : WebElement {
		/// <summary>
		/// These strings are the values of the "view" query parameter; the images and files values
		/// are also the ctx keys under which Print hands content to the template.
		/// </summary>
		private const string ViewTopGarnefens = "top_garnefens";
		private const string ViewNewGarnefens = "new_garnefens";
		private const string ViewFiles = "files";
		private const string ViewImages = "images";

		/// <summary>
		/// May be a CategoryNewsgroup; isCategory caches that type test so later methods can cast
		/// without checking again.
		/// </summary>
		private Newsgroup newsgroup;
		private bool isCategory;
		private string newsgroupName;
		private SystemCategory systemCategory; // only if newsgroup is a system category

		/// <summary>
		/// A name found in neither list still yields a page: FindNewsgroup then returns a bare
		/// Newsgroup with only Name set, which is treated as a plain newsgroup.
		/// </summary>
		public ViewNewsgroup(string newsgroupName)
			: this(FindNewsgroup(newsgroupName)) {}

		/// <summary>
		/// systemCategory stays null unless the group is a CategoryNewsgroup flagged as a system
		/// category. Every data method tests systemCategory before isCategory, so a system category
		/// never takes the ordinary category path.
		/// </summary>
		public ViewNewsgroup(Newsgroup newsgroup) {
			this.newsgroup = newsgroup;
			this.newsgroupName = newsgroup.Name;
			this.isCategory = (newsgroup is CategoryNewsgroup);

			if (isCategory) { // set systemCategory
				CategoryNewsgroup cg = (CategoryNewsgroup)newsgroup;
				if (cg.IsSystemCategory) {
					this.systemCategory = cg.GetSystemCategory();
				}
			}
		}

		private static Newsgroup FindNewsgroup(string newsgroupName) {
			// Subscribed is searched first, so a subscribed entry wins over an entry of the same
			// name in AllGroups.
			Newsgroup ng = NewsgroupList.Subscribed.Find(newsgroupName);
			if (ng != null) return ng;
			ng = NewsgroupList.AllGroups.Find(newsgroupName);
			if (ng != null) return ng;
			ng = new Newsgroup();
			ng.Name = newsgroupName;
			return ng;
		}

		/// <summary>
		/// Resolves the view the same way Print does, but acts only for the images view, pointing
		/// the RSS link at the date and page being shown.
		/// </summary>
		public void InitRSSLink(WebContext ctx) {
			string view = ctx.GetParam("view");
			if (StringUtil.IsEmpty(view)) {
				view = GetDefaultView(newsgroup);
			}
			if (view == ViewImages) {
				int date = ctx.GetParamInt("date", 0);
				// A missing or non-positive date falls back to the first overview's date, the same
				// fallback GetImages uses, so the link matches the displayed page; with no
				// overviews no link is set.
				if (date <= 0) {
					List<ThumbnailOverview> overviews = GetThumbnailOverviews();
					if (overviews.Count == 0) {
						return;
					}
					date = overviews[0].Date;
				}
				int pageId = ctx.GetParamInt("page", 1);
				// Categories link by category ID, plain newsgroups by name; system categories also
				// take the category branch because they are CategoryNewsgroups.
				if (isCategory) {
					CategoryNewsgroup cg = (CategoryNewsgroup)newsgroup;
					ImageRssServlet.SetRSSLink(ctx, ImageRssServlet.GetLinkCategory(cg.Category.ID, date, pageId));
				}
				else {
					ImageRssServlet.SetRSSLink(ctx, ImageRssServlet.GetLinkNewsgroup(newsgroupName, date, pageId));
				}
			}
		}

		/// <summary>
		/// "Begin" and "End" are always included; a view value matching none of the four constants
		/// renders only those two sections and the tab bar.
		/// </summary>
		public override void Print(WebContext ctx) {
			Template t = ctx.GetTemplate("newsgroup");
			string view = ctx.GetParam("view");
			if (StringUtil.IsEmpty(view)) {
				view = GetDefaultView(newsgroup);
			}
			// Stores the view resolved for this request, including a computed default, before the
			// tabs are built from the same value.
			AppConfig.Instance.SetWebNewsgroupView(newsgroup, view);
			ctx.Set("viewTab", GetViewTab(ctx, newsgroup, view));

			t.Include(ctx, "Begin");

			if (view == ViewTopGarnefens || view == ViewNewGarnefens) {
				GetGarnefensTable(ctx, view);
				t.Include(ctx, "Garnefens");
			}
			else if (view == ViewImages) {
				WebElement images = GetImages(ctx);
				// GetImages returns null only when there are no thumbnail overviews, which selects
				// the ImagesEmpty section instead.
				if (images != null) {
					ctx.Set(ViewImages, images);
					t.Include(ctx, "Images");
				}
				else {
					t.Include(ctx, "ImagesEmpty");
				}
			}
			else if (view == ViewNewsgroup.ViewFiles) {
				WebElement files = GetFiles(ctx);
				ctx.Set(ViewFiles, files);
				t.Include(ctx, "Files");
			}

			t.Include(ctx, "End");
		}

		/// <summary>
		/// Prefers the view previously stored in AppConfig for this group and computes the default
		/// only when none is stored.
		/// </summary>
		private string GetView(Newsgroup ng) {
			string view = AppConfig.Instance.GetWebNewsgroupView(ng);
			if (view == null) {
				view = GetDefaultView(ng);
			}
			return view;
		}

		/// <summary>
		/// For a plain newsgroup, images are the default only when thumbnails are enabled and it
		/// has files. Every other case falls back to top garnefens.
		/// </summary>
		private string GetDefaultView(Newsgroup ng) {
			// For categories the default follows IsViewImages; for example, a category whose
			// subscribed groups split 3 with thumbnails and files against 2 without defaults to
			// images.
			if (isCategory) {
				if (IsViewImages()) {
					return ViewImages;
				}
				return ViewTopGarnefens;
			}
			if (ng.NumFiles > 0 && ng.Thumbnails) {
				return ViewImages;
			}
			if (ng.NumGarneFens > 0) {
				return ViewTopGarnefens;
			}
			return ViewTopGarnefens;
		}

		private WebTabControl GetViewTab(WebContext ctx, Newsgroup ng, string view) {
			WebTabControl tabs = new WebTabControl();
			// The latest and top tabs are always present, in that order; the files and images tabs
			// depend on their checks, and the flag marks the tab of the current view.
			tabs.Add(Link(ViewNewGarnefens), ctx.GetResource("Newsgroup Tab", "tabGarnefenLatest"), view == ViewNewGarnefens);
			tabs.Add(Link(ViewTopGarnefens), ctx.GetResource("Newsgroup Tab", "tabGarnefenTop"), view == ViewTopGarnefens);
			if (IsViewFiles()) {
				tabs.Add(Link(ViewNewsgroup.ViewFiles), ctx.GetResource("Newsgroup Tab", "tabFiles"), view == ViewNewsgroup.ViewFiles);
			}
			if (IsViewImages()) {
				tabs.Add(Link(ViewImages), ctx.GetResource("Newsgroup Tab", "tabImages"), view == ViewImages);
			}
			return tabs;
		}

		private bool IsViewFiles() {
			// Only plain newsgroups whose Activity is below 200000 offer the files tab; categories
			// never do.
			return !isCategory && newsgroup != null && newsgroup.Activity < 200000;
		}

		private bool IsViewImages() {
			if (isCategory) {
				CategoryNewsgroup cg = (CategoryNewsgroup)newsgroup;
				if (systemCategory != null) {
					// image system categories: erotic only for now
					return systemCategory == SystemCategory.BinaryEroticImage;
				}
				// For an ordinary category, counts subscribed member groups that have thumbnails
				// and files against all others. Images are offered when at least one qualifies and
				// they are no fewer than the rest: 2 against 2 gives true, 1 against 2 gives
				// false, and an empty category gives false.
				int countEnabled = 0, countDisabled = 0;
				foreach (Newsgroup ng in NewsgroupList.Subscribed.GetNewsgroupsForCategory(cg.Category)) {
					if (ng.Thumbnails && ng.NumFiles > 0) {
						countEnabled++;
					}
					else {
						countDisabled++;
					}
				}
				return countEnabled > 0 && countEnabled >= countDisabled;
			}
			else {
				return newsgroup.Thumbnails && newsgroup.NumFiles > 0;
			}
		}

		private string Link(string view) {
			// The link is query-only, so it stays on the current page path and drops any page or
			// date parameter.
			return "?view=" + HttpUtil.Escape(view);
		}

		private void GetGarnefensTable(WebContext ctx, string view) {
			int pageId = ctx.GetParamInt("page", 1);
			const int pageSize = 500;
			// Page 1 maps to offset 0; page 3 maps to offset 1000 with count 500.
			int offset = (pageId - 1) * pageSize;
			int count = pageSize;

			RpcClient.GroupThreadsResult gtr;
			if (systemCategory != null) {
				gtr = GetGarnefensSystem(systemCategory, view, offset, count);
			}
			else if (isCategory) {
				CategoryNewsgroup cg = (CategoryNewsgroup)newsgroup;
				gtr = GetGarnefensVirtual(cg, view, offset, count);
			}
			else {
				gtr = GetGarnefens(newsgroupName, view, offset, count);
			}
			// Ceiling division: 1001 threads give (1001 + 499) / 500 = 3 pages, and 0 threads give
			// 0 pages, so no page links are added.
			int countPages = (gtr.NumThreads + pageSize - 1) / pageSize;

			WebPaging paging = new WebPaging("page");
			paging.SelectedItem = pageId.ToString();
			for (int i = 0; i < countPages; i++) {
				paging.Add(
					(i + 1).ToString(),
					(i + 1).ToString(),
					"?view=" + view + "&page=" + (i + 1)
				);
			}
			ctx.Set("linkPage", paging);

			WebTableGarnefens table = new WebTableGarnefens(gtr.Threads, false);
			// Category results mix threads from several groups, so only then does the table show a
			// newsgroup column.
			table.ShowColumnNewsgroup = isCategory;
			ctx.Set("table", table);
		}

		private RpcClient.GroupThreadsResult GetGarnefens(string newsgroup, string view, int offset, int count) {
			// Only the latest view sorts by date; the top view passes false.
			bool sortDate = view == ViewNewGarnefens;
			// Every view, group, offset and count combination gets its own cache entry, so each
			// page is cached separately.
			string key = "newsgroup_garnefens:" + view + ":" + newsgroup + ":" + offset + ":" + count;
			RpcClient.GroupThreadsResult gtr = WebCache.Instance.Get(key, delegate() {
				using (RpcClient rpc = new RpcClient(RpcClient.ServerType.Search)) {
					RpcClient.GroupThreadsResult result = rpc.GetGroupThreads(newsgroup, "end", offset, count, sortDate);
					// The reversal happens inside the delegate, so it runs once when the result is
					// computed and the value WebCache returns is already in display order.
					result.Threads.Reverse();
					return result;
				}
			});
			return gtr;
		}

		private RpcClient.GroupThreadsResult GetGarnefensVirtual(Newsgroup virtualNewsgroup, string view, int offset, int count) {
			List<Newsgroup> newsgroups = NewsgroupList.Subscribed.GetNewsgroupsForCategory(((CategoryNewsgroup)virtualNewsgroup).Category);
			// Sorting by activity fixes the order of the names, so both the list hash in the key
			// and the RPC name list are built from it; an empty category returns an empty result
			// without a cache lookup or RPC.
			newsgroups.Sort(new Newsgroup.SortActivity());
			if (newsgroups.Count == 0) {
				return RpcClient.GroupThreadsResult.Empty();
			}
			// The list hash in the key means a change in the category's subscribed groups produces
			// a new key rather than reusing threads cached for the old set.
			string key = "newsgroup_garnefens_v:" + view + ":" + virtualNewsgroup.Name + ":" + GetNewsgroupListHash(newsgroups) + ":" + offset + ":" + count;
			bool sortDate = view == ViewNewGarnefens;
			RpcClient.GroupThreadsResult gtr = WebCache.Instance.Get(key, delegate() {
				List<string> newsgroupNames = new List<string>();
				foreach (Newsgroup ng in newsgroups) {
					newsgroupNames.Add(ng.Name);
				}
				using (RpcClient rpc = new RpcClient(RpcClient.ServerType.Search)) {
					RpcClient.GroupThreadsResult result = rpc.GetGroupThreadsVirtual(newsgroupNames, "end", offset, count, sortDate);
					result.Threads.Reverse();
					return result;
				}
			});
			return gtr;
		}

		/// <summary>
		/// System categories are keyed by sysCat.ID and fetched through RpcClient.SearchAnonymous
		/// rather than a search client built from the server type.
		/// </summary>
		private RpcClient.GroupThreadsResult GetGarnefensSystem(SystemCategory sysCat, string view, int offset, int count) {
			if (sysCat == null) {
				return RpcClient.GroupThreadsResult.Empty();
			}

			string key = "newsgroup_garnefens_s:" + view + ":" + sysCat.ID + ":" + offset + ":" + count;
			bool sortDate = view == ViewNewGarnefens;
			RpcClient.GroupThreadsResult gtr = WebCache.Instance.Get(key, delegate() {
				using (RpcClient rpc = RpcClient.SearchAnonymous()) {
					RpcClient.GroupThreadsResult result = rpc.GetGroupThreadsSystem(sysCat, "end", offset, count, sortDate);
					result.Threads.Reverse();
					return result;
				}
			});
			return gtr;
		}

		/// <summary>
		/// Adds the name hashes, which ignores order, then XORs that sum with the hash of all names
		/// joined with '.', which depends on order. For example, [a, b] and [b, a] give the same
		/// sum, but "a.b." and "b.a." hash differently.
		/// </summary>
		private static long GetNewsgroupListHash(List<Newsgroup> list) {
			long hash = 0;
			foreach (Newsgroup ng in list) {
				hash += ng.Name.GetHashCode();
			}
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			foreach (Newsgroup ng in list) {
				sb.Append(ng.Name);
				sb.Append('.');
			}
			return hash ^ sb.ToString().GetHashCode();
		}

		private WebElement GetImages(WebContext ctx) {
			List<ThumbnailOverview> overviews = GetThumbnailOverviews();
			if (overviews.Count == 0) {
				return null;
			}

			// The date selects one day of thumbnails; without a positive date parameter the first
			// overview's date is used.
			int date = ctx.GetParamInt("date", 0);
			if (date <= 0 && overviews.Count > 0) {
				date = overviews[0].Date;
			}
			int pageId = ctx.GetParamInt("page", 1);
			int pageSize = AppConfig.Instance.GetThumbnailsPerPageWeb();
			// Page size comes from config; with 50 per page, page 2 starts at offset 50.
			int offset = (pageId - 1) * pageSize;
			ThumbnailResults thumbs;
			if (systemCategory != null) {
				thumbs = GetThumbnailsSystem(systemCategory, date, offset, pageSize);
			}
			else if (isCategory) {
				thumbs = GetThumbnailsVirtual(newsgroup, date, offset, pageSize);
			}
			else {
				thumbs = GetThumbnails(newsgroupName, date, offset, pageSize);
			}
			// This is the same ceiling division as for garnefens. The page size comes from
			// config, so a value of 0 would divide by zero here.
			int countPages = (thumbs.TotalThumbnails + pageSize - 1) / pageSize;
			WebPaging pages = new WebPaging("page");
			for (int i = 0; i < countPages; i++) {
				// Page links carry the selected date, so paging stays within that day.
				string url = "?view=images&date=" + date + "&page=" + (i + 1);
				pages.Add((i + 1).ToString(), (i + 1).ToString(), url);
			}
			pages.SelectedItem = pageId.ToString();
			pages.NoBox = true;
			ctx.Set("pageLinks", pages);

			WebPaging dates = new WebPaging("date");
			dates.ShowPreviousNextLinks = false;
			foreach (ThumbnailOverview to in overviews) {
				// Each overview date gets a link that resets to page 1, labelled with the short
				// formatted date; its item value is the raw Date number, which SelectedItem is
				// matched against.
				string url = "?view=images&date=" + to.Date + "&page=1";
				dates.Add(
					NntpUtil.FormatDateShort(ThumbnailOverview.ToDateTime(to.Date)),
					to.Date.ToString(), url
				);
			}
			dates.SelectedItem = date.ToString();
			dates.NoBox = true;
			ctx.Set("dateLinks", dates);

			return new WebThumbnails(thumbs.Thumbnails);
		}

		/// <summary>
		/// Returns the dates that have thumbnails, cached under a separate key prefix for system
		/// categories, ordinary categories and plain newsgroups, each fetched from the thumbnail
		/// server.
		/// </summary>
		private List<ThumbnailOverview> GetThumbnailOverviews() {
			if (systemCategory != null) {
				return WebCache.Instance.Get("thumb_overview_s:" + systemCategory.ID, delegate() {
					using (RpcClient rpc = new RpcClient(RpcClient.ServerType.Thumbnail)) {
						return rpc.GetThumbnailOverviewSystem(systemCategory);
					}
				});
			}
			else if (isCategory) {
				CategoryNewsgroup cg = (CategoryNewsgroup)newsgroup;
				List<Newsgroup> list = NewsgroupList.Subscribed.GetNewsgroupsForCategory(cg.Category);
				// The overview list is not sorted here, unlike the garnefen and thumbnail
				// lookups, so the hash in this key follows the order the subscribed list returns.
				return WebCache.Instance.Get("thumb_overview_v:" + newsgroup.Name + ":" + GetNewsgroupListHash(list), delegate() {
					List<string> newsgroups = new List<string>();
					foreach (Newsgroup ng2 in list) {
						newsgroups.Add(ng2.Name);
					}
					using (RpcClient rpc = new RpcClient(RpcClient.ServerType.Thumbnail)) {
						return rpc.GetThumbnailOverviewVirtual(newsgroups);
					}
				});
			}
			else {
				return WebCache.Instance.Get("thumb_overview:" + newsgroup.Name, delegate() {
					using (RpcClient rpc = new RpcClient(RpcClient.ServerType.Thumbnail)) {
						return rpc.GetThumbnailOverview(newsgroup.Name);
					}
				});
			}
		}

		/// <summary>
		/// TotalThumbnails counts all thumbnails for the date across pages, while Thumbnails holds
		/// only the content entries received for the requested range.
		/// </summary>
		public class ThumbnailResults {
			public List<Thumbnail> Thumbnails = new List<Thumbnail>();
			public int TotalThumbnails = 0;

			public ThumbnailResults() {}

			public static ThumbnailResults Empty() {
				return new ThumbnailResults();
			}
		}
	
		/// <summary>
		/// The RPC receives offset and offset + count, an end position rather than a count. The
		/// callback records the total each time it is called and keeps only IsContent thumbnails.
		/// TotalThumbnails is also passed by ref, so the total can be set even when no thumbnail
		/// arrives.
		/// </summary>
		public static ThumbnailResults GetThumbnails(string newsgroup, int date, int offset, int count) {
			string key = "newsgroup_thumbs:" + newsgroup + ":" + date + ":" + offset + ":" + count;
			return WebCache.Instance.Get(key, delegate() {
				using (RpcClient rpc = new RpcClient(RpcClient.ServerType.Thumbnail)) {
					ThumbnailResults results = new ThumbnailResults();
					ReceiveThumbnailDlg receive = delegate(object param, Thumbnail thumbnail, int totalCountThumbnails) {
						results.TotalThumbnails = totalCountThumbnails;
						if (thumbnail.IsContent) {
							results.Thumbnails.Add(thumbnail);
						}
						return true;
					};
					rpc.GetThumbnailsForGroup(newsgroup, date, offset, offset + count, ref results.TotalThumbnails, receive, null);
					return results;
				}
			});
		}

		/// <summary>
		/// Same flow as GetThumbnails over the category's subscribed groups, sorted by activity as
		/// in GetGarnefensVirtual; an empty category returns an empty result without a cache lookup
		/// or RPC.
		/// </summary>
		public static ThumbnailResults GetThumbnailsVirtual(Newsgroup virtualNewsgroup, int date, int offset, int count) {
			List<Newsgroup> newsgroups = NewsgroupList.Subscribed.GetNewsgroupsForCategory(((CategoryNewsgroup)virtualNewsgroup).Category);
			newsgroups.Sort(new Newsgroup.SortActivity());
			if (newsgroups.Count == 0) {
				return ThumbnailResults.Empty();
			}
			string key = "newsgroup_thumbs_v:" + virtualNewsgroup.Name + ":" + GetNewsgroupListHash(newsgroups) + ":" + date + ":" + offset + ":" + count;
			return WebCache.Instance.Get(key, delegate() {
				using (RpcClient rpc = new RpcClient(RpcClient.ServerType.Thumbnail)) {
					ThumbnailResults results = new ThumbnailResults();
					ReceiveThumbnailDlg receive = delegate(object param, Thumbnail thumbnail, int totalCountThumbnails) {
						results.TotalThumbnails = totalCountThumbnails;
						if (thumbnail.IsContent) {
							results.Thumbnails.Add(thumbnail);
						}
						return true;
					};
					List<string> newsgroupNames = new List<string>();
					foreach (Newsgroup ng in newsgroups) {
						newsgroupNames.Add(ng.Name);
					}
					rpc.GetThumbnailsForGroupVirtual(newsgroupNames, date, offset, offset + count, ref results.TotalThumbnails, receive, null);
					return results;
				}
			});
		}

		/// <summary>
		/// A null system category returns an empty result without a cache lookup or RPC.
		/// </summary>
		public static ThumbnailResults GetThumbnailsSystem(SystemCategory sysCat, int date, int offset, int count) {
			if (sysCat == null) {
				return ThumbnailResults.Empty();
			}
			string key = "newsgroup_thumbs_s:" + sysCat.ID + ":" + date + ":" + offset + ":" + count;
			return WebCache.Instance.Get(key, delegate() {
				using (RpcClient rpc = new RpcClient(RpcClient.ServerType.Thumbnail)) {
					ThumbnailResults results = new ThumbnailResults();
					ReceiveThumbnailDlg receive = delegate(object param, Thumbnail thumbnail, int totalCountThumbnails) {
						results.TotalThumbnails = totalCountThumbnails;
						if (thumbnail.IsContent) {
							results.Thumbnails.Add(thumbnail);
						}
						return true;
					};
					rpc.GetThumbnailsForGroupSystem(sysCat, date, offset, offset + count, ref results.TotalThumbnails, receive, null);
					return results;
				}
			});
		}

		/// <summary>
		/// Uses 1-based page links and stores them under "linkPages", a different ctx key from the
		/// "linkPage" used by the garnefens view.
		/// </summary>
		private WebElement GetFiles(WebContext ctx) {
			const int pageSize = 500;
			int pageId = ctx.GetParamInt("page", 1);
			int offset = (pageId - 1) * pageSize;
			int count = pageSize;

			FilesResult fr = GetFiles(newsgroupName, offset, count);
			WebPaging paging = new WebPaging("page");
			paging.SelectedItem = pageId.ToString();
			int countPages = (fr.TotalCountOfFiles + pageSize - 1) / pageSize;
			for (int i = 1; i <= countPages; i++) {
				paging.Add(i.ToString(), i.ToString(), "?view=" + ViewNewsgroup.ViewFiles + "&page=" + i);
			}
			ctx.Set("linkPages", paging);
			return new WebTableArticles(fr.Files, false);
		}

		/// <summary>
		/// Holds both outputs of GetGroupFiles, the page of articles and the out total, so a single
		/// object can be returned from the cache delegate.
		/// </summary>
		private class FilesResult {
			public List<Article> Files;
			public int TotalCountOfFiles;

			public FilesResult() {}
		}
	
		private FilesResult GetFiles(string newsgroup, int offset, int count) {
			// Keyed by group, offset and count only; files have no view or sort variant.
			string key = "newsgroup_files:" + newsgroup + ":" + offset + ":" + count;
			return WebCache.Instance.Get(key, delegate() {
				using (RpcClient rpc = new RpcClient(RpcClient.ServerType.Search)) {
					FilesResult fr = new FilesResult();
					fr.Files = rpc.GetGroupFiles(newsgroup, offset, count, out fr.TotalCountOfFiles);
					return fr;
				}
			});
		}
	}
}
