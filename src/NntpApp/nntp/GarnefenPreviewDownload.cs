/*
 * Downloads a single article for preview and returns the local path, or null on failure, or an
 * empty string if the user cancelled. An already downloaded file or a cached preview file is
 * returned at once. Otherwise a progress window opens on the UI thread. A first decode learns the
 * file name and type, and a second decode writes the data, possibly cut to its first parts, to a
 * ".tmp" path. Progress is fed into a shared DownloadProgress entry: bytes are added to its total
 * up front, and whatever is still unreported is added as done in the finally block, so the entry
 * balances on every exit.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using NntpApp.forms;
using NntpApp.nntp;
using NntpApp.nntp.codec;
using NntpApp.nntp.rar;
using NntpApp.task;
using NntpApp.util;

namespace NntpApp.nntp
{
	public class GarnefenPreviewDownload
	{
		private Article article;
		private Garnefen thread;

		/// <summary>
		/// Volatile because the UI thread (form_Closed, UpdateProgress) and the download thread
		/// both read and write these.
		/// </summary>
		private volatile PreviewForm form;
		private volatile bool canceled = false;
		private volatile ArticleDecoder decoder;
		private volatile Task task;
		private volatile int progress;

		/// <summary>
		/// progressBytesLeft is the part of progressBytesTotal not yet reported as done; the
		/// finally block reports it.
		/// </summary>
		private DownloadProgress.ProgressEntry progressEntry;
		private long progressBytesLeft;
		private long progressBytesTotal;
		private long progressBytesLast;
		private DelayedTask delayedUpdateProgress;

		public GarnefenPreviewDownload(Article article,Garnefen thread)
		{
			this.article = article;
			this.thread = thread;

			delayedUpdateProgress = new DelayedTask(250,new ThreadStart(UpdateProgress));
		}

		public string Download()
		{
			try {
				string file = article.DownloadFile;
				if (StringUtil.IsNotEmpty(file) && FileUtil.ExistsFile(file)) return file;

				string path = GetPreviewPath(thread.GarnefenID);
				if (FileUtil.ExistsFile(path)) return path;

				OpenPreviewForm();
				if (canceled) return null;

				decoder = new ArticleDecoder();
				decoder.UseFlatrate = false;
				decoder.Decode(thread.Newsgroup,article,NntpClient.Priority.LOW,null);
				// This decode has no target path; its IsFile and FileName results decide whether
				// and how the real download proceeds.
				if (canceled) return string.Empty;
				if (!decoder.IsFile) return null;

				this.task = new Task();
				decoder.ProgressTask = this.task;
				this.task.ProgressChanged += new Task.ProgressChangedHandler(ProgressChanged);

				decoder.AddIncompleteExtension = false;
				Article narticle = CreatePreviewArticle(article);

				progressEntry = DownloadProgress.GetEntry(thread.GarnefenID.ToString(),thread.Newsgroup,true);
				progressBytesTotal = narticle.Size;
				progressBytesLeft = progressBytesTotal;
				progressBytesLast = 0;
				lock (progressEntry) {
					progressEntry.BeginUpdate();
					progressEntry.CountActive += 1;
					progressEntry.BytesTotal += progressBytesLeft;
					progressEntry.EndUpdate();
				}

				ViewState state0 = article.GetState();
				// The original state is restored only if nothing else changed the state during the
				// download.
				article.SetState(ViewState.PREVIEW);

				try {
					string folder,filepath;
					if (decoder.StoreDownloadLocation) {
						folder = AppConfig.Instance.GetDownloadFolder(article,thread.Newsgroup,thread.Title);
						filepath = decoder.FileName;
						filepath = Path.Combine(folder,FileNameUtil.FixDownloadFilename(filepath)+".tmp");
					}
					else {
						// Truncated previews go to the per-thread preview path, which later calls
						// find and reuse.
						folder = FileNameUtil.GetFolder(path);
						filepath = Path.Combine(folder,FileNameUtil.GetFilenameWithoutFolder(path)+".tmp");
					}
					FileUtil.CreateFolder(folder);
					decoder.Decode(article.Newsgroup,narticle,NntpClient.Priority.LOW,filepath);
				}
				finally {
					if (article.GetState()==ViewState.PREVIEW) {
						article.SetState(state0);
					}
				}
				if (canceled) return string.Empty;

				return decoder.GetDownloadPath();
			}
			catch (Exception bug) {
				AppLog.Log("GarnefenPreviewDownload",bug);
				if (canceled) return string.Empty;
				return null;
			}
			finally {
				// progressEntry is only set once the download is under way, so early returns skip
				// this adjustment.
				if (progressEntry!=null) {
					lock (progressEntry) {
						progressEntry.BeginUpdate();
						progressEntry.CountActive -= 1;
						progressEntry.BytesDone += progressBytesLeft;
						progressEntry.EndUpdate();
					}
				}
				ClosePreviewForm();
			}
		}

		private string GetPreviewPath(long threadID)
		{
			string folder = Path.Combine(AppConfig.Instance.GetDownloadFolder(),"preview");
			return Path.Combine(folder,"preview_"+threadID+".mpg");
		}

		private void OpenPreviewForm()
		{
			ThreadUtilWindows.RunInMainThreadWait(delegate () {
				try {
					form = new PreviewForm(thread.NiceTitle);
					form.Closed += new EventHandler(form_Closed);
					WinUtil.MainWindow.GetForm().AddOwnedForm(form);
					form.Show();
				}
				catch (Exception bug) {
					AppLog.Log(bug);
					form = null;
					// If the window cannot be shown, the download is cancelled and Download
					// returns null.
					canceled = true;
				}
			});
		}

		private void ClosePreviewForm()
		{
			if (form==null) return;
			try {
				ThreadUtilWindows.RunInMainThreadWait(delegate () {
					try {
						if (form!=null && !form.IsDisposed) form.Close();
						form = null;
					}
					catch {
					}
				});
			}
			catch {
			}
		}

		private void form_Closed(object sender,EventArgs e)
		{
			// Closing the window is the cancel signal; the decoder may still be null if the first
			// decode has not started.
			canceled = true;
			if (decoder!=null) {
				decoder.Cancel();
			}
		}

		private void ProgressChanged(Task task)
		{
			lock (progressEntry) {
				int progress = task.Progress;
				if (progress<0) progress = 0;
				else if (progress>100) progress = 100;

				// Example: a 10485760-byte total at 30% gives 3145728. Only the difference from
				// the previous report is added, so repeated reports are not counted twice.
				long bytesDone = progress*progressBytesTotal/100;
				long bytesDoneDiff = bytesDone-progressBytesLast;

				progressBytesLast = bytesDone;
				progressBytesLeft -= bytesDoneDiff;
				progressEntry.BeginUpdate();
				progressEntry.BytesDone += bytesDoneDiff;
				progressEntry.EndUpdate();
			}
			// Window updates are routed through the delayed task rather than done on every
			// progress event.
			delayedUpdateProgress.Run();
		}

		private void UpdateProgress()
		{
			ThreadUtilWindows.RunInMainThreadWait(delegate () {
				try {
					if (canceled || form==null || form.IsDisposed || task==null) return;
					int progress = task.Progress;
					// The bar only moves forward, even if a later report is lower.
					if (progress>this.progress) {
						this.progress = progress;
						form.SetProgress(progress);
					}
				}
				catch {}
			});
		}

		private Article CreatePreviewArticle(Article article)
		{
			// RAR data is never cut, since extraction needs the whole part.
			if (UnRarUtil.IsRarFile(decoder.FileName)) return article;

			// Example: a 50 MiB article with 768000-byte parts keeps 14 parts (10752000 bytes),
			// because 13 parts stay below 10 MiB.
			if (article.Size>=20*1024*1024) {
				decoder.StoreDownloadLocation = false;
				return LimitSize(article,10*1024*1024);
			}
			return article;
		}

		private Article LimitSize(Article article,long maxSize)
		{
			ArticleMultipart narticle = new ArticleMultipart();
			narticle.Author = article.Author;
			narticle.Date = article.Date;
			narticle.MessageID = article.MessageID;
			narticle.Size = 0;
			narticle.Subject = article.Subject;

			int n = article.CountParts();
			narticle.TotalParts = n;
			// Missing parts are skipped without using up the limit, and TotalParts keeps the
			// original count.
			for (int i=1;i<=n;i++) {
				Article part = article.GetPart(i);
				if (part!=null) {
					narticle.Size += part.Size;
					maxSize -= part.Size;
					narticle.Add(part,i);
					if (maxSize<=0) break;
				}
			}
			return narticle;
		}
	}
}
