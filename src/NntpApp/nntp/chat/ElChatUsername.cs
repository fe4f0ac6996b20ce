/*
 * A link element for a chat username that keeps the raw username apart from its displayed text.
 */
using System.Drawing;
using NntpApp.util;
using NntpApp.util.layout;

namespace NntpApp.nntp.chat {
    public class ElChatUsername : ElLink {
        public string Username;

        public ElChatUsername(Font font, string text, string username) : base(font, text) {
            ColorTextMouseOver = Color.DarkRed;
            Username = username;
        }
    }
}
