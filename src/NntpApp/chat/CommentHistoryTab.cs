/*
 * A tab that shows comment messages. On load it first replays every message already kept in
 * ChatMessageHistory, then registers with the chat connection to receive new ones. Registering the
 * listener also makes the connection connect, and Dispose removes the listener again so that
 * leaving is possible. The control is set up to always show comments with timestamps and without
 * admin functions. Entering or selecting the tab moves the focus to the message view.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using NntpApp.util;
using NntpApp.nntp;
using NntpApp.nntp.chat;
using NntpApp.nntp.config;
using NntpApp.controls;
using NntpApp.nntp.server;

namespace NntpApp.chat {
    public class CommentHistoryTab : UserControl, NntpApp.controls.XTabControl.TabSelectedListener, IConfigTargetTab {

        private RpcClient.ChatMessageReceivedDlg myReceiveEvent;
        private Panel panel;
        private MessageControl chatMessageControl;
        private Container components = null;

        public CommentHistoryTab() {
            InitializeComponent();
            AppSpecific.Instance.ConfigureCommentMessageControl(chatMessageControl);
            chatMessageControl.AlwaysShowComments = true;
            chatMessageControl.AllowTimestamp = true;
            chatMessageControl.SetCommentAdminFunctionsEnabled(false);

            WinUtil.InitColors(this);
        }

        /// <summary>
        /// If the tab never loaded, the listener is null, and RemoveListener ignores null.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                ChatServerConnection.Instance.RemoveListener(myReceiveEvent);
                if (components != null) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Places the message control inside a 3D-bordered panel and hooks up the Load and Enter
        /// handlers.
        /// </summary>
        private void InitializeComponent() {
            this.chatMessageControl = new NntpApp.chat.MessageControl();
            this.panel = new System.Windows.Forms.Panel();
            this.panel.SuspendLayout();
            this.SuspendLayout();
            // 
            // chatMessageControl
            // 
            this.chatMessageControl.AutoScroll = true;
            this.chatMessageControl.BackColor = System.Drawing.Color.White;
            this.chatMessageControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chatMessageControl.EnableScrollDown = true;
            this.chatMessageControl.Font = new System.Drawing.Font("Arial", 9.75F);
            this.chatMessageControl.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
            this.chatMessageControl.Location = new System.Drawing.Point(0, 0);
            this.chatMessageControl.Name = "chatMessageControl";
            this.chatMessageControl.Size = new System.Drawing.Size(772, 532);
            this.chatMessageControl.TabIndex = 0;
            // 
            // panel
            // 
            this.panel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel.Controls.Add(this.chatMessageControl);
            this.panel.Location = new System.Drawing.Point(8, 8);
            this.panel.Name = "panel";
            this.panel.Size = new System.Drawing.Size(776, 536);
            this.panel.TabIndex = 1;
            // 
            // CommentHistoryTab
            // 
            this.Controls.Add(this.panel);
            this.Name = "CommentHistoryTab";
            this.Size = new System.Drawing.Size(792, 560);
            this.Load += new System.EventHandler(this.CommentHistoryTab_Load);
            this.Enter += new System.EventHandler(this.CommentHistoryTab_Enter);
            this.panel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #region IConfigTargetTab Members

        public ConfigTarget GetConfigTarget() {
            return ConfigTarget.Comments;
        }

        #endregion

        #region TabSelectedListener Members

        public void TabSelected() {
            chatMessageControl.Focus();
        }

        #endregion

        private void CommentHistoryTab_Enter(object sender, EventArgs e) {
            chatMessageControl.Focus();
        }

        private void CommentHistoryTab_Load(object sender, EventArgs e) {
            foreach (ChatMessage msg in ChatMessageHistory.Instance.GetAllMessages())
                AddMessage(msg);

            myReceiveEvent = new RpcClient.ChatMessageReceivedDlg(OnMessageReceived);
            ChatServerConnection.Instance.AddListener(myReceiveEvent);
        }

        /// <summary>
        /// Returning true tells the caller to keep receiving.
        /// </summary>
        private bool OnMessageReceived(ChatMessage msg) {
            AddMessage(msg);
            return true;
        }

        /// <summary>
        /// Only comment and rename messages reach the view, whether they come from history or from
        /// the live connection.
        /// </summary>
        private void AddMessage(ChatMessage msg) {
            if (msg.MessageType == ChatMessage.MessageTypeEnum.Comment)
                chatMessageControl.AddMessage(msg);
            if (msg.MessageType == ChatMessage.MessageTypeEnum.RenameGarnefen)
                chatMessageControl.AddMessage(msg);
        }
    }
}
