/*
 * Lets the user set the chat room's welcome text and sends it to the chat service. The constructor
 * builds the controls, then fills in their texts from the resource and sets the icon and colors.
 * OK opens a chat RpcClient, makes the call, then sends the room ID and the trimmed text in that
 * order. A failure is logged and shown, and the form stays open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.nntp.server;
using NntpApp.util;

namespace NntpApp.nntp.chat
{
	/// <summary>
	/// Lets an administrator set the welcome message that the chat service sends to each user
	/// entering the chat room. An empty text removes the welcome message.
	/// </summary>
	public class ChatSetWelcomeForm : Form
	{
		#region variables
		private static readonly XResource res = new XResource("ChatSetWelcomeForm");

		/// <summary>
		/// Name of the service call, made on the raw call stream like the file transfer
		/// (<see cref="ChatServer"/>): the room and the text.
		/// </summary>
		private const string CMDNAME_SETWELCOME = "ChatSetWelcome";

		private Label labelInfo;
		private TextBox textBoxWelcome;
		private Button buttonOK;
		private Button buttonCancel;
		#endregion

		#region constructor
		public ChatSetWelcomeForm()
		{
			// The controls only exist after this call, so the translation and button texts below
			// must come after it.
			InitializeComponent();
			this.Text = res.Title;
			WinUtil.Translate(res, labelInfo);
			this.buttonOK.Text = res.OK;
			this.buttonCancel.Text = res.Cancel;
			if (WinUtil.MainWindow != null)
			{
				this.Icon = WinUtil.MainWindow.GetIcon();
			}
			WinUtil.InitColors(this);
		}
		#endregion

		#region events
		private void buttonOK_Click(object sender, EventArgs e)
		{
			try
			{
				using (RpcClient client = new RpcClient(RpcClient.ServerType.Chat))
				{
					client.Call(CMDNAME_SETWELCOME, false);
					client.str.SendLong(Settings.ChatRoomID);
					// Trimming turns a text of only spaces into an empty string; the box itself
					// already limits input to 500 characters.
					client.str.SendString(textBoxWelcome.Text.Trim());
					client.CheckError();
				}
				// Reached only when CheckError returns normally; an exception skips Close, so the
				// typed text stays for another try.
				Close();
			}
			catch (Exception ex)
			{
				AppLog.Log(ex);
				ZalraDorUtil.Error(this, ex);
			}
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			Close();
		}
		#endregion

		#region InitializeComponent
		private void InitializeComponent()
		{
			this.labelInfo = new Label();
			this.textBoxWelcome = new TextBox();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			this.SuspendLayout();
			// labelInfo
			this.labelInfo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.labelInfo.Location = new Point(12, 12);
			this.labelInfo.Name = "labelInfo";
			this.labelInfo.Size = new Size(376, 30);
			// textBoxWelcome
			this.textBoxWelcome.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.textBoxWelcome.Location = new Point(12, 46);
			this.textBoxWelcome.MaxLength = 500;
			this.textBoxWelcome.Multiline = true;
			this.textBoxWelcome.Name = "textBoxWelcome";
			this.textBoxWelcome.ScrollBars = ScrollBars.Vertical;
			this.textBoxWelcome.Size = new Size(376, 100);
			this.textBoxWelcome.TabIndex = 0;
			// buttonOK
			this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonOK.Location = new Point(232, 156);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new Size(75, 23);
			this.buttonOK.TabIndex = 1;
			this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
			// buttonCancel
			this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonCancel.Location = new Point(313, 156);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(75, 23);
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
			// ChatSetWelcomeForm
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(400, 191);
			this.Controls.Add(this.labelInfo);
			this.Controls.Add(this.textBoxWelcome);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.MinimumSize = new Size(300, 180);
			this.Name = "ChatSetWelcomeForm";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
