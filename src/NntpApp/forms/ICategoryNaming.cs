/*
 * Maps a NewsgroupList category to its name as a string.
 */
using NntpApp.nntp;

namespace NntpApp.forms
{
	public interface ICategoryNaming
	{
		string GetCategoryName(NewsgroupList.Category cat);
	}
}
