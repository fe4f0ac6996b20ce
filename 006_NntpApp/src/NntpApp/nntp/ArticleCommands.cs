/*
 * Runs the user-facing actions on a set of news articles: opening, downloading, streaming or
 * playing audio, slideshows, playlists, NZB export, replies, series selection, server-side
 * deletion and thread navigation. The commands read their input through GetArticles (the
 * selection), GetAllArticles (the whole list), GetThread and GetGroupName. In this base class
 * these return empty lists and null, so a subclass must override them before the commands have
 * anything to act on. Most commands that reach the server first call
 * AppCommandsWindows.Instance.CheckAccountConfigured and stop on false; several skip that check
 * when the articles involved are upload files. Work is queued on TaskManager, started directly, or
 * run on a background thread that hands back to the main thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using NntpApp.forms;
using NntpApp.nntp.audio;
using NntpApp.nntp.newzbin;
using NntpApp.nntp.server;
using NntpApp.task;
using NntpApp.util;

namespace NntpApp.nntp
{
	/// <summary>
	/// Base class whose article sources are empty; overriding GetArticles, GetAllArticles,
	/// GetThread, GetGroupName and SelectArticles supplies the data every command works on.
	/// </summary>
	public class ArticleCommands
	{
		/// <summary>
		/// Localized strings for the DeleteFiles message boxes and the FindParFiles search title,
		/// loaded once by the static constructor.
		/// </summary>
		private static XResource resource;
		
		public ArticleCommands()
		{
		}
		
		static ArticleCommands()
		{
			ArticleCommands.resource = new XResource("nntpapp.ArticleCommands");
		}
		
		/// <summary>
		/// Current selection; the base returns a fresh empty list, so selection-based commands find
		/// nothing to act on until a subclass overrides this.
		/// </summary>
		public virtual List<Article> GetArticles()
		{
			return new List<Article>();
		}
		
		/// <summary>
		/// Full article list the selection is drawn from; empty in the base class.
		/// </summary>
		public virtual List<Article> GetAllArticles()
		{
			return new List<Article>();
		}
		
		/// <summary>
		/// Takes the first non-null Newsgroup from the selection, then from the full list, else
		/// null. Example: selection newsgroups [null, null] and full list [null, "alt.test"] yield
		/// "alt.test".
		/// </summary>
		public virtual string GetGroupName()
		{
			foreach (Article a in this.GetArticles())
			{
				if (a.Newsgroup != null)
				{
					return a.Newsgroup;
				}
			}
			foreach (Article a in this.GetAllArticles())
			{
				if (a.Newsgroup != null)
				{
					return a.Newsgroup;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Thread of the articles; null here, and DownloadArticle, DownloadArticles and
		/// DownloadAllArticles need a non-null thread to start anything.
		/// </summary>
		public virtual Garnefen GetThread()
		{
			return null;
		}
		
		/// <summary>
		/// Hook for replacing the selection, called by SelectSeries, SelectAll and SelectNone; a
		/// no-op in the base class.
		/// </summary>
		public virtual void SelectArticles(List<Article> articles)
		{
		}
		
		protected virtual void Refresh()
		{
		}
		
		/// <summary>
		/// First selected article, or null when nothing is selected; the single-article commands go
		/// through this.
		/// </summary>
		public virtual Article GetArticle()
		{
			List<Article> articles = this.GetArticles();
			if (articles.Count <= 0)
			{
				return null;
			}
			return articles[0];
		}
		
		private bool IsEmptySelection()
		{
			return (this.GetArticles().Count == 0);
		}
		
		/// <summary>
		/// True as soon as one selected article is an audio file or can be streamed by Player; an
		/// empty selection gives false.
		/// </summary>
		public bool IsMp3PreviewEnabled()
		{
			List<Article> articles = this.GetArticles();
			foreach (Article article in articles)
			{
				if (AudioPlayerUtil.IsAudioFile(article) || Player.CanStreamArticle(article))
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Needs at least one selected article and the server permission to create NZB files.
		/// </summary>
		public bool IsCreateNzbEnabled()
		{
			return (this.GetArticles().Count >= 1 && ServerPermission.CreateNzbAllowed);
		}
		
		public bool IsSlideshowEnabled()
		{
			foreach (Article a in this.GetArticles())
			{
				if (NntpUtil.IsMaybeImageMessage(a))
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// With two or more selected articles only those are shown; with zero or one the slideshow
		/// covers all articles, so a single selection does not restrict it.
		/// </summary>
		public void Slideshow()
		{
			if (!AppCommandsWindows.Instance.CheckAccountConfigured())
			{
				return;
			}
			List<Article> articles = this.GetArticles();
			if (articles.Count >= 2)
			{
				this.SlideshowSelected();
			}
			else
			{
				this.SlideshowAll();
			}
		}
		
		public void SlideshowAll()
		{
			this.Slideshow(this.GetAllArticles());
		}
		
		public void SlideshowSelected()
		{
			this.Slideshow(this.GetArticles());
		}
		
		/// <summary>
		/// An empty list is ignored; otherwise a platform image viewer is created, given the group
		/// name and filled with the articles before the slideshow starts.
		/// </summary>
		private void Slideshow(List<Article> articles)
		{
			if (articles.Count == 0)
			{
				return;
			}
			IImageViewer imageViewer = PlatformSpecific.Instance.CreateImageViewer();
			imageViewer.ImageList.Newsgroup = this.GetGroupName();
			imageViewer.ImageList.AddArticles(articles);
			imageViewer.StartSlideshow();
		}
		
		/// <summary>
		/// Runs SeriesFinder over all articles with the first selected article as reference,
		/// passing true as the third argument where SelectSeries passes false.
		/// </summary>
		public bool CanSelectSeries()
		{
			Article article = this.GetArticle();
			if (article == null)
			{
				return false;
			}
			List<Article> articles = this.GetAllArticles();
			SeriesFinder seriesFinder = new SeriesFinder();
			bool flag = seriesFinder.Find(articles, article, true);
			return flag;
		}
		
		public void SelectSeries()
		{
			this.SelectSeries(true);
		}
		
		/// <summary>
		/// Replaces the selection with the series found around the first selected article. When
		/// showMissingInfo is true and the finder reports missing entries, a non-modal form lists
		/// them. Nothing changes if no article is selected or no series is found.
		/// </summary>
		public void SelectSeries(bool showMissingInfo)
		{
			Article article = this.GetArticle();
			if (article == null)
			{
				return;
			}
			List<Article> articles = this.GetAllArticles();
			SeriesFinder seriesFinder = new SeriesFinder();
			bool flag = seriesFinder.Find(articles, article, false);
			if (!flag)
			{
				return;
			}
			List<Article> foundArticles = seriesFinder.FoundArticles;
			this.SelectArticles(foundArticles);
			if (showMissingInfo && seriesFinder.MissingInfo.Count > 0)
			{
				SeriesMissingForm seriesMissingForm = new SeriesMissingForm(seriesFinder.MissingInfo);
				((Control)seriesMissingForm).Show();
			}
		}
		
		/// <summary>
		/// One selected article: audio files go to AudioPlayer with all articles as context, other
		/// files are streamed through PlayerWindows. Several selected articles become a playlist
		/// instead. The account check is skipped when the selection holds only upload articles.
		/// </summary>
		public void MP3Preview()
		{
			List<Article> articles = this.GetArticles();
			if (!NntpUtil.OnlyUploadArticles(articles) && !AppCommandsWindows.Instance.CheckAccountConfigured())
			{
				return;
			}
			if (articles.Count == 1)
			{
				Article article = articles[0];
				string text = "";
				string mid = "";
				// Without a thread, the title and message ID handed to the stream player stay
				// empty strings.
				Garnefen thread = this.GetThread();
				if (thread != null)
				{
					text = thread.Title;
					mid = thread.MessageID;
				}
				string newsgroup = this.GetNewsgroup(article);
				if (AudioPlayerUtil.IsAudioFile(article))
				{
					AudioPlayer.Instance.Play(AudioPlayerObject.FromArticle(article, this.GetAllArticles()));
				}
				else
				{
					bool flag = PlayerWindows.PlayStream(article, newsgroup, text, mid, null);
					// Falls back to the external playlist only when streaming failed and
					// InfoVLCForm.IsIgnored returns true.
					if (!flag && InfoVLCForm.IsIgnored())
					{
						this.OpenPlaylist();
					}
				}
				return;
			}
			if (articles.Count > 1)
			{
				this.OpenPlaylist();
			}
		}
		
		/// <summary>
		/// Marks download tasks matching the selected message IDs as canceled, then moves selected
		/// articles shown as DownloadRun back to Downloaded.
		/// </summary>
		public void CancelDownload()
		{
			List<Article> articles = this.GetArticles();
			// The set collapses duplicate message IDs before the scheduler lookup.
			Set<string> set = new Set<string>();
			foreach (Article article in articles)
			{
				set.Add(article.MessageID);
			}
			List<Task> list = TaskDownloadScheduler.Instance.FindAllTasksByMessageIDs(set);
			foreach (Task task in list)
			{
				lock (task)
				{
					task.Canceled = true;
				}
			}
			foreach (Article article2 in articles)
			{
				ViewState state = article2.GetState();
				// Only articles in the DownloadRun state change; every other state is kept.
				if (state == ViewState.DownloadRun)
				{
					article2.SetState(ViewState.Downloaded);
				}
			}
		}
		
		/// <summary>
		/// With exactly one selected article, opens the given article, which need not be the
		/// selected one; any other selection size goes to DownloadArticles(false).
		/// </summary>
		public void OpenOrDownload(Article article)
		{
			List<Article> articles = this.GetArticles();
			if (articles.Count == 1)
			{
				this.OpenArticle(article);
			}
			else
			{
				this.DownloadArticles(false);
			}
		}
		
		/// <summary>
		/// Unlike the overload above, an empty selection does nothing here.
		/// </summary>
		public void OpenOrDownload()
		{
			List<Article> articles = this.GetArticles();
			if (articles.Count == 1)
			{
				this.OpenArticle();
			}
			else
			{
				if (articles.Count > 1)
				{
					this.DownloadArticles(false);
				}
			}
		}
		
		public void OpenArticle()
		{
			this.OpenArticle(this.GetArticle());
		}
		
		/// <summary>
		/// A file that is already downloaded opens directly. Otherwise audio plays in AudioPlayer
		/// and other files are queued as a TaskDownloadOpen. Upload files skip the account check.
		/// </summary>
		public void OpenArticle(Article article)
		{
			if (article == null)
			{
				return;
			}
			if (this.OpenArticleIfDownloaded(article))
			{
				return;
			}
			if (!article.IsUploadFile && !AppCommandsWindows.Instance.CheckAccountConfigured())
			{
				return;
			}
			if (AudioPlayerUtil.IsAudioFile(article))
			{
				AudioPlayer.Instance.Play(AudioPlayerObject.FromArticle(article, this.GetAllArticles()));
			}
			else
			{
				TaskDownloadOpen task = new TaskDownloadOpen(this.GetGroupName(), this.GetThread(), article);
				TaskManager.Instance.AddTask(task);
			}
		}
		
		/// <summary>
		/// Follows the same steps as OpenArticle, except that audio is not sent to AudioPlayer and
		/// the queued task has UseFlatrate set to false.
		/// </summary>
		public void OpenArticleNoFlatrate(Article article)
		{
			if (article == null)
			{
				return;
			}
			if (this.OpenArticleIfDownloaded(article))
			{
				return;
			}
			if (!article.IsUploadFile && !AppCommandsWindows.Instance.CheckAccountConfigured())
			{
				return;
			}
			TaskDownloadOpen task = new TaskDownloadOpen(this.GetGroupName(), this.GetThread(), article);
			task.UseFlatrate = false;
			TaskManager.Instance.AddTask(task);
		}
		
		/// <summary>
		/// True only when the article is marked downloaded, has a download path, that file exists
		/// and OpenFile returns without throwing. For image files, the download paths of all
		/// articles are passed to OpenFile as well. Any exception counts as not opened, so callers
		/// go on to download.
		/// </summary>
		private bool OpenArticleIfDownloaded(Article a)
		{
			try
			{
				if (!a.IsDownloaded)
				{
					return false;
				}
				string downloadFile = a.DownloadFile;
				if (downloadFile == null)
				{
					return false;
				}
				if (!File.Exists(downloadFile))
				{
					return false;
				}
				List<string> strings = null;
				if (FileNameUtil.IsImageFile(downloadFile))
				{
					strings = this.GetAllDownloadFiles();
				}
				AppCommands.Instance.OpenFile(downloadFile, false, strings, this.GetAllArticles());
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}
		
		/// <summary>
		/// Collects the DownloadFile paths of all articles, skipping null paths; the paths are not
		/// checked for existence.
		/// </summary>
		private List<string> GetAllDownloadFiles()
		{
			List<string> list = new List<string>();
			foreach (Article article in this.GetAllArticles())
			{
				string downloadFile = article.DownloadFile;
				if (downloadFile != null)
				{
					list.Add(downloadFile);
				}
			}
			return list;
		}
		
		/// <summary>
		/// Turns the first selected article's subject into search keywords; with no selection no
		/// form opens.
		/// </summary>
		public void GoogleSearch()
		{
			Article article = this.GetArticle();
			if (article != null)
			{
				string keywords = SubjectToKeywords.Convert(article.Subject);
				GoogleSearchForm googleSearchForm = new GoogleSearchForm(keywords);
				((Control)googleSearchForm).Show();
			}
		}
		
		/// <summary>
		/// Adds "Re: " to the subject unless it already starts with "re:" in any letter case:
		/// "Hello" becomes "Re: Hello", while "RE: Hello" stays. With no selection the form opens
		/// with a null subject and a null referenced message ID.
		/// </summary>
		public void Reply()
		{
			if (!AppCommandsWindows.Instance.CheckAccountConfigured())
			{
				return;
			}
			string a = null;
			List<Article> articles = this.GetArticles();
			if (articles.Count > 0)
			{
				a = articles[0].Subject;
			}
			if (a != null && !a.ToLower().StartsWith("re:"))
			{
				a = "Re: " + a;
			}
			string text = null;
			if (articles.Count > 0)
			{
				text = articles[0].MessageID;
			}
			WriteMessageForm writeMessageForm = new WriteMessageForm(this.GetGroupName(), a, text);
			((Control)writeMessageForm).Show();
		}
		
		/// <summary>
		/// Passes the current value of playlist into ArticleDragAndDrop.CreatePlaylist and stores
		/// the returned value back in it; OpenPlaylist passes null, SavePlaylist the chosen file
		/// name. Returns false for an empty selection, or after reporting the error when creation
		/// throws.
		/// </summary>
		private bool MakePlaylist(ref string playlist)
		{
			List<Article> articles = this.GetArticles();
			if (articles.Count == 0)
			{
				return false;
			}
			bool result;
			try
			{
				string text = "";
				string mid = "";
				Garnefen thread = this.GetThread();
				if (thread != null)
				{
					text = thread.Title;
					mid = thread.MessageID;
				}
				playlist = ArticleDragAndDrop.CreatePlaylist(articles, this.GetGroupName(), text, mid, playlist);
				result = true;
			}
			catch (Exception ex)
			{
				AppEvents.Error(ex);
				result = false;
			}
			return result;
		}
		
		public void OpenPlaylist()
		{
			if (!AppCommandsWindows.Instance.CheckAccountConfigured())
			{
				return;
			}
			string text = null;
			if (!this.MakePlaylist(ref text))
			{
				return;
			}
			AppCommandsWindows.Instance.OpenPlaylist(text);
		}
		
		/// <summary>
		/// Points the shared save dialog at the group's download folder and, on OK, builds the
		/// playlist with the chosen file name.
		/// </summary>
		public void SavePlaylist()
		{
			if (!AppCommandsWindows.Instance.CheckAccountConfigured())
			{
				return;
			}
			SaveFileDialog savePlaylist = ZalraDor.Instance.savePlaylist;
			((FileDialog)savePlaylist).InitialDirectory = AppConfig.Instance.GetDownloadFolder(this.GetGroupName());
			if (((FileDialog)savePlaylist).ShowDialog(ZalraDor.Instance) != DialogResult.OK)
			{
				return;
			}
			string fileName = ((FileDialog)savePlaylist).FileName;
			this.MakePlaylist(ref fileName);
		}
		
		/// <summary>
		/// Queues a discussion view over all articles only when the task reports text messages
		/// among them.
		/// </summary>
		public void ShowDiscussion()
		{
			if (!AppCommandsWindows.Instance.CheckAccountConfigured())
			{
				return;
			}
			List<Article> allArticles = this.GetAllArticles();
			TaskViewDiscussion task = new TaskViewDiscussion(this.GetGroupName(), allArticles);
			if (task.ExistTextMessages())
			{
				TaskManager.Instance.AddTask(task);
			}
		}
		
		/// <summary>
		/// Starts one download directly rather than through TaskManager; it needs a thread, so
		/// nothing happens when GetThread returns null.
		/// </summary>
		public void DownloadArticle(Article article)
		{
			if (article == null)
			{
				return;
			}
			if (!NntpUtil.CanDownload(article))
			{
				return;
			}
			if (!article.IsUploadFile && !AppCommandsWindows.Instance.CheckAccountConfigured())
			{
				return;
			}
			Garnefen thread = this.GetThread();
			if (thread != null)
			{
				TaskDownload taskDownload = new TaskDownload(this.GetGroupName(), thread.MessageID, thread.Title, article);
				taskDownload.Start();
			}
		}
		
		/// <summary>
		/// With force true, articles that NntpUtil.CanDownload would reject are included. The
		/// chosen articles are sorted with Article.SortTransferQueue and run as one TaskDownload,
		/// which needs a thread.
		/// </summary>
		public void DownloadArticles(bool force)
		{
			List<Article> list = new List<Article>();
			foreach (Article article in this.GetArticles())
			{
				if (force || NntpUtil.CanDownload(article))
				{
					list.Add(article);
				}
			}
			if (list.Count > 0)
			{
				if (!NntpUtil.OnlyUploadArticles(list) && !AppCommandsWindows.Instance.CheckAccountConfigured())
				{
					return;
				}
				list.Sort(new Article.SortTransferQueue());
				Garnefen thread = this.GetThread();
				if (thread != null)
				{
					TaskDownload taskDownload = new TaskDownload(this.GetGroupName(), thread.MessageID, thread.Title, list, force);
					taskDownload.Run();
				}
			}
		}
		
		public void DownloadArticlesAskIncompletes()
		{
			this.DownloadArticles(false);
		}
		
		private bool IsIncomplete(List<Article> articles)
		{
			foreach (Article article in articles)
			{
				if (!article.IsComplete())
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// NzbFileCreator starts its own background thread in its constructor, so the new object is
		/// not kept.
		/// </summary>
		public void CreateNZBFile()
		{
			List<Article> articles = this.GetArticles();
			if (articles.Count == 0)
			{
				return;
			}
			new ArticleCommands.NzbFileCreator(articles, this.GetThread(), this.GetGroupName());
		}
		
		public void ViewSource()
		{
			Article article = this.GetArticle();
			if (article == null)
			{
				return;
			}
			Task task = new TaskViewSource(this.GetGroupName(), article, false);
			TaskManager.Instance.AddTask(task);
		}
		
		public void ViewHeader()
		{
			Article article = this.GetArticle();
			if (article == null)
			{
				return;
			}
			if (!article.IsUploadFile && !AppCommandsWindows.Instance.CheckAccountConfigured())
			{
				return;
			}
			Task task = new TaskViewSource(this.GetGroupName(), article, true);
			TaskManager.Instance.AddTask(task);
		}
		
		public void SelectAll()
		{
			this.SelectAll(true);
		}
		
		/// <summary>
		/// With toggle true and a selection as large as the full list, clears the selection;
		/// otherwise selects every article. The two lists are compared by count only.
		/// </summary>
		public void SelectAll(bool toggle)
		{
			List<Article> articles = this.GetArticles();
			List<Article> allArticles = this.GetAllArticles();
			if (articles.Count == allArticles.Count && toggle)
			{
				this.SelectNone();
			}
			else
			{
				this.SelectArticles(allArticles);
			}
		}
		
		public void SelectNone()
		{
			this.SelectArticles(new List<Article>());
		}
		
		/// <summary>
		/// Filters all articles with NntpUtil.CanDownload and runs them as one TaskDownload in list
		/// order; nothing starts without a thread.
		/// </summary>
		public void DownloadAllArticles()
		{
			List<Article> list = new List<Article>();
			foreach (Article article in this.GetAllArticles())
			{
				if (NntpUtil.CanDownload(article))
				{
					list.Add(article);
				}
			}
			if (list.Count > 0)
			{
				Garnefen thread = this.GetThread();
				if (thread != null)
				{
					TaskDownload taskDownload = new TaskDownload(this.GetGroupName(), thread.MessageID, thread.Title, list, false);
					taskDownload.Run();
				}
			}
		}
		
		/// <summary>
		/// Returns the article's own newsgroup when it is non-null, even if empty, and otherwise
		/// the group name; GetNewsgroup treats empty strings as missing instead.
		/// </summary>
		public string GetArticleNewsgroup()
		{
			Article article = this.GetArticle();
			if (article == null)
			{
				return null;
			}
			string newsgroup = article.Newsgroup;
			if (newsgroup != null)
			{
				return newsgroup;
			}
			return this.GetGroupName();
		}
		
		/// <summary>
		/// Deletes the selected ServerArticles on the server through the admin RPC client in chunks
		/// of 100 file IDs, with a new client per chunk; 250 files make calls of 100, 100 and 50.
		/// Returns the deleted articles, or an empty list when none are server articles or any call
		/// throws. A message box reports the outcome once deletion was attempted.
		/// </summary>
		public List<ServerArticle> DeleteFiles()
		{
			List<ServerArticle> list = new List<ServerArticle>();
			List<long> list2 = new List<long>();
			foreach (Article article in this.GetArticles())
			{
				ServerArticle serverArticle = article as ServerArticle;
				if (serverArticle != null)
				{
					list.Add(serverArticle);
					list2.Add(serverArticle.FileID);
				}
			}
			if (list2.Count == 0)
			{
				return new List<ServerArticle>();
			}
			List<ServerArticle> result;
			try
			{
				foreach (List<long> fileIDs in ListUtil.Split<long>(list2, 100))
				{
					using (RpcClient rpcClient = new RpcClient(RpcClient.ServerType.Admin))
					{
						rpcClient.DeleteFiles(fileIDs);
					}
					foreach (long current2 in fileIDs)
					{
						// An ID is marked deleted only after the RPC call for its chunk has
						// returned.
						AdminDeleteFileStatus.Instance.SetFileDeleted(current2);
					}
				}
				MessageBox.Show(ZalraDor.Instance, ArticleCommands.resource["ArticleCommands.deleteFilesFormat", list2.Count], ArticleCommands.resource["ArticleCommands.deleteFilesTitle"]);
				result = list;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ZalraDor.Instance, ArticleCommands.resource.GetString("ArticleCommands.deleteFilesErrorFormat") + "" + ex.Message, ArticleCommands.resource.GetString("ArticleCommands.deleteFilesErrorTitle"));
				result = new List<ServerArticle>();
			}
			return result;
		}
		
		public void CopyFileLink()
		{
			ZalradorLinkUtil.CopyFileLink(this.GetArticles());
		}
		
		public void CopyThreadLink()
		{
			ZalradorLinkUtil.CopyThreadLink(this.GetThread());
		}
		
		public void OpenNewsgroup()
		{
			string newsgroup = this.GetNewsgroup(this.GetArticle());
			if (newsgroup != null)
			{
				AppCommandsWindows.Instance.OpenNewsgroup(newsgroup);
			}
		}
		
		public void OpenThread()
		{
			this.OpenGarnefen(GarnefenView.Thread);
		}
		
		/// <summary>
		/// Needs a ServerArticle with a positive ThreadID, which also serves as the garnefen's ID
		/// and message ID.
		/// </summary>
		public void OpenGarnefen(GarnefenView view)
		{
			ServerArticle serverArticle = this.GetArticle() as ServerArticle;
			if (serverArticle == null || serverArticle.ThreadID <= 0L)
			{
				return;
			}
			Garnefen garnefen = new Garnefen();
			garnefen.Title = "";
			// The numeric ThreadID, as text, becomes the message ID.
			garnefen.MessageID = "" + serverArticle.ThreadID;
			garnefen.Newsgroup = this.GetNewsgroup(serverArticle);
			garnefen.GarnefenID = serverArticle.ThreadID;
			ZalraDorUtil.OpenGarnefen(ZalraDor.Instance, garnefen, view);
		}
		
		/// <summary>
		/// Uses the article's newsgroup if not empty, else the group name if not empty, else null.
		/// </summary>
		private string GetNewsgroup(Article a)
		{
			if (a == null)
			{
				return null;
			}
			string newsgroup = a.Newsgroup;
			if (StringUtil.IsNotEmpty(newsgroup))
			{
				return newsgroup;
			}
			newsgroup = this.GetGroupName();
			if (StringUtil.IsNotEmpty(newsgroup))
			{
				return newsgroup;
			}
			return null;
		}
		
		public void OpenThumbnailThread()
		{
			this.OpenGarnefen(GarnefenView.Tile);
		}
		
		/// <summary>
		/// Opens a file search link when ArticleCommandsUtil builds a query from the first selected
		/// article and all articles; a null query does nothing.
		/// </summary>
		public void FindParFiles()
		{
			string findParFilesQuery = ArticleCommandsUtil.GetFindParFilesQuery(this.GetArticle(), this.GetAllArticles());
			if (findParFilesQuery != null)
			{
				ZalraDorLink link = ZalraDorLink.NewSearchFileLink(findParFilesQuery, ArticleCommands.resource.GetString("ArticleCommands.parSearchQueryTitle"));
				ZalradorLinkUtil.OpenLink(ZalraDor.Instance, link.ToString(), false);
			}
		}
		
		/// <summary>
		/// An empty selection falls back to all articles, and then to the current thread. A
		/// positive GarnefenID clears the title.
		/// </summary>
		public void DownloadWizard()
		{
			List<Article> articles = this.GetArticles();
			if (articles.Count == 0)
			{
				articles = this.GetAllArticles();
			}
			Garnefen garnefen = ArticleCommands.GetThreadMultiPart(articles);
			if (garnefen == null)
			{
				garnefen = this.GetThread();
			}
			if (garnefen != null)
			{
				if (garnefen.GarnefenID > 0L)
				{
					garnefen.Title = "";
				}
				// Upload threads skip the account check.
				if (!garnefen.FlagUpload && !AppCommandsWindows.Instance.CheckAccountConfigured())
				{
					return;
				}
				ZalraDorUtil.OpenGarnefen(ZalraDor.Instance, garnefen, GarnefenView.DownloadWizard);
			}
		}
		
		/// <summary>
		/// Enabled when the selection contains a ServerArticle with a positive ThreadID, or when
		/// the current thread has a positive GarnefenID.
		/// </summary>
		public bool IsAutoDowloadEnabled()
		{
			List<Article> articles = this.GetArticles();
			if (ArticleCommands.GetThreadMultiPart(articles) != null)
			{
				return true;
			}
			Garnefen thread = this.GetThread();
			return thread != null && thread.GarnefenID > 0L;
		}
		
		/// <summary>
		/// Builds a Garnefen from the first positive ThreadID among the ServerArticles, using only
		/// the articles that share it. Example: thread IDs [0, 7, 9, 7] pick 7 and keep the second
		/// and fourth articles. Title, upload flag, author and both dates come from the first kept
		/// article, and Size sums the kept group. Returns null for a null or empty list, or when
		/// there is no positive ThreadID.
		/// </summary>
		private static Garnefen GetThreadMultiPart(List<Article> articles)
		{
			if (articles == null || articles.Count == 0)
			{
				return null;
			}
			long num = -1L;
			foreach (Article article in articles)
			{
				if (article is ServerArticle)
				{
					long threadID = ((ServerArticle)article).ThreadID;
					if (threadID > 0L)
					{
						num = threadID;
						break;
					}
				}
			}
			if (num == -1L)
			{
				return null;
			}
			List<Article> list = new List<Article>();
			foreach (Article article2 in articles)
			{
				ServerArticle serverArticle = article2 as ServerArticle;
				if (serverArticle != null && serverArticle.ThreadID == num)
				{
					list.Add(article2);
				}
			}
			if (list.Count == 0)
			{
				return null;
			}
			Article obj = list[0];
			Garnefen garnefen = new Garnefen();
			garnefen.Title = obj.Subject;
			garnefen.Size = Article.GetSize(list);
			garnefen.FlagUpload = obj.IsUploadFile;
			garnefen.User = obj.Author;
			garnefen.FirstDate = obj.Date;
			garnefen.LastDate = obj.Date;
			garnefen.MessageID = "" + num;
			garnefen.GarnefenID = num;
			return garnefen;
		}
		
		/// <summary>
		/// Prefetches message IDs on a background thread while the busy indicator is on, then
		/// builds the NZB on the main thread and waits for it; exceptions are logged, not shown.
		/// </summary>
		private class NzbFileCreator
		{
			private List<Article> articles;
			
			private Garnefen thread;
			
			private string groupName;
			
			private List<NewzbinFile.NFile> files;
			
			public NzbFileCreator(List<Article> articles, Garnefen thread, string groupName)
			{
				this.files = null;
				this.articles = articles;
				this.thread = thread;
				this.groupName = groupName;
				ThreadUtil.StartThread("", new ThreadStart(this.Run));
			}
			
			private void Run()
			{
				try
				{
					WinUtil.SetBusy(true);
					try
					{
						// The language setting is applied on this new thread before any work is
						// done.
						Program.SetLanguage();
						Article.PrefetchMessageIDs(this.articles);
					}
					finally
					{
						WinUtil.SetBusy(false);
					}
					// Blocks this worker until CreateInMainThread has run on the UI thread.
					ThreadUtilWindows.RunInMainThreadWait(ZalraDor.Instance, new ThreadStart(this.CreateInMainThread));
				}
				catch (Exception ex)
				{
					AppLog.Log(ex);
				}
			}
			
			/// <summary>
			/// Converts each article with its own newsgroup, or with the stored group name when
			/// that is empty.
			/// </summary>
			private void CreateNzb()
			{
				this.files = new List<NewzbinFile.NFile>();
				foreach (Article article in this.articles)
				{
					string newsgroup = article.Newsgroup;
					if (StringUtil.IsEmpty(newsgroup))
					{
						newsgroup = this.groupName;
					}
					this.files.Add(NewzbinUtil.Convert(article, newsgroup));
				}
				// Uses thread.Title when a thread is known, and an empty title otherwise.
				AppCommandsWindows.Instance.CreateNZB(ZalraDor.Instance, this.files, FileNameUtil.FixDownloadFilename(this.thread != null ? this.thread.Title : ""));
			}
			
			private void CreateInMainThread()
			{
				this.CreateNzb();
			}
		}
	}
}
