/*
 * Shows a user's chat history in a read-only dialog and, on confirmation, sends a ban vote for
 * that user in the background. The constructor loads the user's messages from the history
 * singleton into the message control and disables its chat functions. It then applies the
 * translated texts. Clicking request starts a worker and closes the form at once, and closing the
 * form disposes it.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using NntpApp.util;
using NntpApp.nntp.server;

namespace NntpApp.nntp.chat
{
    public class ChatBanRequestForm : System.Windows.Forms.Form
    {
		private static XResource res = new XResource("NntpApp.nntp.chat.res.UI.ChatBanRequestForm_");
		// fields
		private string username;
		private ChatMessageControl chatMessageControl;
		private System.Windows.Forms.Button request;
		private System.Windows.Forms.Button cancel;
		private System.Windows.Forms.Label selectLabel;
		private System.Windows.Forms.Label messageLabel;
		private System.Windows.Forms.Label username_;
		private System.Windows.Forms.Label usernameLabel;
		private System.Windows.Forms.Panel historyPanel;
		private System.ComponentModel.Container components = null;
		//
		public ChatBanRequestForm(string username)
		{
			InitializeComponent();

			// user
			this.username = username;

			// history
			chatMessageControl.AlwaysShowComments = true;
			chatMessageControl.AlwaysShowEnterLeave = true;
			chatMessageControl.AlwaysShowRenameGarnefen = true;
			foreach(ChatMessage message in ChatMessageHistory.Instance.GetMessagesForUser(username))
			{
				// The time and date flags are set on each message before it is added to the
				// control.
				message.ShowTime = false;
				message.ShowDate = false;
				chatMessageControl.AddMessage(message);
			}

			// user name
			this.usernameLabel.Text = username;

			// disable
			chatMessageControl.SetChatFunctionsEnabled(false);

			// res
			this.Text = res.Title;
			WinUtil.Translate(res,
				this.selectLabel, messageLabel, 
				username_, request);
			cancel.Text = res.Cancel;
			//
			WinUtil.InitColors(this);
		}
		//
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if(components != null) components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ChatBanRequestForm));
			this.selectLabel = new System.Windows.Forms.Label();
			this.chatMessageControl = new NntpApp.nntp.chat.ChatMessageControl();
			this.request = new System.Windows.Forms.Button();
			this.cancel = new System.Windows.Forms.Button();
			this.messageLabel = new System.Windows.Forms.Label();
			this.usernameLabel = new System.Windows.Forms.Label();
			this.username_ = new System.Windows.Forms.Label();
			this.historyPanel = new System.Windows.Forms.Panel();
			this.historyPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// selectLabel
			// 
			this.selectLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.selectLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.selectLabel.Location = new System.Drawing.Point(16, 16);
			this.selectLabel.Name = "selectLabel";
			this.selectLabel.Size = new System.Drawing.Size(640, 56);
			this.selectLabel.TabIndex = 0;
			this.selectLabel.Text = "vote to ban: ";
			// 
			// chatMessageControl
			// 
			this.chatMessageControl.AutoScroll = true;
			this.chatMessageControl.AutoScrollMinSize = new System.Drawing.Size(0, 10);
			this.chatMessageControl.BackColor = System.Drawing.SystemColors.Control;
			this.chatMessageControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.chatMessageControl.EnableScrollDown = true;
			this.chatMessageControl.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F);
			this.chatMessageControl.Location = new System.Drawing.Point(0, 0);
			this.chatMessageControl.Name = "chatMessageControl";
			this.chatMessageControl.Size = new System.Drawing.Size(636, 316);
			this.chatMessageControl.TabIndex = 1;
			// 
			// request
			// 
			this.request.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.request.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.request.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.request.Location = new System.Drawing.Point(468, 468);
			this.request.Name = "request";
			this.request.Size = new System.Drawing.Size(104, 23);
			this.request.TabIndex = 2;
			this.request.Text = "request ban";
			this.request.Click += new System.EventHandler(this.request_Clicked);
			// 
			// cancel
			// 
			this.cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.cancel.Location = new System.Drawing.Point(580, 468);
			this.cancel.Name = "cancel";
			this.cancel.TabIndex = 3;
			this.cancel.Text = "cancel";
			this.cancel.Click += new System.EventHandler(this.cancel_Clicked);
			// 
			// messageLabel
			// 
			this.messageLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.messageLabel.Location = new System.Drawing.Point(16, 80);
			this.messageLabel.Name = "messageLabel";
			this.messageLabel.Size = new System.Drawing.Size(56, 23);
			this.messageLabel.TabIndex = 4;
			this.messageLabel.Text = "users:";
			// 
			// usernameLabel
			// 
			this.usernameLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.usernameLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.usernameLabel.Location = new System.Drawing.Point(72, 80);
			this.usernameLabel.Name = "username";
			this.usernameLabel.Size = new System.Drawing.Size(328, 23);
			this.usernameLabel.TabIndex = 5;
			this.usernameLabel.Text = "name...";
			// 
			// username_
			// 
			this.username_.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.username_.Location = new System.Drawing.Point(16, 112);
			this.username_.Name = "username_";
			this.username_.Size = new System.Drawing.Size(636, 23);
			this.username_.TabIndex = 6;
			this.username_.Text = "you should place comments here for IRC\'s management, if they don\'t already have " +
				"one for your ban request. thanks.";
			this.username_.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// historyPanel
			// 
			this.historyPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.historyPanel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.historyPanel.Controls.Add(this.chatMessageControl);
			this.historyPanel.Location = new System.Drawing.Point(16, 136);
			this.historyPanel.Name = "historyPanel";
			this.historyPanel.Size = new System.Drawing.Size(640, 320);
			this.historyPanel.TabIndex = 7;
			// 
			// BanRequestForm_
			// 
			this.AcceptButton = this.request;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancel;
			this.ClientSize = new System.Drawing.Size(672, 502);
			this.Controls.Add(this.historyPanel);
			this.Controls.Add(this.username_);
			this.Controls.Add(this.usernameLabel);
			this.Controls.Add(this.messageLabel);
			this.Controls.Add(this.cancel);
			this.Controls.Add(this.request);
			this.Controls.Add(this.selectLabel);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "BanRequestForm_";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "vote to ban";
			this.Load += new System.EventHandler(this.rform_Load);
			this.Closed += new System.EventHandler(this.rform_Closed);
			this.historyPanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		
		#endregion
		//
		// event handlers
		//
		private void cancel_Clicked(System.Object sender, System.EventArgs e)
		{
			Close();
		}
		//
		private void request_Clicked(System.Object sender, System.EventArgs e)
		{
			// The constructor starts its own thread, so no reference is kept. The form closes
			// without waiting, and the outcome never reaches the user.
			new sendRequest(username);
			Close();
		}
		//
		private void rform_Closed(object sender, System.EventArgs e)
		{
			Dispose(true);
		}
		//
		private void rform_Load(object sender, System.EventArgs e)
		{
			// The Graphics is only for measuring text during the layout fixes, and the using block
			// releases it.
			using(Graphics g = this.CreateGraphics())
			{
				WinUtil.FixOKCancel(this, request, cancel);
				WinUtil.FixButtons(g, request, cancel);
				WinUtil.FixLayout(g, 
					messageLabel,
					10, usernameLabel);
			}
		}
		// 
		private class sendRequest
		{
			string username;
			// 
			public sendRequest(string username)
			{
				this.username = username;
				ThreadUtil.StartThread("sendTeamBanRequest", new ThreadStart(run));
			}
			// 
			private void run()
			{
				try
				{
					string me = ChatUtil.GetNickname();
					// The loop makes up to three attempts, and a success breaks out. Each failure
					// waits five seconds, including the third, so three failures take about
					// fifteen seconds and are not logged.
					for(int i = 0; i < 3; i++)
					{
						try
						{
							using(RpcClient client = new RpcClient(RpcClient.ServerType.Http))
							{
								client.ChatBanVoteRequest(me, username);
							}
							break;
						}
						catch(Exception)
						{
							Thread.Sleep(new TimeSpan(0, 0, 5));
						}
					}
				}
				catch(Exception e)
				{
					AppLog.Log(e);
				}
			}
		}
    }
}
