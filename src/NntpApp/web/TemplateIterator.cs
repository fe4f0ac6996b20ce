/*
 * A generic element that prints one child element per list item. It calls the setter delegate
 * before each print, so the child reads that item's variables from the context.
 */
using System.Collections.Generic;

namespace NntpApp.web
{
  public delegate void SetVarDlg<T>(T var);

  public class TemplateIterator<T> : WebElement
  {
    private IEnumerable<T> list;
    private SetVarDlg<T> setVar;
    private WebElement el;

    public TemplateIterator(IEnumerable<T> list, WebElement el, SetVarDlg<T> setVar)
    {
      this.list = list;
      this.setVar = setVar;
      this.el = el;
    }

    public override void Print(WebContext ctx)
    {
      // The list is enumerated again on every Print. The child sees whatever state setVar left for
      // the current item.
      foreach (T item in list)
      {
        setVar(item);
        el.Print(ctx);
      }
    }
  }
}
