using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace NntpApp.util
{
    /// <summary>
    /// Utility functions for processing links and urls in text.
    /// </summary>
    public class LinkUtil
    {
        /// <summary>
        /// Prefixes for links in text.
        /// </summary>
        private static string[] LinkPrefixes = new string[] { "http://", "www.", "https://", "ftp://", "zalrador:", "news:", "ed2k://", "magnet:?" };

        #region Find Links

        /// <summary>
        /// Finds all links in a string and returns them.
        /// </summary>
        public static List<string> FindLinks(string str)
        {
            List<string> links = new List<string>();

            while (true)
            {
                if (StringUtil.IsEmpty(str)) break;
                int idx = LinkUtil.FirstIndexOf(str, LinkUtil.LinkPrefixes);
                if (idx == -1) break;
                str = str.Substring(idx);

                // end is never 0 here, because a prefix is present at index 0. So the loop always
                // advances.
                int end = LinkUtil.FindLinkEnd(str, 0);
                if (end == -1) break;
                string link = str.Substring(0, end);
                links.Add(link);

                str = str.Substring(end);
            }

            return links;
        }

        /// <summary>
        /// Finds start of the first link in given string, or -1 if there is none.
        /// </summary>
        public static int FindLinkStart(string str)
        {
            return LinkUtil.FirstIndexOf(str, LinkUtil.LinkPrefixes);
        }

        /// <summary>
        /// Finds end of link in given string.
        /// </summary>
        /// <param name="str">Input string</param>
        /// <param name="idxStart">Begin of URL as index in input string</param>
        public static int FindLinkEnd(string str, int idxStart)
        {
            if (str == null || idxStart >= str.Length) return -1;

            bool isDomainPart = false;
            string part = str.Substring(idxStart);
            // Thread links end at the first '.', which EncodeNumList uses as its terminator. A
            // thread link therefore holds one base-32 id, and any text after it is not part of the
            // link.
            if (part.StartsWith("zalrador:?t="))  // Delimiters for ids in zalrador-URLs
            {
                for (int i = idxStart + "zalrador:?t=".Length; i < str.Length; i++)
                {
                    char ch = str[i];
                    if (ch == '.') return i + 1;
                    // If no delimiter is found, control falls through to the general scan, which
                    // starts again at idxStart.
                    if (Char.IsWhiteSpace(ch) || Char.IsControl(ch) || ">-,:;<()".IndexOf(ch) != -1) return i;
                }
            }
            else if (part.StartsWith("www."))
            {
                idxStart += "www.".Length;
                isDomainPart = true;
            }
            else if (part.StartsWith("http://"))
            {
                idxStart += "http://".Length;
                isDomainPart = true;
            }

            for (int i = idxStart; i < str.Length; i++)
            {
                char ch = str[i];

                if (isDomainPart)
                {
                    if (ch == '/')
                        isDomainPart = false;
                    else if (!LinkUtil.IsDomainChar(ch)) return i;
                }
                else if (Char.IsWhiteSpace(ch) || Char.IsControl(ch)) return i;
            }

            return str.Length;
        }

        private static bool IsDomainChar(char ch)
        {
            return Char.IsLetterOrDigit(ch) || ch == '.' || ch == ':' || ch == '-';
        }

        /// <summary>
        /// Gets first index of any string in findList.
        /// </summary>
        private static int FirstIndexOf(string txt, string[] findList)
        {
            int minIdx = -1;
            foreach (string find in findList)
            {
                int idx = txt.IndexOf(find);
                if (idx == -1) continue;
                if (minIdx == -1 || idx < minIdx)
                    minIdx = idx;
            }
            return minIdx;
        }
        #endregion
    }
}
