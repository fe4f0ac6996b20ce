using System;
using System.IO;
using System.Threading;
using NntpApp.nntp;
using NntpApp.nntp.codec;
using NntpApp.util;
using NntpApp.util.httpd;

namespace NntpApp.web
{
	/// <summary>
	/// Sends a posted file to a web client while it is still being loaded: the file is decoded
	/// into the download folder on a worker thread, and what has arrived is passed on to the
	/// response until the decoder is done. A text post or a file that cannot be loaded gives 404.
	/// </summary>
	public class FileStreamTask
	{
		#region variables
		private const int PollMilliseconds = 100;

		public string ContentType = "application/octet-stream";

		private readonly string groupName;
		private readonly string folder;
		private readonly string newsgroup;
		private readonly Article article;
		private readonly HttpResponse res;
		private volatile bool decoding;
		#endregion

		#region constructor
		public FileStreamTask(string groupName, string folder, string newsgroup, Article article, HttpResponse res)
		{
			this.groupName = groupName;
			this.folder = folder;
			this.newsgroup = StringUtil.IsEmpty(newsgroup) ? groupName : newsgroup;
			this.article = article;
			this.res = res;
		}
		#endregion

		#region run
		public void Run()
		{
			ArticleDecoder probe = new ArticleDecoder();
			probe.LimitDecodedParts = 1;
			probe.Decode(groupName, article, NntpClient.Priority.FOREGROUND, null);
			if (probe.FileName == null)
			{
				res.SetStatus(404, "File not found");
				return;
			}
			string path = NntpUtil.GetDownloadPath(article, newsgroup, probe.FileName, folder);

			ArticleDecoder decoder = new ArticleDecoder();
			decoding = true;
			ThreadUtil.StartThread("FileStreamTask", delegate
			{
				try
				{
					decoder.Decode(groupName, article, NntpClient.Priority.FOREGROUND, path);
				}
				catch (Exception e)
				{
					AppLog.Log("FileStreamTask " + article.Subject, e);
				}
				finally
				{
					decoding = false;
				}
			});
			try
			{
				res.Header["Content-Type"] = ContentType;
				Send(path);
			}
			catch (IOException)
			{
				// The client went away: the download goes on into the download folder.
			}
		}

		/// <summary>
		/// Waits for the file (under its name while loading, or its final name) and copies it to
		/// the response as it grows.
		/// </summary>
		private void Send(string path)
		{
			Stream input = null;
			try
			{
				while (input == null)
				{
					bool done = !decoding;
					input = Open(path + ".incomplete") ?? Open(path);
					if (input == null)
					{
						if (done)
						{
							res.SetStatus(404, "File not found");
							return;
						}
						Thread.Sleep(PollMilliseconds);
					}
				}
				byte[] buffer = new byte[65536];
				while (true)
				{
					bool done = !decoding;
					int n = input.Read(buffer, 0, buffer.Length);
					if (n > 0)
					{
						res.Stream.Write(buffer, 0, n);
					}
					else if (done)
					{
						break;
					}
					else
					{
						Thread.Sleep(PollMilliseconds);
					}
				}
			}
			finally
			{
				if (input != null)
				{
					input.Close();
				}
			}
		}

		private static Stream Open(string file)
		{
			try
			{
				return File.Exists(file) ? new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete) : null;
			}
			catch (IOException)
			{
				return null;
			}
		}
		#endregion
	}
}
