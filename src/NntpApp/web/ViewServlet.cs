/*
 * Serves `GET /view/<article id>` to logged-in users, either as an HTML page that wraps a viewer
 * element or as the raw file bytes. The article is handled along one of three paths. If it already
 * has a `DownloadFile` on disk, that file is used. If decoding its first part yields no file name,
 * it is shown as text through `ArticleViewer`. Otherwise the decoded attachment is rendered or
 * sent. `GetViewHandler` chooses the content type and viewer from the file extension. `SendInline`
 * falls back to raw sending whenever no viewer element is produced. Adding `?dl` to the URL always
 * forces the raw path.
 */
using System;
using System.IO;
using NntpApp.util;
using NntpApp.util.httpd;
using NntpApp.nntp;
using NntpApp.nntp.audio;
using NntpApp.nntp.codec;
using NntpApp.nntp.verify;


namespace NntpApp.web {
	public class ViewServlet : HttpServlet {
		public const string Prefix = "/view/";


		/// <summary>
		/// A viewer returns the element to embed in the page, or null so the caller sends the raw
		/// content instead.
		/// </summary>
		private delegate WebElement ViewHandlerDlg(WebContext ctx, string linkDownload, string filePath);

		/// <summary>
		/// `View` null means there is no inline page. `Streaming` marks types that are not fully
		/// decoded before sending when the article has several parts. `SetContentDisposition` adds
		/// an attachment header.
		/// </summary>
		private class ViewHandler {
			public string ContentType;
			public ViewHandlerDlg View = null;
			public bool Streaming = false;
			public bool SetContentDisposition = false;
			public ViewHandler(string contentType, ViewHandlerDlg view, bool streaming) {
				ContentType = contentType;
				View = view;
				Streaming = streaming;
			}
		}



		public ViewServlet() {
		}

		
		public override void Run(HttpRequest req, HttpResponse res) {
			// Requests other than GET return without writing anything.
			if (req.Method != "GET") return;
			// A visitor who is not logged in gets a 301 pointing at /login.
			if (!WebSession.CheckLogin(req, res)) {res.SetStatus(301, "Redirect"); res.Header["Location"] = "/login"; return;}

			// Only the presence of `dl` matters, not its value. `linkDownload` is the same URL
			// with `?dl` so viewer templates can link to the raw file.
			bool forceSave = req.Params.Get("dl") != null;
			string linkDownload = req.Path + "?dl";

			// find article
			Article article = WebNntpUtil.FindArticleByID(req.Path.Substring(Prefix.Length));
			// An unknown article id yields a bare 404 status with no page body.
			if (article == null) {SendNotFound(res); return;}


			// Both stay empty and are passed on to `GetDownloadPath` and `FileStreamTask`.
			string newsgroup = "";
			string folder = "";

			// check for verify file
			if (article.DownloadFile != null) {
				// A file that is already on disk is served directly by its own name, and no
				// decoding is done.
				string filepath = article.DownloadFile;

				// find view handler
				ViewHandler viewHandler = GetViewHandler(Path.GetFileName(filepath));
				if (viewHandler == null) {SendNotFound(res); return;}

				// send inline content
				if (!forceSave && SendInline(req, res, viewHandler, linkDownload, filepath, null))
					return;

				// send raw content
				SendFile(req, res, viewHandler.ContentType, filepath, viewHandler.SetContentDisposition);
				return;
			}
			
			// check for text file
			ArticleDecoder decoder = new ArticleDecoder();
			// Only the first part is decoded. That is enough to learn whether the article carries
			// a file and to get its text.
			decoder.LimitDecodedParts = 1;
			decoder.Decode(article.Newsgroup, article, NntpClient.Priority.FOREGROUND, null);

			// No file name from the first part means the article is plain text.
			if (decoder.FileName == null) {
				// text file
				lock (this) {
					// `ArticleViewer` has the fixed delegate signature, so the article and its
					// text reach it through these instance fields. The lock stops a concurrent
					// request from replacing them between being set here and being read during
					// rendering.
					tmpArticle = article;
					tmpArticleText = decoder.Text;
					SendInline(req, res, new ViewHandler("text/plain", ArticleViewer, false), null, null, article.Subject);
				}
				return;
			}

			// find view handler
			ViewHandler handler = GetViewHandler(decoder.FileName);
			if (handler == null) {SendNotFound(res); return;}

			// download file
			string path = NntpUtil.GetDownloadPath(article, article.Newsgroup, decoder.FileName, folder);
			// The whole article is decoded to disk when it has a single part, or when a
			// non-streaming inline viewer needs the complete file (for example a multi-part .nfo).
			// A streaming type with several parts skips this, so `path` may not exist yet.
			if (article.CountParts() == 1 || (!forceSave && handler.View != null && !handler.Streaming)) {
				// download normal file directly
				decoder = new ArticleDecoder();
				decoder.Decode(article.Newsgroup, article, NntpClient.Priority.FOREGROUND, path);
				// The decoder reports the final location, which replaces the planned path.
				path = decoder.GetDownloadPath();
			}

			// send inline content
			if (!forceSave && SendInline(req, res, handler, linkDownload, path, null))
				return;

			// send raw content
			if (File.Exists(path)) {
				SendFile(req, res, handler.ContentType, path, handler.SetContentDisposition);
			} else {
				if (handler.SetContentDisposition) {
					res.Header["Content-Disposition"] = "attachment; filename=\"" + Path.GetFileName(decoder.FileName) + "\"";
				}
				FileStreamTask streamTask = new FileStreamTask(article.Newsgroup, folder, newsgroup, article, res);
				streamTask.ContentType = handler.ContentType;
				streamTask.Run();
			}
		}

		private void SendNotFound(HttpResponse res) {
			res.SetStatus(404, "File not found");
		}

		private void SendFile(HttpRequest req, HttpResponse res, string contentType, string path, bool setContentDisposition) {
			// `Content-Length` is taken from the file size before copying. The body is then copied
			// in 64 KiB chunks until `Read` returns 0.
			byte[] buffer = new byte[65536];
			res.Header["Content-Type"] = contentType;
			res.Header["Content-Length"] = new FileInfo(path).Length.ToString();
			if (setContentDisposition) {
				res.Header["Content-Disposition"] = "attachment; filename=\"" + Path.GetFileName(path) + "\"";
			}
			Stream output = res.Stream;
			using (Stream input = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read)) {
				while (true) {
					int n = input.Read(buffer, 0, buffer.Length);
					if (n <= 0) break;
					output.Write(buffer, 0, n);
				}
			}
		}

		/// <summary>
		/// Returns false when the handler has no viewer or the viewer returns null, so the caller
		/// falls back to sending raw content.
		/// </summary>
		private bool SendInline(HttpRequest req, HttpResponse res, ViewHandler handler, string downloadLink, string path, string title) {
			if (handler == null || handler.View == null)
				return false;

			WebContext ctx = ZalraDorServlet.GetContext(req, res);
			WebElement viewer = handler.View(ctx, downloadLink, path);
			if (viewer == null)
				return false;


			// Without an explicit title the file name is used with a trailing `.tmp` removed, for
			// example `readme.nfo.tmp` becomes `readme.nfo`.
			if (title == null) {
				string fileTitle = Path.GetFileName(path);
				if (fileTitle.EndsWith(".tmp"))
					fileTitle = fileTitle.Substring(0, fileTitle.Length - ".tmp".Length);
				title = fileTitle;
			}

			WebPage page = new WebPage();
			if (title != null)
				page.Title = title;
			page.Add(viewer);
			page.InitContentBox(ctx);
			page.Print(ctx);
			ctx.Flush();
			return true;
		}

		/// <summary>
		/// The name is lowercased and tested in this order. Any name matching no case gets an
		/// octet-stream handler marked as streaming and sent as an attachment.
		/// </summary>
		private static ViewHandler GetViewHandler(string filename) {
			filename = filename.ToLower();

			if (filename.EndsWith(".jpg") || filename.EndsWith(".jpeg") || filename.EndsWith(".jpe"))
				return new ViewHandler("image/jpeg", null, false);

			if (filename.EndsWith(".gif"))
				return new ViewHandler("image/gif", null, false);

			if (filename.EndsWith(".png"))
				return new ViewHandler("image/png", null, false);

			if (filename.EndsWith(".nfo") || filename.EndsWith(".txt"))
				return new ViewHandler("text/plain", NfoViewer, false);

			if (filename.EndsWith(".mp3"))
				return new ViewHandler("audio/mpeg", null, true);

			if (filename.EndsWith(".avi"))
				return new ViewHandler("video/x-msvideo", null, true);

			if (filename.EndsWith(".mpg") || filename.EndsWith(".mpeg"))
				return new ViewHandler("video/mpeg", null, true);

			if (VerifyUtil.IsVerifyFile(filename))
				return new ViewHandler("application/octet-stream", VerifyViewer, false);

			// any other file is offered as a download
			ViewHandler fallback = new ViewHandler("application/octet-stream", null, true);
			fallback.SetContentDisposition = true;
			return fallback;
		}

		private static WebElement ImageViewer(WebContext ctx, string linkDownload, string filePath) {
			TemplateWrapper tw = new TemplateWrapper(GetTemplate(ctx).Get("Image"));
			tw.Set("link", linkDownload);
			return tw;
		}

		private static WebElement NfoViewer(WebContext ctx, string linkDownload, string filePath) {
			TemplateWrapper tw = new TemplateWrapper(GetTemplate(ctx).Get("NFO"));
			// The converted NFO markup is inserted without escaping.
			tw.SetNoEsc("nfo", WebNfoFile.Convert(File.ReadAllBytes(filePath)));
			return tw;
		}

		private static WebElement VerifyViewer(WebContext ctx, string linkDownload, string filePath) {
			var files = VerifyManager.ListFiles(filePath);

			TemplateWrapper tw = new TemplateWrapper(GetTemplate(ctx).Get("Verify"));
			tw.Set("files", new WebTableVerifyFile(files));
			return tw;
		}

		// text viewer
		private Article tmpArticle;
		private string tmpArticleText;
		private WebElement ArticleViewer(WebContext ctx, string linkDownload, string filePath) {
			Template template = GetTemplate(ctx);
			TemplateWrapper tw = new TemplateWrapper(template.Get("Article"));
			tw.Set("from", tmpArticle.Author);
			tw.Set("subject", tmpArticle.Subject);
			tw.SetNoEsc("date", WebNntpUtil.FormatDate(tmpArticle.Date));
			// The article text is turned into bytes with the platform default encoding and
			// rendered through the same converter as NFO files.
			tw.SetNoEsc("text", WebNfoFile.Convert(System.Text.Encoding.Default.GetBytes(tmpArticleText)));
			return tw;
		}

		/// <summary>
		/// Every viewer template section comes from the "viewer" template set.
		/// </summary>
		private static Template GetTemplate(WebContext ctx) {
			return ctx.GetTemplate("viewer");
		}
	}
}
