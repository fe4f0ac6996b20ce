using System;
using System.Collections.Generic;
using System.Text;

namespace NntpApp.util
{
	/// <summary>
	/// List helpers; each returns a new list and leaves its arguments unchanged.
	/// </summary>
	public static class ListUtil
	{
		public delegate bool TestItemDlg<T>(T item);

		public static bool ContainsAny<T>(IEnumerable<T> list, TestItemDlg<T> test)
		{
			foreach (T item in list) {
				if (test(item))
					return true;
			}
			return false;
		}

		/// <summary>
		/// The items as text, separator between them: ["a","b"] with ", " gives "a, b".
		/// </summary>
		public static string Join<T>(IEnumerable<T> list, string separator)
		{
			StringBuilder sb = new StringBuilder();
			bool first = true;
			foreach (T item in list) {
				if (!first)
					sb.Append(separator);
				sb.Append(item);
				first = false;
			}
			return sb.ToString();
		}

		/// <summary>
		/// At most the first count items.
		/// </summary>
		public static List<T> First<T>(int count, List<T> list)
		{
			return list.GetRange(0, Math.Min(Math.Max(count, 0), list.Count));
		}

		/// <summary>
		/// The list cut into pieces of size items; the last piece may be shorter.
		/// </summary>
		public static List<List<T>> Split<T>(List<T> list, int size)
		{
			List<List<T>> ret = new List<List<T>>();
			for (int i = 0; i < list.Count; i += size)
				ret.Add(list.GetRange(i, Math.Min(size, list.Count - i)));
			return ret;
		}

		/// <summary>
		/// The items of list that are not in remove.
		/// </summary>
		public static List<T> RemoveAll<T>(List<T> list, List<T> remove)
		{
			HashSet<T> drop = new HashSet<T>(remove);
			return list.FindAll(delegate(T item) { return !drop.Contains(item); });
		}

		/// <summary>
		/// The list with each item only at its first place.
		/// </summary>
		public static List<T> RemoveDuplicates<T>(List<T> list)
		{
			HashSet<T> seen = new HashSet<T>();
			return list.FindAll(delegate(T item) { return seen.Add(item); });
		}
	}
}
