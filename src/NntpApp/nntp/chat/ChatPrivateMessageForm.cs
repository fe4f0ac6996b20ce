/*
 * Shows a private chat window with one other user: it sends typed text and files to that user and
 * displays that user's incoming messages. The constructor registers MessageReceived as a listener
 * on the shared chat server connection, and Dispose removes it, so the form must be disposed to
 * stop the callbacks; the Closed handler does this. MessageReceived keeps only the partner's
 * messages, adds them to the message view and queues alerts on the main thread. A Notify message
 * from the partner raises the closed alert instead. A close attempt within about 1.5 seconds of a
 * shown message is cancelled.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.ComponentModel;

using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.util;

namespace NntpApp.nntp.chat
{
   /// <summary>
   /// Message form for private chat.
   /// </summary>
   public class ChatPrivateMessageForm : Form
   {
      private static XResource txtrm;
      private string user;
      private bool isInitiator;
      /// <summary>
      /// Time the last partner message was shown; DateTime.MinValue means none has been shown yet,
      /// which lets IsMessageJustReceived allow closing.
      /// </summary>
      private DateTime lastMessageTime;
      /// <summary>
      /// Kept as a field so the same delegate instance that was added as a listener can be removed
      /// again in Dispose.
      /// </summary>
      private NntpApp.nntp.server.RpcClient.ChatMessageReceivedDlg messageReceivedDlg;
      private TextBox txtMessage;
      private ChatMessageControl chatMessageControl;
      private Button btnOk;
      private Button btnFile;
      private Panel pnlMessages;
      private LinkLabel lnkSmiley;
      private Button btnSend;
      private Container components;

      /// <summary>
      /// Initializes a new instance of the <see cref="ChatPrivateMessageForm"/> class.
      /// </summary>
      /// <param name="user">The user to talk with.</param>
      /// <param name="isInitiator">If set to <c>true</c> this instance started talking.</param>
      public ChatPrivateMessageForm(string user, bool isInitiator)
      {
         lastMessageTime = DateTime.MinValue;
         components = null;
         InitializeComponent();

         this.user = user;
         this.isInitiator = isInitiator;

         this.Text = user;

         messageReceivedDlg = new NntpApp.nntp.server.RpcClient.ChatMessageReceivedDlg(MessageReceived);
         ChatServerConnection.Instance.AddListener(messageReceivedDlg);

         chatMessageControl.ShowPrivateMessages = true;
         chatMessageControl.AlwaysShowEnterLeave = true;

         // Without write permission the input controls are disabled; Send checks the same
         // permission again, so keyboard shortcuts cannot send either.
         bool allow = ServerPermission.ChatWriteAllowed;
         txtMessage.Enabled = allow;
         lnkSmiley.Enabled = allow;
         btnFile.Enabled = allow;

         chatMessageControl.SetBackgroundColor(this.BackColor);

         // The Send button is shown only to chat admins; its click sends a notify call to the
         // partner.
         btnSend.Visible = Program.IsChatAdmin;

         WinUtil.Translate(txtrm, btnFile, btnOk);
         WinUtil.Translate(txtrm, lnkSmiley);

         WinUtil.InitColors(this);
      }


      /// <summary>
      /// Loads the text resource that the constructor passes to WinUtil.Translate.
      /// </summary>
      static ChatPrivateMessageForm() { txtrm = new XResource("UNREADABLE_STRING_4460"); }

      /// <summary>
      /// Gets the user for this window.
      /// </summary>
      public string User
      {
         get { return user; }
      }

      /// <summary>
      /// Releases unmanaged and - optionally - managed resources
      /// </summary>
      /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
      protected override void Dispose(bool disposing)
      {
         if (disposing)
         {
            // Unregistering here stops the chat connection from calling MessageReceived on a
            // disposed form.
            ChatServerConnection.Instance.RemoveListener(messageReceivedDlg);

            if (components != null)
            {
               components.Dispose();
            }
         }
         base.Dispose(disposing);
      }

      #region Designer code

      private void InitializeComponent()
      {
         ComponentResourceManager resources = new ComponentResourceManager(typeof(ChatPrivateMessageForm));
         this.txtMessage = new System.Windows.Forms.TextBox();
         this.btnOk = new System.Windows.Forms.Button();
         this.btnFile = new System.Windows.Forms.Button();
         this.pnlMessages = new System.Windows.Forms.Panel();
         this.lnkSmiley = new System.Windows.Forms.LinkLabel();
         this.btnSend = new System.Windows.Forms.Button();
         this.chatMessageControl = new NntpApp.nntp.chat.ChatMessageControl();
         this.pnlMessages.SuspendLayout();
         this.SuspendLayout();
         this.txtMessage.AcceptsReturn = true;
         this.txtMessage.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
         this.txtMessage.Location = new System.Drawing.Point(8, 376);
         this.txtMessage.MaxLength = 2500;
         this.txtMessage.Multiline = true;
         this.txtMessage.Name = "txtMessage";
         this.txtMessage.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
         this.txtMessage.Size = new System.Drawing.Size(536, 44);
         this.txtMessage.TabIndex = 1;
         this.txtMessage.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtMessage_KeyDown);
         this.txtMessage.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtMessage_KeyPress);
         this.btnOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
         this.btnOk.ImeMode = System.Windows.Forms.ImeMode.NoControl;
         this.btnOk.Location = new System.Drawing.Point(8, 4);
         this.btnOk.Name = "btnOk";
         this.btnOk.Size = new System.Drawing.Size(74, 23);
         this.btnOk.TabIndex = 2;
         this.btnOk.Text = "Close";
         this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
         this.btnFile.FlatStyle = System.Windows.Forms.FlatStyle.System;
         this.btnFile.ImeMode = System.Windows.Forms.ImeMode.NoControl;
         this.btnFile.Location = new System.Drawing.Point(88, 4);
         this.btnFile.Name = "btnFile";
         this.btnFile.Size = new System.Drawing.Size(60, 23);
         this.btnFile.TabIndex = 3;
         this.btnFile.Text = "File...";
         this.btnFile.Click += new System.EventHandler(this.btnFile_Click);
         this.pnlMessages.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
         this.pnlMessages.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
         this.pnlMessages.Controls.Add(this.chatMessageControl);
         this.pnlMessages.Location = new System.Drawing.Point(8, 32);
         this.pnlMessages.Name = "pnlMessages";
         this.pnlMessages.Size = new System.Drawing.Size(596, 340);
         this.pnlMessages.TabIndex = 4;
         this.lnkSmiley.Anchor = ((System.Windows.Forms.AnchorStyles) ((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
         this.lnkSmiley.ImeMode = System.Windows.Forms.ImeMode.NoControl;
         this.lnkSmiley.LinkArea = new System.Windows.Forms.LinkArea(0, 7);
         this.lnkSmiley.LinkColor = System.Drawing.Color.DarkBlue;
         this.lnkSmiley.Location = new System.Drawing.Point(552, 380);
         this.lnkSmiley.Name = "lnkSmiley";
         this.lnkSmiley.Size = new System.Drawing.Size(52, 20);
         this.lnkSmiley.TabIndex = 6;
         this.lnkSmiley.TabStop = true;
         this.lnkSmiley.Text = "Smiley";
         this.lnkSmiley.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkSmiley_LinkClicked);
         this.btnSend.Location = new System.Drawing.Point(154, 4);
         this.btnSend.Name = "btnSend";
         this.btnSend.Size = new System.Drawing.Size(47, 23);
         this.btnSend.TabIndex = 7;
         this.btnSend.Text = "Send";
         this.btnSend.UseVisualStyleBackColor = true;
         this.btnSend.Visible = false;
         this.btnSend.Click += new System.EventHandler(this.btnSend_Click);
         this.chatMessageControl.AutoScroll = true;
         this.chatMessageControl.AutoScrollMinSize = new System.Drawing.Size(0, 10);
         this.chatMessageControl.BackColor = System.Drawing.Color.FromArgb(((int) (((byte) (241)))), ((int) (((byte) (239)))), ((int) (((byte) (226)))));
         this.chatMessageControl.Dock = System.Windows.Forms.DockStyle.Fill;
         this.chatMessageControl.EnableScrollDown = true;
         this.chatMessageControl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
         this.chatMessageControl.ForeColor = System.Drawing.Color.FromArgb(((int) (((byte) (0)))), ((int) (((byte) (0)))), ((int) (((byte) (0)))));
         this.chatMessageControl.Location = new System.Drawing.Point(0, 0);
         this.chatMessageControl.Name = "chatMessageControl";
         this.chatMessageControl.Size = new System.Drawing.Size(592, 336);
         this.chatMessageControl.TabIndex = 0;
         this.chatMessageControl.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.chatMessageControl_KeyPress);
         this.chatMessageControl.KeyDown += new System.Windows.Forms.KeyEventHandler(this.chatMessageControl_KeyDown);
         this.AllowDrop = true;
         this.ClientSize = new System.Drawing.Size(612, 426);
         this.Controls.Add(this.btnSend);
         this.Controls.Add(this.lnkSmiley);
         this.Controls.Add(this.pnlMessages);
         this.Controls.Add(this.btnFile);
         this.Controls.Add(this.btnOk);
         this.Controls.Add(this.txtMessage);
         this.Icon = ((System.Drawing.Icon) (resources.GetObject("$this.Icon")));
         this.Name = "ChatPrivateMessageForm";
         this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
         this.Load += new System.EventHandler(this.ChatPrivateMessageForm_Load);
         this.Closed += new System.EventHandler(this.ChatPrivateMessageForm_Closed);
         this.Activated += new System.EventHandler(this.ChatPrivateMessageForm_Activated);
         this.DragDrop += new System.Windows.Forms.DragEventHandler(this.ChatPrivateMessageForm_DragDrop);
         this.Closing += new System.ComponentModel.CancelEventHandler(this.ChatPrivateMessageForm_Closing);
         this.DragEnter += new System.Windows.Forms.DragEventHandler(this.ChatPrivateMessageForm_DragEnter);
         this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.ChatPrivateMessageForm_KeyPress);
         this.pnlMessages.ResumeLayout(false);
         this.ResumeLayout(false);
         this.PerformLayout();

      }
      #endregion

      private void ChatPrivateMessageForm_Activated(object sender, EventArgs e)
      {
         txtMessage.Focus();
      }

      private void txtMessage_KeyDown(object sender, KeyEventArgs e)
      {
         if (e.Alt && e.KeyCode == Keys.S)
         {
            e.Handled = true;
            Send();
            return;
         }
         if (e.Control && e.KeyCode == Keys.Return)
         {
            e.Handled = true;
            Send();
            return;
         }

         // Home and End return without being handled, so the text box keeps its normal caret
         // movement and the keys are not forwarded to the message view below.
         if ((e.KeyCode == Keys.Home) || (e.KeyCode == Keys.End))
         {
            // eat it
            return;
         }
         // Escape closes the window, but ChatPrivateMessageForm_Closing can still cancel the close
         // if a message has just been shown.
         if (e.KeyCode == Keys.Escape)
         {
            this.Close();
            return;
         }

         // Any other key is passed on to the message view's own key handler while focus stays in
         // the text box.
         chatMessageControl.ChatContentControl_KeyDown(sender, e);
      }

      private void txtMessage_KeyPress(object sender, KeyPressEventArgs e)
      {
         // Enter (character 13) sends the message; setting Handled stops the multiline box, which
         // accepts Return, from inserting a line break.
         if (e.KeyChar == 13)
         {
            e.Handled = true;
            Send();
         }
      }

      private void Send()
      {
         if (!ServerPermission.ChatWriteAllowed)
         {
            return;
         }

         string s = txtMessage.Text;
         // The text is normalized before the empty check, so input that normalizes to nothing is
         // never sent.
         s = ChatUtil.NormalizeMessage(s);
         if (StringUtil.IsEmpty(s))
         {
            return;
         }
         AppConfig.Instance.SetChatKnownUser(user, true);

         // The message is echoed locally only when sending succeeds; on failure the typed text
         // stays in the box so it can be sent again.
         if (ChatUtilWindows.SendPrivateMessage(s, user, this))
         {
            ChatMessage msg = new ChatMessage();
            msg.MessageType = ChatMessage.MessageTypeEnum.PrivateMessage;
            msg.Message = s;
            // The local copy is labelled with the user's own nickname and, when chat colors are
            // enabled, the configured color, matching what the partner sees.
            msg.User = ChatUtil.GetNickname();
            if (AppConfig.Instance.GetUseChatColors())
            {
               msg.IsColor = true;
               msg.Color = AppConfig.Instance.GetChatColor();
            }
            msg.Date = DateTime.Now;
            msg.ShowTime = true;

            chatMessageControl.AddMessage(msg);
            txtMessage.Text = "";
         }
      }

      /// <summary>
      /// Message received.
      /// </summary>
      /// <param name="msg">The MSG.</param>
      public bool MessageReceived(ChatMessage msg)
      {
         // Called for every chat message from the connection, not only the partner's; it always
         // returns true and logs any exception instead of passing it to the caller.
         try
         {
            if (IsClosePrivateMessage(msg))
            {
               // The other user closed his window
               ThreadUtilWindows.RunInMainThreadNoWait(new ThreadStart(OnPrivateChatClosed));
            }
            else
            {
               if (ShowMessage(msg))
               {
                  // Recording this time makes ChatPrivateMessageForm_Closing cancel a close
                  // attempt in the next 1.5 seconds.
                  lastMessageTime = DateTime.Now;
                  if (msg.MessageType == ChatMessage.MessageTypeEnum.PrivateMessage)
                  {
                     // Private messages are stamped with the local receive time so the view shows
                     // when they arrived here.
                     msg.ShowTime = true;
                     msg.Date = DateTime.Now;
                  }

                  // The alert is queued on the main thread without waiting, so the caller's thread
                  // is not blocked by flashing or sound.
                  ThreadUtilWindows.RunInMainThreadNoWait(this, new ThreadStart(OnMessageShown));
                  chatMessageControl.AddMessage(msg);
               }
            }
         }
         catch (Exception ex)
         {
            AppLog.Log(ex);
         }
         return true;
      }


      private bool IsClosePrivateMessage(ChatMessage val)
      {
         // A Notify message from the partner is treated as the signal that the partner closed
         // their window.
         return
            (
               (val.MessageType == ChatMessage.MessageTypeEnum.Notify)
               && (val.User != null)
               && (val.User == user)
            );
      }

      private bool ShowMessage(ChatMessage msg)
      {
         // Only private messages and enter or leave events from the partner are shown; messages
         // from anyone else, or with no user, are dropped.
         if ((msg.User != null) && (msg.User == user))
         {
            return (msg.MessageType == ChatMessage.MessageTypeEnum.PrivateMessage) ||
                   (msg.MessageType == ChatMessage.MessageTypeEnum.UserEnter) ||
                   (msg.MessageType == ChatMessage.MessageTypeEnum.UserLeave);
         }
         else
         {
            return false;
         }
      }

      private void ChatPrivateMessageForm_Closed(object sender, EventArgs e)
      {
         this.Dispose();
      }

      private void ChatPrivateMessageForm_DragEnter(object sender, DragEventArgs e)
      {
         e.Effect = DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Scroll;
      }

      /// <summary>
      /// Only the first dropped path that exists as a file is sent; a failure on one path is
      /// ignored and the next path is tried.
      /// </summary>
      private void ChatPrivateMessageForm_DragDrop(object sender, DragEventArgs e)
      {
         if (e.Data.GetDataPresent(DataFormats.FileDrop))
         {
            string[] ar = (string[]) e.Data.GetData(DataFormats.FileDrop);
            foreach (string file in ar)
            {
               try
               {
                  if (FileUtil.ExistsFile(file))
                  {
                     SendFile(file);
                     break;
                  }
               }
               catch (Exception)
               {
               }
            }
         }
      }

      private void SendFile(string file)
      {
         ChatSendFileForm frm = new ChatSendFileForm(user, file);
         frm.Show();
      }

      private void ChatPrivateMessageForm_Closing(object sender, CancelEventArgs e)
      {
         if (IsMessageJustReceived())
         {
            e.Cancel = true;
         }
      }

      private bool IsMessageJustReceived()
      {
         if (lastMessageTime != DateTime.MinValue)
         {
            // Example: a message shown at 12.0 s and a close at 13.2 s gives sec 1.2, so the close
            // is cancelled; at 14.0 s sec is 2.0 and the window closes. The lower bound of -1 also
            // treats a clock set back by up to one second as "just received".
            double sec = (DateTime.Now - lastMessageTime).TotalSeconds;
            if ((sec <= 1.5) && (sec >= -1))
            {
               // don't close the window by our selves
               return true;
            }
         }
         return false;
      }

      private void ChatPrivateMessageForm_Load(object sender, EventArgs e)
      {
         using (Graphics g = this.CreateGraphics())
         {
            WinUtil.FixButtons(g, btnOk, btnFile, btnSend);
         }

         // A window the user did not open was created for an incoming message, so it alerts even
         // if it already has focus.
         if (!isInitiator)
         {
            NotifyNewMessage(true);
         }
      }

      private void NotifyNewMessage(bool showAlways)
      {
         try
         {
            // With showAlways false, no alert is given while the window is not minimized and holds
            // focus, since the user can already see the message.
            if (!showAlways && IsWindowActive())
            {
               return;
            }

            WinUtil.FlashWindow(this, false);
            if (AppConfig.Instance.GetPrivateMessageSound())
            {
               WinUtil.PlaySound("UNREADABLE_STRING_4868");
            }
         }
         catch (Exception ex)
         {
            AppLog.Log("UNREADABLE_STRING_4888", ex);
         }
      }

      private void NotifyChatClosed()
      {
         try
         {
            WinUtil.BringToFront(this);
            WinUtil.FlashWindow(this, false);
            WinUtil.PlaySound("UNREADABLE_STRING_4924");
         }
         catch (Exception ex)
         {
            AppLog.Log(ex);
         }
      }

      private bool IsWindowActive()
      {
         if (WindowState == FormWindowState.Minimized)
         {
            return false;
         }

         if (!ContainsFocus)
         {
            return false;
         }

         return true;
      }

      private void chatMessageControl_KeyPress(object sender, KeyPressEventArgs e)
      {
         StartTyping(e);
      }

      private void StartTyping(KeyPressEventArgs e)
      {
         if (Char.IsLetterOrDigit(e.KeyChar) || Char.IsPunctuation(e.KeyChar))
         {
            // Typing a letter, digit or punctuation mark while the text box is empty moves focus
            // there and seeds it with that character. Example: pressing 'h' gives the text "h"
            // with the caret at position 1. If the box already has text, the character is not
            // added.
            if (txtMessage.Enabled && (txtMessage.Text.Length == 0))
            {
               txtMessage.Focus();
               txtMessage.Text = e.KeyChar.ToString();
               txtMessage.Select(1, 0);
            }
         }
      }

      private void chatMessageControl_KeyDown(object sender, KeyEventArgs e)
      {
         txtMessage.Focus();
      }

      private void ChatPrivateMessageForm_KeyPress(object sender, KeyPressEventArgs e)
      {
         StartTyping(e);
      }

      private void btnOk_Click(object sender, EventArgs e)
      {
         // Closing with this button also adds the partner to the ignore list.
         ChatIgnoreUser.Instance.IgnoreUser(user);
         this.Close();
      }

      private void btnFile_Click(object sender, EventArgs e)
      {
         ChatSendFileForm frm = new ChatSendFileForm(user);
         frm.Show();
      }

      private void lnkSmiley_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
      {
         txtMessage.Focus();

         SmileySelectForm frm = new SmileySelectForm();
         frm.SmileySelected += new SmileySelectForm.SmileySelectedDlg(SmileySelected);
         frm.Show();
      }

      private void SmileySelected(string code)
      {
         // The smiley code is added to the current text, and the caret is placed at the end so
         // typing continues after it.
         txtMessage.Text = ChatUtil.AddSmiley(txtMessage.Text, code);
         txtMessage.Select(txtMessage.Text.Length, 0);
         txtMessage.Focus();
      }

      private void btnSend_Click(object sender, EventArgs e)
      {
         // The notify call runs on its own thread so the RPC does not block the window.
         ThreadUtil.StartThread("UNREADABLE_STRING_4964", new ThreadStart(NotifyUser));
      }

      private void OnPrivateChatClosed()
      {
         NotifyChatClosed();
      }

      private void OnMessageShown()
      {
         NotifyNewMessage(false);
      }

      private void NotifyUser()
      {
         // The using block disposes the RPC client after the single ChatNotify call.
         using (RpcClient rpc = RpcClient.Chat())
         {
            rpc.ChatNotify(user);
         }
      }
   }
}
