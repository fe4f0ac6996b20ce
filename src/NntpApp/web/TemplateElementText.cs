/*
 * Leaf template elements: literal text, text escaped once at construction, a resource string
 * looked up on each print, and a named variable resolved from the context at print time.
 */
using System;
using NntpApp.util;

namespace NntpApp.web
{
  public class TemplateElementText : WebElement
  {
    private string text;

    public TemplateElementText(string text)
    {
      this.text = text;
    }

    public override void Print(WebContext ctx)
    {
      ctx.Write(text);
    }
  }

  public class TemplateElementTextEsc : TemplateElementText
  {
    /// <summary>
    /// Escaping happens once in the constructor, and the inherited Print writes the stored result.
    /// Null or empty input becomes null, which WebContext.Write skips.
    /// </summary>
    public TemplateElementTextEsc(string text)
      : base(Esc(text))
    {
    }

    private static string Esc(string str)
    {
      if (str == null || str.Length == 0)
        return null;
      return util.HttpUtil.Escape(str);
    }
  }

  public class TemplateElementResourceString : WebElement
  {
    private string section;
    private string name;

    public TemplateElementResourceString(string name)
    {
      // The name is split at the first dot. "Web.select_all" gives section "Web" and name
      // "select_all", while "a.b.c" gives "a" and "b.c". A name without a dot uses an empty
      // section.
      int pos = name.IndexOf('.');
      if (pos == -1)
      {
        this.name = name;
        this.section = "";
      }
      else
      {
        this.name = name.Substring(pos+1);
        this.section = name.Substring(0, pos);
      }
    }

    public override void Print(WebContext ctx)
    {
      ctx.Write(ctx.GetResource(section, name));
    }
  }

  public class TemplateElementVar : WebElement
  {
    private string name;

    public TemplateElementVar(string name)
    {
      this.name = name;
    }

    public override void Print(WebContext ctx)
    {
      // The lookup happens at print time, so loops that reset a variable between prints change
      // what is written. An unset name prints nothing.
      WebElement el = ctx.Get(name);
      if (el != null)
        el.Print(ctx);
    }
  }
}
