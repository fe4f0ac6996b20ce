/*
 * Holds the named sections of one template for one theme, and resolves lookups so that a
 * theme-specific section wins over a generic one.
 */
using System.Collections.Generic;
using NntpApp.util;
using NntpApp.nntp;
using NntpApp.util.httpd;

namespace NntpApp.web
{
  public class Template
  {
    private string themeName;
    private Dictionary<string, WebElement> sections = new Dictionary<string, WebElement>();

    public Template(string themeName)
    {
      this.themeName = themeName;
    }

    /// <summary>
    /// With theme "Mac", Get("Item") tries "Item.Mac", then "Item". If neither exists it returns a
    /// TemplateElementEmpty, so callers can print the result without a null check.
    /// </summary>
    public WebElement Get(string name)
    {
      string name2 = name + "." + themeName;

      if (sections.ContainsKey(name2))
        return sections[name2];
      else if (sections.ContainsKey(name))
        return sections[name];
      else
        return new TemplateElementEmpty();
    }

    public void Include(WebContext ctx, string name)
    {
      Get(name).Print(ctx);
    }

    public void Add(string name, WebElement el)
    {
      // Adding an existing name replaces the earlier section.
      sections[name] = el;
    }
  }
}
