/*
 * Closes one chat message layout: it moves past any partly filled line and sets the message bottom
 * to the lower of the username and text columns. It then restores the margins saved by the start
 * element and puts the cursor at that bottom.
 */
using System;
using NntpApp.util;
using NntpApp.util.layout;
using NntpApp.nntp.chat;

namespace NntpApp.nntp.chat {
    /// <summary>
    /// End of message text content for one message
    /// </summary>
    public class ElChatMsgEnd : Element {

        private ElChatMsgStart start;

        public ElChatMsgEnd(ElChatMsgStart start) {
            this.start = start;
            // In plain text output, a blank line separates messages.
            ToTextStr = "\r\n\r\n";
        }

        public override void Layout(LayoutContext ctx) {
            if (ctx.CurX > ctx.Left) {
                ctx.NextLine();
            }
            start.bottom = Math.Max(start.bottom, ctx.CurY);
            ctx.Left = start.oldLeft;
            ctx.Right = start.oldRight;
            ctx.CurX = ctx.Left;
            ctx.CurY = start.bottom;
        }
    }
}
