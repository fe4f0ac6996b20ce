/*
 * Panel contract: set up paging from the current page, the page count and the total, add
 * thumbnails, and expose the underlying Control.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace NntpApp.nntp.thumbnail
{
	public interface IThumbnailPanel
	{
		void SetupPages(int curPage, int numPages, int totalCount);
		void AddThumbnails(List<Thumbnail> thumbnails);
		Control GetControl();
	}
}
