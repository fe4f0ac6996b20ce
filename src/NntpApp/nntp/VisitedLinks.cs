using System;
using System.Collections.Generic;

namespace NntpApp.nntp
{
	/// <summary>
	/// The pages (links) the user opened in this session, so lists can mark them as visited.
	/// </summary>
	public class VisitedLinks
	{
		public static readonly VisitedLinks Instance = new VisitedLinks();

		private HashSet<string> visited = new HashSet<string>();

		private VisitedLinks() {}

		public void SetVisited(string link)
		{
			lock (visited) {
				visited.Add(link);
			}
		}

		public bool Contains(string link)
		{
			lock (visited) {
				return visited.Contains(link);
			}
		}
	}
}
