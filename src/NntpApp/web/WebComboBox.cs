/*
 * Renders an HTML select whose options appear in the order they were added. FindSelected copies
 * the submitted value of the request parameter that has the same name as the select into
 * SelectedID, and Print marks the matching option as selected. SelectedID must be set, either
 * through FindSelected or directly, before Print.
 */
using NntpApp.util;
using NntpApp.nntp;
using System.Collections.Generic;

namespace NntpApp.web
{
    public class WebComboBox : WebElement
    {
        private string name;
        private List<Entry> entries = new List<Entry>();
        public string SelectedID = null;

        public WebComboBox(string name)
        {
            this.name = name;
        }

        public void FindSelected(WebContext ctx)
        {
            SelectedID = ctx.Request.Params.Get(this.name);
        }
        public void AddEntry(string ID, string caption)
        {
            entries.Add(new Entry(ID, caption));
        }

        public override void Print(WebContext ctx)
        {
            // The name is written into the name and id attributes without escaping.
            ctx.Write("<select name=\"" + name + "\" id=\"" + name + "\">\r\n");
            foreach(Entry e in entries)
            {
                // An option is selected when its ID equals SelectedID as an ordinal string. If IDs
                // repeat, every matching option gets the attribute.
                string selected = e.ID == this.SelectedID ? "selected " : "";

                ctx.Write(string.Format(
                    "<option {2}value=\"{0}\">{1}</option>\r\n",
                    e.ID, HttpUtil.Escape(e.Caption), selected));
            }
            ctx.Write("</select>\r\n");
        }

        private class Entry
        {
            public string ID;
            public string Caption;

            public Entry(string id, string caption)
            {
                ID = id;
                Caption = caption;
            }
        }
    }
}
