/*
 * Serves an RSS 2.0 feed of image thumbnails to logged-in users. The feed's source is chosen by
 * the query parameters search, newsgroup, category or garnefen, checked in that order. Find hands
 * the request to a per-source method. That method fetches one page of thumbnails, sets previous
 * and next links that point back at this servlet, and passes the thumbnails to ConvertThumbnails
 * to become items. Run then writes the channel as XML with media and atom namespace elements, and
 * every element value goes through Esc.
 */
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;
using NntpApp.nntp;
using NntpApp.nntp.thumbnail;
using NntpApp.util;
using NntpApp.util.httpd;
using NntpApp;
using NntpApp.nntp.server;

namespace NntpApp.web
{
  public class ImageRssServlet : HttpServlet
  {
    public const string Prefix = "/imgrss";

    /// <summary>
    /// Plain data for one feed item, filled by ConvertThumbnails and read by Run. A null field
    /// leaves its element or tag out of the output.
    /// </summary>
    public class ImageRssItem
    {
      public string Title;
      public string Link;
      public string GUID;
      public string Thumbnail;
      public string Content;
      public string ContentType;
      public string Description;
    }

    /// <summary>
    /// Channel data built by the Find methods. LinkPrevious and LinkNext stay null on the first and
    /// last page, so Run writes no atom link for them.
    /// </summary>
    public class ImageRssChannel
    {
      public string Title;
      public string Link;
      public string Description;
      public string LinkPrevious;
      public string LinkNext;
      public List<ImageRssItem> Items = new List<ImageRssItem>();
    }

    public ImageRssServlet()
    {
    }

    public override void Run(HttpRequest req, HttpResponse res)
    {
      // The context is fetched before the login check. Nothing is written to the response until a
      // channel has been found.
      WebContext ctx = ZalraDorServlet.GetContext(req, res);
      bool loggedIn = WebSession.CheckLogin(req, res);
      if (!loggedIn)
      {
        res.SetStatus(403, "Not logged in");
        return;
      }

      // Find returns null when no recognised parameter is present, or when a category ID matches
      // no known category. Both cases end in 404 before any header or body is written.
      ImageRssChannel channel = Find(ctx, req);
      if (channel == null)
      {
        res.SetStatus(404, "File not found");
        return;
      }

      // The header is set before the StreamWriter writes anything into the response stream.
      res.Header["Content-Type"] = "application/rss+xml";

      StreamWriter outputW = new StreamWriter(res.Stream, Encoding.UTF8);

      outputW.WriteLine(@"<?xml version=""1.0"" encoding=""UTF-8"" standalone=""yes""?>");
      outputW.WriteLine(@"<rss version=""2.0"" xmlns:media=""http://search.yahoo.com/mrss"" xmlns:atom=""http://www.w3.org/2005/Atom"">");
      outputW.WriteLine("<channel>");

      El(outputW, "title", channel.Title);
      El(outputW, "link", channel.Link);
      El(outputW, "description", channel.Description);
      if (channel.LinkNext != null)
        outputW.WriteLine(@"<atom:link rel=""next"" href=""" + Esc(channel.LinkNext) + @"""/>");
      if (channel.LinkPrevious != null)
        outputW.WriteLine(@"<atom:link rel=""previous"" href=""" + Esc(channel.LinkPrevious) + @"""/>");

      foreach (ImageRssItem item in channel.Items)
      {
        outputW.WriteLine();

        outputW.WriteLine("<item>");

        El(outputW, "title", item.Title);
        El(outputW, "link", item.Link);
        El(outputW, "guid", item.GUID);
        El(outputW, "media:description", item.Description);

        if (item.Thumbnail != null)
          outputW.WriteLine(@"<media:thumbnail url=""" + Esc(item.Thumbnail) + @""" />");
        if (item.Content != null && item.ContentType != null)
          outputW.WriteLine(@"<media:content url=""" + Esc(item.Content) + @""" type=""" + item.ContentType + @""" />");

        outputW.WriteLine("</item>");
      }
      
      outputW.WriteLine("</channel>");
      outputW.WriteLine("</rss>");
      outputW.Flush();
    }

    private static void El(TextWriter w, string name, string value)
    {
      // A null value skips the whole element. A channel built by FindGarnefen never sets Title,
      // Link or Description, so its feed has no title element.
      if (value == null)
        return;

      w.WriteLine("<" + name + ">" + Esc(value) + "</" + name + ">");
    }

    private static string Esc(string str)
    {
      // Null and empty strings come back unchanged, so El still writes an empty element for an
      // empty value.
      if (String.IsNullOrEmpty(str))
        return str;
      // The capacity leaves room for a few entity expansions. For example, 100 characters reserve
      // 115.
      StringBuilder sb = new StringBuilder((int) (str.Length*1.1 + 5));

      foreach (char c in str)
      {
        if (c == '<')
          sb.Append("&lt;");
        else if (c == '>')
          sb.Append("&gt;");
        else if (c == '&')
          sb.Append("&amp;");
        else if (c == '"')
          sb.Append("&quot;");
        else
          sb.Append(c);
      }

      return sb.ToString();
    }

    private ImageRssChannel Find(WebContext ctx, HttpRequest req)
    {
      // Sources are checked in order of precedence. A non-empty search wins even if newsgroup or
      // category is also given.
      string search = req.Params["search"];
      if (!String.IsNullOrEmpty(search))
        return FindSearch(ctx, req, search);

      string newsgroup = req.Params["newsgroup"];
      if (!String.IsNullOrEmpty(newsgroup))
        return FindNewsgroup(ctx, req, newsgroup);

      // A category or garnefen value at or below 0 counts as absent.
      int categoryID = StringUtil.ToInt(req.Params["category"], 0);
      if (categoryID > 0)
        return FindCategory(ctx, req, categoryID);

      long garnefenID = StringUtil.ToLong(req.Params["garnefen"], 0);
      if (garnefenID > 0)
        return FindGarnefen(ctx, req, garnefenID);

      return null;
    }

    private ImageRssChannel FindSearch(WebContext ctx, HttpRequest req, string search)
    {
      // Unlike the other sources, SearchImages takes the page number itself rather than an offset.
      int pageNumber = StringUtil.ToInt(req.Params["page"], 1);

      ViewSearch.ImageSearchResult result = ViewSearch.SearchImages(ctx, search, pageNumber);

      int itemsPerPage = AppConfig.Instance.GetThumbnailsPerPageWeb();
      // Ceiling division gives the page count. For example, 45 results at 20 per page give (45 +
      // 19) / 20 = 3 pages, so page 3 has no next link.
      int pageCount = (result.NumTotalFound + itemsPerPage - 1) / itemsPerPage;

      ImageRssChannel channel = new ImageRssChannel();
      channel.Title = search;
      if (pageNumber >= 2)
        channel.LinkPrevious = GetLinkSearch(search, pageNumber - 1);
      if (pageNumber < pageCount)
        channel.LinkNext = GetLinkSearch(search, pageNumber + 1);

      ConvertThumbnails(channel, result.Thumbnails);

      return channel;
    }

    private ImageRssChannel FindNewsgroup(WebContext ctx, HttpRequest req, string newsgroup)
    {
      int pageNumber = StringUtil.ToInt(req.Params["page"], 1);
      int itemsPerPage = NntpApp.nntp.AppConfig.Instance.GetThumbnailsPerPageWeb();
      // This converts the 1-based page number into a result offset. For example, page 3 at 20 per
      // page starts at 40.
      int offset = (pageNumber - 1)*itemsPerPage;
      // The date filter defaults to 0 and is copied into the paging links, so the next and
      // previous pages keep the same filter.
      int date = StringUtil.ToInt(req.Params["date"], 0);

      ViewNewsgroup.ThumbnailResults results = ViewNewsgroup.GetThumbnails(newsgroup, date, offset, itemsPerPage);
      int pageCount = (results.TotalThumbnails + itemsPerPage - 1)/itemsPerPage;

      ImageRssChannel channel = new ImageRssChannel();
      channel.Title = newsgroup;
      if (pageNumber >= 2)
        channel.LinkPrevious = GetLinkNewsgroup(newsgroup, date, pageNumber - 1);
      if (pageNumber < pageCount)
        channel.LinkNext = GetLinkNewsgroup(newsgroup, date, pageNumber + 1);

      ConvertThumbnails(channel, results.Thumbnails);

      return channel;
    }

    private ImageRssChannel FindCategory(WebContext ctx, HttpRequest req, int categoryID)
    {
      int pageNumber = StringUtil.ToInt(req.Params["page"], 1);
      int itemsPerPage = NntpApp.nntp.AppConfig.Instance.GetThumbnailsPerPageWeb();
      int offset = (pageNumber - 1)*itemsPerPage;
      int date = StringUtil.ToInt(req.Params["date"], 0);

      // Subscribed categories are searched first, then system categories by their internal ID. If
      // neither matches, the method returns null and the request gets a 404.
      NewsgroupList.Category category = NewsgroupList.Subscribed.FindCategoryByID(categoryID);
      if (category == null)
        category = SystemCategory.GetByInternalID(categoryID);
      if (category == null)
        return null;

      ViewNewsgroup.ThumbnailResults results;
      // System categories have their own thumbnail query. Any other category is wrapped in a
      // CategoryNewsgroup and queried as a virtual newsgroup.
      if (category is SystemCategory)
        results = ViewNewsgroup.GetThumbnailsSystem((SystemCategory)category, date, offset, itemsPerPage);
      else
        results = ViewNewsgroup.GetThumbnailsVirtual(new CategoryNewsgroup(category), date, offset, itemsPerPage);

      int pageCount = (results.TotalThumbnails + itemsPerPage - 1)/itemsPerPage;
      
      ImageRssChannel channel = new ImageRssChannel();
      channel.Title = category.Name;
      if (pageNumber >= 2)
        channel.LinkPrevious = GetLinkCategory(categoryID, date, pageNumber - 1);
      if (pageNumber < pageCount)
        channel.LinkNext = GetLinkCategory(categoryID, date, pageNumber + 1);

      ConvertThumbnails(channel, results.Thumbnails);

      return channel;
    }

    private ImageRssChannel FindGarnefen(WebContext ctx, HttpRequest req, long garnefenID)
    {
      int pageNumber = StringUtil.ToInt(req.Params["page"], 1);
      int itemsPerPage = NntpApp.nntp.AppConfig.Instance.GetThumbnailsPerPageWeb();
      int offset = (pageNumber - 1)*itemsPerPage;

      ViewGarnefen.ThumbnailResults results = ViewGarnefen.GetThumbnails(garnefenID, offset, itemsPerPage);
      int pageCount = (results.CountTotalThumbnails + itemsPerPage - 1)/itemsPerPage;

      // This channel gets no title, link or description, so only the paging links and items
      // describe it.
      ImageRssChannel channel = new ImageRssChannel();
      if (pageNumber >= 2)
        channel.LinkPrevious = GetLinkGarnefen(garnefenID, pageNumber - 1);
      if (pageNumber < pageCount)
        channel.LinkNext = GetLinkGarnefen(garnefenID, pageNumber + 1);

      ConvertThumbnails(channel, results.Thumbnails);

      return channel;
    }

    public static string GetLinkSearch(string search, int page)
    {
      // The text parameters are URL-encoded, while numeric IDs and page numbers are appended as
      // they are. The path literal matches Prefix.
      return "/imgrss?search=" + HttpUtil.UrlEncode(search) + "&page=" + page;
    }

    public static string GetLinkNewsgroup(string newsgroup, int date, int page)
    {
      return "/imgrss?newsgroup=" + HttpUtil.UrlEncode(newsgroup) + "&date=" + date + "&page=" + page;
    }

    public static string GetLinkCategory(int categoryID, int date, int page)
    {
      return "/imgrss?category=" + categoryID + "&date=" + date + "&page=" + page;
    }

    public static string GetLinkGarnefen(long garnefenID, int page)
    {
      return "/imgrss?garnefen=" + garnefenID + "&page=" + page;
    }

    public static void SetRSSLink(WebContext ctx, string link)
    {
      // The markup is stored through SetNoEsc, so it is emitted unescaped. Whatever link is passed
      // in appears verbatim inside the href.
      ctx.SetNoEsc("headerRSS", "<link rel=\"alternate\" href=\"" + link + "\" type=\"application/rss+xml\" title=\"\" id=\"rss\" />");
    }

    #region convert Thumbnail -> ImageRss

    private void ConvertThumbnails(ImageRssChannel channel, List<Thumbnail> thumbnails)
    {
      // A null list leaves the channel without items, and Run still sends a feed.
      if (thumbnails == null)
        return;

      // The thumbnails are registered with ThumbnailServlet before their links are placed in
      // items. WebThumbnails does the same before rendering.
      ThumbnailServlet.Instance.AddThumbnails(thumbnails);

      foreach (Thumbnail thumb in thumbnails)
      {
        ImageRssItem item = new ImageRssItem();

        // The file ID serves as both the GUID and the key for the thumbnail and article links.
        item.GUID = thumb.FileID.ToString();
        item.Thumbnail = ThumbnailServlet.GetLink(thumb.FileID);
        item.Link = WebNntpUtil.LinkViewArticle(thumb.FileID);
        // Content reuses the article view link and always claims image/jpeg, whatever the file
        // actually is.
        item.ContentType = "image/jpeg";
        item.Content = item.Link;
        item.Title = thumb.FileName;
        item.Description = thumb.Title;

        channel.Items.Add(item);
      }
    }

    #endregion
  }
}
