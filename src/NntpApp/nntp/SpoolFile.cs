using System;
using System.Collections.Generic;

namespace NntpApp.nntp {
	/// <summary>
	/// The threads of each newsgroup as far as they were loaded from the provider's index (by
	/// SpoolMaintenance), newest first, and the posts of a thread.
	/// </summary>
	public class SpoolFile {
		public static readonly SpoolFile Instance = new SpoolFile();

		private readonly Dictionary<string, List<Garnefen>> groups = new Dictionary<string, List<Garnefen>>(StringComparer.OrdinalIgnoreCase);

		private SpoolFile() {
		}

		/// <summary>
		/// The threads loaded for the group (a copy); with onlyLoaded false, a group never loaded
		/// gets its first threads loaded now.
		/// </summary>
		public GroupSummary LoadGroupSummary(string groupName, bool onlyLoaded) {
			bool known;
			lock (groups) known = groups.ContainsKey(groupName);
			if (!known && !onlyLoaded) SpoolMaintenance.CheckUpdate(groupName, false);
			GroupSummary summary = new GroupSummary();
			lock (groups) {
				List<Garnefen> list;
				if (groups.TryGetValue(groupName, out list)) summary.Threads.AddRange(list);
			}
			return summary;
		}

		/// <summary>Number of threads loaded for the group.</summary>
		internal int CountThreads(string groupName) {
			lock (groups) {
				List<Garnefen> list;
				return groups.TryGetValue(groupName, out list) ? list.Count : 0;
			}
		}

		/// <summary>Adds threads to the group, replacing those with the same ID; the number of new ones.</summary>
		internal int AddThreads(string groupName, List<Garnefen> threads) {
			lock (groups) {
				List<Garnefen> list;
				if (!groups.TryGetValue(groupName, out list)) {
					list = new List<Garnefen>();
					groups[groupName] = list;
				}
				int count = list.Count;
				foreach (Garnefen t in threads) {
					int i = list.FindIndex(delegate(Garnefen o) { return o.GarnefenID == t.GarnefenID; });
					if (i >= 0) list[i] = t;
					else list.Add(t);
				}
				return list.Count - count;
			}
		}

		/// <summary>
		/// The posts of a thread in the group, as a new list (empty when none are stored).
		/// </summary>
		public List<Article> GetThreadArticles(string groupName, Garnefen thread) {
			if (thread != null && thread.Articles == null && thread.GarnefenID > 0) {
				// the index lists threads without their posts: these are loaded when first asked for
				try {
					Garnefen loaded;
					using (NntpApp.nntp.server.RpcClient client = new NntpApp.nntp.server.RpcClient(NntpApp.nntp.server.RpcClient.ServerType.Group))
						thread.Articles = client.GetThreadFiles(thread.GarnefenID, out loaded, ArticleStatus.Instance);
				} catch (Exception e) {
					AppLog.Log("SpoolFile " + groupName, e);
				}
			}
			if (thread == null || thread.Articles == null) return new List<Article>();
			return new List<Article>(thread.Articles);
		}
	}
}
