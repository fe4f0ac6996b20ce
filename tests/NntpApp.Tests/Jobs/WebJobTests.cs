/*
 * Exercises the web interface through raw HTTP requests to a web server started on a port that
 * StartWebServer returns, checking replies by regular expressions over headers and HTML. SignIn
 * points the program at the backend news server, posts the login form and keeps the session
 * cookie. The function it returns sends GET when the form is null and POST otherwise, always with
 * that cookie. FindThread takes the first thread link from a search page. Each test first
 * initialises the backend and posts its own articles under a GUID-based word.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using NntpApp.nntp;
using NntpApp.nntp.autodl;
using NntpApp.nntp.server;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>
	/// Job 16, web interface: signed in, a user finds a posted file by search, opens its thread's
	/// files and downloads it; with downloads paused it waits in the transfer list. A thread's
	/// pictures, thumbnails and image RSS, a searched link, the auto-download wizard, and a category
	/// of the newsgroup manager with its group's threads.
	/// </summary>
	public class WebJobTests
	{
		/// <summary>Signs in to the web interface at port as tester; a request with the session's cookie.</summary>
		private static Func<string, string, string> SignIn(int port)
		{
			// The news server and port are set to the backend, and ForceReload makes the server
			// list read them again before the login.
			AppConfig.Instance.Set(NewsServerList.KeyNntpServer, BackendServers.Host);
			AppConfig.Instance.SetNntpPort(BackendServers.NntpPort);
			NewsServerList.Instance.ForceReload();
			string login = WebTestApp.Request(port, "POST", "/login?r=/", "username=tester&password=secret");
			// Group 1 is the cookie's name=value up to the first ';' or carriage return, as it is
			// sent back; an empty match means the login set no session.
			string cookie = Regex.Match(login, "Set-Cookie: (zalrador=[^;\r]+)").Groups[1].Value;
			Assert.NotEqual("", cookie);
			return (path, form) => WebTestApp.Request(port, form == null ? "GET" : "POST", path, form, cookie);
		}

		/// <summary>The thread id of the first thread that a web search for word finds.</summary>
		private static string FindThread(Func<string, string, string> get, string word)
		{
			// The digits of the first link to a thread's view are its id.
			Match thread = Regex.Match(get("/search?q=" + word + "&search=true", null), "href=\"/garnefen/(\\d+)\\?view=");
			Assert.True(thread.Success);
			return thread.Groups[1].Value;
		}

		[Fact]
		public void PostedPicturesShowAsThumbnailsAndImageRssPagedBySettings()
		{
			BackendServers.Init();
			Func<string, string, string> get = SignIn(WebTestApp.StartWebServer());
			string word = "webpics" + Guid.NewGuid().ToString("N").Substring(0, 10);
			byte[] png;
			using (Bitmap bitmap = new Bitmap(40, 30))
			using (MemoryStream stream = new MemoryStream()) {
				bitmap.Save(stream, ImageFormat.Png);
				png = stream.ToArray();
			}
			// Two pictures and an .nfo file posted under the same word, so they form one thread.
			foreach (string name in new[] { "a.png", "b.png" })
				BackendServers.PostYenc(word + " - \"" + name + "\" yEnc (1/1)", name, png);
			BackendServers.PostYenc(word + " - \"" + word + ".nfo\" yEnc (1/1)", word + ".nfo", Encoding.ASCII.GetBytes("release notes"));

			// With one thumbnail per page saved and two pictures posted, the picture page shows
			// one thumbnail and the RSS links a second page.
			Assert.Contains("<p class=\"saved\">", get("/settings?page=misc", "save=Save&thumbsPerPage=1"));
			Assert.Equal(1, AppConfig.Instance.GetThumbnailsPerPageWeb());
			string id = FindThread(get, word);
			Assert.Contains("href=\"/garnefen/" + id + "?view=img\">" + word + "</a>", get("/newsgroup/" + BackendServers.Group, null));
			// The .nfo text appears on the info view with its space written as &nbsp;.
			Assert.Contains("<pre>release&nbsp;notes", get("/garnefen/" + id + "?view=info", null));

			// The pattern requires the picture's own 40x30 size.
			MatchCollection thumbs = Regex.Matches(get("/garnefen/" + id + "?view=img", null), "<img src=\"(/t/\\d+\\.jpg)\" width=\"40\" height=\"30\"");
			Assert.Equal(1, thumbs.Count);
			// The thumbnail's body length must equal the posted PNG's length.
			Assert.Contains("Content-Length: " + png.Length + "\r\n", get(thumbs[0].Groups[1].Value, null));
			string rss = get("/imgrss?garnefen=" + id, null);
			Assert.Equal(1, Regex.Matches(rss, "<item>").Count);
			Assert.Contains("<media:thumbnail url=\"" + thumbs[0].Groups[1].Value + "\" />", rss);
			// The next-page link carries "&" escaped as "&amp;" in the XML.
			Assert.Contains("<atom:link rel=\"next\" href=\"/imgrss?garnefen=" + id + "&amp;page=2\"/>", rss);
		}

		[Fact]
		public void LinkSearchedForOpensItsThread()
		{
			BackendServers.Init();
			Func<string, string, string> get = SignIn(WebTestApp.StartWebServer());
			// the program's link factory, as its start sets it
			if (LinkFactory.Instance == null)
				LinkFactory.Instance = AppSpecific.Instance.CreateLinkFactory();
			string word = "weblink" + Guid.NewGuid().ToString("N").Substring(0, 10);
			BackendServers.Post(word, "text");
			string id = FindThread(get, word);
			string link = LinkFactory.Instance.NewThreadLink(long.Parse(id), false).ToString();

			string search = get("/search?q=" + Uri.EscapeDataString(link) + "&search=true", null);
			// A search for a program link answers with a redirect to a /link/ path, which
			// redirects in turn to the thread.
			string target = Regex.Match(search, "Location: (\\S+)").Groups[1].Value;
			Assert.StartsWith("/link/", target);
			Assert.Contains("Location: /garnefen/" + id + "\r\n", get(target, null));
		}

		[Fact]
		public void AutoDownloadStartedFromThreadIsListedOnWizardPage()
		{
			BackendServers.Init();
			Func<string, string, string> get = SignIn(WebTestApp.StartWebServer());
			// the auto-download manager, as the program's start creates it
			if (AutoDownloadManager.Instance == null) {
				AutoDownloadManager.Create();
				AutoDownloadManager.Instance.Initialize();
			}
			string word = "webwiz" + Guid.NewGuid().ToString("N").Substring(0, 10);
			string folder = Path.Combine(Path.GetTempPath(), word);
			Directory.CreateDirectory(folder);
			File.WriteAllBytes(Path.Combine(folder, word + ".bin"), new byte[3000]);
			// The par2 tool writes recovery files for the 3000-byte file at 10% redundancy, and
			// the test waits for it to exit before posting them.
			Process.Start(new ProcessStartInfo("par2", "create -q -r10 " + word + ".par2 " + word + ".bin") { WorkingDirectory = folder, UseShellExecute = false }).WaitForExit();
			foreach (string file in Directory.GetFiles(folder))
				BackendServers.PostYenc(word + " - \"" + Path.GetFileName(file) + "\" yEnc (1/1)", Path.GetFileName(file), File.ReadAllBytes(file));
			string wizard = "/garnefen/" + FindThread(get, word) + "?view=wizard";

			Match item = null;
			// Polls the wizard page up to 20 times, 500 ms apart (10 seconds), until it offers an
			// item with an ID.
			for (int i = 0; i < 20 && !(item = Regex.Match(get(wizard, null), "name=\"ID\" id=\"(\\w+)\"")).Success; i++)
				Thread.Sleep(500);
			Assert.True(item.Success);
			// Starting the download with that ID must redirect to /wizard.
			Assert.Contains("Location: /wizard\r\n", get(wizard, "start_download=1&ID=" + item.Groups[1].Value));

			string list = get("/wizard", null);
			// Matches the row labelled with the word, then its percentage cell and the cell after
			// it; that second cell must not contain "status_".
			Match row = Regex.Match(list, "<label for=\"\\d+\">" + word + "[^<]*</label>.*?<td>(\\d+)%.*?<td>(.+?)</td>");
			Assert.True(row.Success, list);
			Assert.DoesNotContain("status_", row.Groups[2].Value);
		}

		[Fact]
		public void CategoryWithTheGroupListsItsThreads()
		{
			BackendServers.Init();
			Func<string, string, string> get = SignIn(WebTestApp.StartWebServer());
			string word = "webgroup" + Guid.NewGuid().ToString("N").Substring(0, 10);
			BackendServers.Post(word, "text");
			// the group list, as the desktop's download of it leaves it
			System.Collections.Generic.List<Newsgroup> groups = new System.Collections.Generic.List<Newsgroup>();
			// The group list fetched from the Group0 server becomes AllGroups, the list the
			// newsgroup manager works from.
			using (RpcClient client = new RpcClient(RpcClient.ServerType.Group0))
				client.GetGroupList((group, count) => groups.Add(group));
			NewsgroupList.AllGroups.List = groups;

			// Creating a category redirects to its manager page; that path is then used to save
			// the category's name and group.
			string manager = Regex.Match(get("/newsgroup_manager", "cmd=new_category"), "Location: (/newsgroup_manager/(\\d+))").Groups[1].Value;
			get(manager, "cmd=save&categoryName=" + word + "&ID=" + BackendServers.Group);
			// The browse path reuses the category id; e.g. "/newsgroup_manager/3" gives
			// "/newsgroups/3".
			string category = "/newsgroups/" + manager.Substring("/newsgroup_manager/".Length);
			Assert.Contains("href=\"" + category + "\"", get("/newsgroups", null));
			Assert.Contains("href=\"" + category + "/" + BackendServers.Group + "\"", get(category, null));
			Assert.Contains(">" + word + "</a>", get(category + "/" + BackendServers.Group + "?view=new_garnefens", null));
			// the info box's search
			Assert.Contains("Location: /search?q=" + word + "&", get("/newsgroups?q=" + word + "&do_search=Search", null));
		}

		[Fact]
		public void SearchedFileIsDownloadedIntoTransferList()
		{
			BackendServers.Init();
			// Signs in as SignIn does, but the login's return path is /search.
			int port = WebTestApp.StartWebServer();
			AppConfig.Instance.Set(NewsServerList.KeyNntpServer, BackendServers.Host);
			AppConfig.Instance.SetNntpPort(BackendServers.NntpPort);
			NewsServerList.Instance.ForceReload();
			string word = "webjob" + Guid.NewGuid().ToString("N").Substring(0, 10);
			BackendServers.PostYenc(word + " - \"" + word + ".bin\" yEnc (1/1)", word + ".bin", new byte[2000]);

			string login = WebTestApp.Request(port, "POST", "/login?r=/search", "username=tester&password=secret");
			string cookie = Regex.Match(login, "Set-Cookie: (zalrador=[^;\r]+)").Groups[1].Value;
			Assert.NotEqual("", cookie);
			Func<string, string, string> get = (path, form) => WebTestApp.Request(port, form == null ? "GET" : "POST", path, form, cookie);

			get("/cmd/pause_on?r=/", null);
			try
			{
				Match thread = Regex.Match(get("/search?q=" + word + "&search=true", null), "href=\"(/garnefen/\\d+)\\?view=files\"");
				Assert.True(thread.Success);
				string files = thread.Groups[1].Value + "?view=files";
				// A file's ID in the files view is "u" followed by digits.
				Match file = Regex.Match(get(files, null), "name=\"ID\" id=\"(u\\d+)\"");
				Assert.True(file.Success);

				get(files, "cmd=article.download&ID=" + file.Groups[1].Value);

				string list = get("/transferlist", null);
				Assert.Contains(word + ".bin", list);
				// The task's numeric ID is used to cancel it, so the test leaves no download
				// behind.
				Match task = Regex.Match(list, "name=\"ID\" id=\"(\\d+)\"");
				Assert.True(task.Success);
				get("/transferlist", "cmd=cancel&ID=" + task.Groups[1].Value);
			}
			finally
			{
				get("/cmd/pause_off?r=/", null);
			}
		}
	}
}
