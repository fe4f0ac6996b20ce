/*
 * Shows a file a chat user offers and drives the ChatFileReceiver the form is given. OK picks a
 * destination with a save dialog and calls SetAccept. Status updates from the receiver reach
 * ShowStatus on the UI thread and move the bar and the labels. The finished flag decides what
 * closing means: before a final status it calls DoCancel, after it the form only closes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using NntpApp.util;

namespace NntpApp.nntp.chat
{
	/// <summary>
	/// The window of a file offered in the chat: who sends it, its name, type and size. OK asks
	/// where to save it and starts receiving, Cancel declines or stops it, Open opens the file
	/// once it is complete.
	/// </summary>
	public class ChatReceiveFileForm : Form
	{
		#region variables
		private static readonly XResource res = new XResource("ChatReceiveFileForm");

		private readonly ChatFileReceiver receiver;
		private readonly ChatFileReceiver.FileInfo info;
		/// <summary>
		/// Null until the user chooses a destination in the save dialog; Open depends on it.
		/// </summary>
		private string dstFile;
		private bool finished;

		private Label label1;
		private Label label2;
		private Label labelUser;
		private Label label3;
		private Label labelFilename;
		private Label label9;
		private Label labelType;
		private Label label4;
		private Label labelSize;
		private Label label8;
		private Label labelStatus;
		private ProgressBar progressBar;
		private Label labelPercent;
		private Button buttonOpen;
		private Button buttonOK;
		private Button buttonCancel;
		#endregion

		#region constructor
		public ChatReceiveFileForm(ChatFileReceiver receiver, ChatFileReceiver.FileInfo info)
		{
			this.receiver = receiver;
			this.info = info;
			InitializeComponent();
			this.Text = res.Title;
			WinUtil.Translate(res, label1, label2, label3, label9, label4, label8, buttonOpen);
			this.buttonOK.Text = res.OK;
			this.buttonCancel.Text = res.Cancel;
			this.labelUser.Text = info.SrcUser;
			this.labelFilename.Text = info.Filename;
			this.labelType.Text = FileNameUtil.GetExtension(info.Filename);
			this.labelSize.Text = NntpUtil.FormatSize(info.Filesize);
			this.labelStatus.Text = res.GetString("Waiting");
			this.labelPercent.Text = "0%";
			this.buttonOpen.Enabled = false;
			if (WinUtil.MainWindow != null)
			{
				this.Icon = WinUtil.MainWindow.GetIcon();
			}
			WinUtil.InitColors(this);
		}
		#endregion

		#region status
		public void ShowStatus(ChatFileReceiver.Status status)
		{
			// A status without text keeps the previous message, while the colour and progress are
			// still updated.
			if (status.Message != null && status.Message.Length > 0)
			{
				labelStatus.Text = status.Message;
			}
			labelStatus.ForeColor = status.Error ? Color.Red : SystemColors.ControlText;
			// Clamped because the bar takes only 0 to 100; the label shows the raw value, so 105
			// gives a full bar and "105%".
			progressBar.Value = Math.Max(0, Math.Min(100, status.Percent));
			labelPercent.Text = status.Percent + "%";
			if (status.Finished)
			{
				finished = true;
				buttonOK.Enabled = false;
				buttonCancel.Text = res.GetString("Close");
				// Open is enabled only after an error-free finish, with a chosen destination that
				// exists on disk.
				buttonOpen.Enabled = !status.Error && dstFile != null && File.Exists(dstFile);
			}
		}
		#endregion

		#region events
		private void buttonOK_Click(object sender, EventArgs e)
		{
			using (SaveFileDialog dlg = new SaveFileDialog())
			{
				string name = FileNameUtil.GetFilenameWithoutFolder(info.Filename);
				dlg.FileName = name;
				string folder = AppConfig.Instance.GetDownloadFolder();
				if (StringUtil.IsNotEmpty(folder) && Directory.Exists(folder))
				{
					dlg.InitialDirectory = folder;
				}
				// Cancelling the dialog leaves the offer pending and OK enabled, so the user can
				// try again.
				if (dlg.ShowDialog(this) != DialogResult.OK)
					return;
				dstFile = dlg.FileName;
			}
			buttonOK.Enabled = false;
			// dstFile is set before SetAccept, so ShowStatus can check it when the final status
			// arrives.
			receiver.SetAccept(dstFile);
		}

		private void buttonOpen_Click(object sender, EventArgs e)
		{
			WinUtil.OpenFile(dstFile);
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			Close();
		}

		protected override void OnClosed(EventArgs e)
		{
			if (!finished)
			{
				// Closing before the final status declines the offer or stops a running transfer.
				receiver.DoCancel();
			}
			base.OnClosed(e);
		}
		#endregion

		#region InitializeComponent
		/// <summary>
		/// Caption and Value build label pairs. Captions sit at x 12 and values at x 108, with an
		/// ellipsis for long text. InitializeComponent places the rows 22 pixels apart.
		/// </summary>
		private static Label Caption(string name, int y)
		{
			Label l = new Label();
			l.Location = new Point(12, y);
			l.Name = name;
			l.Size = new Size(90, 16);
			return l;
		}

		private static Label Value(string name, int y)
		{
			Label l = new Label();
			l.AutoEllipsis = true;
			l.Location = new Point(108, y);
			l.Name = name;
			l.Size = new Size(300, 16);
			return l;
		}

		private void InitializeComponent()
		{
			this.label1 = new Label();
			this.label2 = Caption("label2", 40);
			this.labelUser = Value("labelUser", 40);
			this.label3 = Caption("label3", 62);
			this.labelFilename = Value("labelFilename", 62);
			this.label9 = Caption("label9", 84);
			this.labelType = Value("labelType", 84);
			this.label4 = Caption("label4", 106);
			this.labelSize = Value("labelSize", 106);
			this.label8 = Caption("label8", 128);
			this.labelStatus = Value("labelStatus", 128);
			this.progressBar = new ProgressBar();
			this.labelPercent = new Label();
			this.buttonOpen = new Button();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			this.SuspendLayout();
			// label1
			this.label1.Location = new Point(12, 12);
			this.label1.Name = "label1";
			this.label1.Size = new Size(396, 18);
			this.labelUser.Font = new Font(this.Font, FontStyle.Bold);
			// progressBar
			this.progressBar.Location = new Point(108, 152);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new Size(250, 16);
			// labelPercent
			this.labelPercent.Location = new Point(366, 152);
			this.labelPercent.Name = "labelPercent";
			this.labelPercent.Size = new Size(42, 16);
			// buttonOpen
			this.buttonOpen.Location = new Point(150, 184);
			this.buttonOpen.Name = "buttonOpen";
			this.buttonOpen.Size = new Size(75, 23);
			this.buttonOpen.TabIndex = 2;
			this.buttonOpen.Click += new EventHandler(this.buttonOpen_Click);
			// buttonOK
			this.buttonOK.Location = new Point(252, 184);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new Size(75, 23);
			this.buttonOK.TabIndex = 0;
			this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
			// buttonCancel
			this.buttonCancel.Location = new Point(333, 184);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(75, 23);
			this.buttonCancel.TabIndex = 1;
			this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
			// ChatReceiveFileForm
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(420, 219);
			this.Controls.AddRange(new Control[] {
				this.label1, this.label2, this.labelUser, this.label3, this.labelFilename,
				this.label9, this.labelType, this.label4, this.labelSize, this.label8,
				this.labelStatus, this.progressBar, this.labelPercent,
				this.buttonOpen, this.buttonOK, this.buttonCancel });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "ChatReceiveFileForm";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.ResumeLayout(false);
		}
		#endregion
	}
}
