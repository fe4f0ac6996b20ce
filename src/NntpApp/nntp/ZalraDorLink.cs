/*
 * Models the application's own "zalrador:?key=value&…" links and converts them to and from
 * strings. Each link has one target kind, fixed when a static factory builds it. ParseLink reads
 * the query string, picks the kind and calls the matching factory, and ToString writes the
 * matching keys back. Id lists for file and thread links are packed by EncodeNumList: the ids are
 * sorted, turned into deltas written as base-32 letter groups or single digits, and then runs of
 * digits are shortened. DecodeNumList undoes both steps in reverse order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using NntpApp.nntp;
using NntpApp.util;

namespace NntpApp.nntp
{
    /// <summary>
    /// Link object for links in the format: "zalrador:?parameters"
    /// </summary>
    public class ZalraDorLink
    {
        /// <summary>
        /// Exactly 32 characters, so each one is a base-32 digit (a=0 … z=25, A=26 … F=31). None of
        /// them is a decimal digit, '.' or ':', which lets the id-list decoder tell letters,
        /// terminators and small deltas apart. In run-length coding the same index also serves as a
        /// repeat count.
        /// </summary>
        private const string EncodeChars = "abcdefghijklmnopqrstuvwxyzABCDEF";

        private enum TargetEnum { Thread, File, SearchFile, SearchThread, SearchImage, Newsgroup, View, ConfigAccount }
        /// <summary>
        /// Set once by a constructor and never changed; every Is… property and the branch ToString
        /// takes depend on it.
        /// </summary>
        private TargetEnum target;
        /// <summary>
        /// Set only by the id constructor, so it stays null for search, newsgroup, view and account
        /// links.
        /// </summary>
        private long[] ids;

        // additional parameters 
        public string SearchText, SearchCategory; // search
        /// <summary>
        /// Newsgroup links and thumbnail thread links both set this; ToString writes it as "n" or
        /// "ng" respectively.
        /// </summary>
        public string Newsgroup;                  // create thread from garnefen
        public string Title;
        public string View, User, Password;
        /// <summary>
        /// NewViewLink stores the whole parsed parameter map here, including the "v" entry itself.
        /// </summary>
        public Map<string, string> ViewParams;   // for views, additional detail params
        public Garnefen Garnefen;   // nzb files
        /// <summary>
        /// Read from a bare "dl" key when parsing, and written back as "&amp;dl" only for file
        /// links and non-thumbnail thread links.
        /// </summary>
        public bool StartDownload = false;  // for files or thread, optional
        public bool Thumbnails = false;     // show thumbnail grid (threads)

        #region Constructor and properties

        private ZalraDorLink(TargetEnum target, long[] ids)                 // ids: thread, file
        {
            this.target = target;
            this.ids = ids;
        }

        /// <summary>
        /// Used by the three search kinds; ids stays null for them.
        /// </summary>
        private ZalraDorLink(TargetEnum target, string searchText, string searchCategory) // searchfile, searchthread
        {
            this.target = target;
            this.SearchText = searchText;
            this.SearchCategory = searchCategory;
        }

        private ZalraDorLink(TargetEnum target)          // newsgroup
        {
            this.target = target;
        }

        public bool IsThreadLink { get { return target == TargetEnum.Thread; } }
        public bool IsFileLink { get { return target == TargetEnum.File; } }
        public bool IsSearchThread { get { return target == TargetEnum.SearchThread; } }
        public bool IsSearchFile { get { return target == TargetEnum.SearchFile; } }
        public bool IsSearchImage { get { return target == TargetEnum.SearchImage; } }
        public bool IsSearch
        {
            get { return target == TargetEnum.SearchFile || target == TargetEnum.SearchThread || target == TargetEnum.SearchImage; }
        }
        public bool IsNewsgroup { get { return target == TargetEnum.Newsgroup; } }
        public bool IsView { get { return target == TargetEnum.View; } }
        public bool IsConfigAccount { get { return target == TargetEnum.ConfigAccount; } }

        public long[] IDs { get { return ids; } }
        /// <summary>
        /// After ParseLink the ids are in ascending order, so for a parsed file link this is the
        /// smallest id; -1 marks an empty array.
        /// </summary>
        public long ID { get { return (ids.Length > 0) ? ids[0] : -1; } }

        #endregion

        #region Static factory methods

        public static ZalraDorLink NewFileLink(long[] ids, bool startDownload)
        {
            // An empty id array yields no link at all, rather than a file link that ToString could
            // not encode.
            if (ids.Length == 0) return null;
            ZalraDorLink link = new ZalraDorLink(ZalraDorLink.TargetEnum.File, ids);
            link.StartDownload = startDownload;
            return link;
        }

        public static ZalraDorLink NewThreadLink(long id, bool startDownload)
        {
            ZalraDorLink link = new ZalraDorLink(ZalraDorLink.TargetEnum.Thread, new long[] { id });
            link.StartDownload = startDownload;
            // Thumbnails is cleared so that ToString writes the plain thread form, which can carry
            // "&dl".
            link.Thumbnails = false;
            return link;
        }

        public static ZalraDorLink NewThumbnailThreadLink(long id, string newsgroup, string title)
        {
            ZalraDorLink link = new ZalraDorLink(ZalraDorLink.TargetEnum.Thread, new long[] { id });
            link.StartDownload = false;
            link.Thumbnails = true;
            link.Newsgroup = newsgroup;
            link.Title = title;
            return link;
        }

        public static ZalraDorLink NewSearchFileLink(string search, string category)
        {
            return new ZalraDorLink(ZalraDorLink.TargetEnum.SearchFile, search, category);
        }

        public static ZalraDorLink NewSearchThreadLink(string search, string category)
        {
            return new ZalraDorLink(ZalraDorLink.TargetEnum.SearchThread, search, category);
        }

        public static ZalraDorLink NewSearchImageLink(string search)
        {
            // Image searches carry no category; the empty string keeps SearchCategory non-null,
            // and ToString omits the "c" key for this kind.
            return new ZalraDorLink(ZalraDorLink.TargetEnum.SearchImage, search, "");
        }

        public static ZalraDorLink NewSearchAuthorLink(string author, string category)
        {
            // Author searches are not a separate kind: GetUploaderQuery turns the author into
            // search text, so the link parses back as a plain thread search.
            return ZalraDorLink.NewSearchThreadLink(NntpUtil.GetUploaderQuery(author), category);
        }

        public static ZalraDorLink NewNewsgroupLink(string newsgroup)
        {
            ZalraDorLink link = new ZalraDorLink(ZalraDorLink.TargetEnum.Newsgroup);
            link.Newsgroup = newsgroup;
            return link;
        }

        public static ZalraDorLink NewViewLink(string view, Map<string, string> viewParams)
        {
            ZalraDorLink link = new ZalraDorLink(ZalraDorLink.TargetEnum.View);
            link.View = view;
            link.ViewParams = viewParams;
            return link;
        }

        public static ZalraDorLink NewConfigAccountLink(string user, string password)
        {
            ZalraDorLink link = new ZalraDorLink(ZalraDorLink.TargetEnum.ConfigAccount);
            link.User = user;
            link.Password = password;
            return link;
        }

        /// <summary>
        /// Parses a url-link, e.g. zalrador:?params
        /// </summary>
        public static ZalraDorLink ParseLink(string link)
        {
            // Returns null for empty input, a missing "zalrador:?" prefix ("zalrador://?", as the
            // command line and chat hand links on, counts as it), or no recognised
            // target. Parameters are checked in a fixed order: f, t, qt, n, v, then user plus
            // password. The first match wins.
            if (StringUtil.IsEmpty(link)) return null;
            link = link.Trim();
            if (link.StartsWith("zalrador://?")) link = "zalrador:?" + link.Substring("zalrador://?".Length);
            if (!link.StartsWith("zalrador:?")) return null;

            link = link.Substring("zalrador:?".Length);
            // Only the part after the prefix is parsed, with values decoded as UTF-8.
            Map<string, string> parameters = QueryStringParser.Parse(link, Encoding.UTF8);

            // Flag keys such as "dl" are tested for presence only; any value they carry is
            // ignored.
            bool startDownload = parameters.ContainsKey("dl");

            if (parameters.ContainsKey("f"))            // File
            {
                long[] ids = ZalraDorLink.DecodeNumList(parameters["f"]);
                // A value that decodes to no ids, e.g. "f=" or one starting with a character such
                // as '!', makes the whole link invalid.
                if (ids.Length == 0) return null;
                return ZalraDorLink.NewFileLink(ids, startDownload);
            }
            else if (parameters.ContainsKey("t"))      // Thread
            {
                long[] ids = ZalraDorLink.DecodeNumList(parameters["t"]);
                if (ids.Length == 0) return null;
                // The thumbnail form needs all three of img, ng and title, and then ignores dl.
                // Otherwise only the first decoded id becomes the thread, whatever else the list
                // holds.
                if (parameters.ContainsKey("img") && parameters.ContainsKey("ng") && parameters.ContainsKey("title"))
                    return ZalraDorLink.NewThumbnailThreadLink(ids[0], parameters["ng"], parameters["title"]);
                else
                    return ZalraDorLink.NewThreadLink(ids[0], startDownload);
            }
            else if (parameters.ContainsKey("qt"))      // Search
            {
                string searchType = parameters["qt"];
                string search = parameters["q"];
                string category = parameters["c"];
                // File and thread searches need both q and c, image searches only q; any other qt
                // value, or a missing part, gives null.
                if (searchType == "f" && search != null && category != null)
                    return NewSearchFileLink(search, category);
                else if (searchType == "t" && search != null && category != null)
                    return NewSearchThreadLink(search, category);
                else if (searchType == "i" && search != null)
                    return NewSearchImageLink(search);
                else
                    return null;
            }
            else if (parameters.ContainsKey("n")) // Newsgroup
            {
                return NewNewsgroupLink(parameters["n"]);
            }
            else if (parameters.ContainsKey("v")) // View
            {
                return NewViewLink(parameters["v"], parameters);
            }
            else if (parameters.ContainsKey("user") && parameters.ContainsKey("password")) // Config account
            {
                return NewConfigAccountLink(parameters["user"], parameters["password"]);
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Builds link string
        /// </summary>
        public override string ToString()
        {
            if (IsThreadLink)
            {
                // A thread link holding more than one id yields null, rather than a string that
                // ParseLink would cut down to its first id.
                if (ids.Length > 1) return null;  // a thread can only have one ID

                string t;
                // The thumbnail form writes img, ng and title but no dl flag, so StartDownload is
                // not kept for such links.
                if (Thumbnails)
                {
                    t = "t=" + EncodeNumList(ids)
                        + "&img"
                        + "&ng=" + URLEncoding.Encode(this.Newsgroup)
                        + "&title=" + URLEncoding.Encode(this.Title);
                    return "zalrador:?" + t;
                }

                t = "t=" + EncodeNumList(ids);
                if (StartDownload) t += "&dl";
                return "zalrador:?" + t;
            }
            else if (IsFileLink)
            {
                if (ids.Length == 0) return null;
                string f = "f=" + EncodeNumList(ids);
                if (StartDownload) f += "&dl";
                return "zalrador:?" + f;
            }
            else if (IsSearchThread)
            {
                return "zalrador:?q=" + URLEncoding.Encode(SearchText)
                    + "&qt=t"
                    + "&c=" + URLEncoding.Encode(SearchCategory);
            }
            else if (IsSearchFile)
            {
                return "zalrador:?q=" + URLEncoding.Encode(SearchText)
                    + "&qt=f"
                    + "&c=" + URLEncoding.Encode(SearchCategory);
            }
            else if (IsSearchImage)
            {
                return "zalrador:?q=" + URLEncoding.Encode(SearchText)
                    + "&qt=i";
            }
            else if (IsNewsgroup)
            {
                return "zalrador:?n=" + URLEncoding.Encode(Newsgroup);
            }
            else if (IsView)
            {
                // Only the view name is written, so the entries held in ViewParams are not part of
                // the string.
                return "zalrador:?v=" + URLEncoding.Encode(View);
            }
            else if (IsConfigAccount)
            {
                // Both values are URL-encoded so that characters such as '&' or '=' inside them
                // cannot split the query.
                return "zalrador:?user=" + URLEncoding.Encode(User) + "&password=" + URLEncoding.Encode(Password);
            }
            return null;
        }

        #region Encode/Decode parameter lists

        /// <summary>
        /// Expands the run-length coding first, then scans with a running total num. A letter group
        /// closed by '.' (or by the end of the string) adds its base-32 value, and each digit adds
        /// itself; every addition emits the new total as an id. Example: "f.21cC." gives 5, 7, 8,
        /// 100. The first character of any other kind stops the scan, keeping the ids found so far.
        /// </summary>
        internal static long[] DecodeNumList(string str)
        {
            List<long> ids = new List<long>();
            str = DecodeRLE(str);

            StringBuilder sb = new StringBuilder();
            long num = 0;
            foreach (char ch in str)
            {
                if (ZalraDorLink.EncodeChars.IndexOf(ch) != -1)
                {
                    sb.Append(ch);
                }
                else if (ch == '.')         // 1. encoded number
                {
                    // A '.' with no letters before it adds nothing, so repeated dots emit no ids.
                    if (sb.Length > 0)
                    {
                        num += DecodeNum(sb.ToString());
                        ids.Add(num);
                        sb.Length = 0;
                    }
                }
                else if (ch == ':')         // 2. number  (base)
                {
                    // ':' starts a new absolute number: the running total drops to 0 and any
                    // partial letter group is discarded. EncodeNumList never writes it.
                    num = 0;
                    sb.Length = 0;
                }
                else if (ch >= '0' && ch <= '9')  // 3. number
                {
                    // A digit is a small delta and emits an id at once. Clearing sb drops letters
                    // not closed by '.', which the encoder never leaves before a digit.
                    num += ch - '0';
                    ids.Add(num);
                    sb.Length = 0;
                }
                else
                    break;
            }

            // A final letter group without its '.' is still counted.
            if (sb.Length > 0)          // Ende: encoded number
            {
                num += DecodeNum(sb.ToString());
                ids.Add(num);
            }

            return ids.ToArray();
        }

        /// <summary>
        /// Writes the smallest id in base-32 plus '.', then the gap to each larger distinct id: one
        /// digit for gaps 1–9, otherwise base-32 letters plus '.'. Example: {100, 5, 8, 7, 5} sorts
        /// to 5, 5, 7, 8, 100 and becomes "f." + "2" + "1" + "cC." = "f.21cC.". Null or empty input
        /// returns null.
        /// </summary>
        internal static string EncodeNumList(long[] ids)
        {
            if (ids == null || ids.Length == 0) return null;

            // Sorting a copy leaves the caller's array untouched and makes every delta zero or
            // positive.
            List<long> sortedIds = new List<long>(ids);
            sortedIds.Sort();

            int i;
            StringBuilder sb = new StringBuilder();
            long number = sortedIds[0];
            sb.Append(EncodeNum(number));
            sb.Append(".");  // Termination character

            for (i = 1; i < sortedIds.Count; i++)
            {
                long newNumber = sortedIds[i];

                long delta = newNumber - number;

                // Duplicates are dropped, so decoding returns each distinct id once.
                if (delta == 0)      // duplicate number
                    continue;
                else if (delta < 10)
                    sb.Append(delta);
                else
                {
                    sb.Append(EncodeNum(newNumber - number));
                    sb.Append(".");  // Termination character
                }

                number = newNumber;
            }

            // Runs of equal digits are then shortened; e.g. ids 1 to 5 give "b.1111", which
            // becomes "b.e1".
            return ZalraDorLink.EncodeRLE(sb.ToString());
        }

        private static string EncodeNum(long num)
        {
            // Zero, and any negative value, is written as "a", which decodes to 0.
            if (num <= 0) return ZalraDorLink.EncodeChars[0].ToString();

            StringBuilder sb = new StringBuilder();
            while (num > 0)
            {
                // Digits come out least significant first and are reversed below; e.g. 92 gives
                // 'C' (28) and then 'c' (2), reversed to "cC".
                sb.Append(ZalraDorLink.EncodeChars[(int)(num % 32)]);
                num = num / 32;
            }

            return ZalraDorLink.Reverse(sb.ToString());
        }

        /// <summary>
        /// Reads the letters most significant first; characters outside EncodeChars are skipped
        /// rather than rejected.
        /// </summary>
        private static long DecodeNum(string str)
        {
            long num = 0;
            foreach (char ch in str)
            {
                int i = ZalraDorLink.EncodeChars.IndexOf(ch);
                if (i == -1)
                    continue;

                num = num * 32 + i;
            }
            return num;
        }

        private static string Reverse(string str)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = str.Length - 1; i >= 0; i--)
            {
                sb.Append(str[i]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Each run of two or more equal digits 1–9 becomes a count letter followed by the digit;
        /// single digits, letters and dots are copied as they are.
        /// </summary>
        private static string EncodeRLE(string str)
        {
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < str.Length; i++)
            {
                char ch = str[i];
                if (ch >= '1' && ch <= '9')
                {
                    int charCount = GetCharCount(str, i);
                    if (charCount == 1)
                    {
                        sb.Append(ch);
                    }
                    else
                    {
                        // The count is at least 2, so the letter is 'c' or later; indexes go only
                        // up to 31, which is why GetCharCount caps runs.
                        sb.Append(ZalraDorLink.EncodeChars[charCount]);
                        sb.Append(ch);
                        // Skips the rest of the run; the loop's own increment then moves past its
                        // last digit.
                        i += charCount - 1;
                    }
                }
                else
                {
                    sb.Append(ch);
                }
            }

            return sb.ToString();
        }

        private static int GetCharCount(string str, int idx)
        {
            char ch = str[idx];
            int c = 1;
            for (int i = idx + 1; i < str.Length; i++)
            {
                if (str[i] != ch)
                    break;
                c++;
                // 31 is the highest index in EncodeChars. A longer run is split and its remainder
                // counted again, e.g. forty '1's become "F1" followed by "j1".
                if (c >= 31) break;
            }
            return c;
        }

        /// <summary>
        /// Copies every character while count remembers the EncodeChars index of the last one
        /// copied (-1 for '.', ':' or a digit). A digit right after a letter is taken as a run: the
        /// letter is removed and the digit written count times, e.g. "b.e1" becomes "b.1111".
        /// </summary>
        private static string DecodeRLE(string str)
        {
            StringBuilder sb = new StringBuilder();
            int count = -1;
            for (int i = 0; i < str.Length; i++)
            {
                char ch = str[i];
                if (ch >= '1' && ch <= '9' && count != -1)
                {
                    sb.Length = sb.Length - 1;  // Cut off count char
                    for (int k = 0; k < count; k++)
                        sb.Append(ch);
                    count = -1;
                }
                else
                {
                    sb.Append(ch);
                    count = ZalraDorLink.EncodeChars.IndexOf(ch);
                }
            }
            return sb.ToString();
        }

        #endregion
    }
}
