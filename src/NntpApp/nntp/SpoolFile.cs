using System;
using System.Collections.Generic;

namespace NntpApp.nntp {
	/// <summary>
	/// The posts stored for the threads of a newsgroup.
	/// </summary>
	public class SpoolFile {
		public static readonly SpoolFile Instance = new SpoolFile();

		private SpoolFile() {
		}

		/// <summary>
		/// The posts of a thread in the group, as a new list (empty when none are stored).
		/// </summary>
		public List<Article> GetThreadArticles(string groupName, Garnefen thread) {
			if (thread == null || thread.Articles == null) return new List<Article>();
			return new List<Article>(thread.Articles);
		}
	}
}
