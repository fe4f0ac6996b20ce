/*
 * Renders a thumbnail gallery through the themed thumbnails template. It prints the Begin section,
 * then the Item section once per thumbnail with that thumbnail's variables set on the context,
 * then the End section.
 */
using System;
using System.Collections.Generic;
using NntpApp.util.httpd;
using NntpApp.util;
using NntpApp.nntp;
using NntpApp.nntp.thumbnail;

namespace NntpApp.web
{
  class WebThumbnails : WebElement
  {
    private List<Thumbnail> thumbs;

    public WebThumbnails(List<Thumbnail> thumbs)
    {
      // The list is copied before sorting by file name, so the caller's list keeps its order.
      this.thumbs = new List<Thumbnail>(thumbs);
      this.thumbs.Sort(new Thumbnail.SortFileName());
    }

    public override void Print(WebContext ctx)
    {
      Template template = ctx.GetTemplate("thumbnails");
      
      // header
      template.Include(ctx, "Begin");

      // The thumbnails are registered with ThumbnailServlet before their links are output, as
      // ImageRssServlet also does.
      ThumbnailServlet.Instance.AddThumbnails(thumbs);

      WebElement item = template.Get("Item");
      foreach (Thumbnail thumb in thumbs)
      {
        // These variables are overwritten on each pass, and the Item element, looked up once,
        // reads the current values. Only thumbFilename and the link values go through escaping.
        ctx.Set("thumbID", thumb.FileID);
        ctx.Set("thumbLink", ThumbnailServlet.GetLink(thumb.FileID));
        ctx.Set("thumbLinkView", WebNntpUtil.LinkViewArticle(thumb.FileID));
        ctx.Set("thumbWidth", thumb.ThumbWidth);
        ctx.Set("thumbHeight", thumb.ThumbHeight);
        ctx.Set("thumbOrigWidth", thumb.OrigWidth);
        ctx.Set("thumbOrigHeight", thumb.OrigHeight);
        ctx.Set("thumbFilename", thumb.FileName);

        item.Print(ctx);
      }

      template.Include(ctx, "End");
    }
  }
}
