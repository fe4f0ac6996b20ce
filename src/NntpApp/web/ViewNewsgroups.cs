/*
 * Renders the newsgroups browsing page from a path of the form "/newsgroups/{categoryID}/{name}".
 * Init parses the path into a category, a newsgroup wrapping that category and an optional single
 * newsgroup. Print then builds the title, toolbar, category list, the category's newsgroup list
 * and the main view from these fields. A user category is looked up first, then a system category
 * with the same numeric ID. When a "web" parameter is present, an embedded browser page replaces
 * the newsgroup view.
 */
using System;
using System.Collections.Generic;
using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.util;

namespace NntpApp.web
{

	/**
	 * Implements the page with the list of newsgroups.
	 */
	public class ViewNewsgroups : WebPage
{
    /// <summary>
    /// Category from the first path segment: a user category or a SystemCategory.
    /// </summary>
    private NewsgroupList.Category Category;

    /// <summary>
    /// Newsgroup wrapping Category, shown when the path names no single group.
    /// </summary>
    private Newsgroup NewsgroupCategory;

    /// <summary>
    /// Group named by the second path segment, or null.
    /// </summary>
    private Newsgroup Newsgroup;

    /// <summary>
    /// Kept in a field so ViewBrowser can read the browser sub-template.
    /// </summary>
    private Template template;

    public ViewNewsgroups()
{
    SelectedTab = SelectedTabEnum.Newsgroups;
    UsingColumnLayout = true;
    ShowProgressInTitle = true;
}

/**
 * The main print method.
 */
public override void Print(WebContext ctx)
{
    // Init resets all three fields, so nothing from an earlier request carries over; the title,
    // toolbar and lists all depend on its result.
    Init(ctx);
    template = ctx.GetTemplate("newsgroups");
    Title = GetTitle(ctx);

    InitToolbar(ctx);
    ctx.Set("categories", GetListCategories(ctx));

    InitListNewsgroups(ctx, template);

    string web = ctx.GetParam("web");
    if (web != null)
    {
        ViewBrowser(ctx, web);
    }
    else
    {
        ctx.Set("newsgroupView", GetNewsgroupView(ctx));
    }

    Add(template.Get("Main"));

    base.Print(ctx);
}

/////////////////////////////////
// -- helper methods ---
/////////////////////////////////

private Newsgroup GetNewsgroup(WebContext ctx)
{
    return null;
}

/**
 * Returns the view for the newsgroup/category at hand.
 */
private WebElement GetNewsgroupView(WebContext ctx)
{
    // CASE: a concrete newsgroup is given
    if (Newsgroup != null)
    {
        // A single named group takes precedence over the category wrapper; both variants get an
        // RSS link.
        ViewNewsgroup r = new ViewNewsgroup(Newsgroup);
        r.InitRSSLink(ctx);
        return r;
    }

    // CASE: only a newsgroup category is given
    if (NewsgroupCategory != null)
    {
        ViewNewsgroup r = new ViewNewsgroup(NewsgroupCategory);
        r.InitRSSLink(ctx);
        return r;
    }

    // -- no newsgroup or category given -> display a general info
    InitContentBox(ctx);
    return new ViewInfo();
}

/**
 * Computes the page title.
 */
private String GetTitle(WebContext ctx)
{
    // Title precedence: the group name, then the category name, then the generic tab label.
    if (Newsgroup != null)
    {
        return Newsgroup.Name;
    }

    if (Category != null)
    {
        return Category.Name;
    }

    return ctx.GetResource("Application", "tab_newsgroups");
}

/**
 * Returns the newsgroup category list.
 */
private WebElement GetListCategories(WebContext ctx)
{
    List<NewsgroupList.Category> l = new List<NewsgroupList.Category>();

    l.AddRange(NewsgroupList.Subscribed.CategoriesFiltered);

    return WebList.FromCategoryList(l, Category, "/newsgroups/");
}

/**
 * Adds the list with the assigned Usenet groups if a category is given.
 */
private void InitListNewsgroups(WebContext ctx, Template tpl)
{
    if (Category == null)
    {
        return;
    }

    List<Newsgroup> newsgroups;
    // System categories take their groups from a preset across all known groups; user categories
    // take them from the subscriptions.
    if (Category is SystemCategory)
    {
        newsgroups = NewsgroupList.AllGroups.GetNewsgroupsForPresetCategory(((SystemCategory)Category).PresetCategory);
    }
    else
    {
        newsgroups = NewsgroupList.Subscribed.GetNewsgroupsForCategory(Category);
    }

    if (newsgroups.Count == 0)
    {
        return;
    }

    // Sorted by size on a copy, so the list returned by the lookup is not reordered.
    newsgroups = new List<Newsgroup>(newsgroups);
    newsgroups.Sort(new Newsgroup.SortSize());

    // Only system categories are cut to the first 50 groups by size; user category lists are shown
    // in full.
    const int Limit = 50;
    if ((Category is SystemCategory) && newsgroups.Count > Limit)
    {
        newsgroups = newsgroups.GetRange(0, Limit);
    }

    // List links are built under this category prefix, and the current Newsgroup is passed along
    // to mark the selection.
    string path = "/newsgroups/" + Category.ID + "/";
    ctx.Set("newsgroups", WebList.FromNewsgroupList(newsgroups, Newsgroup, path));
    ctx.Set("newsgroupList", tpl.Get("NewsgroupList"));
}

/**
 * Initializes the request parameters from the path.
 */
private void Init(WebContext ctx)
{
    Category = null;
    NewsgroupCategory = null;
    Newsgroup = null;

    string script = ctx.Request.Path;
    if (script.StartsWith("/newsgroups/"))
    {
        script = script.Substring("/newsgroups/".Length);
    }

    // Example: "/newsgroups/5/alt.test" becomes "5/alt.test" and then ["5", "alt.test"]. The limit
    // of 2 keeps any further slashes inside the group field.
    string[] fields = script.Split(new char[] { '/' }, 2);
    if (fields.Length == 0)
    {
        return;
    }
    // A non-numeric first segment becomes -1.
    int categoryID = StringUtil.ToInt(fields[0], -1);

    Category = NewsgroupList.Subscribed.FindCategoryByID(categoryID);
    if (Category == null)
    {
        Category = SystemCategory.GetByInternalID(categoryID);
    }
    if (Category == null)
    {
        return;
    }

    // The wrapper is created even when a single group is also named, so GetNewsgroupView can fall
    // back to it.
    NewsgroupCategory = new CategoryNewsgroup(Category);

    if (fields.Length == 1)
    {
        return;
    }

    // A trailing slash leaves an empty second field, which FindNewsgroup turns into null.
    Newsgroup = FindNewsgroup(fields[1]);
}

/**
 * Returns a newsgroup by name. It must be a subscribed or non-subscribed newsgroup, system categories are not allowed.
 */
private Newsgroup FindNewsgroup(string newsgroup)
{
    // Subscribed groups are checked before the full group list.
    if (StringUtil.IsEmpty(newsgroup))
    {
        return null;
    }

    Newsgroup ng = NewsgroupList.Subscribed.Find(newsgroup);
    if (ng != null)
    {
        return ng;
    }

    ng = NewsgroupList.AllGroups.Find(newsgroup);
    if (ng != null)
    {
        return ng;
    }

    return null;
}

private void InitToolbar(WebContext ctx)
{
    // The manager link carries the same category ID, so the manager opens on this category.
    Toolbar.Add("toolbar-newsgroupsverwalten", ctx.GetResource("", "manage_newsgroups"), "/newsgroup_manager" + (Category == null ? "" : "/" + Category.ID));
}

private void ViewBrowser(WebContext ctx, string page)
{
    string url = null;

    // "memberarea" gets website authentication parameters appended to its fixed address, and
    // "help" uses a fixed address. Any other value leaves the link null but still shows the
    // browser template.
    if (page == "memberarea")
    {
        url = AppConfig.Instance.AppendWebsiteAuthParameters("http://www.zalrador.de/index.cfm?dl=memberarea");
    }
    else if (page == "help")
    {
        url = "http://www.zalrador.de/index.cfm?dl=sf&bClient=1";
    }

    ctx.Set("link", url);
    ctx.Set("newsgroupView", template.Get("Browser"));
}
}
}
