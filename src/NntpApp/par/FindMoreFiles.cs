/*
 * Searches the preview server for articles that could supply missing files of a PAR set, on a
 * thread the constructor starts. It opens a directory tab named after the download subfolder or
 * the base name. It builds a query from the quoted base name and keywords from the file names, and
 * keeps results whose subjects contain the base name or a listed file name. Not-downloaded matches
 * for missing or empty files are preferred over any match. The results fill the tab; an empty
 * result shows a message and closes the tab.
 */
using System.Collections.Generic;
using System.Text;
using System.Threading;

using NntpApp.garnefen;
using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.nntp.verify;
using NntpApp.util;
using System;

namespace NntpApp.par
{
	public class FindMoreFiles
	{
		private string parFile;
		private string baseName;
		private List<FileDescription> fileDescriptions;
		private long missingBytes;

		public FindMoreFiles(string parFile,string baseName,List<FileDescription> fileDescriptions,long missingBytes)
		{
			this.parFile = parFile;
			this.baseName = baseName;
			this.fileDescriptions = fileDescriptions;
			this.missingBytes = missingBytes;
			ThreadUtil.StartThread("FindMoreFiles",new ThreadStart(Run));
		}

		private string ConstructQuery()
		{
			List<string> keywords = FindMoreFilesUtil.FindKeywords(GetFilenames(fileDescriptions),4);

			StringBuilder query = new StringBuilder();

			// Example: base name "holiday" and keywords "a" and "b" give "\"holiday\" OR (a b)".
			// Without a usable base name the query is just "a b". With neither, it is the quoted
			// PAR file name without its extension.
			if (baseName!=null && baseName.Length>3) {
				query.Append("\""+baseName+"\"");
			}

			if (keywords.Count > 0) {
				bool add = query.Length>0;
				if (add) query.Append(" OR (");
				query.Append(ListUtil.Join(keywords," "));
				if (add) query.Append(")");
			}

			if (query.Length==0) {
				query.Append("\""+FileNameUtil.GetFilenameWithoutExtension(parFile)+"\"");
			}

			return query.ToString();
		}

		private void Run()
		{
			try {
				List<Article> articles;
				Garnefen thread = new Garnefen();
				thread.Title = GetThreadTitle();
				thread.Articles = new List<Article>();
				thread.Newsgroup = string.Empty;
				thread.MessageID = thread.Title;
				bool inactive;
				GarnefenTabBase tab = AppCommandsWindows.Instance.ShowThreadFiles(thread.Newsgroup,thread,thread.Title,GarnefenView.DIR,out inactive);
				// A null tab ends the search before any query is made.
				if (tab==null) return;
				WinUtil.SetBusy(tab,true);
				try {
					List<FileDescription> onlyMissingFiles = GetOnlyMissingFiles(fileDescriptions);

					articles = FindArticles(ConstructQuery());
					articles = FilterMatchingArticles(articles);

					// If the user closed the tab during the search, no results are shown.
					if (tab.IsDisposed) return;
				}
				finally {
					WinUtil.SetBusy(tab,false);
				}

				ThreadUtilWindows.RunInMainThreadWait(delegate() {
					ShowResults(articles,thread,tab);
				});
			}
			catch (Exception bug) {
				AppLog.Log("FindMoreFiles",bug);
			}
		}

		private void ShowResults(List<Article> articles,Garnefen thread,GarnefenTabBase tab)
		{
			try {
				if (articles!=null && articles.Count>0) {
					thread.Articles = articles;
					thread.Size = Garnefen.CalculateSize(articles);
					thread.Newsgroup = articles[0].Newsgroup;
					tab.Open(thread.Newsgroup,thread,GarnefenView.DIR);
				}
				else {
					System.Windows.Forms.MessageBox.Show(
						WinUtil.MainWindow.GetControl(),
						Resources.Instance.GetString("no_additional_info"),
						Resources.Instance.GetString("no_additional_title"));
					AppCommandsWindows.Instance.CloseTab(tab);
				}
			}
			catch (Exception bug) {
				AppLog.Log("FindMoreFiles",bug);
			}
		}

		private List<Article> FilterMatchingArticles(List<Article> articles)
		{
			// A null list, from three failed searches, reaches ShowResults as null and produces
			// the no-results message.
			if (articles==null) return null;
			List<Article> matchingArticles = FilterMatchingArticles(articles,true);
			if (matchingArticles.Count==0) {
				matchingArticles = FilterMatchingArticles(articles,false);
			}
			return matchingArticles;
		}

		private List<Article> FilterMatchingArticles(List<Article> articles,bool missingOnly)
		{
			List<Article> matchArticles = new List<Article>();

			if (missingOnly) articles = FilterNotDownloadedArticles(articles);

			foreach (Article article in articles) {
				bool match = false;
				// The base name alone is enough for a match, even in the missing-only pass.
				if (baseName!=null && article.Subject.IndexOf(baseName)!=-1) {
					match = true;
				}
				if (!match) {
					foreach (FileDescription fd in fileDescriptions) {
						// In the missing-only pass, only files marked missing or empty are
						// compared against the subject.
						if (missingOnly && fd.Status!=FileStatus.MISSING && fd.Status!=FileStatus.EMPTYFILE) continue;
						if (article.Subject.IndexOf(fd.FileName)!=-1) {
							match = true;
							break;
						}
					}
				}
				if (match) matchArticles.Add(article);
			}
			return matchArticles;
		}

		private List<Article> FilterNotDownloadedArticles(List<Article> articles)
		{
			List<Article> result = new List<Article>();
			foreach (Article article in articles) {
				if (!article.IsDownloaded) result.Add(article);
			}
			return result;
		}

		private List<Article> FindArticles(string query)
		{
			// Three attempts with no pause; exceptions are swallowed, and null means every attempt
			// failed.
			for (int bugcount=0;bugcount<3;bugcount++) {
				try {
					using (RpcClient nntpServer = new RpcClient(RpcClient.ServerType.PREVIEW)) {
						return nntpServer.SearchFiles(query,NntpApp.nntp.server.ServerCategory.ALL.Code,true,true);
					}
				}
				catch {
				}
			}
			return null;
		}

		private string[] GetFilenames(List<FileDescription> descList)
		{
			string[] sArr = new string[descList.Count];
			int i=0;
			foreach (FileDescription fd in descList) {
				sArr[i++] = fd.FileName;
			}
			return sArr;
		}

		private List<FileDescription> GetOnlyMissingFiles(List<FileDescription> fileDescriptions)
		{
			List<FileDescription> result = new List<FileDescription>();
			foreach (FileDescription fd in fileDescriptions) {
				if (fd.Status==FileStatus.RECOVERED) continue;
				result.Add(fd);
			}

			// With fewer than five non-recovered files, the full list is used instead.
			if (result.Count<5) result = fileDescriptions;

			return result;
		}

		private List<Article> GetRequiredParArticles(List<Article> articles,long missingBytes)
		{
			if (missingBytes<=0) return new List<Article>();

			List<Article> parArticles = new List<Article>();
			foreach (Article article in articles) {
				if (VerifyUtil.IsParOrPar2Article(article)) {
					parArticles.Add(article);
				}
			}

			parArticles.Sort(new Article.SortSize());

			// A 10% margin is added. Example: 1000000 missing bytes become 1100000, so with
			// 400000-byte PAR articles three are taken, leaving -100000.
			missingBytes = (int)(missingBytes*1.1);
			List<Article> resultArr = new List<Article>();
			foreach (Article article in parArticles) {
				resultArr.Add(article);
				missingBytes -= article.Size;
				if (missingBytes<=0) break;
			}

			return resultArr;
		}

		private string GetThreadTitle()
		{
			if (StringUtil.IsNotEmpty(parFile)) {
				string folderName = GetFolderName(parFile);
				if (StringUtil.IsNotEmpty(folderName)) return folderName;
			}

			string title = (baseName==null) ? FileNameUtil.GetFilenameWithoutExtension(parFile) : baseName;
			if (title==null) title = string.Empty;
			return title;
		}

		private string GetFolderName(string file)
		{
			file = FileNameUtil.GetFolder(file);

			string folderDownload = AppConfig.Instance.GetDownloadFolder();
			if (folderDownload==null) return null;
			// The prefix test ignores case; paths outside the download folder yield no title.
			if (!file.ToLower().StartsWith(folderDownload.ToLower())) return null;

			// Example: download folder "D:\dl" and file "D:\dl\alt.binaries.x\Holiday\a.par2"
			// leave "alt.binaries.x\Holiday". The first segment looks like a newsgroup, so
			// "Holiday" is returned. A file directly in the download folder gives "", and
			// GetThreadTitle then falls back to the base name.
			file = file.Substring(folderDownload.Length,file.Length-folderDownload.Length);
			file = file.Replace("/","\\");
			if (file.StartsWith("\\")) file = file.Substring(1,file.Length-1);
			if (file.EndsWith("\\")) file = file.Substring(0,file.Length-1);
			string[] sa = file.Split(new char[] {'\\'});
			if (sa.Length==0) return null;
			if (sa.Length>=1 && !IsNewsgroupFolder(sa[0])) return sa[0];
			if (sa.Length>=2) return sa[1];
			return null;
		}

		private bool IsNewsgroupFolder(string name)
		{
			// A name containing a space is treated as an ordinary folder even with a newsgroup
			// prefix.
			return (name.StartsWith("alt.binaries.") || name.StartsWith("a.b.")) && name.IndexOf(" " )==-1;
		}
	}
}
