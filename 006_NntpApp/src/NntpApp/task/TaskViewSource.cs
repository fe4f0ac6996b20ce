/*
 * Loads an article's raw source on the task thread, either the headers only or the whole article,
 * through a new NntpClient. It then shows the text in a ViewSourceForm on the main thread without
 * waiting. Errors are reported and leave text null, so no window opens.
 */
using System;
using System.Text;
using System.Threading;
using NntpApp.util;
using NntpApp.nntp;
using NntpApp.forms;

namespace NntpApp.task {
    public class TaskViewSource: Task {
        private string groupName;
        private Article article;
        private bool header;
        
        private static XResource local=
            new XResource("NntpApp.ArticleViewer.Task.TaskViewSource");
        private string text=null;
        
        /*--- Constructor ----------------------------------------------------*/
        public TaskViewSource(string groupName, Article article, bool onlyHeader) {
            this.groupName=groupName;
            this.article=article;
            this.header=onlyHeader;
            Author=article.Author;
            Size=article.Size;
            Newsgroup=article.GetNewsgroup(groupName);
            Date=article.Date;
            // The queue entry shows whether the header or the whole article is being fetched.
            QueueText=!onlyHeader ? local.GetString("ViewArticle") :
                                    local.GetString("ViewHeader");
        }
        
        /*--- Run ------------------------------------------------------------*/
        public override void Run() {
            text=null;
            NntpClient client=new NntpClient(NntpClient.Priority.Normal);
            try {
                // An empty group name falls back to the article's own newsgroup.
                if(StringUtil.IsEmpty(groupName)) groupName=article.Newsgroup;
                if(header) text=client.GetArticleHeader(groupName, GetArticleNr(article), article.IsUploadFile);
                else text=client.GetArticleComplete(groupName, GetArticleNr(article), article.IsUploadFile);
            } catch(Exception ex) {
                AppEvents.Error(ex);
            }
            if(text==null) return;
            ThreadUtilWindows.RunInMainThreadNoWait(ZalraDor.Instance, new ThreadStart(RunInMainThread));
        }
        
        private string GetArticleNr(Article a) {
            // Multipart articles are fetched by the MessageID of part 1; if that part is missing,
            // the article's own MessageID is used.
            if(a.IsMultipart()) {
                Article first=a.GetPart(1);
                if(first!=null) return first.MessageID;
            }
            return a.MessageID;
        }
        
        private void ShowSourceForm() {
            // The language is set on this thread before the form is built.
            Program.SetLanguage();
            ViewSourceForm frm=new ViewSourceForm(text);
            frm.Text=article.Subject;
            frm.Show();
        }
        
        private void RunInMainThread() {
            ShowSourceForm();
        }

    }
}
