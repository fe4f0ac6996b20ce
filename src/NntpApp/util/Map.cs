using System;
using System.Collections.Generic;

namespace NntpApp.util
{
	/// <summary>
	/// A dictionary whose lookup of a missing (or null) key gives the default value (null for
	/// objects) instead of throwing, so callers test the result rather than the key.
	/// </summary>
	public class Map<K, V> : Dictionary<K, V>
	{
		public Map()
		{
		}

		public Map(IDictionary<K, V> copy) : base(copy)
		{
		}

		/// <summary>
		/// Setting stores or replaces; getting a key that is not there gives default(V).
		/// </summary>
		public new V this[K key]
		{
			get { return Get(key); }
			set { base[key] = value; }
		}

		public V Get(K key)
		{
			V value;
			if (key != null && TryGetValue(key, out value))
				return value;
			return default(V);
		}

		public V Get(K key, V defaultValue)
		{
			V value;
			if (key != null && TryGetValue(key, out value))
				return value;
			return defaultValue;
		}
	}
}
