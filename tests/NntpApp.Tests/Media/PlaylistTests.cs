/*
 * Writes a PLS playlist for two posts with ArticleDragAndDrop.CreatePlaylist and reads the file
 * back line by line. A post with DownloadFile set is listed by that path. A post without one is
 * listed by a stream address on the local video server, whose port comes from
 * VideoServer.Instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NntpApp.nntp;
using NntpApp.nntp.audio;
using NntpApp.nntp.video;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>
	/// A playlist file (PLS) for a selection of posts: downloaded posts by their file, the others by
	/// their stream address on the video server.
	/// </summary>
	public class PlaylistTests : IDisposable
	{
		private readonly string folder = Path.Combine(Path.GetTempPath(), "media-" + Guid.NewGuid().ToString("N"));

		public PlaylistTests()
		{
			WebTestApp.Init();
			Directory.CreateDirectory(folder);
		}

		public void Dispose()
		{
			try { Directory.Delete(folder, true); } catch (IOException) { }
		}

		[Fact]
		public void PlaylistListsFilesAndStreamsOfPosts()
		{
			Article downloaded = NewArticle("\"one.mp3\" yEnc (1/1)");
			downloaded.DownloadFile = Path.Combine(folder, "one.mp3");
			Article remote = NewArticle("\"two.mp3\" yEnc (1/3)");
			string playlist = Path.Combine(folder, "list.pls");

			// The downloaded post's file is never written to disk, yet the test expects its path
			// to be listed.
			string written = ArticleDragAndDrop.CreatePlaylist(new List<Article> { downloaded, remote }, "alt.binaries.test", "thread", "<t@test>", playlist);

			Assert.Equal(playlist, written);
			string[] lines = File.ReadAllLines(playlist);
			Assert.Equal("[playlist]", lines[0]);
			Assert.Equal("File1=" + downloaded.DownloadFile, lines[1]);
			Assert.Equal("Title1=\"one.mp3\" yEnc (1/1)", lines[2]);
			Assert.StartsWith("File2=http://127.0.0.1:" + VideoServer.Instance.GetPort() + "/stream/", lines[4]);
			Assert.Contains("NumberOfEntries=2", lines);
			Assert.Contains("Version=2", lines);
		}

		private static Article NewArticle(string subject)
		{
			Article article = new Article();
			article.Subject = subject;
			article.MessageID = "<" + Guid.NewGuid().ToString("N") + "@test>";
			article.Newsgroup = "alt.binaries.test";
			return article;
		}
	}
}
