using System;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.nntp.server;
using NntpApp.nntp.upload;
using NntpApp.util;

namespace ZalraDor.upload
{
	/// <summary>
	/// Suggests a website the service should accept upload links from: its address, an e-mail
	/// address for the answer and a comment go to the service's wish list.
	/// </summary>
	public class UploadSuggestionForm : Form
	{
		private static readonly XResource res = new XResource("UploadSuggestionForm");

		private Label labelLink;
		private TextBox textBoxLink;
		private Label labelEmail;
		private TextBox textBoxEmail;
		private Label labelComment;
		private TextBox textBoxComment;
		private Button buttonSend;
		private Button buttonCancel;

		public UploadSuggestionForm()
		{
			InitializeComponent();
			this.Text = res.Title;
			WinUtil.Translate(res, labelLink, labelEmail, labelComment);
			this.buttonSend.Text = res.Get("buttonSend", "Send");
			this.buttonCancel.Text = res.Cancel;
		}

		private void buttonSend_Click(object sender, EventArgs e)
		{
			string link = textBoxLink.Text.Trim();
			string email = textBoxEmail.Text.Trim();
			string comment = textBoxComment.Text.Trim();
			if (!UploadUtil.IsValidUploadLink(link, false)) {
				MessageBox.Show(this, res.Get("InvalidLink", "Please enter the address of the website (http://...)."), Text);
				return;
			}
			WinUtil.SetBusy(this, true);
			buttonSend.Enabled = false;
			RpcClientUtil.Call("UploadSuggestion", RpcClient.ServerType.Upload, 3, 500,
				delegate(RpcClient client) {
					client.Call("AddUploadWishlist", false);
					client.str.SendString(link);
					client.str.SendString(email);
					client.str.SendString(comment);
					client.CheckError();
				},
				delegate(bool success) {
					ThreadUtilWindows.RunInMainThreadWait(this, delegate {
						WinUtil.SetBusy(this, false);
						buttonSend.Enabled = true;
						if (success) {
							DialogResult = DialogResult.OK;
							Close();
						} else {
							MessageBox.Show(this, res.Get("SendFailed", "The suggestion could not be sent."), Text);
						}
					});
				});
		}

		private void InitializeComponent()
		{
			this.labelLink = new Label();
			this.textBoxLink = new TextBox();
			this.labelEmail = new Label();
			this.textBoxEmail = new TextBox();
			this.labelComment = new Label();
			this.textBoxComment = new TextBox();
			this.buttonSend = new Button();
			this.buttonCancel = new Button();
			this.SuspendLayout();
			this.labelLink.Name = "labelLink";
			this.labelLink.AutoSize = true;
			this.labelLink.Location = new Point(12, 12);
			this.textBoxLink.Name = "textBoxLink";
			this.textBoxLink.Location = new Point(12, 30);
			this.textBoxLink.Size = new Size(376, 20);
			this.labelEmail.Name = "labelEmail";
			this.labelEmail.AutoSize = true;
			this.labelEmail.Location = new Point(12, 58);
			this.textBoxEmail.Name = "textBoxEmail";
			this.textBoxEmail.Location = new Point(12, 76);
			this.textBoxEmail.Size = new Size(376, 20);
			this.labelComment.Name = "labelComment";
			this.labelComment.AutoSize = true;
			this.labelComment.Location = new Point(12, 104);
			this.textBoxComment.Name = "textBoxComment";
			this.textBoxComment.Multiline = true;
			this.textBoxComment.ScrollBars = ScrollBars.Vertical;
			this.textBoxComment.Location = new Point(12, 122);
			this.textBoxComment.Size = new Size(376, 90);
			this.buttonSend.Name = "buttonSend";
			this.buttonSend.Location = new Point(232, 224);
			this.buttonSend.Size = new Size(75, 23);
			this.buttonSend.Click += new EventHandler(this.buttonSend_Click);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(313, 224);
			this.buttonCancel.Size = new Size(75, 23);
			this.AcceptButton = this.buttonSend;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(400, 259);
			this.Controls.AddRange(new Control[] { labelLink, textBoxLink, labelEmail, textBoxEmail, labelComment, textBoxComment, buttonSend, buttonCancel });
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UploadSuggestionForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
