/*
 * Serves the logged-in web interface. Run builds a WebContext, checks the session, performs any
 * action named by the cmd parameter, then picks a view by request path and prints it. Views and
 * helpers can throw WebRedirect to abandon the page; Run catches it, discards buffered output and
 * answers with a 301 to its target. Any other exception is rendered as an error page. Output is
 * flushed once at the end, whichever branch ran.
 */
using System;
using System.Threading;
using System.IO;
using System.Collections.Generic;

using NntpApp.nntp;
using NntpApp.task;
using NntpApp.util;
using NntpApp.util.httpd;

namespace NntpApp.web {
	public class ZalraDorServlet : NntpApp.util.httpd.HttpServlet {
		public ZalraDorServlet() {
		}

		public override void Run(HttpRequest req, HttpResponse res) {
			WebContext ctx = GetContext(req, res);
			try {
				bool loggedIn = WebSession.CheckLogin(req, res);
				if (loggedIn) {
					ProcessCommand(ctx);
				}

				res.Header["Content-Type"] = "text/html; charset=UTF-8";
				// /login is served even without a session, and any other path redirects there with
				// the escaped original path in r. A path that matches no branch prints nothing.
				if (req.Path == "/login") {
					new ViewLogin().Print(ctx);
				} else if (!loggedIn) {
					throw new WebRedirect("/login?r=" + HttpUtil.Escape(req.Path));
				} else if (req.Path == "/search") {
					new ViewSearch().Print(ctx);
				} else if (req.Path == "/wizard") {
					new ViewWizard().Print(ctx);
				} else if (req.Path.StartsWith("/garnefen/")) {
					new ViewGarnefen().Print(ctx);
				} else if (req.Path.StartsWith("/newsgroup/")) {
					string name = req.Path.Substring("/newsgroup/".Length);
					WebPage page = new WebPage();
					page.Title = name;
					ViewNewsgroup viewNewsgroup = new ViewNewsgroup(name);
					viewNewsgroup.InitRSSLink(ctx);
					page.Add(viewNewsgroup);
					page.Print(ctx);
				} else if (req.Path.StartsWith("/newsgroup_manager")) {
					new ViewNewsgroupManager().Print(ctx);
				} else if (req.Path == "/settings") {
					new ViewSettings().Print(ctx);
				} else if (req.Path == "/files") {
					new ViewFiles().Print(ctx);
				} else if (req.Path == "/transferlist") {
					new ViewTransferList().Print(ctx);
				} else if (req.Path.StartsWith("/newsgroups")) {
					new ViewNewsgroups().Print(ctx);
				} else if (req.Path.StartsWith("/cmd/")) {
					RunCommand(ctx);
				} else if (req.Path == "/") {
					throw new WebRedirect("/newsgroups");
				}

			} catch (WebRedirect redir) {
				ctx.ClearOutput();
				ctx.Response.SetStatus(301, "Redirect");
				ctx.Response.Header["Location"] = redir.TargetPath;

			} catch (Exception error) {
				ShowError(ctx, error);
			}
			ctx.Flush();
		}

		/// <summary>
		/// Replaces partial output with the error template's Main section. It exposes the message
		/// as error, and the full exception text, stack trace included, as full.
		/// </summary>
		private void ShowError(WebContext ctx, Exception error) {
			ctx.ClearOutput();
			WebPage page = new WebPage();
			page.InitContentBox(ctx);
			page.Title = ctx.GetResource("", "error");
			page.Add(ctx.GetTemplate("error").Get("Main"));
			ctx.Set("error", error.Message);
			ctx.Set("full", error.ToString());
			page.Print(ctx);
		}

		// ---------------------------------------------------

		public static WebContext GetContext(HttpRequest req, HttpResponse res) {
			if (res.Header.Get("Content-Type") == null) {
				res.Header["Content-Type"] = "text/html; charset=UTF-8";
			}
			res.Header["Cache-Control"] = "private";
			WebContext r = new WebContext();
			r.Request = req;
			r.Response = res;
			return r;
		}

		private void RunCommand(WebContext ctx) {
			string cmd = ctx.Request.Path.Substring("/cmd/".Length);

			string redirectTo = ctx.Request.Params.Get("r"); // redirect to after action
			// Only a path on this server is accepted, since browsers read "//host" or "/\host" as
			// another host; anything rejected becomes "/". Unknown commands still redirect.
			if (redirectTo == null || !redirectTo.StartsWith("/") || redirectTo.StartsWith("//") || redirectTo.StartsWith("/\\")) {
				redirectTo = "/";
			}

			if (cmd == "pause_on") {
				AppEvents.SetPauseDownloads(true);
			} else if (cmd == "pause_off") {
				AppEvents.SetPauseDownloads(false);
			} else if (cmd == "flatrate_on") {
				AppCommands.Instance.SetFlatrateActivated(true, false);
			} else if (cmd == "flatrate_off") {
				AppCommands.Instance.SetFlatrateActivated(false, false);
			}

			ctx.Response.SetStatus(301, "Redirect");
			ctx.Response.Header["Location"] = redirectTo;
		}

		private static void ProcessCommand(WebContext ctx) {
			string cmd = ctx.GetParam("cmd");
			if (StringUtil.IsEmpty(cmd)) {
				return;
			}
			if (cmd == "article.download") {
				List<NntpApp.nntp.Article> articleList = WebNntpUtil.FindArticlesByID(new List<string>(ctx.GetParamList("ID")));
				if (articleList.Count > 0) {
					TaskDownload task = new TaskDownload(null, null, null, articleList, false);
					task.Run();
					// The task's Run is called on the request thread, then the request pauses 300
					// ms before the page is rendered.
					System.Threading.Thread.Sleep(300);
				}
			}
		}
	}

	/// <summary>
	/// Thrown to abort rendering and redirect; caught in ZalraDorServlet.Run.
	/// </summary>
	public class WebRedirect : Exception {
		public string TargetPath;

		public WebRedirect(string targetPath) {
			TargetPath = targetPath;
		}
	}
}
