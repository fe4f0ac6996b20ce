/*
 * Shows a thread's comments in an embedded chat message control and lets the user post a new
 * comment with an optional overall, image and audio rating. Init filters the comments by language,
 * works out which rating icon each author keeps and fills the summary labels. Load then hides the
 * rating widgets that the statistics turned off. The input widgets, Return key and send button
 * lead into sendComment, which checks permission, nickname and spam rules before starting a worker
 * thread. That thread saves the comment and marshals busy state and list updates back to the UI
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using NntpApp.util;
using NntpApp.nntp;
using System.ComponentModel;
using NntpApp.nntp.chat;
using NntpApp.nntp.config;
using NntpApp.forms;

namespace NntpApp.nntp.server
{
	public class ThreadCommentControl : UserControl
	{
		/// <summary>
		/// Passed to textBox_message.MaxLength in InitializeComponent, so longer input is cut off
		/// by the text box itself.
		/// </summary>
		private const int MAX_COMMENT_LEN = 1000;
		private const int MAX_MESSAGES = 2000;
		/// <summary>
		/// Supplies both the translated texts and the rating combo entries, looked up by key.
		/// </summary>
		private static XResource res = new XResource("NntpApp.nntp.server.ThreadCommentControl");

		/// <summary>
		/// Set by Init and read by sendComment for the thread id, so Init must run before any
		/// comment is sent.
		/// </summary>
		private NntpApp.nntp.Garnefen m_thread;
		/// <summary>
		/// The list shown by Init, after language filtering; successful sends append to it so later
		/// spam checks see them.
		/// </summary>
		private List<Comment> m_comments;
		/// <summary>
		/// Both flags are overwritten by Init from CommentStatistics, but Load reads them only
		/// once, so a later Init does not change which widgets are visible.
		/// </summary>
		private bool m_showRatingImage = true;
		private bool m_showRatingAudio = true;
		/// <summary>
		/// Passed by reference to ChatUtilWindows.SetReplyToUser, which can keep its state here
		/// between user clicks.
		/// </summary>
		private string m_replyToUser = null;

		private NntpApp.nntp.chat.ChatMessageControl m_comCtr;
		private System.Windows.Forms.TextBox textBox_message;
		private System.Windows.Forms.RadioButton radioButton_positive;
		private System.Windows.Forms.RadioButton radioButton_neutral;
		private System.Windows.Forms.Button button_send;
		private System.Windows.Forms.RadioButton radioButton_negative;
		private System.Windows.Forms.LinkLabel linkLabelSmilies;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.ComboBox comboBoxRatingImage;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.Label labelRatingImage;
		private System.Windows.Forms.Label labelImage;
		private System.Windows.Forms.Label labelMarking;
		private System.Windows.Forms.Label labelMessage;
		private System.Windows.Forms.Label labelAddComment;
		private System.Windows.Forms.Label labelReceivedRating;
		private System.Windows.Forms.ComboBox comboBoxRatingAudio;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.Label labelRatingGuiGood;
		private System.Windows.Forms.Label labelRatingGuiNeutral;
		private System.Windows.Forms.Label labelRatingGuiBad;
		// Required designer variable.
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Send starts disabled in the designer; clearDialog enables every input, and Load later
		/// calls enableSendButton to set the button's real state. Any exception while setting up is
		/// only logged, leaving the control partly set up.
		/// </summary>
		public ThreadCommentControl()
		{
			InitializeComponent();
			
			try 
			{
				m_comCtr.SetChatFunctionsEnabled(false);
				m_comCtr.SetCommentAdminFunctionsEnabled(true);
				m_comCtr.HighlightMessagesForMe = true;
				m_comCtr.HighlightMyMessages = true;
				m_comCtr.UserClicked += new ChatMessageControl.UserClickedDlg(onUserClicked);
				// Caps how many messages the chat control holds; the caller's count is not checked
				// here.
				m_comCtr.MaxMessages = MAX_MESSAGES;

				WinUtil.Translate(res, linkLabelSmilies, button_send, groupBox4, labelAddComment, labelRatingImage, labelMarking);

				labelReceivedRating.Text = res["kWdEbCmv.Text"];
				labelMessage.Text = res["ym7CcCbj.Text"];
				labelImage.Text = res["LydBuWP8.Text"];

				initRatingCombobox(comboBoxRatingImage);
				initRatingCombobox(comboBoxRatingAudio);
				
				clearDialog();

				WinUtil.InitColors(this);
			} 
			catch (Exception e) 
			{
				AppLog.Log("ThreadCommentControl.ctor", e);
			}
		}

		public bool WhiteBackground 
		{
			get 
			{
				return m_comCtr.WhiteBackground;
			}
			set 
			{
				m_comCtr.WhiteBackground = value;
			}
		}

		/// <summary>
		/// Set focus on the text input control for the comments.
		/// </summary>
		public void SetFocusOnComments() 
		{
			m_comCtr.SetFocusOnLayoutControl();
		}

		private void clearDialog() 
		{
			enableControls(true);
		}

		private void enableControls(bool bEnable)
		{
			this.textBox_message.Enabled = bEnable;
			this.button_send.Enabled = bEnable;
			this.radioButton_positive.Enabled = bEnable;
			this.radioButton_negative.Enabled = bEnable;
			this.radioButton_neutral.Enabled = bEnable;
			this.linkLabelSmilies.Enabled = bEnable;
			this.comboBoxRatingImage.Enabled = bEnable;
			this.comboBoxRatingAudio.Enabled = bEnable;
		}
		
		/// <summary>
		/// Resets the input after a successful send; combo index 0 is the blank entry that
		/// getRating maps to 0.
		/// </summary>
		private void clearFields() 
		{
			textBox_message.Text = "";
			radioButton_positive.Checked = false;
			radioButton_negative.Checked = false;
			radioButton_neutral.Checked = false;
			comboBoxRatingImage.SelectedIndex = 0;
			comboBoxRatingAudio.SelectedIndex = 0;
		}

		/// <summary>
		/// Builds entries in the order blank, 5, 4, 3, 2, 1, so a combo index of i from 1 to 5
		/// means rating 6 - i; getRating relies on this order.
		/// </summary>
		private void initRatingCombobox(ComboBox combobox)
		{
			combobox.Items.Add("");
			for (int i = 5; i >= 1; i--)
			{
				string sImageText = res["TZRiMssh.Text" + i];
				combobox.Items.Add(sImageText);
			}
			combobox.SelectedIndex = 0;
		}

		/// <summary>
		/// Remove all comments.
		/// </summary>
		public void Clear() 
		{
			m_comCtr.Clear();			
		}

		/// <summary>
		/// Init the comment control and display the last comments.
		/// </summary>
		public void Init(NntpApp.nntp.Garnefen thread, List<Comment> comments) 
		{
			try 
			{
				if (!AppConfig.Instance.GetShowCommentsInOtherLanguages()) 
				{
					comments = filterLanguage(comments);
				}

				m_thread = thread;
				m_comments = comments;

				// Zero means no comment is highlighted; a null thread also gives zero.
				long highlightCommentID = thread == null ? 0 : thread.HighlightCommentID;

				CommentStatistics commentStatistics = new CommentStatistics(thread, comments);
				m_showRatingAudio = commentStatistics.ShowRatingAudio;
				m_showRatingImage = commentStatistics.ShowRatingImage;
				// Get last comment from user
				Map<string, Comment> mapLastComments = new Map<string,Comment>();
				// Only rated comments (Rating >= 0) enter the map, and a later comment by the same
				// author replaces an earlier one, so the map ends up holding each author's last
				// rated comment.
				foreach (Comment comment in comments)
				{
					if (comment.Rating >= 0)
						mapLastComments[comment.Author] = comment;
				}

				string sHighlightUser = null;

				foreach (Comment comment in comments) 
				{
					bool bShowRating = true;

					// Example: author A posts a rated 100 comment, then a text-only comment
					// (Rating -1), then a rated 0 comment. The map holds the third, so only the
					// third shows its rating icon and the first two keep the plain OK image.
					// Authors with no rated comment get no map entry, which the null check lets
					// through with the icon shown.
					Comment commentLast = mapLastComments[comment.Author];
					if (commentLast != null && commentLast != comment)
					{
						bShowRating = false;
					}

					ChatMessage message = createChatMessage(comment, bShowRating);
				
					// If several comments carried the id, the last match would win, but only one
					// user is highlighted after the loop.
					if (highlightCommentID > 0 && comment.CommentID == highlightCommentID) 
					{
						sHighlightUser = message.User;
					}

					m_comCtr.AddMessage(message);
				}

				if (sHighlightUser != null)
				{
					m_comCtr.DoHighlight(sHighlightUser);
				}
				
				// The three labels are filled from Rating, RatingImage and RatingAudio in that
				// order, whatever their names say; null values become empty text.
				this.labelRatingGuiGood.Text = commentStatistics.Rating == null ? "" : commentStatistics.Rating;
				this.labelRatingGuiNeutral.Text = commentStatistics.RatingImage == null ? "" : commentStatistics.RatingImage;
				this.labelRatingGuiBad.Text = commentStatistics.RatingAudio == null ? "" : commentStatistics.RatingAudio;

				m_comCtr.Focus();
			} 
			catch (Exception e) 
			{
				AppLog.Log("ThreadCommentControl.init", e);
			}
		}

		/// <summary>
		///  Get a list with only those comments that have the users
		///  language.
		/// </summary>
		private List<Comment> filterLanguage(List<Comment> comments) 
		{
			List<Comment> newComments = new List<Comment>();
			foreach (Comment comment in comments)
			{
				if (filterLanguageIncludeComment(comment)) 
				{
					newComments.Add(comment);
				}
			}

			return newComments;
		}

		/// <summary>
		///  Should this comment be included into the list of possible comments
		///  according to the users language setting?
		/// </summary>
		private bool filterLanguageIncludeComment(Comment comment) 
		{
			// Comments with empty text or no language are always kept, and the language check
			// ignores case.
			return 
				StringUtil.IsEmpty(comment.Text)
				||
				StringUtil.IsEmpty(comment.Language) 
				||
				String.Compare(comment.Language, Settings.Language, true) == 0;
		}
		
		

		private ChatMessage createChatMessage(Comment comment, bool bShowRating) 
		{
			ChatMessage chatMessage = new ChatMessage();
			// Trim fails if Text is null; comments filtered by filterLanguage may still have empty
			// text.
			chatMessage.Message = comment.Text.Trim();
			chatMessage.MessageType = ChatMessage.MessageTypeEnum.User;
			chatMessage.User = comment.Author;
			chatMessage.Image = XImage.OK;
			chatMessage.CommentID = comment.CommentID;
			chatMessage.ShowDate = true;
			chatMessage.Date = comment.Created;

			// Rating
			if (bShowRating) 
			{
				// Without this branch the message keeps the plain OK image set above.
				chatMessage.Image = NntpUtil.GetRatingIcon(comment.Rating);
			}

			// A UserColor of -1 means no colour was stored, and the colour is shown only if the
			// user's settings allow chat colours.
			if (comment.UserColor != -1 && AppConfig.Instance.GetUseChatColors()) 
			{
				chatMessage.IsColor = true;
				chatMessage.Color = XColor.DecodeChatColor(comment.UserColor);
			}

			chatMessage.LinkToThread = comment.Garnefens;
			chatMessage.SpamLinks = comment.SpamLinks;

			return chatMessage;
		}
		

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ThreadCommentControl));
			this.textBox_message = new System.Windows.Forms.TextBox();
			this.radioButton_positive = new System.Windows.Forms.RadioButton();
			this.radioButton_neutral = new System.Windows.Forms.RadioButton();
			this.button_send = new System.Windows.Forms.Button();
			this.linkLabelSmilies = new System.Windows.Forms.LinkLabel();
			this.radioButton_negative = new System.Windows.Forms.RadioButton();
			this.panel2 = new System.Windows.Forms.Panel();
			this.labelRatingImage = new System.Windows.Forms.Label();
			this.comboBoxRatingImage = new System.Windows.Forms.ComboBox();
			this.comboBoxRatingAudio = new System.Windows.Forms.ComboBox();
			this.labelMarking = new System.Windows.Forms.Label();
			this.labelMessage = new System.Windows.Forms.Label();
			this.labelImage = new System.Windows.Forms.Label();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.labelAddComment = new System.Windows.Forms.Label();
			this.labelReceivedRating = new System.Windows.Forms.Label();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.labelRatingGuiBad = new System.Windows.Forms.Label();
			this.labelRatingGuiNeutral = new System.Windows.Forms.Label();
			this.labelRatingGuiGood = new System.Windows.Forms.Label();
			this.m_comCtr = new NntpApp.nntp.chat.ChatMessageControl();
			this.panel2.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.SuspendLayout();
			// 
			// textBox_message
			// 
			this.textBox_message.AcceptsReturn = true;
			this.textBox_message.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.textBox_message.Location = new System.Drawing.Point(16, 24);
			this.textBox_message.MaxLength = MAX_COMMENT_LEN;
			this.textBox_message.Multiline = true;
			this.textBox_message.Name = "textBox_message";
			this.textBox_message.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBox_message.Size = new System.Drawing.Size(568, 32);
			this.textBox_message.TabIndex = 2;
			this.textBox_message.TextChanged += new System.EventHandler(this.textBoxMessage_TextChanged);
			this.textBox_message.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textBox_message_KeyDown);
			this.textBox_message.Enter += new System.EventHandler(this.textBox1_Enter);
			// 
			// radioButton_positive
			// 
			this.radioButton_positive.Image = ((System.Drawing.Image)(resources.GetObject("radioButton_positive.Image")));
			this.radioButton_positive.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.radioButton_positive.Location = new System.Drawing.Point(68, 64);
			this.radioButton_positive.Name = "radioButton_positive";
			this.radioButton_positive.Size = new System.Drawing.Size(32, 24);
			this.radioButton_positive.TabIndex = 3;
			this.radioButton_positive.CheckedChanged += new System.EventHandler(this.radioButton_positive_CheckedChanged);
			// 
			// radioButton_neutral
			// 
			this.radioButton_neutral.Image = ((System.Drawing.Image)(resources.GetObject("radioButton_neutral.Image")));
			this.radioButton_neutral.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.radioButton_neutral.Location = new System.Drawing.Point(148, 64);
			this.radioButton_neutral.Name = "radioButton_neutral";
			this.radioButton_neutral.Size = new System.Drawing.Size(32, 24);
			this.radioButton_neutral.TabIndex = 4;
			this.radioButton_neutral.CheckedChanged += new System.EventHandler(this.radioButton_neutral_CheckedChanged);
			// 
			// button_send
			// 
			this.button_send.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.button_send.Enabled = false;
			this.button_send.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.button_send.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.button_send.Location = new System.Drawing.Point(572, 64);
			this.button_send.Name = "button_send";
			this.button_send.Size = new System.Drawing.Size(72, 23);
			this.button_send.TabIndex = 5;
			this.button_send.Text = "knowledgebase.send";
			this.button_send.Click += new System.EventHandler(this.button_send_Click);
			// 
			// linkLabelSmilies
			// 
			this.linkLabelSmilies.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.linkLabelSmilies.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.linkLabelSmilies.LinkArea = new System.Windows.Forms.LinkArea(0, 7);
			this.linkLabelSmilies.LinkColor = System.Drawing.Color.DarkBlue;
			this.linkLabelSmilies.Location = new System.Drawing.Point(588, 24);
			this.linkLabelSmilies.Name = "linkLabelSmilies";
			this.linkLabelSmilies.Size = new System.Drawing.Size(56, 20);
			this.linkLabelSmilies.TabIndex = 9;
			this.linkLabelSmilies.TabStop = true;
			this.linkLabelSmilies.Text = "room.smilies";
			this.linkLabelSmilies.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelSmilies_LinkClicked);
			// 
			// radioButton_negative
			// 
			this.radioButton_negative.Image = ((System.Drawing.Image)(resources.GetObject("radioButton_negative.Image")));
			this.radioButton_negative.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.radioButton_negative.Location = new System.Drawing.Point(108, 64);
			this.radioButton_negative.Name = "radioButton_negative";
			this.radioButton_negative.Size = new System.Drawing.Size(32, 24);
			this.radioButton_negative.TabIndex = 8;
			this.radioButton_negative.CheckedChanged += new System.EventHandler(this.radioButton_negative_CheckedChanged);
			// 
			// panel2
			// 
			this.panel2.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.panel2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panel2.Controls.Add(this.m_comCtr);
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(876, 490);
			this.panel2.TabIndex = 9;
			// 
			// labelRatingImage
			// 
			this.labelRatingImage.Location = new System.Drawing.Point(204, 68);
			this.labelRatingImage.Name = "labelRatingImage";
			this.labelRatingImage.Size = new System.Drawing.Size(52, 18);
			this.labelRatingImage.TabIndex = 16;
			this.labelRatingImage.Text = "client.image";
			// 
			// comboBoxRatingImage
			// 
			this.comboBoxRatingImage.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxRatingImage.Location = new System.Drawing.Point(260, 64);
			this.comboBoxRatingImage.Name = "comboBoxRatingImage";
			this.comboBoxRatingImage.Size = new System.Drawing.Size(96, 21);
			this.comboBoxRatingImage.TabIndex = 17;
			this.comboBoxRatingImage.SelectedIndexChanged += new System.EventHandler(this.comboBoxRatingImage_SelectedIndexChanged);
			// 
			// comboBoxRatingAudio
			// 
			this.comboBoxRatingAudio.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxRatingAudio.Location = new System.Drawing.Point(432, 64);
			this.comboBoxRatingAudio.Name = "comboBoxRatingAudio";
			this.comboBoxRatingAudio.Size = new System.Drawing.Size(96, 21);
			this.comboBoxRatingAudio.TabIndex = 19;
			this.comboBoxRatingAudio.SelectedIndexChanged += new System.EventHandler(this.comboBoxRatingAudio_SelectedIndexChanged);
			// 
			// labelMarking
			// 
			this.labelMarking.Location = new System.Drawing.Point(388, 68);
			this.labelMarking.Name = "labelMarking";
			this.labelMarking.Size = new System.Drawing.Size(80, 18);
			this.labelMarking.TabIndex = 18;
			this.labelMarking.Text = "client.audio";
			// 
			// labelMessage
			// 
			this.labelMessage.Location = new System.Drawing.Point(12, 40);
			this.labelMessage.Name = "labelMessage";
			this.labelMessage.Size = new System.Drawing.Size(64, 23);
			this.labelMessage.TabIndex = 20;
			this.labelMessage.Text = "client.message";
			// 
			// labelImage
			// 
			this.labelImage.Location = new System.Drawing.Point(12, 64);
			this.labelImage.Name = "labelImage";
			this.labelImage.Size = new System.Drawing.Size(64, 24);
			this.labelImage.TabIndex = 21;
			this.labelImage.Text = "client.rating";
			// 
			// groupBox4
			// 
			this.groupBox4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBox4.Controls.Add(this.comboBoxRatingAudio);
			this.groupBox4.Controls.Add(this.radioButton_negative);
			this.groupBox4.Controls.Add(this.button_send);
			this.groupBox4.Controls.Add(this.radioButton_neutral);
			this.groupBox4.Controls.Add(this.radioButton_positive);
			this.groupBox4.Controls.Add(this.comboBoxRatingImage);
			this.groupBox4.Controls.Add(this.textBox_message);
			this.groupBox4.Controls.Add(this.linkLabelSmilies);
			this.groupBox4.Controls.Add(this.labelMarking);
			this.groupBox4.Controls.Add(this.labelRatingImage);
			this.groupBox4.Controls.Add(this.labelAddComment);
			this.groupBox4.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox4.Location = new System.Drawing.Point(216, 496);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(652, 92);
			this.groupBox4.TabIndex = 23;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "basic.add";
			// 
			// labelAddComment
			// 
			this.labelAddComment.Location = new System.Drawing.Point(16, 68);
			this.labelAddComment.Name = "labelAddComment";
			this.labelAddComment.Size = new System.Drawing.Size(50, 18);
			this.labelAddComment.TabIndex = 20;
			this.labelAddComment.Text = "client.rating";
			this.labelAddComment.Click += new System.EventHandler(this.labelMessage_Click);
			// 
			// labelReceivedRating
			// 
			this.labelReceivedRating.Location = new System.Drawing.Point(12, 16);
			this.labelReceivedRating.Name = "labelReceivedRating";
			this.labelReceivedRating.Size = new System.Drawing.Size(64, 23);
			this.labelReceivedRating.TabIndex = 24;
			this.labelReceivedRating.Text = "client.received";
			// 
			// groupBox3
			// 
			this.groupBox3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.groupBox3.BackColor = System.Drawing.SystemColors.Control;
			this.groupBox3.Controls.Add(this.labelRatingGuiBad);
			this.groupBox3.Controls.Add(this.labelRatingGuiNeutral);
			this.groupBox3.Controls.Add(this.labelRatingGuiGood);
			this.groupBox3.Controls.Add(this.labelMessage);
			this.groupBox3.Controls.Add(this.labelImage);
			this.groupBox3.Controls.Add(this.labelReceivedRating);
			this.groupBox3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox3.Location = new System.Drawing.Point(8, 496);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(200, 92);
			this.groupBox3.TabIndex = 2;
			this.groupBox3.TabStop = false;
			// 
			// labelRatingGuiBad
			// 
			this.labelRatingGuiBad.Location = new System.Drawing.Point(76, 64);
			this.labelRatingGuiBad.Name = "labelRatingGuiBad";
			this.labelRatingGuiBad.Size = new System.Drawing.Size(120, 24);
			this.labelRatingGuiBad.TabIndex = 27;
			// 
			// labelRatingGuiNeutral
			// 
			this.labelRatingGuiNeutral.Location = new System.Drawing.Point(76, 40);
			this.labelRatingGuiNeutral.Name = "labelRatingGuiNeutral";
			this.labelRatingGuiNeutral.Size = new System.Drawing.Size(120, 23);
			this.labelRatingGuiNeutral.TabIndex = 26;
			// 
			// labelRatingGuiGood
			// 
			this.labelRatingGuiGood.Location = new System.Drawing.Point(76, 16);
			this.labelRatingGuiGood.Name = "labelRatingGuiGood";
			this.labelRatingGuiGood.Size = new System.Drawing.Size(120, 23);
			this.labelRatingGuiGood.TabIndex = 25;
			// 
			// m_comCtr
			// 
			this.m_comCtr.AutoScroll = true;
			this.m_comCtr.AutoScrollMinSize = new System.Drawing.Size(0, 10);
			this.m_comCtr.BackColor = System.Drawing.SystemColors.Control;
			this.m_comCtr.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_comCtr.EnableScrollDown = false;
			this.m_comCtr.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_comCtr.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
			this.m_comCtr.Location = new System.Drawing.Point(0, 0);
			this.m_comCtr.Name = "m_comCtr";
			this.m_comCtr.Size = new System.Drawing.Size(872, 486);
			this.m_comCtr.TabIndex = 1;
			this.m_comCtr.KeyUp += new System.Windows.Forms.KeyEventHandler(this.m_comCtr_KeyUp);
			this.m_comCtr.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.comCtr_KeyPress);
			this.m_comCtr.KeyDown += new System.Windows.Forms.KeyEventHandler(this.m_comCtr_KeyDown);
			// 
			// ThreadCommentControl
			// 
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.groupBox3);
			this.Name = "ThreadCommentControl";
			this.Size = new System.Drawing.Size(876, 596);
			this.Load += new System.EventHandler(this.ThreadCommentControl_Load);
			this.Enter += new System.EventHandler(this.m_comCtr_Enter);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comCtr_KeyDown);
			this.panel2.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		
		/// <summary>
		/// The permission check comes first: when commenting is not allowed,
		/// checkForCreateCommentAllowed clears the box, which fires this handler again, and the
		/// guard flag stops that second run.
		/// </summary>
		private void textBoxMessage_TextChanged(object sender, EventArgs e)
		{
			if (!checkForCreateCommentAllowed())					
				return;

			// Only a maximum number of rows is allowed.
			WinUtil.LimitTextBoxLines(textBox_message, 5, true);			
			enableSendButton();
		}


		/// <summary>
		/// Also used as a gate by sendComment: a comment needs either text or a checked rating
		/// button, so a comment with only combo ratings is refused.
		/// </summary>
		private bool enableSendButton()
		{
			bool bEnable =
				StringUtil.IsNotEmpty(textBox_message.Text)
				||
				radioButton_positive.Checked
				||
				radioButton_neutral.Checked
				||
				radioButton_negative.Checked;
			
			button_send.Enabled = bEnable;
			return bEnable;

		}

		private void radioButton_positive_CheckedChanged(object sender, EventArgs e)
		{
			if (checkForCreateCommentAllowed())					
				enableSendButton();
		}

		private void radioButton_neutral_CheckedChanged(object sender, EventArgs e)
		{
			if (checkForCreateCommentAllowed())					
				enableSendButton();
		}

		private void radioButton_negative_CheckedChanged(object sender, EventArgs e)
		{
			if (checkForCreateCommentAllowed())					
				enableSendButton();
		}

		private void button_send_Click(object sender, EventArgs e)
		{
			sendComment();		
		}
		
		private void sendComment() 
		{
			try 
			{
				// Both checks run again here because Return in the chat control reaches this
				// method without going through the send button's enabled state.
				if (!checkForCreateCommentAllowed() || !enableSendButton())
					return;
				

                //Check if the user is registered with name
                if (!ChatUtil.IsValidNickname())
                {
                    MessageBox.Show(ParentForm, res["ThreadCommentControl.noUsername"], res["NntpApp.nntp.chat.ChatControl.Caption"]);
                    ConfigForm.DoShow(ConfigTarget.News);
                    return;
                }

                //Check if the user has a valid name
                string sNickname = ChatUtil.GetNickname();
                if (sNickname == null)
                {
                    ConfigForm.DoShow(ConfigTarget.News);
                    return;
                }

				Comment newComment = new Comment();
				newComment.ThreadID = m_thread.GarnefenID;
				newComment.Author = sNickname;
				newComment.Text = textBox_message.Text.Trim();
				// -1 means no overall rating; this is the same marker Init uses to leave such
				// comments out of the last-rating map.
				newComment.Rating = -1;
				newComment.Language = Settings.Language;
				newComment.RatingImage = 0;
				newComment.RatingAudio = 0;

				// Image and audio ratings are sent only when the thread's statistics enable them;
				// otherwise they stay 0, the same value getRating gives for the blank entry.
				if (m_showRatingImage)
					newComment.RatingImage = getRating(this.comboBoxRatingImage);
				if (m_showRatingAudio)
					newComment.RatingAudio = getRating(this.comboBoxRatingAudio);

				if (radioButton_positive.Checked) 
				{
					newComment.Rating = 100;
				} 
				else if (radioButton_neutral.Checked) 
				{
					newComment.Rating = 50;
				} 
				else if (radioButton_negative.Checked) 
				{
					newComment.Rating = 0;
				}

				newComment.Created = System.DateTime.Now;

				newComment.UserColor = XColor.EncodeChatColor(AppConfig.Instance.GetChatColor());

				// The spam checks run on the UI thread against m_comments, before any network work
				// starts.
				if (!checkSpamComment(m_comments, newComment))
					return;

				// The network save runs off the UI thread; doSendComment marshals every UI change
				// back through ThreadUtilWindows.
				NntpApp.util.ThreadUtil.StartThread("ThreadCommentControl.sendProcess", new ThreadStart(delegate { doSendComment(newComment); }));
			} 
			catch (Exception ex) 
			{
				AppLog.Log(ex);
				ZalraDorUtil.Error(this, ex);
				enableSendButton();
			}
		}
		
		// Send the comment in the background
		private void doSendComment(Comment comment)
		{
			// Runs on the worker thread. beginSendProcess blocks until the UI is disabled, so the
			// user cannot start a second send while the save runs.
			beginSendProcess();
			try
			{
				this.saveCommentWeb(comment);
				
				endSendProcess(true, comment);
			}
			catch (Exception ex)
			{
				// On failure the inputs are re-enabled but not cleared, so the user can resend the
				// same text.
				endSendProcess(false, comment);
				AppLog.Log(ex);
				NntpApp.util.ThreadUtilWindows.RunInMainThreadWait(new ThreadStart(delegate { ZalraDorUtil.Error(this, ex); }));
			}
		}

		private void beginSendProcess()
		{
			NntpApp.util.ThreadUtilWindows.RunInMainThreadWait(new ThreadStart(this.beginSendProcessExt));
		}

		private void endSendProcess(bool success, Comment comment)
		{	
			// Runs on the UI thread because it touches controls and m_comments. Scrolling down is
			// enabled before the new message is added so the view follows it.
			ThreadUtilWindows.RunInMainThreadWait(new ThreadStart(delegate {
				WinUtil.SetBusy(this, false);
				clearDialog();
				if (success)
				{
					m_comments.Add(comment);
					m_comCtr.EnableScrollDown = true;
					m_comCtr.ScrollDown();
					m_comCtr.AddMessage(createChatMessage(comment, true));
					clearFields();
				}
			}));
		}

		/// <summary>Save the comment in the database.</summary>
		private void saveCommentWeb(Comment comment) 
		{
			// A failure in this first save propagates, so doSendComment reports the whole send as
			// failed.
			using (RpcClient transClient = RpcClient.Edit()) 
			{

				transClient.CreateComment(comment, false);
			}
            // The second save, through the chat client, is best effort: its errors are only logged
            // and the send still counts as successful.
            try
            {
                using (RpcClient transClient = RpcClient.Chat())
                {
                    transClient.CreateComment(comment, true);
                }
            }
            catch (Exception ex)
            {
                AppLog.Log(ex);
            }
        }

		/// <summary>
		/// Inverse of initRatingCombobox: index 1 gives 5, and so on down to index 5, which gives
		/// 1. The blank entry, no selection (-1) and any other index give 0.
		/// </summary>
		private int getRating(System.Windows.Forms.ComboBox combobox)
		{
			int iState = combobox.SelectedIndex;
			if (iState <= 0) return 0;
			if (iState == 1) return 5;
			if (iState == 2) return 4;
			if (iState == 3) return 3;
			if (iState == 4) return 2;
			if (iState == 5) return 1;
			return 0;
		}


		/// <summary>
		/// Both checks compare against the comments loaded or sent in this control, not against the
		/// server.
		/// </summary>
		private bool checkSpamComment(List<Comment> comments, Comment comment)
		{
			if (hasIdenticalComment(comments, comment)) {
				// The same resource text is used for both the message and the caption.
				MessageBox.Show(ParentForm, res.GetString("Kpz3wwH3.Text"), res.GetString("Kpz3wwH3.Text"));
				return false;
			}

			// Counts every comment by the same author, whatever its text, so an author who already
			// has five comments in the thread cannot post another.
			if (countSimilarComments(comments, comment) >= 5) {
				MessageBox.Show(ParentForm, res.GetString("KP_d9BAC.Text").Replace("%1", 5.ToString()), res.GetString("Pf_m7mdY.Text"));
				return false;
			}
			
			return true;
		}

		private bool hasIdenticalComment(List<Comment> comments, Comment comment) 
		{
			foreach (Comment commentTemp in comments) 
			{
				// Text matches ignore case and surrounding whitespace, but the author and rating
				// must match exactly; a rating of -1 only matches another unrated comment.
				if (commentTemp.Author == comment.Author
					&&
					commentTemp.Text.Trim().ToLower() == comment.Text.Trim().ToLower()
					&&
					commentTemp.Rating == comment.Rating)
				{
					return true;
				}
			}

			return false;
		}

		private int countSimilarComments(List<Comment> comments, Comment comment) 
		{
			int iSimilarComments = 0;
			// Count the comments the user has already posted
			foreach (Comment commentTemp in comments) 
			{
				if (commentTemp.Author == comment.Author)
				{
					iSimilarComments++;
				}
			}

			return iSimilarComments;
		}

		/// <summary>
		/// Hooked to this control's KeyDown. The chat control's key events are re-raised here
		/// through base.OnKeyDown, so Return pressed in the message view also sends.
		/// </summary>
		private void comCtr_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == System.Windows.Forms.Keys.Return) 
			{
				e.Handled = true;
				sendComment();
			}
		}

	
		#region Misc EventHandler
		/// <summary>
		/// Home and End stay in the text box for caret movement; every other key is also passed to
		/// the chat control's key handler.
		/// </summary>
		private void textBox_message_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// #619 push into the ChatMessageControl
			if (e.KeyCode == Keys.Home || e.KeyCode == Keys.End)
				return;

			m_comCtr.ChatContentControl_KeyDown(sender, e);
		}
		
		/// <summary>
		/// Fired when a user name is clicked in the message list, so the reply target can be
		/// written into the input box.
		/// </summary>
		private void onUserClicked(String sUser)
		{
			ChatUtilWindows.SetReplyToUser(textBox_message, sUser, ref m_replyToUser);
		}
		
		#region Keyboard
		/// <summary>
		/// Re-raises the chat control's key events as this control's own events, so handlers on
		/// this control, comCtr_KeyDown among them, see keys typed in the message view.
		/// </summary>
		private void m_comCtr_KeyDown(object sender, KeyEventArgs e)
		{				
			base.OnKeyDown(e);
		}

		private void comCtr_KeyPress(object sender, KeyPressEventArgs e)
		{
			base.OnKeyPress(e);			
		}

		private void m_comCtr_KeyUp(object sender, KeyEventArgs e)
		{
			base.OnKeyUp(e);						
		}
		
		#endregion


		/// <summary>
		/// The permission check comes before the selector opens, so no smiley can be added when
		/// commenting is not allowed.
		/// </summary>
		private void linkLabelSmilies_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			if (!checkForCreateCommentAllowed())
				return;
			this.textBox_message.Focus();
			SmileySelectForm form = new SmileySelectForm();
			form.SmileySelected += new SmileySelectForm.SmileySelectedDlg(this.OnSmileySelected);
			form.Show();
		}

		/// <summary>
		/// The caret is moved to the end so typing goes on after the inserted smiley.
		/// </summary>
		private void OnSmileySelected(string text)
		{
			this.textBox_message.Text = ChatUtil.AddSmiley(textBox_message.Text, text);
			this.textBox_message.Select(textBox_message.Text.Length, 0);
			this.textBox_message.Focus();
		}


		/// <summary>
		/// Builds the layout list for WinUtil.FixLayout: the controls with integers between them,
		/// adding the image and audio parts only when shown. Hiding the image rating also hides its
		/// summary row and moves the audio row up into its place.
		/// </summary>
		private void ThreadCommentControl_Load(object sender, System.EventArgs e)
		{
		    using (System.Drawing.Graphics graphics = this.CreateGraphics())
		    {
			    WinUtil.FixOKCancel(this, button_send, null);
			    WinUtil.FixButtons(graphics, button_send);
    		
			    List<object> parameters = new List<object>();
			    parameters.AddRange(new object[] {labelAddComment, 4, radioButton_positive, 4, radioButton_negative, 4, radioButton_neutral, 4});
			    if (m_showRatingImage) 
			    {
				    parameters.AddRange(new object[] {10, labelRatingImage, 4, comboBoxRatingImage});
			    } 
			    else 
			    {
				    labelMessage.Visible = false;
				    labelRatingGuiNeutral.Visible = false;
				    labelImage.Top = labelMessage.Top;
				    labelRatingGuiBad.Top = labelRatingGuiNeutral.Top;
				    labelRatingImage.Visible = false;
				    comboBoxRatingImage.Visible = false;
			    }

			    if (m_showRatingAudio) 
			    {
				    parameters.AddRange(new object[] {10, labelMarking, 4, comboBoxRatingAudio});
			    } 
			    else 
			    {
				    labelImage.Visible = false;
				    labelRatingGuiBad.Visible = false;
				    labelMarking.Visible = false;
				    comboBoxRatingAudio.Visible = false;
			    }
			    WinUtil.FixLayout(graphics, parameters.ToArray());
            }            
			enableSendButton();
		}


		/// <summary>
		/// Wired to labelAddComment's Click. Radio buttons cannot be unchecked by clicking them, so
		/// clicking the label clears the overall rating.
		/// </summary>
		private void labelMessage_Click(object sender, EventArgs e)
		{
			radioButton_neutral.Checked = false;
			radioButton_positive.Checked = false;
			radioButton_negative.Checked = false;
		}


		private void m_comCtr_Enter(object sender, EventArgs e)
		{
			SetFocusOnComments();
		}

		private void textBox1_Enter(object sender, EventArgs e)
		{
			checkForCreateCommentAllowed();
		}


		/// <summary>
		/// Index 0, the blank entry, is skipped so that the resets in clearFields and
		/// checkForCreateCommentAllowed do not trigger a check.
		/// </summary>
		private void comboBoxRatingImage_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (comboBoxRatingImage.SelectedIndex > 0)
			{
				checkForCreateCommentAllowed();
			}
		}

		private void comboBoxRatingAudio_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (comboBoxRatingAudio.SelectedIndex > 0)
			{
				checkForCreateCommentAllowed();
			}
		}

		/// <summary>
		/// Guards against re-entry: the resets below fire TextChanged and CheckedChanged, which
		/// call back into this method, and the flag makes those calls return false without showing
		/// the notice again.
		/// </summary>
		private bool m_bShowingNotification = false;
		private bool checkForCreateCommentAllowed()
		{
			// When the server allows comments the method returns at once and resets nothing.
			if (ServerPermission.CreateCommentAllowed)
			{
				return true;
			}

			if (m_bShowingNotification)
			{
				return false;
			}

			m_bShowingNotification = true;
			try
			{
				m_comCtr.Focus();
				textBox_message.Text = "";
				radioButton_neutral.Checked = false;
				radioButton_positive.Checked = false;
				radioButton_negative.Checked = false;
				comboBoxRatingAudio.SelectedIndex = 0;
				comboBoxRatingImage.SelectedIndex = 0;
				// Shown only after the inputs are reset, so nothing typed before the notice is
				// kept.
				NntpApp.forms.InfoFeatureNotAvailable.DoShow(InfoFeatureNotAvailable.Message.CommentWritingDisabled);

				return false;
			}
			finally
			{
				m_bShowingNotification = false;
			}
		}

		/// <summary>
		/// Set the Busy symbal and disable all controls.
		/// </summary>
		private void beginSendProcessExt() 
		{
			// Called on the UI thread through RunInMainThreadWait; endSendProcess undoes both
			// steps.
			WinUtil.SetBusy(this, true);
			enableControls(false);
		}

		#endregion
	}
}
