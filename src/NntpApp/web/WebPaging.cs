/*
 * Renders a pager from sections of the "paging" template. It can show previous and next links,
 * shows a window of up to five items on each side of the selected item, and shows the first and
 * last items with a "Skipped" section when they fall outside that window. An item links to its own
 * Link if it has one. Otherwise its link is built from the request parameters plus param=value.
 * Print sets itemSelected, itemNormal and selectedIdx, which PrintItem reads, so PrintItem only
 * works while Print is running.
 */
using System;
using NntpApp.util;
using System.Collections.Generic;

namespace NntpApp.web
{
    public class WebPaging : WebElement
    {
        private string param;
        private WebElement itemSelected;
        private WebElement itemNormal;
        /// <summary>
        /// Index of the selected item in items. It is set at the start of each Print.
        /// </summary>
        private int selectedIdx;

        public bool ShowPreviousNextLinks = true;
        public bool NoBox = false;

        class Item
        {
            public string Caption;
            public string Value;
            public string Link;
        }
        private List<Item> items = new List<Item>();
        private string selectedItem = null;

        public WebPaging(string param)
        {
            this.param = param;
        }

        /// <summary>
        /// Compared with item values. If no item has this value, or it is null, the first item
        /// counts as selected.
        /// </summary>
        public string SelectedItem
        {
            set { selectedItem = value; }
            get { return selectedItem; }
        }

        public void Add(string caption, string value)
        {
            Add(caption, value, null);
        }
        public void Add(string caption, string value, string link)
        {
            Item i = new Item();
            i.Caption = caption;
            i.Value = value;
            i.Link = link;
            items.Add(i);
        }
        public void Add(int value)
        {
            Add(value.ToString(), value.ToString());
        }
        /// <summary>
        /// Adds pages 1 to pages, with the number as both caption and value. Zero or a negative
        /// count adds nothing.
        /// </summary>
        public void AddNumPages(int pages)
        {
            for (int i = 1; i <= pages; i++)
                Add(i);
        }

        public override void Print(WebContext ctx)
        {
            // An empty pager writes nothing, not even the box.
            if (items.Count == 0)
                return;

            Template t = ctx.GetTemplate("paging");
            if (!NoBox)
                t.Include(ctx, "Begin");
            else
                t.Include(ctx, "BeginNoBox");

            // The item templates are kept in fields so PrintItem can reach them without the
            // template object.
            itemSelected = t.Get("ItemSelected");
            itemNormal = t.Get("Item");

            // find selected
            selectedIdx = 0;

            if (selectedItem != null)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i].Value == selectedItem)
                    {
                        selectedIdx = i;
                        break;
                    }
                }
            }

            // previous
            if (ShowPreviousNextLinks)
            {
                if (selectedIdx > 0)
                {
                    Item prev = items[selectedIdx - 1];
                    ctx.Set("link", GetLink(ctx, prev));
                    t.Include(ctx, "Previous");
                }
                else
                {
                    t.Include(ctx, "NoPrevious");
                }
            }

            if (ShowPreviousNextLinks)
            {
                // next
                if (selectedIdx + 1 < items.Count)
                {
                    Item next = items[selectedIdx + 1];
                    ctx.Set("link", GetLink(ctx, next));
                    t.Include(ctx, "Next");
                }
                else
                {
                    t.Include(ctx, "NoNext");
                }
            }


            // With 20 items and index 10 selected, the window runs from 5 to 15. Item 0 and
            // "Skipped" come before it, and "Skipped" and item 19 come after it. With index 0
            // selected, the window runs from 0 to 5, and only the trailing block is written.
            int from = Math.Max(selectedIdx - 5, 0);
            int to = Math.Min(selectedIdx + 5 + 1, items.Count);

            if (from > 0 && items.Count >= 1)
            {
                PrintItem(ctx, 0);
                t.Include(ctx, "Skipped");
            }
            for (int i = from; i < to; i++)
            {
                PrintItem(ctx, i);
            }
            if (to < items.Count && items.Count >= 1)
            {
                t.Include(ctx, "Skipped");
                PrintItem(ctx, items.Count - 1);
            }

            if (!NoBox)
                t.Include(ctx, "End");
            else
                t.Include(ctx, "EndNoBox");
        }
        private string GetLink(WebContext ctx, Item item)
        {
            if (item.Link != null)
                return item.Link;

            // The value is escaped and appended with '&' to the parameters already in the context.
            return ctx.Params + "&" + param + "=" + HttpUtil.Escape(item.Value);
        }
        private void PrintItem(WebContext ctx, int idx)
        {
            Item item = items[idx];
            // The context variables "link" and "caption" are overwritten for each item before its
            // template prints.
            ctx.Set("link", GetLink(ctx, item));
            ctx.Set("caption", item.Caption);

            if (idx == selectedIdx)
                itemSelected.Print(ctx);
            else
                itemNormal.Print(ctx);
        }
    }
}
