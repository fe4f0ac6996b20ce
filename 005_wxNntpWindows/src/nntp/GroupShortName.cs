/*
 * Shortens newsgroup names to fit a pixel width measured with the given DC. The "alt.binaries."
 * prefix can first be reduced to "a.b.". If the name still does not fit, leading dot-separated
 * parts are cut one by one to their first letter. As a last step, only the final part is kept and
 * truncated with "..".
 */
using System;
using System.Text;
using wx;

namespace wxNntpWindows.nntp
{
    public static class GroupShortName
    {
        public static string ShortenGroupName2(PaintDC PaintDc, int AvailableWidth, string Name)
        {
            if (Name.StartsWith("alt.binaries."))
            {
                // Only this exact prefix is rewritten; "alt.binaries.x" becomes "a.b.x" before
                // measuring.
                Name = "a.b." + Name.Substring("alt.binaries.".Length);
            }
            return ShortenGroupName(PaintDc, AvailableWidth, Name);
        }

        public static string ShortenGroupName(PaintDC PaintDc, int AvailableWidth, string Name)
        {
            // A zero or negative width always gives an empty string, without any measuring.
            if (AvailableWidth <= 0)
            {
                return string.Empty;
            }
            else
            {
                int w, h;
                PaintDc.GetTextExtent(Name, out w, out h);
                if (w <= AvailableWidth)
                {
                    return Name;
                }

                string[] split = Name.Split('.');

                // Each pass abbreviates one more leading part, and the last part is never
                // abbreviated. "comp.lang.csharp" tries "c.lang.csharp", then "c.l.csharp". A name
                // without dots skips the loop entirely.
                for (int i = 0; i < split.Length - 1; i++)
                {
                    string shortenedName = Shorten(split, i);
                    PaintDc.GetTextExtent(shortenedName, out w, out h);
                    if (w <= AvailableWidth)
                    {
                        return shortenedName;
                    }
                }

                // If even the fully abbreviated form is too wide, the prefix is dropped. Only the
                // last part is kept and shortened to the width with "..".
                string nameMax = split[split.Length - 1];
                return System.Windows.Forms.PaintHelper.ShortenText(PaintDc, AvailableWidth, nameMax, "..", true);
            }
        }

        /// <summary>
        /// Rebuilds the name with parts 0..shortIdx cut to their first character and the rest left
        /// whole. Empty parts, as in "a..b", stay empty, so the dots are kept.
        /// </summary>
        private static string Shorten(string[] split, int shortIdx)
        {
            System.Text.StringBuilder sb = new StringBuilder();
            for (int i = 0; i < split.Length; i++)
            {
                if (i > 0)
                {
                    sb.Append(".");
                }
                string part = split[i];
                if (i <= shortIdx && part.Length >= 1)
                {
                    sb.Append(part[0]);
                }
                else
                {
                    sb.Append(part);
                }
            }
            return sb.ToString();
        }
    }
}
