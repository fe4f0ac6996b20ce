/*
 * Shows chat messages that arrive on a network thread as layout elements in a scrolling
 * LayoutControl. AddMessage tags the message with marker images and queues it under a lock. A
 * DelayedTask, created when the layout control loads, marshals ProcessMessagesToAdd onto the GUI
 * thread. There DisplayMessages drains the queue, builds elements for each message type through
 * CreateElements, records them in the element, message and user maps, and trims the oldest
 * messages. The context menu uses those maps to find the message and nickname under the mouse, and
 * highlighting uses them to mark every element of one user's messages.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.util;
using NntpApp.util.layout;

namespace NntpApp.nntp.chat {

public class ChatMessageControl : UserControl {

   /// <summary>
   /// Resource lookup for menu captions and message templates, created once by the static
   /// constructor.
   /// </summary>
   private static readonly XResource res;

   /// <summary>
   /// When false, CreateElements returns null for PrivateMessage messages, so they are never
   /// displayed or counted.
   /// </summary>
   public bool ShowPrivateMessages = false;
   /// <summary>
   /// Same gate as ShowPrivateMessages, applied to ChatModMessage messages.
   /// </summary>
   public bool ShowChatModMessages = false;
   /// <summary>
   /// Read by AddMessage on the network thread. Plain messages whose text contains the own
   /// nickname, in any case, get an arrow image.
   /// </summary>
   public bool HighlightMessagesForMe = false;
   /// <summary>
   /// When set, plain messages whose User equals the own nickname exactly get a star image.
   /// </summary>
   public bool HighlightMyMessages = false;
   /// <summary>
   /// Controls whether miDiscussion appears when the menu opens over a nickname.
   /// </summary>
   public bool ShowFollowDiscussion = false;
   /// <summary>
   /// Together with the chat timestamp setting, this stamps messages that carry neither date nor
   /// time with the moment they are displayed.
   /// </summary>
   public bool AllowTimestamp = false;
   /// <summary>
   /// The AlwaysShow flags override the matching configuration settings that would otherwise filter
   /// these message types out.
   /// </summary>
   public bool AlwaysShowEnterLeave = false;
   public bool AlwaysShowComments = false;
   public bool AlwaysShowRenameGarnefen = false;
   /// <summary>
   /// When set, layoutControl_PaintBackground skips the tiled chat background.
   /// </summary>
   public bool WhiteBackground = false;

   /// <summary>
   /// Limit used while the view is scrolled to the bottom. While scrolled up, GetMaxMessages uses
   /// the larger of this and MaxMessagesScrolledUp, so with 300 and 600 the limit becomes 600 and
   /// text does not vanish under the reader.
   /// </summary>
   public int MaxMessages = 300;
   public int MaxMessagesScrolledUp = 600;
   /// <summary>
   /// Batch size for trimming. With a limit of 300 and 301 displayed messages, 50 are removed and
   /// 251 remain, so trimming does not run for every new message.
   /// </summary>
   public int NumMessagesRemove = 50;
   
   //
   // Other variables
   //

   // Whether chat functions are allowed here (e.g. private messages)
   private bool allowChatFunctions = true;

   // Whether comment admin functions are enabled
   private bool allowAdminFunctionsUser = false;

   // Variables used when the context menu is opened
   private string mouseOverNickname = null;
   /// <summary>
   /// Captured when the menu opens, so the item handlers act on what was under the mouse at that
   /// moment rather than at the click.
   /// </summary>
   private ChatMessage mouseOverMessage = null;
   private string mouseOverURL = null;   // null means "no link"

   // Messages from the network thread waiting to be displayed (needs locking):
   private Queue<ChatMessage> messagesToAdd = new Queue<ChatMessage>();

   // ChatMessages added to the display:
   private List<ChatMessage> addedMessages = new List<ChatMessage>();
   // Maps from elements to chat messages:
   private Map<Element, ChatMessage> elementToMessage = new Map<Element, ChatMessage>();
   /// <summary>
   /// Kept in step with elementToMessage. DisplayMessages fills both, and RemoveMessage and
   /// ClearAllMessages empty both. Lookups treat a null result as "no entry".
   /// </summary>
   private Map<ChatMessage, List<Element>> messageToElements = new Map<ChatMessage, List<Element>>();

   // Mark messages from a username:
   private Map<string, List<ChatMessage>> userToMessages = new Map<string, List<ChatMessage>>();
   /// <summary>
   /// Nickname whose discussion is highlighted, or null for none. DisplayMessages marks new
   /// messages against it as they arrive.
   /// </summary>
   private string highlightUser = null;
   /// <summary>
   /// Also serves as the marker in MarkElements: only backgrounds equal to this color are reset to
   /// transparent.
   /// </summary>
   public Color ColorHighlight = GraphicsUtil.ColorFromXColor(PlatformSpecificNntpApp.Instance.GetTextMarkerColor());

   // Fonts
   private Font fontText = null;
   private Font fontTextUnderline = null;
   private Font fontDate = null;

   // User's colors and "is admin"
   private List<ChatUser> users = new List<ChatUser>();

   // Message processing
   private DelayedTask messageProcessor = null;

   // Context menu
   private System.Windows.Forms.ContextMenu contextMenu;
   private System.Windows.Forms.MenuItem miCopy;
   private System.Windows.Forms.MenuItem miPrivateChat;
   private System.Windows.Forms.MenuItem miIgnoreUser;
   private System.Windows.Forms.MenuItem miBanRequest;
   private System.Windows.Forms.MenuItem miDisconnect;
   private System.Windows.Forms.MenuItem miClear;
   private System.Windows.Forms.MenuItem miDeleteComment;
   private System.Windows.Forms.MenuItem miBanWritingComments;
   private System.Windows.Forms.MenuItem miSendFile;
   private NntpApp.util.layout.LayoutControl layoutControl;
   private System.Windows.Forms.MenuItem miFollowDiscussion;
   private System.Windows.Forms.MenuItem miCopyAll;
   private System.Windows.Forms.MenuItem miNickname;
   private System.Windows.Forms.MenuItem miSeparator;
   private System.Windows.Forms.MenuItem miCopyURL;
   public System.Windows.Forms.MenuItem miDiscussion;
   private System.ComponentModel.IContainer components = null;

   /// <summary>
   /// Prefixes that start a link in message text. GetIndexOf finds the earliest occurrence of any
   /// of them.
   /// </summary>
   private static readonly string[] linkMatches = new string[] {
      "nntp://", "http://", "https://", "ftp://", "news://", "keyword://", "zalrador://", "www."
   };

   public delegate void UserClickedDlg(string user);
   /// <summary>
   /// Raised with the nickname when a clickable username element is clicked.
   /// </summary>
   public event UserClickedDlg UserClicked;

   //============================================================================
   //== Construction
   //============================================================================

   public ChatMessageControl() {

      // Must run first: the following lines use the menu items and layoutControl that it creates.
      this.InitializeComponent();
      // User painting with double buffering, so the control draws itself without flicker.
      this.SetStyle(ControlStyles.UserPaint, true);
      this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
      this.SetStyle(ControlStyles.DoubleBuffer, true);

      // Only the first visibility setting; contextMenu_Popup recomputes it each time the menu
      // opens.
      this.miDisconnect.Visible = Program.IsChatAdmin;

      // Fonts:
      fontText = new Font("Tahoma", 10f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);
      // Underlined variant of the text font, used for clickable links.
      fontTextUnderline = new Font(fontText, FontStyle.Underline);
      fontDate = new Font("Tahoma", 8f, FontStyle.Regular, GraphicsUnit.Point, (byte)0);

      this.EnableScrollDown = true;

      //
      // Separator line
      //
      layoutControl.AddPaint += new System.Windows.Forms.PaintEventHandler(this.chatPanel_Paint);

      // Replaces each menu caption with the localized text from res, with the English text as the
      // key or fallback.
      WinUtil.Translate( res, miCopy, "&Copy" );
      WinUtil.Translate( res, miPrivateChat, "&Open private chat..." );
      WinUtil.Translate( res, miCopyURL, "Copy &link location" );
      WinUtil.Translate( res, miIgnoreUser, "&Ignore user" );
      WinUtil.Translate( res, miBanRequest, "Vote to ban the user..." );
      WinUtil.Translate( res, miDisconnect, "Disconnect user" );
      WinUtil.Translate( res, miDeleteComment, "Delete this comment" );
      WinUtil.Translate( res, miBanWritingComments, "Ban this user from writing comments" );
      WinUtil.Translate( res, miDiscussion, "Follow \"discussion\"..." );      
      WinUtil.Translate( res, miCopyAll, "Copy entire &conversation" );      
      WinUtil.Translate( res, miClear, "C&lear" );
      WinUtil.Translate( res, miSendFile, "Send file..." );
      WinUtil.Translate( res, miFollowDiscussion, "Highlight discussion" );
   
      WinUtil.InitColors( this );
      //
      // Set background color
      //
      this.BackColor = WinUtil.ColorControlLight;
      this.layoutControl.BackColor = WinUtil.ColorControlLight;
   }

   static ChatMessageControl() {
      // Runs once, before any instance exists, so every instance shares one resource object.
      res = new XResource("nntp.chat.NntpChatRes");
   }

   //============================================================================
   //== Properties
   //============================================================================

   public Font FontText {
      // Only elements created afterwards use the new font; existing elements keep the font they
      // were built with.
      set { fontText = value; }
   }

   public Font FontTextUnderline {
      set { fontTextUnderline = value; }
   }

   public Font FontDate {
      set { fontDate = value; }
   }

   public void InitUsers(ChatUser[] users) {
      // Seeds the list only while it is empty, so later calls cannot replace colors gathered by
      // ParseUserColors. The array is copied into a new list.
      if (this.users.Count == 0)
         this.users = new List<ChatUser>(users);
   }


   //============================================================================
   //== Public methods
   //============================================================================

   public void SetBackgroundColor(Color color) {
      this.layoutControl.BackColor = color;
   }

   public void SetFocusOnLayoutControl() {
      this.layoutControl.Focus();
   }

   /// <summary>
   /// Passes through to the layout control, whose own behaviour decides what this flag means.
   /// </summary>
   public bool EnableScrollDown {
      get {
         return layoutControl.EnableScrollDown;
      }
      set {
         layoutControl.EnableScrollDown = value;
      }

   }

   /**
    * Whether chat functions like private messages are available.
    */
   public void SetChatFunctionsEnabled(bool enabled) {
      // The stored flag is read again in contextMenu_Popup, which resets every item's visibility
      // when the menu opens. The settings here only hold until then.
      allowChatFunctions = enabled;

      miPrivateChat.Visible = enabled;

      miDisconnect.Visible = enabled && (Program.IsChatAdmin || Program.IsAdmin);
      miBanRequest.Visible = enabled;
      miIgnoreUser.Visible = enabled;
   }

   /// <summary>
   /// Shares miDisconnect with SetChatFunctionsEnabled, so whichever method ran last decides its
   /// visibility until the menu opens.
   /// </summary>
   public void SetCommentAdminFunctionsEnabled(bool enabled) {
      allowAdminFunctionsUser = enabled;
      miDisconnect.Visible = enabled && Program.IsChatAdmin;
      miDeleteComment.Visible = enabled && Program.IsChatAdmin;
      miBanWritingComments.Visible = enabled && Program.IsChatAdmin;
   }

   /// <summary>
   /// Releases the three fonts this control created, plus the designer components.
   /// </summary>
   protected override void Dispose( bool disposing ) {
      if( disposing ) {
         fontText.Dispose();
         fontTextUnderline.Dispose();
         fontDate.Dispose();
         if (components != null) {
            components.Dispose();
         }
      }
      base.Dispose( disposing );
   }


   /// <summary>
   /// Scrolled down gives MaxMessages. Scrolled up gives at least MaxMessagesScrolledUp, so history
   /// the user is reading is trimmed later.
   /// </summary>
   private int GetMaxMessages() {
      if (!layoutControl.ScrolledDown)
         return Math.Max(MaxMessagesScrolledUp, MaxMessages);
      return MaxMessages;
   }

   //============================================================================
   //== Add element
   //============================================================================

   /**
    * Called from the network thread.
    */
   public void AddMessage(ChatMessage msg) {

      // Can't do this part in the GUI thread
      SetImageForMyMessages(msg);
      // Both run on the calling thread before queueing. Because SetImageForMyMessages runs first,
      // an own message that also contains the own nickname keeps the star: the arrow check sees an
      // image already set and returns.
      SetImageForMessagesToMe(msg);

      // messagesToAdd is shared with DisplayMessages on the GUI thread, which takes the same lock.
      lock (this) {
         // Add the message to the queue
         messagesToAdd.Enqueue(msg);
         // Bounds the backlog if the GUI thread falls behind. With a limit of 300, the 301st
         // queued message pushes out the oldest one.
         if (messagesToAdd.Count > GetMaxMessages()) {
            messagesToAdd.Dequeue();  // remove first element
         }
      }

      // Null until layoutControl_Load runs. Messages queued before that are shown by the
      // ProcessMessagesToAdd call made there.
      if (messageProcessor != null) {
         // Create a GUI thread operation to display the message
         messageProcessor.Run();
      }
   }

   /// <summary>
   /// Uses a substring match, so the nickname "Al" also matches "also". Messages that already have
   /// an image, are not of type Message, or have empty text are left alone.
   /// </summary>
   void SetImageForMessagesToMe(ChatMessage msg) {
      if (!HighlightMessagesForMe)
         return;
      if (msg == null)
         return;

      if (msg.MessageType != ChatMessage.MessageTypeEnum.Message)
         return;
      if (msg.Image != XImage.None)
         return;
      if (StringUtil.IsEmpty(msg.Message))
         return;

      string nick = ChatUtil.GetNickname();
      if (StringUtil.IsEmpty(nick))
         return;
      
      // Both sides are lowered, so "ALICE" in the text matches the nickname "alice".
      if (msg.Message.ToLower().IndexOf( nick.ToLower() ) != -1) {
         msg.Image = XImage.ArrowWhiteRight;
      }
   }

   /**
    * This method sets the image in the chat to the message containing my messages
    */
   void SetImageForMyMessages(ChatMessage msg) {
      // The sender comparison is exact and case-sensitive, unlike the text match for messages
      // addressed to me.
      if (!HighlightMyMessages)
         return;
      if (msg == null)
         return;

      if (msg.MessageType != ChatMessage.MessageTypeEnum.Message)
         return;
      if (msg.Image != XImage.None)
         return;
      
      string nick = ChatUtil.GetNickname();
      if (StringUtil.IsEmpty(nick))
         return;

      if (msg.User == nick) {
         msg.Image = XImage.Star2;
      }
   }

   /// <summary>
   /// Called by the DelayedTask and once at load. Invoke blocks until DisplayMessages has finished
   /// on the GUI thread, and any failure, such as a missing window handle, is only logged.
   /// </summary>
   private void ProcessMessagesToAdd() {
      try {

         if (!this.IsDisposed)
            Invoke(new ThreadStart(this.DisplayMessages));

      }
      catch (Exception e) {
         AppLog.Log(e);
      }
   }

   /// <summary>
   /// For each message that carries a color and a user, updates every equal entry in users or
   /// appends a new one. Above 10000 entries, the whole cache is dropped before the next entry is
   /// added.
   /// </summary>
   private void ParseUserColors(List<ChatMessage> messages) {
      if (messages == null) return;

      foreach (ChatMessage cm in messages) {
         if (cm.IsColor && StringUtil.IsNotEmpty(cm.User)) {
            ChatUser cuser = new ChatUser(cm.User, cm.UserIsAdmin);
            cuser.Color = cm.Color;

            if (users.Count > 10000)
               users.Clear();

            bool found = false;
            foreach (ChatUser user in users) {
               if (user.Equals(cuser)) {
                  found = true;
                  user.Color = cuser.Color;
               }
            }
            if (!found)
               users.Add(cuser);
         }
      }
   }

   /// <summary>
   /// Runs on the GUI thread. Copying and clearing the queue inside the lock keeps the network
   /// thread blocked only for the copy, not for building the layout.
   /// </summary>
   private void DisplayMessages() {
      try {

         // Retrieve messages:
         List<ChatMessage> messages = null;
         lock (this) {
            if (messagesToAdd.Count > 0) {
               messages = new List<ChatMessage>(messagesToAdd);
               messagesToAdd.Clear();
            }
         }

         if (messages != null) {

            // Runs before any elements are built, so @mentions in this batch already use colors
            // sent in the same batch.
            ParseUserColors(messages);

            List<Element> newElements = new List<Element>();
            foreach (ChatMessage message in messages) {
               // Each message has its own try, so one failing message is logged and the rest of
               // the batch is still shown.
               try {

                  List<Element> els = CreateElements(message);
                  // Null means the message was filtered out. It is not added to addedMessages and
                  // does not count toward the limit.
                  if (els != null) {

                     addedMessages.Add(message);

                     // Register elements
                     messageToElements[message] = els;
                     foreach (Element el in els)
                        elementToMessage[el] = message;

                     // Register userToMessages
                     string user = GetUserForMessage(message);
                     if (user != null) {
                        List<ChatMessage> list = userToMessages[user];
                        if (list == null)
                           userToMessages[user] = list = new List<ChatMessage>();
                        list.Add(message);
                     }

                     // Highlight & unhighlight
                     if (highlightUser != null) {
                        bool canReverse = user == highlightUser;
                        MarkElements(els, true, canReverse);
                     }

                     newElements.AddRange(els);
                  }
               }
               catch (Exception e) {
                  AppLog.Log(e);
               }
            }

            // Remove if queue is full:
            if (addedMessages.Count > GetMaxMessages()) {
               for (int i = 0; i < NumMessagesRemove && addedMessages.Count > 0; i++) {
                  RemoveMessage(addedMessages[0]);
               }
            }

            //
            // Register all elements:
            //
            layoutControl.AddElements(newElements);

         }

      }
      catch (Exception e) {
         AppLog.Log(e);
      }
   }

   /// <summary>
   /// Reverses every registration made in DisplayMessages. A message with no recorded elements only
   /// leaves the lists and maps.
   /// </summary>
   private void RemoveMessage(ChatMessage message) {
      addedMessages.Remove(message);

      // Remove in layout:
      List<Element> els = messageToElements[message];
      messageToElements.Remove(message);
      if (els != null) {
         layoutControl.RemoveElements(els);

         foreach (Element el in els)
            elementToMessage.Remove(el);
      }

      // Remove user mapping:
      string user = GetUserForMessage(message);
      if (user != null) {
         List<ChatMessage> tmp = userToMessages[user];
         if (tmp != null)
            tmp.Remove(message);
      }
   }

   /// <summary>
   /// First builds the body for the message type, then wraps it as start, username, middle,
   /// optional timestamp, body, optional margin end, and end. Returns null for filtered or unknown
   /// types. userColor holds the name shown in the name column: null shows "&lt;unknown&gt;" in
   /// black and cannot be clicked.
   /// </summary>
   private List<Element> CreateElements(ChatMessage message) {

      List<Element> messageEls = new List<Element>();
      string userColor = message.User;
      if (StringUtil.IsEmpty(userColor)) userColor = null;

      // Changes the message itself, so the timestamp is fixed at first display and
      // CreateTimestampElement picks it up below.
      if (AllowTimestamp && AppConfig.Instance.GetChatTimestamp() && message != null && !message.ShowDate && !message.ShowTime) {
         message.ShowTime = true;
         message.Date = DateTime.Now;
      }

      if (message.MessageType == ChatMessage.MessageTypeEnum.UserEnter) {

         // Check if we should display the message (depending on settings in chat)
         if (!ShowJoinLeaveMessage(message))
            return null;

         AddText(messageEls, res.GetString("CHAT_HAS_ENTERED"), Color.Green );

      }
      else if (message.MessageType == ChatMessage.MessageTypeEnum.UserLeave) {

         // Check if we should display the message (depending on settings in chat)
         if (!ShowJoinLeaveMessage(message))
            return null;

         AddText( messageEls, res.GetString("CHAT_HAS_LEFT"), Color.DarkBlue );

      }
      else if (message.MessageType == ChatMessage.MessageTypeEnum.BannedUser) {

         // Don't display kicks when the nickname is undefined
         if (ChatUtil.IsAnonymous(message.User))
            return null ;

         // "$1" in the template becomes the message text.
         string kickText = res.GetString("CHAT_IS_KICKED").Replace( "$1", message.Message );
         AddText( messageEls, kickText, Color.DarkRed );

      }
      else if (message.MessageType == ChatMessage.MessageTypeEnum.Welcome) {

         userColor = "";

         AddLinkedText(messageEls, message.Message, Color.DarkBlue, message);

      }
      else if (message.MessageType == ChatMessage.MessageTypeEnum.NickChanged) {

         string changeText = res.GetString("CHANGE_NICK_MESSAGES");
         // Turns "$1" into the single "$" that AddNickname replaces, so the nickname in
         // message.Message becomes a clickable part of the sentence.
         changeText = changeText.Replace("$1", "$");
         AddNickname(messageEls, changeText, Color.DarkRed, message.Message);

      }
      else if ( ( message.MessageType == ChatMessage.MessageTypeEnum.Message
                  || (message.MessageType == ChatMessage.MessageTypeEnum.PrivateMessage && ShowPrivateMessages)
                  || (message.MessageType == ChatMessage.MessageTypeEnum.ChatModMessage && ShowChatModMessages))
              ) {

         // An image set by AddMessage (star or arrow) goes in front of the text.
         if (message.Image != XImage.None) {
            messageEls.Add(
               new ElImage(Images.Get(message.Image), false, 3));
         }

         AddLinkedText(messageEls, message.Message, Color.Black, message);
      }
      else if (message.MessageType == ChatMessage.MessageTypeEnum.Filetransfer) {

            // Message is read as a day count (0 if it is not numeric) and added to the current
            // time. For example, "7" yields the date seven days ahead. Both the raw text and that
            // date fill the template.
            var d = DateTime.Now.AddDays(StringUtil.ToInt(message.Message, 0));

            StringBuilder sb = new StringBuilder();
            sb.AppendFormat( res.GetString("CHAT_SENT_FILE_INFO"),
               message.Message, NntpUtil.FormatDateShort(d));
            // The name column shows "<unknown>"; the sender is clickable inside the sentence
            // instead.
            userColor = null;
            AddNickname( messageEls, sb.ToString(), Color.DarkRed, message.User );

      }
      else if (message.MessageType == ChatMessage.MessageTypeEnum.Comment) {

         // Don't display flashy comments?
         if (!AppConfig.Instance.GetChatComments() && !AlwaysShowComments)
            return null ;

         if (AppConfig.Instance.GetFilterErotic() && NntpUtil.IsEroticNewsgroup(message.CommentThread.Newsgroup))
            return null;

         // The comment author, not the sending user, goes in the name column.
         userColor = message.CommentUser;

         string link = ZalraDorLink.NewThreadLink(message.CommentThreadID, false).ToString();

         var linkElement = new ElLink(fontTextUnderline, res.GetString("CHAT_VIEW_COMMENT2" ) );
         linkElement.Param = message;
         // Clicking opens the commented thread expanded, through DisplayMessage_Clicked.
         linkElement.Clicked += new ElText.ClickedDlg(DisplayMessage_Clicked);
         linkElement.LinkURL = link;
         messageEls.Add( linkElement );

         AddText(messageEls, " \"" + res["CHAT_TO_THREAD"] + "\" ", Color.Black );
         var elImage = new ElImage( Images.Get(NntpUtil.GetThreadIcon(message.CommentThread, false, false)), false, 4);
         elImage.VAlign = VAlignEnum.Middle;
         messageEls.Add( elImage );
         AddLink( messageEls, message.CommentThreadTitle, link, link );

         messageEls.Add( new ElNewLine());

         Image image = Images.Get(NntpUtil.GetRatingIcon(message.CommentRating));
         if (image != null) {
            ElImage ei = new ElImage( image, false, 3);
            ei.VAlign = VAlignEnum.Middle;
            messageEls.Add( ei );
         }
         if (message.CommentText != null) {
            // Null is passed as the message, so links inside a comment get neither thread-title
            // replacement nor spam-link handling.
            AddLinkedText( messageEls, message.CommentText.Trim(), Color.DimGray, null);
         }

      }
      else if (message.MessageType == ChatMessage.MessageTypeEnum.RenameGarnefen) {

         // Don't display flashy rename messages?
         if (!AppConfig.Instance.GetChatShowRenameGarnefen() && !AlwaysShowRenameGarnefen)
            return null;

         if (AppConfig.Instance.GetFilterErotic() && NntpUtil.IsEroticNewsgroup(message.RenameGarnefen.Newsgroup))
            return null;

         AddText( messageEls, res["CHAT_RENAMED_TO"], 
            Color.DarkRed );

         var ei = new ElImage(Images.Get(NntpUtil.GetThreadIcon(message.RenameGarnefen, false, false)), false, 4);
         ei.VAlign = VAlignEnum.Middle;
         messageEls.Add(ei);

         string link = ZalraDorLink.NewThreadLink(message.RenameGarnefen.GarnefenID, false).ToString();
         AddLink(messageEls, message.RenameGarnefen.Title, link, link);

         if (StringUtil.IsNotEmpty(message.Message)) {
            messageEls.Add(new ElNewLine());
            // The resource indexer takes the old title as an argument for its template.
            AddText( messageEls, res["CHAT_FROM_THREAD", message.Message], 
               Color.DimGray );
         }

      } else {
         // Unknown message type? Don't show in chat
         return null;
      }

      // Wrapper list. ElChatMsgMiddle and ElChatMsgEnd both refer to the same start element.
      List<Element> els = new List<Element>();
      //
      // Create username + timestamp element
      //
      ElChatMsgStart start = new ElChatMsgStart();
      els.Add(start);

      ElChatUsername user = new ElChatUsername(fontText,
         userColor == null ? "<unknown>" : userColor, userColor);
      user.HAlign = HAlignEnum.Center;
      // Set from the message color first; the null-name case below overrides it with black.
      user.ColorTextNormal = WinUtil.ToColor(GetUserColor(message));
      if (userColor != null) {
         user.Param = userColor;
         user.Clicked += new ElText.ClickedDlg(UsernameElement_Clicked);
      }
      if (userColor == null) {
         user.ColorTextNormal = Color.Black;
         user.ColorTextMouseOver = Color.Transparent;
      }
      els.Add(user);

      els.Add(new ElChatMsgMiddle(start));

      // Appends the timestamp text and margin to els. The returned margin is closed by ElMarginEnd
      // after the body.
      ElMargin timestampMargin = CreateTimestampElement(message, els);

      //
      // Create message element
      //

      els.AddRange(messageEls);

      //
      // Register stamp
      //
      if (timestampMargin != null)
         els.Add(new ElMarginEnd(timestampMargin));
      
      els.Add( new ElChatMsgEnd(start));
      messageEls = els;

      return messageEls;
   }

   /**
    * Whether to display "entered the chat" or "left the chat"
    * depending on configuration.
    */
   bool ShowJoinLeaveMessage(ChatMessage message) {

      if (AlwaysShowEnterLeave)
         return true;

      if (!AppConfig.Instance.GetChatShowEnterLeaves())
         return false;

      return ChatServerConnection.Instance.ShowAnonymousUsers ||
         !ChatUtil.IsAnonymous(message.User);
   }

   /// <summary>
   /// A date wins over a time. A date gets a 70-pixel margin, a time 35. The text and the margin
   /// are appended to the given list, and the margin is returned so the caller can close it.
   /// </summary>
   ElMargin CreateTimestampElement(ChatMessage message, List<Element> messageEls) {
      if (message == null)
         return null;
      if (!message.ShowDate && !message.ShowTime)
         return null;

      string text;
      int marginSize;
      if (message.ShowDate) {
         text = NntpUtil.FormatDate(message.Date);
         marginSize = 70;;
      }
      else if (message.ShowTime) {
         text = NntpUtil.FormatTime(message.Date);
         marginSize = 35;
      }
      else return null;

      ElMargin margin = null;

      //
      // Text
      //
      var elText = new ElText(fontDate, text);
      elText.ColorTextNormal = Color.Gray;
      // Text used when the conversation is copied, so a copied time appears in parentheses.
      elText.ToTextStr = " (" + text + ") ";
      elText.OffsetY = 2;
      messageEls.Add(elText);

      //
      // Margin
      //
      margin = new ElMargin(marginSize, 0);
      messageEls.Add(margin);

      return margin;
   }

   /// <summary>
   /// Messages without their own color use the default user color.
   /// </summary>
   XColor GetUserColor(ChatMessage message) {
      if( !message.IsColor ) return ChatUtil.DefaultUserColor;
      return message.Color;
   }

   /// <summary>
   /// Null or empty text adds no element.
   /// </summary>
   void AddText( List<Element> els, string str, Color color) {
      if (str == null || str.Length == 0) return;

      ElText textElement = new ElText(fontText, str);
      textElement.ColorTextNormal = color;
      els.Add(textElement);
   }

   /// <summary>
   /// If the template has no '$' or the nick is null, the text is added as plain text. Otherwise
   /// every '$' becomes the nick and the whole sentence becomes one clickable username element. For
   /// example, "$ joined" with "Bob" becomes "Bob joined", and clicking it reports "Bob".
   /// </summary>
   void AddNickname(List<Element> els, string str, Color color, string nick) {

      int strIndex = str.IndexOf('$');
      if (strIndex == -1 || nick == null) {
         AddText(els, str, color);
         return;
      }

      str = str.Replace("$", nick);
      ElChatUsername textElement = new ElChatUsername(fontText, str, nick);
      textElement.ColorTextNormal = color;
      textElement.Param = nick;
      textElement.Clicked += new ElText.ClickedDlg(UsernameElement_Clicked);
      els.Add(textElement);
   }

   void AddLinkedText( List<Element> els, string str, Color color, ChatMessage message ) {
      while (true) {

         // Check for a link
         int index = GetIndexOf( str, linkMatches );
         if (index == -1) {
            // No more links found
            AddSmileyText( els, str, color);
            break;
         }

         // Text before link
         if (index > 0) {
            AddSmileyText( els, str.Substring(0, index), color );
         }

         str = str.Substring(index);
         int end = LinkUtil.FindLinkEnd(str, 0);
         // With no end found, or an end at or past the string's end, everything that remains is
         // treated as one link.
         if (end == -1 || end >= str.Length) {
            // Rest of text is a link
            AddLink( els, str, message );
            break;
         } else {
            // Link is in beginning of text
            AddLink( els, str.Substring(0, end), message );
            str = str.Substring(end);
         }
      }
   }

   /// <summary>
   /// Each smiley found becomes an image. The text before it goes through AddNonSmileyText, and the
   /// search continues after the matched characters.
   /// </summary>
   void AddSmileyText( List<Element> els, string str, Color color ) {
      while (str.Length > 0) {

         // Check for smileys
         int pos, len;
         Image smiley = Smiley.Instance.FindSmiley( str, out pos, out len );
         if (smiley == null)
            break;

         if (pos > 0) AddNonSmileyText(els, str.Substring(0, pos), color);

         ElImage el = new ElImage(smiley, false, 3 );
         // Keeps the original characters, so copied text shows the typed smiley rather than
         // nothing.
         el.ToTextStr = str.Substring( pos, len );
         els.Add(el);

         str = str.Substring(pos + len);
      }

      if (str.Length > 0) {
         AddNonSmileyText( els, str, color );
      }
   }

   /// <summary>
   /// Mentions are only scanned when the text contains '@' and chat colors are enabled. Otherwise
   /// the text is added as one plain element.
   /// </summary>
   void AddNonSmileyText(List<Element> els, string str, Color color) {
      if( str == null )
         return;
      if( str.IndexOf('@') == -1 || !AppConfig.Instance.GetUseChatColors() ) {
         AddText(els, str, color);
         return;
      }

      int offset = 0;
      // For "hi @Bob!" with Bob known: i=3 matches, "hi " is added, then the element "@Bob",
      // offset=3+1+3=7, i=6 and the loop increment moves to 7. Finally "!" is added. The loop
      // stops one short of the end, so a trailing '@' is never examined.
      for (int i = 0; i < str.Length - 1; i++) {
         if (str[i] == '@') {
            ChatUser user = FindUser(str.Substring(i + 1));
            if (user != null) {
               // Add text before
               if( i > offset )
                  AddText( els, str.Substring( offset, i - offset), color );

               ElChatUsername el = new ElChatUsername(fontText, 
                  str.Substring( i, 1+user.Nickname.Length), user.Nickname );
               el.ColorTextNormal = WinUtil.ToColor( user.Color );
               el.Param = user.Nickname;
               el.Clicked += new ElText.ClickedDlg(UsernameElement_Clicked);
               els.Add(el);
               
               // Skip username
               offset = i + 1 + user.Nickname.Length;
               i = offset - 1;
            }
         }
      }
      // Add rest of text
      if (offset < str.Length) {
         AddText(els, str.Substring(offset), color);
      }
   }

   /// <summary>
   /// Prefix match in list order: the first user whose nickname starts the text wins, so an earlier
   /// "Al" beats a later "Alice".
   /// </summary>
   ChatUser FindUser(string str) {
      foreach(ChatUser user in users)
         if(str.StartsWith( user.Nickname ) )
            return user;
      return null;
   }

   void AddLink( List<Element> els, string str, ChatMessage message ) {
      string title = str;
      object param = str;
      Image icon = null;
      // Links known to point to a thread show the thread's title and icon and open the garnefen
      // instead of the URL.
      if (message != null && message.LinkToThread != null && message.LinkToThread.ContainsKey(str)) {
         Garnefen garnefen = message.LinkToThread[str];
         if (garnefen != null) {
            title = garnefen.Title;
            param = garnefen;
            icon = Images.Get(NntpUtil.GetThreadIcon(garnefen, false, false));
         }
      } else {
         if (message != null && message.SpamLinks != null && message.SpamLinks.Contains(str)) {
            AddNoLink(els, title, str, param);
            return;
         } else {
            if (str.StartsWith("zalrador://")) {
               // Try to search for the article
               try {
                  ZalraDorLink link = ZalraDorLink.ParseLink(str);
                  if (link != null && link.IsSearch && StringUtil.IsNotEmpty(link.SearchText)) {
                     icon = Images.Search;
                     title = link.SearchText;
                  }
               } catch(Exception e) {
                  AppLog.Log(e);
               }
            }
         }
      }

      // The URL is kept as LinkURL in every case, so "Copy link location" copies the real address
      // even when a title is shown.
      AddLink(els, title, str, param, icon);
   }

   void AddLink(List<Element> els, string title, string url, object param) {
      AddLink(els, title, url, param, null);
   }

   /// <summary>
   /// An icon gets a leading space element and is centred vertically before the link text.
   /// </summary>
   void AddLink(List<Element> els, string title, string url, object param, Image icon) {
      if (icon != null) {
         els.Add( new ElText(fontText, " "));
         var ei = new ElImage(icon, false, 4);
         ei.VAlign = VAlignEnum.Middle;
         els.Add(ei);
      }

      var linkText = new ElLink(this.fontTextUnderline, title);
      linkText.Param = param;
      linkText.LinkURL = url;
      linkText.Clicked += new ElText.ClickedDlg(Link_Clicked);
      els.Add(linkText);
   }

   /// <summary>
   /// Looks like ordinary text, with the normal font and a text cursor, but a click copies the URL
   /// to the clipboard.
   /// </summary>
   void AddNoLink(List<Element> els, string title, string url, object param) {
      var linkText = new ElLink(this.fontText, title);
      linkText.Cursor = Cursors.IBeam;
      linkText.Param = param;
      linkText.LinkURL = url;
      linkText.Clicked += new ElText.ClickedDlg(CopyLinkText_Clicked);
      els.Add(linkText);
   }


   //============================================================================
   //== Component initialization
   //============================================================================

   private void InitializeComponent()
   {
         this.contextMenu = new System.Windows.Forms.ContextMenu();
         this.miCopy = new System.Windows.Forms.MenuItem();
         this.miCopyAll = new System.Windows.Forms.MenuItem();
         this.miClear = new System.Windows.Forms.MenuItem();
         this.miCopyURL = new System.Windows.Forms.MenuItem();
         this.miDeleteComment = new System.Windows.Forms.MenuItem();
         this.miSeparator = new System.Windows.Forms.MenuItem();
         this.miNickname = new System.Windows.Forms.MenuItem();
         this.miPrivateChat = new System.Windows.Forms.MenuItem();
         this.miSendFile = new System.Windows.Forms.MenuItem();
         this.miDiscussion = new System.Windows.Forms.MenuItem();
         this.miIgnoreUser = new System.Windows.Forms.MenuItem();
         this.miBanRequest = new System.Windows.Forms.MenuItem();
         this.miFollowDiscussion = new System.Windows.Forms.MenuItem();
         this.miDisconnect = new System.Windows.Forms.MenuItem();
         this.miBanWritingComments = new System.Windows.Forms.MenuItem();
         this.layoutControl = new NntpApp.util.layout.LayoutControl();
         this.SuspendLayout();
         // 
         // contextMenu
         // 
         this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miCopy,
            this.miCopyAll,
            this.miClear,
            this.miCopyURL,
            this.miDeleteComment,
            this.miSeparator,
            this.miNickname,
            this.miPrivateChat,
            this.miSendFile,
            this.miDiscussion,
            this.miIgnoreUser,
            this.miBanRequest,
            this.miFollowDiscussion,
            this.miDisconnect,
            this.miBanWritingComments});
         this.contextMenu.RightToLeft = System.Windows.Forms.RightToLeft.No;
         this.contextMenu.Popup += new System.EventHandler(this.contextMenu_Popup);
         // 
         // miCopy
         // 
         this.miCopy.Index = 0;
         this.miCopy.Text = "&Copy";
         this.miCopy.Click += new System.EventHandler(this.miCopy_Click);
         // 
         // miCopyAll
         // 
         this.miCopyAll.Index = 1;
         this.miCopyAll.Text = "Copy entire &conversation";
         this.miCopyAll.Click += new System.EventHandler(this.miCopyAll_Click);
         // 
         // miClear
         // 
         this.miClear.Index = 2;
         this.miClear.Text = "C&lear";
         this.miClear.Click += new System.EventHandler(this.miClear_Click);
         // 
         // miCopyURL
         // 
         this.miCopyURL.Index = 3;
         this.miCopyURL.Text = "Copy &link location";
         this.miCopyURL.Click += new System.EventHandler(this.miCopyURL_Click);
         // 
         // miDeleteComment
         // 
         this.miDeleteComment.Index = 4;
         this.miDeleteComment.Text = "Delete this comment";
         this.miDeleteComment.Visible = false;
         this.miDeleteComment.Click += new System.EventHandler(this.miDeleteComment_Click);
         // 
         // miSeparator
         // 
         this.miSeparator.Index = 5;
         this.miSeparator.Text = "-";
         // 
         // miNickname
         // 
         this.miNickname.DefaultItem = true;
         this.miNickname.Index = 6;
         this.miNickname.Text = "Nickname";
         // 
         // miPrivateChat
         // 
         this.miPrivateChat.Index = 7;
         this.miPrivateChat.Text = "&Open private chat...";
         this.miPrivateChat.Click += new System.EventHandler(this.miPrivateChat_Click);
         // 
         // miSendFile
         // 
         this.miSendFile.Index = 8;
         this.miSendFile.Text = "Send file...";
         this.miSendFile.Click += new System.EventHandler(this.miSendFile_Click);
         // 
         // miDiscussion
         // 
         this.miDiscussion.Index = 9;
         this.miDiscussion.Text = "Follow \"discussion\"...";
         this.miDiscussion.Click += new System.EventHandler(this.miDiscussion_Click);
         // 
         // miIgnoreUser
         // 
         this.miIgnoreUser.Index = 10;
         this.miIgnoreUser.Text = "&Ignore user";
         this.miIgnoreUser.Click += new System.EventHandler(this.miIgnoreUser_Click);
         // 
         // miBanRequest
         // 
         this.miBanRequest.Index = 11;
         this.miBanRequest.Text = "Vote to ban the user...";
         this.miBanRequest.Click += new System.EventHandler(this.miBanRequest_Click);
         // 
         // miFollowDiscussion
         // 
         this.miFollowDiscussion.Index = 12;
         this.miFollowDiscussion.Text = "Highlight discussion";
         this.miFollowDiscussion.Click += new System.EventHandler(this.miFollowDiscussion_Click);
         // 
         // miDisconnect
         // 
         this.miDisconnect.Index = 13;
         this.miDisconnect.Text = "Disconnect user";
         this.miDisconnect.Visible = false;
         this.miDisconnect.Click += new System.EventHandler(this.miDisconnect_Click);
         // 
         // miBanWritingComments
         // 
         this.miBanWritingComments.Index = 14;
         this.miBanWritingComments.Text = "Ban this user from writing comments";
         this.miBanWritingComments.Visible = false;
         this.miBanWritingComments.Click += new System.EventHandler(this.miBanWritingComments_Click);
         // 
         // layoutControl
         // 
         this.layoutControl.AutoScroll = true;
         this.layoutControl.AutoScrollMargin = new System.Drawing.Size(5, 5);
         this.layoutControl.AutoScrollMinSize = new System.Drawing.Size(0, 10);
         this.layoutControl.BackColor = System.Drawing.SystemColors.ControlLight;
         this.layoutControl.ContextMenu = this.contextMenu;
         this.layoutControl.Dock = System.Windows.Forms.DockStyle.Fill;
         this.layoutControl.Font = new System.Drawing.Font("Tahoma", 9.75F);
         this.layoutControl.Location = new System.Drawing.Point(0, 0);
         this.layoutControl.Name = "layoutControl";
         this.layoutControl.Size = new System.Drawing.Size(696, 464);
         this.layoutControl.TabIndex = 0;
         this.layoutControl.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.layoutControl_KeyPress);
         this.layoutControl.Load += new System.EventHandler(this.layoutControl_Load);
         this.layoutControl.PaintBackground += new System.Windows.Forms.PaintEventHandler(this.layoutControl_PaintBackground);
         this.layoutControl.KeyUp += new System.Windows.Forms.KeyEventHandler(this.layoutControl_KeyUp);
         this.layoutControl.KeyDown += new System.Windows.Forms.KeyEventHandler(this.layoutControl_KeyDown);
         this.layoutControl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ChatContentControl_MouseDown);
         // 
         // ChatMessageControl
         // 
         this.AutoScroll = true;
         this.BackColor = System.Drawing.Color.White;
         this.ContextMenu = this.contextMenu;
         this.Controls.Add(this.layoutControl);
         this.Font = new System.Drawing.Font("Tahoma", 9.75F);
         this.Name = "ChatMessageControl";
         this.Size = new System.Drawing.Size(696, 464);
         this.ResumeLayout(false);

   }

   //============================================================================
   //== Context menu functions
   //============================================================================

   private void contextMenu_Popup( object sender, EventArgs e ) {
      // Captures the nickname and message under the mouse when the menu opens. GetMouseOverMessage
      // also records mouseOverURL as a side effect.
      mouseOverNickname = GetMouseOverNick();
      mouseOverMessage = GetMouseOverMessage();

      // Opening the menu highlights that user's messages. A later mouse click clears the
      // highlight.
      DoHighlight(mouseOverNickname);

      bool b_hasNick = mouseOverNickname != null;
      // Actions against other users are hidden for the own nickname, unless developer features are
      // enabled.
      bool b_otherUser = b_hasNick && mouseOverNickname != ChatUtil.GetNickname();
      if (NntpApp.nntp.Settings.DeveloperFeaturesEnabled)
         b_otherUser = b_hasNick;

      bool serverAdminChat = NntpApp.nntp.server.ServerPermission.ChatWriteAllowed;

      // True whenever any text is selected; it controls only the Copy item.
      bool badWord = StringUtil.IsNotEmpty(GetSelectedText());

      miCopy.Visible = badWord;
      miClear.Visible = allowChatFunctions;
      miDisconnect.Visible = Program.IsChatAdmin && b_hasNick != false && (allowChatFunctions || this.allowAdminFunctionsUser);
      miPrivateChat.Visible = b_otherUser && allowChatFunctions && serverAdminChat;
      miBanRequest.Visible = b_otherUser && allowChatFunctions && NntpApp.nntp.server.ServerPermission.ChatKickvotingAllowed;
      miIgnoreUser.Visible = b_otherUser && allowChatFunctions;
      miDeleteComment.Visible = b_hasNick && this.allowAdminFunctionsUser && NntpApp.Program.IsChatAdmin;
      miBanWritingComments.Visible = b_hasNick && this.allowAdminFunctionsUser && NntpApp.Program.IsChatAdmin;
      miSendFile.Visible = b_otherUser && allowChatFunctions && serverAdminChat;
      miCopyURL.Visible = this.mouseOverURL != null;
      miDiscussion.Visible = ShowFollowDiscussion ? b_hasNick : false;

      // The nickname caption and separator appear only when at least one user-specific action
      // below them is visible.
      if (mouseOverNickname != null) {
         if (this.miPrivateChat.Visible || this.miSendFile.Visible
               || this.miIgnoreUser.Visible || this.miBanRequest.Visible || this.miDisconnect.Visible || this.miBanWritingComments.Visible) {

            // Show label
            miNickname.Visible = true;
            miNickname.Text = mouseOverNickname;
            miSeparator.Visible = true;
         } else {
            miNickname.Visible = false;
            miSeparator.Visible = false;
         }
      } else {
         miNickname.Visible = false;
         miSeparator.Visible = false;
      }

      // Follow discussion
      if (b_hasNick) {
         miFollowDiscussion.Visible = true;
         miFollowDiscussion.Checked = false;
      }
      else if (highlightUser != null) {
         miFollowDiscussion.Visible = true;
         miFollowDiscussion.Checked = true;
      }
      else
         miFollowDiscussion.Visible = false;
   }

   /// <summary>
   /// Removes only the layout elements. Unlike ClearAllMessages, addedMessages and the maps keep
   /// their entries.
   /// </summary>
   public void Clear() {
      layoutControl.RemoveAllElements();
   }

   string GetSelectedText() {
      return layoutControl.GetSelectedText();
   }

   private void miCopy_Click(object sender, System.EventArgs e) {
      layoutControl.CopyClipboard();
   }

   /// <summary>
   /// True only if the text starts with a link prefix and contains no "&lt;br".
   /// </summary>
   static bool IsLinkUrl(string url) {
      return GetIndexOf(url, linkMatches) == 0 && url.IndexOf("<br") == -1;
   }

   private static int GetIndexOfWhitespace(string str) {
      for (int i = 0; i < str.Length; i++) {
         if (Char.IsWhiteSpace(str[i])) {
            return i;
         }
      }
      return -1;
   }

   private static int GetIndexOf(string str, string[] args) {
      int minIndex = -1;
      foreach (string catString in args) {
         int index = str.IndexOf(catString);
         if (index != -1) {
            if (minIndex == -1 || index < minIndex) {
               minIndex = index;
            }
         }
      }
      return minIndex;
   }

   /// <summary>
   /// A username element under the mouse wins, excluding empty names and "&lt;unknown&gt;".
   /// Otherwise the sender of the message owning the element is used.
   /// </summary>
   private string GetMouseOverNick() {
      Element el = layoutControl.GetMouseOverElement();
      if (el is ElChatUsername) {
         string username = (string)((ElChatUsername)el).Param;
         if (username != null && StringUtil.IsNotEmpty(username)
               && username != "<unknown>") {
            return username;
         }
      }
      return GetUserForMessage(GetMouseOverMessage());
   }

   /// <summary>
   /// Comment author first. Empty senders and "Server" give null, so they are never highlighted or
   /// offered in the menu.
   /// </summary>
   string GetUserForMessage(ChatMessage message) {
      if (message == null) return null;
      if (StringUtil.IsNotEmpty(message.CommentUser))
         return message.CommentUser;
      if (StringUtil.IsEmpty(message.User) || message.User == "Server")
         return null;
      return message.User;
   }

   /// <summary>
   /// Clears mouseOverURL and sets it again only over a link. Returns null if the element belongs
   /// to no registered message.
   /// </summary>
   private ChatMessage GetMouseOverMessage() {
      mouseOverURL = null;

      Element el = layoutControl.GetMouseOverElement();
      if (el == null)
         return null;

      if (el is ElLink)
         mouseOverURL = ((ElLink)el).LinkURL;

      return elementToMessage[el];
   }

   private void miPrivateChat_Click(object sender, System.EventArgs e) {
      // Uses the nickname captured at popup time.
      ChatServerConnection.Instance.OpenPrivateChat(mouseOverNickname, true);
   }

   private void miIgnoreUser_Click(object sender, System.EventArgs e) {
      string user = mouseOverNickname;
      if (user != null)
         ChatIgnoreUser.Instance.IgnoreUser(user);
   }

   private void miBanRequest_Click(object sender, System.EventArgs e) {
      string user = mouseOverNickname;
      if (user != null) {
         ChatBanRequestForm win = new ChatBanRequestForm(user);
         win.Show();
      }
   }

   private void miDisconnect_Click(object sender, System.EventArgs e) {
      string user = mouseOverNickname;
      if (user != null) {
         ChatUtilWindows.BanUser(user);
      }
   }

   private void miClear_Click(object sender, System.EventArgs e) {
      ClearAllMessages();
   }

   /// <summary>
   /// Empties the layout and every map, so later highlighting and trimming start fresh.
   /// </summary>
   private void ClearAllMessages() {
      layoutControl.RemoveAllElements();
      addedMessages.Clear();
      elementToMessage.Clear();
      messageToElements.Clear();
      userToMessages.Clear();
   }

   private void miDeleteComment_Click(object sender, System.EventArgs e) {
      ChatMessage msg = mouseOverMessage;
      // A CommentID of 0 means there is no comment to act on. After the delete call, the message
      // is also removed from this view.
      if (msg != null && msg.CommentID != 0) {
         NntpApp.nntp.server.CommentUtil.DeleteComment(msg.CommentID);
         RemoveMessage(msg);
      }
   }

   private void miBanWritingComments_Click(object sender, System.EventArgs e) {
      ChatMessage msg = mouseOverMessage;
      if (msg != null && msg.CommentID != 0) {
         NntpApp.nntp.server.CommentUtil.BanWritingComments(msg.CommentID);
      }

   }

   private void miSendFile_Click(object sender, System.EventArgs e) {
      string user = mouseOverNickname;
      if (user != null) {
         ChatUtilWindows.SendFile(user);
      }
   }

   //============================================================================
   //== GUI Events
   //============================================================================

   public void ChatContentControl_KeyDown(object sender, KeyEventArgs e) {
      // Lets a parent forward key presses to the inner layout control.
      this.layoutControl.LayoutControl_KeyDown(sender, e);
   }

   /// <summary>
   /// The param is the nickname stored on the username element.
   /// </summary>
   private void UsernameElement_Clicked(string source, object param) {
      if (param != null && UserClicked != null)
         UserClicked((string)param);
   }

   /// <summary>
   /// A string param is opened as a URL; a Garnefen param opens that thread. Failures are logged.
   /// </summary>
   private void Link_Clicked(string source, object param) {
      try {
         if (param is string) {
            ChatUtilWindows.OpenLink((string)param);
         } else if (param is Garnefen) {
            var garnefen = (Garnefen)param;
            ZalraDorUtil.OpenGarnefen(this, garnefen, false, true);
         }
      } catch (Exception e) {
         AppLog.Log(e);
      }
   }

   private void CopyLinkText_Clicked(string source, object param) {
      try {
         if (param is string) {
            WinUtil.SetClipboard((string)param);
         }
      }
      catch (Exception e) {
         AppLog.Log(e);
      }
   }

   /// <summary>
   /// The param is the comment message set in CreateElements; its thread opens expanded.
   /// </summary>
   private void DisplayMessage_Clicked(string source, object param) {
      var message = (ChatMessage)param;
      Garnefen thread = message.CommentThread;
      ZalraDorUtil.OpenGarnefen(this, thread, GarnefenView.Expanded);
   }

   // Draws a vertical separator line
   private void chatPanel_Paint(object sender, PaintEventArgs e) {
      // A fixed x of 120 in content coordinates, shifted by the scroll offset. Scrolled 30 pixels
      // right, AutoScrollPosition.X is -30 and the line is drawn at 90. The line spans the larger
      // of the view height and the content height.
      int x = 120 + layoutControl.AutoScrollPosition.X;
      int minY = layoutControl.AutoScrollPosition.Y;
      int maxY = Math.Max(layoutControl.Height, layoutControl.AutoScrollMinSize.Height) + layoutControl.AutoScrollPosition.Y;
      e.Graphics.DrawLine(Pens.LightGray, x, minY, x, maxY);
   }


   /**
    * Marks elements from a certain user.
    *
    * @param els The elements to set marked.
    * @param bMark Whether to mark or unmark.
    * @param bReverse If false, only username elements of the
    *  highlighted user will be marked.
    */
   void MarkElements(List<Element> els, bool bMark, bool bReverse) {
      // Only ElText elements are changed, and only between transparent and ColorHighlight, so
      // backgrounds set to other colors stay as they are.
      if (els == null)
         return;

      foreach (Element el in els) {
         if (el is ElText) {
            bool b_mark = bMark;
            // With bReverse false, only username elements naming highlightUser can be marked.
            // Unmarking (bMark false) clears the highlight from every text element.
            if (!bReverse) {
               b_mark = bMark && el is ElChatUsername
                  && (((ElChatUsername)el).Username == highlightUser);
            }

            var textEl = (ElText)el;
            if (b_mark && textEl.ColorBackNormal == Color.Transparent)
               textEl.ColorBackNormal = ColorHighlight;
            else if (!b_mark && textEl.ColorBackNormal == ColorHighlight)
               textEl.ColorBackNormal = Color.Transparent;
         }
      }
   }

   /**
    * Start / stop following a discussion from user.
    */
   private void miFollowDiscussion_Click(object sender, EventArgs e) {
      DoHighlight(mouseOverNickname);
   }

   /// <summary>
   /// Does nothing for the same user. Otherwise it unmarks the old user while highlightUser still
   /// names them, then marks the new one. Null clears the highlight.
   /// </summary>
   public void DoHighlight(string user) {
      if (highlightUser != user) {
         MarkUser(highlightUser, false);
         highlightUser = user;
         MarkUser(user, true);

         layoutControl.Invalidate();
      }
   }

   private void miSearchWebChat_Click(object sender, EventArgs e) {
      string searchText = GetSelectedText();
      if (StringUtil.IsEmpty(searchText))
         return;

      // Does nothing when nothing is selected.
      AppCommandsWindows.Instance.SearchGoogle(searchText);
   }

   /// <summary>
   /// Requires highlightUser to already name the user when marking, and to still name them when
   /// unmarking, because MarkElements compares usernames against it.
   /// </summary>
   void MarkUser(string user, bool bMark) {
      if (user == null)
         return;

      // Get all messages from the user
      List<ChatMessage> messages = (List<ChatMessage>)userToMessages[user];
      if (messages == null)
         return;

      // Mark all messages to / from him
      Set<ChatMessage> markedMsgs = new Set<ChatMessage>();
      foreach (ChatMessage message in messages) {
         if (markedMsgs.Add(message)) {
            List<Element> els = messageToElements[message];
            MarkElements(els, bMark, true);
         }
      }

      // Mark all inverse
      foreach (ChatMessage message in addedMessages) {
         if (markedMsgs.Add(message)) {
            List<Element> els = messageToElements[message];
            MarkElements(els, bMark, false);
         }
      }
   }

   private void miCopyAll_Click(object sender, EventArgs e) {
      layoutControl.CopyAll();
   }

   public void ScrollDown() {
      layoutControl.ScrollDown();
   }

   private void layoutControl_KeyUp(object sender, KeyEventArgs e) {
      // Raises this control's key events for keys typed in the inner layout control.
      base.OnKeyUp(e);
   }

   private void layoutControl_KeyPress(object sender, KeyPressEventArgs e) {
      base.OnKeyPress(e);
   }

   private void layoutControl_KeyDown(object sender, KeyEventArgs e) {
      base.OnKeyDown(e);
   }

   private void layoutControl_Load(object sender, EventArgs e) {
      // Message display starts only once the layout control has loaded. The immediate call shows
      // anything queued before then.
      messageProcessor = new DelayedTask(100, new ThreadStart(ProcessMessagesToAdd));
      ProcessMessagesToAdd();
   }

   private void miCopyURL_Click(object sender, EventArgs e) {
      if ( mouseOverURL != null ) {
         WinUtil.SetClipboard( mouseOverURL );
      }
   }

   private void ChatContentControl_MouseDown(object sender, MouseEventArgs e) {
      // Any left or right click clears the highlight. The popup handler runs afterwards and sets
      // it again for a right click over a user.
      if ((e.Button == MouseButtons.Right) || (e.Button == MouseButtons.Left))
         ClearHighlight();
   }

   private void miDiscussion_Click(object sender, EventArgs e) {
      // The highlight is cleared before the discussion window opens for the captured message.
      ClearHighlight();
      if (mouseOverMessage != null) {
         ChatVirtualDiscussionForm win = new ChatVirtualDiscussionForm(mouseOverMessage);
         win.Show();
      }
   }

   private void ClearHighlight() {
      DoHighlight(null);
   }

   private void layoutControl_PaintBackground( object sender, PaintEventArgs e ) {
      // Tiles the chat background image down the visible area unless WhiteBackground is set.
      if (!WhiteBackground)
         GraphicsUtil.TileVertically(e.Graphics, Images.BackgroundChat, 0, 0, layoutControl.Width, layoutControl.Height);
   }
}
}
