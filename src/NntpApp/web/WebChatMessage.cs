/*
 * Turns one chat message into HTML in nested passes: links are split out first, the text between
 * links is searched for @nicknames, the text between nicknames for smileys, and whatever remains
 * is HTML-escaped. Each pass finds the first match, sends the text before it to the next pass
 * down, writes the match, and loops on the rest of the string. The three public collections are
 * read during formatting to decide nickname colours, how a link is shown, and which links stay
 * plain text.
 */
using System;
using System.Collections.Generic;
using System.Text;

// namespaces
using NntpApp;
using NntpApp.nntp;
using NntpApp.util;
using NntpApp.nntp.chat;

namespace NntpApp.web
{
    // WebChatMessage
    public class WebChatMessage
    {
        /// <summary>
        /// Keys are the nicknames FindNickname looks for after an '@'. The value is passed to
        /// WebNntpUtil.GetColor to pick the colour of the mention.
        /// </summary>
        public Dictionary<string, int> usernameToColor = new Dictionary<string, int>();
        /// <summary>
        /// Keyed by the link text exactly as it appears in the message. A key whose value is null
        /// is allowed, and the link then keeps its raw text.
        /// </summary>
        public Dictionary<string, Garnefen> linkToGarnefen = new Dictionary<string, Garnefen>();
        /// <summary>
        /// A link found here is written as escaped plain text with no anchor around it.
        /// </summary>
        public Set<string> disabledLinks = new Set<string>();

        public WebChatMessage()
        {
        }

        public string Format(string msg)
        {
            // A null message gives an empty string rather than an exception.
            if (msg == null)
                return "";

            StringBuilder b = new StringBuilder();
            FormatA(b, msg);
            return b.ToString();
        }

        private void FormatA(StringBuilder buf, string txt)
        {
            while (txt.Length > 0)
            {
                int idx;
                int len;
                // FindLink gives the href to use and, through idx and len, where the matched text
                // sits in txt. A null result means no link is left, so the rest goes to the
                // nickname pass.
                string webLink = FindLinkUtil.FindLink(txt, out idx, out len);
                if (webLink == null)
                {
                    FormatB(buf, txt);
                    break;
                }

                // The link as typed is the key for disabledLinks and linkToGarnefen. webLink is
                // used only as the href.
                string origLink = txt.Substring(idx, len);

                FormatB(buf, txt.Substring(0, idx));
                AddLink(buf, origLink, webLink);

                // For example, "see L ok" sends "see " to FormatB, L to AddLink, and loops once
                // more on " ok".
                txt = txt.Substring(idx + len);
            }
        }
        private void AddLink(StringBuilder buf, string origLink, string webLink)
        {
            string txt = origLink;
            string icon = null;

            if (disabledLinks != null && disabledLinks.Contains(origLink))
            {
                buf.Append(HttpUtil.Escape(origLink));
                return;
            }

            // A known garnefen shows its title and icon in place of the raw link. A null map
            // entry keeps the raw link text.
            if (icon == null && linkToGarnefen.ContainsKey(origLink))
            {
                Garnefen fg = linkToGarnefen[origLink];

                if (fg != null)
                {
                    txt = fg.Title;
                    icon = WebNntpUtil.GetGarnefenIcon(fg);
                }
            }

            if (icon == null)
            {
                // A search link is tried only when no garnefen icon was found. It shows the search
                // text with the search icon.
                Link link = LinkFactory.Instance.ParseLink(origLink);
                if (link != null && link.IsSearch)
                {
                    txt = link.SearchQuery.SearchText;
                    icon = "search2.png";
                }
            }

            // The anchor is padded with a space on each side, so it stays apart from the text
            // around it.
            buf.Append(" <a href=\"" + HttpUtil.Escape(webLink) + "\">");
            if (icon != null)
                buf.Append("<img src=\"/res/" + WebTheme.Current.ID + "/" + icon + "\" border=0> ");
            buf.Append(HttpUtil.Escape(txt));
            buf.Append("</a> ");
        }
        private void FormatB(StringBuilder buf, string txt)
        {
            while (txt.Length > 0)
            {
                // find nickname
                int idx;
                int len;
                string found = FindNickname(txt, out idx, out len);
                if (found != null)
                {
                    FormatC(buf, txt.Substring(0, idx));
                    // The indexer cannot miss here, because FindNickname only returns keys of
                    // usernameToColor.
                    int color = usernameToColor[found];
                    // The mention is written with its '@' and coloured. The '@' is counted in len,
                    // so it is consumed from txt.
                    buf.Append("<font color=\"" + WebNntpUtil.GetColor(color) + "\">@" + HttpUtil.Escape(found) + "</font>");
                    txt = txt.Substring(idx + len);
                }
                else
                {
                    FormatC(buf, txt);
                    break;
                }
            }
        }
        private void FormatC(StringBuilder buf, string txt)
        {
            int idx;
            int len;

            while (txt.Length > 0)
            {
                // find smiley
                string auto = WebSmiley.Instance.FindSmiley(txt, out idx, out len);
                if (auto != null)
                {
                    FormatD(buf, txt.Substring(0, idx));
                    buf.Append(WebUtil.Image(auto, txt.Substring(idx, len)));
                    txt = txt.Substring(idx + len);
                }
                else
                {
                    FormatD(buf, txt);
                    break;
                }
            }
        }
        private void FormatD(StringBuilder buf, string txt)
        {
            if (txt.Length == 0)
                return;

            buf.Append(HttpUtil.Escape(txt));
        }

        private string FindNickname(string txt, out int off, out int len)
        {
            off = 0;
            len = 0;

            for (int i = 0; i < txt.Length; i++)
            {
                if (txt[i] == '@')
                {
                    // check for nicknames
                    string rem = txt.Substring(i + 1);

                    string auto = null;
                    foreach (string nick in usernameToColor.Keys)
                    {
                        // StartsWith uses the current culture's comparison, and it is
                        // case-sensitive.
                        if (rem.StartsWith(nick))
                        {
                            if (auto == null || nick.Length > auto.Length)
                                auto = nick;
                        }
                    }

                    if (auto != null)
                    {
                        off = i;
                        len = 1 + auto.Length;
                        return auto;
                    }
                }
            }

            return null;
        }
    }
}
