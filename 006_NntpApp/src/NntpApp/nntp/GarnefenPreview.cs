using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using NntpApp;
using NntpApp.codec;
using NntpApp.forms;
using NntpApp.nntp.audio;
using NntpApp.nntp.rar;
using NntpApp.nntp.server;
using NntpApp.nntp.video;
using NntpApp.task;
using NntpApp.util;

namespace NntpApp.nntp
{
  /// Try to find playable file in a garnefen and start it when it's downloaded.
  /// Implements play while download for larger movies. 
  /// Do not use RPC thread in remotable classes.
  public class GarnefenPreview
  {
    private static readonly XResource res = new XResource("nntp.GarnefenPreview");

    /// Maximum number of attempts.
    private const int maxAttempts = 3;

    /// Are thread files being loaded.
    private static Set<long> inProgress = new Set<long>();

    /// Garnefen we're previewing.
    private long threadID;

    #region init

    /// Fetch garnefen preview.
    public GarnefenPreview(long threadID)
    {
      this.threadID = threadID;
      // Do the rest in thread, since it may take some time, and we don't want to stop the download
      ThreadUtil.StartThread("nntp.GarnefenPreview", new ThreadStart(LoadFiles));
    }
    #endregion

    #region GarnefenPreview
    /// Load files in thread.
    private void LoadFiles()
    {
      AppLog.Trace("GarnefenPreview", "garnefenID=" + threadID);
      lock (inProgress)
      {
        // A second preview of the same garnefen started while the first is still running returns
        // here without showing an error, because started stays false only inside the try.
        if (!inProgress.Add(threadID)) return;
      }

      // Any path that returns without setting this, including no files found or an empty group,
      // ends in the error message shown in the finally block.
      bool started = false;
      try
      {
        // Show hourglass.
        WinUtil.SetBusy(ZalraDor.Instance, true);
        // Set GUI language, because this is a new thread.
        Program.SetLanguage();

        // Find thread files.
        List<Article> articles;
        Garnefen garnefen;
        // All retries failed; articles stays null and the finally block reports the error.
        if (!GetThreadFiles(threadID, out articles, out garnefen)) return;

        // No file found.
        if (articles == null || articles.Count == 0) return;

        // Special case audio file group.
        if (garnefen != null && garnefen.IsGarnefenType(Garnefen.NThreadTypeEnum.audio))
        {
          // Play immediately, no download progress bar.
          AppLog.Trace("GarnefenPreview.LoadFiles", "GarnefenObject");
          AudioPlayerObject fileObject = AudioPlayerObject.FromGarnefen(garnefen, articles);
          AppLog.Trace("GarnefenPreview.LoadFiles", "play " + fileObject.GetTitle());
          AppLog.Trace("GarnefenPreview.LoadFiles", "AudioPlayerObject.Play");
          AudioPlayer.Instance.Play(fileObject);
          started = true;
          return;
        }

        // Sorting by subject makes PreviewMovies pick the first movie by subject order and
        // GetFirstCompleteArchive return the earliest matching volume.
        Article.SortBySubject(articles);

        // Decide kind of preview.
        List<Article> archives = new List<Article>();
        List<Article> audio = new List<Article>();
        List<Article> images = new List<Article>();
        List<Article> movies = new List<Article>();
        foreach (Article article in articles)
        {
          // Ignore text (picture description or sample).
          if (NntpUtil.IsMaybeTextMessage(article)) continue;

          string subject = article.Subject.ToLower();
          // Archive checks come first, so a subject like "movie.avi.001" counts as an archive even
          // though it also matches a movie extension.
          if (FileNameUtil.IsArchiveArticle(article) || IsPart01(article))
          {
            archives.Add(article);
          }
          else if (NntpUtil.IsAnyExtension(subject, NntpUtil.ExtensionAudio))
          {
            audio.Add(article);
          }
          else if (NntpUtil.IsAnyExtension(subject, NntpUtil.ExtensionImage))
          {
            images.Add(article);
          }
          else if (NntpUtil.IsAnyExtension(subject, NntpUtil.ExtensionMovie))
          {
            movies.Add(article);
          }
        }

        // Calculate file group sizes.
        long sizeAll = SumSize(articles);
        long sizeArchives = SumSize(archives);
        long sizeAudio = SumSize(audio);
        long sizeImages = SumSize(images);
        long sizeMovies = SumSize(movies);

        // Play images when half the file group is images and there's more than one image.
        if (sizeImages > sizeAll / 2 && images.Count > 1)
        {
          AppLog.Trace("GarnefenPreview.LoadFiles", "preview images");
          ZalraDor.Instance.Invoke(new Delegate_ListArticleGarnefen(PreviewImages), new object[] { images, garnefen });
          started = true;
          return;
        }

        // Play playlist.
        if (sizeAudio > sizeAll / 2 && audio.Count >= 1)
        {
          AppLog.Trace("GarnefenPreview.LoadFiles", "preview audio");
          ZalraDor.Instance.Invoke(new Delegate_ListArticleGarnefen(PreviewPlaylist), new object[] { audio, garnefen });
          started = true;
          return;
        }

        // Play movie.
        if (sizeMovies > sizeAll / 2)
        {
          AppLog.Trace("GarnefenPreview.LoadFiles", "preview movies");
          if (PreviewMovies(movies, garnefen))
          {
            started = true;
          }
          return;
        }

        // Play archive movie.
        if (sizeArchives > sizeAll / 2)
        {
          // Skip archives that hold mostly samples.
          if (ContainsMostlySamples(archives)) return;

          AppLog.Trace("GarnefenPreview.LoadFiles", "preview archive");
          if (PreviewArchives(archives, garnefen, movies))
          {
            started = true;
          }
        }
      }
      catch (Exception ex)
      {
        AppLog.Log("GarnefenPreview.LoadFiles", ex);
      }
      finally
      {
        // Hide hourglass.
        WinUtil.SetBusy(ZalraDor.Instance, false);

        lock (inProgress)
        {
          inProgress.Remove(threadID);
        }

        // Show error.
        if (!started) ShowError();
      }
    }

    /// Determine if sample files make up most of the article sizes.
    private bool ContainsMostlySamples(List<Article> articles)
    {
      long sizeSample = 0, sizeMain = 0;
      foreach (Article article in articles)
      {
        if (article.Subject.ToLower().IndexOf("sample") != -1)
        {
          sizeSample += article.Size;
        }
        else
        {
          sizeMain += article.Size;
        }
      }
      // A tie counts as main content, so an archive set that is half samples is still previewed.
      return sizeSample > sizeMain;
    }

    /// Play images.
    /// @param articles May include text files, which is excluded inside.
    private void PreviewImages(List<Article> articles, Garnefen garnefen)
    {
      try
      {
        ArticleCommands commands = new ArticleCommandsVirtual(articles, garnefen);
        commands.SlideshowAll();
      }
      catch (Exception ex)
      {
        AppLog.Log("GarnefenPreview.PreviewImages", ex);
      }
    }

    /// Play playlist.
    private void PreviewPlaylist(List<Article> articles, Garnefen garnefen)
    {
      try
      {
        ArticleCommands commands = new ArticleCommandsVirtual(articles, garnefen);
        commands.OpenPlaylist();
      }
      catch (Exception ex)
      {
        AppLog.Log("GarnefenPreview.PreviewPlaylist", ex);
      }
    }

    /// @param Must contain at least one article.
    /// @return True if preview was started.
    private bool PreviewMovies(List<Article> articles, Garnefen garnefen)
    {
      // Guards the articles[0] read below, because PreviewArchives may call this with an empty
      // list.
      if (articles.Count == 0) return false;
      Article article = articles[0];

      // Try playing stream.
      if (IsStreamSpeedOk() && PlayerWindows.VLCPlayerInstalled())
      {
        // Streaming needs both a fast connection and VLC; otherwise part of the file is downloaded
        // first.
        return PlayerWindows.PlayStream(article, garnefen.Newsgroup, garnefen.Title, garnefen.GarnefenID.ToString(), null);
      }

      string file = DownloadFilePreview(article, garnefen);
      if (file == null)
      {
        // Download error.
        return false;
      }
      else if (file == "")
      {
        // User canceled.
        return true;
      }

      // Start playing file.
      return ShowMovieFile(file);
    }

    private bool IsStreamSpeedOk()
    {
      // Determine if stream speed is sufficiently fast.
      int connectionSpeed = AppConfig.Instance.GetConnectionSpeed();
      // 375000 bytes/s times 8 is 3,000,000 bits/s, so the threshold is 3 Mbit/s.
      return connectionSpeed >= 375000; // more than 3 Mbit/s = 375 kbytes/s
    }


    /// @param articlesMovie Optional.
    private bool PreviewArchives(List<Article> articles, Garnefen garnefen, List<Article> articlesMovie)
    {
      // Open archive with video clips, if they are available.
      if (articlesMovie.Count > 0)
      {
        // If the movie preview fails, this falls through to the archive volumes rather than giving
        // up.
        if (PreviewMovies(articlesMovie, garnefen))
        {
          return true;
        }
      }

      // Download first available archive volume.
      Article article = GetFirstCompleteArchive(articles);
      if (article == null) return false;

      string file = DownloadFilePreview(article, garnefen);
      if (file == null)
      {
        // Download error.
        return false;
      }
      else if (file == "")
      {
        // User canceled.
        return true;
      }

      // Check if the file is a rar file.
      if (!UnRarUtil.FileHasRarHeader(file))
      {
        // Start playing file.
        return ShowMovieFile(file);
      }

      // It's a rar file. Create a local version of incomplete rar file to use with playing rar file.
      string localFile = CreateLocalCopyOfIncompleteRarFile(file);
      // A null here means extraction produced nothing, so the downloaded volume is tried directly
      // only if unrar lists a playable file in it.
      if (localFile != null)
      {
        // Start playing.
        return ShowMovieFile(localFile);
      }

      // Start playing file.
      return RarExtracter.ContainsPlayableFiles(file, true) && ShowMovieFile(file);
    }

    /// If the file is rar file and incomplete, then this creates a local version of the rar file.
    /// A rar file is incomplete because of subsequent download of files in file group.
    /// Incomplete rar file gives unrar error message, unless we use local version for unrar decompression.
    private string CreateLocalCopyOfIncompleteRarFile(string file)
    {
      // These fields are read by unrar_MissingVolume while unrar runs, so they must be set before
      // Open.
      fileLength = new FileInfo(file).Length;
      partialFilePreviewPart1 = file + ".preview.1";
      partialFileLocalCopy = file + ".local.2";

      // Test if we have done this before.
      if (FileUtil.ExistsFile(partialFileLocalCopy))
      {
        return partialFileLocalCopy;
      }
      else if (FileUtil.ExistsFile(partialFilePreviewPart1))
      {
        return partialFilePreviewPart1;
      }

      // Extract the first playable file from the incomplete rar file.
      try
      {

        UnRarPassword unRarPassword = new UnRarPassword(file, true);
        Unrar unrar = PlatformSpecific.Instance.GetUnrarImplementation();
        unRarPassword.AddHandler(unrar);
        // Hitting the end of the partial first volume raises MissingVolume, which copies the
        // extracted part so far to the local copy.
        unrar.MissingVolume += new MissingVolumeHandler(unrar_MissingVolume);
        unrar.Open(file, Unrar.OpenMode.Extract);
        try
        {
          // Only the first entry that VLC supports is extracted; directories and other files are
          // skipped.
          while (unrar.ReadHeader())
          {
            if (unrar.CurrentFile.IsDirectory)
            {
              unrar.Skip();
              continue;
            }

            if (Player.SupportedByVLCPlayer(unrar.CurrentFile.FileName, false))
            {
              // Remove previous preview files.
              FileUtil.Delete(partialFilePreviewPart1);
              FileUtil.Delete(partialFileLocalCopy);

              // Extract playable file to preview file.
              unrar.Extract(partialFilePreviewPart1);
              break;
            }

            unrar.Skip();
          }
        }
        finally
        {
          unrar.Close();
        }
      }
      catch (Exception ex)
      {
        // Failure on the incomplete archive is expected, and whatever was extracted before it is
        // still used below.
        AppLog.Log("GarnefenPreview.CreateLocalCopyOfIncompleteRarFile", ex);
      }

      // Test if succeeded.
      if (FileUtil.ExistsFile(partialFileLocalCopy))
      {
        return partialFileLocalCopy;
      }
      else if (FileUtil.ExistsFile(partialFilePreviewPart1))
      {
        return partialFilePreviewPart1;
      }
      else
      {
        return null;
      }
    }

    /// When unrar fails to open rar file.
    private void unrar_MissingVolume(object sender, MissingVolumeEventArgs args)
    {
      // The copy happens only when unrar has already started writing the preview file.
      if (!FileUtil.ExistsFile(partialFilePreviewPart1)) return;
      CopyPartialFilePart1(partialFilePreviewPart1, partialFileLocalCopy, fileLength);
    }

    /// Play movie file.
    private bool ShowMovieFile(string file)
    {
      if (!PlayerWindows.VLCPlayerInstalled())
      {
        // Without VLC, the result of the information form decides whether the preview counts as
        // started.
        return InfoVLCForm.DoShow(false);
      }

      // Launch VLC player.
      return PlayerWindows.PlayFileInVLC(file);
    }

    private delegate void Delegate_String(string file);

    private delegate void Delegate_ListArticleGarnefen(List<Article> articles, Garnefen garnefen);

    /// Download file to preview.
    /// @return "" When user canceled.
    private string DownloadFilePreview(Article article, Garnefen garnefen)
    {
      GarnefenPreviewDownload download = new GarnefenPreviewDownload(article, garnefen);
      return download.Download();
    }

    /// Find first complete archive article.
    /// Usually this will be archive 1 of a series.
    private Article GetFirstCompleteArchive(List<Article> articles)
    {
      foreach (Article article in articles)
      {
        if (article.IsComplete() && IsPart01(article))
        {
          return article;
        }
      }
      return null;
    }

    /// Determine if article has number one part.
    private bool IsPart01(Article article)
    {
      string subject = article.Subject.ToLower();

      // ".001" or "part1"
      if (subject.IndexOf(".001") != -1) return true;

      // Find last "part001".
      int index = subject.LastIndexOf("part001");
      if (index != -1)
      {
        // Find preceding ".par2".
        int indexPar = subject.LastIndexOf(".par2", index);
        if (indexPar != -1)
        {
          // Get "...".
          indexPar += ".par2".Length;
          StringBuilder sb = new StringBuilder();
          string rest = subject.Substring(indexPar);
          for (int i = 0; i < rest.Length; i++)
          {
            char c = rest[i];
            if (c >= '0' && c <= '9')
            {
              sb.Append(c);
            }
            else
            {
              break;
            }
          }
          // With no digits after ".par2", ToInt falls back to -1, so the result is false.
          int part = StringUtil.ToInt(sb.ToString(), -1);
          return part == 1;
        }
        else
        {
          return true;
        }
      }

      return false;
    }

    /// Count article bytes.
    private long SumSize(List<Article> articles)
    {
      long size = 0;
      foreach (Article article in articles)
      {
        size += article.Size;
      }
      return size;
    }

    /// Request thread files from server.
    /// Writes to out parameters.
    private bool GetThreadFiles(long id, out List<Article> articles, out Garnefen garnefen)
    {
      articles = null;
      garnefen = null;

      // Up to maxAttempts RPC calls are made, with a one-second pause between them but none after
      // the last.
      for (int attempt = 0; attempt < maxAttempts; attempt++ )
      {
        try
        {
          using (RpcClient client = new RpcClient(RpcClient.ServerType.FOREGROUND))
          {
            articles = client.GetThreadFiles(id, out garnefen);
          }

          // Success with an empty or null list still returns true; the caller checks the list.
          return true; // success
        }
        catch
        {
          // Retry connection.
          if (attempt < maxAttempts - 1)
          {
            Thread.Sleep(new TimeSpan(0, 0, 1));
          }
        }
      }

      return false; // fail
    }

    /// Show error message in main thread.
    private void ShowError()
    {
      try
      {
        // The message box must be created on the main thread because this runs on the worker
        // thread; a missing window is ignored.
        ZalraDor.Instance.Invoke(new ThreadStart(ShowError2));
      }
      catch
      {
      }
    }

    /// Show error message.
    private void ShowError2()
    {
      try
      {
        MessageBox.Show(ZalraDor.Instance, res["error.preview"], res["error.preview.title"]);
      }
      catch
      {
      }
    }

    #endregion

    #region partial local copy of rar file

    /// The size of the downloaded file.
    private long fileLength;

    /// Preview file extracted from the rar file.
    private string partialFilePreviewPart1;

    /// Local copy of the preview file.
    private string partialFileLocalCopy;

    /// Copy download file to preview file.
    private static void CopyPartialFilePart1(string previewFile, string targetFile, long length)
    {
      // FileShare.ReadWrite lets this read the preview file while unrar is still writing it.
      using (Stream inStream = File.Open(previewFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
      using (Stream outStream = File.OpenWrite(targetFile))
      {

        byte[] buf = new byte[65536];

        long offset = 0;
        long rest = 0;

        while (true)
        {
          int read = inStream.Read(buf, 0, buf.Length);
          if (read <= 0) break;
          outStream.Write(buf, 0, read);
          offset += read;
          // Everything up to the downloaded file's length is copied without being checked.
          if (offset <= length)
          {
            continue;
          }

          // Detect if reached zero part in file, which indicates end of file.
          bool allZeros = true;
          // Only whole reads that are all zeros count towards the end; any non-zero read resets
          // the count.
          for (int i = 0; i < read; i++)
          {
            if (buf[i] != 0)
            {
              allZeros = false;
              break;
            }
          }

          if (!allZeros)
          {
            // Reset rest.
            rest = 0;
            continue;
          }

          // Stop when rest has become 256 kbytes.
          rest += read;
          // Copying stops after more than 256 KB of consecutive zero reads past the length, or at
          // end of stream.
          if (rest > 256 * 1024)
          {
            break;
          }
        }
      }
    }

    #endregion
  }
}
