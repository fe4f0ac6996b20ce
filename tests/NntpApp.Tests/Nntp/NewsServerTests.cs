using System;
using System.Collections.Generic;
using System.IO;
using NntpApp.nntp;
using NntpApp.nntp.codec;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>
	/// The NNTP client and the decoders against the news server of scripts/newsserver.sh
	/// (127.0.0.1, port NNTP_PORT, group NNTP_GROUP), which holds a text message and its reply, a
	/// yEnc file in three parts, a yEnc file with a wrong CRC32 and a UU file.
	/// </summary>
	public class NewsServerTests : IDisposable
	{
		private static readonly string group = Environment.GetEnvironmentVariable("NNTP_GROUP") ?? "alt.binaries.test.zalrador";
		private readonly string folder = Path.Combine(Path.GetTempPath(), "nntpapp-newsserver-" + Guid.NewGuid().ToString("N"));

		public NewsServerTests()
		{
			AppConfig.Instance.Set(NewsServerList.KeyNntpServer, "127.0.0.1");
			AppConfig.Instance.SetNntpPort(int.Parse(Environment.GetEnvironmentVariable("NNTP_PORT") ?? "11119"));
			AppConfig.Instance.SetEnableSSL(false);
			NewsServerList.Instance.ForceReload();
			Directory.CreateDirectory(folder);
		}

		public void Dispose()
		{
			Directory.Delete(folder, true);
		}

		/// <summary>The bytes the script posts as files.</summary>
		private static byte[] testData(int length)
		{
			byte[] data = new byte[length];
			for (int i = 0; i < length; i++) data[i] = (byte)((i * 7 + i / 256) % 256);
			return data;
		}

		private static Article article(string id, long size)
		{
			Article a = new Article();
			a.MessageID = "<" + id + "@zalrador.test>";
			a.Newsgroup = group;
			a.Size = size;
			return a;
		}

		[Fact]
		public void SessionReadsGroupOverviewAndArticle()
		{
			NntpClient client = new NntpClient(NntpClient.Priority.UI);
			long[] info = client.SelectGroup(group);
			Assert.True(info[0] >= 7);

			List<string[]> overview = client.GetOverview(group, info[1], info[2]);
			string[] row = overview.Find(delegate(string[] r) { return r[1] == "Welcome to the test group"; });
			Assert.NotNull(row);
			Assert.Equal("<zalrador-text-1@zalrador.test>", row[4]);

			string text = client.GetArticleComplete(group, row[4], false);
			Assert.Contains("Subject: Welcome to the test group\r\n", text);
			// The dot the server doubled at the start of a line is taken off again.
			Assert.Contains("\r\n.leading dot line\r\n", text);
			Assert.StartsWith("Path:", client.GetArticleHeader(group, "<zalrador-text-2@zalrador.test>", false));
		}

		/// <summary>
		/// With no news server in the settings, the line "newsserver=127.0.0.1:port" that
		/// scripts/rpcserver.sh writes into the server mappings leads there, and the download
		/// page offers its port.
		/// </summary>
		[Fact]
		public void NewsServerOfTheServerMappingsServesWithoutSettings()
		{
			int port = int.Parse(Environment.GetEnvironmentVariable("NNTP_PORT") ?? "11119");
			Environment.SetEnvironmentVariable(Program.CfgPathVariable, folder);
			try {
				File.WriteAllText(Path.Combine(folder, "servermappings.txt"), "newsserver=127.0.0.1:" + port + "\r\n");
				AppConfig.Instance.Init();
				ZalraDorSettings.Initialize();
				NewsServerList.Instance.ForceReload();
				Assert.True(new NntpClient(NntpClient.Priority.UI).SelectGroup(group)[0] >= 7);
				Assert.Contains(port, NewsServerList.Instance.GetAvailablePorts(false));
			} finally {
				Environment.SetEnvironmentVariable(Program.CfgPathVariable, null);
			}
		}

		[Fact]
		public void MultipartYEncFileIsJoinedAndChecked()
		{
			ArticleMultipart file = new ArticleMultipart();
			file.TotalParts = 3;
			file.Newsgroup = group;
			for (int i = 1; i <= 3; i++) file.Add(article("zalrador-yenc-" + i, 1700), i);

			ArticleDecoder probe = new ArticleDecoder();
			probe.Decode(group, file, NntpClient.Priority.Normal, null);
			Assert.True(probe.IsFile);
			Assert.Equal("testfile.bin", probe.FileName);
			Assert.Equal(3000, probe.FileSize);

			string path = Path.Combine(folder, probe.FileName);
			ArticleDecoder decoder = new ArticleDecoder();
			decoder.Decode(group, file, NntpClient.Priority.Normal, path);
			Assert.Equal(path, decoder.GetDownloadPath());
			Assert.Equal(testData(3000), File.ReadAllBytes(path));
		}

		[Fact]
		public void DamagedOrMissingPartsLeaveTheFileIncomplete()
		{
			// A part whose CRC32 does not match keeps the ".incomplete" name, its data written.
			string path = Path.Combine(folder, "badcrc.bin");
			ArticleDecoder decoder = new ArticleDecoder();
			decoder.Decode(group, article("zalrador-badcrc", 1200), NntpClient.Priority.Normal, path);
			Assert.Equal(path + ".incomplete", decoder.GetDownloadPath());
			Assert.Equal(testData(500), File.ReadAllBytes(decoder.GetDownloadPath()));
			Assert.False(File.Exists(path));

			// So does a file with a part the server does not have.
			ArticleMultipart file = new ArticleMultipart();
			file.TotalParts = 3;
			file.Add(article("zalrador-yenc-1", 1700), 1);
			file.Add(article("zalrador-missing", 1700), 2);
			file.Add(article("zalrador-yenc-3", 1700), 3);
			path = Path.Combine(folder, "testfile.bin");
			decoder = new ArticleDecoder();
			decoder.Decode(group, file, NntpClient.Priority.Normal, path);
			Assert.Equal(path + ".incomplete", decoder.GetDownloadPath());
		}

		[Fact]
		public void UUFileAndTextMessageAreDecoded()
		{
			string path = Path.Combine(folder, "uufile.bin");
			ArticleDecoder decoder = new ArticleDecoder();
			decoder.Decode(group, article("zalrador-uu", 1900), NntpClient.Priority.Normal, path);
			Assert.Equal("uufile.bin", decoder.FileName);
			Assert.Equal(testData(1000), File.ReadAllBytes(decoder.GetDownloadPath()));

			decoder = new ArticleDecoder();
			decoder.Decode(group, article("zalrador-text-2", 500), NntpClient.Priority.DOWNLOAD, null);
			Assert.False(decoder.IsFile);
			Assert.Null(decoder.FileName);
			Assert.Contains("And this is the reply.", decoder.Text);
		}
	}
}
