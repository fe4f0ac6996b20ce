using System;
using System.Collections.Generic;

namespace NntpApp.util
{
	/// <summary>
	/// Orders items by the key that Get returns, then, for equal keys, by Get2. A null key sorts
	/// before any other; Get2 returns null unless overridden, so equal first keys stay equal.
	/// </summary>
	public abstract class DelegateComparer<T> : IComparer<T>
	{
		public abstract IComparable Get(T obj);

		public virtual IComparable Get2(T obj)
		{
			return null;
		}

		public int Compare(T x, T y)
		{
			int ret = CompareKeys(Get(x), Get(y));
			if (ret == 0)
				ret = CompareKeys(Get2(x), Get2(y));
			return ret;
		}

		private static int CompareKeys(IComparable a, IComparable b)
		{
			if (a == null)
				return b == null ? 0 : -1;
			if (b == null)
				return 1;
			return a.CompareTo(b);
		}
	}
}
