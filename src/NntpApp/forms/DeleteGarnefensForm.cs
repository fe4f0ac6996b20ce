/*
 * Shows a modal dialog that searches, on a background thread, for the garnefens containing each of
 * the given file ids, and lets the user pick some of them to delete. The static Show method builds
 * the form and runs it modally. Load starts DoSearch, which queries the server once per file id
 * and pushes the growing result list into the panel through Invoke. Changing the selection updates
 * the status label and enables Delete. Show returns the panel's selection unless the dialog result
 * is Cancel.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Collections.Generic;
using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.Properties;
using NntpApp.util;
using NntpApp.controls;
using NntpApp.garnefen;

namespace NntpApp.forms
{
    /// <summary>
    /// Modal form for choosing garnefens that contain given files, for deletion
    /// </summary>
    public class DeleteGarnefensForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// File ids from the caller; DoSearch runs one server search per entry.
        /// </summary>
        private List<long> fileIds;
        /// <summary>
        /// Results gathered across all file ids so far; only the search thread writes to it, and
        /// the panel receives a copy.
        /// </summary>
        private List<Garnefen> garnefens;
        /// <summary>
        /// The client of the running search, held in a field so that Cancel on the UI thread can
        /// close it.
        /// </summary>
        private RpcClient client;
        /// <summary>
        /// The label's designer text, captured at Load and restored after each batch of results.
        /// </summary>
        private string statusMessage;

        private System.ComponentModel.IContainer components;
        private PlaceholderButton buttonDelete;
        private PlaceholderButton buttonCancel;
        private Label textBoxUploader;
        private ReadonlyGarnefenListPanel garnefenListPanel;

        /// <summary>
        /// Constructor
        /// </summary>
        public DeleteGarnefensForm(List<long> fileIds)
        {
            InitializeComponent();

            // Keep this list
            this.fileIds = fileIds;

            // Colors
            WinUtil.InitColors(this);


            // Icon
            this.Icon = WinUtil.MainWindow.GetIcon();

            // Text
            XResource rm = new XResource("Article Context Menu");
            this.Text = rm["miDeleteGarnefensContainingFile"];
            buttonDelete.Text = rm.Delete;
            buttonCancel.Text = rm.Cancel;

            buttonDelete.Enabled = false;

            // Event listening - funky C#
            this.garnefenListPanel.SelectionChanged += new System.EventHandler(garnefenListPanel_SelectionChanged);
        }

        private void garnefenListPanel_SelectionChanged(object sender, System.EventArgs e)
        {
            int selectedGarnefens = garnefenListPanel.GetSelectedGarnefens().Count;
            // For example, "3 garnefens selected."
            textBoxUploader.Text = string.Empty + selectedGarnefens + " garnefens selected.";
            // Delete stays disabled until at least one garnefen is selected.
            buttonDelete.Enabled = selectedGarnefens > 0;
        }

        private void DeleteUploaderForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            Dispose();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // Cancel any active request
            if (client != null)
            {
                // Closing the client is the only way the form stops a background search in
                // progress.
                client.Close();
            }
            Close();
        }

        private void buttonDelete_Click(object sender, EventArgs ea)
        {
            Close();
            // For a modal form, Close sets the result to Cancel, so reassigning OK before the
            // handler returns makes ShowDialog report OK.
            DialogResult = DialogResult.OK;
        }

        private void textBoxUploader_TextChanged(object sender, EventArgs e)
        {
        }

        private void GetUploader(Article article)
        {
        }

        private void DeleteUploaderForm_Activated(object sender, EventArgs e)
        {
        }

        #region Various

        private void HandleProgress(int progress, string message)
        {
            // Progress events are raised on the search thread, so the label update is marshalled
            // to the UI thread.
            textBoxUploader.Invoke(new System.Threading.ThreadStart(delegate { textBoxUploader.Text = "Searching... " + message; }));
        }
        #endregion

        #region Search

        private void DoSearch()
        {
            try
            {
                garnefens = new List<Garnefen>();
                // Results for earlier ids stay in the list, so with two ids the second refresh
                // shows both sets.
                foreach( long fileId in fileIds ) {
                    using (client = new RpcClient(RpcClient.ServerType.ACTIVE))
                    {
                        client.Progress += new RpcClient.ProgressEventHandler(HandleProgress);
                        garnefens.AddRange(client.SearchThreadsContainingfile(fileId));
                    }
                    // After each file id the panel is reopened with everything found so far, for
                    // example 2 and then 5 garnefens, and the progress text is replaced by the
                    // saved status.
                    garnefenListPanel.Invoke(new System.Threading.ThreadStart(delegate
                    {
                        garnefenListPanel.Open(new List<Garnefen>(garnefens));
                        textBoxUploader.Text = statusMessage;
                    }));
                }
            }
            catch (Exception e)
            {
                // A failure stops the loop for the remaining ids, and results already shown stay
                // in the panel.
                MessageBox.Show(e.ToString());
            }
        }

        #endregion

        #region Load

        private void DeleteUploaderForm_Load(object sender, EventArgs e)
        {
            buttonDelete.Enabled = false;
            // Saved before the search starts, because HandleProgress overwrites the label.
            statusMessage = textBoxUploader.Text;

            // Controls
            using (Graphics g = this.CreateGraphics())
            {
                WinUtil.FixButtons(g, new Control[] { buttonDelete, buttonCancel });
            }

            // Started from Load so that the form's handle exists before the worker calls Invoke.
            ThreadUtil.StartThread("search", DoSearch);
        }

        public static List<Garnefen> Show(List<long> fileIDs)
        {
            DeleteGarnefensForm form = new DeleteGarnefensForm(fileIDs);
            DialogResult result = form.ShowDialog();
            // Both the Cancel button and Escape give Cancel, because the button is set as the
            // form's CancelButton.
            if (result == DialogResult.Cancel)
            {
                return new List<Garnefen>();
            }
            return form.garnefenListPanel.GetSelectedGarnefens();
        }

        #endregion

        #region Designer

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
            this.buttonDelete = new PlaceholderButton();
            this.buttonCancel = new PlaceholderButton();
            this.textBoxUploader = new Label();
            this.garnefenListPanel = new ReadonlyGarnefenListPanel();
            this.SuspendLayout();
            // 
            // buttonDelete
            // 
            this.buttonDelete.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonDelete.Enabled = false;
            this.buttonDelete.Location = new Point(731, 379);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new Size(75, 23);
            this.buttonDelete.TabIndex = 0;
            this.buttonDelete.Text = "Delete";
            this.buttonDelete.UseVisualStyleBackColor = true;
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(812, 379);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 1;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // textBoxUploader
            // 
            this.textBoxUploader.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.textBoxUploader.Location = new Point(12, 26);
            this.textBoxUploader.Name = "textBoxUploader";
            this.textBoxUploader.Size = new Size(875, 20);
            this.textBoxUploader.Text = "Click Delete to remove the following garnefens permanently from the index";
            this.textBoxUploader.TabIndex = 2;
            // 
            // garnefenListPanel
            // 
            this.garnefenListPanel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.garnefenListPanel.Location = new Point(12, 54);
            this.garnefenListPanel.Name = "garnefenListPanel";
            this.garnefenListPanel.Size = new Size(875, 312);
            this.garnefenListPanel.TabIndex = 3;
            // 
            // DeleteGarnefensForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new Size(899, 414);
            this.Controls.Add(this.textBoxUploader);
            this.Controls.Add(this.garnefenListPanel);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonDelete);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DeleteGarnefensForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Delete Garnefens";
            this.Activated += new System.EventHandler(this.DeleteUploaderForm_Activated);
            this.FormClosed += new FormClosedEventHandler(this.DeleteUploaderForm_FormClosed);
            this.Load += new System.EventHandler(this.DeleteUploaderForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
