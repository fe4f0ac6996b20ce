/*
 * Search query with a ServerCategory that defaults to ALL; the two-argument constructor chains to
 * the first, then overrides the category.
 */
using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.search;

namespace ZalraDor.search {

	public class SearchQueryZalraDor : SearchQuery {
		public ServerCategory SearchCategory;

		public SearchQueryZalraDor(string search) : base(search) {
			SearchCategory = ServerCategory.ALL;
		}

		public SearchQueryZalraDor( string search, ServerCategory category ) : this( search ) {
			SearchCategory = category;
		}
	}
}
