/*
 * Describes one saved search query with its category, display name, expiry time and result limit;
 * a new watch starts disabled, and ToString shows the name.
 */
using System;

namespace NntpApp.nntp.watch
{
	/// <summary>
	/// Watch Query
	/// </summary>
	public class Watch
	{
		public long WatchID;

		public string Category;
		public string QueryStr;

		public bool Enabled;

		public string Name;

		public DateTime ValidUntil;

		public int MaxResults;

		public Watch()
		{
			Enabled = false;
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
