/*
 * A toolbar element that collects class, text and link entries and renders them through the themed
 * toolbar template. With no entries it prints the Empty section instead. WebToolbarArticles
 * pre-fills select-all, select-range and download entries for article lists.
 */
using System.Collections.Generic;
using NntpApp.nntp;
using NntpApp.util;

namespace NntpApp.web
{
  public class WebToolbar : WebElement
  {
    private class Item
    {
      public string Class;
      public string Text;
      public string Link;
    }

    private List<Item> items = new List<Item>();

    public WebToolbar()
    {
    }

    public void Add(string cls, string text, string link)
    {
      Item item = new Item();
      item.Class = cls;
      item.Text = text;
      item.Link = link;
      items.Add(item);
    }

    public void AddCmd(string cls, string text, string cmd)
    {
      // The command is wrapped in a javascript link. "article.download" becomes
      // "javascript:doCmd('article.download')".
      Add(cls, text, "javascript:doCmd('" + cmd + "')");
    }

    public override void Print(WebContext ctx)
    {
      Template template = ctx.GetTemplate("toolbar");
      if (items.Count == 0)
        template.Include(ctx, "Empty");
      else
      {
        // header
        template.Include(ctx, "Begin");

        // items
        foreach (Item item in items)
        {
          // The values go through the escaping Set, so the link, caption and class are
          // HTML-escaped. Each item overwrites the previous item's values before the Item section
          // is printed.
          ctx.Set("toolbar_link", item.Link);
          ctx.Set("toolbar_caption", item.Text);
          ctx.Set("toolbar_class", item.Class);
          template.Include(ctx, "Item");
        }

        // end
        template.Include(ctx, "End");
      }
    }
  }

  public class WebToolbarArticles : WebToolbar
  {
    public WebToolbarArticles(WebContext ctx)
    {
      Add("toolbar-checkall", ctx.GetResource("Web", "select_all"), "javascript:checkAll(f.ID)");
      Add("toolbar-checkrange", ctx.GetResource("Web", "select_range"), "javascript:checkRange(f.ID)");
      AddCmd("toolbar-download", ctx.GetResource("Article Toolbar", "bDownload"), "article.download");
    }
  }
}
