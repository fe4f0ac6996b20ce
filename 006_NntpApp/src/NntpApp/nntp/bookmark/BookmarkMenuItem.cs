/*
 * A menu entry that shows a bookmark's name and icon and opens its link, owned by the main window,
 * when clicked.
 */
namespace NntpApp.nntp.bookmark
{

using System.Windows.Forms;

using NntpApp.forms;
using NntpApp.nntp;
using NntpApp.util;


public class BookmarkMenuItem : ToolStripMenuItem
{
	public Bookmark Bookmark;

	public BookmarkMenuItem(Bookmark bookmark)
		{
		Bookmark = bookmark;
		Text = bookmark.Name;
		System.Drawing.Image img = Images.Get(BookmarkUtil.GetIcon(bookmark));
		// The image is set only when one is found, otherwise the entry stays text-only.
		if (img != null)
			Image = img;
		Click += new System.EventHandler(BookmarkMenuItem_Click);
		}

	public void OpenLink()
		{
		ZalradorLinkUtil.OpenLink(ZalraDor.Instance, Bookmark.Link, false, Bookmark.Garnefen);
		}

	void BookmarkMenuItem_Click(object sender, System.EventArgs e)
		{
		OpenLink();
		}
	}
}
