/*
 * A wizard page that edits the comment/description text of an Upload, plus a signature flag and an
 * author name. Init copies the Upload's values into the controls. For an existing upload that has
 * a comment, it fetches the stored text on a background thread through an RPC call, and the text
 * box stays read-only until that finishes. The change handlers write edits back into the Upload
 * held in the upload field. Signature and author controls are shown only when
 * Program.IsFreezoneAdmin is true, and the Load handler adjusts the layout to match.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.nntp.server;
using NntpApp.util;
using NntpApp.bytes;

namespace NntpApp.nntp.upload
{
    public class NewUploadPanel3 : NewUploadPanel
    {
        private Upload upload;
        private IContainer components;
        private TextBox wxTextBox;
        private Label wxLabel;
        private CheckBox wxCheckBoxSignature;
        private Label wxLabelAuthor;
        private TextBox wxTextBoxAuthor;

        public NewUploadPanel3()
        {
            //
            // The InitializeComponent() call is required for Windows Forms designer support.
            //
            components = null;
            upload = null;
            InitializeComponent();

            // texts
            this.wxLabel.Text = resources[723]; // "Comment/Description" 
            this.wxCheckBoxSignature.Text = resources[2150]; // "Add signature to end of comment/description" 

            // freezone admin
            if (NntpApp.Program.IsFreezoneAdmin)
            {
                this.wxCheckBoxSignature.Visible = true;
                this.wxCheckBoxSignature.Checked = true;
                this.wxLabelAuthor.Visible = true;
                this.wxTextBoxAuthor.Visible = true;
                this.wxLabelAuthor.Text = resources[2247] + " ";
            }
        }

        public override void Init(Upload upload)
        {
            this.wxCheckBoxSignature.Checked = upload.AddSignature;
            this.wxTextBoxAuthor.Text = upload.Author;

            if (StringUtil.IsNotEmpty(upload.Comment))
                this.wxTextBox.Text = upload.Comment;

            // Only uploads with a positive ID that already have a comment get their text from the
            // server. The box is read-only meanwhile, so typing cannot be overwritten by the
            // loaded text.
            if (upload!=null && upload.ID>0 && upload.IsComment)
            {
                this.wxTextBox.ReadOnly = true;
                ThreadUtil.StartThread("comment-nfo", delegate
                {
                    LoadShared(upload.ID);
                });
            }

            // The field is assigned after the controls are filled. On the first Init the handlers
            // fired above see a null field and write nothing back.
            this.upload = upload;
        }

        private void LoadShared(long uploadID)
        {
            try
            {
                string comment = null;
                using (RpcClient rpc = new RpcClient(RpcClient.ServerType.UploadManager2))
                {
                    comment = UploadRPC.GetUploadNfo(rpc, uploadID);
                }

                // A null reply leaves the current text in place. Select(0, 0) puts the caret at
                // the start of the loaded text.
                if (comment!=null)
                    ThreadUtilWindows.RunInMainThreadWait(this, delegate { wxTextBox.Text = comment; wxTextBox.Select(0, 0); });
            }
            catch (Exception x)
            {
                AppLog.Log(x);
            }
            finally
            {
                // This runs in finally, so the box becomes editable again even when the RPC call
                // throws.
                ThreadUtilWindows.RunInMainThreadWait(this, delegate { wxTextBox.ReadOnly = false; });
            }
        }

        public override void CheckNextButtonEnabled()
        {
            // The comment is optional, so Next is always enabled.
            Parent.SetNextButtonEnabled(true);
        }

        public override void PanelActivated()
        {
            wxTextBox.Focus();
        }

        private void wxLabel_Click(object sender, EventArgs e)
        {
            wxTextBox.Focus();
        }

        private void wxTextBox_TextChanged(object sender, EventArgs e)
        {
            if (upload!=null)
            {
                // The text is trimmed and IsComment follows it. For example, "  " stores an empty
                // comment and sets IsComment to false.
                upload.Comment = wxTextBox.Text.Trim();
                upload.IsComment = StringUtil.IsNotEmpty(upload.Comment);
            }
        }

        private void wxCheckBoxSignature_CheckedChanged(object sender, EventArgs e)
        {
            if (upload!=null)
                upload.AddSignature = wxCheckBoxSignature.Checked;
        }

        private void NewUploadPanel3_Load(object sender, EventArgs e)
        {
            if (NntpApp.Program.IsFreezoneAdmin)
            {
                using (Graphics graphics = CreateGraphics())
                    NntpApp.util.WinUtil.FixLayout(graphics, wxLabelAuthor, wxTextBoxAuthor, 30, wxCheckBoxSignature);
            }
            else
            {
                // reposition
                NntpApp.util.WinUtil.SetBottom(wxTextBox, wxTextBoxAuthor.Bottom-20);
            }
        }

        private void wxTextBoxAuthor_TextChanged(object sender, EventArgs e)
        {
            if (upload!=null)
                upload.Author = wxTextBoxAuthor.Text;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.wxTextBox = new TextBox();
            this.wxLabel = new Label();
            this.wxCheckBoxSignature = new CheckBox();
            this.wxLabelAuthor = new Label();
            this.wxTextBoxAuthor = new TextBox();
            this.SuspendLayout();
            // 
            // wxTextBox
            // 
            this.wxTextBox.AcceptsReturn = true;
            this.wxTextBox.AcceptsTab = true;
            this.wxTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.wxTextBox.Location = new Point(13, 41);
            this.wxTextBox.Multiline = true;
            this.wxTextBox.Name = "wxTextBox";
            this.wxTextBox.ScrollBars = ScrollBars.Both;
            this.wxTextBox.Size = new Size(419, 286);
            this.wxTextBox.TabIndex = 1;
            this.wxTextBox.TextChanged += new EventHandler(this.wxTextBox_TextChanged);
            // 
            // wxLabel
            // 
            this.wxLabel.AutoSize = true;
            this.wxLabel.Location = new Point(10, 18);
            this.wxLabel.Name = "wxLabel";
            this.wxLabel.Size = new Size(100, 13);
            this.wxLabel.TabIndex = 2;
            this.wxLabel.Text = "Comment/Description";
            this.wxLabel.Click += new EventHandler(this.wxLabel_Click);
            // 
            // wxCheckBoxSignature
            // 
            this.wxCheckBoxSignature.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.wxCheckBoxSignature.AutoSize = true;
            this.wxCheckBoxSignature.FlatStyle = FlatStyle.System;
            this.wxCheckBoxSignature.Location = new Point(283, 336);
            this.wxCheckBoxSignature.Name = "wxCheckBoxSignature";
            this.wxCheckBoxSignature.Size = new Size(149, 18);
            this.wxCheckBoxSignature.TabIndex = 3;
            this.wxCheckBoxSignature.Text = "Add signature to end of comment/description";
            this.wxCheckBoxSignature.UseVisualStyleBackColor = true;
            this.wxCheckBoxSignature.Visible = false;
            this.wxCheckBoxSignature.CheckedChanged += new EventHandler(this.wxCheckBoxSignature_CheckedChanged);
            // 
            // wxLabelAuthor
            // 
            this.wxLabelAuthor.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.wxLabelAuthor.AutoSize = true;
            this.wxLabelAuthor.Location = new Point(10, 336);
            this.wxLabelAuthor.Name = "wxLabelAuthor";
            this.wxLabelAuthor.Size = new Size(41, 13);
            this.wxLabelAuthor.TabIndex = 4;
            this.wxLabelAuthor.Text = "Author";
            this.wxLabelAuthor.Visible = false;
            // 
            // wxTextBoxAuthor
            // 
            this.wxTextBoxAuthor.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.wxTextBoxAuthor.Location = new Point(57, 333);
            this.wxTextBoxAuthor.Name = "wxTextBoxAuthor";
            this.wxTextBoxAuthor.Size = new Size(179, 20);
            this.wxTextBoxAuthor.TabIndex = 5;
            this.wxTextBoxAuthor.Visible = false;
            this.wxTextBoxAuthor.TextChanged += new EventHandler(this.wxTextBoxAuthor_TextChanged);
            // 
            // NewUploadPanel3
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.wxTextBoxAuthor);
            this.Controls.Add(this.wxLabelAuthor);
            this.Controls.Add(this.wxCheckBoxSignature);
            this.Controls.Add(this.wxLabel);
            this.Controls.Add(this.wxTextBox);
            this.Name = "NewUploadPanel3";
            this.Size = new Size(446, 387);
            this.Load += new EventHandler(this.NewUploadPanel3_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
