/*
 * A composite element that prints its children in insertion order into the same context.
 */
using System.Collections.Generic;

namespace NntpApp.web
{
  public class TemplateElementList : WebElement
  {
    private List<WebElement> elements = new List<WebElement>();

    public TemplateElementList()
    {
    }

    public void Add(WebElement el)
    {
      // Null children are dropped here, so Print needs no null check.
      if (el != null)
        elements.Add(el);
    }

    public override void Print(WebContext ctx)
    {
      foreach (WebElement el in elements)
        el.Print(ctx);
    }
  }
}
