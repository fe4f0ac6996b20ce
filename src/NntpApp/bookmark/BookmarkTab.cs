/*
 * Lets a tab hand back a Bookmark when asked.
 */
using NntpApp.nntp.bookmark;

namespace NntpApp.bookmark
{
	public interface BookmarkTab
	{
        Bookmark GetBookmark();
	}
}
