/*
 * An element that writes the context's Params string, which is empty unless a caller assigns it.
 */
namespace NntpApp.web
{
  public class TemplateElementParams : WebElement
  {
    public TemplateElementParams()
    {
    }
    public override void Print(WebContext ctx)
    {
      ctx.Write(ctx.Params);
    }
  }
}
