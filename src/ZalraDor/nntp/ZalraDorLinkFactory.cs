/*
 * Builds ZalraDor search queries and links under the "zalrador" scheme. ParseLink turns the qt, q
 * and cn parameters into file, thread or image search links. LinkZalraDor.ToString writes the same
 * parameters back, with cn holding the newsgroup name that parsing looks up as a category.
 */
using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.search;
using NntpApp.util;
using ZalraDor.search;

namespace ZalraDor.nntp {
	public class LinkFactoryZalraDor : LinkFactory {

		public override string URLScheme {
			get {
				return "zalrador";
			}
		}

		public LinkFactoryZalraDor() : base() {
		}

		public override SearchQuery CreateDefaultQuery( string search ) {
			return new SearchQueryZalraDor( search );
		}

		public override Link CreateLink( Link.TargetEnum target, SearchQuery query ) {
			return new LinkZalraDor( target, query );
		}

		public override Link ParseLink( Map<string,string> param ) {
			// When qt is present, parsing never falls back to the base class: an unknown qt value
			// or a missing required value returns null.
			if( param.ContainsKey("qt") ) {
				string type = param["qt"];
				string search = param["q"];
				string category = param["cn"];

				if( type == "f" && search != null && category != null ) {
					// The category is found by name among the subscribed newsgroups and wrapped in
					// a CategoryNewsgroup, so cn must hold a name that FindCategoryByName
					// recognises.
					Newsgroup group = new CategoryNewsgroup( NewsgroupList.Subscribed.FindCategoryByName( category ) );
					return NewSearchFileLink( new SearchQueryNewsgroup(search, group));
				}
				if( type == "t" && search != null && category != null ) {
					Newsgroup group = new CategoryNewsgroup( NewsgroupList.Subscribed.FindCategoryByName( category ) );
					return NewSearchThreadLink( new SearchQueryNewsgroup(search, group));
				}
				// Image searches need only q; cn is ignored.
				if( type == "i" && search != null ) {
					return NewSearchImageLink( search );
				}

				return null;
			} else {
				return base.ParseLink( param );
			}
		}
	}

	public class LinkZalraDor : Link {

		public LinkZalraDor( Link.TargetEnum target, SearchQuery query) : base( target, query ) {
		}

		public override string ToString() {
			// Thread and file searches write "q=<encoded text>&qt=t" or "&qt=f" followed by
			// "&cn=", which carries the encoded newsgroup name for newsgroup queries and is left
			// empty otherwise.
			if(IsSearchThread) {
				if(SearchQuery is SearchQueryNewsgroup) {
					SearchQueryNewsgroup query = (SearchQueryNewsgroup) SearchQuery;
					return urlscheme + "q=" + URLEncoding.Encode(query.SearchText) + "&qt=t"
						+ "&cn=" + URLEncoding.Encode(query.Newsgroup.Name);
				} else {
					// Any query that is not a SearchQueryNewsgroup must be a SearchQueryZalraDor,
					// or this cast throws InvalidCastException.
					SearchQueryZalraDor query = (SearchQueryZalraDor) SearchQuery;
					return urlscheme + "q=" + URLEncoding.Encode(query.SearchText) + "&qt=t"
						+ "&cn=";
				}
			}
			if(IsSearchFile) {
				if(SearchQuery is SearchQueryNewsgroup) {
					SearchQueryNewsgroup query = (SearchQueryNewsgroup) SearchQuery;
					return urlscheme + "q=" + URLEncoding.Encode(query.SearchText) + "&qt=f"
						+ "&cn=" + URLEncoding.Encode(query.Newsgroup.Name);
				} else {
					SearchQueryZalraDor query = (SearchQueryZalraDor) SearchQuery;
					return urlscheme + "q=" + URLEncoding.Encode(query.SearchText) + "&qt=f"
						+ "&cn=";
				}
			}
			if(IsSearchImage) {
				// Image links omit cn entirely.
				SearchQueryZalraDor query = (SearchQueryZalraDor) SearchQuery;
				return urlscheme + "q=" + URLEncoding.Encode(query.SearchText) + "&qt=i";
			}

			// Targets other than the three search kinds use the base format.
			return base.ToString();
		}
	}
}
