/*
 * A fixed-size dialog that shows a thread's current title in a text box and, on OK, sends the
 * trimmed new title to the Garnefen server through an RpcClient on a worker thread. The
 * constructor takes the thread and an optional callback, fills the texts from the resources, and
 * takes the icon from the main window if one exists.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.util;

namespace NntpApp.garnefen
{
	/// <summary>
	/// Gives a thread a new title on the server. The call runs on a worker thread; once the server
	/// took it, the thread's title is changed and threadRenamed (if any) is called on the main
	/// thread.
	/// </summary>
	public class RenameThreadForm : Form
	{
		#region variables
		private static readonly XResource res = new XResource("RenameThreadForm");

		private readonly Garnefen thread;
		private readonly ThreadRenamedDlg threadRenamed;

		private Label label1;
		private TextBox textBoxName;
		private Label label2;
		private Button buttonOK;
		private Button buttonCancel;
		#endregion

		#region constructor
		public RenameThreadForm(Garnefen thread, ThreadRenamedDlg threadRenamed)
		{
			this.thread = thread;
			this.threadRenamed = threadRenamed;
			InitializeComponent();
			this.Text = res.Title;
			WinUtil.Translate(res, label1, label2);
			this.buttonOK.Text = res.OK;
			this.buttonCancel.Text = res.Cancel;
			this.textBoxName.Text = thread.Title;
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
			string title = textBoxName.Text.Trim();
			// An empty or unchanged title closes the dialog with no server call; the comparison
			// uses the trimmed text, so " Old " equals a stored title "Old".
			if (title.Length == 0 || title == thread.Title)
			{
				Close();
				return;
			}
			ThreadUtil.StartThread("RenameThread", delegate
			{
				try
				{
					using (RpcClient client = new RpcClient(RpcClient.ServerType.GarnefenServer))
					{
						client.RenameThread(thread.GarnefenID, title);
					}
					thread.Title = title;
					if (threadRenamed != null)
					{
						// RunInMainThreadWait holds the worker until the callback has finished on
						// the main thread.
						ThreadUtilWindows.RunInMainThreadWait(delegate { threadRenamed(thread, title); });
					}
				}
				catch (Exception ex)
				{
					// If the call or the connection fails, thread.Title keeps its old value and
					// the error is only logged.
					AppLog.Log(ex);
				}
			});
			Close();
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			Close();
		}
		#endregion

		#region InitializeComponent
		private void InitializeComponent()
		{
			this.label1 = new Label();
			this.textBoxName = new TextBox();
			this.label2 = new Label();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			this.SuspendLayout();
			// label1
			this.label1.AutoSize = true;
			this.label1.Location = new Point(12, 12);
			this.label1.Name = "label1";
			// textBoxName
			this.textBoxName.Location = new Point(12, 34);
			this.textBoxName.Name = "textBoxName";
			this.textBoxName.Size = new Size(456, 20);
			this.textBoxName.TabIndex = 0;
			// label2
			this.label2.Location = new Point(12, 62);
			this.label2.Name = "label2";
			this.label2.Size = new Size(456, 40);
			// buttonOK
			this.buttonOK.Location = new Point(312, 110);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new Size(75, 23);
			this.buttonOK.TabIndex = 1;
			this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
			// buttonCancel
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(393, 110);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(75, 23);
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
			// RenameThreadForm
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(480, 145);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.textBoxName);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RenameThreadForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
