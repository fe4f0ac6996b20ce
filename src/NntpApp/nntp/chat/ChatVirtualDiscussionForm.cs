/*
 * Shows a chat view limited to one discussion, starting from the sender of the message passed to
 * the constructor and growing as members tag other users with '@'. The constructor loads matching
 * history, then registers messageReceived with the chat server connection. Each incoming message
 * goes through processMessage, which calls addMessage to update membership and then shows the
 * message if its sender is a member. The nicknames list is the shared membership state; it is
 * replaced by a changed copy rather than edited, and the same instance is handed to the user
 * table. Context menu actions act on a nickname captured at popup time, and Dispose removes the
 * listener.
 */
using NntpApp;
using NntpApp.controls;
using NntpApp.forms;
using NntpApp.nntp;
using NntpApp.nntp.chat;
using NntpApp.util;
using System.ComponentModel;
using System.Windows.Forms;
using System;
using sd = System.Drawing;
using System.Collections.Generic;
using ws = System.Threading;

namespace NntpApp.nntp.chat
{
	public class ChatVirtualDiscussionForm : Form
	{
		/// <summary>
		/// Static, so every instance shares it; it supplies the title, the column header and the
		/// menu and link texts applied in the constructor.
		/// </summary>
		static XResource resources =new XResource(
												   "ChatVirtualDiscussionForm"
												  );

		#region Constructor

		/// <summary>
		/// The sender of msg becomes the first member; when msg.User is empty the discussion starts
		/// with no members, no history and an unprefixed title.
		/// </summary>
		public ChatVirtualDiscussionForm(ChatMessage msg)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			chatContentControl1.AllowTimestamp=true;
			chatContentControl1.HighlightMessagesForMe=true;
			chatContentControl1.HighlightMyMessages=true;
			chatContentControl1.ShowFollowDiscussion=true;

			tableStringUsers.CaptureFocus=false;

			initColumns();
			Icon=ZalraDor.forms.ZalraDorForm.AppIcon;
			// History is loaded before the listener is added, so live messages are not mixed into
			// the initial pass.
			initMessages(msg);
			messageReceivedDlg=
				new NntpApp.nntp.server.RpcClient.ChatMessageReceivedDlg(
																		 messageReceived
																		);
			ChatServerConnection.Instance.AddListener(messageReceivedDlg);

			// Permission is read once here. The context menu reads it again at each popup, but the
			// input box and smiley link keep the state set now.
			bool hasPermission=
				NntpApp.nntp.server.ServerPermission.ChatWriteAllowed;
			textBoxMessage.Enabled=hasPermission;
			linkLabelSmilies.Enabled=hasPermission;

			Text=resources.Title;
			// With resources.Title T and sender "bob", the window title becomes "bob: T".
			if (StringUtil.IsNotEmpty(msg.User))
			{
				Text=msg.User+": "+Text;
			}

			WinUtil.Translate(
							  resources,
							  new System.Windows.Forms.
								Control[]{linkLabelSmilies}
							 );
			WinUtil.Translate(resources, menuItemOpenChat, "STR_OPEN_CHAT");
			WinUtil.Translate(resources, menuItemSendFile, "STR_SEND_FILE");
			WinUtil.Translate(resources, menuItemIgnoreUser, "STR_IGNORE_USER");
			WinUtil.Translate(resources, menuItemBanRequest, "STR_BAN_REQUEST");
			WinUtil.Translate(resources, menuItemBan, "STR_BAN");
			WinUtil.Translate(resources, menuItemCloseVirtualDiscussion, "STR_CLOSE_DISCUSSION");

			WinUtil.InitColors(this);
		}

		#endregion

		#region Fields

		/// <summary>
		/// Set in contextMenuUsers_Popup and null when no row is selected; every menu handler
		/// returns early on null.
		/// </summary>
		string clickedNickname=null;
		System.Windows.Forms.MenuItem menuItemBan;
		System.Windows.Forms.MenuItem menuItemBanRequest;

		NntpApp.nntp.server.RpcClient.ChatMessageReceivedDlg messageReceivedDlg;

		System.Windows.Forms.MenuItem menuItemCloseVirtualDiscussion;
		System.Windows.Forms.MenuItem menuItemIgnoreUser;
		System.Windows.Forms.MenuItem menuItemNickname;
		System.Windows.Forms.MenuItem menuItemOpenChat;
		System.Windows.Forms.MenuItem menuItemSendFile;
		System.Windows.Forms.TextBox textBoxMessage;
		TableString tableStringUsers;
		System.Windows.Forms.Panel panel1;
		ChatMessageControl chatContentControl1;
		System.Windows.Forms.LinkLabel linkLabelSmilies;
		System.Windows.Forms.ContextMenu contextMenuUsers;
		System.ComponentModel.Container components=null;
		/// <summary>
		/// Passed by ref to ChatUtilWindows.SetReplyToUser, which can update it between replies.
		/// </summary>
		string lastReplyUser=null;
		/// <summary>
		/// Locked at each use, in addUserToList and closeVirtualDiscussion.
		/// </summary>
		Set<string> nicknamesClosedThisSession=new Set<string>();
		/// <summary>
		/// Current members of the discussion; isUserInDiscussion is the test for membership used
		/// throughout.
		/// </summary>
		List<string> nicknames=new List<string>();

		#endregion

		#region Methods

		/// <summary>
		/// Builds a single unsortable column whose cell text is the item itself, since table items
		/// are plain nickname strings.
		/// </summary>
		void initColumns()
		{
			Table<string>.Column col=tableStringUsers.AddColumn(
																"NICKNAME",
																"STR_NICKNAME",
																100
															   );
			col.AddText(new Table<string>.GetText(getUserName));
			col.CanSort=false;

			tableStringUsers.Localize(resources);
		}

		string getUserName(object item)
		{
			return (string)item;
		}

		/// <summary>
		/// The first pass calls addMessage with sound false, so membership grows without refreshing
		/// the table; the Load handler shows the list later. Any exception is logged and swallowed,
		/// leaving the form open with whatever history was shown before it.
		/// </summary>
		void initMessages(ChatMessage msg)
		{
			try
			{
				chatContentControl1.InitUsers
					(
					 ChatServerConnection.Instance.GetUserList()
					);

				nicknames=new List<string>();
				if (StringUtil.IsNotEmpty(msg.User))
				{
					nicknames.Add(msg.User);
				}
				// With no sender nickname there is nobody to follow, so no history is loaded.
				if (nicknames.Count <= 0)
				{
					return;
				}

				List<ChatMessage> messages=
					ChatMessageHistory.Instance.GetAllMessages();

				// History window runs from two minutes before the opening message to ten minutes
				// after it; a message received at 12:00 gathers public messages and introductions
				// from 11:58 to 12:10.
				DateTime msFrom=msg.DateReceived.AddMinutes(-2);
				DateTime msTo=msg.DateReceived.AddMinutes(10);

				//Public messages
				foreach (ChatMessage m in messages)
				{
					if (m.MessageType == ChatMessage.MessageTypeEnum.Message ||
						m.MessageType == ChatMessage.MessageTypeEnum.Comment)
					{
						if (m.DateReceived >= msFrom && m.DateReceived <= msTo)
						{
							addMessage(m, false);
						}
					}
				}

				// Runs after the first loop, which may have drawn more nicknames in through
				// mentions. Messages from everyone gathered that way are then shown, whatever
				// their time.
				foreach (ChatMessage m in messages)
				{
					// Other message types, such as UserLeave or NickChanged, are not replayed from
					// history.
					bool show=false;
					if (m.MessageType == ChatMessage.MessageTypeEnum.Message)
					{
						show=isUserInDiscussion(m.User);
					}
					else if (m.MessageType == ChatMessage.MessageTypeEnum.PrivateMessage)
					{
						show=isUserInDiscussion(m.User);
					}
					else if (m.MessageType == ChatMessage.MessageTypeEnum.Comment)
					{
						show=isUserInDiscussion(m.CommentUser);
					}
					if (show)
					{
						addContentMessage(m);
					}
				}
			}
			catch (Exception ex)
			{
				AppLog.Log("ChatVirtualDiscussionForm.initMessages", ex);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Unregisters the listener so the connection stops calling into this form after it
				// is closed.
				ChatServerConnection.Instance.RemoveListener(
															 messageReceivedDlg
															);
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Initialization

		/// <summary>
		/// Menu and link texts are placeholders; the constructor replaces them with translations.
		/// menuItemBan starts hidden and its visibility is decided at each popup, and Del triggers
		/// the close-discussion item.
		/// </summary>
		void InitializeComponent()
		{
			this.textBoxMessage=new System.Windows.Forms.TextBox();
			this.tableStringUsers=new TableString();
			this.contextMenuUsers=new System.Windows.Forms.ContextMenu();
			this.menuItemNickname=new System.Windows.Forms.MenuItem();
			this.menuItemOpenChat=new System.Windows.Forms.MenuItem();
			this.menuItemSendFile=new System.Windows.Forms.MenuItem();
			this.menuItemIgnoreUser=new System.Windows.Forms.MenuItem();
			this.menuItemBanRequest=new System.Windows.Forms.MenuItem();
			this.menuItemBan=new System.Windows.Forms.MenuItem();
			this.menuItemCloseVirtualDiscussion=new System.Windows.Forms.MenuItem();
			this.panel1=new System.Windows.Forms.Panel();
			this.chatContentControl1=new ChatMessageControl();
			this.linkLabelSmilies=new System.Windows.Forms.LinkLabel();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// textBoxMessage
			// 
			this.textBoxMessage.AcceptsReturn=true;
			this.textBoxMessage.Anchor=(
										(
										 (System.Windows.Forms.AnchorStyles.Bottom|System.Windows.Forms.AnchorStyles.Left)
										 |System.Windows.Forms.AnchorStyles.Right
										)
									   );
			this.textBoxMessage.Location=new System.Drawing.Point(8, 424);
			this.textBoxMessage.MaxLength=500;
			this.textBoxMessage.Multiline=true;
			this.textBoxMessage.Name="textBoxMessage";
			this.textBoxMessage.ScrollBars=
				System.Windows.Forms.ScrollBars.Vertical;
			this.textBoxMessage.Size=new System.Drawing.Size(696, 44);
			this.textBoxMessage.TabIndex=3;
			this.textBoxMessage.KeyPress+=
				new System.Windows.Forms.KeyPressEventHandler(
															   this.
																 textBoxMessage_KeyPress
															  );
			this.textBoxMessage.TextChanged+=
				new System.EventHandler(
										this.textBoxMessage_TextChanged
									   );
			this.textBoxMessage.KeyDown+=
				new System.Windows.Forms.KeyEventHandler(
														 this.
														   textBoxMessage_KeyDown
														);
			// 
			// tableStringUsers
			// 
			this.tableStringUsers.Anchor=(
										  (
										   (System.Windows.Forms.AnchorStyles.Top|System.Windows.Forms.AnchorStyles.Bottom)
										   |System.Windows.Forms.AnchorStyles.Right
										  )
										 );
			this.tableStringUsers.BackColor=
				System.Drawing.SystemColors.Control;
			this.tableStringUsers.CanChangeSelection=true;
			this.tableStringUsers.ContextMenu=this.contextMenuUsers;
			this.tableStringUsers.Font=
				new sd::Font(
							 "Microsoft Sans Serif",
							 (float)8.25,
							 System.Drawing.FontStyle.Regular,
							 System.Drawing.GraphicsUnit.Point,
							 (byte)(0)
							);
			this.tableStringUsers.HeaderHeight=18;
			this.tableStringUsers.ItemHeight=16;
			this.tableStringUsers.Location=new System.Drawing.Point(712, 8);
			this.tableStringUsers.Name="tableStringUsers";
			this.tableStringUsers.ScrollBarAlwaysVisible=false;
			this.tableStringUsers.SelectionMode=System.Windows.Forms.SelectionMode.One;
			this.tableStringUsers.Size=new System.Drawing.Size(112, 404);
			this.tableStringUsers.TabIndex=7;
			this.tableStringUsers.KeyDown+=
				new System.Windows.Forms.KeyEventHandler(
														 this.
														   tableStringUsers_KeyDown
														);
			this.tableStringUsers.DoubleClickItem +=
				new Table<string>.ClickItemHandler(
												   this.
													 tableStringUsers_ClickItem
												  );
			// 
			// contextMenuUsers
			// 
			this.contextMenuUsers.MenuItems.AddRange(
													 new
													   System.Windows.Forms.
														 MenuItem[]
													 {
														 this.
														   menuItemNickname,
														 this.
														   menuItemOpenChat,
														 this.menuItemSendFile,
														 this.
														   menuItemIgnoreUser,
														 this.
														   menuItemBanRequest,
														 this.menuItemBan,
														 this.
														   menuItemCloseVirtualDiscussion}
													);
			this.contextMenuUsers.Popup+=
				new System.EventHandler(
										this.contextMenuUsers_Popup
									   );
			// 
			// menuItemNickname
			// 
			this.menuItemNickname.DefaultItem=true;
			this.menuItemNickname.Index=0;
			this.menuItemNickname.Text="-";
			// 
			// menuItemOpenChat
			// 
			this.menuItemOpenChat.Index=1;
			this.menuItemOpenChat.Text="-";
			this.menuItemOpenChat.Click+=
				new System.EventHandler(
										this.menuItemOpenChat_Click
									   );
			// 
			// menuItemSendFile
			// 
			this.menuItemSendFile.Index=2;
			this.menuItemSendFile.Text="-";
			this.menuItemSendFile.Click+=
				new System.EventHandler(
										this.menuItemSendFile_Click
									   );
			// 
			// menuItemIgnoreUser
			// 
			this.menuItemIgnoreUser.Index=3;
			this.menuItemIgnoreUser.Text="-";
			this.menuItemIgnoreUser.Click+=
				new System.EventHandler(
										this.menuItemIgnoreUser_Click
									   );
			// 
			// menuItemBanRequest
			// 
			this.menuItemBanRequest.Index=4;
			this.menuItemBanRequest.Text="-";
			this.menuItemBanRequest.Click+=
				new System.EventHandler(
										this.menuItemBanRequest_Click
									   );
			// 
			// menuItemBan
			// 
			this.menuItemBan.Index=5;
			this.menuItemBan.Text="-";
			this.menuItemBan.Visible=false;
			this.menuItemBan.Click+=
				new System.EventHandler(this.menuItemBan_Click);
			// 
			// menuItemCloseVirtualDiscussion
			// 
			this.menuItemCloseVirtualDiscussion.Index=6;
			this.menuItemCloseVirtualDiscussion.Shortcut=System.Windows.Forms.Shortcut.Del;
			this.menuItemCloseVirtualDiscussion.Text="-";
			this.menuItemCloseVirtualDiscussion.Click+=
				new System.EventHandler(
										this.
										  menuItemCloseVirtualDiscussion_Click
									   );
			// 
			// panel1
			// 
			this.panel1.Anchor=(
								(
								 (
								  (System.Windows.Forms.AnchorStyles.Top|System.Windows.Forms.AnchorStyles.Bottom)
								  |System.Windows.Forms.AnchorStyles.Left
								 )|System.Windows.Forms.AnchorStyles.Right
								)
							   );
			this.panel1.BorderStyle=System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel1.Controls.Add(this.chatContentControl1);
			this.panel1.Location=new System.Drawing.Point(8, 8);
			this.panel1.Name="panel1";
			this.panel1.Size=new System.Drawing.Size(696, 404);
			this.panel1.TabIndex=8;
			// 
			// chatContentControl1
			// 
			this.chatContentControl1.AutoScroll=true;
			this.chatContentControl1.AutoScrollMinSize=new System.Drawing.Size(0, 10);
			this.chatContentControl1.BackColor=(System.Drawing.SystemColors.ControlLight);
			this.chatContentControl1.Dock=System.Windows.Forms.DockStyle.Fill;
			this.chatContentControl1.EnableScrollDown=true;
			this.chatContentControl1.Font=
				new sd::Font(
							 "Times New Roman",
							 (float)9.75,
							 System.Drawing.FontStyle.Regular,
							 System.Drawing.GraphicsUnit.Point,
							 (byte)(0)
							);
			this.chatContentControl1.ForeColor=
				System.Drawing.Color.FromArgb((
											   (int)(
													 ((byte)(0))
													)
											  ), ((int)(((byte)(0)))),
											  ((int)(((byte)(0)))));
			this.chatContentControl1.Location=new System.Drawing.Point(0, 0);
			this.chatContentControl1.Name="chatContentControl1";
			this.chatContentControl1.Size=new System.Drawing.Size(692, 400);
			this.chatContentControl1.TabIndex=0;
			this.chatContentControl1.UserClicked +=
				new ChatMessageControl.UserClickedDlg(
													  this.
														chatContentControl1_UserClicked
													 );
			this.chatContentControl1.KeyPress+=
				new System.Windows.Forms.KeyPressEventHandler(
															   this.
																 chatContentControl1_KeyPress
															  );
			this.chatContentControl1.KeyDown+=
				new System.Windows.Forms.KeyEventHandler(
														  this.
															chatContentControl1_KeyDown
														 );
			// 
			// linkLabelSmilies
			// 
			this.linkLabelSmilies.Anchor=(
										  (System.Windows.Forms.AnchorStyles.Bottom|System.Windows.Forms.AnchorStyles.Right)
										 );
			this.linkLabelSmilies.ImeMode=System.Windows.Forms.ImeMode.NoControl;
			this.linkLabelSmilies.LinkArea=new System.Windows.Forms.LinkArea(0, 7);
			this.linkLabelSmilies.LinkColor=System.Drawing.Color.DarkBlue;
			this.linkLabelSmilies.Location=new System.Drawing.Point(712, 428);
			this.linkLabelSmilies.Name="linkLabelSmilies";
			this.linkLabelSmilies.Size=new System.Drawing.Size(88, 20);
			this.linkLabelSmilies.TabIndex=9;
			this.linkLabelSmilies.TabStop=true;
			this.linkLabelSmilies.Text="- smilies";
			this.linkLabelSmilies.LinkClicked +=
				new System.Windows.Forms.LinkLabelLinkClickedEventHandler(
																		  this.
																			linkLabelSmilies_LinkClicked
																		 );
			// 
			// ChatVirtualDiscussionForm
			// 
			this.AutoScaleBaseSize=new System.Drawing.Size(5, 13);
			this.ClientSize=new System.Drawing.Size(832, 478);
			this.Controls.Add(this.linkLabelSmilies);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.tableStringUsers);
			this.Controls.Add(this.textBoxMessage);
			this.Name="ChatVirtualDiscussionForm";
			this.StartPosition=System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text="-";
			this.Closed+=
				new System.EventHandler(
										this.ChatVirtualDiscussionForm_Closed
									   );
			this.Load+=
				new System.EventHandler(
										this.ChatVirtualDiscussionForm_Load
									   );
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Each click opens a new non-modal picker with its own handler attached; the picker's
		/// chosen text is passed to smileySelected.
		/// </summary>
		void linkLabelSmilies_LinkClicked
			(
			 object sender,
			 System.Windows.Forms.LinkLabelLinkClickedEventArgs e
			)
		{
			textBoxMessage.Focus();
			SmileySelectForm frm=new SmileySelectForm();
			frm.SmileySelected +=
				new SmileySelectForm.SmileySelectedDlg(
													   smileySelected
													  );
			frm.Show();
		}

		/// <summary>
		/// After the smiley is merged into the text, the caret goes to the end so typing continues
		/// after it.
		/// </summary>
		void smileySelected(string text)
		{
			textBoxMessage.Text=ChatUtil.AddSmiley(textBoxMessage.Text, text);
			textBoxMessage.Select(textBoxMessage.Text.Length, 0);
			textBoxMessage.Focus();
		}

		/// <summary>
		/// The send shortcuts are checked first, so Alt+S and Ctrl+Enter never reach the chat view
		/// or the Escape check.
		/// </summary>
		void textBoxMessage_KeyDown
			(
			 object sender,
			 System.Windows.Forms.KeyEventArgs e
			)
		{
			if (e.Alt && e.KeyCode == System.Windows.Forms.Keys.S)
			{
				e.Handled=true;
				sendMessage();
				return;
			}
			if (e.Control && e.KeyCode == System.Windows.Forms.Keys.Enter)
			{
				e.Handled=true;
				sendMessage();
				return;
			}
			// Home and End stay in the text box and are not passed to the chat view.
			if (e.KeyCode == System.Windows.Forms.Keys.Home ||
				e.KeyCode == System.Windows.Forms.Keys.End)
			{
				return;
			}
			if (e.KeyCode == System.Windows.Forms.Keys.Escape)
			{
				Close();
				return;
			}
			// Other keys are forwarded to the chat view, for example for scrolling.
			chatContentControl1.ChatContentControl_KeyDown(sender, e);
		}

		void textBoxMessage_KeyPress
			(
			 object sender,
			 System.Windows.Forms.KeyPressEventArgs e
			)
		{
			// Plain Enter sends the message, even though the box accepts returns; Ctrl+Enter and
			// Alt+S send it in KeyDown.
			if (e.KeyChar == '\r')
			{
				e.Handled=true;
				sendMessage();
			}
		}

		/// <summary>
		/// Sends a message and clears the text box.
		/// </summary>
		void sendMessage()
		{
			// Normalization runs before the empty check, so text that normalizes to empty sends
			// nothing and stays in the box.
			string text=textBoxMessage.Text;
			text=ChatUtil.NormalizeMessage(text);
			if (StringUtil.IsEmpty(text))
			{
				return;
			}

			// The box is cleared only when sending succeeds; on failure the text stays.
			if (ChatUtilWindows.SendMessage(text))
			{
				textBoxMessage.Text="";
			}
		}

		#endregion

		void ChatVirtualDiscussionForm_Closed(object sender, EventArgs e)
		{
			// The form disposes itself on close, which also removes the server listener.
			Dispose();
		}

		/// <summary>
		/// Called by the chat server connection; sound true means membership changes refresh the
		/// table through showUserListAndSelectIt.
		/// </summary>
		bool messageReceived(ChatMessage msg)
		{
			processMessage(msg, true);
			// Always reports the message as handled.
			return true;
		}

		void addMessage(ChatMessage msg, bool sound)
		{
			bool showMessage=false;
			string user=msg.User;
			if (msg.MessageType == ChatMessage.MessageTypeEnum.Comment)
			{
				user=msg.CommentUser;
			}
			// When the sender is already in the discussion, a mention of any user on the server's
			// list can draw that user in. Otherwise the mention is checked only against current
			// members.
			if (isUserInDiscussion(user))
			{
				ChatUser[] arrUsers=ChatServerConnection.Instance.GetUserList();
				bool userFound=false;
				// Only the first tagged entry that matches a nickname counts; both loops stop
				// after the first match, even when that user was not added.
				foreach (string s in extractTaggedNicknames(msg.Message))
				{
					foreach (ChatUser cu in arrUsers)
					{
						// A server nickname that is a prefix of the tagged text matches, so with
						// both "al" and "alice" online, the server list order decides which one
						// "@alice" adds.
						if (s.StartsWith(cu.Nickname))
						{
							userFound=true;
							if (addUserToList(cu.Nickname))
							{
								showMessage=true;
							}
							break;
						}
					}
					if (userFound)
					{
						break;
					}
				}
			}
			else
			{
				bool userFound=false;
				foreach (string s in extractTaggedNicknames(msg.Message))
				{
					foreach (string a in nicknames)
					{
						if (s.StartsWith(a))
						{
							userFound=true;
							if (addUserToList(user))
							{
								showMessage=true;
							}
							break;
						}
					}
					if (userFound)
					{
						break;
					}
				}
			}

			if (showMessage)
			{
				if (sound)
				{
					showUserListAndSelectIt();
				}
			}
		}

		List<string> extractTaggedNicknames(string msg)
		{
			List<string> nicknames=new List<string>();
			int pos=0;
			while (true)
			{
				pos=msg.IndexOf('@', pos);
				if (pos == -1)
				{
					break;
				}
				// Each entry is the whole rest of the message after an '@', not one word, so
				// callers match nicknames with StartsWith. "hi @bob and @al" yields "bob and @al"
				// and "al".
				nicknames.Add(msg.Substring(pos+1));
				// A trailing '@' adds an empty string, since Substring at the end of the text
				// returns "".
				pos++;
			}
			return nicknames;
		}

		#region Proccess a message

		/// <summary>
		/// Message types not listed here, such as introductions, are ignored for live updates.
		/// </summary>
		void processMessage(ChatMessage msg, bool sound)
		{
			if (msg.MessageType == ChatMessage.MessageTypeEnum.Message)
			{
				// addMessage runs before the membership check, so a message whose sender it has
				// just added is shown too.
				addMessage(msg, sound);
				if (isUserInDiscussion(msg.User))
				{
					addContentMessage(msg);
				}
			}
			else if (msg.MessageType == ChatMessage.MessageTypeEnum.Comment)
			{
				addMessage(msg, sound);
				if (isUserInDiscussion(msg.CommentUser))
				{
					addContentMessage(msg);
				}
			}
			else if (msg.MessageType == ChatMessage.MessageTypeEnum.UserLeave)
			{
				if (isUserInDiscussion(msg.User))
				{
					addContentMessage(msg);
					// Removal does not add the nickname to nicknamesClosedThisSession, so a user
					// who left can be drawn back in by a later mention.
					removeUserFromList(msg.User);
					if (sound)
					{
						showUserListAndSelectIt();
					}
				}
			}
			else if (msg.MessageType == ChatMessage.MessageTypeEnum.NickChanged)
			{
				// For NickChanged messages the Message text is also checked as a nickname.
				if (isUserInDiscussion(msg.User) || isUserInDiscussion(msg.Message))
				{
					addContentMessage(msg);
				}
			}
			else if (msg.MessageType == ChatMessage.MessageTypeEnum.BannedUser)
			{
				if (isUserInDiscussion(msg.User))
				{
					addContentMessage(msg);
					removeUserFromList(msg.User);
					if (sound)
					{
						showUserListAndSelectIt();
					}
				}
			}
		}

		/// <summary>
		/// Null or empty nicknames are never members, which covers comments without a CommentUser.
		/// </summary>
		bool isUserInDiscussion(string user)
		{
			if (StringUtil.IsEmpty(user))
			{
				return false;
			}
			return nicknames.Contains(user);
		}

		void addContentMessage(ChatMessage msg)
		{
			chatContentControl1.AddMessage(msg);
		}

		/// <summary>
		/// An absent nickname leaves the list untouched; callers refresh the table themselves.
		/// </summary>
		void removeUserFromList(string nickname)
		{
			if (nicknames.Contains(nickname))
			{
				// Copy-and-swap for the same reason as in addUserToList: the table keeps the old
				// list until it is refreshed.
				List<string> l=new List<string>(nicknames);
				l.Remove(nickname);
				nicknames=l;
			}
		}

		/// <summary>
		/// Returns true only when the nickname was actually added, which addMessage uses to decide
		/// on a table refresh.
		/// </summary>
		bool addUserToList(string nickname)
		{
			if (nicknames.Contains(nickname))
			{
				return false;
			}
			// Nicknames the user dropped from this discussion are never added back by later
			// mentions while this form is open.
			lock (nicknamesClosedThisSession)
			{
				if (nicknamesClosedThisSession.Contains(nickname))
				{
					return false;
				}
			}
			// The list is copied, changed and swapped rather than edited in place, because the
			// user table may hold the old list as its Items. The copy is sorted so the table shows
			// nicknames alphabetically.
			List<string> l=new List<string>(nicknames);
			l.Add(nickname);
			l.Sort();
			nicknames=l;
			return true;
		}

		void showUserListAndSelectIt()
		{
			// messageReceived is called from the chat server connection, so the table update is
			// marshalled to the UI thread here.
			if (InvokeRequired)
			{
				Invoke(new ws.ThreadStart(showUserListAndSelectIt_));
			}
			else
			{
				showUserListAndSelectIt_();
			}
		}

		void showUserListAndSelectIt_()
		{
			tableStringUsers.Items=nicknames;
			tableStringUsers.Refresh();
		}

		#endregion

		/// <summary>
		/// Shows the membership gathered by initMessages, which did not refresh the table itself.
		/// </summary>
		void ChatVirtualDiscussionForm_Load(object sender, EventArgs e)
		{
			showUserListAndSelectIt();
		}

		/// <summary>
		/// Escape closes the form from the chat view, as it does from the input box and the user
		/// table.
		/// </summary>
		void chatContentControl1_KeyDown
			(
			 object sender,
			 System.Windows.Forms.KeyEventArgs e
			)
		{
			if (e.KeyCode == System.Windows.Forms.Keys.Escape)
			{
				Close();
				return;
			}
			if (((int)e.Modifiers & (int)System.Windows.Forms.Keys.Alt) != 0)
			{
				return;
			}
			if (((int)e.Modifiers & (int)System.Windows.Forms.Keys.Control) !=
				0)
			{
				return;
			}
			// Typing a letter in the chat view moves focus to the input box, unless Alt or Ctrl is
			// held.
			if (((int)e.KeyCode >= (int)System.Windows.Forms.Keys.A &&
				 (int)e.KeyCode <= (int)System.Windows.Forms.Keys.Z) ||
				e.KeyCode == System.Windows.Forms.Keys.Shift)
			{
				setTextBoxFocus();
			}
		}

		void setTextBoxFocus()
		{
			textBoxMessage.Focus();
		}

		void tableStringUsers_KeyDown
			(
			 object sender,
			 System.Windows.Forms.KeyEventArgs e
			)
		{
			if (e.KeyCode == System.Windows.Forms.Keys.Escape)
			{
				Close();
				return;
			}
		}

		void chatContentControl1_UserClicked(string nickname)
		{
			//Reply to this user
			replyToUser(nickname);
		}

		void replyToUser(string nickname)
		{
			chat.ChatUtilWindows.SetReplyToUser(
								 textBoxMessage,
								 nickname,
								 ref lastReplyUser
								);
		}

		/// <summary>
		/// The nickname item, which is the default item, shows the selected nickname and is hidden
		/// when nothing is selected or the selection is the user's own nickname; the same
		/// own-nickname test hides every action item.
		/// </summary>
		void contextMenuUsers_Popup(object sender, EventArgs e)
		{
			// The nickname is captured when the menu opens, so each menu handler acts on the user
			// who was selected at popup time.
			clickedNickname=tableString1_GetNicknameAtXY();
			bool isNicknameClicked=(clickedNickname != null);
			bool isNicknameClickedOtherThanMe=isNicknameClicked &&
											  clickedNickname !=
											  ChatUtil.GetNickname();
			bool hasPermission=
				NntpApp.nntp.server.ServerPermission.ChatWriteAllowed;
			menuItemNickname.Visible=isNicknameClickedOtherThanMe;
			menuItemNickname.Text=clickedNickname == null
									  ? ""
									  : clickedNickname;
			menuItemOpenChat.Visible=
				isNicknameClickedOtherThanMe && hasPermission;
			menuItemSendFile.Visible=
				isNicknameClickedOtherThanMe && hasPermission;
			menuItemIgnoreUser.Visible=
				isNicknameClickedOtherThanMe && hasPermission;
			// Ban requests depend on the kick-voting permission, not on write permission. A direct
			// ban is shown only to chat admins.
			menuItemBanRequest.Visible=isNicknameClickedOtherThanMe &&
									   NntpApp.nntp.server.ServerPermission.
										 ChatKickvotingAllowed;
			menuItemBan.Visible=NntpApp.Program.IsChatAdmin &&
								isNicknameClickedOtherThanMe;
		}

		/// <summary>
		/// Both the popup and the close action use the table's current selection; null means no row
		/// is selected.
		/// </summary>
		string tableString1_GetNicknameAtXY()
		{
			return tableStringUsers.GetSelectedItem();
		}

		void menuItemOpenChat_Click(object sender, EventArgs e)
		{
			if (clickedNickname != null)
			{
				ChatServerConnection.Instance.OpenPrivateChat(
															  clickedNickname,
															  true
															 );
			}
		}

		void menuItemSendFile_Click(object sender, EventArgs e)
		{
			if (clickedNickname != null)
			{
				ChatUtilWindows.SendFile(clickedNickname);
			}
		}

		void menuItemIgnoreUser_Click(object sender, EventArgs e)
		{
			if (clickedNickname != null)
			{
				ChatIgnoreUser.Instance.IgnoreUser(clickedNickname);
			}
		}

		void menuItemBanRequest_Click(object sender, EventArgs e)
		{
			if (clickedNickname != null)
			{
				ChatBanRequestForm frm=new ChatBanRequestForm(clickedNickname);
				frm.Show();
			}
		}

		void menuItemBan_Click(object sender, EventArgs e)
		{
			if (clickedNickname != null)
			{
				ChatUtilWindows.BanUser(clickedNickname);
			}
		}

		/// <summary>
		/// Double-clicking a row starts a reply to that nickname, the same as clicking a user in
		/// the chat view.
		/// </summary>
		void tableStringUsers_ClickItem
			(
			 string item,
			 int column,
			 string subItem
			)
		{
			replyToUser(item);
		}

		void textBoxMessage_TextChanged(object sender, EventArgs e)
		{
			// The message box is kept to at most five lines.
			WinUtil.LimitTextBoxLines(textBoxMessage, 5, true);
		}

		void chatContentControl1_KeyPress
			(
			 object sender,
			 System.Windows.Forms.KeyPressEventArgs e
			)
		{
			checkCharPressed(e);
		}

		/// <summary>
		/// A disabled box, for example without write permission, takes nothing. Pressing "h" with
		/// an empty box gives the text "h" with the caret after it; spaces and symbols are not
		/// copied.
		/// </summary>
		void checkCharPressed(System.Windows.Forms.KeyPressEventArgs e)
		{
			if (char.IsLetterOrDigit(e.KeyChar) || char.IsPunctuation(e.KeyChar))
			{
				// Only when the input box is empty is the typed character put into it and the
				// caret placed after it; otherwise existing text would be overwritten.
				if (textBoxMessage.Enabled && textBoxMessage.Text.Length == 0)
				{
					textBoxMessage.Focus();
					textBoxMessage.Text=e.KeyChar.ToString();
					textBoxMessage.Select(1, 0);
				}
			}
		}

		/// <summary>
		/// Uses the selection at click time, not clickedNickname. Any member can be dropped,
		/// including the original sender, after which that user's messages are no longer shown.
		/// </summary>
		void closeVirtualDiscussion()
		{
			string nickname=tableString1_GetNicknameAtXY();
			if (nickname != null)
			{
				removeUserFromList(nickname);
				showUserListAndSelectIt();
				lock (nicknamesClosedThisSession)
				{
					// Remembered for the rest of the session so addUserToList refuses this
					// nickname later.
					nicknamesClosedThisSession.Add(nickname);
				}
			}
		}

		void menuItemCloseVirtualDiscussion_Click
			(
			 object sender,
			 EventArgs e
			)
		{
			closeVirtualDiscussion();
		}

		#endregion
	}
}
