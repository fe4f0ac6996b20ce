using System;
using System.Collections.Generic;
using System.IO;
using NntpApp.util;
using NntpApp.util.httpd;
using NntpApp.web;

namespace NntpApp.nntp.video
{
	/// <summary>
	/// Streams articles to a media player over the local video server: CreateURL registers an
	/// article under a number and gives its address "/stream/&lt;number&gt;/&lt;name&gt;"; a
	/// request for it sends the downloaded file, or else decodes the article from the news
	/// server while sending.
	/// </summary>
	public class FileStreamServlet : HttpServlet
	{
		public const string Prefix = "/stream/";

		public static readonly FileStreamServlet Instance = new FileStreamServlet();

		private class Entry
		{
			public Article Article;
			public string Newsgroup;
			public string FileName;
		}

		private Dictionary<int, Entry> entries = new Dictionary<int, Entry>();
		private int nextID = 1;

		private FileStreamServlet()
		{
		}

		/// <summary>
		/// The address of the article on the video server at the port; the file name (or the
		/// player's command path) ends the address so the player can tell the type.
		/// </summary>
		public string CreateURL(Article article, string newsgroup, string threadName, string threadID, int port, string filename, List<Article> articles)
		{
			Entry entry = new Entry();
			entry.Article = article;
			entry.Newsgroup = newsgroup;
			entry.FileName = filename;

			int id;
			lock (entries)
			{
				id = nextID++;
				entries[id] = entry;
			}

			string name = StringUtil.IsEmpty(filename) ? "stream" : filename.TrimStart('/');
			return "http://127.0.0.1:" + port + Prefix + id + "/" + HttpUtil.UrlEncode(name).Replace("+", "%20");
		}

		public override void Run(HttpRequest req, HttpResponse res)
		{
			string path = req.Path.Substring(Prefix.Length);
			int slash = path.IndexOf('/');
			int id;
			Entry entry = null;
			if (int.TryParse(slash == -1 ? path : path.Substring(0, slash), out id))
			{
				lock (entries)
				{
					entries.TryGetValue(id, out entry);
				}
			}
			if (entry == null)
			{
				res.SetStatus(404, "Not found");
				return;
			}

			Article article = entry.Article;
			string contentType = GetContentType(entry.FileName != null ? entry.FileName : article.Subject);

			if (article.DownloadFile != null && File.Exists(article.DownloadFile))
			{
				res.Header["Content-Type"] = contentType;
				res.Header["Content-Length"] = new FileInfo(article.DownloadFile).Length.ToString();
				if (req.Method == "HEAD")
					return;
				using (Stream input = File.Open(article.DownloadFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				{
					byte[] buffer = new byte[65536];
					int n;
					while ((n = input.Read(buffer, 0, buffer.Length)) > 0)
						res.Stream.Write(buffer, 0, n);
				}
				return;
			}

			FileStreamTask streamTask = new FileStreamTask(article.Newsgroup, "", entry.Newsgroup == null ? "" : entry.Newsgroup, article, res);
			streamTask.ContentType = contentType;
			streamTask.Run();
		}

		private static string GetContentType(string name)
		{
			string lower = name == null ? "" : name.ToLowerInvariant().Trim().TrimEnd('"');
			if (lower.EndsWith(".mp3"))
				return "audio/mpeg";
			if (lower.EndsWith(".avi"))
				return "video/x-msvideo";
			if (lower.EndsWith(".mpg") || lower.EndsWith(".mpeg"))
				return "video/mpeg";
			if (lower.EndsWith(".mp4"))
				return "video/mp4";
			if (lower.EndsWith(".mkv"))
				return "video/x-matroska";
			if (lower.EndsWith(".wmv"))
				return "video/x-ms-wmv";
			return "application/octet-stream";
		}
	}
}
