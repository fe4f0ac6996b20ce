/*
 * Serves the page for editing the user's newsgroup categories. The request path picks a category,
 * and an optional "cmd" parameter creates, deletes or saves one. The page then renders the
 * category list, a toolbar and, when a category is selected, a filterable table of newsgroups with
 * check marks for those assigned to it. Print must call Init first, because every command and
 * renderer reads the Category field that Init sets. Creating and deleting end the request by
 * throwing a redirect. Saving rebuilds the list the user saw from "lastFilter" and "lastSearch",
 * so only rows shown in that view change the category's assignments.
 */
using System;
using System.Collections.Generic;
using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.util;

namespace NntpApp.web
{
    /**
     * Implements the newsgroups manager.
     */
    public class ViewNewsgroupManager : WebPage
    {
        public ViewNewsgroupManager()
        {
            SelectedTab = SelectedTabEnum.Newsgroups;
            UsingColumnLayout = true;
        }

        /// <summary>
        /// Link back to the newsgroups page for the current category, either "/newsgroups" or
        /// "/newsgroups/{ID}". Print sets it, and InitToolbar reuses it.
        /// </summary>
        private string linkBack;

        /// <summary>
        /// Upper bound on rows in the newsgroup table; FilterNewsgroups keeps only the first this
        /// many after sorting.
        /// </summary>
        private const int MaxCountNewsgroups = 1000;

        /// <summary>
        /// Category taken from the last path segment by Init. It is null when the path names no
        /// matching ID; then the delete button is disabled and no table is shown.
        /// </summary>
        private NewsgroupList.Category Category = null;

        /**
         * The main print method.
         */
        public override void Print(WebContext ctx)
        {
            // Init must come first: linkBack, the commands and the rendering below all read
            // Category.
            Init(ctx);
            InitContentBox(ctx);

            // For a category with ID 7 this yields "/newsgroups/7".
            linkBack = "/newsgroups" + (Category == null ? "" : "/" + Category.ID);
            ctx.Set("linkBack", linkBack);
            string searchFilter = ctx.GetParam("search");
            string categoryName = ctx.GetParam("categoryName");

            string cmd = ctx.GetParam("cmd");
            // Cancel drops the submitted search text and category name, so the form falls back to
            // the stored name and an empty search box.
            if (cmd == "cancel")
            {
                searchFilter = null;
                categoryName = null;
            }
            else if (cmd == "new_category")
            {
                // Creating a category throws a redirect, so the rendering below does not run for
                // this command.
                CmdNewCategory(ctx);
            }
            else if (cmd == "delete_category")
            {
                // Deleting redirects when a category is selected; otherwise it returns and the
                // page renders as usual.
                CmdDeleteCategory(ctx);
            }
            else if (cmd == "save")
            {
                // Saving returns normally, so the page is rendered afterwards with the updated
                // assignments.
                CmdSave(ctx);
            }

            Template template = ctx.GetTemplate("newsgroup_manager");
            Title = ctx.GetResource("", "manage_newsgroups");
            Add(template.Get("Main"));

            ctx.Set("categories", GetCategories(ctx));
            InitToolbar(ctx);

            if (Category != null)
            {
                ctx.Set("viewNewsgroup", template.Get("ViewNewsgroup"));
                ctx.Set("buttonDelete", template.Get("ButtonDelete"));
                // The current filter and search are echoed back as lastFilter and lastSearch so
                // that a later save can rebuild exactly this view.
                ctx.Set("lastFilter", ctx.GetParam("filter"));
                ctx.Set("lastSearch", ctx.GetParam("search"));

                // A submitted name takes precedence over the stored one, so an edited but unsaved
                // name survives a re-render such as a new search.
                ctx.Set("categoryName", categoryName == null ? Category.Name : categoryName);
                ctx.Set("search", searchFilter);
                ctx.Set("filters", GetFilterCombo(ctx));
                ctx.Set("newsgroups", GetNewsgroups(ctx));
            }
            else
            {
                // Without a selected category there is nothing to delete, so the disabled button
                // variant is shown.
                ctx.Set("buttonDelete", template.Get("ButtonDeleteDisabled"));
            }

            base.Print(ctx);
        }

        /**
         * Returns the category list.
         */
        private WebElement GetCategories(WebContext ctx)
        {
            return WebList.FromCategoryList(NewsgroupList.Subscribed.CategoriesFiltered, Category, "/newsgroup_manager/");
        }

        /**
         * Returns the table with the assigned newsgroups.
         */
        private WebElement GetNewsgroups(WebContext ctx)
        {
            List<Newsgroup> newsgroups = FilterNewsgroups(ctx, "filter", "search");
            WebTableSubscribeNewsgroups tableNewsgroups = new WebTableSubscribeNewsgroups(newsgroups);

            // The category's assigned names go into a set, so the per-row selection callback is a
            // lookup rather than a list scan.
            NntpApp.util.Set<string> newsgroupsSet = new NntpApp.util.Set<string>(Category.Newsgroups);
            tableNewsgroups.IsSelected = delegate (Newsgroup ng)
            {
                return newsgroupsSet.Contains(ng.Name);
            };

            return tableNewsgroups;
        }

        /**
         * Returns the assigned newsgroups, matching the filter criteria.
         */
        private List<Newsgroup> FilterNewsgroups(WebContext ctx, string paramFilter, string paramSearch)
        {

            // A missing or out-of-range filter index falls back to the assigned-category filter,
            // the same type as entry 0 of GetFilters.
            NewsgroupFilter filter = GetFilter(ctx, paramFilter);
            if (filter == null)
            {
                filter = new NewsgroupFilterAssignedCategory();
            }

            List<Newsgroup> newsgroups;
            // The assigned-category case is answered from the category's own list instead of
            // testing every known group; it is copied into a new list so the sorting and trimming
            // below work on a separate list.
            if (filter is NewsgroupFilterAssignedCategory)
            {
                // optimized for fast display
                newsgroups = new List<Newsgroup>(NewsgroupList.Subscribed.GetNewsgroupsForCategory(Category));
            }
            else
            {
                newsgroups = new List<Newsgroup>();

                // Other filters scan every known group and keep those the filter accepts, passing
                // false as the second argument.
                foreach (Newsgroup newsgroup in NewsgroupList.AllGroups)
                {
                    if (filter.Filter(newsgroup, false))
                    {
                        newsgroups.Add(newsgroup);
                    }
                }
            }

            string search = ctx.GetParam(paramSearch);
            if (StringUtil.IsNotEmpty(search))
            {
                // The search text is lowercased before parsing, and only groups whose name it
                // matches are kept.
                StringSearch stringSearch = StringSearch.Parse(search.ToLower());
                List<Newsgroup> tmp = new List<Newsgroup>();

                foreach (Newsgroup ng in newsgroups)
                {
                    if (stringSearch.Search(ng.Name))
                    {
                        tmp.Add(ng);
                    }
                }

                newsgroups = tmp;
            }

            // sorting
            newsgroups.Sort(new Newsgroup.SortActivity());

            // clipping
            if (newsgroups.Count > MaxCountNewsgroups)
            {
                // With 1500 matches, only the first 1000 in activity order are returned.
                newsgroups = new List<Newsgroup>(newsgroups.GetRange(0, MaxCountNewsgroups));
            }

            return newsgroups;
        }

        /**
         * Returns the toolbar.
         */
        private void InitToolbar(WebContext ctx)
        {
            // Uses linkBack, so Print must set it before calling this.
            Toolbar.Add("toolbar-newsgroups", ctx.GetResource("Toolbar", "bNewsgroups"), linkBack);
        }

        /**
         * Initializes the request parameters from the path.
         */
        private void Init(WebContext ctx)
        {
            Category = FindCategory(ctx);
        }

        /**
         * Returns the category given by the path.
         */
        private NewsgroupList.Category FindCategory(WebContext ctx)
        {
            string script = ctx.Request.Path;

            int pos = script.LastIndexOf('/');
            if (pos == -1)
            {
                return null;
            }
            // The text after the last slash is parsed as the category ID, and non-numeric text
            // becomes -1. For "/newsgroup_manager/12" the lookup uses 12; for "/newsgroup_manager"
            // the tail "newsgroup_manager" gives -1.
            return NewsgroupList.Subscribed.FindCategoryByID(StringUtil.ToInt(script.Substring(pos + 1), -1));
        }

        // --- filters ---

        /**
         * Returns the filter selector.
         */
        private WebComboBox GetFilterCombo(WebContext ctx)
        {
            // Entry IDs are the list indexes "0", "1", "2", matching the integer GetFilter later
            // reads from the same parameter.
            WebComboBox r = new WebComboBox("filter");
            r.SelectedID = ctx.GetParam("filter");

            List<NewsgroupFilter> filters = GetFilters(ctx);
            for (int i = 0; i < filters.Count; i++)
            {
                r.AddEntry(i.ToString(), filters[i].ToString());
            }

            return r;
        }

        /**
         * Returns the filter currently selected. The index is given by the HTTP parameter "filter".
         */
        private NewsgroupFilter GetFilter(WebContext ctx, string paramName)
        {
            // A missing or non-numeric parameter gives -1, which fails the range check and yields
            // null.
            int index = ctx.GetParamInt(paramName, -1);

            List<NewsgroupFilter> filters = GetFilters(ctx);
            if (index >= 0 && index < filters.Count)
            {
                return filters[index];
            }
            return null;
        }

        /**
         * Returns filters to list.
         */
        private List<NewsgroupFilter> GetFilters(WebContext ctx)
        {
            // The order matters: the combo box and GetFilter address filters by index, and index 0
            // matches the default that FilterNewsgroups uses.
            List<NewsgroupFilter> r = new List<NewsgroupFilter>();
            r.Add(new NewsgroupFilterAssignedCategory());
            r.Add(new NewsgroupFilterAllGroups());
            r.Add(new NewsgroupFilterAllBinary());

            return r;
        }

        // -- commands --

        /**
         * Adds a new (empty) newsgroup category.
         */
        private void CmdNewCategory(WebContext ctx)
        {
            // The new category gets a localized default name and is saved at once. The redirect
            // uses the ID read after AddCategory.
            NewsgroupList.Category category = new NewsgroupList.Category();
            category.Name = ctx.GetResource("Manage Categories", "name_new_category");
            NewsgroupList.Subscribed.AddCategory(category);
            NewsgroupList.Subscribed.Save();

            throw new WebRedirect("/newsgroup_manager/" + category.ID);
        }

        /**
         * Deletes the newsgroup category.
         */
        private void CmdDeleteCategory(WebContext ctx)
        {
            // Without a selected category the command does nothing and the page renders normally.
            if (Category == null)
            {
                return;
            }

            NewsgroupList.Subscribed.RemoveCategory(Category);
            NewsgroupList.Subscribed.Save();
            throw new WebRedirect("/newsgroup_manager");
        }

        /**
         * Saves the name of the selected category and the checked newsgroups.
         */
        private void CmdSave(WebContext ctx)
        {
            if (Category == null)
            {
                return;
            }

            string categoryName = ctx.GetParam("categoryName");
            // An empty name is ignored, so saving never blanks a category's name.
            if (StringUtil.IsNotEmpty(categoryName))
            {
                Category.Name = categoryName;
            }

            // Rebuild the rows shown before submitting, from lastFilter and lastSearch rather than
            // the current filter. Check boxes exist only for those rows, so assignments outside
            // that view stay untouched.
            List<Newsgroup> newsgroups = FilterNewsgroups(ctx, "lastFilter", "lastSearch");

            NntpApp.util.Set<string> viewedSet = new NntpApp.util.Set<string>();
            foreach (Newsgroup ng in newsgroups)
            {
                viewedSet.Add(ng.Name);
            }

            // selection from table from previous view
            NntpApp.util.Set<string> selectedInPreviousView = new NntpApp.util.Set<string>();
            // Assigned groups that were visible in the previous view; only these can be unassigned
            // by this save.
            foreach (string ng in Category.Newsgroups)
            {
                if (viewedSet.Contains(ng))
                {
                    selectedInPreviousView.Add(ng);
                }
            }

            // selection from new view
            string[] selectedArr = ctx.GetParamList("ID");
            // Example: the view showed a, b and c, with a assigned, and the user checks only b.
            // Then b is added, a is removed, c stays unassigned, and assigned groups outside the
            // view are kept.
            NntpApp.util.Set<string> selected = new NntpApp.util.Set<string>(selectedArr);

            // activating new ones
            foreach (string ng in selectedArr)
            {
                if (!selectedInPreviousView.Contains(ng))
                {
                    // newly selected

                    Newsgroup newsgroup = NewsgroupList.AllGroups.Find(ng);
                    // Checked names not found among all groups are skipped. A found group is
                    // subscribed as well as added to the category.
                    if (newsgroup != null)
                    {
                        NewsgroupList.Subscribed.Add(newsgroup);
                        Category.Newsgroups.Add(ng);
                    }
                }
            }

            // removing old ones
            foreach (string ng in selectedInPreviousView)
            {
                // A group checked before but absent from the submitted IDs was unchecked by the
                // user.
                if (!selected.Contains(ng))
                {
                    // previously selected, now unselected
                    Category.Newsgroups.Remove(ng);
                }
            }

            // One save after both passes persists the renaming and the assignment changes
            // together.
            NewsgroupList.Subscribed.Save();
        }
    }
}
