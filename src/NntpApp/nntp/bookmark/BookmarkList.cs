/*
 * Keeps the bookmark list as a singleton, created on first use and loaded from a file under
 * Program.CfgPath. Add, remove and update each run under a lock on the instance and write the
 * whole list back through Serialize. After the lock is released, the matching per-bookmark event
 * is raised, then BookmarksChanged. Readers get copies, so callers can iterate or filter them
 * without holding the lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NntpApp.util;

namespace NntpApp.nntp.bookmark {
	/// <summary>
	/// The user's bookmarks, kept in the file bookmarks.dat in the configuration folder: each
	/// change is written at once and told to the subscribers.
	/// </summary>
	public class BookmarkList : SerializeObject {
		#region variables
		public const string FileName = "bookmarks.dat";

		/// <summary>
		/// Created on first access to Instance, under a lock on the type, so two threads cannot
		/// load the file twice.
		/// </summary>
		private static BookmarkList instance;

		public delegate void BookmarksChangedHandler();
		public delegate void BookmarkHandler(Bookmark bookmark);

		public event BookmarksChangedHandler	BookmarksChanged;
		public event BookmarkHandler			BookmarkAdded;
		public event BookmarkHandler			BookmarkRemoved;
		public event BookmarkHandler			BookmarkUpdated;

		/// <summary>
		/// Guarded by lock (this); the public readers return new lists, never this one.
		/// </summary>
		private readonly List<Bookmark> bookmarks = new List<Bookmark>();
		private readonly string file;
		#endregion

		private BookmarkList(string file) {
			this.file = file;
			SerializeUtil.Load(this, file, true);
		}

		public static BookmarkList Instance {
			get {
				lock (typeof(BookmarkList)) {
					if (instance == null)
						instance = new BookmarkList(Path.Combine(Program.CfgPath, FileName));
					return instance;
				}
			}
		}

		#region public methods
		public List<Bookmark> GetList() {
			lock (this) {
				return new List<Bookmark>(bookmarks);
			}
		}

		public List<Bookmark> GetList(BookmarkType type) {
			lock (this) {
				return bookmarks.FindAll(delegate(Bookmark b) { return b.TargetType == type; });
			}
		}

		/// <summary>
		/// The bookmarks to show: with the erotic filter on, those of erotic newsgroups are left
		/// out.
		/// </summary>
		public List<Bookmark> GetListFiltered() {
			// GetList already returns a copy, so RemoveAll here leaves the stored bookmarks
			// untouched.
			List<Bookmark> list = GetList();
			if (AppConfig.Instance.GetFilterErotic())
				list.RemoveAll(IsErotic);
			return list;
		}

		public void AddBookmark(Bookmark bookmark) {
			lock (this) {
				bookmarks.Add(bookmark);
				Save();
			}
			// Handlers run after the lock is released.
			Fire(BookmarkAdded, bookmark);
		}

		public void RemoveBookmark(Bookmark bookmark) {
			bool removed;
			lock (this) {
				// List.Remove drops only the first equal entry; when nothing matched, there is
				// neither a save nor an event.
				removed = bookmarks.Remove(bookmark);
				if (removed)
					Save();
			}
			if (removed)
				Fire(BookmarkRemoved, bookmark);
		}

		/// <summary>
		/// Stores a bookmark whose name or link was changed.
		/// </summary>
		public void UpdateBookmark(Bookmark bookmark) {
			lock (this) {
				// The list itself is not touched: the file is rewritten from the current state of
				// all bookmarks, so changes made to the object in place are stored.
				Save();
			}
			Fire(BookmarkUpdated, bookmark);
		}
		#endregion

		#region private methods
		private static bool IsErotic(Bookmark bookmark) {
			string newsgroup = bookmark.Newsgroup != null ? bookmark.Newsgroup.Name : bookmark.Garnefen != null ? bookmark.Garnefen.Newsgroup : null;
			return newsgroup != null && NntpUtil.IsEroticNewsgroup(newsgroup);
		}

		private void Save() {
			try {
				// A failed write is only logged: the change stays in memory and the events still
				// fire.
				SerializeUtil.Save(this, file, true);
			} catch (Exception ex) {
				AppLog.Log("BookmarkList.Save", ex);
			}
		}

		private void Fire(BookmarkHandler handler, Bookmark bookmark) {
			if (handler != null)
				handler(bookmark);
			BookmarksChangedHandler changed = BookmarksChanged;
			if (changed != null)
				changed();
		}
		#endregion

		#region SerializeObject
		public void Serialize(BinaryWriter w) {
			// Layout is the count, then for each bookmark its link, name and target type as an
			// int; Deserialize must read the fields in this same order.
			w.Write(bookmarks.Count);
			foreach (Bookmark bookmark in bookmarks) {
				SerializeUtil.WriteStringNull(w, bookmark.Link);
				SerializeUtil.WriteStringNull(w, bookmark.Name);
				w.Write((int)bookmark.TargetType);
			}
		}

		public void Deserialize(BinaryReader r, int version) {
			bookmarks.Clear();
			int count = r.ReadInt32();
			for (int i = 0; i < count; i++) {
				Bookmark bookmark = new Bookmark();
				bookmark.Link = SerializeUtil.ReadStringNull(r);
				bookmark.Name = SerializeUtil.ReadStringNull(r);
				bookmark.TargetType = (BookmarkType)r.ReadInt32();
				bookmarks.Add(bookmark);
			}
		}

		public int SerializeVersion() {
			return 1;
		}

		public void SerializeClear() {
			bookmarks.Clear();
		}
		#endregion
	}
}
