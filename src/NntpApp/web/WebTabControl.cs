/*
 * Renders tabs from the "tabcontrol" template, with the Begin section, one section per tab in the
 * order added, and then the End section. Before each tab is printed, its link and caption are put
 * into context variables for the template. Which of four sections is used depends on whether the
 * tab has a CSS class and whether it is selected.
 */
using NntpApp.util;
using System.Collections.Generic;

namespace NntpApp.web
{
    public class WebTabControl : WebElement
    {
        class Item
        {
            public string Class;
            public string Link;
            public string Caption;
            public bool Selected;
        }

        private List<Item> items = new List<Item>();

        public WebTabControl()
        {
        }

        public void Add(string link, string caption, bool isSelected)
        {
            // Adds a tab with no class, so the NoIcon sections are used for it.
            Add(null, link, caption, isSelected);
        }

        public void Add(string cls, string link, string caption, bool isSelected)
        {
            Item i = new Item();
            i.Class = cls;
            i.Link = link;
            i.Caption = caption;
            i.Selected = isSelected;
            items.Add(i);
        }

        public override void Print(WebContext ctx)
        {
            Template t = ctx.GetTemplate("tabcontrol");

            t.Get("Begin").Print(ctx);

            foreach (Item i in items)
            {
                ctx.Set("TabLink", i.Link);
                ctx.Set("TabCaption", i.Caption);

                // Only tabs with a class set TabClass. The NoIcon sections print without it being
                // set for that tab.
                if (i.Class != null)
                {
                    ctx.Set("TabClass", i.Class);
                    t.Get(i.Selected ? "ItemSelected" : "Item").Print(ctx);
                }
                else
                {
                    t.Get(i.Selected ? "ItemNoIconSelected" : "ItemNoIcon").Print(ctx);
                }
            }
            t.Get("End").Print(ctx);
        }
    }
}
