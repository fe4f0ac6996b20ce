/*
 * Runs one chat room view with a message pane, an input box and a user table. The constructor
 * registers gDlg with ChatServerConnection. DoMessageReceived passes each incoming message through
 * Invoke, so DoMessageReceivedLater runs on the control's thread and branches on the message type.
 * Each branch updates the user table, the knownUsers set, the two rename-tracking sets and the
 * message view in its own way. Outgoing text goes through CheckWrite, ChatUtil.NormalizeMessage
 * and ChatUtilWindows.SendMessage. Context menu items are shown or hidden per popup from admin
 * flags and server permissions, and Dispose removes the listener the constructor added.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using NntpApp.nntp;
using NntpApp.nntp.config;
using NntpApp.nntp.server;
using NntpApp.util;
using NntpApp.controls;

namespace NntpApp.nntp.chat
{
    public class ChatTab : System.Windows.Forms.UserControl, NntpApp.nntp.config.IConfigTargetTab, NntpApp.controls.XTabControl.TabSelectedListener
    {

        /// <summary>
        /// Holds localized strings under "Chat.ChatTab": menu captions, the column title, the user
        /// count format and the unsubscribe dialog texts.
        /// </summary>
        private static XResource resource = new XResource("Chat.ChatTab");
        /// <summary>
        /// Kept in a field so that Dispose passes the same delegate instance to RemoveListener that
        /// the constructor passed to AddListener.
        /// </summary>
        private NntpApp.nntp.server.RpcClient.ChatMessageReceivedDlg gDlg;
        /// <summary>
        /// Names seen as senders of Message or RenameGarnefen messages or as the CommentUser of a
        /// Comment; the first time a name is added, the table rows with that nickname are marked
        /// active.
        /// </summary>
        private Set<string> knownUsers = new Set<string>();
        private ChatMessageControl chatContent;
        private System.Windows.Forms.TextBox textBox;
        private Panel panelChatContent;

        private System.ComponentModel.Container components = null;
        private ContextMenu contextMenu1;
        private MenuItem menuSendPrivateChat;
        private MenuItem menuSendFile;
        private MenuItem menuProposeBan;
        private MenuItem menuBlockUser;
        private LinkLabel linkLabelSmiley;
        private NntpApp.controls.TableChatUser tableChatUsers;
        private MenuItem menuHeader;
        private MenuItem menuBanUser;
        private ContextMenu contextMenu2;
        private MenuItem menuServerSettings;
        private MenuItem menuUnsubscribe;
        private MenuItem menuSetChatAdmin;
        private MenuItem menuChatSetWelcome;
        private Label labelMessage;
        /// <summary>
        /// Holds the message text of each NickChanged message; the next UserEnter with that name is
        /// consumed silently and removes it.
        /// </summary>
        private Set<string> unsubscribed = new Set<string>();
        /// <summary>
        /// Holds the sender of each NickChanged message; the next UserLeave for that name is
        /// consumed silently and removes it.
        /// </summary>
        private Set<string> xEditUsers = new Set<string>();
        /// <summary>
        /// Passed by ref to ChatUtilWindows.SetReplyToUser, which can read and replace the
        /// remembered reply target between clicks.
        /// </summary>
        private string replyToUser = null;
        /// <summary>
        /// Input length seen at the previous TextChanged, used to detect growth and the step from
        /// empty to non-empty.
        /// </summary>
        private int textBoxOldLength = 0;

        public ChatTab()
        {
            // Any exception here is logged and swallowed, so a failure leaves the tab partly set
            // up, for example without the listener or translated menus.
            try
            {
                // Must run first: every later step uses the controls and menus it creates.
                InitializeComponent();

                // handle background messages
                gDlg = new NntpApp.nntp.server.RpcClient.ChatMessageReceivedDlg(DoMessageReceived);

                // The user table is filled from a synchronous GetUserList call before the listener
                // is added; list changes after that arrive as UserList, UserEnter and UserLeave
                // messages.
                this.chatContent.HighlightMessagesForMe = true;
                this.chatContent.HighlightMyMessages = true;

                // get users from server
                InitUsers(ChatServerConnection.Instance.GetUserList());

                // receive messages in background
                ChatServerConnection.Instance.AddListener(gDlg);

                // When the user is both a chat admin and an admin, the second block runs last and
                // makes the welcome and unsubscribe items visible again.
                if (Program.IsChatAdmin)
                {
                    this.menuBanUser.Visible = true;
                    this.ContextMenu = this.contextMenu2;

                    this.menuChatSetWelcome.Visible = false;
                    this.menuUnsubscribe.Visible = false;
                    this.menuServerSettings.Visible = true;
                }

                if (Program.IsAdmin)
                {
                    this.ContextMenu = this.contextMenu2;
                    this.menuChatSetWelcome.Visible = true;
                    this.menuUnsubscribe.Visible = true;
                    this.menuServerSettings.Visible = true;
                }

                this.chatContent.UserClicked += new NntpApp.nntp.chat.ChatMessageControl.UserClickedDlg(DoUserClick);

                this.chatContent.AllowTimestamp = true;
                this.chatContent.ShowFollowDiscussion = true;

                // The table has no rows yet, so this first call sets the label to empty unless
                // InitUsers has already filled the table.
                UpdateUserCount();

                InitUserTable();

                ((NntpApp.controls.Table<ChatUser>)this.tableChatUsers).CaptureFocus = false;

                WinUtil.Translate(resource, this.menuSendPrivateChat, "Menu.SendPrivateChat");
                WinUtil.Translate(resource, this.menuSendFile, "Menu.SendFile");
                WinUtil.Translate(resource, this.menuBlockUser, "Menu.BlockUser");
                WinUtil.Translate(resource, this.menuProposeBan, "Menu.ProposeBan");
                WinUtil.Translate(resource, this.menuBanUser, "Menu.BanUser");
                WinUtil.Translate(resource, this.menuChatSetWelcome, "Menu.ChatSetWelcome");
                WinUtil.Translate(resource, this.menuSetChatAdmin, "Menu.SetChatAdmin");
                WinUtil.Translate(resource, this.menuUnsubscribe, "Menu.Unsubscribe");
                WinUtil.Translate(resource, this.menuServerSettings, "Menu.ServerSettings");
                WinUtil.Translate(resource, new Control[] { this.linkLabelSmiley });

                WinUtil.InitColors(this);
            }
            catch (System.Exception e)
            {
                AppLog.Log("NNTP_ChatTab_1", e);
            }

        }

        /// <summary>
        /// Defines the single nickname column, fixed in place, order and width, and colors each
        /// cell through UserTableGetTextStyle.
        /// </summary>
        private void InitUserTable()
        {
            Table<ChatUser>.Column columnNickname = tableChatUsers.AddColumn("Nickname", resource["Column.Nickname"], 100);
            columnNickname.AddTextStyle(new Table<ChatUser>.GetTextStyle(UserTableGetTextStyle));
            columnNickname.CanSort = false;
            columnNickname.CanMove = false;
            columnNickname.CanResize = false;

            // Saved column settings are read under the key "UserInfoColumns" once the column has
            // been defined.
            tableChatUsers.LoadConfig("UserInfoColumns");
        }

        /// <summary>
        /// The first matching rule sets the color: admin, then anonymous, then known, then
        /// inactive. An anonymous admin therefore shows DarkBlue, and an active user who matches no
        /// rule keeps the default color.
        /// </summary>
        private XTextStyle UserTableGetTextStyle(ChatUser user)
        {
            XTextStyle res = new XTextStyle(user.Nickname);
            if (user.IsAdmin)
                res.Color = XColor.DarkBlue;
            else if (user.IsAnonymous)
                res.Color = XColor.DimGray;
            else if (user.IsKnown)
                res.Color = XColor.DarkGreen;
            else if (! user.IsActive)
                res.Color = XColor.DimGray;
            return res;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unregisters the callback so the connection stops routing messages into this
                // control once it is disposed.
                ChatServerConnection.Instance.RemoveListener(gDlg);
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.chatContent = new NntpApp.nntp.chat.ChatMessageControl();
            this.textBox = new System.Windows.Forms.TextBox();
            this.contextMenu1 = new System.Windows.Forms.ContextMenu();
            this.menuHeader = new System.Windows.Forms.MenuItem();
            this.menuSendPrivateChat = new System.Windows.Forms.MenuItem();
            this.menuSendFile = new System.Windows.Forms.MenuItem();
            this.menuBlockUser = new System.Windows.Forms.MenuItem();
            this.menuProposeBan = new System.Windows.Forms.MenuItem();
            this.menuBanUser = new System.Windows.Forms.MenuItem();
            this.menuSetChatAdmin = new System.Windows.Forms.MenuItem();
            this.panelChatContent = new System.Windows.Forms.Panel();
            this.labelMessage = new System.Windows.Forms.Label();
            this.linkLabelSmiley = new System.Windows.Forms.LinkLabel();
            this.tableChatUsers = new NntpApp.controls.TableChatUser();
            this.contextMenu2 = new System.Windows.Forms.ContextMenu();
            this.menuChatSetWelcome = new System.Windows.Forms.MenuItem();
            this.menuUnsubscribe = new System.Windows.Forms.MenuItem();
            this.menuServerSettings = new System.Windows.Forms.MenuItem();
            this.panelChatContent.SuspendLayout();
            this.SuspendLayout();
            // 
            // chatContent
            // 
            this.chatContent.AutoScroll = true;
            this.chatContent.AutoScrollMinSize = new System.Drawing.Size(0, 10);
            this.chatContent.BackColor = System.Drawing.SystemColors.ControlLight;
            this.chatContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chatContent.EnableScrollDown = true;
            this.chatContent.Font = new System.Drawing.Font("Arial", 9.75F);
            this.chatContent.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.chatContent.Location = new System.Drawing.Point(0, 0);
            this.chatContent.Name = "chatContent";
            this.chatContent.Size = new System.Drawing.Size(568, 408);
            this.chatContent.TabIndex = 0;
            this.chatContent.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ChatTab_KeyPress);
            this.chatContent.KeyDown += new System.Windows.Forms.KeyEventHandler(this.chatContent_KeyDown);
            // 
            // textBox
            // 
            this.textBox.AcceptsReturn = true;
            this.textBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBox.Location = new System.Drawing.Point(4, 424);
            this.textBox.MaxLength = 500;
            this.textBox.Multiline = true;
            this.textBox.Name = "textbox";
            this.textBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.textBox.Size = new System.Drawing.Size(516, 36);
            this.textBox.TabIndex = 1;
            this.textBox.TextChanged += new System.EventHandler(this.textBox_TextChanged);
            this.textBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox_KeyDown);
            this.textBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.textBox_MouseDown);
            this.textBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox_KeyPress);
            // 
            // contextMenu1
            // 
            this.contextMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuHeader,
            this.menuSendPrivateChat,
            this.menuSendFile,
            this.menuBlockUser,
            this.menuProposeBan,
            this.menuBanUser,
            this.menuSetChatAdmin});
            this.contextMenu1.Popup += new System.EventHandler(this.contextMenu1_Popup);
            // 
            // menuHeader
            // 
            this.menuHeader.DefaultItem = true;
            this.menuHeader.Index = 0;
            this.menuHeader.Text = "{0}:";
            // 
            // menuSendPrivateChat
            // 
            this.menuSendPrivateChat.Index = 1;
            this.menuSendPrivateChat.Text = "Send private message";
            this.menuSendPrivateChat.Click += new System.EventHandler(this.menuSendPrivateChat_Click);
            // 
            // menuSendFile
            // 
            this.menuSendFile.Index = 2;
            this.menuSendFile.Text = "Send &File";
            this.menuSendFile.Click += new System.EventHandler(this.menuSendFile_Click);
            // 
            // menuBlockUser
            // 
            this.menuBlockUser.Index = 3;
            this.menuBlockUser.Text = "&Ignore user";
            this.menuBlockUser.Click += new System.EventHandler(this.menuBlockUser_Click);
            // 
            // menuProposeBan
            // 
            this.menuProposeBan.Index = 4;
            this.menuProposeBan.Text = "&Propose an user kick";
            this.menuProposeBan.Click += new System.EventHandler(this.menuProposeBan_Click);
            // 
            // menuBanUser
            // 
            this.menuBanUser.Index = 5;
            this.menuBanUser.Text = "&Kick";
            this.menuBanUser.Visible = false;
            this.menuBanUser.Click += new System.EventHandler(this.menuBanUser_Click);
            // 
            // menuSetChatAdmin
            // 
            this.menuSetChatAdmin.Index = 6;
            this.menuSetChatAdmin.Text = "Setup as chat admin";
            this.menuSetChatAdmin.Visible = false;
            this.menuSetChatAdmin.Click += new System.EventHandler(this.menuSetChatAdmin_Click);
            // 
            // panelChatContent
            // 
            this.panelChatContent.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelChatContent.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panelChatContent.Controls.Add(this.chatContent);
            this.panelChatContent.Location = new System.Drawing.Point(4, 8);
            this.panelChatContent.Name = "panelChatContent";
            this.panelChatContent.Size = new System.Drawing.Size(572, 412);
            this.panelChatContent.TabIndex = 0;
            // 
            // labelMessage
            // 
            this.labelMessage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.labelMessage.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelMessage.Location = new System.Drawing.Point(596, 424);
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Size = new System.Drawing.Size(100, 23);
            this.labelMessage.TabIndex = 4;
            this.labelMessage.Text = "1 Winzig";
            this.labelMessage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // linkLabelSmiley
            // 
            this.linkLabelSmiley.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.linkLabelSmiley.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.linkLabelSmiley.LinkArea = new System.Windows.Forms.LinkArea(0, 7);
            this.linkLabelSmiley.LinkColor = System.Drawing.Color.DarkBlue;
            this.linkLabelSmiley.Location = new System.Drawing.Point(528, 428);
            this.linkLabelSmiley.Name = "linkLabelSmiley";
            this.linkLabelSmiley.Size = new System.Drawing.Size(52, 20);
            this.linkLabelSmiley.TabIndex = 5;
            this.linkLabelSmiley.TabStop = true;
            this.linkLabelSmiley.Text = "Smiley";
            this.linkLabelSmiley.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelSmiley_LinkClicked);
            // 
            // tableChatUsers
            // 
            this.tableChatUsers.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableChatUsers.BackColor = System.Drawing.SystemColors.Control;
            this.tableChatUsers.CanChangeSelection = true;
            this.tableChatUsers.ContextMenu = this.contextMenu1;
            this.tableChatUsers.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.tableChatUsers.HeaderHeight = 18;
            this.tableChatUsers.ItemHeight = 16;
            this.tableChatUsers.Location = new System.Drawing.Point(579, 8);
            this.tableChatUsers.Name = "tableChatUsers";
            this.tableChatUsers.ScrollBarAlwaysVisible = false;
            this.tableChatUsers.SelectionMode = System.Windows.Forms.SelectionMode.One;
            this.tableChatUsers.Size = new System.Drawing.Size(113, 416);
            this.tableChatUsers.TabIndex = 6;
            this.tableChatUsers.SelectionChanged += new NntpApp.controls.Table<NntpApp.nntp.chat.ChatUser>.SelectionChangedHandler(this.tableChatUsers_SelectionChanged);
            this.tableChatUsers.Search += new NntpApp.controls.Table<NntpApp.nntp.chat.ChatUser>.SearchHandler(this.tableChatUsers_Search);
            this.tableChatUsers.DoubleClickItem += new NntpApp.controls.Table<NntpApp.nntp.chat.ChatUser>.ClickItemHandler(this.tableChatUsers_DoubleClickItem);
            // 
            // contextMenu2
            // 
            this.contextMenu2.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuChatSetWelcome,
            this.menuUnsubscribe,
            this.menuServerSettings});
            // 
            // menuChatSetWelcome
            // 
            this.menuChatSetWelcome.Index = 0;
            this.menuChatSetWelcome.Text = "Set welcome message";
            this.menuChatSetWelcome.Visible = false;
            this.menuChatSetWelcome.Click += new System.EventHandler(this.menuChatSetWelcome_Click);
            // 
            // menuUnsubscribe
            // 
            this.menuUnsubscribe.Index = 1;
            this.menuUnsubscribe.Text = "Un&subscribe";
            this.menuUnsubscribe.Visible = false;
            this.menuUnsubscribe.Click += new System.EventHandler(this.menuUnsubscribe_Click);
            // 
            // menuServerSettings
            // 
            this.menuServerSettings.Index = 2;
            this.menuServerSettings.Text = "Server settings";
            this.menuServerSettings.Visible = false;
            this.menuServerSettings.Click += new System.EventHandler(this.menuServerSettings_Click);
            // 
            // ChatTab
            // 
            this.Controls.Add(this.tableChatUsers);
            this.Controls.Add(this.linkLabelSmiley);
            this.Controls.Add(this.labelMessage);
            this.Controls.Add(this.textBox);
            this.Controls.Add(this.panelChatContent);
            this.Name = "NntpChatTab";
            this.Size = new System.Drawing.Size(704, 468);
            this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ChatTab_KeyPress);
            this.panelChatContent.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// May be called off the UI thread. Invoke blocks until DoMessageReceivedLater has run on
        /// the control's thread; its result is ignored. The method returns false only when the
        /// control is already disposed.
        /// </summary>
        private bool DoMessageReceived(ChatMessage message)
        {
            if (this.IsDisposed)
                return false;
            this.Invoke(new RpcClient.ChatMessageReceivedDlg(DoMessageReceivedLater), new object[] { message });
            return true;
        }

        /// <summary>
        /// True only when the text has no lowercase letter and at least 20 uppercase letters.
        /// Digits, spaces and punctuation are neither counted nor disqualifying. "HELLO EVERYONE
        /// HOW ARE YOU" has 22 capitals and gives true; "OK!!" gives false; a single 'a' anywhere
        /// gives false at once.
        /// </summary>
        private static bool IsShoting(string message)
        {
            if (message == null)
                return false;
            int upper = 0;
            foreach (char c in message)
            {
                if (char.IsLower(c))
                    return false;
                if (char.IsUpper(c))
                    upper ++;
            }
            return upper >= 20;
        }

        private bool DoMessageReceivedLater(ChatMessage message)
        {
            // Checked again on the UI thread, because the control can be disposed after
            // DoMessageReceived queued the call.
            if (this.IsDisposed)
                return false;

            if (message.MessageType == ChatMessage.MessageTypeEnum.Message)
            {
                // The sender becomes known even if ignored. All-capital text is lowercased before
                // display, and ignored senders are dropped.
                AddKnownUsername(message.User);
                if (IsShoting(message.Message))
                {
                    // fix it
                    message.Message = message.Message.ToLower();
                }
                if (! ChatIgnoreUser.Instance.IsIgnored(message.User))
                    this.chatContent.AddMessage(message);
            }
            else if (message.MessageType == ChatMessage.MessageTypeEnum.UserList)
            {
                InitUsers(message.UserList);
            }
            else if (message.MessageType == ChatMessage.MessageTypeEnum.UserEnter)
            {
                // A fresh ChatUser is built from the name and admin flag carried by the message.
                ChatUser user = new ChatUser(message.User, message.UserIsAdmin);
                AddUser(user);
                // A join whose name was recorded by a NickChanged message is shown only as a
                // table entry, and the mark is cleared so later joins are announced again.
                if (this.unsubscribed.Contains(message.User))
                    this.unsubscribed.Remove(message.User);
                else
                {
                    // IsKnown only tests for a non-anonymous user; it does not consult the
                    // knownUsers set.
                    if (! ChatIgnoreUser.Instance.IsIgnored(message.User) && IsKnown(user))
                        this.chatContent.AddMessage(message);
                }
            }
            else if (message.MessageType == ChatMessage.MessageTypeEnum.UserLeave)
            {
                ChatUser user = new ChatUser(message.User, message.UserIsAdmin);
                // Removal depends on how Items.Remove matches this newly built instance against
                // the entries already in the table.
                RemoveUser(user);
                // Mirrors the join case: one quit per NickChanged sender is suppressed, then the
                // mark is removed.
                if (this.xEditUsers.Contains(message.User))
                    this.xEditUsers.Remove(message.User);
                else
                {
                    if (! ChatIgnoreUser.Instance.IsIgnored(message.User) && IsKnown(user))
                        this.chatContent.AddMessage(message);
                }
            }
            else if (message.MessageType == ChatMessage.MessageTypeEnum.Comment)
            {
                // Comment makes the commented user known but is always shown, even for
                // ignored users.
                AddKnownUsername(message.CommentUser);
                chatContent.AddMessage(message);
            }
            else if (message.MessageType == ChatMessage.MessageTypeEnum.Welcome)
            {
                // Welcome, BannedUser and ChatModMessage messages are added with no ignore check.
                chatContent.AddMessage(message);
            }
            else if (message.MessageType == ChatMessage.MessageTypeEnum.Filetransfer)
            {
                // A Filetransfer message only opens a receiver window; nothing is added to the
                // chat view.
                new ChatFileReceiverGUI();
            }
            else if (message.MessageType == ChatMessage.MessageTypeEnum.BannedUser)
            {
                chatContent.AddMessage(message);
            }
            else if (message.MessageType == ChatMessage.MessageTypeEnum.ChatModMessage)
            {
                chatContent.AddMessage(message);
            }
            else if (message.MessageType == ChatMessage.MessageTypeEnum.NickChanged)
            {
                // NickChanged records the sender in xEditUsers and the message text in
                // unsubscribed. The next UserLeave for that sender and the next UserEnter for that
                // name are then consumed silently, once each, instead of being shown.
                xEditUsers.Add(message.User);
                unsubscribed.Add(message.Message);
                chatContent.AddMessage(message);
            }
            else if (message.MessageType == ChatMessage.MessageTypeEnum.RenameGarnefen)
            {
                // Same handling as a Message, except that the text is never lowercased.
                AddKnownUsername(message.User);
                if (! ChatIgnoreUser.Instance.IsIgnored(message.User))
                    chatContent.AddMessage(message);
            }

            return true;
        }

        private void AddKnownUsername(string name)
        {
            // Null or empty names are skipped before the set is touched.
            if (StringUtil.IsEmpty(name))
                return;
            // The table is re-marked, re-sorted and repainted only when knownUsers.Add returns
            // true, so that color changes from UserTableGetTextStyle appear.
            if (knownUsers.Add(name))
            {
                foreach (ChatUser user in this.tableChatUsers.Items)
                    if (user.Nickname == name)
                        user.IsActive = true;
                this.tableChatUsers.Items.Sort(ChatUser.SortAdminName);
                this.tableChatUsers.Refresh();
            }
        }

        private void InitUsers(ChatUser[] users)
        {
            // A null list leaves the table and the count as they were.
            if (users == null)
                return;

            // A sorted copy fills the table, while chatContent.InitUsers receives the array in its
            // original order.
            List<ChatUser> list = new List<ChatUser>(users);
            list.Sort(ChatUser.SortAdminName);
            this.tableChatUsers.Items.Clear();
            // Scrolling to the top after clearing avoids keeping a scroll offset past the end of a
            // shorter list.
            this.tableChatUsers.ScrollTo(0);
            foreach (ChatUser user in list)
                if (ShowUser(user))
                    this.tableChatUsers.Items.Add(user);
            this.tableChatUsers.Refresh();

            UpdateUserCount();
            chatContent.InitUsers(users);
        }

        private void AddUser(ChatUser user)
        {
            // Re-sorting after every add keeps the SortAdminName order that InitUsers set up.
            if (ShowUser(user))
            {
                this.tableChatUsers.Items.Add(user);
                this.tableChatUsers.Items.Sort(ChatUser.SortAdminName);
                this.tableChatUsers.Refresh();
                UpdateUserCount();
            }
        }

        /// <summary>
        /// Returns true for every user, so InitUsers and AddUser add all users they are given.
        /// </summary>
        private bool ShowUser(ChatUser user)
        {
            return true;
        }

        private bool IsKnown(ChatUser user)
        {
            return user != null && ! user.IsAnonymous;
        }

        private void RemoveUser(ChatUser user)
        {
            this.tableChatUsers.Items.Remove(user);
            this.tableChatUsers.Refresh();
            UpdateUserCount();
        }

        private void UpdateUserCount()
        {
            AppLog.Trace("ChatTab", "UpdateUserCount");

            // Zero users gives an empty label; otherwise the "User.Count" resource is formatted
            // with the count.
            int cnt = this.tableChatUsers.Items.Count;
            if (cnt == 0)
                this.labelMessage.Text = "";
            else
                this.labelMessage.Text = resource["User.Count", cnt];
        }

        /// <summary>
        /// Order matters: permission check, normalization, empty check, help command, then send.
        /// The input is cleared only when SendMessage returns true, so text that fails to send
        /// stays for another try.
        /// </summary>
        private void BroadcastMessage()
        {
            if (! CheckWrite())
                return;

            string txt = this.textBox.Text;
            txt = ChatUtil.NormalizeMessage(txt);
            if (StringUtil.IsEmpty(txt))
                return;

            // Prefix test on the lowercased text, so "/HELP" and "/helpme" also open the help page
            // instead of being sent.
            if (txt.ToLower().StartsWith("/help") || txt.ToLower().StartsWith("/hilfe"))
            {
                textBox.Text = "";
                NntpApp.config.ConfigForm.DoShow(NntpApp.nntp.config.ConfigTarget.Help);
                return;
            }

            if (ChatUtilWindows.SendMessage(txt))
                this.textBox.Text = "";
        }

        private void chatContent_KeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Modifiers & Keys.Control) != 0)
                return;
            if ((e.Modifiers & Keys.Alt) != 0)
                return;
            // Together with ChatTab_KeyPress, which is also attached to chatContent, typing a
            // letter in the message view moves focus to the input and starts the text there.
            if ((e.KeyCode <= Keys.Z && e.KeyCode >= Keys.A) || (e.KeyCode == Keys.Shift))
                FocusInput();
        }

        private void textBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Plain Enter sends, even though the box is multiline and accepts returns.
            if (e.KeyChar == '\r')
            {
                e.Handled = true;   // otherwise it is a 'beep'
                BroadcastMessage();
            }
        }

        private void textBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Alt+S and Ctrl+Enter also send, and mark the key as handled so the text box does not
            // process it as well.
            if (e.Alt && e.KeyCode == Keys.S)
            {
                e.Handled = true;
                BroadcastMessage();
                return;
            }

            if (e.Control && e.KeyCode == Keys.Return)
            {
                e.Handled = true;
                BroadcastMessage();
                return;
            }

            // Home and End stay with the text box; every other key is also forwarded to the
            // message view's key handler.
            if (e.KeyCode == Keys.End || e.KeyCode == Keys.Home)
                return;

            chatContent.ChatContentControl_KeyDown(sender, e);

        }

        /// <summary>
        /// Called through XTabControl.TabSelectedListener when this tab is selected.
        /// </summary>
        public void TabSelected()
        {
            FocusInput();
        }

        private void FocusInput()
        {
            this.textBox.Focus();
        }

        private void menuBanUser_Click(object sender, EventArgs e)
        {
            string nickname = GetSelectedNick();
            if (nickname == null)
                return;

            ChatUtilWindows.BanUser(nickname);
        }

        private void contextMenu1_Popup(object sender, EventArgs e)
        {
            // The user's own nickname is excluded from the user actions unless developer features
            // are on. The Kick item ignores that rule and shows for chat admins on any selection.
            string nickname = GetSelectedNick();
            bool isUserSelected = nickname != null;
            bool canBeHandeled = isUserSelected && GetSelectedNick() != ChatUtil.GetNickname();
            if (Settings.DeveloperFeaturesEnabled)
                canBeHandeled = isUserSelected;

            bool writeAllowed = ServerPermission.ChatWriteAllowed;
            this.menuBanUser.Visible = Program.IsChatAdmin && isUserSelected;
            this.menuSendPrivateChat.Visible = canBeHandeled && writeAllowed;
            this.menuBlockUser.Visible = canBeHandeled && writeAllowed;
            this.menuProposeBan.Visible = canBeHandeled && ServerPermission.ChatKickvotingAllowed;
            this.menuSendFile.Visible = canBeHandeled && writeAllowed;
            this.menuSetChatAdmin.Visible = Program.IsAdmin && canBeHandeled;

            bool visible = this.menuBanUser.Visible || this.menuSendPrivateChat.Visible || this.menuBlockUser.Visible || this.menuProposeBan.Visible || this.menuSendFile.Visible || this.menuSetChatAdmin.Visible;
            // The nickname header appears only when a user is selected and at least one action is
            // visible, so an empty menu never shows just a name.
            if (nickname != null && visible)
            {
                this.menuHeader.Visible = true;
                this.menuHeader.Text = nickname;
            }
            else
                this.menuHeader.Visible = false;
        }

        private string GetSelectedNick()
        {
            ChatUser user = this.tableChatUsers.GetSelectedItem();
            // A nickname made of a single tab counts as no selection, just like an empty
            // selection.
            if (user == null || user.Nickname == "\t")
                return null;

            return user.Nickname;
        }

        private void InsertNickname(string nickname)
        {
            ChatUtilWindows.SetReplyToUser(this.textBox, nickname, ref replyToUser);
        }

        private void menuSendPrivateChat_Click(object sender, System.EventArgs e)
        {
            SendPrivateChat(GetSelectedNick());
        }

        private void SendPrivateChat(string u)
        {
            if (u != null)
                ChatServerConnection.Instance.OpenPrivateChat(u, true);
        }

        private void IgnoreUser(string nickname)
        {
            if (nickname != null)
                ChatIgnoreUser.Instance.IgnoreUser(nickname);
        }

        private void ProposeKick(string selectedNick)
        {
            if (selectedNick == null)
                return;
            ChatBanRequestForm form = new ChatBanRequestForm(selectedNick);
            form.Show();
        }

        public ConfigTarget GetConfigTarget()
        {
            return ConfigTarget.Chat;
        }

        private void menuSendFile_Click(object sender, EventArgs e)
        {
            ChatUtilWindows.SendFile(GetSelectedNick());
        }

        private void DoUserClick(string nickname)
        {
            InsertNickname(nickname);
        }

        private void AddSmiley(string smiley)
        {
            textBox.Text = ChatUtil.AddSmiley(textBox.Text, smiley);
            textBox.Select(textBox.Text.Length, 0);
            textBox.Focus();
        }

        private void linkLabelSmiley_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (! CheckWrite())
                return;
            textBox.Focus();
            SmileySelectForm dlg = new SmileySelectForm();
            dlg.SmileySelected += new NntpApp.nntp.chat.SmileySelectForm.SmileySelectedDlg(AddSmiley);
            dlg.Show();
        }

        private void tableChatUsers_DoubleClickItem(ChatUser item, int col, string colValue)
        {
            InsertNickname(GetSelectedNick());
        }

        private bool tableChatUsers_Search(ChatUser item, string text)
        {
            // Matches when the lowercased nickname contains the search text as given.
            return item.Nickname.ToLower().IndexOf(text) != -1;
        }

        private void ChatTab_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            // Acts only while the input is enabled and empty: the typed letter, digit or
            // punctuation becomes its first character and the caret is placed after it.
            if (char.IsLetterOrDigit(e.KeyChar) || char.IsPunctuation(e.KeyChar))
                if (this.textBox.Enabled && this.textBox.Text.Length == 0)
                {
                    this.textBox.Text = e.KeyChar.ToString();
                    this.textBox.Select(1, 0);
                }
        }

        private void tableChatUsers_SelectionChanged(List<ChatUser> selectedItems)
        {
            // Any selection other than exactly one user clears the highlight by passing null.
            ChatUser selectedItem = selectedItems.Count == 1 ? selectedItems[0] : null;
            this.chatContent.DoHighlight(selectedItem == null ? null : selectedItem.Nickname);
        }

        private void textBox_TextChanged(object sender, System.EventArgs e)
        {
            // When typing grows the text without write permission, CheckWrite clears the box. That
            // nested TextChanged sees a shorter text, skips the check and resets textBoxOldLength
            // to 0.
            if (this.textBox.Text.Length > textBoxOldLength && ! CheckWrite())
                return;
            // Going from empty to non-empty scrolls the message view to the bottom.
            if (this.textBox.Text.Length > 0 && this.textBoxOldLength == 0)
                this.chatContent.ScrollDown();
            textBoxOldLength = this.textBox.Text.Length;

            // Keeps the input to at most 5 lines.
            WinUtil.LimitTextBoxLines(this.textBox, 5, true);
        }

        private void menuChatSetWelcome_Click(object sender, EventArgs e)
        {
            ChatSetWelcomeForm dlg = new ChatSetWelcomeForm();
            dlg.Show();
        }

        private void menuSetChatAdmin_Click(object sender, EventArgs e)
        {
            string nickname = GetSelectedNick();
            // Uses an empty-string test rather than a null test, so both are rejected.
            if (StringUtil.IsEmpty(nickname))
                return;

            ChatUtilWindows.SetChatAdmin(this, nickname);
        }

        private void menuUnsubscribe_Click(object sender, EventArgs e)
        {
            // The dialog starts with empty text and calls DoUnsubscribe with whatever token the
            // user enters.
            InputTextForm dlg = new InputTextForm(resource["Unsubscribe.Title"], resource["Unsubscribe.Text"], "", new NntpApp.nntp.server.InputTextForm.DoActionDelegate(DoUnsubscribe));
            dlg.Show();
        }

        private bool DoUnsubscribe(string token)
        {
            // The RPC client is disposed by the using block as soon as ChatUnregister returns.
            using ( RpcClient rpc = RpcClient.Chat() )
            {
                return rpc.ChatUnregister(token, ChatUtil.AnonymousPrefix);
            }
        }

        private void menuServerSettings_Click(object sender, EventArgs e)
        {
            ChatModForm.DoShow();
        }

        private void textBox_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Clicking into the input without write permission clears it and shows the notice at
            // once, before any typing.
            CheckWrite();
        }

        private void menuBlockUser_Click(object sender, EventArgs e)
        {
            IgnoreUser(GetSelectedNick());
        }

        private void menuProposeBan_Click(object sender, EventArgs e)
        {
            ProposeKick(GetSelectedNick());
        }

        /// <summary>
        /// Returns false when the server forbids chat writing; it then also clears the input and
        /// shows the disabled-feature notice.
        /// </summary>
        private bool CheckWrite()
        {
            if (! ServerPermission.ChatWriteAllowed)
            {
                this.textBox.Text = "";
                ZalraDor.forms.InfoFeatureNotAvailable.DoShow(DisabledFeature.ChatWritingDisabled);
                return false;
            }
            return true;
        }
    }
}
