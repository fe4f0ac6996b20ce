/*
 * Tests the local video server end to end over a raw TCP socket. Each test loads the items of a
 * VideoPlaylist into the shared VideoStream.Instance, starts VideoServer.Instance and fetches its
 * URL with Get. The cases cover HTTP byte ranges on a ten-byte file, split RAR volumes joined in
 * part order, and a video stored inside a RAR archive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using NntpApp.nntp.video;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>
	/// The video server streams the volumes of a playlist to the player as one stream, in byte ranges.
	/// </summary>
	public class VideoStreamTests : IDisposable
	{
		private readonly string folder = Path.Combine(Path.GetTempPath(), "media-" + Guid.NewGuid().ToString("N"));

		public VideoStreamTests()
		{
			Directory.CreateDirectory(folder);
		}

		public void Dispose()
		{
			// VideoStream.Instance is shared by all tests, so it is reset before the next test
			// loads its own items.
			VideoStream.Instance.Reset();
			try { Directory.Delete(folder, true); } catch (IOException) { }
		}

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
				// BitConverter.ToString writes the bytes as hex pairs joined by dashes, so an
				// empty body compares equal to the empty string.
				Assert.Equal(body, BitConverter.ToString(data));
			}
		}

		[Fact]
		public void VideoStreamJoinsVolumesInPartOrder()
		{
			File.WriteAllBytes(Path.Combine(folder, "movie.part2.rar"), new byte[] { 2, 2 });
			File.WriteAllBytes(Path.Combine(folder, "movie.part1.rar"), new byte[] { 1, 1, 1 });
			// other.part1.rar has a different base name and must not join the list. The playlist
			// is opened from part2, yet it starts with part1.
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
		/// A video stored in a RAR archive streams the video's bytes, and only them when
		/// a note is stored before it.
		/// </summary>
		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void VideoStreamServesTheFileStoredInARar(bool withNote)
		{
			// MakeRar is a non-public static method of UnrarTests, so it is fetched by reflection
			// and called with a name, the data and null.
			System.Reflection.MethodInfo makeRar = typeof(UnrarTests).GetMethod("MakeRar", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
			byte[] video = Encoding.ASCII.GetBytes("RIFF....AVI LIST video bytes");
			byte[] rar = (byte[])makeRar.Invoke(null, new object[] { "movie.avi", video, null });
			if (withNote) {
				// the note's archive up to its end header (7 bytes), then the video's entry (after the
				// marker and main header, 20 bytes) and end header
				byte[] note = (byte[])makeRar.Invoke(null, new object[] { "note.txt", Encoding.ASCII.GetBytes("read me first\n"), null });
				MemoryStream both = new MemoryStream();
				both.Write(note, 0, note.Length - 7);
				both.Write(rar, 20, rar.Length - 20);
				rar = both.ToArray();
			}
			File.WriteAllBytes(Path.Combine(folder, "movie.rar"), rar);
			using (VideoPlaylist playlist = new VideoPlaylist(Path.Combine(folder, "movie.rar")))
			{
				VideoStream.Instance.SetItems(playlist.GetItems());
				Assert.True(VideoServer.Instance.Start());

				string head;
				// In both cases the body must equal the video bytes exactly, so none of the note's
				// data may appear in the stream.
				Assert.Equal(video, Get(VideoServer.Instance.GetURL(), null, out head));
			}
		}

		/// <summary>
		/// One GET with an optional Range header; the body, and the status line and header.
		/// </summary>
		private static byte[] Get(string url, string range, out string head)
		{
			// Sends a bare HTTP/1.1 GET and reads with CopyTo until the stream ends, so the call
			// returns only once the server closes the connection. The reply is then split at the
			// first blank line.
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
				// ASCII decoding turns each byte into one character, so the index found in the
				// string is also the byte offset where the body starts.
				int end = Encoding.ASCII.GetString(bytes).IndexOf("\r\n\r\n") + 4;
				head = Encoding.ASCII.GetString(bytes, 0, end);
				byte[] body = new byte[bytes.Length - end];
				Array.Copy(bytes, end, body, 0, body.Length);
				return body;
			}
		}
	}
}
