/*
 * Serves the page of one indexed thread at a path of the form /garnefen/<id>, and the view
 * parameter switches it between the file list, thumbnails, comments, NFO text and a download
 * wizard. The thread and its files come from WebCache first, and on a miss from RPC calls whose
 * results are put back into the cache. Posting comments and running the wizard use static state
 * that all requests share: a set of comments already sent and one background loader per thread id,
 * each guarded by a lock. Print must set the template field before the helpers that read it run.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using NntpApp.nntp.autodl;
using NntpApp.nntp;
using NntpApp.nntp.chat;
using NntpApp.nntp.server;
using NntpApp.nntp.thumbnail;
using NntpApp.util;

namespace NntpApp.web
{

    public class ViewGarnefen: WebPage
    {
        /// <summary>
        /// Keys of comments already posted by this process; sending the same thread, ratings and
        /// text again is dropped.
        /// </summary>
        private static Set<String> sentComment = new Set<String>();
        /// <summary>
        /// One wizard loader per thread id, reused by later requests so the scan for a thread runs
        /// once.
        /// </summary>
        private static Dictionary<long, WizardLoader> garnefenToLoader = new Dictionary<long, WizardLoader>();
        
        private Template template;

        private const String ViewFiles = "files";
        private const String ViewImages = "img";
        private const String ViewComments = "comments";
        private const String ViewInfo = "info";
        private const String ViewWizard = "wizard";



        public ViewGarnefen()
        {
            SelectedTab = SelectedTabEnum.Newsgroups;
        }
        
        /// <summary>
        /// Without a valid thread id only the base page is printed. An unknown view value gets only
        /// the Begin and End sections.
        /// </summary>
        public override void Print(WebContext ctx)
        {
            InitContentBox(ctx);

            Garnefen fg = GetGarnefen(ctx);
            if (fg == null) {
                base.Print(ctx);
                return;
            }

            Title = fg.Title;
            // Assigned before GetGarnefenInfo and the view helpers run, because they read this
            // field.
            template = ctx.GetTemplate("garnefen");

            String view = ctx.GetParam("view");
            // With no view parameter the page shows the file list.
            if (StringUtil.IsEmpty(view)) {
                view = ViewFiles;
            }
            
            ctx.Set("switchViewTab", GetViewTab(ctx, fg, view));
            ctx.Set("view", view);
            ctx.Set("garnefenInfo", GetGarnefenInfo(ctx, fg));
            Add(template.Get("Begin"));

            if (view == ViewFiles) {
                Toolbar = new WebToolbarArticles(ctx);
                ctx.Set(ViewFiles, GetFilesTable(fg));
                Add(template.Get("Files"));

            } else if (view == ViewComments) {
                ShowViewComments(ctx, fg);

            } else if (view == ViewInfo) {
                ctx.Set("infoText", new TemplateElementText(GetNFO(fg)));
                Add(template.Get("Info"));

            } else if (view == ViewWizard) {
                ShowViewWizard(ctx, fg);

            } else if (view == ViewImages) {
                ctx.Set("thumbnails", LoadThumbnails(ctx, fg));
                Add(template.Get("Images"));
            }
            
            Add(template.Get("End"));

            base.Print(ctx);
        }



        /// <summary>
        /// "info_multi" is chosen for every count other than one, so a thread with 0 files uses it
        /// too. The rating is set unescaped because it is HTML: a link to the comments view around
        /// the star image.
        /// </summary>
        private WebElement GetGarnefenInfo(WebContext ctx, Garnefen fg)
        {
            ctx.Set("newsgroup", fg.Newsgroup);
            
            String sizeInfoKey = fg.CountFiles != 1 ? "info_multi" : "info";
            String sizeInfo = String.Format(ctx.GetResource("Transferlist Tab", sizeInfoKey),
                        fg.CountFiles, WebNntpUtil.FormatSize(fg.Size));
            ctx.SetNoEsc("sizeInfo", sizeInfo);
            ctx.SetNoEsc("rating", "<a href=\"/garnefen/" + fg.GarnefenID + "?view=comments\">" +
                        WebUtil.Image(WebNntpUtil.GetGarnefenRatingStars(fg)) + "</a>");

            return template.Get("GarnefenInfo");
        }

        private Garnefen GetGarnefen(WebContext ctx)
        {
            // The number after "/garnefen/" is the id. For example, "/garnefen/123" gives 123,
            // while text that does not parse gives 0 and no thread is shown.
            long fgid = StringUtil.ToLong(ctx.Request.Path.Substring("/garnefen/".Length), 0);
            if (fgid <= 0) {
                return null;
            }

            Garnefen fg = WebCache.Instance.GetGarnefen(fgid);
            if (fg == null) {
                // On a cache miss one RPC fetches both the thread and its files. Each is cached
                // only when returned, and the files are sorted by subject first.
                using (RpcClient client = new RpcClient(RpcClient.ServerType.WEB_SERVER_GARNEFEN)) {
                    List<Article> files = client.GetThreadFiles(fgid, out fg, ArticleStatus.Instance);
                    if (fg != null) {
                        WebCache.Instance.SetGarnefen(fg);
                    }
                    if (files != null) {
                        Article.SortBySubject(files);
                        WebCache.Instance.SetGarnefenFiles(fgid, files);
                    }
                }
            }
            return fg;
        }

        private List<Article> GetFiles(Garnefen fg)
        {
            // Cached files are returned as they are. Otherwise the call also overwrites fg with
            // the thread it returns, and that thread's id keys the cache entry.
            List<Article> files = WebCache.Instance.GetGarnefenFiles(fg.GarnefenID);
            if (files != null) {
                return files;
            }
            
            using (RpcClient client = new RpcClient(RpcClient.ServerType.WEB_SERVER_GARNEFEN)) {
                files = client.GetThreadFiles(fg.GarnefenID, out fg, ArticleStatus.Instance);
                if (files != null) {
                    Article.SortBySubject(files);
                    WebCache.Instance.SetGarnefenFiles(fg.GarnefenID, files);
                }
            }

            return files;
        }

        private WebTableArticles GetFilesTable(Garnefen fg)
        {
            return new WebTableArticles(GetFiles(fg), false);
        }


        
        /// <summary>
        /// Files and comments tabs are always present, and images, NFO and wizard tabs only when
        /// the thread has thumbnails, an NFO or wizard-capable files. The tab whose view matches
        /// the current one is marked active.
        /// </summary>
        private WebTabControl GetViewTab(WebContext ctx, Garnefen fg, String view)
        {
            long fgid = fg.GarnefenID;
            WebTabControl tab = new WebTabControl();
            tab.Add("tabnav-data", "/garnefen/" + fgid + "?view=files", 
                    ctx.GetResource("Newsgroup Tab", "tabFiles"), view == ViewFiles);
            if (fg.ContainsThumbnails) {
                tab.Add("tabnav-picture", "/garnefen/" + fgid + "?view=img", 
                        ctx.GetResource("Newsgroup Tab", "tabImages"), view == ViewImages);
            }
            tab.Add("tabnav-comments", "/garnefen/" + fgid + "?view=comments", 
                    ctx.GetResource("Web", ViewComments), view == ViewComments);
            if (fg.IsNfo) {
                tab.Add("tabnav-info", "/garnefen/" + fgid + "?view=info", 
                        ctx.GetResource("Web", "nfo_file"), view == ViewInfo);
            }
            if (fg.IsDownloadWizardEnabled()) {
                tab.Add("tabnav-wizard", "/garnefen/" + fgid + "?view=wizard", 
                        ctx.GetResource("Article Toolbar", "bDownloadWizard"), view == ViewWizard);
            }
            return tab;
        }



        /// <summary>
        /// One page of thumbnails: the content thumbnails received and the total count the server
        /// reports for the whole thread.
        /// </summary>
        public class ThumbnailResults
        {
            public List<Thumbnail> Thumbnails = new List<Thumbnail>();
            public int CountTotalThumbnails = 0;
        }
        
        /// <summary>
        /// Pages start at 1, so with 20 per page, page 3 asks for offset 40. The page count rounds
        /// up: 45 thumbnails at 20 per page give (45+19)/20 = 3 links, and 0 thumbnails give none.
        /// </summary>
        private WebThumbnails LoadThumbnails(WebContext ctx, Garnefen fg)
        {
            int count = AppConfig.Instance.GetThumbnailsPerPageWeb();
            int page = ctx.GetParamInt("page", 1);
            int offset = (page - 1) * count;
            
            ThumbnailResults res = GetThumbnails(fg.GarnefenID, offset, count);
            
            WebPaging paging = new WebPaging("page");
            paging.SelectedItem = page.ToString();
            int max = (res.CountTotalThumbnails + count - 1) / count;
            for (int i = 1; i <= max; i++) {
                paging.Add(i.ToString(), i.ToString(), "?view=img&page=" + i);
            }
            ctx.Set("linkPages", paging);
            
            // The RSS link points at the same thread and page being shown.
            ImageRssServlet.SetRSSLink(ctx,
                    ImageRssServlet.GetLinkGarnefen(fg.GarnefenID, page));
            
            return new WebThumbnails(res.Thumbnails);
        }
        
        /// <summary>
        /// Results are cached under thread id, offset and count, so each page has its own entry.
        /// The delegate fills the results through a server callback. Every call records the latest
        /// total, and only non-null thumbnails marked as content are kept.
        /// </summary>
        public static ThumbnailResults GetThumbnails(long garnefenID, int offset, int count)
        {
            String key = "garnefen_thumbs:" + garnefenID + ":" + offset + ":" + count;
            return WebCache.Instance.Get<ThumbnailResults>(key, delegate() {
                ThumbnailResults results = new ThumbnailResults();
                
                ReceiveThumbnailDlg dlg = delegate(object param, Thumbnail thumbnail, int totalCountThumbnails) {
                    results.CountTotalThumbnails = totalCountThumbnails;
                    if (thumbnail != null && thumbnail.IsContent) {
                        results.Thumbnails.Add(thumbnail);
                    }
                    return true;
                };

                using (RpcClient client = new RpcClient(RpcClient.ServerType.WEB_SERVER_THUMBNAILS)) {
                    client.GetThumbnailsForThread(garnefenID, offset, count, dlg, null);
                }
                
                return results;
            });
        }


        
        /// <summary>
        /// The NFO is read from the cache when present. Otherwise it is fetched, converted by
        /// WebNfoFile and stored for later requests.
        /// </summary>
        private string GetNFO(Garnefen fg)
        {
            String nfo = WebCache.Instance.GetGarnefenNFO(fg.GarnefenID);
            if (nfo != null) {
                return nfo;
            }
            
            using (RpcClient client = new RpcClient(RpcClient.ServerType.WEB_SERVER_NFO)) {
                nfo = WebNfoFile.Convert(client.GetNfoFile(fg.GarnefenID));
            }

            WebCache.Instance.SetGarnefenNFO(fg.GarnefenID, nfo);
            
            return nfo;
        }

        

        /// <summary>
        /// A send_comment command is handled before the comment list is read. The form is offered
        /// only to a user with a non-anonymous nickname and fewer than five of their comments in
        /// this list; otherwise a notice takes its place.
        /// </summary>
        private void ShowViewComments(WebContext ctx, Garnefen fg)
        {
            String cmd = ctx.GetParam("cmd");
            if (cmd == "send_comment") {
                DoSendComment(ctx, fg);
            }
            
            List<Comment> comments = WebRpcUtil.GetCommentsForGarnefen(fg.GarnefenID);
            CommentStatistics stats = new CommentStatistics(fg, comments);
            ShowRatingStatistics(ctx, stats);
            ctx.Set(ViewComments, new WebComments(comments));

            if (ChatUtil.IsAnonymous(ChatUtil.GetNickname())) {
                ctx.Set("commentInfo", template.Get("Configure Nickname"));
            } else if (ServerCommentUtil.GetCountCommentsByUser(comments) >= 5) {
                // The same limit of five appears in the check above and in the message, so a
                // change must touch both.
                String info = String.Format(ctx.GetResource("Garnefen Comment Form", "numcomments"),
                        5);
                ctx.Set("commentInfo", info);
            } else { // show form
                ctx.Set("newComment", template.Get("New Comment"));
                if (stats.ShowRatingImage) {
                    ctx.Set("newCommentRatingImage", template.Get("NewCommentRatingImage"));
                }
                if (stats.ShowRatingAudio) {
                    ctx.Set("newCommentRatingAudio", template.Get("NewCommentRatingAudio"));
                }
            }

            Add(template.Get("Comments"));
        }

        /// <summary>
        /// Builds a comment from the form fields plus the local nickname, language and chat color.
        /// Checking for duplicates, posting and recording the key all run under one lock, so two
        /// equal concurrent posts cannot both go through. If the first RPC throws, the key is not
        /// recorded and the same comment can be sent again.
        /// </summary>
        private void DoSendComment(WebContext ctx, Garnefen fg) {
            Comment c = new Comment();
            c.Author = ChatUtil.GetNickname();
            c.ThreadID = fg.GarnefenID;
            c.Language = Settings.Language;
            c.Created = DateTime.Now;
            c.UserColor = XColor.EncodeChatColor(AppConfig.Instance.GetChatColor());
            c.Rating = GetRating(ctx.GetParam("rating"));
            c.RatingAudio = GetQualityRating(ctx.GetParam("audioQuality"));
            c.RatingImage = GetQualityRating(ctx.GetParam("imageQuality"));
            String comment = ctx.GetParam("comment");
            c.Text = comment == null ? "" : comment.Trim();

            // For example, thread 42 with rating 100, audio 0, image 3 and text "nice" gives the
            // key "42|100|0|3|nice".
            String key = c.ThreadID + "|" + c.Rating + "|" + 
                    c.RatingAudio + "|" + c.RatingImage + "|" + c.Text;
            lock (sentComment) {
                if (sentComment.Contains(key) || ServerCommentUtil.IsCommentEmpty(c)) {
                    return;
                }
                
                using (RpcClient client = new RpcClient(RpcClient.ServerType.WEB_SERVER_UPDATE)) {
                    client.CreateComment(c, false);
                }
                sentComment.Add(key);
                // Drops the cached comments for this thread once the post has gone to the server.
                WebCache.Instance.RemoveGarnefenComments(fg.GarnefenID);
                
                // The copy sent to the client-read queue is secondary: its errors are logged and
                // the request goes on.
                try {
                    using (RpcClient client = new RpcClient(RpcClient.ServerType.ADD_QUEUE_CLIENT_READ)) {
                        client.CreateComment(c, true);
                    }
                } catch (Exception e) {
                    AppLog.Log(e);
                }
            }
        }
        
        /// <summary>
        /// "+" gives 100, "o" gives 50 and "-" gives 0. Any other value, including null, gives -1.
        /// </summary>
        private int GetRating(String rating)
        {
            if (rating == "+") { 
                return 100;
            } else if (rating == "o") { 
                return 50;
            } else if (rating == "-") { 
                return 0;
            } else { 
                return -1;
            }
        }

        /// <summary>
        /// Accepts a single digit from 1 to 5 and returns its value, so "4" gives 52-49+1 = 4.
        /// Null, "", "0", "6" and "12" all give 0.
        /// </summary>
        private int GetQualityRating(String rating)
        {
            if (rating != null && rating.Length == 1 && rating[0] >= '1' && rating[0] <= '5') {
                return rating[0] - '1' + 1;
            } else {
                return 0;
            }
        }

        /// <summary>
        /// Puts the main, audio and image averages from the statistics into the context, each with
        /// its template section.
        /// </summary>
        private void ShowRatingStatistics(WebContext ctx, CommentStatistics stats)
        {
            ctx.Set("viewRating", template.Get("Rating"));
            ctx.Set("ratingMain", stats.Rating);
            ctx.Set("viewRatingMain", template.Get("RatingText"));
            ctx.Set("ratingAudio", stats.RatingAudio);
            ctx.Set("viewRatingAudio", template.Get("RatingAudio"));
            ctx.Set("ratingImage", stats.RatingImage);
            ctx.Set("viewRatingImage", template.Get("RatingImage"));
        }



        /// <summary>
        /// Waits once for 500 ms on an unfinished loader. If it is still running, only the Wait
        /// section is shown, and a finished loader with no items shows the Empty section.
        /// </summary>
        private void ShowViewWizard(WebContext ctx, Garnefen fg)
        {
            WizardLoader loader = GetWizardLoader(fg);
            if (!loader.Finished) {
                Thread.Sleep(500);
            }
            
            if (!loader.Finished) { // still not finished
                Add(ctx.GetTemplate("garnefen_wizard").Get("Wait"));
                return;
            }
            
            List<DownloadWizardSelectLoader.DownloadItem> items = loader.Items;
            if (items.Count == 0) {
                Add(ctx.GetTemplate("garnefen_wizard").Get("Empty"));
                return;
            }

            // After the selected items start, the request pauses for 500 ms and ends by throwing a
            // redirect to /wizard, so the wizard table is not rendered.
            if (ctx.IsParam("start_download")) {
                StartDownloadWizard(ctx, items);

                Thread.Sleep(500);
                throw new WebRedirect("/wizard");
            }

            ctx.Set("list", new WebTableDownloadItem(items));
            Add(ctx.GetTemplate("garnefen_wizard").Get("Main"));
        }
        
        /// <summary>
        /// Each "ID" parameter is matched against the items' Hash values; IDs with no matching item
        /// are ignored. Every matched item starts with a null directory.
        /// </summary>
        private static void StartDownloadWizard(WebContext ctx, List<DownloadWizardSelectLoader.DownloadItem> items)
        {
            Set<String> selected = new Set<string>(ctx.GetParamList("ID"));

            foreach (DownloadWizardSelectLoader.DownloadItem item in items) {
                if (selected.Contains(item.Hash)) {
                    String dir = null;
                    item.StartDownload(dir);
                }
            }
        }

        /// <summary>
        /// The lookup and the insert share one lock, so concurrent requests for the same thread get
        /// the same loader. A new loader begins its work in its constructor.
        /// </summary>
        private static WizardLoader GetWizardLoader(Garnefen fg)
        {
            lock (garnefenToLoader) {
                if (garnefenToLoader.ContainsKey(fg.GarnefenID)) {
                    return garnefenToLoader[fg.GarnefenID];
                }
                
                WizardLoader newLoader = new WizardLoader(fg);
                garnefenToLoader[fg.GarnefenID] = newLoader;
                return newLoader;
            }
        }

        /// <summary>
        /// Runs a DownloadWizardSelectLoader for a single thread and keeps its latest item list and
        /// finished flag. Both are guarded by the instance lock, which the loader's events and page
        /// requests share.
        /// </summary>
        private class WizardLoader
        {
            private DownloadWizardSelectLoader loader;
            
            private List<DownloadWizardSelectLoader.DownloadItem> items = new List<DownloadWizardSelectLoader.DownloadItem>();
            
            private Boolean finished = false;



            public WizardLoader(Garnefen fg)
            {
                List<Garnefen> garnefens = new List<Garnefen>();
                garnefens.Add(fg);

                loader = new DownloadWizardSelectLoader(garnefens, ArticleStatus.Instance);
                // The handlers are attached before Start so that no event the loader raises is
                // missed.
                loader.ItemsChanged += new DownloadWizardSelectLoader.ItemsChangedDlg(loader_ItemsChanged);
                loader.Finished += new DownloadWizardSelectLoader.FinishedDlg(loader_Finished);
                loader.Start();
            }
            
            private void loader_Finished()
            {
                lock(this) {
                    finished = true;
                }
            }

            private void loader_ItemsChanged(List<DownloadWizardSelectLoader.DownloadItem> items)
            {
                lock(this) {
                    // Each event replaces the whole list rather than merging into it, and Items
                    // returns the list last delivered.
                    this.items = items;
                }
            }



            public Boolean Finished
            {
                get {
                    lock(this) {
                        return finished;
                    }
                }
            }

            public List<DownloadWizardSelectLoader.DownloadItem> Items
            {
                get {
                    lock(this) {
                        return items;
                    }
                }
            }
        }
    }

}
