/*
 * Turns NFO text into layout elements on a LayoutControl. The text is normalized, then split at
 * web addresses and newsgroup names, and each run becomes a plain text element or an underlined
 * clickable link. Clicking a link opens the newsgroup through the application commands or, for
 * anything else, opens the URL.
 */
namespace NntpApp.nntp.nfo;
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using NntpApp.util;
using NntpApp.util.layout;

public class NfoToLayoutControl
{
    private LayoutControl layoutControl;
    private Font fontText;
    private Font fontTextUnderline;

    private NfoToLayoutControl(string nfoText, LayoutControl layoutControl)
    {
        this.layoutControl = layoutControl;

        // Normalizing first means tabs are already expanded to spaces before links are located.
        nfoText = CleanupText(nfoText);

        fontText = layoutControl.Font;
        // The converter owns this underline font, and the Disposed handler below releases it;
        // fontText is the control's own font and is not disposed here.
        fontTextUnderline = new Font(fontText, FontStyle.Underline);
        InitText(nfoText);
        layoutControl.Disposed += (_, _) =>
        {
            if (fontTextUnderline != null)
            {
                try { fontTextUnderline.Dispose(); } catch { }
            }
        };
    }

    public static void Convert(string nfoText, LayoutControl layoutControl)
    {
        // The new instance is not stored; it stays reachable through the Clicked handlers of its
        // link elements.
        new NfoToLayoutControl(nfoText, layoutControl);
    }

    private static string CleanupText(string text)
    {
        StringBuilder sb = new StringBuilder();
        int curCol = 0;

        foreach (char c in text)
        {
            if (c == '\r') continue;
            if (c == '\n')
            {
                sb.Append('\n');
                curCol = 0;
                continue;
            }
            if (c == ' ')
            {
                sb.Append(' ');
                curCol++;
                continue;
            }
            if (c == '\t')
            {
                // Tabs expand to the next multiple of eight columns: at column 3, plus is 5 and
                // the text reaches column 8; at column 8, a full eight spaces are added.
                int plus = 8 - (curCol % 8);
                for (int i = 0; i < plus; i++) sb.Append(' ');
                curCol += plus;
                continue;
            }
            // Other whitespace and control characters are dropped without advancing the column.
            if (c < ' ' || Char.IsWhiteSpace(c) || Char.IsControl(c))
                continue;
            sb.Append(c);
            curCol++;
        }

        return sb.ToString();
    }

    private void InitText(string text)
    {
        List<Element> els = new List<Element>();

        els.Add(new ElMargin(15));
        els.Add(new ElVSpace(15));

        int pos = 0;
        while (true)
        {
            // Plain text and link runs alternate: each link starts at a marker found by FindLink
            // and ends at the next whitespace, and pos then jumps past it.
            int link = FindLink(text, pos);
            if (link == -1)
            {
                if (pos < text.Length)
                    AddText(els, text.Substring(pos));
                break;
            }

            AddText(els, text.Substring(pos, link - pos));
            int end = FindEnd(text, link);

            string orgText = text.Substring(link, end - link);
            AddLink(els, orgText);

            pos = end;
        }

        layoutControl.AddElements(els);
    }

    private void AddText(List<Element> els, string txt)
    {
        if (txt.Length > 0)
        {
            ElText el = new ElText(fontText, txt);
            el.LineSpacing = 0;
            els.Add(el);
        }
    }

    private void AddLink(List<Element> els, string link)
    {
        if (link.Length > 0)
        {
            ElLink el = new ElLink(fontTextUnderline, link);
            el.LineSpacing = 0;

            el.Param = link;
            el.Clicked += el_Clicked;
            els.Add(el);
        }
    }

    private int FindLink(string line, int start)
    {
        if (start >= line.Length)
            return -1;

        int link = line.IndexOf("http://", start);
        int group = line.IndexOf("alt.binaries.", start);
        // Returns whichever marker comes first, or -1 only when neither occurs at or after start.
        if (link == -1 || (group != -1 && group < link))
            return group;

        return link;
    }

    private int FindEnd(string line, int idx)
    {
        for (int i = idx; i < line.Length; i++)
            if (Char.IsWhiteSpace(line, i))
                return i;
        return line.Length;
    }

    private void el_Clicked(string text, object param)
    {
        OpenLink((string)param);
    }

    private void OpenLink(string link)
    {
        if (StringUtil.IsNotEmpty(link))
        {
            // Newsgroup names found by FindLink start with alt.binaries., so they go to
            // OpenNewsgroup; everything else is opened as a URL.
            if (link.StartsWith("alt.binaries"))
            {
                AppCommands.Instance.OpenNewsgroup(link);
            }
            else
            {
                WinUtil.OpenURL(link);
            }
        }
    }
}
