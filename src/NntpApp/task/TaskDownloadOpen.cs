/*
 * Opens one article according to what it contains. It decodes the article, or reuses a file that
 * is already downloaded, to learn the file name and size. Non-file articles go to a
 * discussion-view task. Small images, .nzb, nfo, archive (when the platform supports rar) and
 * verify files are downloaded here and opened in a viewer, and playable audio is played or
 * streamed. Anything else asks the user, on the UI thread, whether to download or open. The answer
 * either opens the local file or queues a TaskDownload. The article's view state is Pending while
 * the task works and is restored on abort, on exceptions and in the discussion and audio branches.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO;

using NntpApp.forms;
using NntpApp.nntp;
using NntpApp.par;
using NntpApp.util;

namespace NntpApp.task {
public class TaskDownloadOpen : Task {
	/// <summary>
	/// Passed to the decoder in DownloadFile and assigned back after the first decode.
	/// </summary>
	public bool UseFlatrate = true;
	private string groupName;
	private Garnefen thread;
	private Article article;
	/// <summary>
	/// Captured at the start of Run so every exit path can put the article back into its previous
	/// state.
	/// </summary>
	private ViewState originalState;
	private bool isFile;
	private long fileSize;
	private string fileName;
	private string downloadedFile;

	private const int KByte = 1024;

	public TaskDownloadOpen(string groupName, Garnefen thread, Article article) {
		// The name resolved through article.GetNewsgroup is the one used for all decoding and
		// download paths.
		this.groupName = article.GetNewsgroup(groupName);
		this.thread = thread;
		this.article = article;

		Size = article.Size;
		Size = article.Size;
		Newsgroup = article.GetNewsgroup(groupName);
		Date = article.Date;
		Author = article.Author;
		QueueText = article.Subject;
	}

	public override void Run() {
		// Nothing is done when the article is already requested.
		if (article.IsRequested) {
			return;
		}
		originalState = article.GetState();
		downloadedFile = article.DownloadFile;
		// Pending is set only when a download is needed; an existing local file keeps its state.
		if (downloadedFile == null) {
			article.SetState(ViewState.Pending);
		}
		try {
			if (downloadedFile == null) {
				// This decode gets a null path and has UseFlatrate off; it supplies the IsFile,
				// FileSize and FileName values that the type checks below rely on.
				nntp.codec.ArticleDecoder decoder = new nntp.codec.ArticleDecoder();
				decoder.UseFlatrate = false;
				decoder.Decode(groupName, article, NntpClient.Priority.Normal,null);
				decoder.UseFlatrate = UseFlatrate;
				isFile = decoder.IsFile;
				fileSize = decoder.FileSize;
				fileName = decoder.FileName;
			} else {
				// local file
				isFile = true;
				fileSize = new FileInfo(downloadedFile).Length;
				fileName = FileNameUtil.GetFilenameWithoutFolder(downloadedFile);
			}

			// Not a file: restore the state and queue a forced discussion view with no queue text.
			if (!isFile) {
				article.SetState(originalState);
				List<Article> articleList = new List<Article>();
				articleList.Add(article);
				TaskViewDiscussion task = new TaskViewDiscussion(groupName, articleList);
				task.ForceOpen = true;
				task.QueueText = null;
				TaskManager.Instance.AddTask(task);
				return;
			}
			// Limits compare article.Size with KByte multiples, e.g. images must be under 5000 *
			// 1024 = 5,120,000.
			if (FileNameUtil.IsImageFile(fileName) && article.Size < 5000 * KByte) {
				if (downloadedFile == null) {
					downloadedFile = DownloadFile(fileName);
				}
				ThreadUtilWindows.RunInMainThreadWait(new ThreadStart(OpenImageViewer));
				return;
			}
			if (FileNameUtil.GetExtension(fileName) == ".nzb" && article.Size < 1000 * KByte) {
				if (downloadedFile == null) {
					downloadedFile = DownloadFile(fileName);
				}
				ThreadUtilWindows.RunInMainThreadWait(new ThreadStart(OpenNewzbinImport));
				return;
			}
			if (nntp.server.ServerNfo.IsNfoFile(fileName) && article.Size < 500 * KByte) {
				if (downloadedFile == null) {
					downloadedFile = DownloadFile(fileName);
				}
				// The nfo file is opened directly on this task's thread rather than through
				// RunInMainThreadWait.
				nntp.server.ServerNfoWindows.OpenNfoFile(downloadedFile);
				return;
			}
			if (PlatformSpecific.Instance.IsRarSupport && FileNameUtil.IsArchiveFile(fileName) && article.Size < 500*KByte) {
				if (downloadedFile == null) {
					downloadedFile = DownloadFile(fileName);
				}
				ThreadUtilWindows.RunInMainThreadWait(new ThreadStart(()=> 
					{ nntp.AppCommandsWindows.Instance.OpenArchive(downloadedFile); }));
				return;
			}
			if (nntp.verify.VerifyUtil.IsVerifyFile(fileName) && article.Size < 750 * KByte) {
				if (downloadedFile == null) {
					downloadedFile = DownloadFile(fileName);
				}
				ThreadUtilWindows.RunInMainThreadWait(new ThreadStart(OpenVerifyViewer));
				return;
			}
			// A file already on disk is played when the player accepts it and PlayFile succeeds.
			if (article.DownloadFile != null && nntp.audio.Player.CanPlayFile(article.DownloadFile) &&
					nntp.audio.PlayerWindows.PlayFile(article.DownloadFile)) {
				article.SetState(originalState);
				return;
			}
			if (nntp.audio.Player.CanStreamArticle(article, fileName)) {
				article.SetState(originalState);
				if (nntp.audio.PlayerWindows.PlayStream(article, groupName, thread.Title, thread.MessageID, fileName)) {
					return;
				}
				// Streaming failed, so the state returns to Pending and the code falls through to
				// the user dialog.
				article.SetState(ViewState.Pending);
			}

			if (isFile) {
				FileType.ActionEnum action;
				FileType.Entry fileentry = FileType.Instance.Get(FileNameUtil.GetExtension(fileName));
				// False means the dialog was cancelled or failed.
				if (!DoAskUser(out action)) {
					// Action Abort
					article.SetState(originalState);
					return;
				} else if (downloadedFile != null) {
					// file already downloaded
					if (action == FileType.ActionEnum.Download) {
						// download was already executed
						return;
					} else if (action == FileType.ActionEnum.Open) {
						// The thread's articles go along with the file when a thread is known;
						// otherwise null is passed.
						List<Article> articleList = null;
						if (thread != null) {
							articleList = thread.Articles;
						}
						AppCommandsWindows.Instance.OpenFile(downloadedFile,false,new List<string>(),articleList);
					}
				} else {
					// A new download is started and then handed to the download scheduler through
					// MoveTasks.
					TaskDownload task = new TaskDownload(groupName, thread.MessageID, thread.Title, article);
					if (action == FileType.ActionEnum.Open) {
						// Open File with System
						task.ActionFinished = TaskDownload.ActionFinishedEnum.Open;
					}
					task.Start();
					List<Task> taskList = new List<Task>();
					taskList.Add(task);
					TaskDownloadScheduler.Instance.MoveTasks(taskList, true);
				}
			}
		} catch (Exception) {
			// Any failure restores the state without reporting it.
			article.SetState(originalState);
		} finally {
		}
	}

	private delegate object DoAskUserDlg();

	/// <summary>
	/// The action defaults to Download so the out value is always set; the method returns false
	/// when the dialog yields null or Invoke throws.
	/// </summary>
	private bool DoAskUser(out FileType.ActionEnum action) {
		action = FileType.ActionEnum.Download;
		try {
			// Runs the dialog on the UI thread and blocks until it closes; the result is a boxed
			// action or null.
			object result = WinUtil.MainWindow.GetForm().Invoke(new DoAskUserDlg(_DoAskUser));
			if (result == null) {
				return false;
			}
			action = (FileType.ActionEnum)result;
			return true;
		} catch (Exception) {
			return false;
		}
	}

	private object _DoAskUser() {
		try {
			string downloadPath = NntpUtil.GetDownloadPath(article,groupName,fileName, thread.Title);
			using (DownloadFileForm form =
				new DownloadFileForm(groupName, fileName, downloadPath, fileSize, article, thread)) {
				form.ShowDialog(WinUtil.MainWindow.GetControl());
				// Null means the dialog was not confirmed; otherwise ResultDownload selects
				// Download and anything else selects Open.
				if (!form.ResultOkClicked) {
					return null;
				}
				if (form.ResultDownload) {
					return FileType.ActionEnum.Download;
				}
				return FileType.ActionEnum.Open;
			}
		} catch (Exception) {
			return null;
		}
	}

	/// <summary>
	/// The decoder may change the target path, so the path it reports after decoding is stored in
	/// article.DownloadFile and returned; a later Run then treats the article as a local file.
	/// </summary>
	private string DownloadFile(string filename) {
		string downloadPath = NntpUtil.GetDownloadPath(article,groupName,filename, thread.Title);
		nntp.codec.ArticleDecoder decoder = new nntp.codec.ArticleDecoder();
		decoder.UseFlatrate = UseFlatrate;
		decoder.Progress = DownloadProgress.GetEntry(thread.MessageID,groupName,true);
		decoder.ProgressTask = this;
		decoder.Decode(groupName, article, NntpClient.Priority.Normal, downloadPath);
		downloadPath = decoder.GetDownloadPath();
		article.DownloadFile = downloadPath;
		return downloadPath;
	}

	private delegate void OpenArchiveDlg(string filename);
	private delegate void OpenRarDlg(string filename);

	private void OpenImageViewer() {
		// The viewer gets the thread's articles as its image list with this file selected, so
		// previous/next can move through the thread.
		List<Article> articleList = SpoolFile.Instance.GetThreadArticles(groupName, thread);
		IImageViewer form = PlatformSpecific.Instance.GetImageViewer();
		form.OpenImage(downloadedFile, article.Subject);
		form.ImageList.AddArticles(articleList);
		form.ImageList.SetSelectedFile(downloadedFile);
		form.UpdatePreviousNextEnabled();
		form.Show();
	}

	private void OpenVerifyViewer() {
		if (downloadedFile == null) {
			return;
		}
		List<Article> articleList = null;
		if (thread != null) {
			articleList = thread.Articles;
		}
		Par2RepairManager.Instance.Open(downloadedFile,articleList);
	}

	private void OpenNewzbinImport() {
		AppCommandsWindows.Instance.ImportNewzbinFile(downloadedFile);
	}

	public override XImage GetIcon() {
		// XImage.None when there is no article.
		return article == null ? XImage.None : NntpUtil.GetArticleIcon(article, false, thread);
	}

	public override Article GetArticle() {
		return article;
	}
}
}
