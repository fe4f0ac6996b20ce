/*
 * Shows a ban vote against another chat user, then either sends a one-day ban by vote through the
 * chat RPC service or closes without sending. The accused user's messages come from the vote
 * message itself or, when it has none, from the session's chat history. A one-second WinForms
 * timer counts secondsLeft down and closes the form at zero. OnClosed stops and disposes the timer
 * on every path.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using NntpApp.nntp.server;
using NntpApp.util;

namespace NntpApp.nntp.chat
{
	/// <summary>
	/// Asks the user to vote on a ban another user requested (a BanVote chat message): shows the
	/// accused user's recent messages and the time left. Yes sends the vote as a ban by vote; No
	/// and Cancel send nothing. The form closes by itself when the voting time is over.
	/// </summary>
	public class ChatBanVoteForm : Form
	{
		#region variables
		private static readonly XResource res = new XResource("ChatBanVoteForm");

		/// <summary>
		/// Days of the ban a yes vote asks for.
		/// </summary>
		private const int VoteBanDays = 1;

		private readonly ChatMessage vote;
		private int secondsLeft;

		private Label labelInfo;
		private Label label1;
		private Label labelUsername;
		private Label label3;
		private Panel panel1;
		private ChatMessageControl chatMessageControl;
		private Label label2;
		private Label labelTime;
		private Label label4;
		private Button buttonYes;
		private Button buttonNo;
		private Button buttonCancel;
		private System.Windows.Forms.Timer timer;
		#endregion

		#region constructor
		public ChatBanVoteForm(ChatMessage msg)
		{
			this.vote = msg;
			InitializeComponent();
			this.Text = res.Title;
			WinUtil.Translate(res, labelInfo, label1, label3, label2, label4, buttonYes, buttonNo);
			this.buttonCancel.Text = res.Cancel;
			this.labelUsername.Text = msg.VoteBanUser;

			chatMessageControl.AlwaysShowComments = true;
			chatMessageControl.AlwaysShowEnterLeave = true;
			chatMessageControl.AlwaysShowRenameGarnefen = true;
			IList<ChatMessage> history = msg.VoteMessageHistory;
			// When the vote carries no history, the messages this user wrote in this session are
			// used instead.
			if (history == null)
			{
				history = ChatMessageHistory.Instance.GetMessagesForUser(msg.VoteBanUser);
			}
			foreach (ChatMessage message in history)
			{
				// These flags are set on the message objects themselves, the same instances the
				// history list holds.
				message.ShowTime = false;
				message.ShowDate = false;
				chatMessageControl.AddMessage(message);
			}
			chatMessageControl.SetChatFunctionsEnabled(false);

			// A negative vote time is treated as zero; the first tick then takes secondsLeft to -1
			// and closes the form.
			this.secondsLeft = Math.Max(0, msg.VoteTime);
			ShowTimeLeft();
			if (WinUtil.MainWindow != null)
			{
				this.Icon = WinUtil.MainWindow.GetIcon();
			}
			WinUtil.InitColors(this);
			timer.Start();
		}
		#endregion

		#region events
		private void ShowTimeLeft()
		{
			labelTime.Text = res.GetStringFormat("Seconds", secondsLeft);
		}

		private void timer_Tick(object sender, EventArgs e)
		{
			// Example: VoteTime 3 shows 3, then 2 and 1 on the next ticks; the third tick reaches
			// 0 and closes the form, about three seconds after it opened.
			secondsLeft--;
			if (secondsLeft <= 0)
			{
				// voting time is over: the vote can no longer be cast
				timer.Stop();
				Close();
				return;
			}
			ShowTimeLeft();
		}

		private void buttonYes_Click(object sender, EventArgs e)
		{
			// The user and the comment are read here on the UI thread. The RPC call runs on a
			// worker thread, so the form can close at once; a failure there is only logged.
			string user = vote.VoteBanUser;
			string comment = res.GetString("VoteComment");
			ThreadUtil.StartThread("ChatBanVoteForm.Vote", delegate
			{
				try
				{
					using (RpcClient client = new RpcClient(RpcClient.ServerType.Chat))
					{
						client.ChatBanUser(user, VoteBanDays, comment, true, false);
					}
				}
				catch (Exception ex)
				{
					AppLog.Log(ex);
				}
			});
			Close();
		}

		private void buttonNo_Click(object sender, EventArgs e)
		{
			Close();
		}

		protected override void OnClosed(EventArgs e)
		{
			timer.Stop();
			timer.Dispose();
			base.OnClosed(e);
		}
		#endregion

		#region InitializeComponent
		private void InitializeComponent()
		{
			this.labelInfo = new Label();
			this.label1 = new Label();
			this.labelUsername = new Label();
			this.label3 = new Label();
			this.panel1 = new Panel();
			this.chatMessageControl = new ChatMessageControl();
			this.label2 = new Label();
			this.labelTime = new Label();
			this.label4 = new Label();
			this.buttonYes = new Button();
			this.buttonNo = new Button();
			this.buttonCancel = new Button();
			this.timer = new System.Windows.Forms.Timer();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// labelInfo
			this.labelInfo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.labelInfo.Location = new Point(10, 10);
			this.labelInfo.Name = "labelInfo";
			this.labelInfo.Size = new Size(400, 42);
			// label1
			this.label1.Location = new Point(10, 58);
			this.label1.Name = "label1";
			this.label1.Size = new Size(80, 16);
			// labelUsername
			this.labelUsername.Font = new Font(this.Font, FontStyle.Bold);
			this.labelUsername.Location = new Point(95, 58);
			this.labelUsername.Name = "labelUsername";
			this.labelUsername.Size = new Size(315, 16);
			// label3
			this.label3.Location = new Point(10, 82);
			this.label3.Name = "label3";
			this.label3.Size = new Size(400, 16);
			// panel1
			this.panel1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.panel1.BorderStyle = BorderStyle.Fixed3D;
			this.panel1.Controls.Add(this.chatMessageControl);
			this.panel1.Location = new Point(10, 103);
			this.panel1.Name = "panel1";
			this.panel1.Size = new Size(400, 180);
			// chatMessageControl
			this.chatMessageControl.AutoScroll = true;
			this.chatMessageControl.Dock = DockStyle.Fill;
			this.chatMessageControl.Name = "chatMessageControl";
			// label2
			this.label2.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.label2.Location = new Point(10, 293);
			this.label2.Name = "label2";
			this.label2.Size = new Size(80, 16);
			// labelTime
			this.labelTime.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.labelTime.Location = new Point(95, 293);
			this.labelTime.Name = "labelTime";
			this.labelTime.Size = new Size(150, 16);
			// label4
			this.label4.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.label4.Location = new Point(10, 315);
			this.label4.Name = "label4";
			this.label4.Size = new Size(400, 30);
			// buttonYes
			this.buttonYes.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.buttonYes.Location = new Point(10, 352);
			this.buttonYes.Name = "buttonYes";
			this.buttonYes.Size = new Size(75, 23);
			this.buttonYes.TabIndex = 0;
			this.buttonYes.Click += new EventHandler(this.buttonYes_Click);
			// buttonNo
			this.buttonNo.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.buttonNo.Location = new Point(95, 352);
			this.buttonNo.Name = "buttonNo";
			this.buttonNo.Size = new Size(75, 23);
			this.buttonNo.TabIndex = 1;
			this.buttonNo.Click += new EventHandler(this.buttonNo_Click);
			// buttonCancel
			this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(335, 352);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(75, 23);
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Click += new EventHandler(this.buttonNo_Click);
			// timer
			this.timer.Interval = 1000;
			this.timer.Tick += new EventHandler(this.timer_Tick);
			// ChatBanVoteForm
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(420, 385);
			this.Controls.Add(this.labelInfo);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.labelUsername);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.labelTime);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.buttonYes);
			this.Controls.Add(this.buttonNo);
			this.Controls.Add(this.buttonCancel);
			this.MinimumSize = new Size(360, 300);
			this.Name = "ChatBanVoteForm";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
