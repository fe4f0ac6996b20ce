using System;
using System.Text.RegularExpressions;
using NntpApp.nntp;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>
	/// Job 16, web interface: signed in, a user finds a posted file by search, opens its thread's
	/// files and downloads it; with downloads paused it waits in the transfer list.
	/// </summary>
	public class WebJobTests
	{
		[Fact]
		public void SearchedFileIsDownloadedIntoTransferList()
		{
			BackendServers.Init();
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
				Match file = Regex.Match(get(files, null), "name=\"ID\" id=\"(u\\d+)\"");
				Assert.True(file.Success);

				get(files, "cmd=article.download&ID=" + file.Groups[1].Value);

				string list = get("/transferlist", null);
				Assert.Contains(word + ".bin", list);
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
