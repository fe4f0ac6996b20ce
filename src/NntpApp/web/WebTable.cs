/*
 * Builds a generic HTML table. Each column has a caption, an optional CSS width and a delegate
 * that returns the cell's HTML for one item, and Print writes a header row followed by one row per
 * list item. The subclasses add their columns inside Print and then call base.Print. Some of their
 * constructors first register every item in WebCache. The column builders wrap delegates, for
 * example turning an image name into an img tag, or an ID into a checkbox.
 */
using NntpApp.util;
using NntpApp.nntp;
using System.Collections.Generic;

namespace NntpApp.web
{
    public class WebTable<T> : WebElement
    {
        /// <summary>
        /// Whatever this returns is written into the cell without escaping, so each delegate
        /// escapes its own text.
        /// </summary>
        public delegate string GetTextDlg(T item);
        public delegate bool GetSelectedDlg(T item);

        class Column
        {
            public string Caption;
            public GetTextDlg GetText;
            /// <summary>
            /// A CSS width such as "20px", or null. When set, it is written on both the header and
            /// every cell of the column.
            /// </summary>
            public string Width;
        }

        /// <summary>
        /// The list is kept by reference, so rows show its contents as they are when Print runs.
        /// </summary>
        private List<T> list;
        private List<Column> columns = new List<Column>();

        public WebTable(List<T> list)
        {
            this.list = list;
        }

        /// <summary>
        /// Columns appear in the order they are added.
        /// </summary>
        public void AddColumn(string caption, string width, GetTextDlg getText)
        {
            Column c = new Column();
            c.Caption = caption;
            c.Width = width;
            c.GetText = getText;
            columns.Add(c);
        }

        public void AddColumn(string caption, GetTextDlg getText)
        {
            AddColumn(caption, null, getText);
        }

        public void AddColumnImage(string caption, string width, GetTextDlg getImage)
        {
            AddColumn(caption, width, 
                delegate(T item) { return WebUtil.Image(getImage(item)); });
        }

        public void AddColumnImage(string caption, GetTextDlg getImage)
        {
            AddColumnImage(caption, null, getImage);
        }

        public void AddColumnCheckbox(string caption, GetTextDlg getID)
        {
            AddColumnCheckbox(caption, getID, null);
        }

        public void AddColumnCheckbox(string caption, GetTextDlg getID, GetSelectedDlg getSelected)
        {
            // The column width is fixed at 20px. Every checkbox has the name "ID", so a form posts
            // all ticked values under that one name. A null or empty ID leaves the cell blank.
            AddColumn(caption, "20px", 
                delegate(T item)
                {
                    string id = getID(item);

                    if (StringUtil.IsEmpty(id))
                        return "";

                    // The escaped ID is used for both id and value, so a label with a matching for
                    // attribute can toggle the checkbox.
                    id = HttpUtil.Escape(id);
                    // Without a getSelected delegate the checkbox starts unticked.
                    bool selected = getSelected != null && getSelected(item);

                    return 
                        "<input type=\"checkbox\" name=\"ID\" id=\"" + id + "\" value=\"" + id + "\"" + 
                        (selected ? " checked" : "") + ">";
                });
        }

        public override void Print(WebContext ctx)
        {
            ctx.Write("<table class=\"list\" border=\"0\" cellspacing=\"0\" cellpadding=\"3\" width=\"100%\">\r\n");
            ctx.Write("<thead>");
            ctx.Write("<tr>");
            foreach(Column c in columns)
            {
                if (c.Width != null)
                    ctx.Write(string.Format("<th style=\"width: {1}\">{0}</th>", c.Caption, c.Width));
                else
                    ctx.Write(string.Format("<th>{0}</th>", c.Caption));
            }
            ctx.Write("</tr>");
            ctx.Write("</thead>\r\n");

            ctx.Write("<tbody>");
            foreach(T item in list)
            {
                ctx.Write("<tr>");
                foreach(Column c in columns)
                {
                    if (c.Width != null)
                        ctx.Write("<td style=\"width: " + c.Width + "\">");
                    else
                        ctx.Write("<td>");
                    ctx.Write(c.GetText(item));
                    ctx.Write("</td>");
                }
                ctx.Write("</tr>");
            }
            ctx.Write("</tbody>\r\n");
            ctx.Write("</table>\r\n");
        }
    }

    // WebTableGarnefens
    public class WebTableGarnefens : WebTable<Garnefen>
    {
        private bool dateYearFormat;
        public bool ShowColumnNewsgroup = true;

        /// <summary>
        /// Each garnefen is registered in WebCache when the table is built, before any rendering.
        /// </summary>
        public WebTableGarnefens(List<Garnefen> garnefens, bool dateYearFormat)
            : base(garnefens)
        {
            this.dateYearFormat = dateYearFormat;

            foreach (Garnefen fg in garnefens)
                WebCache.Instance.SetGarnefen(fg);
        }

        /// <summary>
        /// Adds the columns for the icon, the title link, the optional newsgroup, size, file count,
        /// the info link, the rating link and the date, then renders them through the base class.
        /// </summary>
        public override void Print(WebContext ctx)
        {
            AddColumnImage("", "20px",
                delegate(Garnefen fg) { return WebNntpUtil.GetGarnefenIcon(fg); });

            AddColumn(ctx.GetResource("File Search", "colthread_title"),
                delegate(Garnefen fg)
                {
                    return "<a href=\"" + WebNntpUtil.GetGarnefenLink(fg) + "\">" +
                           HttpUtil.Escape(fg.Title) + "</a>";
                });

            // ShowColumnNewsgroup has to be set before Print to hide this column.
            if (this.ShowColumnNewsgroup)
                AddColumn(ctx.GetResource("File Search", "colthread_newsgroup"),
                    delegate(Garnefen fg) { return WebNntpUtil.FormatNewsgroup(fg.Newsgroup); });

            AddColumn(ctx.GetResource("File Search", "colthread_size"),
                delegate(Garnefen fg) { return WebNntpUtil.FormatSize(fg.Size); });

            AddColumn(ctx.GetResource("File Search", "colthread_count"),
                delegate(Garnefen fg) { return fg.CountFiles.ToString(); });

            AddColumn("",
                delegate(Garnefen fg)
                {
                    // The info link appears only for garnefens that have an NFO.
                    return !fg.IsNfo ? "" :
                        "<a href=\"/garnefen/" + fg.GarnefenID + "?view=info\">" + 
                        WebUtil.Image("comment.gif") + "</a>";
                });

            AddColumn("",
                delegate(Garnefen fg)
                {
                    string stars = WebNntpUtil.GetGarnefenRatingStars(fg);
                    // A garnefen without rating stars gets an empty cell instead of a link to its
                    // comments.
                    if (StringUtil.IsEmpty(stars))
                        return "";

                    return "<a href=\"/garnefen/" + fg.GarnefenID + "?view=comments\">" + 
                        WebUtil.Image(stars) + "</a>";
                });

            AddColumn(ctx.GetResource("File Search", "colthread_date"),
                delegate(Garnefen fg)
                {
                    // dateYearFormat chooses between the formatter that includes the year and the
                    // plain date formatter.
                    return dateYearFormat ? WebNntpUtil.FormatDateYear(fg.LastDate) : 
                        WebNntpUtil.FormatDate(fg.LastDate);
                });

            base.Print(ctx);
        }
    }

    // WebTableArticles
    class WebTableArticles : WebTable<Article>
    {
        private bool dateYearFormat;

        /// <summary>
        /// Each article is registered in WebCache when the table is built, before any rendering.
        /// </summary>
        public WebTableArticles(List<Article> articles, bool dateYearFormat)
            : base(articles)
        {
            this.dateYearFormat = dateYearFormat;

            foreach (Article article in articles)
                WebCache.Instance.SetArticle(article);
        }

        public override void Print(WebContext ctx)
        {
            // The checkbox value is the article ID. An article with a null or empty ID gets no
            // checkbox.
            AddColumnCheckbox("",
                delegate(Article article)
                {
                    return article.ID;
                });
            AddColumnImage("", "20px",
                delegate(Article article) { return WebNntpUtil.GetArticleIcon(article, true); });

            AddColumn(ctx.GetResource("File Search", "colfile_title"),
                delegate(Article article)
                {
                    string ID = article.ID;
                    // Without an ID the subject is shown as escaped text instead of a link.
                    return ID == null ? HttpUtil.Escape(article.Subject) :
                        WebUtil.Link(WebNntpUtil.LinkViewArticle(ID), HttpUtil.Escape(article.Subject));
                });

            AddColumn(ctx.GetResource("File Search", "colfile_author"),
                delegate(Article article)
                {
                    // The visible name is cut by WebUtil.LimitLength with 15, but the link is
                    // built from the full author. The result is wrapped by WebUtil.Nobr.
                    return WebUtil.Nobr(WebUtil.Link(
                        WebNntpUtil.LinkAuthor(article.Author), 
                        HttpUtil.Escape(WebUtil.LimitLength(article.Author, 15))));
                });

            AddColumn(ctx.GetResource("File Search", "colfile_size"),
                delegate(Article article) { return WebNntpUtil.FormatSize(article.Size); });

            AddColumn(ctx.GetResource("File Search", "colfile_date"),
                delegate(Article article)
                {
                    return dateYearFormat ? WebNntpUtil.FormatDateYear(article.Date) :
                        WebNntpUtil.FormatDate(article.Date);
                });

            base.Print(ctx);
        }
    }

    // WebTableNewsgroups
    public class WebTableNewsgroups : WebTable<Newsgroup>
    {
        public delegate string GetLinkDlg(Newsgroup ng);

        /// <summary>
        /// When it is unset, null is passed to WebUtil.Link as the link.
        /// </summary>
        public GetLinkDlg GetLink = null;
        public Newsgroup Selected = null;

        public WebTableNewsgroups(List<Newsgroup> list)
            : base(list)
        {
        }

        public override void Print(WebContext ctx)
        {
            AddColumnImage("", "20px",
                delegate(Newsgroup ng) { return WebNntpUtil.GetNewsgroupIcon(ng); });

            AddColumn(ctx.GetResource("Newsgroup Tab", "col_name"),
                delegate(Newsgroup ng)
                {
                    string link = null;
                    if (GetLink != null)
                        link = GetLink(ng);

                    // The selected newsgroup, matched by ==, is shown underlined.
                    if (this.Selected != null && this.Selected == ng)
                        return WebUtil.Link(link, "<u>" + HttpUtil.Escape(ng.Name) + 
                            "</u>");

                    return WebUtil.Link(link, HttpUtil.Escape(ng.Name));
                });

            base.Print(ctx);
        }
    }

    // WebTableSubscribeNewsgroups
    public class WebTableSubscribeNewsgroups : WebTable<Newsgroup>
    {
        public delegate bool IsSelectedDlg(Newsgroup ng);

        public IsSelectedDlg IsSelected = null;

        public WebTableSubscribeNewsgroups(List<Newsgroup> list)
            : base(list)
        {
        }

        public override void Print(WebContext ctx)
        {
            // The newsgroup name is the checkbox value and id. The name column's label points at
            // the same id, so clicking the name toggles the checkbox. Without IsSelected every box
            // starts unticked.
            AddColumnCheckbox("",
                delegate(Newsgroup ng) { return ng.Name; },
                delegate(Newsgroup ng) { return IsSelected != null && IsSelected(ng); });

            AddColumnImage("", "20px",
                delegate(Newsgroup ng) { return WebNntpUtil.GetNewsgroupIcon(ng); });

            AddColumn(ctx.GetResource("Newsgroup Tab", "col_name"),
                delegate(Newsgroup ng)
                {
                    return "<label for=\"" + HttpUtil.Escape(ng.Name) + "\">" + 
                        HttpUtil.Escape(ng.Name) + "</label>";
                });

            // The size column is 75px wide, and its caption comes from the resource with an empty
            // section name.
            AddColumn(ctx.GetResource("", "size"), "75px",
                delegate(Newsgroup ng)
                {
                    // Scales the value from NntpUtil.GetNewsgroupSize to a bar width using integer
                    // arithmetic. For example, 40 gives 40*75/100 = 30 pixels, and 33 gives 24.
                    int width = NntpUtil.GetNewsgroupSize(ng) * 75 / 100;

                    return "<img src=\"/res/" + WebTheme.Current.ID + 
                        "/progressbar.png\" width=\"" + width + "\" height=\"12\">";
                });

            base.Print(ctx);
        }
    }

    // WebTableDownloadItem
    public class WebTableDownloadItem : WebTable<nntp.autodl.DownloadWizardSelectLoader.DownloadItem>
    {
        public WebTableDownloadItem(List<nntp.autodl.DownloadWizardSelectLoader.DownloadItem> items)
            : base(items)
        {
        }

        public override void Print(WebContext ctx)
        {
            // The item hash is the checkbox value, and every checkbox starts ticked.
            AddColumnCheckbox("",
                delegate(nntp.autodl.DownloadWizardSelectLoader.DownloadItem item) { return item.Hash; },
                delegate(nntp.autodl.DownloadWizardSelectLoader.DownloadItem r) { return true; });

            AddColumnImage("", "20px",
                delegate(nntp.autodl.DownloadWizardSelectLoader.DownloadItem item) { return "folder.png"; });

            AddColumn(ctx.GetResource("Download Wizard Select", "coltasks_name"),
                delegate(nntp.autodl.DownloadWizardSelectLoader.DownloadItem item) 
                { return "<label for=\"" + item.Hash + "\">" + HttpUtil.Escape(item.Name) + "</label>"; });

            AddColumn(ctx.GetResource("Download Wizard Select", "coltasks_size"),
                delegate(nntp.autodl.DownloadWizardSelectLoader.DownloadItem item)
                { return WebNntpUtil.FormatSize(item.Size); });

            AddColumn(ctx.GetResource("Download Wizard Select", "coltasks_files"),
                delegate(nntp.autodl.DownloadWizardSelectLoader.DownloadItem item) 
                { return item.Files.Count.ToString(); });

            base.Print(ctx);
        }
    }
}
