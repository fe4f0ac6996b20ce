/*
 * Abstract base for tabs that show one newsgroup: it stores the group and exposes it through
 * GetNewsgroup, while opening a group, reacting to tab selection and creating a bookmark are left
 * to subclasses.
 */
using NntpApp.bookmark;
using NntpApp.controls;
using NntpApp.nntp;
using System.Windows.Forms;

namespace NntpApp.forms
{

    public abstract class NewsgroupTabBase : UserControl, XTabControl.TabSelectedListener,
        BookmarkTab
    {

        /// <summary>
        /// Starts as null and is returned unchanged by GetNewsgroup.
        /// </summary>
        protected Newsgroup group;

        public NewsgroupTabBase()
        {
            this.group = null;
        }

        public Newsgroup GetNewsgroup()
        {
            return group;
        }

        public abstract void TabSelected();

        public abstract nntp.bookmark.Bookmark GetBookmark();

        public abstract void Open(Newsgroup group);

    }

}
