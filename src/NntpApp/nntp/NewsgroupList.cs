/*
 * Holds newsgroups and user categories for two shared lists, each kept in its own file in the
 * configuration folder: the constructor loads it through SerializeUtil, and Save rewrites it. Most
 * reads and changes take the instance lock, and the getters hand out copies so callers can walk
 * them without holding it. Add, Remove and the category methods save first, then raise Updated or,
 * for categories, OnCategoriesChanged, which also raises the application-wide group-categories
 * event. A group is identified by its name: lookups, duplicate checks and removals compare Name by
 * exact string equality.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using NntpApp.util;
using NntpApp.nntp.server;

namespace NntpApp.nntp
{
	/// <summary>
	/// A list of newsgroups: AllGroups holds every group of the provider's index, Subscribed the
	/// user's groups and the user's categories (named sets of group names). Both are kept in the
	/// configuration folder.
	/// </summary>
	public class NewsgroupList : SerializeObject, IEnumerable<Newsgroup>
	{
		public delegate void ListUpdateHandler();

		/// <summary>
		/// A user category: a named set of newsgroups.
		/// </summary>
		public class Category
		{
			public int ID;
			public string Name;
			public int IconID;
			public List<string> Newsgroups = new List<string>();

			public Category() {}

			public Category(string name)
			{
				Name = name;
			}

			public override string ToString()
			{
				return Name;
			}
		}

		/// <summary>
		/// Each list loads its file when the type initializes, so both are filled before first use.
		/// </summary>
		public static readonly NewsgroupList Subscribed = new NewsgroupList("subscribed.dat");
		public static readonly NewsgroupList AllGroups = new NewsgroupList("allgroups.dat");

		public event ListUpdateHandler Updated;

		private readonly string filename;
		private List<Newsgroup> list = new List<Newsgroup>();
		private List<Category> categories = new List<Category>();

		private NewsgroupList(string filename)
		{
			this.filename = filename;
			SerializeUtil.Load(this, Path.Combine(Program.CfgPath, filename), false);
		}

		#region Groups
		public List<Newsgroup> List
		{
			// Returns a copy, so callers may sort or trim it without touching the stored list.
			get { lock (this) return new List<Newsgroup>(list); }
			set
			{
				// The setter copies the given list and raises Updated but does not save; the next
				// Save writes it.
				lock (this) list = new List<Newsgroup>(value);
				fireUpdated();
			}
		}

		public Newsgroup Find(string name)
		{
			if (name == null) return null;
			lock (this)
			{
				// A linear scan; when several groups share a name, the first one wins.
				foreach (Newsgroup g in list)
					if (g.Name == name) return g;
			}
			return null;
		}

		public bool Contains(string name)
		{
			return Find(name) != null;
		}

		public void Add(Newsgroup group)
		{
			lock (this)
			{
				// Find takes the same lock again, which a Monitor allows on the same thread; a
				// name already present makes Add return without saving or notifying.
				if (Find(group.Name) != null) return;
				list.Add(group);
			}
			Save();
			fireUpdated();
		}

		public void Remove(Newsgroup group)
		{
			lock (this)
			{
				list.RemoveAll(delegate(Newsgroup g) { return g.Name == group.Name; });
				// Removing a group also drops its name from every user category.
				foreach (Category c in categories) c.Newsgroups.Remove(group.Name);
			}
			Save();
			fireUpdated();
		}

		/// <summary>
		/// The busiest groups, at most count.
		/// </summary>
		public List<Newsgroup> GetTopNewsgroups(int count)
		{
			// This works on the copy from List, so the stored order stays as it is; e.g. count 10
			// with 25 groups keeps the 10 with the highest Activity, and a negative count makes
			// RemoveRange throw.
			List<Newsgroup> l = List;
			l.Sort(new Newsgroup.SortActivity());
			if (l.Count > count) l.RemoveRange(count, l.Count - count);
			return l;
		}

		/// <summary>
		/// The groups the provider's index puts into the given preset category.
		/// </summary>
		public List<Newsgroup> GetNewsgroupsForPresetCategory(PresetGroupCategory preset)
		{
			List<Newsgroup> ret = new List<Newsgroup>();
			foreach (Newsgroup g in List)
			{
				if (g.CategoryIDs != null && Array.IndexOf(g.CategoryIDs, preset.ID) >= 0) ret.Add(g);
			}
			return ret;
		}

		/// <summary>
		/// The groups of a user category; a group not in this list is looked up in AllGroups, else
		/// made from its name.
		/// </summary>
		public List<Newsgroup> GetNewsgroupsForCategory(Category category)
		{
			List<Newsgroup> ret = new List<Newsgroup>();
			if (category == null) return ret;
			SystemCategory system = category as SystemCategory;
			// A SystemCategory is answered from the index categories in AllGroups, not from its
			// Newsgroups names.
			if (system != null) return AllGroups.GetNewsgroupsForPresetCategory(system.PresetCategory);
			List<string> names;
			// The names are copied under the lock, and each Find then locks on its own.
			lock (this) names = new List<string>(category.Newsgroups);
			foreach (string name in names)
			{
				Newsgroup g = Find(name);
				// For Subscribed, a name it lacks is taken from AllGroups to get its counts; a
				// name found nowhere becomes a bare Newsgroup with zero counts and null
				// CategoryIDs, added to no list.
				if (g == null && this != AllGroups) g = AllGroups.Find(name);
				ret.Add(g ?? new Newsgroup(name));
			}
			return ret;
		}
		#endregion

		#region Categories
		/// <summary>
		/// A copy of the user's categories, so callers may change the list while walking it.
		/// </summary>
		public List<Category> CategoriesFiltered
		{
			get { lock (this) return new List<Category>(categories); }
		}

		public Category FindCategoryByName(string name)
		{
			lock (this)
			{
				foreach (Category c in categories)
					if (c.Name == name) return c;
			}
			return null;
		}

		public Category FindCategoryByID(int id)
		{
			lock (this)
			{
				foreach (Category c in categories)
					if (c.ID == id) return c;
			}
			return null;
		}

		public void AddCategory(Category category)
		{
			lock (this)
			{
				// Category does not override Equals, so this stops the same object from being
				// added twice but lets in a copy with the same name.
				if (categories.Contains(category)) return;
				int id = 0;
				foreach (Category c in categories) id = Math.Max(id, c.ID);
				// A missing or taken ID becomes one above the highest; e.g. existing IDs 1 and 4
				// with a new ID 0 give 5.
				if (category.ID <= 0 || FindCategoryByID(category.ID) != null) category.ID = id + 1;
				categories.Add(category);
			}
			Save();
			OnCategoriesChanged();
		}

		public void RemoveCategory(Category category)
		{
			lock (this) categories.Remove(category);
			Save();
			OnCategoriesChanged();
		}

		public void RenameCategory(Category category, string name)
		{
			if (category.Name == name) return;
			category.Name = name;
			Save();
			OnCategoriesChanged();
		}

		public void AddGroupToCategory(Category category, string group)
		{
			lock (this)
			{
				if (category.Newsgroups.Contains(group)) return;
				category.Newsgroups.Add(group);
			}
			Save();
			OnCategoriesChanged();
		}

		public void RemoveGroupFromCategory(Category category, string group)
		{
			bool removed;
			// Only an actual removal saves and notifies.
			lock (this) removed = category.Newsgroups.Remove(group);
			if (!removed) return;
			Save();
			OnCategoriesChanged();
		}

		/// <summary>
		/// Sets the groups of a category of the subscribed list; groups not yet subscribed are
		/// subscribed. Returns whether anything changed; fireEvent tells whether to notify now.
		/// </summary>
		public static bool ReplaceGroupsInCategory(Category category, List<string> groups, bool fireEvent)
		{
			NewsgroupList s = Subscribed;
			bool changed = false;
			lock (s)
			{
				List<string> old = category.Newsgroups;
				// Order is ignored, and the counts are compared as well because SetEquals ignores
				// duplicates; e.g. old [a, a] and new [a] have equal sets but different counts, so
				// the list is replaced.
				if (old.Count != groups.Count || !new HashSet<string>(old).SetEquals(groups))
				{
					// A copy is stored so later changes to the caller's list do not reach the
					// category.
					category.Newsgroups = new List<string>(groups);
					changed = true;
				}
				foreach (string name in groups)
				{
					// Groups are subscribed by writing s.list directly under its lock, which skips
					// the save and Updated event of Add; the single save below covers them.
					if (s.Find(name) != null) continue;
					Newsgroup g = AllGroups.Find(name) ?? new Newsgroup(name);
					s.list.Add(g);
					changed = true;
				}
			}
			if (changed)
			{
				s.Save();
				// With fireEvent false the change is saved, and raising the event is left to the
				// caller, e.g. through OnCategoriesChanged.
				if (fireEvent) s.OnCategoriesChanged();
			}
			return changed;
		}

		public void OnCategoriesChanged()
		{
			// The application-wide event fires before this list's Updated handlers.
			AppEvents.FireGroupCategoriesChanged();
			fireUpdated();
		}
		#endregion

		public void Save()
		{
			lock (this)
			{
				// Holding the lock while writing keeps the locked methods from changing the lists
				// halfway through Serialize.
				SerializeUtil.Save(this, Path.Combine(Program.CfgPath, filename), true);
			}
		}

		private void fireUpdated()
		{
			// Copying the delegate first means a handler that unsubscribes between the null test
			// and the call cannot cause a null call.
			ListUpdateHandler h = Updated;
			if (h != null) h();
		}

		#region IEnumerable
		public IEnumerator<Newsgroup> GetEnumerator()
		{
			// Enumerates a copy, so a foreach over the list tolerates changes made during the
			// loop.
			return List.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		#endregion

		#region SerializeObject
		public void Serialize(BinaryWriter w)
		{
			// Layout, read back by Deserialize in the same order: the group count, then per group
			// its name, three counts, Thumbnails, the nullable type and length-prefixed category
			// IDs; then the category count, and per category its ID, name, icon and
			// length-prefixed group names.
			w.Write(list.Count);
			foreach (Newsgroup g in list)
			{
				w.Write(g.Name);
				w.Write(g.Activity);
				w.Write(g.NumGarneFens);
				w.Write(g.NumFiles);
				w.Write(g.Thumbnails);
				SerializeUtil.WriteStringNull(w, g.NewsgroupType);
				// Null CategoryIDs are written as an empty array, so after loading they come back
				// empty rather than null.
				int[] ids = g.CategoryIDs ?? new int[0];
				w.Write(ids.Length);
				foreach (int id in ids) w.Write(id);
			}
			w.Write(categories.Count);
			foreach (Category c in categories)
			{
				w.Write(c.ID);
				// A null category name is stored as empty, since BinaryWriter.Write(string) throws
				// on null.
				w.Write(c.Name ?? "");
				w.Write(c.IconID);
				w.Write(c.Newsgroups.Count);
				foreach (string name in c.Newsgroups) w.Write(name);
			}
		}

		public void Deserialize(BinaryReader r, int version)
		{
			// Clearing first lets a load replace whatever the lists hold; version is not read
			// here, so the layout and this reader must change together.
			SerializeClear();
			int n = r.ReadInt32();
			for (int i = 0; i < n; i++)
			{
				Newsgroup g = new Newsgroup(r.ReadString());
				g.Activity = r.ReadInt32();
				g.NumGarneFens = r.ReadInt32();
				g.NumFiles = r.ReadInt32();
				g.Thumbnails = r.ReadBoolean();
				g.NewsgroupType = SerializeUtil.ReadStringNull(r);
				int[] ids = new int[r.ReadInt32()];
				for (int k = 0; k < ids.Length; k++) ids[k] = r.ReadInt32();
				g.CategoryIDs = ids;
				list.Add(g);
			}
			n = r.ReadInt32();
			for (int i = 0; i < n; i++)
			{
				Category c = new Category();
				c.ID = r.ReadInt32();
				c.Name = r.ReadString();
				c.IconID = r.ReadInt32();
				int m = r.ReadInt32();
				for (int k = 0; k < m; k++) c.Newsgroups.Add(r.ReadString());
				categories.Add(c);
			}
		}

		public int SerializeVersion()
		{
			return 1;
		}

		public void SerializeClear()
		{
			list.Clear();
			categories.Clear();
		}
		#endregion
	}
}
