/*
 * Builds a preview for one thread ID on a background thread that the constructor starts. It loads
 * the thread's file articles from the preview server and sorts them into archive, audio, image and
 * movie groups. It then picks whichever group holds more than half of all bytes. Images and audio
 * go to article commands on the UI thread. Movies are streamed or downloaded and opened in VLC.
 * Archives have their first part downloaded and, for RAR data, the first playable entry extracted.
 * A static, locked set of thread IDs lets only one preview per ID run at a time.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using NntpApp.nntp;
using NntpApp.nntp.rar;
using NntpApp.nntp.server;
using NntpApp.util;

namespace NntpApp.nntp
{
	public class GarnefenPreview
	{
		private static readonly XResource resources = new XResource("Garnefen Preview");
		/// <summary>
		/// IDs of previews in progress; every access locks the set itself, because each preview
		/// runs on its own thread.
		/// </summary>
		private static Set<long> runningPreviews = new Set<long>();

		private long threadID;

		/// <summary>
		/// Shared with unrar_MissingVolume, which runs during ExtractFileFromRar, so these must be
		/// set before extraction starts.
		/// </summary>
		private long extractMinSize;
		private string extractFileDst;
		private string extractFileDst2;

		private delegate void PreviewDlg(List<Article> articles,Garnefen thread);
		private delegate void PlayVideoDlg(string file);

		public GarnefenPreview(long threadID)
		{
			this.threadID = threadID;
			ThreadUtil.StartThread("GarnefenPreview",new ThreadStart(Run));
		}

		private void Run()
		{
			lock (runningPreviews) {
				// A duplicate request returns here, before the try, so it shows no failure message
				// and does not remove the ID held by the running preview.
				if (!runningPreviews.Add(threadID)) return;
			}

			bool success = false;

			try {
				Garnefen thread;

				Program.SetLanguage();

				WinUtil.SetBusy(true);

				List<Article> files;
				// Returning inside the try still runs the finally block, so a load failure, an
				// empty thread or a RatDVD archive all end with the failure message.
				if (!LoadFiles(threadID,out files,out thread)) {
					return;
				}
				if (files==null || files.Count==0) {
					return;
				}
				Article.SortBySubject(files);

				List<Article> articlesArchive = new List<Article>();
				List<Article> articlesAudio = new List<Article>();
				List<Article> articlesImage = new List<Article>();
				List<Article> articlesMovie = new List<Article>();

				foreach (Article article in files) {
					if (NntpUtil.IsMaybeTextMessage(article)) continue;
					string subject = article.Subject.ToLower();

					// Archive detection comes first, so a subject like "x.part01.rar" is counted
					// as an archive even if it also carries a media extension.
					if (FileNameUtil.IsArchiveArticle(article) || IsFirstPartArchive(article)) {
						articlesArchive.Add(article);
					}
					else if (NntpUtil.IsAnyExtension(subject,NntpUtil.ExtensionAudio)) {
						articlesAudio.Add(article);
					}
					else if (NntpUtil.IsAnyExtension(subject,NntpUtil.ExtensionImage)) {
						articlesImage.Add(article);
					}
					else if (NntpUtil.IsAnyExtension(subject,NntpUtil.ExtensionMovie)) {
						articlesMovie.Add(article);
					}
				}

				long bytes = GetArticlesBytes(files);
				long bytesArchive = GetArticlesBytes(articlesArchive);
				long bytesAudio = GetArticlesBytes(articlesAudio);
				long bytesImage = GetArticlesBytes(articlesImage);
				long bytesMovie = GetArticlesBytes(articlesMovie);

				// Example: with 100 MB in total, 60 MB of images beats the 50 MB threshold. A
				// single image is not enough, but one audio file is. Text messages are skipped in
				// the loop but still count in the total.
				if (bytesImage>bytes/2 && articlesImage.Count>1) {
					ThreadUtilWindows.RunInMainThreadWait(delegate () {
						DoPreviewImage(articlesImage,thread);
					});
					success = true;
				}
				else if (bytesAudio>bytes/2 && articlesAudio.Count>=1) {
					ThreadUtilWindows.RunInMainThreadWait(delegate () {
						DoPreviewAudio(articlesAudio,thread);
					});
					success = true;
				}
				else if (bytesMovie>bytes/2) {
					if (DoPreviewMovie(articlesMovie,thread)) success = true;
				}
				else if (bytesArchive>bytes/2) {
					if (IsRatDVD(articlesArchive)) return;
					if (DoPreviewArchive(articlesArchive,thread,articlesMovie)) success = true;
				}
			}
			catch (Exception bug) {
				AppLog.Log("GarnefenPreview",bug);
			}
			finally {
				WinUtil.SetBusy(false);
				lock (runningPreviews) {
					runningPreviews.Remove(threadID);
				}

				// Success is only set when a preview was started or the user canceled the
				// download, so other paths report failure.
				if (!success) MsgPreviewFailed();
			}
		}

		private bool IsRatDVD(List<Article> articles)
		{
			long bytesRatDVD = 0;
			long bytesOther = 0;
			foreach (Article article in articles) {
				// The test is a case-insensitive substring check; bytes, not article counts,
				// decide the outcome.
				if (article.Subject.ToLower().IndexOf("ratdvd") != -1) {
					bytesRatDVD += article.Size;
				}
				else {
					bytesOther += article.Size;
				}
			}

			return bytesRatDVD>bytesOther;
		}

		private void DoPreviewImage(List<Article> articles,Garnefen thread)
		{
			try {
				ArticleCommands ac = new ArticleCommandsVirtual(articles,thread);
				ac.SlideshowAll();
			}
			catch (Exception bug) {
				AppLog.Log("GarnefenPreview",bug);
			}
		}

		private void DoPreviewAudio(List<Article> articles,Garnefen thread)
		{
			try {
				ArticleCommands ac = new ArticleCommandsVirtual(articles,thread);
				ac.OpenPlaylist();
			}
			catch (Exception bug) {
				AppLog.Log("GarnefenPreview",bug);
			}
		}

		private bool DoPreviewMovie(List<Article> articles,Garnefen thread)
		{
			if (articles.Count==0) return false;

			Article article = articles[0];

			// Streaming skips the download entirely; the threshold is compared against the
			// configured connection speed in whatever unit AppConfig returns.
			if (IsHighspeedConnection() && NntpApp.nntp.audio.PlayerWindows.VLCPlayerInstalled()) {
				return NntpApp.nntp.audio.PlayerWindows.PlayStream(article,thread.Newsgroup,thread.Title,thread.GarnefenID.ToString(),null);
			}

			string path = DownloadArticle(article,thread);
			if (path==null) return false;
			// DownloadArticle returns null on failure and an empty string when the user closed the
			// progress window; cancelling counts as success so no error box follows.
			if (path==string.Empty) return true;

			if (OpenVLC(path)) {
				return true;
			}

			return false;
		}

		private bool IsHighspeedConnection()
		{
			int connectionSpeed = AppConfig.Instance.GetConnectionSpeed();
			return connectionSpeed>=375000;
		}

		private bool DoPreviewArchive(List<Article> articles,Garnefen thread,List<Article> articlesMovie)
		{
			// Movie files that sit next to the archives are tried before downloading any archive
			// part.
			if (articlesMovie.Count>0 && DoPreviewMovie(articlesMovie,thread)) return true;

			Article article = GetFirstArchivePart(articles);
			if (article==null) return false;

			string path = DownloadArticle(article,thread);
			if (path==null) return false;
			if (path==string.Empty) return true;

			if (!UnRarUtil.FileHasRarHeader(path)) {
				if (OpenVLC(path)) {
					return true;
				}
			}
			else {
				string extractFile = ExtractFileFromRar(path);
				if (extractFile!=null) {
					if (OpenVLC(extractFile)) return true;
				}
				else if (video.RarExtracter.ContainsPlayableFiles(path,true)) {
					if (OpenVLC(path)) return true;
				}
			}
			return false;
		}

		private string ExtractFileFromRar(string path)
		{
			// The downloaded part's length becomes the point past which CopyZero may stop at
			// trailing zeros.
			extractMinSize = new System.IO.FileInfo(path).Length;
			extractFileDst = path+".preview.mpg";
			extractFileDst2 = path+".preview.2.mpg";
			// Earlier extractions are reused; the ".2" copy, made when a volume was missing, takes
			// priority.
			if (FileUtil.ExistsFile(extractFileDst2)) return extractFileDst2;
			if (FileUtil.ExistsFile(extractFileDst)) return extractFileDst;

			try {
				UnRarPassword rarPass = new UnRarPassword(path,true);
				Unrar unrar = PlatformSpecific.Instance.GetUnrarImplementation();
				rarPass.AddHandler(unrar);
				// Only one volume is downloaded, so later volumes are expected to be missing; the
				// handler saves what has been written so far.
				unrar.MissingVolume += new MissingVolumeHandler(unrar_MissingVolume);

				unrar.Open(path,Unrar.OpenMode.Extract);
				try {
					while (unrar.ReadHeader()) {
						if (unrar.CurrentFile.IsDirectory) {
						    unrar.Skip();
						}
						else if (nntp.audio.Player.SupportedByVLCPlayer(unrar.CurrentFile.FileName,false)) {
							// Both targets are cleared first so that the existence checks below
							// only see output from this extraction.
							FileUtil.Delete(extractFileDst);
							FileUtil.Delete(extractFileDst2);
							unrar.Extract(extractFileDst);
							break;
						}
						else {
						    unrar.Skip();
						}
					}
				}
				finally {
					unrar.Close();
				}
			}
			catch (Exception bug) {
				AppLog.Log("Preview",bug);
			}

			if (FileUtil.ExistsFile(extractFileDst2)) return extractFileDst2;
			if (FileUtil.ExistsFile(extractFileDst)) return extractFileDst;
			return null;
		}

		private void unrar_MissingVolume(object sender,MissingVolumeEventArgs e)
		{
			if (!FileUtil.ExistsFile(extractFileDst)) return;
			// The copy is made while the partial output may still be open, which is why CopyZero
			// opens its source with ReadWrite sharing.
			CopyZero(extractFileDst,extractFileDst2,extractMinSize);
		}

		private bool OpenVLC(string path)
		{
			if (!NntpApp.nntp.audio.PlayerWindows.VLCPlayerInstalled()) {
				// Without VLC, the result of the information dialog becomes the preview's result.
				return NntpApp.audio.InfoVLCForm.DoShow(false);
			}
			else {
				return NntpApp.nntp.audio.PlayerWindows.PlayFileInVLC(path);
			}
		}

		private string DownloadArticle(Article article,Garnefen thread)
		{
			GarnefenPreviewDownload download = new GarnefenPreviewDownload(article,thread);
			return download.Download();
		}

		private Article GetFirstArchivePart(List<Article> articles)
		{
			foreach (Article article in articles) {
				if (!article.IsComplete()) continue;
				if (IsFirstPartArchive(article)) return article;
			}
			return null;
		}

		private bool IsFirstPartArchive(Article article)
		{
			string subject = article.Subject.ToLower();
			// Example: "a.part01.rar" gives digits "01" and part 1, so true; "a.part02.rar" is
			// false; "a.rar" with no ".part" is true. ".part" with no digits after it parses to -1
			// and is false.
			if (subject.IndexOf(".001")!=-1) return true;

			int indArchRar = subject.LastIndexOf(".rar");
			if (indArchRar!=-1) {
				// The search runs backward from the last ".rar", so only a ".part" before it
				// counts.
				int indPart = subject.LastIndexOf(".part",indArchRar);
				if (indPart!=-1) {
					indPart += ".part".Length;
					System.Text.StringBuilder sb = new System.Text.StringBuilder();
					string subpart = subject.Substring(indPart);
					for (int i=0;i<subpart.Length;i++) {
						Char ch = subpart[i];
						if (ch>='0' && ch<='9') {
							sb.Append(ch);
						}
						else {
							break;
						}
					}
					int part = StringUtil.ToInt(sb.ToString(),-1);
					return part==1;
				}
				else {
					return true;
				}
			}
			return false;
		}

		private long GetArticlesBytes(List<Article> articles)
		{
			long n = 0;
			foreach (Article article in articles) {
				n += article.Size;
			}
			return n;
		}

		private bool LoadFiles(long threadID,out List<Article> files,out Garnefen thread)
		{
			files = null;
			thread = null;

			// Three attempts with a one-second pause between failures and none after the last.
			// Success returns true even if the server gave a null list, which Run checks
			// separately.
			for (int bugcount=0;bugcount<NumAttempts;bugcount++) {
				try {
					using (RpcClient nntpServer = new RpcClient(RpcClient.ServerType.PREVIEW)) {
						files = nntpServer.GetThreadFiles(threadID,out thread,ArticleStatus.Instance);
					}
					return true;
				}
				catch {
					if (bugcount<NumAttempts-1) {
						Thread.Sleep(new TimeSpan(0,0,1));
						continue;
					}
				}
			}
			return false;
		}

		private const int NumAttempts = 3;

		/// <summary>
		/// Copies in 64 KiB blocks until end of file. Once past minSize, it stops after more than
		/// 256 KiB of consecutive all-zero blocks. With full blocks, the fifth zero block (327680
		/// bytes) ends the copy after that block has already been written. Any non-zero block
		/// resets the count.
		/// </summary>
		private static void CopyZero(string srcFile,string dstFile,long minSize)
		{
			System.IO.Stream src = System.IO.File.Open(srcFile,System.IO.FileMode.Open,System.IO.FileAccess.Read,System.IO.FileShare.ReadWrite);
			try {
				System.IO.Stream dst = System.IO.File.OpenWrite(dstFile);
				try {
					byte[] buf = new byte[64*1024];
					long srcPos = 0;
					long zeroLen = 0;
					while (true) {
						int nr = src.Read(buf,0,buf.Length);
						if (nr<=0) break;
						dst.Write(buf,0,nr);
						srcPos += nr;
						if (srcPos>minSize) {
							bool azero = true;
							for (int i=0;i<nr;i++) {
								if (buf[i]!=0) {
									azero = false;
									break;
								}
							}
							if (azero) {
								zeroLen += nr;
								if (zeroLen>256*1024) break;
							}
							else {
								zeroLen = 0;
							}
						}
					}
				}
				finally {
					dst.Close();
				}
			}
			finally {
				src.Close();
			}
		}

		private void MsgPreviewFailed()
		{
			try {
				ThreadUtilWindows.RunInMainThreadWait(delegate () {
					// Any error while showing the message is swallowed, because this runs from a
					// finally block.
					System.Windows.Forms.MessageBox.Show(WinUtil.MainWindow.GetForm(),resources["error_msg"],resources["error_title"]);
				});
			}
			catch {
			}
		}
	}
}
