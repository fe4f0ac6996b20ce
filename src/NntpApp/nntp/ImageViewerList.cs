using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;
using NntpApp.util;

namespace NntpApp.nntp
{
	/// <summary>
	/// The pictures an image viewer steps through: files, and image posts of a thread that are
	/// downloaded when they are shown (or ahead of that, while preloading). One of them is
	/// selected; opening it calls OnOpen with its file (null when it could not be had), after an
	/// OnWait while it is downloaded. Positions given to the handlers count from 1. Handlers may be
	/// called on other threads.
	/// </summary>
	public class ImageViewerList
	{
		#region Types

		public delegate void OpenDlg(string path, int idxCurrent, int idxTotal);
		public delegate void WaitDlg(int idxCurrent, int idxTotal);

		private class Entry
		{
			public string File;
			public Article Article;
		}

		#endregion

		/// <summary>
		/// How many pictures after the selected one preloading fetches.
		/// </summary>
		private const int PreloadCount = 3;

		public event OpenDlg OnOpen;
		public event WaitDlg OnWait;

		/// <summary>
		/// The newsgroup the posts are fetched from; each post's own newsgroup when null.
		/// </summary>
		public string Newsgroup;

		private List<Entry> entries = new List<Entry>();
		private int selected = -1;
		private volatile bool preloading = false;

		#region Adding and removing

		/// <summary>
		/// Adds the image posts that are not in the list yet.
		/// </summary>
		public void AddArticles(List<Article> articles)
		{
			lock (this)
			{
				foreach (Article article in articles)
				{
					if (!NntpUtil.IsMaybeImageMessageRelaxed(article) || IndexOfArticle(article) != -1)
						continue;
					Entry entry = new Entry();
					entry.Article = article;
					entry.File = article.DownloadFile;
					entries.Add(entry);
				}
				SelectFirstIfNone();
			}
		}

		/// <summary>
		/// Adds the image files that are not in the list yet.
		/// </summary>
		public void AddFiles(List<string> files)
		{
			lock (this)
			{
				foreach (string file in files)
				{
					if (FileNameUtil.IsImageFile(file) && IndexOfFile(file) == -1)
					{
						Entry entry = new Entry();
						entry.File = file;
						entries.Add(entry);
					}
				}
				SelectFirstIfNone();
			}
		}

		public void AddFile(string file)
		{
			AddFiles(new List<string>(new string[] { file }));
			SetSelectedFile(file);
		}

		/// <summary>
		/// Selects the picture of that file (a file of the list, or the download of a post in it).
		/// </summary>
		public void SetSelectedFile(string file)
		{
			lock (this)
			{
				int i = IndexOfFile(file);
				if (i != -1)
					selected = i;
			}
		}

		public void RemoveFile(string file)
		{
			lock (this)
			{
				int i = IndexOfFile(file);
				if (i == -1)
					return;
				entries.RemoveAt(i);
				if (selected > i || selected >= entries.Count)
					selected--;
			}
		}

		public void Clear()
		{
			PreloadingCancel();
			lock (this)
			{
				entries.Clear();
				selected = -1;
			}
		}

		private void SelectFirstIfNone()
		{
			if (selected == -1 && entries.Count > 0)
				selected = 0;
		}

		private int IndexOfFile(string file)
		{
			for (int i = 0; i < entries.Count; i++)
			{
				string f = entries[i].File ?? (entries[i].Article != null ? entries[i].Article.DownloadFile : null);
				if (f != null && string.Compare(f, file, true) == 0)
					return i;
			}
			return -1;
		}

		private int IndexOfArticle(Article article)
		{
			for (int i = 0; i < entries.Count; i++)
			{
				if (entries[i].Article != null && entries[i].Article.MessageID == article.MessageID)
					return i;
			}
			return -1;
		}

		#endregion

		#region Navigation

		public bool IsNext()
		{
			lock (this)
				return selected + 1 < entries.Count;
		}

		public bool IsPrevious()
		{
			lock (this)
				return selected > 0;
		}

		public void NavigateNext()
		{
			Navigate(delegate { return selected + 1; });
		}

		public void NavigatePrevious()
		{
			Navigate(delegate { return selected - 1; });
		}

		public void NavigateStart()
		{
			Navigate(delegate { return 0; });
		}

		public void NavigateEnd()
		{
			Navigate(delegate { return entries.Count - 1; });
		}

		/// <summary>
		/// To the first picture of the next series: names that differ only in their numbers
		/// (img001.jpg, img002.jpg) form a series.
		/// </summary>
		public void NavigateNextSeries()
		{
			Navigate(delegate
			{
				string series = Series(selected);
				int i = selected + 1;
				while (i < entries.Count - 1 && Series(i) == series)
					i++;
				return i;
			});
		}

		/// <summary>
		/// To the first picture of the series before the selected one's.
		/// </summary>
		public void NavigatePreviousSeries()
		{
			Navigate(delegate
			{
				string series = Series(selected);
				int i = selected - 1;
				while (i > 0 && Series(i) == series)
					i--;
				string previous = Series(i);
				while (i > 0 && Series(i - 1) == previous)
					i--;
				return i;
			});
		}

		/// <summary>
		/// Selects the first picture that is not on disk yet; nothing changes when all are.
		/// </summary>
		public void NavigateFirstMissingFile()
		{
			lock (this)
			{
				for (int i = 0; i < entries.Count; i++)
				{
					if (!HasFile(entries[i]))
					{
						selected = i;
						return;
					}
				}
			}
		}

		private delegate int IndexDlg();

		/// <summary>
		/// Selects the index given, if it is in the list, and opens the picture.
		/// </summary>
		private void Navigate(IndexDlg index)
		{
			lock (this)
			{
				if (entries.Count == 0)
					return;
				int i = index();
				if (i < 0 || i >= entries.Count)
					return;
				selected = i;
			}
			OpenSelected();
		}

		private string Series(int i)
		{
			Entry entry = entries[i];
			string name = entry.File != null ? Path.GetFileName(entry.File) : entry.Article.Subject;
			return Regex.Replace(name ?? "", "[0-9]+", "#").ToLowerInvariant();
		}

		#endregion

		#region Opening and preloading

		/// <summary>
		/// Opens the selected picture: at once when it is on disk, else after downloading it on a
		/// thread of its own.
		/// </summary>
		public void OpenSelected()
		{
			Entry entry;
			int index, total;
			lock (this)
			{
				if (selected < 0 || selected >= entries.Count)
					return;
				entry = entries[selected];
				index = selected + 1;
				total = entries.Count;
			}
			if (HasFile(entry))
			{
				FireOpen(entry.File, index, total);
				return;
			}
			WaitDlg wait = OnWait;
			if (wait != null)
				wait(index, total);
			ThreadUtil.StartThread("ImageViewerList.Open", delegate
			{
				string file = Fetch(entry);
				lock (this)
				{
					// only the picture still selected is shown
					if (selected < 0 || selected >= entries.Count || entries[selected] != entry)
						return;
				}
				FireOpen(file, index, total);
			});
		}

		private void FireOpen(string file, int index, int total)
		{
			OpenDlg open = OnOpen;
			if (open != null)
				open(file, index, total);
		}

		/// <summary>
		/// Downloads the next few pictures after the selected one in the background.
		/// </summary>
		public void PreloadingStart()
		{
			lock (this)
			{
				if (preloading)
					return;
				preloading = true;
				ThreadUtil.StartThread("ImageViewerList.Preload", Preload);
			}
		}

		public void PreloadingCancel()
		{
			preloading = false;
		}

		private void Preload()
		{
			try
			{
				while (preloading)
				{
					Entry next = null;
					lock (this)
					{
						for (int i = selected + 1; i < entries.Count && i <= selected + PreloadCount; i++)
						{
							if (!HasFile(entries[i]))
							{
								next = entries[i];
								break;
							}
						}
					}
					if (next == null)
						Thread.Sleep(500);
					else if (Fetch(next) == null)
						break;
				}
			}
			finally
			{
				preloading = false;
			}
		}

		private static bool HasFile(Entry entry)
		{
			if (entry.File == null && entry.Article != null)
				entry.File = entry.Article.DownloadFile;
			return entry.File != null && File.Exists(entry.File);
		}

		/// <summary>
		/// The picture's file, downloading the post into the temp folder first; null on failure.
		/// </summary>
		private string Fetch(Entry entry)
		{
			lock (entry)
			{
				if (HasFile(entry))
					return entry.File;
				if (entry.Article == null)
					return null;
				try
				{
					string folder = Path.Combine(Path.GetTempPath(), "imageviewer");
					Directory.CreateDirectory(folder);
					string name = Regex.Replace(entry.Article.MessageID ?? Guid.NewGuid().ToString(), "[^A-Za-z0-9.@_-]", "_");
					codec.ArticleDecoder decoder = new codec.ArticleDecoder();
					decoder.Decode(Newsgroup ?? entry.Article.Newsgroup, entry.Article, NntpClient.Priority.Normal, Path.Combine(folder, name));
					entry.File = decoder.GetDownloadPath();
					return HasFile(entry) ? entry.File : null;
				}
				catch (Exception ex)
				{
					AppLog.Log(ex);
					return null;
				}
			}
		}

		#endregion
	}
}
