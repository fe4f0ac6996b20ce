/*
 * Returns the earlier or later of two DateTime values using CompareTo, which compares ticks only;
 * on a tie the first argument is returned.
 */
using System;

namespace NntpApp.util
{
    public class DateUtil
    {
        private DateUtil()
        {
        }

        public static DateTime Min(DateTime a, DateTime b)
        {
            return a.CompareTo(b) > 0 ? b : a;        
        }

        public static DateTime Max(DateTime a, DateTime b)
        {
            return a.CompareTo(b) < 0 ? b : a;        
        }
    }
}
