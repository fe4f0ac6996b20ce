/*
 * Shows the text of a group of articles in one DiscussionForm, decoding them in date order on the
 * task thread. The first non-empty message creates and shows the form through
 * ZalraDor.Instance.Invoke. Later messages are queued in an UpdateInvoker, whose own thread passes
 * them to the form in batches. ThreadEnd, called in the finally block, lets that thread deliver
 * what is left and stop.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using NntpApp.forms;
using NntpApp.nntp;
using NntpApp.util;
using NntpApp.nntp.codec;

namespace NntpApp.task {
    public class TaskViewDiscussion: Task {
        private string groupName;
        private List<Article> articles;
        public bool ForceOpen=false;
        private DiscussionForm frm=null;
        private UpdateInvoker invoker=null;
        
        /*--- Constructor ----------------------------------------------------*/
        public TaskViewDiscussion(string groupName, List<Article> articleList) {
            this.groupName=groupName;
            Newsgroup=groupName;
            // The list is copied before sorting so the caller's list keeps its order. QueueText
            // comes from the earliest article.
            articleList=new List<Article>(articleList);
            articleList.Sort(new Article.SortDate());
            if(articleList.Count>0) QueueText=articleList[0].Subject;
            articles=articleList;
        }
        
        /*--- ExistTextMessages ----------------------------------------------*/
        public bool ExistTextMessages() {
            // Returns true as soon as one article might be text; an empty list gives false.
            foreach(Article a in articles) {
                if(NntpUtil.IsMaybeTextMessage(a)) return true;
            }
            return false;
        }
        
        /*--- Run ------------------------------------------------------------*/
        public override void Run() {
            try {
                int i=0;
                foreach(Article article in articles) {
                    i++;
                    // Progress counts articles looked at, not articles shown; with 4 articles it
                    // goes 25, 50, 75, 100.
                    Progress=i*100/articles.Count;
                
                    // ForceOpen decodes every article even when the text check says no.
                    if(NntpUtil.IsMaybeTextMessage(article) || ForceOpen) {
                        try {
                            ArticleDecoder fd=new ArticleDecoder();
                            fd.Decode(groupName, article, NntpClient.Priority.Normal, null);
                            string s=fd.Text;
                            // Articles that decode to no text are skipped without creating the
                            // form.
                            if(StringUtil.IsEmpty(s)) continue;;
                            DiscussionForm.Message message=DiscussionForm.ToMessage(article, s, groupName);
                            if(frm==null) {
                                frm=(DiscussionForm)ZalraDor.Instance.Invoke(new ShowMessageDlg(CreateFormAndShowMessage), message);
                            } else {
                                // Once the user closes the form, no further articles are decoded.
                                if(frm.IsDisposed) break;
                                // The updater thread is created only when a second message
                                // arrives, so a single-message discussion never starts it.
                                if(invoker==null) invoker=new UpdateInvoker(frm);
                                invoker.AddMessage(message);
                            }
                        } catch(Exception ex) {
                            // A failure on one article is reported and the loop moves on to the
                            // next.
                            AppEvents.Error(ex);
                        }
                    }
                }
            } catch(Exception ex) {
                AppEvents.Error(ex);
            } finally {
                if(invoker!=null) invoker.ThreadEnd();
            }
        }
        
        private delegate DiscussionForm ShowMessageDlg(DiscussionForm.Message m);
        private DiscussionForm CreateFormAndShowMessage(DiscussionForm.Message m) {
            DiscussionForm frm=new DiscussionForm();
            List<DiscussionForm.Message> l=new List<DiscussionForm.Message>();
            l.Add(m);
            frm.AddMessages(l);
            frm.Show();
            return frm;
        }
        
        /*--- class UpdateInvoker --------------------------------------------*/
        /**
         * Verzoegert die Aktualisierung des Fensters.
         */
        private class UpdateInvoker {
            public delegate void AddMessagesDlg(List<DiscussionForm.Message> messages);
            private DiscussionForm frm;
            private List<DiscussionForm.Message> messageList=new List<DiscussionForm.Message>();
            /// <summary>
            /// Set under the lock but read by the updater thread; the loop stops only when it is
            /// set and the queue is empty.
            /// </summary>
            private volatile bool threadEnd=false;
            
            public UpdateInvoker(DiscussionForm frm) {
                this.frm=frm;
                // The updater thread starts as soon as the object is built and runs until
                // ThreadEnd or until the form is disposed.
                ThreadUtil.StartThread("DiscussionFormUpdater", new ThreadStart(ThreadRun));
            }
            
            public void AddMessage(DiscussionForm.Message m) {
                lock(this) {
                    messageList.Add(m);
                }
            }
            
            public void ThreadEnd() {
                lock(this) {
                    threadEnd=true;
                    // PulseAll wakes the updater from its timed wait, so the final batch goes out
                    // without waiting out the timeout.
                    Monitor.PulseAll(this);
                }
            }
            
            private void ThreadRun() {
                try {
                    int mc=0;
                    while(true) {
                        List<DiscussionForm.Message> ml=null;
                        lock(this) {
                            if(threadEnd && messageList.Count==0) break;
                            // The wait is 100 ms until more than 5 messages have been delivered,
                            // then 1000 ms. For example, after batches of 3 and 4 (mc=7), later
                            // messages are gathered for up to a second per form update.
                            int t= mc>5 ? 1000 : 100;
                            Monitor.Wait(this, t);
                            if(messageList.Count>0) {
                                // The whole list is taken and replaced under the lock, so
                                // AddMessage can keep adding while this batch is delivered outside
                                // the lock.
                                ml=messageList;
                                mc+=messageList.Count;
                                messageList=new List<DiscussionForm.Message>();
                            }
                        }
                        if(ml!=null) {
                            // If the form has been closed, the thread ends and queued messages are
                            // dropped.
                            if(frm.IsDisposed) {
                                return;
                            }
                            ZalraDor.Instance.Invoke(new AddMessagesDlg(AddMessages), ml);
                        }
                        lock(this) {
                            // Checking again after delivery ends the loop without one more timed
                            // wait once the queue is empty after ThreadEnd.
                            if(threadEnd && messageList.Count==0) break;
                        }
                    }
                } catch(Exception ex) {
                    AppLog.Log("TaskViewDiscussion", ex);
                }
            }
            
            private void AddMessages(List<DiscussionForm.Message> messages) {
                try {
                    frm.AddMessages(messages);
                } catch(Exception ex) {
                    AppLog.Log("TaskViewDiscussion", ex);
                }
            }
        }
    }
}
