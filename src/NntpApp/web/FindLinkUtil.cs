using System;
using NntpApp.nntp;

namespace NntpApp.web
{
  /// <summary>
  /// Finds the first recognised link in text and maps it to a local URL. Links under /link/,
  /// /newsgroup/ and /redirect/ are handled by this application.
  /// </summary>
  public class FindLinkUtil
  {
    public FindLinkUtil()
    {
    }

    /// <summary>
    /// Find link in text.
    /// </summary>
    /// <param name="txt">input text</param>
    /// <param name="off">offset where link was found</param>
    /// <param name="len">length of link</param>
    /// <returns>URL or null, if not found</returns>
    public static string FindLink(string txt, out int off, out int len)
    {
      off = 0;
      len = 0;

      // find first link occurence
      off = FirstIndexOf(txt, LinkStart);
      if (off == -1)
        return null;

      // find link end
      int off2 = util.LinkUtil.FindLinkEnd(txt, off);
      if (off2 == -1)
        return null;

      // len spans the raw link in txt, not the translated URL, so callers can replace exactly that
      // span.
      len = off2 - off;
      return TranslateLink(txt.Substring(off, len));
    }

    /// <summary>
    /// Translate URL/link
    /// </summary>
    /// <param name="link">original link</param>
    /// <returns>URL</returns>
    private static string TranslateLink(string link)
    {
      if (link == null)
        return null;
      if (link.StartsWith("zalrador:"))
        return "/link/" + link;
      if (link.StartsWith("alt.binaries."))
        return "/newsgroup/" + link;
      // "news:alt.x" becomes "/newsgroup/alt.x".
      if (link.StartsWith("news:"))
        return "/newsgroup/" + link.Substring("news:".Length);
      if (link.StartsWith("www."))
        link = "http://" + link;
      if (link.StartsWith("http://") || link.StartsWith("https://"))
        return "/redirect/" + link;

      return link;
    }


    /// <summary>
    /// First IndexOf()-occurence of text in findlist.
    /// </summary>
    /// <param name="txt">input-text</param>
    /// <param name="findList">list of searched texts</param>
    /// <returns>index or -1, if nothing found</returns>
    private static int FirstIndexOf(string txt, string[] findList)
    {
      int off = -1;
      foreach (string find in findList)
      {
        int tmp;
        tmp = txt.IndexOf(find);
        if (tmp != -1)
        {
          // Keeps the smallest non-negative index; -1 stays only if no entry matched.
          if (off == -1 || tmp < off)
            off = tmp;
        }
      }
      return off;
    }

    private static string[] LinkStart = new string[] { 
      "http://", 
      "www.", 
      "https://",
      "ftp://", 
      "zalrador:",
      "news:",
      "ed2k://", 
      "magnet:?", 
      "alt.binaries." 
    };
  }
}
