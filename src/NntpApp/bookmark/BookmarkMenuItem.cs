/*
 * A menu entry that stands for one bookmark: it shows the bookmark's name and its icon, if one is
 * found, and opens the link when clicked, with the main window as owner.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using NntpApp.nntp;
using NntpApp.nntp.bookmark;
using NntpApp.util;

namespace NntpApp.bookmark
{
    public class BookmarkMenuItem : ToolStripMenuItem
    {
        public Bookmark Bookmark;

        public BookmarkMenuItem( Bookmark bookmark )
        {
            Bookmark = bookmark;
            Text = bookmark.Name;

            Image icon = Images.Get( BookmarkUtil.GetIcon( bookmark ) );
            if( icon != null )
            {
                // If no icon is found, the item keeps its default image.
                Image = icon;
            }

            Click += delegate( object sender, EventArgs e )
            {
                OpenLink();
            };
        }

        public void OpenLink()
        {
            AppCommandsWindows.Instance.OpenLink(
                WinUtil.MainWindow.GetForm(), Bookmark.Link, false, Bookmark.Garnefen );
        }
    }
}
