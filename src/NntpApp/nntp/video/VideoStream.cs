using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using NntpApp.util.httpd;

namespace NntpApp.nntp.video
{
	/// <summary>
	/// Serves the open playlist to the player as one stream: the video data of each volume
	/// (FileBlock.ExtractBlocks: the stored playable files of a RAR volume, or a whole plain file) one after
	/// the other. When every volume is on disk, the length is known and byte ranges are answered
	/// (206, Content-Range), so the player can seek; else the stream is sent from the start and
	/// waits at a volume that is still downloading until it is there. OpenItem makes the running
	/// stream go on at the start of another volume; FileOpened tells which volume is being read.
	/// </summary>
	public class VideoStream : HttpServlet
	{
		public delegate void FileOpenedDlg(VideoPlaylist.Item file);

		public static readonly VideoStream Instance = new VideoStream();

		public event FileOpenedDlg FileOpened;

		/// <summary>
		/// How long the stream waits for a volume that is not there yet.
		/// </summary>
		private static readonly TimeSpan WaitForVolume = TimeSpan.FromMinutes(10);
		private const int BufferSize = 64 * 1024;

		private List<VideoPlaylist.Item> items = new List<VideoPlaylist.Item>();
		private int jumpTo = -1;
		private int generation = 0;

		private VideoStream()
		{
		}

		#region Playlist

		public void SetItems(List<VideoPlaylist.Item> items)
		{
			lock (this)
			{
				this.items = new List<VideoPlaylist.Item>(items);
			}
		}

		/// <summary>
		/// Empties the playlist; a running stream ends.
		/// </summary>
		public void Reset()
		{
			lock (this)
			{
				items = new List<VideoPlaylist.Item>();
				jumpTo = -1;
				generation++;
			}
		}

		/// <summary>
		/// The running stream goes on with the volume at this index of the list given to SetItems.
		/// </summary>
		public void OpenItem(int index)
		{
			lock (this)
			{
				if (index >= 0 && index < items.Count)
					jumpTo = index;
			}
		}

		#endregion

		#region Serving

		private class Part
		{
			public VideoPlaylist.Item Item;
			public List<FileBlock> Blocks;
		}

		public override void Run(HttpRequest req, HttpResponse res)
		{
			List<VideoPlaylist.Item> list;
			int gen;
			lock (this)
			{
				list = new List<VideoPlaylist.Item>(items);
				gen = generation;
				jumpTo = -1;
			}

			// the volumes there now, and whether that is all of them
			List<Part> parts = new List<Part>();
			bool complete = true;
			long total = 0;
			foreach (VideoPlaylist.Item item in list)
			{
				Part part = new Part();
				part.Item = item;
				if (File.Exists(item.Path))
				{
					part.Blocks = FileBlock.ExtractBlocks(item.Path);
					foreach (FileBlock block in part.Blocks)
						total += block.Length;
				}
				else
				{
					complete = false;
				}
				parts.Add(part);
			}

			long start = 0, end = total - 1;
			res.Header["Content-Type"] = "application/octet-stream";
			if (complete)
			{
				res.Header["Accept-Ranges"] = "bytes";
				if (ParseRange(req.Header.Get("Range"), total, out start, out end))
				{
					if (start > end)
					{
						res.SetStatus(416, "Requested range not satisfiable");
						res.Header["Content-Range"] = "bytes */" + total;
						return;
					}
					res.SetStatus(206, "Partial content");
					res.Header["Content-Range"] = "bytes " + start + "-" + end + "/" + total;
				}
				res.Header["Content-Length"] = (end - start + 1).ToString();
			}
			if (req.Method == "HEAD")
			{
				res.Stream.Flush();
				return;
			}

			long left = complete ? end - start + 1 : long.MaxValue;
			long skip = start;
			byte[] buffer = new byte[BufferSize];
			for (int i = 0; i < parts.Count && left > 0; i++)
			{
				Part part = parts[i];
				if (part.Blocks == null)
				{
					if (!WaitFor(part, gen))
						return;
				}
				bool opened = false;
				foreach (FileBlock block in part.Blocks)
				{
					if (skip >= block.Length)
					{
						skip -= block.Length;
						continue;
					}
					if (!opened)
					{
						opened = true;
						FileOpenedDlg handler = FileOpened;
						if (handler != null)
							handler(part.Item);
					}
					int next = SendBlock(part.Item.Path, block, skip, ref left, buffer, res.Stream, gen);
					skip = 0;
					if (next == -2)
						return;
					if (next >= 0)
					{
						// continue with the volume the user chose
						i = next - 1;
						break;
					}
					if (left <= 0)
						break;
				}
			}
		}

		/// <summary>
		/// Sends the block from offset skip on; -1 when it is sent, the index of the volume to go on
		/// with when OpenItem asked for one, -2 when the playlist was reset.
		/// </summary>
		private int SendBlock(string path, FileBlock block, long skip, ref long left, byte[] buffer, Stream output, int gen)
		{
			using (FileStream input = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
			{
				input.Position = block.Offset + skip;
				long remaining = block.Length - skip;
				while (remaining > 0 && left > 0)
				{
					lock (this)
					{
						if (gen != generation)
							return -2;
						if (jumpTo >= 0)
						{
							int next = jumpTo;
							jumpTo = -1;
							return next;
						}
					}
					int n = input.Read(buffer, 0, (int)Math.Min(buffer.Length, Math.Min(remaining, left)));
					if (n <= 0)
						break;
					output.Write(buffer, 0, n);
					remaining -= n;
					left -= n;
				}
			}
			return -1;
		}

		/// <summary>
		/// Waits for a volume that is still downloading; false when the playlist was reset or the
		/// volume did not come in time.
		/// </summary>
		private bool WaitFor(Part part, int gen)
		{
			DateTime until = DateTime.Now + WaitForVolume;
			while (DateTime.Now < until)
			{
				lock (this)
				{
					if (gen != generation)
						return false;
				}
				if (File.Exists(part.Item.Path))
				{
					part.Blocks = FileBlock.ExtractBlocks(part.Item.Path);
					return true;
				}
				Thread.Sleep(1000);
			}
			return false;
		}

		/// <summary>
		/// Reads "bytes=a-b", "bytes=a-" or "bytes=-n" (the last n bytes); false without a range
		/// header or with one that is not understood, which means the whole stream.
		/// </summary>
		private static bool ParseRange(string range, long total, out long start, out long end)
		{
			start = 0;
			end = total - 1;
			if (range == null || !range.StartsWith("bytes="))
				return false;
			string spec = range.Substring(6).Split(',')[0].Trim();
			int dash = spec.IndexOf('-');
			if (dash == -1)
				return false;
			string a = spec.Substring(0, dash).Trim(), b = spec.Substring(dash + 1).Trim();
			long x, y;
			if (a.Length == 0)
			{
				if (!long.TryParse(b, out y))
					return false;
				start = Math.Max(0, total - y);
				return true;
			}
			if (!long.TryParse(a, out x))
				return false;
			start = x;
			if (b.Length > 0)
			{
				if (!long.TryParse(b, out y) || y < x)
					return false;
				end = Math.Min(y, total - 1);
			}
			return true;
		}

		#endregion
	}
}
