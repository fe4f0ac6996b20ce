/*
 * Switches the layout from the username column to the message text column, back at the message's
 * top. For example, with the default separator of 120, the username column's right edge of 115
 * gives a cursor X and left margin of 125.
 */
using NntpApp.util;
using NntpApp.util.layout;
using NntpApp.nntp.chat;

namespace NntpApp.nntp.chat {
    /// <summary>
    /// Between username and message text content of one message
    /// </summary>
    public class ElChatMsgMiddle : Element {

        private ElChatMsgStart start;

        public ElChatMsgMiddle(ElChatMsgStart start) {
            this.start = start;
            ToTextStr = "] ";
        }

        public override void Layout(LayoutContext ctx) {
            if (ctx.CurX > ctx.Left) {
                ctx.NextLine();
            }
            // Records where the username column ended, so the end element can compare it with the
            // text column.
            start.bottom = ctx.CurY;
            ctx.CurX = ctx.Right + 10;
            ctx.CurY = start.topStart;
            ctx.Left = start.seperator + 5;
            ctx.Right = start.oldRight - 10;
        }
    }
}
