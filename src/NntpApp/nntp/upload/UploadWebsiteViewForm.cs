/*
 * Shows one upload wishlist entry read-only and lets the user open its link or delete it. The
 * constructor copies the entry's link, e-mail, comment and ID into the form. Delete sends an RPC
 * carrying that ID. Only when the RPC succeeds does the form set UploadWishlistDeleted and close,
 * so the caller can read the flag afterwards to see whether the entry is gone.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using NntpApp.nntp.server;
using NntpApp.util;

namespace NntpApp.nntp.upload
{
    public class UploadWebsiteViewForm : Form
    {
        private System.ComponentModel.IContainer components = null;
        private Button buttonCancel;
        private long wishlistID;
        private TextBox textBoxGoToURL;
        private TextBox textBoxEmail;
        private TextBox textBoxComment;
        private Label labelGoToURL;
        private Label labelEmail;
        private Label labelComment;
        private Button buttonGoToWebsite;
        private string goToURL;
        private Button buttonDelete;

        public bool UploadWishlistDeleted = false;

        public UploadWebsiteViewForm(UploadWishlist w)
        {
            InitializeComponent();
            WinUtil.InitColors(this);
            Icon = ZalraDor.forms.ZalraDorForm.Instance.Icon;

            textBoxGoToURL.Text = w.Link;
            textBoxEmail.Text = w.EMail;
            textBoxComment.Text = w.Comment;
            wishlistID = w.ID;
            // Kept apart from the read-only text box, so Go always uses the link the form was
            // opened with.
            goToURL = w.Link;
        }

        private void buttonGoToWebsite_Click(Object sender, EventArgs e)
        {
            // A link that fails validation is ignored without any message.
            if (!UploadUtil.IsValidUploadLink(goToURL, false))
                return;

            WinUtil.OpenURL(goToURL);
        }

        private void buttonDelete_Click(Object sender, EventArgs e)
        {
            // The busy state is cleared again in finished, whether or not the RPC succeeded.
            WinUtil.SetBusy(this, true);
            RpcClientUtil.Call("DeleteUploadWishlist", RpcClient.ServerType.DEFAULT, 1, 100,
                Remove, finished);
        }

        private void Remove(RpcClient client)
        {
            List<long> ids = new List<long>();
            // The delete call takes a list, but this form only ever sends its own single ID.
            ids.Add(wishlistID);
            UploadWishlistRpc.DeleteUploadWishlist(client, ids);
        }

        private void finished(bool success)
        {
            WinUtil.SetBusy(this, false);
            // On failure the form stays open and the flag stays false.
            if (success)
                ThreadUtilWindows.RunInMainThreadWait(this, new ThreadStart(CloseDeleted));
        }

        private void CloseDeleted()
        {
            UploadWishlistDeleted = true;
            Close();
        }

        private void buttonCancel_Click(Object sender, EventArgs e)
        {
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.buttonCancel = new Button();
            this.textBoxGoToURL = new TextBox();
            this.textBoxEmail = new TextBox();
            this.textBoxComment = new TextBox();
            this.labelGoToURL = new Label();
            this.labelEmail = new Label();
            this.labelComment = new Label();
            this.buttonGoToWebsite = new Button();
            this.buttonDelete = new Button();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.buttonCancel.Location = new System.Drawing.Point(354, 184);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(75, 23);
            this.buttonCancel.TabIndex = 0;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            // 
            // textBoxGoToURL
            // 
            this.textBoxGoToURL.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                | AnchorStyles.Right)));
            this.textBoxGoToURL.Location = new System.Drawing.Point(78, 28);
            this.textBoxGoToURL.Name = "textBoxGoToURL";
            this.textBoxGoToURL.ReadOnly = true;
            this.textBoxGoToURL.Size = new System.Drawing.Size(290, 20);
            this.textBoxGoToURL.TabIndex = 1;
            // 
            // textBoxEmail
            // 
            this.textBoxEmail.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                | AnchorStyles.Right)));
            this.textBoxEmail.Location = new System.Drawing.Point(78, 61);
            this.textBoxEmail.Name = "textBoxEmail";
            this.textBoxEmail.ReadOnly = true;
            this.textBoxEmail.Size = new System.Drawing.Size(351, 20);
            this.textBoxEmail.TabIndex = 2;
            // 
            // textBoxComment
            // 
            this.textBoxComment.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                | AnchorStyles.Right)));
            this.textBoxComment.Location = new System.Drawing.Point(78, 94);
            this.textBoxComment.Multiline = true;
            this.textBoxComment.Name = "textBoxComment";
            this.textBoxComment.ReadOnly = true;
            this.textBoxComment.Size = new System.Drawing.Size(351, 70);
            this.textBoxComment.TabIndex = 3;
            // 
            // labelGoToURL
            // 
            this.labelGoToURL.AutoSize = true;
            this.labelGoToURL.Location = new System.Drawing.Point(16, 31);
            this.labelGoToURL.Name = "labelGoToURL";
            this.labelGoToURL.Size = new System.Drawing.Size(30, 13);
            this.labelGoToURL.TabIndex = 6;
            this.labelGoToURL.Text = "URL:";
            // 
            // labelEmail
            // 
            this.labelEmail.AutoSize = true;
            this.labelEmail.Location = new System.Drawing.Point(16, 64);
            this.labelEmail.Name = "labelEmail";
            this.labelEmail.Size = new System.Drawing.Size(39, 13);
            this.labelEmail.TabIndex = 7;
            this.labelEmail.Text = "E-Mail:";
            // 
            // labelComment
            // 
            this.labelComment.AutoSize = true;
            this.labelComment.Location = new System.Drawing.Point(16, 97);
            this.labelComment.Name = "labelComment";
            this.labelComment.Size = new System.Drawing.Size(54, 13);
            this.labelComment.TabIndex = 8;
            this.labelComment.Text = "Comment:";
            // 
            // buttonGoToWebsite
            // 
            this.buttonGoToWebsite.Location = new System.Drawing.Point(374, 26);
            this.buttonGoToWebsite.Name = "buttonGoToWebsite";
            this.buttonGoToWebsite.Size = new System.Drawing.Size(55, 23);
            this.buttonGoToWebsite.TabIndex = 10;
            this.buttonGoToWebsite.Text = "Go";
            this.buttonGoToWebsite.UseVisualStyleBackColor = true;
            this.buttonGoToWebsite.Click += new EventHandler(this.buttonGoToWebsite_Click);
            // 
            // buttonDelete
            // 
            this.buttonDelete.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.buttonDelete.Location = new System.Drawing.Point(269, 184);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new System.Drawing.Size(75, 23);
            this.buttonDelete.TabIndex = 11;
            this.buttonDelete.Text = "Delete";
            this.buttonDelete.UseVisualStyleBackColor = true;
            this.buttonDelete.Click += new EventHandler(this.buttonDelete_Click);
            // 
            // UploadWebsiteViewForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(444, 219);
            this.Controls.Add(this.buttonDelete);
            this.Controls.Add(this.buttonGoToWebsite);
            this.Controls.Add(this.labelComment);
            this.Controls.Add(this.labelEmail);
            this.Controls.Add(this.labelGoToURL);
            this.Controls.Add(this.textBoxComment);
            this.Controls.Add(this.textBoxEmail);
            this.Controls.Add(this.textBoxGoToURL);
            this.Controls.Add(this.buttonCancel);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UploadWebsiteViewForm";
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Upload Wishlist";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
