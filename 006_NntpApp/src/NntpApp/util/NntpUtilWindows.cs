/*
 * Helpers for Windows table views that need newsgroup data.
 */
using System;
using NntpApp.nntp;
using NntpApp.ui;
using NntpUN.msnetprint;
using NntpUN.msnetprint.controls;
using NntpApp.controls;

namespace NntpApp.util {
    public static class NntpUtilWindows {
        private static readonly XResource local=new XResource();

        public static void SaveLoginInRegistry() {
        }

        public delegate Newsgroup GetNewsgroupDlg<T>(T item);
        public static Table<T>.Column AddNewsgroupSizeColumn<T>(Table<T> table,
                GetNewsgroupDlg<T> getNewsgroup) {
            // The column is keyed "MixedSize". Rows whose delegate returns no newsgroup get a null
            // style; other rows get a style whose Progress is NntpUtil.GetNewsgroupSize for that
            // group.
            Table<T>.Column column=table.AddSizeColumn("MixedSize",
                local["field.newsgroupSize"], 
                delegate(T item) {
                    Newsgroup nr=getNewsgroup(item);
                    if(nr==null) return null;
                    XTextStyle s=new XTextStyle();
                    s.Progress=NntpUtil.GetNewsgroupSize(nr);
                    return s;
                }, 100);
            return column;
        }
    }
}
