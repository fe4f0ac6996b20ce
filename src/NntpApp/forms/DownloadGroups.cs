/*
 * Downloads the complete newsgroup list in a dialog that shows progress while the work runs on a
 * background thread. Load starts the worker, which fetches the list through an RpcClient; each
 * received group passes through ReceiveGroup, which collects it and pushes the percentage to the
 * UI thread. After a successful download the collected list replaces AllGroups, its statistics are
 * copied onto the subscribed groups, both lists are saved, and the dialog closes from the main
 * thread. Cancel or Dispose aborts a running worker, and fCancel suppresses the error message that
 * the abort would otherwise produce.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Threading;

using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.util;

namespace NntpApp.forms
{
    /// <summary>
    /// Zusammenfassung für DownloadGroups.
    /// </summary>
    public class DownloadGroups : System.Windows.Forms.Form
    {
        static XResource res = new NntpApp.util.XResource("DownloadGroups");
        private Label labelText;
        private Button buttonCancel;
        private ProgressBar progressBar;
        private Label labelPercent;
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Set before aborting, so that the worker's error handler knows the failure came from a
        /// cancel and shows no error.
        /// </summary>
        bool fCancel = false;
        /// <summary>
        /// Cleared by the worker itself in finally and by StopThread; while it is null, StopThread
        /// does nothing.
        /// </summary>
        Thread thread = null;
        /// <summary>
        /// Filled on the worker thread; becomes the new AllGroups list.
        /// </summary>
        List<Newsgroup> groups = new List<Newsgroup>();

        public DownloadGroups()
        {
            //
            // Erforderlich für die Windows Form-Designerunterstützung
            //
            InitializeComponent();

            this.Icon = ZalraDor.forms.ZalraDorForm.AppIcon;
            this.Text = res.Title;
            // The resource text holds line breaks as literal backslash-n sequences.
            this.labelText.Text = res["Text"].Replace("\\n", Environment.NewLine);
            this.buttonCancel.Text = res.Cancel;
            NntpApp.util.WinUtil.InitColors(this);
        }

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                StopThread();

                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Vom Windows Form Designer generierter Code
        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelText = new System.Windows.Forms.Label();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.labelPercent = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelText
            // 
            this.labelText.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelText.Location = new System.Drawing.Point(16, 12);
            this.labelText.Name = "labelText";
            this.labelText.Size = new System.Drawing.Size(301, 53);
            this.labelText.TabIndex = 0;
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.buttonCancel.Location = new System.Drawing.Point(244, 96);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(84, 23);
            this.buttonCancel.TabIndex = 4;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // progressBar
            // 
            this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar.Location = new System.Drawing.Point(19, 64);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(269, 16);
            this.progressBar.TabIndex = 5;
            // 
            // labelPercent
            // 
            this.labelPercent.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.labelPercent.AutoSize = true;
            this.labelPercent.Location = new System.Drawing.Point(296, 66);
            this.labelPercent.Name = "labelPercent";
            this.labelPercent.Size = new System.Drawing.Size(21, 13);
            this.labelPercent.TabIndex = 6;
            this.labelPercent.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // DownloadGroups
            // 
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(337, 131);
            this.Controls.Add(this.labelPercent);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.labelText);
            this.Cursor = System.Windows.Forms.Cursors.Default;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DownloadGroups";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Load += new System.EventHandler(this.DownloadGroups_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        #region Download

        void DownloadGroupsInThread()
        {
            try
            {
                try
                {
                    // The using block disposes the client even when the fetch throws or is
                    // aborted.
                    using (RpcClient client = new RpcClient(RpcClient.ServerType.Group0))
                    {
                        client.GetGroupList(new NntpProtocol.GroupReceiver(ReceiveGroup));
                    }
                }
                finally
                {
                    // Cleared once the fetch ends, so a later cancel no longer aborts the saving
                    // phase below.
                    thread = null;
                }

                // Reached only if the fetch did not throw, so a failed download leaves the old
                // list in place.
                NewsgroupList.AllGroups.List = groups;
                NewsgroupList.AllGroups.Save();

                // copy thumbnail flag
                foreach (Newsgroup group in NewsgroupList.Subscribed)
                {
                    // Matched by name; subscribed groups that are absent from the new list keep
                    // their previous values.
                    Newsgroup foundGroup = NewsgroupList.AllGroups.Find(group.Name);
                    if (foundGroup != null)
                    {
                        group.Activity = foundGroup.Activity;
                        group.NewsgroupType = foundGroup.NewsgroupType;
                        group.NumGarneFens = foundGroup.NumGarneFens;
                        group.NumFiles = foundGroup.NumFiles;
                        group.Thumbnails = foundGroup.Thumbnails;
                    }
                }
                NewsgroupList.Subscribed.Save();

                Thread.Sleep(250);
                // The worker does not wait for the dialog to close.
                ThreadUtilWindows.RunInMainThreadNoWait(this, new ThreadStart(DownloadFinished));
            }
            catch (Exception e)
            {
                AppLog.Log(e);
                try
                {
                    // Waits for the main thread, shows the error unless the user cancelled, and
                    // closes the dialog in either case.
                    ThreadUtilWindows.RunInMainThreadWait(this, new ThreadStart(delegate
                    {
                        if (!fCancel)
                            ZalraDorUtil.Error(this, e);

                        this.Close();
                    }));
                }
                catch (Exception ee)
                {
                    AppLog.Log(ee);
                }
            }
        }

        /// <summary>
        /// Last reported percentage; starting at -1 makes the first received group always update
        /// the display.
        /// </summary>
        int num = -1;
        public void ReceiveGroup(Newsgroup group, int numberOfGroups)
        {
            groups.Add(group);
            // E.g. 250 of 1000 groups gives 25; Math.Min caps the value at 100 if more groups
            // arrive than announced, and the UI is updated only when the value changes.
            int percent = Math.Min(100, (groups.Count) * 100 / numberOfGroups);
            if (percent != num)
            {
                num = percent;
                // Blocks the worker until the label and progress bar show the new value.
                ThreadUtilWindows.RunInMainThreadWait(this, new ThreadStart(delegate
                {
                    this.labelPercent.Text = percent + "%";
                    this.progressBar.Value = percent;
                }));
            }
        }

        #endregion

        #region Events

        void DownloadGroups_Load(object sender, EventArgs e)
        {
            using (Graphics g = this.CreateGraphics())
            {
                WinUtil.FixOKCancel(this, null, this.buttonCancel);
                WinUtil.FixButtons(g, new Button[] { this.buttonCancel });
            }

            // Started from Load, once the form's window exists, since the worker marshals its
            // updates back through this form.
            thread = ThreadUtil.StartThread("DownloadGroups", new ThreadStart(DownloadGroupsInThread));
        }

        void DownloadFinished()
        {
            this.Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            StopThread();
        }

        void StopThread()
        {
            try
            {
                // Only a live worker is aborted; the flag is set first so the resulting exception
                // in DownloadGroupsInThread shows no error.
                if (thread != null && thread.IsAlive)
                {
                    fCancel = true;
                    thread.Abort();
                    thread = null;
                }
            }
            catch
            {
            }
        }

        #endregion
    }
}
