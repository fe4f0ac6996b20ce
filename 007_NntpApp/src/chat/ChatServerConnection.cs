/*
 * Keeps one background connection to the chat server alive while at least one listener is
 * registered, and tears it down when the last one leaves. The singleton's constructor starts a
 * worker thread that loops through Wait, Connect, a receive session and Close. Any exception from
 * a session only raises the error count, which sets the pause before the next attempt. Incoming
 * messages update the shared user set and the message history, then go to every listener. The user
 * set, the listener list and the connect flag are guarded by locking this object, and Monitor
 * pulses on the same object wake the worker.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using NntpApp.util;
using NntpApp.nntp;
using NntpApp.nntp.chat;
using NntpApp.nntp.server;

namespace NntpApp.chat {
    public class ChatServerConnection {

        /// <summary>
        /// The worker thread starts as soon as this instance is first touched.
        /// </summary>
        public static readonly ChatServerConnection Instance = new ChatServerConnection();

        private RpcClient client;
        private bool isConnected = false;
        private bool doConnect = false;
        /// <summary>
        /// Number of failed sessions since the last received message; it drives GetWaitTime.
        /// </summary>
        private int errors = 0;
        public bool ShowAnonymousUsers = true;
        private Set<ChatUser> users = new Set<ChatUser>();
        private List<RpcClient.ChatMessageReceivedDlg> listeners = new List<RpcClient.ChatMessageReceivedDlg>();

        private ChatServerConnection() {
            ThreadUtil.StartThread("ChatServerConnection", Run);
        }

        public bool IsConnected {
            get { return isConnected; }
            set { isConnected = value; }
        }

        /// <summary>
        /// Copies the set under the lock so the anonymous filter and sort run without holding it.
        /// </summary>
        public ChatUser[] GetUserList() {
            List<ChatUser> us;
            lock (this) {
                us = new List<ChatUser>(users.GetEntries());
            }
            if (!ShowAnonymousUsers)
                us = RemoveAnonymous(us);
            us.Sort(ChatUser.SortAdminName);
            return us.ToArray();
        }

        /// <summary>
        /// A null listener is ignored, and the same delegate can be added more than once. The first
        /// listener wakes the worker.
        /// </summary>
        public void AddListener(RpcClient.ChatMessageReceivedDlg listener) {
            lock (this) {
                if (listener != null) {
                    listeners.Add(listener);
                    DoConnect(true);
                }
            }
        }

        /// <summary>
        /// The session is only marked unwanted once the list is empty.
        /// </summary>
        public void RemoveListener(RpcClient.ChatMessageReceivedDlg listener) {
            lock (this) {
                if (listener != null) {
                    listeners.Remove(listener);
                    DoConnect(listeners.Count > 0);
                }
            }
        }

        /// <summary>
        /// Only a change to true pulses the worker. A change to false does not interrupt the
        /// running session; Received reports it on the next message instead.
        /// </summary>
        private void DoConnect(bool doConnect) {
            lock (this) {
                if (this.doConnect == doConnect)
                    return;
                this.doConnect = doConnect;
                if (doConnect)
                    Monitor.PulseAll(this);
            }
        }

        /// <summary>
        /// The session is closed in the finally block even when ChatReceive throws, so the next
        /// loop iteration always builds a fresh client.
        /// </summary>
        private void Run() {
            while (true) {
                try {
                    Wait();
                    Connect();
                    try {
                        client.ChatReceive(new RpcClient.ChatMessageReceivedDlg(Received));
                    } finally {
                        Close();
                    }
                } catch (Exception) {
                    errors++;
                }
            }
        }

        /// <summary>
        /// Blocks until a connection is wanted, then applies the backoff. A TryConnect or a new
        /// listener pulse can cut the backoff short.
        /// </summary>
        private void Wait() {
            lock (this) {
                while (!doConnect)
                    Monitor.Wait(this);
            }
            TimeSpan time = GetWaitTime();
            if (time.TotalSeconds > 0) {
                lock (this) {
                    Monitor.Wait(this, time);
                }
            }
        }

        /// <summary>
        /// For example, 45 errors give a 1 second pause, 61 give 5 seconds, and 30 or fewer give
        /// none.
        /// </summary>
        private TimeSpan GetWaitTime() {
            if (errors > 60) {
                return new TimeSpan(0, 0, 5);
            } else if (errors > 30) {
                return new TimeSpan(0, 0, 1);
            }
            return new TimeSpan(0, 0, 0);
        }

        public void TryConnect() {
            lock (this) {
                Monitor.PulseAll(this);
            }
        }

        /// <summary>
        /// Any received message resets the error count, including keep-alives.
        /// </summary>
        private bool Received(ChatMessage msg) {
            errors = 0;

            if (msg.MessageType == ChatMessage.MessageTypeEnum.UserList) {
                lock (this) {
                    // A user list replaces the whole set, while join and leave messages edit it
                    // one user at a time.
                    users = new Set<ChatUser>(msg.UserList);
                }
            }
            if (msg.MessageType == ChatMessage.MessageTypeEnum.UserJoin) {
                lock (this) {
                    users.Add(new ChatUser(msg.User, msg.UserIsAdmin));
                }
            }
            if (msg.MessageType == ChatMessage.MessageTypeEnum.UserLeave) {
                lock (this) {
                    // Removal builds a new ChatUser from the message, so it relies on how ChatUser
                    // compares.
                    users.Remove(new ChatUser(msg.User, msg.UserIsAdmin));
                }
            }
            if (msg.MessageType == ChatMessage.MessageTypeEnum.Message
                    || msg.MessageType == ChatMessage.MessageTypeEnum.Comment
                    || msg.MessageType == ChatMessage.MessageTypeEnum.Rename) {
                ChatMessageHistory.Instance.AddMessage(msg);
            }
            // Listeners are called on this worker thread, not on the UI thread, on a copy of the
            // list taken under the lock.
            if (msg.MessageType != ChatMessage.MessageTypeEnum.KeepAlive) {
                RpcClient.ChatMessageReceivedDlg[] current;
                lock (this) {
                    current = listeners.ToArray();
                }
                foreach (RpcClient.ChatMessageReceivedDlg d in current)
                    d(msg);
            }
            if (msg.MessageType == ChatMessage.MessageTypeEnum.Rename) {
                ServerGarnefenRename.AddSearchResultFilter(msg.RenameGarnefen.GarnefenID, msg.RenameGarnefen.Title);
            }

            // Returns false once no listener wants the connection, and true otherwise.
            if (!doConnect)
                return false;
            return true;
        }

        private void Connect() {
            // A configured account connects to the group server, otherwise to the DB server.
            client = new RpcClient(AppConfig.Instance.IsAccountConfigured ? RpcClient.ServerType.Group : RpcClient.ServerType.DB);
            isConnected = true;
        }

        private void Close() {
            isConnected = false;
            if (client != null) {
                client.Close();
                client = null;
            }
        }

        private static bool IsAnonymous(string username) {
            return ChatUtil.IsAnonymous(username);
        }

        public static List<ChatUser> RemoveAnonymous(List<ChatUser> users) {
            List<ChatUser> list = new List<ChatUser>();
            foreach (ChatUser u in users) {
                if (!IsAnonymous(u.Nickname))
                    list.Add(u);
            }
            return list;
        }
    }
}
