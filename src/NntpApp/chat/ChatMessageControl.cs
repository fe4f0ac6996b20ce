/*
 * A message control whose setup is supplied by AppSpecific for chat use.
 */
using NntpApp.nntp.chat;
using NntpApp.nntp;

namespace NntpApp.chat {
    public class ChatMessageControl : MessageControl {

        public ChatMessageControl() {
            AppSpecific.Instance.ConfigureChatMessageControl(this);
        }
    }
}
