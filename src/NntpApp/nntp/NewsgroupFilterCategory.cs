using System;
using NntpApp.nntp.server;

namespace NntpApp.nntp
{
	/// <summary>
	/// The groups of one preset category of the provider: those the index files under it, and binary
	/// groups whose name holds one of the category's words.
	/// </summary>
	public class NewsgroupFilterCategory : NewsgroupFilter
	{
		private readonly PresetGroupCategory category;
		private readonly string name;
		private readonly string[] words;

		public NewsgroupFilterCategory(PresetGroupCategory category, string name)
			: this(category, name, new string[0]) {}

		/// <summary>
		/// name null: the category's name.
		/// </summary>
		internal NewsgroupFilterCategory(PresetGroupCategory category, string name, params string[] words)
		{
			this.category = category;
			this.name = name;
			this.words = words;
		}

		public PresetGroupCategory Category
		{
			get { return category; }
		}

		public int CategoryID
		{
			get { return category.ID; }
		}

		public override bool Filter(Newsgroup group, bool isNew)
		{
			if (group.CategoryIDs != null && Array.IndexOf(group.CategoryIDs, category.ID) >= 0) return true;
			return words.Length > 0 && IsBinary(group) && NameHasWord(group.Name, words);
		}

		public override XImage GetIcon()
		{
			return category.Icon;
		}

		public override string ToString()
		{
			return name ?? category.Name;
		}

		/// <summary>
		/// The same category: tables find a category's filter made anew (the upload wizard's
		/// choice) by equality.
		/// </summary>
		public override bool Equals(object obj)
		{
			NewsgroupFilterCategory other = obj as NewsgroupFilterCategory;
			return other != null && other.category.ID == category.ID;
		}

		public override int GetHashCode()
		{
			return category.ID;
		}
	}
}
