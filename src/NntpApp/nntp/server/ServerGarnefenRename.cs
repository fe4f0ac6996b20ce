using System;
using NntpApp.util;

namespace NntpApp.nntp.server
{
	/// <summary>
	/// The new titles of threads renamed on the service (announced in the chat), so search
	/// results loaded before show them.
	/// </summary>
	public static class ServerGarnefenRename
	{
		private static Map<long, string> titles = new Map<long, string>();

		public static void AddSearchResultFilter(long threadID, string title)
		{
			lock (titles) {
				titles[threadID] = title;
			}
		}

		internal static string GetTitle(long threadID)
		{
			lock (titles) {
				return titles.ContainsKey(threadID) ? titles[threadID] : null;
			}
		}
	}
}
