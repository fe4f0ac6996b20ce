/*
 * Lets the user name a poster and ask the admin server over RPC to delete that poster. When built
 * with an article, a worker thread fetches that article's header over NNTP, finds the x-uploader
 * line and fills the text box on the main thread. The Delete button is enabled only while the box
 * has text. Delete sends the name, reports a non-null reply to the shared delete status, raises a
 * status-changed event and closes. The FormClosed handler disposes the form, so an instance can't
 * be shown again after it closes.
 */
using NntpApp.forms;
using NntpApp.nntp;
using NntpApp.util;

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace NntpApp.nntp.server {
	public class DeleteUploaderForm : Form {
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button m_deleteButton;
		private System.Windows.Forms.Button m_cancelButton;
		/// <summary>
		/// Holds the poster name sent to the server, either filled from the article header or typed
		/// by hand.
		/// </summary>
		private System.Windows.Forms.TextBox m_uploaderTextBox;

		/// <summary>
		/// A null article opens an empty box for typing the poster by hand; otherwise the header is
		/// read on a worker thread so the dialog shows at once.
		/// </summary>
		public DeleteUploaderForm(Article article) {
			XResource Resource;
			InitializeComponent();
			WinUtil.InitColors(this);
			Icon = ZalraDor.forms.ZalraDorForm.Instance.Icon;
			Resource = new XResource("server.forms.DeleteUploaderForm");
			Text = Resource["Title"];
			m_deleteButton.Text = Resource.Delete;
			m_cancelButton.Text = Resource.Cancel;
			if (article != null) {
				// The thread starts after InitializeComponent, so the text box already exists when
				// FromHeader writes to it.
				ThreadUtil.StartThread(
					"AdminServerEntry.DeleteUploaderForm.FromHeader",
					delegate {
						FromHeader(article);
					}
				);
			}
		}

		/// <summary>
		/// Runs after every close, by Delete or Cancel alike, and disposes the form.
		/// </summary>
		private void OnCancel(object sender, FormClosedEventArgs ea) {
			Dispose();
		}

		private void OnClose(object sender, EventArgs ea) {
			Close();
		}

		private void OnDelete(object sender, EventArgs ea) {
			try {
				// The box's text is sent as it stands, untrimmed.
				string pool = m_uploaderTextBox.Text;
				string error;
				using (RpcClient client = new RpcClient(RpcClient.ServerType.Admin)) {
					// The server's reply is passed to the status only when it is not null; a null
					// reply skips the status update.
					error = client.DeleteUploader(pool);
				}
				// Errors while updating the status are logged and swallowed, so the form still
				// closes once the server call has returned.
				try {
					if (error != null) {
						AdminDeleteFileStatus.Instance.SetUploaderDeleted(error);
						AppEvents.FireStatusChanged();
					}
				}
				catch (Exception e2) {
					AppLog.Log(e2);
				}
				Close();
			}
			catch (Exception e1) {
				AppLog.Log(e1);
				MessageBox.Show(this, e1.Message);
			}
		}

		private void OnUploaderTextChanged(object sender, EventArgs ea) {
			// Fires on typing and on the header fill alike, so a name filled from the header also
			// enables Delete.
			m_deleteButton.Enabled = StringUtil.IsNotEmpty(m_uploaderTextBox.Text);
		}

		/// <summary>
		/// Runs off the UI thread; the text box is only touched through the main thread.
		/// </summary>
		private void FromHeader(Article a) {
			try {
				WinUtil.SetBusy(this, true);
				NntpClient client = new NntpClient(NntpClient.Priority.User);
				string hdr = client.GetArticleHeader(a.Newsgroup, a.MessageID, a.IsUploadFile);
				if (hdr != null) {
					foreach (string line in StringUtil.SplitLines(hdr)) {
						// Header names are matched case-insensitively; only the first matching
						// line is used.
						if (line.ToLower().StartsWith("x-uploader:")) {
							// Lowercasing is only for the test; the name is cut from the original
							// line, so its case is kept, e.g. "X-Uploader:  Someone " gives
							// "Someone".
							string uploader = line.Substring("x-uploader:".Length).Trim();
							// Blocks until the main thread has applied the text, then the loop
							// stops at the first match.
							ThreadUtilWindows.RunInMainThreadWait(this, delegate {
								m_uploaderTextBox.Text = uploader;
								m_uploaderTextBox.Focus();
								// Puts the caret after the filled-in name.
								m_uploaderTextBox.Select(m_uploaderTextBox.Text.Length, 0);
							});
							break;
						}
					}
				}
			}
			catch (Exception e1) {
				AppLog.Log(e1);
			}
			finally {
				// Clears the busy state even when the fetch throws, since errors here are only
				// logged.
				WinUtil.SetBusy(this, false);
			}
		}

		private void OnActivated(object sender, EventArgs ea) {
			// Focus returns to the text box each time the window is activated.
			m_uploaderTextBox.Focus();
		}

		private void OnLoad(object sender, EventArgs ea) {
			using (Graphics g = CreateGraphics()) {
				WinUtil.FixButtons(g, new Button [] {
					m_deleteButton,
					m_cancelButton,
				});
			}
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.m_deleteButton = new System.Windows.Forms.Button();
			this.m_cancelButton = new System.Windows.Forms.Button();
			this.m_uploaderTextBox = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// m_deleteButton
			// 
			this.m_deleteButton.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.m_deleteButton.Enabled = false;
			this.m_deleteButton.Location = new System.Drawing.Point(124, 69);
			this.m_deleteButton.Name = "m_deleteButton";
			this.m_deleteButton.Size = new System.Drawing.Size(75, 23);
			this.m_deleteButton.TabIndex = 0;
			this.m_deleteButton.Text = "&Delete";
			this.m_deleteButton.UseVisualStyleBackColor = true;
			this.m_deleteButton.Click += new System.EventHandler(this.OnDelete);
			// 
			// m_cancelButton
			// 
			this.m_cancelButton.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_cancelButton.Location = new System.Drawing.Point(205, 69);
			this.m_cancelButton.Name = "m_cancelButton";
			this.m_cancelButton.Size = new System.Drawing.Size(75, 23);
			this.m_cancelButton.TabIndex = 1;
			this.m_cancelButton.Text = "Cancel";
			this.m_cancelButton.UseVisualStyleBackColor = true;
			this.m_cancelButton.Click += new System.EventHandler(this.OnClose);
			// 
			// m_uploaderTextBox
			// 
			this.m_uploaderTextBox.Anchor = (System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.m_uploaderTextBox.Location = new System.Drawing.Point(12, 26);
			this.m_uploaderTextBox.Name = "m_uploaderTextBox";
			this.m_uploaderTextBox.Size = new System.Drawing.Size(268, 20);
			this.m_uploaderTextBox.TabIndex = 2;
			this.m_uploaderTextBox.TextChanged += new System.EventHandler(this.OnUploaderTextChanged);
			// 
			// DeleteUploaderForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.m_cancelButton;
			this.ClientSize = new System.Drawing.Size(292, 104);
			this.Controls.Add(this.m_uploaderTextBox);
			this.Controls.Add(this.m_cancelButton);
			this.Controls.Add(this.m_deleteButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DeleteUploaderForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Delete a Whole Poster";
			this.Load += new System.EventHandler(this.OnLoad);
			this.Activated += new System.EventHandler(this.OnActivated);
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OnCancel);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
