using System.Collections;
using System.Collections.Generic;

namespace System.Windows.Forms
{
	/// <summary>
	/// A list whose Add and Clear can be overridden, so that a control owning the list can follow
	/// what is added to it and removed from it.
	/// </summary>
	public class BaseCollection<T> : IList<T>
	{
		#region variables
		private readonly List<T> items = new List<T>();
		#endregion

		#region overridable
		public virtual void Add(T item)
		{
			items.Add(item);
		}

		public virtual void Clear()
		{
			items.Clear();
		}
		#endregion

		#region IList
		public T this[int index]
		{
			get { return items[index]; }
			set { items[index] = value; }
		}

		public int Count
		{
			get { return items.Count; }
		}

		public bool IsReadOnly
		{
			get { return false; }
		}

		public int IndexOf(T item)
		{
			return items.IndexOf(item);
		}

		public void Insert(int index, T item)
		{
			items.Insert(index, item);
		}

		public void RemoveAt(int index)
		{
			items.RemoveAt(index);
		}

		public bool Contains(T item)
		{
			return items.Contains(item);
		}

		public void CopyTo(T[] array, int arrayIndex)
		{
			items.CopyTo(array, arrayIndex);
		}

		public bool Remove(T item)
		{
			return items.Remove(item);
		}

		public IEnumerator<T> GetEnumerator()
		{
			return items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return items.GetEnumerator();
		}
		#endregion
	}
}
