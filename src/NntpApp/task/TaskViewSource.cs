/*
 * Fetches either the header or the complete raw text of one article on the task's thread, then
 * shows it in a ViewSourceForm on the main thread. The constructor fills the task's queue display
 * fields from the article. Run asks NntpClient for the content, using the first part's message ID
 * for multipart articles. When the fetch fails or returns null, the error is reported and no form
 * opens.
 */
using System;
using System.Text;
using NntpApp.nntp;
using System.Windows.Forms;
using NntpApp.forms;
using NntpApp.util;

namespace NntpApp.task
{
    public class TaskViewSource : Task
    {
        private static XResource resources = new XResource("Task View Source");
        private string groupName;
        private Article article;
        private bool onlyHeader;
        private string content;

        public TaskViewSource(string groupName, Article article, bool onlyHeader)
        {
            this.groupName = groupName;
            this.article = article;
            this.onlyHeader = onlyHeader;
            Author = article.Author;
            Size = article.Size;
            Newsgroup = article.GetNewsgroup(groupName);
            Date = article.Date;
            QueueText = onlyHeader ? resources.GetString("view_header") : resources.GetString("view_source");
        }

        public override void Run()
        {
            content = null;           
            NntpClient nntp = new NntpClient(NntpClient.Priority.DOWNLOAD);
            try
            {
                // An empty group name falls back to the article's own newsgroup.
                if (StringUtil.IsEmpty(groupName))
                    groupName = article.Newsgroup;
                if (onlyHeader)
                    content = nntp.GetArticleHeader(groupName, GetMessageID(article), article.IsUploadFile);
                else
                    content = nntp.GetArticleComplete(groupName, GetMessageID(article), article.IsUploadFile);
            }
            catch (Exception ex)
            {
                AppEvents.Error(ex);
            }          
            // A failed fetch leaves content null; the error was already reported, so nothing is
            // shown.
            if (content == null)
                return;
            // The form is shown on the main thread without waiting, so the task can finish right
            // away.
            ThreadUtilWindows.RunInMainThreadNoWait(delegate { ShowForm(); });
        }

        private string GetMessageID(Article article)
        {
            // Multipart articles use part 1's message ID when that part exists, and otherwise
            // their own.
            if (article.IsMultipart())
            {
                Article art = article.GetPart(1);
                if (art != null)
                    return art.MessageID;
            }
            return article.MessageID;
        }

        private void ShowForm()
        {            
            // The language is set on the UI thread before the form is built.
            Program.SetLanguage();
            ViewSourceForm frm = new ViewSourceForm(content);
            frm.Text = article.Subject;
            frm.Show();
        }

        public override Article GetArticle()
        {
            return article;
        }
    }
}
