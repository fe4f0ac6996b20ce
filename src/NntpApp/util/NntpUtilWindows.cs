using System;
using System.Windows.Forms;
using NntpApp.nntp;
#if WXWIDGETS
using wx;
#endif

namespace NntpApp.util {
    public static class NntpUtilWindows {

        private static readonly XResource resources = new XResource();

        public static void SaveLoginInRegistry() {
        }

        public delegate Newsgroup GetNewsgroupDlg<T>(T item);

        // Adds a new "size" column to a Table
        public static NntpApp.controls.Table<T>.Column AddNewsgroupSizeColumn<T>(NntpApp.controls.Table<T> table, GetNewsgroupDlg<T> getNewsgroup) {
            // Size column
            NntpApp.controls.Table<T>.Column size = table.AddSizeColumn("size", resources["size"], delegate(T item) {
                Newsgroup nntpNewsgroup = getNewsgroup(item);
                if (nntpNewsgroup == null) {
                    return null;
                }

                XTextStyle style = new XTextStyle();
                style.Progress = NntpUtil.GetNewsgroupSize(nntpNewsgroup);
                return style;
            }, 100);

            return size;
        }
    }
}
