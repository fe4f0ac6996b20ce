using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using NntpApp.nntp;
using NntpApp.nntp.audio;
using NntpApp.nntp.server;
using NntpApp.nntp.video;
using NntpApp.util;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>
	/// The media jobs: the audio player plays a file (through the BASS stand-in of stubs/bass) and
	/// reports its status, a playlist file is written for a selection of posts, the video server
	/// streams the volumes of a playlist in byte ranges, and NFO text is decoded from code page 437.
	/// </summary>
	public class MediaTests : IDisposable
	{
		private readonly string folder = Path.Combine(Path.GetTempPath(), "media-" + Guid.NewGuid().ToString("N"));

		public MediaTests()
		{
			WebTestApp.Init();
			Directory.CreateDirectory(folder);
		}

		public void Dispose()
		{
			VideoStream.Instance.Reset();
			try { Directory.Delete(folder, true); } catch (IOException) { }
		}

		#region Audio player

		[Fact]
		public void AudioPlayerPlaysFileAndReportsStatus()
		{
			// 64000 bytes at the stand-in's 128 kbit/s last 4 seconds
			string file = Path.Combine(folder, "song.mp3");
			File.WriteAllBytes(file, new byte[64000]);
			AudioPlayer player = AudioPlayer.Instance ?? PlatformSpecific.Instance.CreateAudioPlayer();

			AudioPlayerInfo playing = null;
			ManualResetEvent got = new ManualResetEvent(false);
			AudioPlayerStatusChangedHandler handler = delegate(AudioPlayerInfo info)
			{
				if (info.IsPlaying && info.Length > TimeSpan.Zero && playing == null)
				{
					playing = info;
					got.Set();
				}
			};
			AppEvents.AudioPlayerStatusChanged += handler;
			try
			{
				player.Play(AudioPlayerObject.FromFile(file));
				Assert.True(got.WaitOne(10000));
				Assert.Equal(TimeSpan.FromSeconds(4), playing.Length);
				Assert.Equal(file, playing.Audio.GetFile());
				Assert.True(player.IsPlaying(AudioPlayerObject.FromFile(file.ToUpperInvariant()), true));
			}
			finally
			{
				AppEvents.AudioPlayerStatusChanged -= handler;
				player.Stop();
			}
		}

		#endregion

		#region Playlist

		[Fact]
		public void PlaylistListsFilesAndStreamsOfPosts()
		{
			Article downloaded = NewArticle("\"one.mp3\" yEnc (1/1)");
			downloaded.DownloadFile = Path.Combine(folder, "one.mp3");
			Article remote = NewArticle("\"two.mp3\" yEnc (1/3)");
			string playlist = Path.Combine(folder, "list.pls");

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

		#endregion

		#region Video stream

		[Theory]
		[InlineData(null, 200, null, "00-01-02-03-04-05-06-07-08-09")]
		[InlineData("bytes=2-5", 206, "bytes 2-5/10", "02-03-04-05")]
		[InlineData("bytes=7-", 206, "bytes 7-9/10", "07-08-09")]
		[InlineData("bytes=-3", 206, "bytes 7-9/10", "07-08-09")]
		[InlineData("bytes=20-", 416, "bytes */10", "")]
		public void VideoServerServesByteRanges(string range, int status, string contentRange, string body)
		{
			string file = Path.Combine(folder, "clip.avi");
			File.WriteAllBytes(file, new byte[] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 });
			using (VideoPlaylist playlist = new VideoPlaylist(file))
			{
				VideoStream.Instance.SetItems(playlist.GetItems());
				Assert.True(VideoServer.Instance.Start());

				string head;
				byte[] data = Get(VideoServer.Instance.GetURL(), range, out head);

				Assert.StartsWith("HTTP/1.1 " + status + " ", head);
				if (contentRange != null)
					Assert.Contains("Content-Range: " + contentRange + "\r\n", head);
				Assert.Equal(body, BitConverter.ToString(data));
			}
		}

		[Fact]
		public void VideoStreamJoinsVolumesInPartOrder()
		{
			File.WriteAllBytes(Path.Combine(folder, "movie.part2.rar"), new byte[] { 2, 2 });
			File.WriteAllBytes(Path.Combine(folder, "movie.part1.rar"), new byte[] { 1, 1, 1 });
			File.WriteAllBytes(Path.Combine(folder, "other.part1.rar"), new byte[] { 9 });
			using (VideoPlaylist playlist = new VideoPlaylist(Path.Combine(folder, "movie.part2.rar")))
			{
				List<VideoPlaylist.Item> items = playlist.GetItems();
				Assert.Equal(new[] { "movie.part1.rar", "movie.part2.rar" }, items.ConvertAll(i => i.Name));
				VideoStream.Instance.SetItems(items);
				Assert.True(VideoServer.Instance.Start());

				string head;
				Assert.Equal("01-01-01-02-02", BitConverter.ToString(Get(VideoServer.Instance.GetURL(), null, out head)));
			}
		}

		/// <summary>
		/// One GET with an optional Range header; the body, and the status line and header.
		/// </summary>
		private static byte[] Get(string url, string range, out string head)
		{
			Uri uri = new Uri(url);
			using (TcpClient client = new TcpClient(uri.Host, uri.Port))
			{
				NetworkStream stream = client.GetStream();
				byte[] request = Encoding.ASCII.GetBytes("GET " + uri.PathAndQuery + " HTTP/1.1\r\nHost: " + uri.Authority + "\r\n" +
					(range == null ? "" : "Range: " + range + "\r\n") + "\r\n");
				stream.Write(request, 0, request.Length);
				MemoryStream all = new MemoryStream();
				stream.CopyTo(all);
				byte[] bytes = all.ToArray();
				int end = Encoding.ASCII.GetString(bytes).IndexOf("\r\n\r\n") + 4;
				head = Encoding.ASCII.GetString(bytes, 0, end);
				byte[] body = new byte[bytes.Length - end];
				Array.Copy(bytes, end, body, 0, body.Length);
				return body;
			}
		}

		#endregion

		#region Image viewer list

		[Fact]
		public void ImageListStepsThroughPicturesAndSeries()
		{
			List<string> files = new List<string>();
			foreach (string name in new[] { "img01.jpg", "img02.jpg", "notes.txt", "pic01.jpg", "pic02.jpg" })
			{
				files.Add(Path.Combine(folder, name));
				File.WriteAllBytes(files[files.Count - 1], new byte[] { 1 });
			}
			ImageViewerList list = new ImageViewerList();
			List<string> opened = new List<string>();
			list.OnOpen += delegate(string path, int idxCurrent, int idxTotal)
			{
				opened.Add(Path.GetFileName(path) + " " + idxCurrent + "/" + idxTotal);
			};

			list.AddFiles(files);
			list.SetSelectedFile(files[0]);
			Assert.False(list.IsPrevious());
			list.NavigateNextSeries();
			list.NavigateNext();
			Assert.False(list.IsNext());
			list.NavigatePreviousSeries();

			Assert.Equal(new[] { "pic01.jpg 3/4", "pic02.jpg 4/4", "img01.jpg 1/4" }, opened);
		}

		#endregion

		#region NFO

		[Theory]
		[InlineData(new byte[] { 0xC9, 0xCD, 0xBB, 0x0D, 0x0A, 0xC8, 0xCD, 0xBC }, "╔═╗\r\n╚═╝")]
		[InlineData(new byte[] { 0xB0, 0xB1, 0xB2, 0xDB, 0x20, 0x81, 0xE1 }, "░▒▓█ üß")]
		[InlineData(new byte[] { 0xEF, 0xBB, 0xBF, 0xE2, 0x95, 0x94, 0x41 }, "╔A")]
		public void NfoTextIsDecodedFromCodePage437(byte[] data, string text)
		{
			Assert.Equal(text, ServerNfo.PreprocessNfoFile(data));
		}

		[Theory]
		[InlineData("release.nfo", true)]
		[InlineData("C:/x/RELEASE.NFO", true)]
		[InlineData("release.nfo.txt", false)]
		[InlineData("info.txt", false)]
		public void NfoFilesAreKnownByTheirExtension(string name, bool isNfo)
		{
			Assert.Equal(isNfo, ServerNfo.IsNfoFile(name));
		}

		#endregion
	}
}
