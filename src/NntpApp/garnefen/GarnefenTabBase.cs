using System.Windows.Forms;

using NntpApp.util;
using NntpApp.nntp;
using NntpApp.nntp.bookmark;
using NntpApp.bookmark;
using NntpApp.tracking;
using NntpApp.controls;

namespace NntpApp.garnefen
{
    /// <summary>
    /// Abstract base for a tab that shows one garnefen. Subclasses fill the protected field in
    /// Open, and callers read it through the Garnefen property.
    /// </summary>
    public abstract class GarnefenTabBase : UserControl, BookmarkTab, XTabControl.TabSelectedListener
    {        
        public abstract void Open(string groupName, Garnefen garnefen, GarnefenView view);
        public abstract void SelectView(GarnefenView view);
        public abstract Bookmark GetBookmark();

        public abstract void TabSelected();

        public Garnefen Garnefen
        {
            get { return garnefen; }
        }

        protected Garnefen garnefen;
    }   
}
