using System;
using System.Collections.Generic;

namespace NntpApp.util
{
	/// <summary>
	/// A set of distinct entries, enumerated in the order they were added (while none is removed).
	/// </summary>
	public class Set<T> : HashSet<T>
	{
		public Set()
		{
		}

		public Set(IEnumerable<T> entries) : base(entries)
		{
		}

		public void AddAll(IEnumerable<T> entries)
		{
			UnionWith(entries);
		}

		/// <summary>
		/// A copy of the entries, so the set may change while the copy is walked.
		/// </summary>
		public List<T> GetEntries()
		{
			return new List<T>(this);
		}

		/// <summary>
		/// A copy of the entries in their natural order (Comparer&lt;T&gt;.Default).
		/// </summary>
		public List<T> GetEntriesSortedList()
		{
			List<T> list = GetEntries();
			list.Sort();
			return list;
		}
	}
}
