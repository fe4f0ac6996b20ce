/*
 * Holds one group's file ID range and file count for a single day. The day is packed into an
 * integer that the static helpers convert to and from DateTime, and SortDate orders instances by
 * it.
 */
using System;
using NntpApp.util;

namespace NntpApp.nntp.thumbnail
{
    public class ThumbnailOverview
    {
        public long GroupID;
        /// <summary>
        /// Packed as year * 10000 + month * 100 + day, so integer order matches calendar order.
        /// </summary>
        public int Date;
        public long FileIDFirst;
        public long FileIDLast;
        public int NumFiles;
        #region nested classes

        /// <summary>
        /// Reverses FromDateTime; a month or day out of range makes the DateTime constructor throw.
        /// </summary>
        public static DateTime ToDateTime(int date)
        {
            int year = date / 10000;
            int month = (date / 100) % 100;
            int day = date % 100;
            return new DateTime(year, month, day);
        }

        public static int FromDateTime(DateTime time)
        {

            int year = time.Year;
            int month = time.Month;
            int day = time.Day;
            return year * 10000 + month * 100 + day;
        }

        public class SortDate : DelegateComparer<ThumbnailOverview>
        {
            public SortDate() { }
            /// <summary>
            /// The packed Date integer is the comparison key, giving chronological order.
            /// </summary>
            public override IComparable Get(ThumbnailOverview over)
            {
                return over.Date;
            }
        }

        #endregion
    }
}
