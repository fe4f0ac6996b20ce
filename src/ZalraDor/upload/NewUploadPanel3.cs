/*
 * Provides a wizard page where the user edits an upload's comment text and, for admins only, an
 * author name and a signature checkbox. Init copies values from the Upload into the controls. For
 * an existing upload that already has a comment, Init also fetches the stored text from the upload
 * server on a worker thread. The change handlers write control values back into the Upload. They
 * do so only once Init has stored it in mUpload.
 */
#region Using Directives

using System;
using System.Drawing;
using System.Windows.Forms;

using ZalraDor.upload;

using NntpApp;
using NntpApp.util;
using NntpApp.nntp;
using NntpApp.nntp.upload;
using NntpApp.nntp.server;

#endregion

namespace ZalraDor.upload
{
	public class NewUploadPanel3 : NewUploadPanel
	{
		/// <summary>
		/// Null until the end of Init, so the change events raised while Init fills the controls
		/// are ignored by the handlers.
		/// </summary>
		private Upload mUpload;
		
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.TextBox mtxtComment;
		private System.Windows.Forms.Label mtxtNfoTipp;
		private System.Windows.Forms.CheckBox mcbAddSignature;
		private System.Windows.Forms.Label mlblAuthor;
		private System.Windows.Forms.TextBox mtxtAuthor;
		
		public NewUploadPanel3() 
		{
			InitializeComponent();
			
			mUpload = null;
			
			this.mtxtNfoTipp.Text = NewUploadPanel.resources["NewUploadPanel3.NfoTipp"];
			this.mcbAddSignature.Text = NewUploadPanel.resources["NewUploadPanel3.AddSignature"];
			
			// These controls start hidden in the designer, and only admins see them; Init later
			// replaces the default tick with upload.AddSignature.
			if (Program.IsFreezoneAdmin)
			{
				this.mcbAddSignature.Visible = true;
				this.mcbAddSignature.Checked = true;
				this.mlblAuthor.Visible = true;
				this.mtxtAuthor.Visible = true;
				this.mlblAuthor.Text = String.Concat(NewUploadPanel.resources["NewUploadPanel3.lblAuthor"], ":");
			}

		}
		
		#region public method Init
		
		public override void Init(Upload upload)
		{
			this.mcbAddSignature.Checked = upload.AddSignature;
			this.mtxtAuthor.Text = upload.Author;
			
			if (StringUtil.IsNotEmpty(upload.Comment))
			{
				this.mtxtComment.Text = upload.Comment;
			}
			
			// Only an existing upload (ID > 0) already flagged as commented fetches its stored
			// text; the box stays read-only until GetUploadNfo finishes, so typing is not
			// overwritten by the fetched text.
			if (upload != null && upload.ID > 0 && upload.IsComment)
			{
				mtxtComment.ReadOnly = true;
				
				ThreadUtil.StartThread("NewUploadPanel3.Ctor", delegate() 
				{
					this.GetUploadNfo(upload.ID);
				});
			}
			
			mUpload = upload;
		}
		
		/// <summary>
		/// Runs on a worker thread and applies the fetched text on the UI thread; a null result
		/// keeps the current text, errors are only logged, and the finally block re-enables editing
		/// in every case.
		/// </summary>
		private void GetUploadNfo(long uploadId)
		{
			try
			{
				String comment;
				
				using (RpcClient rpcClient = new RpcClient(RpcClient.ServerType.UploadServer))
				{
					comment = UploadRPC.GetUploadNfo(rpcClient, uploadId);
				}
				
				if (comment != null)
				{
					ThreadUtilWindows.RunInMainThreadWait(this, delegate()
					{
						// Setting Text raises txtComment_TextChanged, which copies the fetched
						// text into the upload.
						mtxtComment.Text = comment;
						// Places the caret at the start with nothing selected.
						mtxtComment.Select(0, 0);
					});
				}
			}
			catch (Exception ex)
			{
				AppLog.Log(ex);
			}
			finally
			{
				ThreadUtilWindows.RunInMainThreadWait(this, delegate()
				{
					mtxtComment.ReadOnly = false;
				});
			}
		}
		
		#endregion public method Init
		
		#region public override method CheckNextButtonEnabled
		
		public override void CheckNextButtonEnabled()
		{
			// The comment is optional, so this page never blocks the Next button.
			Parent.SetNextButtonEnabled(true);
		}
		
		#endregion public override method CheckNextButtonEnabled

		#region public override void PanelActivated()
		
		public override void PanelActivated()
		{
			mtxtComment.Focus();
		}
		
		#endregion public override void PanelActivated()
		
		#region Methods
		
		void NewUploadPanel3_Load(object sender, System.EventArgs e)
		{
			if (Program.IsFreezoneAdmin)
			{
				using (Graphics g = this.CreateGraphics())
				{
					WinUtil.FixLayout(g, mlblAuthor, mtxtAuthor, 30, mcbAddSignature);
				}
			}
			else
			{
				// Non-admins get the space of the hidden author row; with mtxtAuthor at y 333 and
				// height 20, Bottom is 353, so the comment box's bottom moves from 327 to 333.
				WinUtil.SetBottom(mtxtComment, mtxtAuthor.Bottom - 20);
			}
		}
		
		#region Methods
		
		#region private void lblComment_Click(object sender, System.EventArgs e)
		
		private void lblComment_Click(object sender, System.EventArgs e)
		{
			mtxtComment.Focus();
		}
		
		#endregion private void lblComment_Click(object sender, System.EventArgs e)
		
		#region private void txtComment_TextChanged(object sender, System.EventArgs e)

		private void txtComment_TextChanged(object sender, System.EventArgs e)
		{
			if (mUpload != null)
			{
				// The text is trimmed, so whitespace-only input leaves IsComment false.
				mUpload.Comment = mtxtComment.Text.Trim();
				mUpload.IsComment = StringUtil.IsNotEmpty(mUpload.Comment);
			}
		}

		#endregion private void txtComment_TextChanged(object sender, System.EventArgs e)
		
		#region private void checkBoxAddSignature_CheckedChanged(object sender, System.EventArgs e)
		
		private void checkBoxAddSignature_CheckedChanged(object sender, System.EventArgs e)
		{
			if (mUpload != null)
			{
				mUpload.AddSignature = mcbAddSignature.Checked;
			}
		}
		
		#endregion private void checkBoxAddSignature_CheckedChanged(object sender, System.EventArgs e)
		
		#region private void txtAuthor_TextChanged(object sender, System.EventArgs e)
		
		private void txtAuthor_TextChanged(object sender, System.EventArgs e)
		{
			if (mUpload != null)
			{
				// Unlike the comment, the author is stored untrimmed.
				mUpload.Author = mtxtAuthor.Text;
			}
		}
		
		#endregion private void txtAuthor_TextChanged(object sender, System.EventArgs e)
		
		#endregion Methods
		
		#region Disposer

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		#endregion Disposer

		#endregion Methods

		#region Component Designer generated code
		
		void InitializeComponent() 
		{
			this.mtxtComment = new System.Windows.Forms.TextBox();
			this.mtxtNfoTipp = new System.Windows.Forms.Label();
			this.mcbAddSignature = new System.Windows.Forms.CheckBox();
			this.mlblAuthor = new System.Windows.Forms.Label();
			this.mtxtAuthor = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// mtxtComment
			// 
			this.mtxtComment.AcceptsReturn = true;
			this.mtxtComment.AcceptsTab = true;
			this.mtxtComment.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
						| System.Windows.Forms.AnchorStyles.Left) 
						| System.Windows.Forms.AnchorStyles.Right)));
			this.mtxtComment.Location = new System.Drawing.Point(13, 41);
			this.mtxtComment.Multiline = true;
			this.mtxtComment.Name = "mtxtComment";
			this.mtxtComment.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.mtxtComment.Size = new System.Drawing.Size(419, 286);
			this.mtxtComment.TabIndex = 1;
			this.mtxtComment.TextChanged += new System.EventHandler(this.txtComment_TextChanged);
			// 
			// mtxtNfoTipp
			// 
			this.mtxtNfoTipp.AutoSize = true;
			this.mtxtNfoTipp.Location = new System.Drawing.Point(10, 18);
			this.mtxtNfoTipp.Name = "mtxtNfoTipp";
			this.mtxtNfoTipp.Size = new System.Drawing.Size(100, 13);
			this.mtxtNfoTipp.TabIndex = 2;
			this.mtxtNfoTipp.Text = "NfoTipp";
			this.mtxtNfoTipp.Click += new System.EventHandler(this.lblComment_Click);
			// 
			// mcbAddSignature
			// 
			this.mcbAddSignature.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.mcbAddSignature.AutoSize = true;
			this.mcbAddSignature.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mcbAddSignature.Location = new System.Drawing.Point(283, 336);
			this.mcbAddSignature.Name = "mcbAddSignature";
			this.mcbAddSignature.Size = new System.Drawing.Size(149, 18);
			this.mcbAddSignature.TabIndex = 3;
			this.mcbAddSignature.Text = "checkBoxAddSignature";
			this.mcbAddSignature.UseVisualStyleBackColor = true;
			this.mcbAddSignature.Visible = false;
			this.mcbAddSignature.CheckedChanged += new System.EventHandler(this.checkBoxAddSignature_CheckedChanged);
			// 
			// mlblAuthor
			// 
			this.mlblAuthor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.mlblAuthor.AutoSize = true;
			this.mlblAuthor.Location = new System.Drawing.Point(10, 336);
			this.mlblAuthor.Name = "mlblAuthor";
			this.mlblAuthor.Size = new System.Drawing.Size(41, 13);
			this.mlblAuthor.TabIndex = 4;
			this.mlblAuthor.Text = "Author";
			this.mlblAuthor.Visible = false;
			// 
			// mtxtAuthor
			// 
			this.mtxtAuthor.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.mtxtAuthor.Location = new System.Drawing.Point(57, 333);
			this.mtxtAuthor.Name = "mtxtAuthor";
			this.mtxtAuthor.Size = new System.Drawing.Size(179, 20);
			this.mtxtAuthor.TabIndex = 5;
			this.mtxtAuthor.Visible = false;
			this.mtxtAuthor.TextChanged += new System.EventHandler(this.txtAuthor_TextChanged);
			// 
			// NewUploadPanel3
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.mtxtAuthor);
			this.Controls.Add(this.mlblAuthor);
			this.Controls.Add(this.mcbAddSignature);
			this.Controls.Add(this.mtxtNfoTipp);
			this.Controls.Add(this.mtxtComment);
			this.Name = "NewUploadPanel3";
			this.Size = new System.Drawing.Size(446, 387);
			this.Load += new System.EventHandler(this.NewUploadPanel3_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		
		#endregion Component Designer generated code
	}
}
