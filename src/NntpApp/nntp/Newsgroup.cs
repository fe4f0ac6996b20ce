using System;
using System.Collections.Generic;

namespace NntpApp.nntp
{
	/// <summary>
	/// A newsgroup as listed by the provider's index (counts, categories) or subscribed by the user.
	/// </summary>
	public class Newsgroup
	{
		#region Fields
		public string Name;
		/// <summary>Number of articles: how busy the group is.</summary>
		public int Activity;
		public int NumGarneFens;
		public int NumFiles;
		public bool Thumbnails;
		/// <summary>"group", "directory" or empty.</summary>
		public string NewsgroupType;
		/// <summary>IDs of the provider's preset categories the group belongs to, or null.</summary>
		public int[] CategoryIDs;
		#endregion

		public Newsgroup() {}

		public Newsgroup(string name)
		{
			Name = name;
		}

		public override string ToString()
		{
			return Name;
		}

		#region Sorting
		public class SortName : IComparer<Newsgroup>
		{
			public int Compare(Newsgroup a, Newsgroup b)
			{
				return string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase);
			}
		}

		/// <summary>Largest groups (most files) first.</summary>
		public class SortSize : IComparer<Newsgroup>
		{
			public int Compare(Newsgroup a, Newsgroup b)
			{
				return b.NumFiles.CompareTo(a.NumFiles);
			}
		}

		/// <summary>Busiest groups first.</summary>
		public class SortActivity : IComparer<Newsgroup>
		{
			public int Compare(Newsgroup a, Newsgroup b)
			{
				return b.Activity.CompareTo(a.Activity);
			}
		}
		#endregion
	}
}
