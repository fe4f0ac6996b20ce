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
		private readonly string[] words;

		public NewsgroupFilterCategory(PresetGroupCategory category, string name)
			: this(category, name, new string[0]) {}

		internal NewsgroupFilterCategory(PresetGroupCategory category, params string[] words)
			: base(category.Name)
		{
			this.category = category;
			this.words = words;
		}

		private NewsgroupFilterCategory(PresetGroupCategory category, string name, string[] words)
			: base(name)
		{
			this.category = category;
			this.words = words;
		}

		public int CategoryID
		{
			get { return category.ID; }
		}

		protected override bool Matches(Newsgroup group)
		{
			if (group.CategoryIDs != null && Array.IndexOf(group.CategoryIDs, category.ID) >= 0) return true;
			return words.Length > 0 && IsBinary(group) && NameHasWord(group.Name, words);
		}

		public override string GetIcon()
		{
			return category.Icon;
		}
	}
}
