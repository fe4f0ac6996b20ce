/*
 * Keeps one background connection that receives chat messages, but only while at least one UI
 * listener is registered. The connection thread loops: it waits until a listener is registered,
 * waits out any error backoff, then connects and blocks receiving messages. Each received message
 * updates the shared user list, message history and ignore list, is forwarded to the listeners,
 * and may open private-chat or ban-vote windows on the UI thread. State shared between the
 * connection thread and callers is guarded by locking on this instance, and the same monitor is
 * used to wake the waiting thread.
 */
using System;
using System.Collections.Generic;
using NntpApp.nntp.server;
using System.Windows.Forms;
using System.Threading;
using System.ComponentModel;
using NntpApp.forms;
using NntpApp.util;

namespace NntpApp.nntp.chat {
    /// <summary>
    /// A single shared instance is created eagerly, which also starts the connection thread.
    /// </summary>
    public class ChatServerConnection {

        public static readonly ChatServerConnection Instance = new ChatServerConnection();

        /// <summary>
        /// Read by GetUserList; when false, users that ChatUtil.IsAnonymous reports as anonymous
        /// are filtered out.
        /// </summary>
        public bool ShowAnonymousUsers = true;

        /// <summary>
        /// Set by StopConnection; RunConnection checks it before each connection attempt.
        /// </summary>
        private bool shutdown = false;

        private Thread thread = null;

        private RpcClient reader = null;

        /// <summary>
        /// Replaced wholesale by a UserList message and edited by enter and leave messages, always
        /// under the lock.
        /// </summary>
        private Set<ChatUser> list = new Set<ChatUser>();

        /// <summary>
        /// Open private-chat windows keyed by nickname, so one user never gets two windows.
        /// </summary>
        private Map<string, ChatPrivateMessageForm> pchats = new Map<string, ChatPrivateMessageForm>();

        private bool connected = false;

        /// <summary>
        /// Despite the name, true means the connection should run: WaitForResume blocks until it is
        /// true, and it is true exactly while listeners are registered.
        /// </summary>
        private bool paused = false;

        /// <summary>
        /// Consecutive failed connection attempts; reset to zero by every received message and used
        /// to pick the backoff delay.
        /// </summary>
        private int con_error_count = 0;

        private List<RpcClient.ChatMessageReceivedDlg> _listeners = new List<RpcClient.ChatMessageReceivedDlg>();

        private ChatServerConnection() {
            thread = ThreadUtil.StartThread("Chat server connection", new ThreadStart(RunConnection), new ThreadStop(StopConnection));
        }

        public bool IsConnected {
            get { return connected; }
            set { connected = value; }
        }

        public ChatUser[] GetUserList() {
            List<ChatUser> users;

            // The entries are copied under the lock, so filtering and sorting happen on a private
            // list while the receive thread may replace the set.
            lock (this) {
                users = new List<ChatUser>(list.GetEntries());
            }

            if (!ShowAnonymousUsers) {
                users = RemoveAnonymous(users);
            }
            users.Sort(ChatUser.SortAdminName);

            return users.ToArray();
        }

        public void AddListener(RpcClient.ChatMessageReceivedDlg listener) {
            lock (this) {
                if (listener != null) {
                    _listeners.Add(listener);
                    // Registering any listener wakes the connection thread.
                    SetPause(true);
                }
            }
        }

        public void RemoveListener(RpcClient.ChatMessageReceivedDlg listener) {
            lock (this) {
                if (listener != null) {
                    _listeners.Remove(listener);
                    // Removing the last listener sets the flag to false, which stops new
                    // connection attempts once the current one ends.
                    SetPause(_listeners.Count > 0);
                }
            }
        }

        private void SetPause(bool p) {
            lock (this) {
                if (paused == p) {
                    return;
                }
                paused = p;
                // Only the change to true needs a pulse, since that is the only transition a
                // waiter in WaitForResume is blocked on.
                if (p) {
                    Monitor.PulseAll(this);
                }
            }
        }

        private void RunConnection() {
            while (!shutdown) {
                // Any failure, including the ThreadInterruptedException raised by StopConnection,
                // lands in the catch; after an interrupt the loop ends because shutdown is already
                // set.
                try {
                    WaitForResume();
                    WaitIfErrorBackoff();
                    ConnectAndRunLoop();
                } catch (Exception) {
                    // ignore error

                    con_error_count++;
                }
            }
        }

        private void StopConnection(Thread stoppedThread) {
            shutdown = true;
            // Interrupting breaks the thread out of Monitor.Wait, so shutdown is not delayed by an
            // idle wait or a backoff.
            stoppedThread.Interrupt();
        }

        private void WaitForResume() {
            lock (this) {
                // Loops rather than waiting once, because TryConnect and backoff pulses also wake
                // this wait while the flag may still be false.
                while (!paused) {
                    Monitor.Wait(this);
                }
            }
        }

        private void WaitIfErrorBackoff() {
            TimeSpan ttw = ComputeErrorBackoffWaitTime();
            if (ttw.TotalSeconds > 0) {
                lock (this) {
                    // A timed wait rather than a sleep, so TryConnect can cut the backoff short.
                    Monitor.Wait(this, ttw);
                }
            }
        }

        /// <summary>
        /// For example, 31 to 60 consecutive failures give a 1 second wait, 61 or more give 5
        /// seconds, and 30 or fewer retry at once.
        /// </summary>
        private TimeSpan ComputeErrorBackoffWaitTime() {
            if (con_error_count > 60) {
                return new TimeSpan(0, 0, 5);
            }
            if (con_error_count > 30) {
                return new TimeSpan(0, 0, 1);
            }
            return new TimeSpan(0, 0, 0);
        }

        public void TryConnect() {
            // Wakes the thread from either wait so it retries without waiting out the backoff.
            lock (this) {
                Monitor.PulseAll(this);
            }
        }

        /// <summary>
        /// Runs on the connection thread for each message and returns the current flag to
        /// ChatReceive.
        /// </summary>
        private bool OnChatMessage(ChatMessage msg) {
            con_error_count = 0;

            // init list
            if (msg.MessageType == ChatMessage.MessageTypeEnum.UserList) {
                lock (this) {
                    list = new Set<ChatUser>(msg.UserList);
                }
            }

            // user joins
            if (msg.MessageType == ChatMessage.MessageTypeEnum.UserEnter) {
                lock (this) {
                    // Adds and removals build a fresh ChatUser, so they match entries by
                    // ChatUser's own equality rather than by reference.
                    list.Add(new ChatUser(msg.User, msg.UserIsAdmin));
                }
            }

            // user leaves
            if (msg.MessageType == ChatMessage.MessageTypeEnum.UserLeave) {
                lock (this) {
                    list.Remove(new ChatUser(msg.User, msg.UserIsAdmin));
                }
            }

            if (msg.MessageType == ChatMessage.MessageTypeEnum.Message
                ||
                msg.MessageType == ChatMessage.MessageTypeEnum.Comment
                ||
                msg.MessageType == ChatMessage.MessageTypeEnum.RenameGarnefen)
            {
                ChatMessageHistory.Instance.AddMessage(msg);
            }

            //ignoring
            if (msg.MessageType == ChatMessage.MessageTypeEnum.NickChanged
                &&
                ChatIgnoreUser.Instance.IsIgnored(msg.User)) {
                // When an ignored user changes nickname, the value in msg.Message is ignored as
                // well, keeping the ignore in effect.
                ChatIgnoreUser.Instance.IgnoreUser(msg.Message);
            }

            // notify ui
            if (msg.MessageType != ChatMessage.MessageTypeEnum.Ping) {
                RpcClient.ChatMessageReceivedDlg[] current;
                lock (this) {
                    // Listeners are copied under the lock and invoked outside it, so a listener
                    // may add or remove listeners while being notified.
                    current = _listeners.ToArray();
                }
                foreach (RpcClient.ChatMessageReceivedDlg listener in current) {
                    listener.Invoke(msg);
                }
            }

            // private message request
            if (msg.MessageType == ChatMessage.MessageTypeEnum.PrivateMessage) {
                // Opens or reuses the sender's window; the message is only handed over when the
                // window is newly created.
                OpenPrivateChat(msg.User, msg, false);
            }
            
            if (msg.MessageType == ChatMessage.MessageTypeEnum.BanVote) {
                ShowBanVoteDialog(msg);
            }

            if (msg.MessageType == ChatMessage.MessageTypeEnum.RenameGarnefen) {
                ServerGarnefenRename.AddSearchResultFilter(msg.RenameGarnefen.GarnefenID, msg.RenameGarnefen.Title);
            }

            return paused;
        }

        private void ConnectAndRunLoop() {
            // Without a configured account the read-only chat server type is used.
            reader = new RpcClient(!AppConfig.Instance.IsAccountConfigured ? RpcClient.ServerType.ChatRead : RpcClient.ServerType.Default);

            connected = true;

            try {
                reader.ChatReceive(new RpcClient.ChatMessageReceivedDlg(this.OnChatMessage));
            } finally {
                // The reader is closed and the connected flag cleared however ChatReceive ends,
                // including by exception.
                CloseConnection();
            }
        }

        private void CloseConnection() {
            connected = false;
            if (reader != null) {
                reader.Close();
                reader = null;
            }
        }

        private delegate void ShowBanVoteDialogDlg(ChatMessage msg);

        private void ShowBanVoteDialog(ChatMessage msg) {
            try {
                // Ban votes are shown only while the chat tab is selected; otherwise they are
                // dropped.
                if (!ZalraDor.forms.ZalraDorForm.Instance.IsChatTabSelected()) {
                    return;
                }
                // Invoke marshals the window creation onto the UI thread, since this runs on the
                // connection thread.
                ZalraDor.forms.ZalraDorForm.Instance.Invoke(new ShowBanVoteDialogDlg(RealShowBanVoteDialog), new object[] { msg });
            } catch (Exception e) {
                AppLog.Log(e);
            }
        }

        private void RealShowBanVoteDialog(ChatMessage msg) {
            try {
                ChatBanVoteForm frm = new ChatBanVoteForm(msg);
                frm.Show();
            } catch (Exception) {
            }
        }

        public void OpenPrivateChat(string user, bool isInitiator) {
            if (user != null) {
                OpenPrivateChat(user, null, isInitiator);
            }
        }

        public void OpenPrivateChat(string user, ChatMessage msg, bool isInitiator) {
            try {
                // security checks
                if (user == null) {
                    return;
                }
                // Ignored users never get a window, and, unless developer features are on, a user
                // cannot open a chat with their own nickname.
                if (ChatIgnoreUser.Instance.IsIgnored(user)) {
                    return;
                }
                if (!Settings.DeveloperFeaturesEnabled && user == ChatUtil.GetNickname()) {
                    return;
                }

                // Forms must be created and shown on the main thread; this waits for that to
                // finish before returning.
                ThreadUtilWindows.RunInMainThreadWait(delegate() {
                    try {
                        lock (this) {
                            ChatPrivateMessageForm form = pchats[user];
                            // A window that was disposed without its entry being removed is
                            // dropped and replaced by a new one.
                            if (form != null && form.IsDisposed) {
                                pchats.Remove(user);
                                form = null;
                            }
                            if (form == null) {
                                form = new ChatPrivateMessageForm(user, isInitiator);
                                form.Closing += new CancelEventHandler(OnPrivateChatClose);
                                pchats[user] = form;
                                if (msg != null) {
                                    form.MessageReceived(msg);
                                }
                                // Incoming chats may open minimized depending on configuration;
                                // chats the user starts always open normally.
                                if (!isInitiator && AppConfig.Instance.GetPrivateMsgMimimized()) {
                                    form.WindowState = FormWindowState.Minimized;
                                }
                                form.Show();
                            } else {
                                // An existing window is only restored and raised when the local
                                // user started the chat, so incoming messages do not steal focus.
                                if (isInitiator) {
                                    if (form.WindowState == FormWindowState.Minimized) {
                                        form.WindowState = FormWindowState.Normal;
                                    }
                                    form.BringToFront();
                                }
                            }
                        }
                    } catch (Exception e) {
                        AppLog.Log(e);
                    }
                });

            } catch (Exception e) {
                AppLog.Log(e);
            }
        }

        void OnPrivateChatClose(object sender, CancelEventArgs e) {
            lock (this) {
                if (!(sender is ChatPrivateMessageForm)) {
                    return;
                }
                ChatPrivateMessageForm form = (ChatPrivateMessageForm)sender;
                // Removing the entry on closing lets the next OpenPrivateChat for this user create
                // a fresh window.
                pchats.Remove(form.User);
            }
        }

        // convenience
        public static List<ChatUser> RemoveAnonymous(List<ChatUser> users) {
            // Builds and returns a new list; the list passed in is left unchanged.
            List<ChatUser> users2 = new List<ChatUser>();
            foreach (ChatUser user in users) {
                if (!ChatUtil.IsAnonymous(user.Nickname)) {
                    users2.Add(user);
                }
            }
            return users2;
        }

    }

}
