/*
 * Decides how to open an article the user asked for. A first decode with no target path yields
 * IsFile, FileSize and FileName, unless the article already has a DownloadFile, which is used as
 * it is. Non-file articles go to a TaskViewDiscussion. Small files of known kinds are decoded by
 * DecodeWithGui and opened in a viewer or importer, and playable or streamable media go to the
 * player. Anything left shows the download dialog and queues a TaskDownload. The article's view
 * state is saved in viewState and put back on each path that ends without leaving the article
 * requested.
 */
using System;
using System.IO;
using System.Threading;
using System.Collections.Generic;
using NntpApp.nntp;
using NntpApp.util;
using NntpApp.forms;
using NntpApp.nntp.codec;
using NntpApp.nntp.audio;
using NntpApp.nntp.server;
using NntpApp.nntp.verify;
using NntpApp.par;
using System.Windows.Forms;

namespace NntpApp.task {
    public class TaskDownloadOpen: Task {
        private const int BufferSize=1024;

        private string groupName;
        private Garnefen thread;
        private Article article;
        private ViewState viewState;
        public bool UseFlatrate=true;
        
        private bool isFile;
        private long fileSize;
        private string fileName;
        private string downloadFile;

        /*--- Constructor ----------------------------------------------------*/
        public TaskDownloadOpen(string groupName, Garnefen thread, Article article) {
            // The group name is resolved through the article rather than taken as passed, so every
            // later decode, path and task uses the same group.
            this.groupName=article.GetNewsgroup(groupName);
            this.thread=thread;
            this.article=article;
            Size=article.Size;
            Newsgroup=article.GetNewsgroup(groupName);
            Date=article.Date;
            Author=article.Author;
            QueueText=article.Subject;
        }
        
        /*--- Run ------------------------------------------------------------*/
        public override void Run() {
            // A request already in flight returns at once, so a second open does not decode the
            // same article again.
            if(article.IsRequested) return;
            // The current state is kept so that cancel, error and non-download paths can put it
            // back after Requested is set.
            viewState=article.GetState();

            downloadFile=article.DownloadFile;
            // Requested is set only when a decode is about to happen; an existing download file
            // skips the marker.
            if(downloadFile==null) article.SetState(ViewState.Requested);
            try {
                if(downloadFile==null) {
                    ArticleDecoder fd=new ArticleDecoder();
                    // This decode passes no target path and runs with flatrate off; only the
                    // IsFile, FileSize and FileName results are read from it.
                    fd.UseFlatrate=false;
                    fd.Decode(groupName, article, NntpClient.Priority.Normal, null);
                    fd.UseFlatrate=UseFlatrate;
                    isFile=fd.IsFile; fileSize=fd.FileSize; fileName=fd.FileName;
                } else {
                    isFile=true;
                    // With a file already on disk, its size comes from the file itself and the
                    // article is treated as a file without decoding.
                    fileSize=new FileInfo(downloadFile).Length;
                    fileName=FileNameUtil.GetFilenameWithoutFolder(downloadFile);
                }
                
                // Text articles get their state back and go to a discussion window; ForceOpen
                // makes that task decode the article even if it is not recognised as text.
                if(!isFile) {
                    article.SetState(viewState);
                    List<Article> l=new List<Article>();
                    l.Add(article);
                    TaskViewDiscussion t=new TaskViewDiscussion(groupName, l);
                    t.ForceOpen=true;
                    t.QueueText=null;
                    TaskManager.Instance.AddTask(t);
                    return;
                }
                
                // Each quick-open branch also checks article.Size, in bytes: images below
                // 5*1024*1024 = 5,242,880, nzb below 1,024,000, nfo and archives below 512,000,
                // verify files below 819,200. Larger files fall through to the player checks and
                // the dialog.
                if(FileNameUtil.IsImageFile(fileName) && article.Size<5*1024*1024) {
                    if(downloadFile==null) downloadFile=DecodeWithGui(fileName);
                    // OpenImageFile reads the downloadFile field, so the field must be set before
                    // this Invoke.
                    ZalraDor.Instance.Invoke(new ThreadStart(OpenImageFile));
                    return;
                } else if(FileNameUtil.GetExtension(fileName)=="nzb" && article.Size<1000*1024) {
                    if(downloadFile==null) downloadFile=DecodeWithGui(fileName);
                    ZalraDor.Instance.Invoke(new ThreadStart(OpenNewzbinFile));
                    return;
                } else if(ServerNfo.IsNfoFile(fileName) && article.Size<500*1024) {
                    if(downloadFile==null) downloadFile=DecodeWithGui(fileName);
                    // Unlike the other branches, the nfo window is opened directly on this task's
                    // thread, not through Invoke.
                    ServerNfoWindows.OpenNfoFile(downloadFile);
                    return;
                } else if(PlatformSpecific.Instance.IsRarSupport &&
                        FileNameUtil.IsArchiveFile(fileName) && 
                        article.Size<500*1024) {
                    if(downloadFile==null) downloadFile=DecodeWithGui(fileName);
                    ZalraDor.Instance.Invoke(new OpenArchiveDlg(AppCommandsWindows.Instance.OpenArchive), downloadFile);
                    return;
                } else if(VerifyUtil.IsVerifyFile(fileName) && article.Size<800*1024) {
                    if(downloadFile==null) downloadFile=DecodeWithGui(fileName);
                    ZalraDor.Instance.Invoke(new ThreadStart(OpenPar2File));
                    return;
                } else if(article.DownloadFile!=null && Player.CanPlayFile(article.DownloadFile) &&
                    PlayerWindows.PlayFile(article.DownloadFile)) {
                    article.SetState(viewState);
                    return;
                } else if(Player.CanStreamArticle(article, fileName)) {
                    // The state is put back before streaming is tried. If PlayStream fails,
                    // Requested is set again and the code goes on to the download dialog.
                    article.SetState(viewState);
                    if(PlayerWindows.PlayStream(article, groupName, 
                                            thread.Title, thread.MessageID, fileName)) {
                        return;
                    } else {
                        article.SetState(ViewState.Requested);
                    }
                }

                // isFile is always true here because the non-file case returned earlier.
                if(isFile) {
                    FileType.ActionEnum a;
                    FileType.Entry e=FileType.Instance.Get(FileNameUtil.GetExtension(fileName));
                    // A cancelled or failed dialog puts the saved state back and queues nothing.
                    if(!ShowDownloadDialog(out a)) {
                        article.SetState(viewState);
                        return;
                    }

                    // With an existing file, NONE ends here and DOWNLOAD opens that file along
                    // with the thread's articles, if any. A new download is queued only when there
                    // is no file yet.
                    if(downloadFile != null) {
                        if(a==FileType.ActionEnum.NONE) {
                            return;
                        } else if(a==FileType.ActionEnum.DOWNLOAD) {
                            List<Article> arts=null;
                            if(thread!=null) arts=thread.Articles;
                            AppCommandsWindows.Instance.OpenFile(downloadFile, false, new List<string>(), arts);
                            return;
                        }
                    }
                    
                    // DOWNLOAD makes the finished download run the file. NONE only downloads it.
                    // The task is started and then handed to the scheduler through MoveTasks.
                    TaskDownload td=new TaskDownload(groupName, thread.MessageID, thread.Title, article);
                    if(a==FileType.ActionEnum.DOWNLOAD) td.ActionFinished=TaskDownload.ActionFinishedEnum.RUN_FILE;
                    td.Start();
                    List<Task> l=new List<Task>();
                    l.Add(td);
                    TaskDownloadScheduler.Instance.MoveTasks(l, true);
                }
            } catch(Exception ex) {
                // Any failure puts the saved state back so the article is not left marked as
                // requested.
                article.SetState(viewState);
            } finally {
            }
        }
        
        /*--- ShowDownloadDialog ---------------------------------------------*/
        private bool ShowDownloadDialog(out FileType.ActionEnum action) {
            // NONE is assigned first so the out parameter is set on every return path.
            action=FileType.ActionEnum.NONE;
            try {
                // The dialog runs through ZalraDor.Instance.Invoke. A null result, from cancel or
                // an exception, is reported as false.
                object i=ZalraDor.Instance.Invoke(new ShowDownloadDialgDlg(ShowDownloadDialogI));
                if(i==null) return false;
                action=(FileType.ActionEnum)i;
                return true;
            } catch(Exception ex) {
                return false;
            }
        }
        
        private object ShowDownloadDialogI() {
            try {
                string file=NntpUtil.GetDownloadPath(article, groupName, fileName, thread.Title);
                using(DownloadFileForm dwFrm=new DownloadFileForm(groupName, fileName, file,
                                             fileSize, article, thread)) {
                    dwFrm.ShowDialog(ZalraDor.Instance);
                    if(!dwFrm.ResultOkClicked) return null;
                    // The Download choice maps to NONE (download only); the other OK choice maps
                    // to DOWNLOAD, which later runs the file.
                    return dwFrm.ResultDownload ? FileType.ActionEnum.NONE : FileType.ActionEnum.DOWNLOAD;
                }
            } catch(Exception ex) {
                return null;
            }
        }
        
        /*--- Decode ---------------------------------------------------------*/
        private string DecodeWithGui(string fileName) {
            // The path asked for may not be the one used, so the real path is read back from
            // GetDownloadPath. It is stored on the article so the next open takes the
            // existing-file route.
            string fileToSave=NntpUtil.GetDownloadPath(article, groupName, fileName, thread.Title);            
            ArticleDecoder fd=new ArticleDecoder();
            fd.UseFlatrate=UseFlatrate;
            // Progress is tracked under the thread's MessageID, with this task as the progress
            // owner.
            fd.Progress=DownloadProgress.GetEntry(thread.MessageID, groupName, true);
            fd.ProgressTask=this;
            fd.Decode(groupName, article, NntpClient.Priority.Normal, fileToSave);
            fileToSave=fd.GetDownloadPath();
            article.DownloadFile=fileToSave;
            return fileToSave;
        }

        /*--- OpenImageFile --------------------------------------------------*/
        private void OpenImageFile() {
            // All of the thread's articles from the spool go into the viewer's list, so the user
            // can step to the previous or next image. Selection and button state are updated only
            // after the list is filled.
            List<Article> list=SpoolFile.Instance.GetThreadArticles(groupName, thread);
            IImageViewer frm=PlatformSpecific.Instance.CreateImageViewer();
            frm.OpenImage(downloadFile, article.Subject);
            frm.ImageList.AddArticles(list);
            frm.ImageList.SetSelectedFile(downloadFile);
            frm.UpdatePreviousNextEnabled();
            frm.Show();
        }

        private delegate void OpenPar2FileDlg(string fileName);
        private void OpenPar2File() {
            // Without a decoded file there is nothing to open.
            if(downloadFile==null) return;
            List<Article> list=null;
            if(thread!=null) list=thread.Articles;
            Par2RepairManager.Instance.Open(downloadFile, list);
        }
        
        private void OpenNewzbinFile() {
            AppCommandsWindows.Instance.ImportNewzbinFile(downloadFile);
        }

        public override XImage GetIcon() {
            return article==null ? XImage.NONE :
                                   NntpUtil.GetArticleIcon(article, false, thread);
        }

        private delegate void OpenArchiveDlg(string file);
        
        private delegate object ShowDownloadDialgDlg();
    }
}
