/*
 * Shows a display-only history of chat comments and messages inside a tab. On Load it first
 * replays every message held by ChatMessageHistory, then registers a delegate with
 * ChatServerConnection so later messages are appended as they arrive. Dispose unregisters that
 * same delegate instance. Only Comment and Message types reach the display control.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using NntpApp.util;
using NntpApp.controls.XTabControl;
using NntpApp.nntp.config;
using NntpApp.nntp.server;
using NntpApp.nntp.server.RpcClient;

namespace NntpApp.nntp.chat
{
	/// <summary>
	/// Summary description for CommentHistory.
	/// </summary>
	public class CommentHistoryTab : System.Windows.Forms.UserControl,IConfigTargetTab,TabSelectedListener
	{
		/// <summary>
		/// Kept so Dispose can remove the exact delegate instance that OnLoad registered; it stays
		/// null until Load fires.
		/// </summary>
		ChatMessageReceivedDlg chatMessageReceivedDlg;

		private System.Windows.Forms.Panel panel1;
		private ChatMessageControl chatHistory;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public CommentHistoryTab()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
            // This runs after InitializeComponent because chatHistory is created there; the flags
            // show comments and timestamps while turning off chat and comment-admin actions.
            chatHistory.AlwaysShowComments = true;
			chatHistory.AlwaysShowRenameGarnefen=true;
			chatHistory.AllowTimestamp=true;
			chatHistory.ShowFollowDiscussion=false;
			chatHistory.SetChatFunctionsEnabled(false);
			chatHistory.SetCommentAdminFunctionsEnabled(false);
			NntpApp.util.WinUtil.InitColors(this);


		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// This stops the server connection from calling into the control after it is
				// disposed.
				ChatServerConnection.Instance.RemoveListener(chatMessageReceivedDlg);
				
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.panel1 = new System.Windows.Forms.Panel();
            this.chatHistory = new NntpApp.nntp.chat.ChatMessageControl();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel1.Controls.Add(this.chatHistory);
            this.panel1.Location = new System.Drawing.Point(4, 8);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(782, 545);
            this.panel1.TabIndex = 1;
            // 
            // chatHistory
            // 
            this.chatHistory.AutoScroll = true;
            this.chatHistory.BackColor = System.Drawing.Color.White;
            this.chatHistory.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chatHistory.EnableScrollDown = true;
            this.chatHistory.Font = new System.Drawing.Font("Verdana", 9.75F);
            this.chatHistory.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
            this.chatHistory.Location = new System.Drawing.Point(0, 0);
            this.chatHistory.Name = "chatHistory";
            this.chatHistory.Size = new System.Drawing.Size(778, 541);
            this.chatHistory.TabIndex = 0;
            // 
            // CommentHistoryTab
            // 
            this.Controls.Add(this.panel1);
            this.Name = "CommentHistoryTab";
            this.Size = new System.Drawing.Size(792, 560);
            this.Load += new System.EventHandler(this.OnLoad);
            this.Enter += new System.EventHandler(this.OnEnter);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion
		public NntpApp.nntp.config.ConfigTarget GetConfigTarget()
		{
			return ConfigTarget.CommentHistory;
		}
		/// <summary>
		/// Called through TabSelectedListener when the tab is switched to, while OnEnter covers
		/// focus arriving by other routes.
		/// </summary>
		public void TabSelected()
		{
			chatHistory.Focus();
		}
		#region Events
		private void OnEnter(object sender, EventArgs e)
		{
			chatHistory.Focus();
		}


		private void OnLoad(object sender, System.EventArgs e)
		{
			// Stored history is shown before subscribing, so older messages appear above newly
			// received ones.
			foreach(ChatMessage chatMessage in ChatMessageHistory.Instance.GetAllMessages())
			{
				AddChatMessageToHistory(chatMessage);

			}

			this.chatMessageReceivedDlg=new ChatMessageReceivedDlg(this.OnChatMessageReceived);
			ChatServerConnection.Instance.AddListener(chatMessageReceivedDlg);
		}

		private bool OnChatMessageReceived(ChatMessage chatMessage)
		{
			AddChatMessageToHistory(chatMessage);
			// This returns true for every message, including ones the type filter drops.
			return true;
		}
		#endregion
		private void AddChatMessageToHistory(ChatMessage chatMessage)
		{
			// Other message types are ignored, so they are neither displayed nor counted.
			if (chatMessage.MessageType==ChatMessage.MessageTypeEnum.Comment ||
				chatMessage.MessageType==ChatMessage.MessageTypeEnum.Message)
			{
				chatHistory.AddMessage(chatMessage);
			}
		}
	}
}
