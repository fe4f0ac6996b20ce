/*
 * Renders the files tab: selects that tab, takes the page title from the resource strings and adds
 * the files template's Main section.
 */
namespace NntpApp.web
{
    public class ViewFiles: WebPage
    {
        public ViewFiles()
        {
            SelectedTab = SelectedTabEnum.Files;
        }

        public override void Print(WebContext ctx)
        {
            Template template = ctx.GetTemplate("files");

            Title = ctx.GetResource("Application", "tab_files");

            Add(template.Get("Main"));

            base.Print(ctx);
        }
    }

}
