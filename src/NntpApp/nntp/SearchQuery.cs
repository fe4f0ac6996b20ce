using System;

namespace NntpApp.nntp
{
	/// <summary>
	/// The text of a search; subclasses add where it searches.
	/// </summary>
	public class SearchQuery
	{
		public string SearchText;

		public SearchQuery(string search)
		{
			SearchText = search;
		}

		public override string ToString()
		{
			return SearchText;
		}
	}
}
