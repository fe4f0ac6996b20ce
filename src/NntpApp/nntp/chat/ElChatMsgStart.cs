/*
 * Opens one chat message layout: it saves the current margins and narrows the right margin to the
 * username column. It then starts 5 pixels below the current Y. The public fields are shared with
 * the middle and end elements.
 */
using NntpApp.util;
using NntpApp.util.layout;
using NntpApp.nntp.chat;

namespace NntpApp.nntp.chat {
    /// <summary>
    /// Start of one message
    /// </summary>
    public class ElChatMsgStart : Element {

        public int oldLeft, oldRight;
        public int top, topStart;
        public int bottom;
        /// <summary>
        /// The X position that divides the username column from the message text column.
        /// </summary>
        public int seperator = 120;

        public ElChatMsgStart() {
            ToTextStr = "[";
        }

        public override void Layout(LayoutContext ctx) {
            top = ctx.CurY;
            topStart = top + 5;
            oldLeft = ctx.Left;
            oldRight = ctx.Right;
            ctx.Right = seperator - 5;
            ctx.LineHeight = 0;
            ctx.CurX = ctx.Left;
            ctx.CurY = topStart;
        }
    }
}
