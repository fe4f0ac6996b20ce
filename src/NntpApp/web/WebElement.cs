/*
 * The base for every renderable piece. Print appends to the WebContext instead of returning text.
 */
namespace NntpApp.web
{
  public abstract class WebElement
  {
    protected WebElement()
    {
    }

    public abstract void Print(WebContext ctx);
  }
}
