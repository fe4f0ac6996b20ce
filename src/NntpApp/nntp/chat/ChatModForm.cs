/*
 * Runs a chat moderation window with three parts: a message view, a box for typing moderator
 * messages, and a side list of admin nicknames. It registers a listener with
 * ChatServerConnection.Instance, and each incoming ChatMessage goes through
 * ChatMessageReceivedChatMessage. Moderator messages are appended to the view and can flash the
 * window and play a sound. User enter and leave events update the cached sorted admin list, which
 * is then rebuilt from the server's user list and pushed to the table on the UI thread. DoShow
 * keeps at most one live instance through a static field, which Dispose clears along with removing
 * the listener.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.util;
using NntpApp.controls;
using static NntpApp.nntp.server.RpcClient;

namespace NntpApp.nntp.chat {
	//---------------------------------------------------------------------------
	public class ChatModForm : Form {

		//-----------------------------------------------------------------------
		private static XResource Res = new XResource("ChatModForm.res");
		/// <summary>
		/// The single live window used by DoShow. It is reset to null in Dispose so the next DoShow
		/// creates a fresh form.
		/// </summary>
		private static ChatModForm Instance1 = null;

		//-----------------------------------------------------------------------
		ChatMessageReceivedDlg ChatMessageReceivedDlg1;

		/// <summary>
		/// Nickname captured when the table's context menu opens. The Click handlers read it later,
		/// because the selection may change after the popup.
		/// </summary>
		string MenuNickname = null;

		/// <summary>
		/// Sorted nicknames of admins. It is replaced with a new list rather than edited in place,
		/// so a list already assigned to TAdmins.Items is never changed under it.
		/// </summary>
		List<string> AdminUsers1 = new List<string>();

		private System.Windows.Forms.TextBox TEdit;
		private System.Windows.Forms.Panel pPanel;
		private NntpApp.nntp.chat.ChatMessageControl ep;
		private System.Windows.Forms.LinkLabel LEmoticon;
		private System.Windows.Forms.ContextMenu menuUserCommands;
		private System.Windows.Forms.MenuItem mNickname;
		private System.Windows.Forms.MenuItem MStart;
		private System.Windows.Forms.MenuItem mSendFile;
		private NntpApp.controls.TableString TAdmins;
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Passed by ref to ChatUtilWindows.SetReplyToUser, which can update it when a nickname is
		/// clicked.
		/// </summary>
		string RecipientNickname = null;

		//-----------------------------------------------------------------------
		public ChatModForm() {
			// Init must run first because it creates every control that the following lines
			// configure.
			Init();

			ep.AllowTimestamp = true;
			ep.HighlightMessagesForMe = true;
			ep.HighlightMyMessages = true;
			ep.ShowFollowDiscussion = true;
			ep.ShowChatModMessages = true;
			ep.WhiteBackground = true;
			ep.SetBackgroundColor(Color.FromArgb(255,255,245));
			
			TAdmins.CaptureFocus = false;

			// The column must exist before InitAdminUsers pushes nicknames into the table.
			InitTAdmins();

			this.Icon = WinUtil.MainWindow.GetIcon();
			InitAdminUsers();
			
			ChatMessageReceivedDlg1 = new ChatMessageReceivedDlg(ChatMessageReceivedDlg);
			// From here on, server messages reach this form through ChatMessageReceivedDlg until
			// Dispose removes the listener.
			ChatServerConnection.Instance.AddListener(ChatMessageReceivedDlg1);

			// Without chat write permission, typing and the smiley picker are disabled, but the
			// form still shows incoming moderator messages.
			bool enableWrite = ServerPermission.ChatWriteAllowed;
			TEdit.Enabled = enableWrite;
			LEmoticon.Enabled = enableWrite;

			Text = Res.Title;
			WinUtil.Translate(Res, new Control[] { LEmoticon });
			WinUtil.Translate(Res, MStart, "&(Speak)..., HIDE(1,5)");
			WinUtil.Translate(Res, mSendFile, "&(Kick)...");
			WinUtil.InitColors(this);
		}

		//---------------------------------------------------------------------------
		private void InitTAdmins() {
			// A single column whose cell text is the nickname string itself.
			Table<string>.Column colAdmin = TAdmins.AddColumn("###nickname", "admin", 100);
			colAdmin.AddText(delegate(string admin) { return admin; });
			// Sorting is turned off because AdminUsers1 is already kept sorted.
			colAdmin.CanSort = false;
			TAdmins.Localize(Res);
		}

		//-----------------------------------------------------------------------
		private void InitAdminUsers() {
			// Rebuilds the admin list from the server's current user list. Any exception is
			// logged, and if it happens before the assignment below, the previous AdminUsers1 is
			// kept.
			try {
				List<ChatUser> adminUsers = new List<ChatUser>();
				List<String> adminUsers1 = new List<String>();
				foreach (ChatUser user in ChatServerConnection.Instance.GetUserList()) {
					if (user.IsAdmin) {
						adminUsers.Add(user);
						adminUsers1.Add(user.Nickname);
					}
				}
				// The message view gets the full ChatUser objects of admins, while the table only
				// gets their nicknames.
				ep.InitUsers(adminUsers.ToArray());

				// The new list replaces the old one wholesale and is sorted before being shown.
				AdminUsers1 = adminUsers1;
				AdminUsers1.Sort();
				ChatAdminListChanged();
			} catch (Exception ex) {
				AppLog.Log("ChatModForm.InitAdminUsers", ex);
			}

		}

		//-----------------------------------------------------------------------
		protected override void Dispose(bool disposing) {
			// Only on an explicit dispose: unregister from the connection so it stops calling into
			// this form, and free the slot so DoShow can open a new window.
			if (disposing) {
				ChatServerConnection.Instance.RemoveListener(ChatMessageReceivedDlg1);
				Instance1 = null;
				if (components != null) {
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}
		#region ZZZCODE: MainProc
		//---------------------------------------------------------------------------
        private void Init()
        {
        	// Creates and lays out all controls. SuspendLayout and ResumeLayout batch the layout
        	// work so it runs once at the end rather than after each property change.
        	this.TEdit = new System.Windows.Forms.TextBox();
        	this.menuUserCommands = new System.Windows.Forms.ContextMenu();
        	this.mNickname = new System.Windows.Forms.MenuItem();
        	this.MStart = new System.Windows.Forms.MenuItem();
        	this.mSendFile = new System.Windows.Forms.MenuItem();
        	this.pPanel = new System.Windows.Forms.Panel();
        	this.ep = new NntpApp.nntp.chat.ChatMessageControl();
        	this.LEmoticon = new System.Windows.Forms.LinkLabel();
        	this.TAdmins = new NntpApp.controls.TableString();
        	this.pPanel.SuspendLayout();
        	this.SuspendLayout();
        	// 
        	// TEdit
        	// 
        	this.TEdit.AcceptsReturn = true;
        	this.TEdit.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
        			| System.Windows.Forms.AnchorStyles.Right)));
        	this.TEdit.Location = new System.Drawing.Point(8, 424);
        	// Caps a message at 500 characters. TEditTextChanged separately caps the visible
        	// lines.
        	this.TEdit.MaxLength = 500;
        	this.TEdit.Multiline = true;
        	this.TEdit.Name = "TEdit";
        	this.TEdit.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
        	this.TEdit.Size = new System.Drawing.Size(696, 44);
        	this.TEdit.TabIndex = 3;
        	this.TEdit.TextChanged += new System.EventHandler(this.TEditTextChanged);
        	this.TEdit.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TEditKeyDown);
        	// With AcceptsReturn true, Enter would normally insert a newline. TEditKeyPress
        	// intercepts '\r' and sends the message instead.
        	this.TEdit.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.TEditKeyPress);
        	// 
        	// menuUserCommands
        	// 
        	this.menuUserCommands.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
        			this.mNickname,
        			this.MStart,
        			this.mSendFile});
        	this.menuUserCommands.Popup += new System.EventHandler(this.MenuUserCommandsPopup);
        	// 
        	// mNickname
        	// 
        	this.mNickname.DefaultItem = true;
        	this.mNickname.Index = 0;
        	this.mNickname.Text = "Start Private Chat";
        	// 
        	// MStart
        	// 
        	this.MStart.Index = 1;
        	this.MStart.Text = "Kick...";
        	this.MStart.Click += new System.EventHandler(this.MStartClick);
        	// 
        	// mSendFile
        	// 
        	this.mSendFile.Index = 2;
        	this.mSendFile.Text = "Send &File...";
        	this.mSendFile.Click += new System.EventHandler(this.MSendFileClick);
        	// 
        	// pPanel
        	// 
        	this.pPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
        			| System.Windows.Forms.AnchorStyles.Left) 
        			| System.Windows.Forms.AnchorStyles.Right)));
        	this.pPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
        	this.pPanel.Controls.Add(this.ep);
        	this.pPanel.Location = new System.Drawing.Point(8, 8);
        	this.pPanel.Name = "pPanel";
        	this.pPanel.Size = new System.Drawing.Size(696, 404);
        	this.pPanel.TabIndex = 8;
        	// 
        	// ep
        	// 
        	this.ep.AutoScroll = true;
        	this.ep.AutoScrollMinSize = new System.Drawing.Size(0, 10);
        	this.ep.BackColor = System.Drawing.SystemColors.ControlLight;
        	this.ep.Dock = System.Windows.Forms.DockStyle.Fill;
        	this.ep.EnableScrollDown = true;
        	this.ep.Font = new System.Drawing.Font("Consolas", 9.75F);
        	this.ep.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
        	this.ep.Location = new System.Drawing.Point(0, 0);
        	this.ep.Name = "ep";
        	this.ep.Size = new System.Drawing.Size(692, 400);
        	this.ep.TabIndex = 0;
        	this.ep.UserClicked += new NntpApp.nntp.chat.ChatMessageControl.UserClickedDlg(this.EpUserClicked);
        	this.ep.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.EpHandleKeyPress);
        	this.ep.KeyDown += new System.Windows.Forms.KeyEventHandler(this.EpHandleKeyDown);
        	// 
        	// LEmoticon
        	// 
        	this.LEmoticon.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        	this.LEmoticon.ImeMode = System.Windows.Forms.ImeMode.NoControl;
        	this.LEmoticon.LinkArea = new System.Windows.Forms.LinkArea(0, 7);
        	this.LEmoticon.LinkColor = System.Drawing.Color.DarkBlue;
        	this.LEmoticon.Location = new System.Drawing.Point(712, 428);
        	this.LEmoticon.Name = "LEmoticon";
        	this.LEmoticon.Size = new System.Drawing.Size(88, 20);
        	this.LEmoticon.TabIndex = 9;
        	this.LEmoticon.TabStop = true;
        	this.LEmoticon.Text = "Smilies...";
        	this.LEmoticon.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LEmoticonLinkClicked);
        	// 
        	// TAdmins
        	// 
        	this.TAdmins.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
        			| System.Windows.Forms.AnchorStyles.Right)));
        	this.TAdmins.BackColor = System.Drawing.SystemColors.Control;
        	this.TAdmins.CanChangeSelection = true;
        	// Right-clicking the admin table opens this menu. MenuUserCommandsPopup decides which
        	// items are visible.
        	this.TAdmins.ContextMenu = this.menuUserCommands;
        	this.TAdmins.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
        	this.TAdmins.HeaderHeight = 18;
        	this.TAdmins.ItemHeight = 16;
        	this.TAdmins.Location = new System.Drawing.Point(712, 8);
        	this.TAdmins.Name = "TAdmins";
        	this.TAdmins.ScrollBarAlwaysVisible = false;
        	this.TAdmins.SelectionMode = System.Windows.Forms.SelectionMode.One;
        	this.TAdmins.Size = new System.Drawing.Size(112, 404);
        	this.TAdmins.TabIndex = 7;
        	this.TAdmins.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TableUserKeyDown);
        	this.TAdmins.DoubleClickItem += new NntpApp.controls.Table<string>.ClickItemHandler(this.TableUserDoubleClickItem);
        	// 
        	// ChatModForm
        	// 
        	this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
        	this.ClientSize = new System.Drawing.Size(832, 478);
        	this.Controls.Add(this.LEmoticon);
        	this.Controls.Add(this.pPanel);
        	this.Controls.Add(this.TAdmins);
        	this.Controls.Add(this.TEdit);
        	this.Name = "ChatModForm";
        	this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        	this.Text = "Chat Moderation";
        	this.Load += new System.EventHandler(this.ChatViewFormLoad);
        	// Closing the form disposes it, which also unregisters the server listener.
        	this.Closed += new System.EventHandler(this.ChatViewFormClosed);
        	this.pPanel.ResumeLayout(false);
        	this.ResumeLayout(false);
        	this.PerformLayout();

        }
		#endregion

		//-----------------------------------------------------------------------
		private void LEmoticonLinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
			// Opens a non-modal picker. Each selected smiley is appended to the current text, and
			// the caret moves to the end so typing continues after it.
			TEdit.Focus();
			SmileySelectForm emoticonSelectForm = new SmileySelectForm();
			emoticonSelectForm.SmileySelected += new SmileySelectForm.SmileySelectedDlg(delegate(string emoticon) {
				TEdit.Text = ChatUtil.AddSmiley(TEdit.Text, emoticon);
				TEdit.Select(TEdit.Text.Length, 0);	// positions cursor at end of text
				TEdit.Focus();
			});
			emoticonSelectForm.Show();
		}

		//---------------------------------------------------------------------------
		private void TEditKeyDown(object sender, KeyEventArgs e) {
			// Alt+S and Ctrl+Enter both send the message and mark the key as handled.
			if (e.Alt && e.KeyCode == Keys.S) {
				e.Handled = true;
				TEditTextSend();
				return;
			}
			if (e.Control && e.KeyCode == Keys.Return) {
				e.Handled = true;
				TEditTextSend();
				return;
			}
			// Home and End stay with the text box for caret movement instead of being forwarded to
			// the message view.
			if (e.KeyCode == Keys.Home || e.KeyCode == Keys.End) {
				return;
			}
			if (e.KeyCode == Keys.Escape) {
				Close();
				return;
			}
			// Every other key is forwarded to the message view's key handler, so it can react
			// while focus stays in the text box.
			ep.ChatContentControl_KeyDown(sender, e);
		}

		//-----------------------------------------------------------------------
		private void TEditKeyPress(object sender, KeyPressEventArgs e) {
			// A plain Enter sends the message. Setting Handled stops the newline from being
			// inserted.
			if (e.KeyChar == '\r') {
				e.Handled = true;
				TEditTextSend();
			}
		}

		//-----------------------------------------------------------------------
		private void TEditTextSend() {
			String message = TEdit.Text;
			// The text is normalized first. If the result is empty, nothing is sent and the box is
			// left unchanged.
			message = ChatUtil.NormalizeMessage(message);
			if (StringUtil.IsEmpty(message)) {
				return;
			}

			// send
			if (ChatUtilWindows.SendChatModMessage(message, this)) {
				TEdit.Text = "";
			}
		}
		#region ZZZCODE: ChatMessageReceivedDlg
		//---------------------------------------------------------------------------
		private void ChatViewFormClosed(object sender, EventArgs e) {
			// Closed fires once the window is gone. Disposing here triggers the cleanup in
			// Dispose.
			Dispose();
		}

		//-----------------------------------------------------------------------
		private bool ChatMessageReceivedDlg(ChatMessage chatMessage) {
			// Called by the server connection for each message. It always returns true and always
			// asks for the admin tables to be refreshed.
			ChatMessageReceivedChatMessage(chatMessage, true);
			return true;
		}

		//-----------------------------------------------------------------------
		private List<string> ParseMentionedUsers(string chatMessage) {
			List<string> mentionedUsers = new List<string>();
			int pos = 0;
			while (true) {
				pos = chatMessage.IndexOf('@', pos);
				if (pos == -1) {
					break;
				}
				mentionedUsers.Add(chatMessage.Substring(pos + 1));
				pos++;
			}
			return mentionedUsers;
		}

		#endregion
		//---------------------------------------------------------------------------
		private void ChatMessageReceivedChatMessage(ChatMessage chatMessage, bool updateTables) {
			// Moderator messages are shown, enter and leave events update the admin list, and
			// every other message type is ignored.
			if (chatMessage.MessageType == ChatMessage.MessageTypeEnum.ChatModMessage) {
				ChatUserAdminNoticeReceived(chatMessage);

			} else if (chatMessage.MessageType == ChatMessage.MessageTypeEnum.UserEnter) {
				// A joining admin is added to the cached list first. When updateTables is true,
				// the list is then rebuilt from the server for every entering user, admin or not.
				if (chatMessage.UserIsAdmin) {
					AdminUsersJoined(chatMessage.User);
				}
				if (updateTables) { InitAdminUsers(); }

			} else if (chatMessage.MessageType == ChatMessage.MessageTypeEnum.UserLeave) {
				// Leaves are checked against the cached list, because the leave event is not
				// examined for an admin flag. Only a departing admin causes a rebuild.
				if (IsAdminUser(chatMessage.User)) {
					AdminUsersQuit(chatMessage.User);
					if (updateTables) { InitAdminUsers(); }
				}
			}
		}

		//---------------------------------------------------------------------------
		private bool IsAdminUser(string nickname) {
			// Null or empty nicknames are never admins. Otherwise this checks the local cache and
			// does not query the server.
			if (StringUtil.IsEmpty(nickname))
				return false;
			return AdminUsers1.Contains(nickname);
		}

		//---------------------------------------------------------------------------
		private void ChatUserAdminNoticeReceived(ChatMessage chatMessage) {

			// The message goes to the view immediately. The flash and sound are queued on the main
			// thread without waiting for them.
			ep.AddMessage(chatMessage);

			ThreadUtilWindows.RunInMainThreadNoWait(delegate() { ChatUserAdminNoticeReceivedInGui(); });
		}

		//---------------------------------------------------------------------------
		private void AdminUsersQuit(string nickname) {
			if (AdminUsers1.Contains(nickname)) {
				// Copy, remove, then swap, so the list currently shown in the table is not
				// modified in place.
				List<string> adminUsers = new List<string>(AdminUsers1);
				adminUsers.Remove(nickname);
				AdminUsers1 = adminUsers;
			}
		}

		//---------------------------------------------------------------------------
		private bool AdminUsersJoined(String nickname) {
			// Returns false for a duplicate so a nickname appears only once. Otherwise it inserts
			// the name and re-sorts, keeping the list alphabetical for the table.
			if (AdminUsers1.Contains(nickname)) {
				return false;
			}
			List<string> adminUsers = new List<string>(AdminUsers1);
			adminUsers.Add(nickname);
			adminUsers.Sort();
			AdminUsers1 = adminUsers;
			return true;
		}


		//-----------------------------------------------------------------------
		private void ChatAdminListChanged() {

			// Callers may run off the UI thread. In that case Invoke marshals the table update
			// onto it and blocks until the update finishes.
			if (InvokeRequired) {
				this.Invoke(new ThreadStart(delegate() { ChatAdminListChangedInGui(); }));
			}
			else {
				ChatAdminListChangedInGui();
			}
		}

		//-----------------------------------------------------------------------
		private void ChatAdminListChangedInGui() {
			// The table is given the current list reference. Later changes swap AdminUsers1 rather
			// than edit it, so the table is reassigned here each time.
			TAdmins.Items = AdminUsers1;
			TAdmins.Refresh();
		}

		//-----------------------------------------------------------------------
		private void ChatViewFormLoad(object sender, EventArgs e) {
			// Repeats the table update after load, in case the constructor's call happened before
			// the control was ready to show items.
			ChatAdminListChanged();
		}

		//-----------------------------------------------------------------------
		private void EpHandleKeyDown(object sender, KeyEventArgs e) {
			// Escape closes the form. Keys with Alt or Control are left to the view, for example
			// shortcuts such as copy.
			if (e.KeyCode == Keys.Escape) {
				Close();
				return;
			}
			if((e.Modifiers & Keys.Alt) != 0) {
				return; 
			}
			if ((e.Modifiers & Keys.Control) != 0) {
				return;
			}
			if (e.KeyCode >= Keys.A && e.KeyCode <= Keys.Z || e.KeyCode == Keys.Shift) {		// don't include space, down, etc
				// Moving focus on a letter lets the user start typing without clicking the text
				// box.
				TableUserFocusMessageTextBox();
			}
		}

		//-----------------------------------------------------------------------
		private void TableUserFocusMessageTextBox() {
			TEdit.Focus();
		}


		//-----------------------------------------------------------------------
		private void EpHandleKeyPress(object sender, KeyPressEventArgs e) {
			EpKeyPress(e);
		}

		//-----------------------------------------------------------------------
		private void EpKeyPress(KeyPressEventArgs e) {
			// Only letters, digits and punctuation are transferred. The first character is placed
			// into an empty box and the caret goes after it. For example, typing 'h' in the view
			// gives "h" with the caret at index 1. If the box already holds text, the key is not
			// copied.
			if (Char.IsLetterOrDigit(e.KeyChar) || Char.IsPunctuation(e.KeyChar)) {
				if (TEdit.Enabled) {
					if (TEdit.Text.Length == 0) {			// don't start with a space or other leading char
						TEdit.Focus();
						TEdit.Text = e.KeyChar.ToString();
						TEdit.Select(1, 0);
					}
				}
			}
		}

		//-----------------------------------------------------------------------
		private void TableUserKeyDown(object sender, KeyEventArgs e) {
			// Escape in the admin table closes the form. Other keys keep the table's default
			// behavior.
			if (e.KeyCode == Keys.Escape) {
				Close();
				return;
			}
		}

		//-----------------------------------------------------------------------
		private void TableUserDoubleClickItem(string nick, int index, string column) {
			// A double-click on an admin behaves like clicking that user's name in the message
			// view and sets up a reply to them.
			EpUserClicked(nick);
		}

		//-----------------------------------------------------------------------
		private void MenuUserCommandsPopup(object sender, EventArgs e) {
			// The selection is read when the menu opens. With no selection, every item is hidden.
			// For the user's own nickname, every item is hidden too.
			MenuNickname = TableGetSelectedNickname();
			bool enabled = MenuNickname != null;
			bool myself = enabled && MenuNickname == ChatUtil.GetNickname();

			bool enableWrite = ServerPermission.ChatWriteAllowed;
			mNickname.Visible = enabled && !myself;
			// The first item shows the selected nickname as its caption.
			mNickname.Text = MenuNickname == null ? "" : MenuNickname;
			// The second and third items also need chat write permission, which is checked again
			// here because it can differ from the value seen at construction.
			MStart.Visible = enabled && !myself && enableWrite;
			mSendFile.Visible = enabled && !myself && enableWrite;
		}

		//-----------------------------------------------------------------------
		private string TableGetSelectedNickname() {
			return TAdmins.GetSelectedItem();
		}

		//-----------------------------------------------------------------------
		private void MStartClick(object sender, EventArgs e) {
			// Uses the nickname captured at popup time and opens a private chat with that user.
			if (MenuNickname != null) {
				ChatServerConnection.Instance.OpenPrivateChat(MenuNickname, true);
			}
		}

		//-----------------------------------------------------------------------
		private void MSendFileClick(object sender, EventArgs e) {
			if (MenuNickname != null) {
				// Sends a file to the nickname captured when the menu opened. Nothing happens if
				// no nickname was selected.
				ChatUtilWindows.SendFile(MenuNickname);
			}
		}

		//-----------------------------------------------------------------------
		private void EpUserClicked(string nickname) {
			// Updates the text box to address the clicked user and may change RecipientNickname
			// through the ref argument.
			ChatUtilWindows.SetReplyToUser(TEdit, nickname, ref RecipientNickname);
		}

		//-----------------------------------------------------------------------
		private void TEditTextChanged(object sender, EventArgs e) {
			// Limits the input box to five lines on every edit.
			WinUtil.LimitTextBoxLines(TEdit, 5, true);
		}

		//-----------------------------------------------------------------------
		public static void DoShow() {
			// If a window is already open and not disposed, it is brought to the front instead of
			// creating a second one.
			if (Instance1 != null && !Instance1.IsDisposed) {
				WinUtil.BringToFront(Instance1);
				return;
			}
			// The new form is stored before Show, so a repeated DoShow call finds it.
			ChatModForm win1 = new ChatModForm();
			Instance1 = win1;
			win1.Show();
		}

		//-----------------------------------------------------------------------
		private void DoFlashAndPlaySoundAsync(bool checkConfig) {
			try {
				// With checkConfig false, a window that is focused and not minimized gets no
				// alert. Otherwise it flashes, and plays the private message sound if that setting
				// is on. Failures are only logged.
				if (!checkConfig && IsInFocus()) {
					return;
				}

				WinUtil.FlashWindow(this, false);

				if (AppConfig.Instance.GetPrivateMessageSound()) {
					WinUtil.PlaySound("private_message");
				}
			}
			catch (Exception ex) {
				AppLog.Log("ChatModForm.DoFlashAndPlaySoundAsync", ex);
			}
		}

		//-----------------------------------------------------------------------
		private bool IsInFocus() {
			// A minimized window counts as unfocused even if it still holds focus, so a minimized
			// window still gets the alert.
			if (WindowState == FormWindowState.Minimized) {
				return false;
			}
			if (!ContainsFocus) {
				return false;
			}
			return true;
		}

		//-----------------------------------------------------------------------
		private void ChatUserAdminNoticeReceivedInGui() {
			// Runs on the main thread through RunInMainThreadNoWait. It passes false so no alert
			// is given while the moderator is already looking at the window.
			DoFlashAndPlaySoundAsync(false);
		}
	}
}
