/*
 * Holds one logged server action as a mutable record. Each record has an action name, a creation
 * time, three free-form string parameters, and the thread, file, group and user IDs the action
 * relates to. The string constants supply the known action names. The nested classes plug single
 * fields into DelegateComparer<ActionLog>, so lists of entries can be ordered by action, thread,
 * parameter or creation time.
 */
using System;

using NntpApp.util;

namespace NntpApp.nntp.server
{
    public class ActionLog
    {
        /// <summary>
        /// Action is a plain string, so nothing limits it to these constant values.
        /// </summary>
        public const string ActionRenameThread = "rename_thread";
        public const string ActionDeleteThumbnail = "delete_thumbnail";

        public const string ActionBanChatUser = "ban_chat_user";

        public const string ActionChatLink = "chat_link";
        public const string ActionComment = "comment";

        public const string ActionRequestBan = "request_ban";
        public const string ActionVoteResult = "vote_result";

        public const string ActionNewUpload = "new_upload";

        public long ID;
        public string Action;
        public DateTime Created;
        public string Param1, Param2, Param3;

        public long ThreadID;
        public long FileID;
        public long GroupID;
        public long UserID;

        public string SearchableText;

        /// <summary>
        /// Every other field keeps its default value: the IDs are zero, the strings are null and
        /// Created is DateTime.MinValue.
        /// </summary>
        public ActionLog()
        {
            SearchableText = null;
        }
    
        public class SortAction : DelegateComparer<ActionLog> 
        {
            public override IComparable Get(ActionLog log) { return log.Action; }
            public override IComparable Get2(ActionLog log) { return log.Created; }
        }
        /// <summary>
        /// Like SortAction, this overrides Get2 as well as Get and hands the comparer Created as a
        /// second value; the Param and Created sorters override Get only.
        /// </summary>
        public class SortThreadID : DelegateComparer<ActionLog> 
        {
            public override IComparable Get(ActionLog log) { return log.ThreadID; }
            public override IComparable Get2(ActionLog log) { return log.Created; }
        }
        public class SortParam1 : DelegateComparer<ActionLog> 
        {
            public override IComparable Get(ActionLog log) { return log.Param1; }
        }
        public class SortParam2 : DelegateComparer<ActionLog> 
        {
            public override IComparable Get(ActionLog log) { return log.Param2; }
        }
        public class SortParam3 : DelegateComparer<ActionLog> 
        {
            public override IComparable Get(ActionLog log) { return log.Param3; }
        }
        public class SortCreated : DelegateComparer<ActionLog> 
        {
            public override IComparable Get(ActionLog log) { return log.Created; }
        }
    }
}
