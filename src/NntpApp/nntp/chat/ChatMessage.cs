/*
 * Holds one chat event as public fields that callers fill in directly. MessageType decides which
 * field groups apply, such as the user list, ban vote, comment or rename fields. The constructor
 * sets only display defaults and the receive time.
 */
using System;

using NntpApp.util;

namespace NntpApp.nntp.chat {
    public class ChatMessage {

        #region Enums

        /// <summary>
        /// Numbering starts at 1, so each later member counts up from there (UserEnter is 2, Ping
        /// is 5). The default value 0 matches no member.
        /// </summary>
        public enum MessageTypeEnum {
            Message = 1,
            UserEnter,
            UserLeave,
            UserList,
            Ping,
            PingPong,
            PrivateMessage,
            BannedUser,
            BanVote,
            Comment,
            Filetransfer,
            Welcome,
            RequestBan,
            NickChanged,
            RenameGarnefen,
            Notify,
            ChatModMessage
        }
        #endregion Enums

        #region Constructor
        /// <summary>
        /// MessageType is not assigned here, so a new instance holds 0 until a caller sets it.
        /// </summary>
        public ChatMessage() {
            UserIsAdmin = false;
            ShowDate = false;
            ShowTime = false;
            IsColor = false;
            Color = ChatUtil.DefaultUserColor;
            DateReceived = DateTime.Now;
        }
        #endregion Constructor

        #region Fields
        public MessageTypeEnum MessageType;
        public string User;
        public bool UserIsAdmin;
        public string Message;

        public long RoomID;
        public XImage Image;
        public Set<String> SpamLinks;
        public Map<string, Garnefen> LinkToThread;

        // for UserList
        public ChatUser[] UserList;

        // for Ban Votes
        public long VoteID;
        public string VoteBanUser;
        public int VoteTime;
        /// <summary>
        /// Nested messages can carry their own histories, so this structure can be recursive.
        /// </summary>
        public ChatMessage[] VoteMessageHistory;

        // for comments
        public Garnefen CommentThread;
        public long CommentThreadID;
        public string CommentThreadTitle;
        public string CommentUser;
        public int CommentRating;
        public string CommentText;

        // garnefen renames
        public Garnefen RenameGarnefen;

        public long CommentID;

        public bool ShowDate;
        public bool ShowTime;
        /// <summary>
        /// Not set by the constructor, so Date stays DateTime.MinValue unless assigned.
        /// </summary>
        public DateTime Date;
        public bool IsColor;
        public XColor Color;

        /// <summary>
        /// Set from DateTime.Now in the constructor, so it holds local time at construction.
        /// </summary>
        public DateTime DateReceived;

        #endregion Fields
    }
}
