/*
 * Downloads enough of an article to preview it, or reuses an existing file, while showing a
 * progress window and feeding a shared per-thread download-progress entry. Download runs on the
 * caller's thread and drives everything else: ShowForm and HideForm marshal to the main window
 * with Invoke, the decoder raises ProgressChanged, and closing the window calls FormClosed, which
 * cancels the decoder. The volatile fields and the lock on the progress entry are shared between
 * these paths. For large non-RAR files only the first 10 MiB of parts is fetched, into a preview
 * file.
 */
using System.Threading;
using System.IO;
using System;
using NntpApp.util;
using NntpApp.nntp;
using NntpApp.nntp.NntpClient;
using NntpApp.nntp.codec;
using NntpApp.forms;
using NntpApp.task;
using NntpApp.nntp.rar;


namespace ZalraDor.nntp {
	public class GarnefenPreviewDownload {
		private Article article;
		private Garnefen thread;
		/// <summary>
		/// Set and read from both the UI thread and the download thread, hence volatile.
		/// </summary>
		private volatile PreviewForm form;
		private volatile bool previewCanceled;
		private volatile ArticleDecoder decoder;
		private volatile Task progressTask;
		private volatile int previewProgress;
		private DownloadProgress.ProgressEntry progress;
		private long bytesRequired;
		private long bytesExpected;
		/// <summary>
		/// bytesRequired starts equal to bytesExpected and shrinks as progress is reported, so the
		/// finally block in Download adds only the bytes not yet counted to BytesDone.
		/// </summary>
		private long bytesDone;
		private DelayedTask uiTask;
		
		public GarnefenPreviewDownload(Article article, Garnefen thread) {
			this.form = null;
			this.previewCanceled = false;
			this.decoder = null;
			this.progressTask = null;
			this.previewProgress = 0;
			this.progress = null;
			this.bytesRequired = 0L;
			this.bytesExpected = 0L;
			this.bytesDone = 0L;
			this.article = article;
			this.thread = thread;
			this.uiTask = new DelayedTask(250, new ThreadStart(this.UpdateUI));
		}
		
		/// <summary>
		/// Returns a file path on success, "" when the user canceled mid-download, and null when
		/// the form could not be shown, the article is not a file, or decoding failed without a
		/// cancel.
		/// </summary>
		public string Download() {
			try {
				string downloadPath = this.article.DownloadFile;
				if (StringUtil.IsNotEmpty(downloadPath) && FileUtil.ExistsFile(downloadPath)) {
					return downloadPath;
				}
				string previewPath = this.GetPreviewTempFilename(this.thread.GarnefenID);
				if (FileUtil.ExistsFile(previewPath)) {
					return previewPath;
				}

				this.ShowForm();
				if (this.previewCanceled) {
					return null;
				}
				
				decoder = new ArticleDecoder();
				decoder.UseFlatrate = false;
				// This first decode has no target path; the later steps rely on it to fill IsFile
				// and FileName, which createArticle reads.
				decoder.Decode(thread.Newsgroup, article, Priority.USER, null);
				if (this.previewCanceled) {
					return "";
				}

				if (!decoder.IsFile) {
					return null;
				}
				
				progressTask = new Task();
				decoder.ProgressTask = progressTask;
				progressTask.ProgressChanged += new Task.ProgressChangedHandler(this.ProgressChanged);
				
				decoder.AddIncompleteExtension = false;
				Article tossitemArticleToDelete = createArticle(article);
				
				progress = DownloadProgress.GetEntry(thread.GarnefenID.ToString(), thread.Newsgroup, true);
				bytesExpected = tossitemArticleToDelete.Size;
				bytesRequired = bytesExpected;
				this.bytesDone = 0L;
				// Registers this download with the shared entry; the finally block undoes
				// CountActive and settles BytesTotal with BytesDone.
				lock (progress) {
					progress.BeginUpdate();
					progress.CountActive++;
					progress.BytesTotal += bytesRequired;
					progress.EndUpdate();
				}
				
				ViewState viewState = article.GetState();
				article.SetState(ViewState.DOWNLOADING);
				try {
					string folder;
					string filePath;
					if (decoder.StoreDownloadLocation) {
						folder = AppConfig.Instance.GetDownloadFolder(article, thread.Newsgroup, thread.Title);
						filePath = this.decoder.FileName;
						filePath = System.IO.Path.Combine(folder, FileNameUtil.FixDownloadFilename(filePath) + ".incomplete");
					} else {
						folder = FileNameUtil.GetFolder(previewPath);
						filePath = System.IO.Path.Combine(folder, FileNameUtil.GetFilenameWithoutFolder(previewPath) + ".incomplete");
					}
					FileUtil.CreateDownloadFolder(folder);
					decoder.Decode(article.Newsgroup, tossitemArticleToDelete, Priority.USER, filePath);
				} finally {
					// The old state is restored only if nothing else changed it during the decode.
					if (article.GetState() == ViewState.DOWNLOADING) {
						article.SetState(viewState);
					}
				}
				
				if (this.previewCanceled) {
					return "";
				}
				return decoder.GetDownloadPath();
			} catch (Exception e) {
				AppLog.Log("GarnefenPreviewDownload.Get", e);
				if (this.previewCanceled) {
					return "";
				} else {
					return null;
				}
			} finally {
				if (this.progress != null) {
					lock (this.progress) {
						progress.BeginUpdate();
						progress.CountActive--;
						progress.BytesDone += this.bytesRequired;
						progress.EndUpdate();
					}
				}
				HideForm();
			}
		}
		
		/// <summary>
		/// For id 42 this gives &lt;download folder&gt;/_preview_/file_42.incomplete.
		/// </summary>
		private string GetPreviewTempFilename(long garnefenID) {
			string tempFolder = System.IO.Path.Combine(AppConfig.Instance.GetDownloadFolder(), "_preview_");
			return System.IO.Path.Combine(tempFolder, "file_" + garnefenID + ".incomplete");
		}
		
		private void ShowForm() {
			WinUtil.MainWindow.GetForm().Invoke(new ThreadStart(this.ShowForm1));
		}
		
		private void ShowForm1() {
			try {
				this.form = new PreviewForm(thread.NiceTitle);
				this.form.Closed += new System.EventHandler(this.FormClosed);
				WinUtil.MainWindow.GetForm().AddOwnedForm(this.form);
				this.form.Show();
			} catch (Exception) {
				this.form = null;
				// Marks the preview canceled so Download returns null right after ShowForm.
				this.previewCanceled = true;
			}
		}
		
		private void HideForm() {
			if (this.form == null) {
				return;
			}
			try {
				WinUtil.MainWindow.GetForm().Invoke(new ThreadStart(this.HideForm1));
			} catch (Exception) {
			}
		}
		
		private void HideForm1() {
			try {
				if (this.form != null && !this.form.IsDisposed) {
					this.form.Close();
				}
				this.form = null;
			} catch (Exception) {
			}
		}
		
		/// <summary>
		/// Closing the window by hand aborts a running decode; HideForm's own Close also raises
		/// this, after the download is over.
		/// </summary>
		private void FormClosed(object sender, System.EventArgs e) {
			this.previewCanceled = true;
			if (decoder != null) {
				decoder.Cancel();
			}
		}
		
		private void ProgressChanged(NntpApp.task.Task task) {
			lock (progress) {
				int p = task.Progress;
				if (p < 0) {
					p = 0;
				} else if (p > 100) {
					p = 100;
				}
				// bytesExpected is long, so the product is computed in long. Example:
				// bytesExpected 10,485,760 and p 30 give 3,145,728; if 2,097,152 was counted
				// before, bytesCurr is 1,048,576.
				long bytesDone = p * bytesExpected / 100;
				long bytesCurr = bytesDone - this.bytesDone;
				this.bytesDone = bytesDone;
				bytesRequired -= bytesCurr;
				progress.BeginUpdate();
				progress.BytesDone += bytesCurr;
				progress.EndUpdate();
			}
			this.uiTask.Run();
		}

		private void UpdateUI() {
			WinUtil.MainWindow.GetForm().Invoke(new ThreadStart(this.UpdateUI1));
		}

		private void UpdateUI1() {
			try {
				if (this.previewCanceled || this.form == null || this.form.IsDisposed || this.progressTask == null) {
					return;
				}
				int p = this.progressTask.Progress;
				// The bar only moves forward; a lower reported value is ignored.
				if (p > this.previewProgress) {
					this.previewProgress = p;
					this.form.SetProgress(p);
				}
			} catch (Exception) {
			}
		}

		private Article createArticle(Article a) {
			if (UnRarUtil.IsRarFile(this.decoder.FileName)) {
				return a;
			}
			// 20 << 20 is 20 MiB and 10 << 20 is 10 MiB; the partial article is stored under the
			// preview path because StoreDownloadLocation is turned off.
			if (a.Size >= 20 << 20) {
				decoder.StoreDownloadLocation = false;
				return createArticlePart(a, 10 << 20);
			}
			return a;
		}
		
		private Article createArticlePart(Article a, long size) {
			ArticleMultipart p = new ArticleMultipart();
			p.Author = a.Author;
			p.Date = a.Date;
			p.MessageID = a.MessageID;
			p.Size = 0;
			p.Subject = a.Subject;
			p.TotalParts = a.CountParts();
			// Parts are added in order, skipping missing ones, until the limit is reached. With 4
			// MiB parts, size goes 6, 2, then -2 MiB, so three parts (12 MiB) are taken.
			// TotalParts keeps the full count.
			for (int i = 1, end = a.CountParts(); i <= end; ++i) {
				Article part = a.GetPart(i);
				if (part != null) {
					p.Size += part.Size;
					size -= part.Size;
					p.Add(part, i);
					if (size <= 0) {
						break;
					}
				}
			}
			return p;
		}
	}
}
