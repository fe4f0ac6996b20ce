/*
 * Pairs search text with a Newsgroup, whose Name LinkZalraDor writes into cn.
 */
using NntpApp.nntp;

namespace NntpApp.search {

	public class SearchQueryNewsgroup : SearchQuery {
		public Newsgroup Newsgroup;
		
		public SearchQueryNewsgroup(string search, Newsgroup newsgroup) : base(search) {
			Newsgroup = newsgroup;
		}
	}
}
