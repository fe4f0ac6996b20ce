using System;
using System.Threading;
using System.Windows.Forms;
using NntpApp;
using NntpApp.codec;
using NntpApp.forms;
using NntpApp.task;
using NntpApp.util;
using NntpApp.nntp.server;
using NntpApp.nntp;
using Article = NntpApp.nntp.Article;
using Garnefen = NntpApp.nntp.Garnefen;
using System.IO;
using NntpApp.nntp.rar;

namespace NntpApp.nntp
{
  /// Download single file group article, handling all progress forms.
  /// @param article Article to download.
  /// @param garnefen Garnefen that provides custom file storage locations.
  public class GarnefenPreviewDownload
  {
    /// Article to download.
    Article article;

    /// Garnefen that provides custom file storage locations.
    Garnefen garnefen;

    /// Progress form.
    private volatile PreviewForm previewForm;

    /// Has download been canceled.
    private volatile bool isCanceled;

    /// Article decode file transfer.
    private volatile ArticleDecoder decoder;

    /// Incremental download progress task.
    private volatile Task downloadTask;

    /// Download task progress.
    private volatile int downloadTaskProgress;

    /// Preview download progress entry.
    private DownloadProgress.ProgressEntry progressEntry;

    /// Total number of bytes to download for aricle.
    long totalBytes;

    /// Total number of bytes for all downloads.
    long totalBytesAll;

    /// Number of bytes downloaded to this point.
    long bytesLast;

    /// Delayed task processor.
    DelayedTask delayedTask;

    /// Build object.
    /// @param thread File group.
    public GarnefenPreviewDownload(Article article, Garnefen thread)
    {
      this.article = article;
      this.garnefen = thread;

      // Delayed task processor.
      delayedTask = new DelayedTask(250, new ThreadStart(DelayedInformProgressTask));
    }

    /// Download article.
    /// @return Local file name to play, or null if failed, or "" if user canceled.
    public string Download()
    {
      try
      {
        // Is the download file location known?
        string file = article.DownloadFile;
        // A file already saved by a normal download is played directly, with no progress form.
        if (StringUtil.IsNotEmpty(file) && FileUtil.ExistsFile(file))
        {
          return file;
        }

        // Is it cached?
        string previewFile = GetPreviewFile(garnefen.GarnefenID);
        if (FileUtil.ExistsFile(previewFile))
        {
          return previewFile;
        }

        // Show download progress form.
        CreatePreviewForm();

        // Check user cancel after form initialization.
        if (isCanceled) return null;

        // (Re)cretate decoder.
        decoder = new ArticleDecoder();
        decoder.UseFlatrate = false;

        // Decode article without storing it.
        decoder.Decode(garnefen.Newsgroup, article, NntpClient.Priority.NORMAL, null);
        if (isCanceled) return ""; // cancel
        if (!decoder.IsFile) return null; // error

        // Assign user controls.
        downloadTask = new Task();
        decoder.ProgressTask = downloadTask; // download progress report
        downloadTask.ProgressChanged += new Task.ProgressChangedHandler(DisplayProgress);
        // The decoder writes straight to its final name, so the path it returns can be played.
        decoder.AddIncompleteExtension = false; // to be replaced by final name

        // Record progress.
        Article downloadArticle = PreparePartialByteStream(article);
        this.progressEntry = DownloadProgress.GetEntry(garnefen.GarnefenID.ToString(), garnefen.Newsgroup, true);
        totalBytes = downloadArticle.Size;
        totalBytesAll = totalBytes;
        bytesLast = 0;

        // Update active count.
        lock (progressEntry)
        {
          progressEntry.BeginUpdate();
          progressEntry.CountActive += 1;
          // The whole article size is added up front; DisplayProgress then moves it into BytesDone
          // bit by bit.
          progressEntry.BytesTotal += totalBytesAll;
          progressEntry.EndUpdate();
        }

        // Set downloading.
        ViewState article_restoreState = article.GetState();
        article.SetState(ViewState.Downloading); // reset by ArticleWindow, TextWindow, PictureWindow
        try
        {
          string folder;
          string path;
          // Special case artificial download file location.
          // This assumes ArticleWindow in ArticleForm extracts files to DownloadFolder.
          if (decoder.StoreDownloadLocation)
          {
            folder = AppConfig.Instance.GetDownloadFolder(article, garnefen.Newsgroup, garnefen.Title);
            path = decoder.FileName;
            path = System.IO.Path.Combine(folder,
              FileNameUtil.FixDownloadFilename(path) + ".preview");
          }
          else
          {
            // Create preview folder because the decoder might be a either partial or complete download,
            // and that decision is deferred to bytestream length.
            folder = FileNameUtil.GetFolder(previewFile);
            path = System.IO.Path.Combine(folder,
              FileNameUtil.GetFilenameWithoutFolder(previewFile) + "_PreviewPart1_");
          }

          FileUtil.CreateFolder(folder);
          decoder.Decode(article.Newsgroup, downloadArticle, NntpClient.Priority.NORMAL, path);
        }
        finally
        {
          // Restore download marker.
          if (article.GetState() == ViewState.Downloading)
          {
            article.SetState(article_restoreState);
          }
        }
        if (isCanceled) return "";

        return decoder.GetDownloadPath();
      }
      catch (Exception ex)
      {
        // Report this error.
        AppLog.Log("GarnefenPreviewDownload.Download", ex);
        // Errors caused by canceling are reported as a cancel, not a failure.
        return isCanceled ? "" : null;
      }
      finally
      {
        // Update active count.
        if (progressEntry != null)
        {
          lock (progressEntry)
          {
            progressEntry.BeginUpdate();
            progressEntry.CountActive -= 1;
            // Adds whatever part of totalBytesAll is not yet reported, so BytesDone ends up
            // matching BytesTotal even on cancel or error.
            progressEntry.BytesDone += totalBytesAll; // artificially
            progressEntry.EndUpdate();
          }
        }

        // Removing the form after canceling raises Closed again, which only sets the cancel flag
        // that is already set.
        RemovePreviewForm();
      }
    }

    /// Get preview download file.
    /// @param garnefen File group ID to produce local unique download file path.
    private string GetPreviewFile(long garnefen)
    {
      // We want a location that is safe across multiple threads.
      string downloadsSubFolder = System.IO.Path.Combine(AppConfig.Instance.GetDownloadFolder(), "preview");

      // Build file name from the file group ID.
      return System.IO.Path.Combine(downloadsSubFolder, "garnefen_" + garnefen + ".tmp");
    }

    #region form delegates

    /// Create and show form, in main thread.
    private void CreatePreviewForm()
    {
      ZalraDor.Instance.Invoke(new ThreadStart(CreatePreviewForm2));
    }

    /// Create and show form, actually.
    private void CreatePreviewForm2()
    {
      try
      {
        previewForm = new PreviewForm(garnefen.NiceTitle);
        previewForm.Closed += new EventHandler(previewForm_Closed);
        ZalraDor.Instance.AddOwnedForm(previewForm);
        previewForm.Show();
      }
      catch (Exception)
      {
        previewForm = null;
        isCanceled = true;
      }
    }

    /// Remove previewForm, if it exists.
    private void RemovePreviewForm()
    {
      if (previewForm == null) return;
      try
      {
        ZalraDor.Instance.Invoke(new ThreadStart(RemovePreviewForm2));
      }
      catch (Exception)
      {
        // Message pump is not running.
      }
    }

    /// Remove preview form, and close it.
    private void RemovePreviewForm2()
    {
      try
      {
        // Close form unless it is already disposed.
        if (previewForm != null && !previewForm.IsDisposed)
        {
          previewForm.Close();
        }
        previewForm = null;
      }
      catch (Exception)
      {
      }
    }

    /// preview was canceled.
    private void previewForm_Closed(object sender, EventArgs e)
    {
      // Closing the form, by the user or by RemovePreviewForm, is treated as a cancel.
      isCanceled = true;
      if (decoder != null)
      {
        decoder.Cancel();
      }
    }
    #endregion

    #region event delegates

    /// Display incremental progress.
    private void DisplayProgress(Task task)
    {
      lock (progressEntry)
      {
        int progress = task.Progress;
        // Progress is clamped to 0 to 100. For example, with totalBytes of 10 MB, 30% gives 3 MB,
        // and a step from 20% to 30% adds 1 MB.
        if (progress < 0) progress = 0; else if (progress > 100) progress = 100;
        long bytesNow = (progress * totalBytes / 100);
        long bytesNext = bytesNow - bytesLast;
        bytesLast = bytesNow;
        // This counts down to what remains unreported, which the finally block in Download adds
        // on.
        this.totalBytesAll -= bytesNext; // => 0

        progressEntry.BeginUpdate();
        progressEntry.BytesDone += bytesNext;
        progressEntry.EndUpdate();
      }

      // Update form of progress.
      delayedTask.Run();
    }

    /// Update progress in GUI form.
    private void DelayedInformProgressTask()
    {
      ZalraDor.Instance.Invoke(new ThreadStart(DelayedInformProgressTask2));
    }

    /// Update progress in GUI form.
    private void DelayedInformProgressTask2()
    {
      try
      {
        // Ignore if canceled or form has been closed.
        if (isCanceled || previewForm == null || previewForm.IsDisposed || downloadTask == null)
        {
          return;
        }

        // Only report increasing progress.
        int progress = downloadTask.Progress;
        // The form's progress never moves backwards, even if the task reports a lower value.
        if (progress> downloadTaskProgress)
        {
          downloadTaskProgress = progress;
          previewForm.SetProgress(progress);
        }
      }
      catch (Exception)
      {
        // Main form has been closed.
      }
    }
    #endregion

    /// Reduce a large article that is not a rar file to its first parts.
    /// @param article Complete article.
    /// @return Subset of article.
    private Article PreparePartialByteStream(Article article)
    {
      // Check if is is a real rar file upfront. It avoids reducing partial part1 rar byte stream.
      if (UnRarUtil.IsRarFile(decoder.FileName)) return article;

      // Articles of 20 MB or more are cut to about their first 10 MB of parts.
      if (article.Size >= 20 * 1024 * 1024)
      {
        // This avoids downloading to the wrong location by accident.
        decoder.StoreDownloadLocation = false;

        return CreatePartialArticle(article, 10 * 1024 * 1024);
      }
 
      // Get complete article.
      return article;
    }

    /// Create article with total number of bytes, as possible to exceed maxSize.
    /// @param article Complete article.
    /// @return Complete or partial article.
    private Article CreatePartialArticle(Article article, long maxSize)
    {
      // Sum up bytes in subset, until maxSize is reached.
      ArticleMultipart partial = new ArticleMultipart();

      // Meta information
      partial.Author = article.Author;
      partial.Date = article.Date;
      partial.MessageID = article.MessageID;
      partial.Size = 0;
      partial.Subject = article.Subject;

      // Subset of parts.
      partial.TotalParts = article.CountParts();
      int n = article.CountParts();
      for (int i = 1; i <= n; i++)
      {
        Article part = article.GetPart(i);
        if (part == null) continue;

        partial.Size = partial.Size + part.Size;

        maxSize -= part.Size;
        partial.Add(part, i);
        // Parts are added until maxSize is used up, so the result can go past it by up to one
        // part. Missing parts are skipped.
        if (maxSize <= 0) break;
      }

      return partial;

    }

  }
}
