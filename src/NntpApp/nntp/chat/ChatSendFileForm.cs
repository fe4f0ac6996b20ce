/*
 * Lets the user pick a file and sends it to one chat user with a ChatFileSender subclass that runs
 * on a worker thread. The nested Sender passes each status from that thread to ShowStatus, which
 * marshals it to the UI thread with BeginInvoke. fileSender is set from Send until a finished
 * status or the form closes. While it is set, the inputs stay disabled and closing the form
 * cancels the transfer.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using NntpApp.util;

namespace NntpApp.nntp.chat
{
	/// <summary>
	/// Sends one file to a chat user through the chat service (ChatFileSender), showing its
	/// status and progress. Closing the form cancels a transfer that is still running.
	/// </summary>
	public class ChatSendFileForm : Form
	{
		#region variables
		private static readonly XResource res = new XResource("ChatSendFileForm");

		private readonly string user;
		/// <summary>
		/// Set when sending starts and cleared on the finished status or on close; while set,
		/// closing cancels the transfer.
		/// </summary>
		private Sender fileSender;

		private Label label1;
		private Label labelRecipient;
		private Label label2;
		private TextBox textBoxFile;
		private Button buttonSelectFile;
		private Label label3;
		private Label labelStatus;
		private ProgressBar progressBar;
		private Label labelPercent;
		private Button buttonSend;
		private Button buttonCancel;
		#endregion

		#region constructor
		public ChatSendFileForm(string user) : this(user, null)
		{
		}

		public ChatSendFileForm(string user, string file)
		{
			this.user = user;
			InitializeComponent();
			this.Text = res.Title;
			WinUtil.Translate(res, label1, label2, label3, buttonSelectFile, buttonSend);
			this.buttonCancel.Text = res.Cancel;
			this.labelRecipient.Text = user;
			this.labelStatus.Text = "";
			this.labelPercent.Text = "0%";
			if (file != null)
			{
				this.textBoxFile.Text = file;
			}
			if (WinUtil.MainWindow != null)
			{
				this.Icon = WinUtil.MainWindow.GetIcon();
			}
			WinUtil.InitColors(this);
		}
		#endregion

		#region sending
		/// <summary>
		/// Runs the transfer on its own thread and hands each status to the form.
		/// </summary>
		private class Sender : ChatFileSender
		{
			private readonly ChatSendFileForm form;

			public Sender(ChatSendFileForm form, string path, string dstUser) : base(path, dstUser)
			{
				this.form = form;
			}

			protected override void SetStatus(Status status)
			{
				// Runs on the transfer thread, not the UI thread.
				form.ShowStatus(status);
			}
		}

		private void ShowStatus(ChatFileSender.Status status)
		{
			// Checked twice: here to skip a form that is already closed, and inside the delegate
			// because the form may close before the queued call runs.
			if (IsDisposed)
				return;
			// BeginInvoke throws InvalidOperationException when the form's handle is gone, which
			// can happen if the form closes between the check and the call; the status is then
			// dropped.
			try
			{
				BeginInvoke(new MethodInvoker(delegate
				{
					if (IsDisposed)
						return;
					labelStatus.Text = status.Message;
					labelStatus.ForeColor = status.Error ? Color.Red : SystemColors.ControlText;
					progressBar.Value = Math.Max(0, Math.Min(100, status.Percent));
					labelPercent.Text = status.Percent + "%";
					if (status.Finished)
					{
						// Clearing the sender keeps OnClosed from cancelling a finished transfer;
						// the inputs come back so another file can be sent.
						fileSender = null;
						buttonCancel.Text = res.GetString("Close");
						buttonSend.Enabled = true;
						buttonSelectFile.Enabled = true;
						textBoxFile.Enabled = true;
					}
				}));
			}
			catch (InvalidOperationException)
			{
				// the form was closed meanwhile
			}
		}
		#endregion

		#region events
		private void buttonSelectFile_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog dlg = new OpenFileDialog())
			{
				dlg.CheckFileExists = true;
				// The dialog starts in the folder of the current path only when that file exists.
				if (textBoxFile.Text.Length > 0 && File.Exists(textBoxFile.Text))
				{
					dlg.InitialDirectory = Path.GetDirectoryName(textBoxFile.Text);
				}
				if (dlg.ShowDialog(this) == DialogResult.OK)
				{
					textBoxFile.Text = dlg.FileName;
				}
			}
		}

		private void buttonSend_Click(object sender, EventArgs e)
		{
			string file = textBoxFile.Text.Trim();
			// An empty path opens the file dialog first; if the user still picks nothing, no
			// transfer starts.
			if (file.Length == 0)
			{
				buttonSelectFile_Click(sender, e);
				file = textBoxFile.Text.Trim();
				if (file.Length == 0)
					return;
			}
			// The inputs stay disabled until the finished status enables them again, so a form
			// runs one transfer at a time.
			buttonSend.Enabled = false;
			buttonSelectFile.Enabled = false;
			textBoxFile.Enabled = false;
			progressBar.Value = 0;
			labelPercent.Text = "0%";
			this.fileSender = new Sender(this, file, user);
			ThreadUtil.StartThread("ChatSendFileForm.Send", new System.Threading.ThreadStart(this.fileSender.Run));
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			Close();
		}

		protected override void OnClosed(EventArgs e)
		{
			if (fileSender != null)
			{
				fileSender.DoCancel();
				fileSender = null;
			}
			base.OnClosed(e);
		}
		#endregion

		#region InitializeComponent
		private void InitializeComponent()
		{
			this.label1 = new Label();
			this.labelRecipient = new Label();
			this.label2 = new Label();
			this.textBoxFile = new TextBox();
			this.buttonSelectFile = new Button();
			this.label3 = new Label();
			this.labelStatus = new Label();
			this.progressBar = new ProgressBar();
			this.labelPercent = new Label();
			this.buttonSend = new Button();
			this.buttonCancel = new Button();
			this.SuspendLayout();
			// label1
			this.label1.Location = new Point(12, 14);
			this.label1.Name = "label1";
			this.label1.Size = new Size(80, 16);
			this.label1.Text = "Recipient:";
			// labelRecipient
			this.labelRecipient.Font = new Font(this.Font, FontStyle.Bold);
			this.labelRecipient.Location = new Point(100, 14);
			this.labelRecipient.Name = "labelRecipient";
			this.labelRecipient.Size = new Size(330, 16);
			// label2
			this.label2.Location = new Point(12, 43);
			this.label2.Name = "label2";
			this.label2.Size = new Size(80, 16);
			this.label2.Text = "File:";
			// textBoxFile
			this.textBoxFile.Location = new Point(100, 40);
			this.textBoxFile.Name = "textBoxFile";
			this.textBoxFile.Size = new Size(245, 20);
			this.textBoxFile.TabIndex = 0;
			// buttonSelectFile
			this.buttonSelectFile.Location = new Point(355, 38);
			this.buttonSelectFile.Name = "buttonSelectFile";
			this.buttonSelectFile.Size = new Size(75, 23);
			this.buttonSelectFile.TabIndex = 1;
			this.buttonSelectFile.Text = "Select...";
			this.buttonSelectFile.Click += new EventHandler(this.buttonSelectFile_Click);
			// label3
			this.label3.Location = new Point(12, 72);
			this.label3.Name = "label3";
			this.label3.Size = new Size(80, 16);
			this.label3.Text = "Status:";
			// labelStatus
			this.labelStatus.Location = new Point(100, 72);
			this.labelStatus.Name = "labelStatus";
			this.labelStatus.Size = new Size(330, 16);
			// progressBar
			this.progressBar.Location = new Point(100, 96);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new Size(280, 16);
			// labelPercent
			this.labelPercent.Location = new Point(390, 96);
			this.labelPercent.Name = "labelPercent";
			this.labelPercent.Size = new Size(40, 16);
			// buttonSend
			this.buttonSend.Location = new Point(274, 126);
			this.buttonSend.Name = "buttonSend";
			this.buttonSend.Size = new Size(75, 23);
			this.buttonSend.TabIndex = 2;
			this.buttonSend.Text = "Send";
			this.buttonSend.Click += new EventHandler(this.buttonSend_Click);
			// buttonCancel
			this.buttonCancel.Location = new Point(355, 126);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(75, 23);
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
			// ChatSendFileForm
			this.AcceptButton = this.buttonSend;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(442, 161);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.labelRecipient);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.textBoxFile);
			this.Controls.Add(this.buttonSelectFile);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.labelStatus);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.labelPercent);
			this.Controls.Add(this.buttonSend);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ChatSendFileForm";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
