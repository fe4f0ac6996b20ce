using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using NntpApp.nntp.rar;
using NntpApp.task;

namespace NntpApp.nntp.video
{
	/// <summary>
	/// The volumes of the RAR set a file belongs to, in part order: those in the file's folder,
	/// those still being written there (name.incomplete) and those waiting in the download queue.
	/// A file that is no RAR volume makes a list of its own. The folder and the queue are looked
	/// at every two seconds; Changed fires when the list has changed. Lock the playlist to attach
	/// or remove a handler.
	/// </summary>
	public class VideoPlaylist : IDisposable
	{
		#region Item

		public class Item
		{
			/// <summary>
			/// The file name without folder.
			/// </summary>
			public string Name;
			public string Path;
			/// <summary>
			/// The queued post of a volume that is not on disk yet, else null.
			/// </summary>
			public Article Article;
			public bool Exists;
		}

		#endregion

		public delegate void ChangedHandler();

		public event ChangedHandler Changed;

		private const string IncompleteExtension = ".incomplete";

		private string path;
		private List<Item> items;
		private Timer timer;

		public VideoPlaylist(string path)
		{
			this.path = path;
			this.items = Scan();
			this.timer = new Timer(OnTimer, null, 2000, 2000);
		}

		public List<Item> GetItems()
		{
			lock (this)
			{
				return new List<Item>(items);
			}
		}

		public void Dispose()
		{
			lock (this)
			{
				if (timer != null)
				{
					timer.Dispose();
					timer = null;
				}
			}
		}

		#region Scan

		private void OnTimer(object state)
		{
			ChangedHandler changed = null;
			try
			{
				List<Item> found = Scan();
				lock (this)
				{
					if (timer == null || SameItems(items, found))
						return;
					items = found;
					changed = Changed;
				}
			}
			catch (Exception ex)
			{
				AppLog.Log(ex);
			}
			if (changed != null)
				changed();
		}

		private static bool SameItems(List<Item> a, List<Item> b)
		{
			if (a.Count != b.Count)
				return false;
			for (int i = 0; i < a.Count; i++)
			{
				if (a[i].Name != b[i].Name || a[i].Exists != b[i].Exists || a[i].Article != b[i].Article)
					return false;
			}
			return true;
		}

		private List<Item> Scan()
		{
			UnRarUtil.RarPart part = UnRarUtil.GetPartInfo(path);
			string folder = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path));
			Dictionary<string, Item> byName = new Dictionary<string, Item>(StringComparer.OrdinalIgnoreCase);

			if (part == null)
			{
				Add(byName, folder, System.IO.Path.GetFileName(path), null);
			}
			else
			{
				foreach (string file in Directory.GetFiles(folder))
				{
					string name = System.IO.Path.GetFileName(file);
					if (name.EndsWith(IncompleteExtension, StringComparison.OrdinalIgnoreCase))
						name = name.Substring(0, name.Length - IncompleteExtension.Length);
					if (part.FileMatches(name))
						Add(byName, folder, name, null);
				}
				foreach (NntpApp.task.Task task in TaskManager.Instance.GetVisibleTasks())
				{
					Article article = task.GetArticle();
					string name = article == null ? null : FileNameOfSubject(article.Subject);
					if (name != null && part.FileMatches(name))
						Add(byName, folder, name, article);
				}
			}

			List<Item> list = new List<Item>(byName.Values);
			list.Sort(delegate(Item a, Item b)
			{
				int c = PartNumber(a.Name).CompareTo(PartNumber(b.Name));
				return c != 0 ? c : string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase);
			});
			return list;
		}

		/// <summary>
		/// A volume on disk wins over the queued post of the same name.
		/// </summary>
		private static void Add(Dictionary<string, Item> byName, string folder, string name, Article article)
		{
			string file = System.IO.Path.Combine(folder, name);
			bool exists = File.Exists(file);
			Item item;
			if (byName.TryGetValue(name, out item))
			{
				if (item.Article == null && !item.Exists)
					item.Article = article;
				return;
			}
			item = new Item();
			item.Name = name;
			item.Path = file;
			item.Exists = exists;
			item.Article = exists ? null : article;
			byName[name] = item;
		}

		private static int PartNumber(string name)
		{
			UnRarUtil.RarPart part = UnRarUtil.GetPartInfo(name);
			return part == null ? int.MaxValue : part.Part;
		}

		/// <summary>
		/// The file name a subject names in quotes, e.g. movie.part02.rar in
		/// [2/40] "movie.part02.rar" yEnc (1/130); null without one.
		/// </summary>
		private static string FileNameOfSubject(string subject)
		{
			if (subject == null)
				return null;
			int start = subject.IndexOf('"');
			int end = start == -1 ? -1 : subject.IndexOf('"', start + 1);
			return end > start + 1 ? subject.Substring(start + 1, end - start - 1) : null;
		}

		#endregion
	}
}
