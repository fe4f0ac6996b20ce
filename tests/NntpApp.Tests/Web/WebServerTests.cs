/*
 * Every test uses the one web server that WebTestApp starts per run, so all share its port and
 * login. They check that login compares the user name without case but the password with it, that
 * redirects after a command or through /redirect cannot send the browser off this host unless the
 * link comes from its own pages, and that resource paths cannot reach files outside the resources
 * folder.
 */
using System;
using System.IO;
using NntpApp.nntp;
using Xunit;

namespace NntpApp.Tests
{
	public class WebServerTests
	{
		[Fact]
		public void LoginPageRefusesWrongPasswordAndAcceptsRightOne()
		{
			int port = WebTestApp.StartWebServer();
			AppConfig.Instance.SetLogin("webuser", "secret");

			// The r parameter is the page the browser is sent to after a successful login.
			string refused = WebTestApp.Request(port, "POST", "/login?r=/transferlist", "username=webuser&password=wrong");
			Assert.StartsWith("HTTP/1.1 200", refused);
			Assert.Contains("Login failed", refused);
			Assert.Contains("name=\"password\"", refused);

			// The user name differs from the stored one in case and is still accepted.
			string accepted = WebTestApp.Request(port, "POST", "/login?r=/transferlist", "username=WebUser&password=secret");
			Assert.StartsWith("HTTP/1.1 301", accepted);
			Assert.Contains("Location: /transferlist\r\n", accepted);
			Assert.Contains("Set-Cookie: zalrador=", accepted);
		}

		[Fact]
		public void LoginPageRefusesPasswordInOtherCase()
		{
			int port = WebTestApp.StartWebServer();
			AppConfig.Instance.SetLogin("webuser", "secret");

			string refused = WebTestApp.Request(port, "POST", "/login?r=/transferlist", "username=webuser&password=SECRET");
			Assert.Contains("Login failed", refused);
		}

		[Fact]
		public void CommandRedirectStaysOnThisHost()
		{
			int port = WebTestApp.StartWebServer();
			AppConfig.Instance.SetLogin("webuser", "secret");

			// A target starting with // would lead to another host, so the reply sends the browser
			// to / instead.
			string reply = WebTestApp.Request(port, "GET", "/cmd/none?r=//example.invalid/a", null);
			Assert.Contains("\r\nLocation: /\r\n", reply);
		}

		[Fact]
		public void ResourcesServeOnlyFilesOfTheResourcesFolder()
		{
			int port = WebTestApp.StartWebServer();
			// a file beside the resources folder, asked for by a relative and by its full path
			string name = "outside" + Guid.NewGuid().ToString("N") + ".css";
			string file = Path.Combine(Program.AppPath, name);
			File.WriteAllText(file, "body { color: red }");
			try {
				// The file exists, yet neither a climb out with .. nor its full path after the
				// prefix serves it.
				Assert.StartsWith("HTTP/1.1 404", WebTestApp.Request(port, "GET", "/res/1/../../" + name, null));
				Assert.StartsWith("HTTP/1.1 404", WebTestApp.Request(port, "GET", "/res/1/" + file, null));
			} finally {
				File.Delete(file);
			}
		}

		[Theory]
		[InlineData("/res/1/web.css", "HTTP/1.1 200", "\r\n\r\nbody { font-family")]
		[InlineData("/res/1/web.exe", "HTTP/1.1 404", "")]
		[InlineData("/res/9/web.css", "HTTP/1.1 404", "")]
		[InlineData("/redirect/ftp://example.invalid/", "HTTP/1.1 404", "")]
		[InlineData("/redirect/http://example.invalid/a?b=c", "HTTP/1.1 404", "")]
		public void ResourcesAndRedirectsAnswerByPath(string path, string statusLine, string content)
		{
			int port = WebTestApp.StartWebServer();

			string reply = WebTestApp.Request(port, "GET", path, null);
			Assert.StartsWith(statusLine, reply);
			Assert.Contains(content, reply);
		}

		[Fact]
		public void RedirectSendsOnOnlyTheLinksOfItsOwnPages()
		{
			int port = WebTestApp.StartWebServer();

			string path = "/redirect/http://example.invalid/a?b=c";
			// The Referer is a page of this server, so the target is sent on with 302; a foreign
			// Referer gets 404 for the same path.
			string reply = WebTestApp.Request(port, "GET", path, null, null, "http://127.0.0.1/view/info");
			Assert.StartsWith("HTTP/1.1 302", reply);
			Assert.Contains("\r\nLocation: http://example.invalid/a?b=c\r\n", reply);
			Assert.StartsWith("HTTP/1.1 404", WebTestApp.Request(port, "GET", path, null, null, "http://example.invalid/mail"));
		}
	}
}
