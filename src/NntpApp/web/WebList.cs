/*
 * Renders navigation list items, each as an li holding a link with a CSS class and an escaped
 * caption. Print writes only the li elements, so the caller supplies the surrounding list tags.
 * The two static factories build a list from categories or newsgroups and mark the entry that
 * equals the selected one by ==.
 */
using NntpApp.util;
using NntpApp.nntp;
using System.Collections.Generic;

namespace NntpApp.web
{
    public class WebList : WebElement
    {
        class Item
        {
            public string Class;
            public string Caption;
            public string Link;
            public bool Selected;
        }

        private List<Item> items = new List<Item>();

        public WebList()
        {
        }

        public void Add(string cls, string caption, string link, bool selected)
        {
            Item i = new Item();
            i.Class = cls;
            i.Caption = caption;
            i.Link = link;
            i.Selected = selected;
            items.Add(i);
        }

        public override void Print(WebContext ctx)
        {
            foreach (Item i in items)
            {
                if (i.Selected)
                    ctx.Write("<li class=\"current\">"); 
                else
                    ctx.Write("<li>");

                // The link and caption are escaped, but the class is inserted as given.
                ctx.Write(string.Format(
                        "<a href=\"{0}\" class=\"{1}\"><span class=\"li_padding\">{2}</span></a>\r\n", 
                        HttpUtil.Escape(i.Link), i.Class, HttpUtil.Escape(i.Caption)));
            }
        }

        public static WebList FromCategoryList(List<NewsgroupList.Category> list, NewsgroupList.Category selected, string linkPrefix)
        {
            WebList w = new WebList();
            
            foreach (NewsgroupList.Category cat in list)
            {
                // The link is the prefix with the category ID appended. Every category gets the
                // "folder" class.
                w.Add("folder", cat.Name, linkPrefix + cat.ID, cat == selected);
            }

            return w;
        }

        public static WebList FromNewsgroupList(List<Newsgroup> list, Newsgroup selected, string linkPrefix)
        {
            WebList w = new WebList();

            foreach(Newsgroup ng in list)
            {
                // The class comes from WebNntpUtil for each newsgroup, and the link appends the
                // newsgroup name to the prefix without escaping.
                w.Add(WebNntpUtil.GetNewsgroupClass(ng), 
                    ng.Name,
                    linkPrefix + ng.Name,
                    ng == selected);
            }

            return w;
        }
    }
}
