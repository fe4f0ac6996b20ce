#region

using NntpApp.bookmark;
using NntpApp.forms;
using NntpApp.nntp;
using NntpApp.nntp.bookmark;
using NntpApp.util;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
#if WXWIDGETS
using wx;
#endif

#endregion

namespace NntpApp.garnefen
{
    public partial class ThreadContentPanel : UserControl, BookmarkTab
    {
        #region fields

        private Garnefen thread;
        /// <summary>
        /// Static, so every panel shares this one resource set.
        /// </summary>
        private static XResource resources = new XResource("Garnefen Content Tab");
        #endregion

        #region Constructor
        /// <summary>
        /// With a null thread nothing is loaded yet; SetFiles loads content later.
        /// </summary>
        public ThreadContentPanel() : this(null, null)
        {            
        }

        public ThreadContentPanel(string groupName, Garnefen thread)
        {
            InitializeComponent();
            articleListPanel.SetDiscussionVisible(false);
            // The download wizard is shown only for a stored file group, meaning one whose ID is
            // greater than zero.
            articleListPanel.SetDownloadWizardVisible(thread != null && thread.GarnefenID > 0L);
            articleListPanel.SetOpenGarnefenVisible(false);
            if (thread != null)
                SetFiles(groupName, thread);
            WinUtil.InitColors(this);
        }

        public void SetFiles(string groupName, Garnefen thread)
        {
            // This runs on the UI thread and waits, so callers on worker threads return only after
            // the list has been updated.
            ThreadUtilWindows.RunInMainThreadWait(this, () =>
            {
                this.thread = thread;
                articleListPanel.SetDownloadWizardVisible(thread != null && thread.GarnefenID > 0L);
                // A null group name becomes an empty string, so the list never receives null.
                articleListPanel.ThreadSelected(groupName == null ? string.Empty : groupName, thread);
            });
        }


        static string GetGroupNameShort(string groupName)
        {
            // Only names longer than 30 characters are shortened, for example
            // "alt.binaries.pictures.misc.large" becomes "a.b.pictures.misc.large".
            if (groupName.Length > 30 && groupName.StartsWith("alt.binaries."))
                groupName = "a.b." + groupName.Substring("alt.binaries.".Length);
            return groupName;
        }

        #endregion


        #region Methods

        public void SelectArticles(List<Article> articles)
        {
            articleListPanel.SelectArticles(articles);
        }

        #endregion

        #region BookmarkTab Members

        public Bookmark GetBookmark()
        {
            // The bookmark is built from the last thread set; if no thread was loaded, null is
            // passed.
            return ServerUtil.CreateBookmark(thread);
        }
        #endregion
    }

}
