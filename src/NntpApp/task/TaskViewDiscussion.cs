/*
 * Shows a set of articles as one discussion window, and runs as a queued task. Run walks the
 * date-sorted copy of the articles and decodes each text article, or every article when ForceOpen
 * is set. The first decoded message creates and shows the DiscussionForm on the main window's
 * thread. Later messages go to a ShowMessagesThread, which gathers them and adds them to the form
 * in batches. Run's finally block stops that thread, so messages still queued are delivered before
 * it exits.
 */
using System;
using System.Collections.Generic;
using NntpApp.nntp;
using NntpApp.nntp.codec;
using NntpApp.util;
using System.Threading;
using NntpApp.forms;
using System.Windows.Forms;

namespace NntpApp.task
{
	public class TaskViewDiscussion: Task
	{		
        private string groupName;
        private List<Article> articleList;
		private DiscussionForm form;
        private ShowMessagesThread thread;
        public bool ForceOpen;
				
        public TaskViewDiscussion(string groupName, List<Article> articleList)
		{
            this.groupName = groupName;
            this.Newsgroup = groupName;
            // The parameter is pointed at a fresh copy before sorting, so the caller's list keeps
            // its own order.
            this.articleList = articleList = new List<Article>(articleList);
            articleList.Sort(new Article.SortDate());            
            // The subject comes from the first article after sorting, and is left unset when the
            // list is empty.
            if (articleList.Count > 0)
                QueueText = articleList[0].Subject;
		}
		
		/// <summary>
		/// Returns true as soon as one article passes the text check, and false for an empty list.
		/// </summary>
		public bool ExistTextMessages()
		{
            foreach (Article art in articleList)
            {
                if (NntpUtil.IsMaybeTextMessage(art))
                    return true;
            }
            return false;
		}
		
		public override void Run()
		{
			try
			{
                int cont = 0;
                
                foreach (Article art in articleList)
                {
                    cont++;
                    // The loop only runs when Count is at least 1, so the division is safe; for
                    // example, the 3rd of 4 articles gives 3*100/4 = 75.
                    Progress = (cont * 100 / articleList.Count);
                    if (NntpUtil.IsMaybeTextMessage(art) || ForceOpen)
                    {
                        try
                        {
                            ArticleDecoder decoder = new ArticleDecoder();                            
                            decoder.Decode(groupName, art, NntpClient.Priority.DOWNLOAD, null);
                            string txt = decoder.Text;
                            // An article that decodes to no text is skipped without opening a
                            // form.
                            if (StringUtil.IsEmpty(txt))
                                continue;
                            DiscussionForm.Message msg = DiscussionForm.ToMessage(art, txt, groupName);
                            if (form == null)
                            {
                                // The form must be created on the UI thread, so Invoke runs
                                // OpenDiscussionForm there and blocks until it returns the shown
                                // form.
                                form = (DiscussionForm)WinUtil.MainWindow.GetForm().Invoke(new OpenDiscussionFormDlg(OpenDiscussionForm), new object[] { msg });
                            }
                            else
                            {
                                // If the user has closed the window, decoding the remaining
                                // articles is abandoned.
                                if (form.IsDisposed)
                                    break;
                                if (thread == null)
                                    thread = new ShowMessagesThread(form);
                                thread.AddMessage(msg);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure on one article is reported and the loop moves on to the
                            // next.
                            AppEvents.Error(ex);
                        }
                    }
                }                               
			}
			catch (Exception ex)
			{
				AppEvents.Error(ex);
			}
			finally
			{
                // Stop lets the helper thread drain any queued messages and end; it is null when
                // at most one message was shown.
                if (thread != null)
                    thread.Stop();
			}
		}

        private DiscussionForm OpenDiscussionForm(DiscussionForm.Message msg)
        {
            DiscussionForm frm = new DiscussionForm();
            List<DiscussionForm.Message> messages = new List<DiscussionForm.Message>();
            messages.Add(msg);
            frm.AddMessages(messages);
            frm.Show();
            return frm;
        }

        /// <summary>
        /// Collects messages from the task's thread and hands them to the form on its own
        /// background thread, using this object as both lock and monitor.
        /// </summary>
        private class ShowMessagesThread
        {
            private List<DiscussionForm.Message> messages = new List<DiscussionForm.Message>();
            private DiscussionForm frm;
            private volatile bool stop;

            public ShowMessagesThread(DiscussionForm frm)
            {
                this.frm = frm;
                ThreadUtil.StartThread("ViewDiscussion", Run);
            }

            public void AddMessage(DiscussionForm.Message msg)
            {
                lock (this) messages.Add(msg);
            }

            /// <summary>
            /// Pulsing wakes Run at once from its timed wait instead of leaving it to time out.
            /// </summary>
            public void Stop()
            {
                lock (this)
                {
                    stop = true;
                    Monitor.PulseAll(this);
                }
            }   
            
            private void Run()
            {
                try
                {
                    while (true)
                    {
                        List<DiscussionForm.Message> show = null;
                        int totalMessages = 0;
                        lock (this)
                        {
                            if (stop && messages.Count == 0)
                                return;
                            int delayMS = totalMessages > 5 ? 1000 : 100;
                            // Waits until the timeout or a Stop pulse, and releases the lock
                            // meanwhile so AddMessage can keep queuing.
                            Monitor.Wait(this, delayMS);
                            if (messages.Count > 0)
                            {
                                // The whole pending list is taken and replaced, so the UI call
                                // below runs outside the lock and does not block producers.
                                show = messages;
                                totalMessages += messages.Count;
                                messages = new List<DiscussionForm.Message>();
                            }
                        }
                        if (show != null)
                        {
                            if (frm.IsDisposed)
                                return;
                            // Invoke blocks this thread until the form has added the batch, so
                            // batches arrive in order.
                            WinUtil.MainWindow.GetForm().Invoke(new AddMessagesDlg(AddMessages), new object[] { show });
                        }
                        lock (this)
                        {
                            // Exit happens only once Stop was called and nothing is left, so
                            // messages added just before Stop are still shown.
                            if (stop && messages.Count == 0)
                                return;
                        }
                    }
                }
                catch (Exception ex)
                {
                    AppLog.Log("AddMessages", ex);
                }
            }
            
            private delegate void AddMessagesDlg(List<DiscussionForm.Message> messages);

            private void AddMessages(List<DiscussionForm.Message> messages)
            {
                try
                {                                                       
                    frm.AddMessages(messages);                    
                }
                catch (Exception ex)
                {
                    AppLog.Log("AddMessages", ex);
                }
            }
        }

        private delegate DiscussionForm OpenDiscussionFormDlg(DiscussionForm.Message msg);
	}
}
