/*
 * An element whose Print writes nothing. Template.Get returns it when no section matches.
 */
namespace NntpApp.web
{
  public class TemplateElementEmpty : WebElement
  {
    public TemplateElementEmpty()
    {
    }

    public override void Print(WebContext ctx)
    {
    }
  }
}
