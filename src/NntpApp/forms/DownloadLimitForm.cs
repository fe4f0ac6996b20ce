/*
 * Shows a modal notice about a download limit, with a link that closes the notice and then opens
 * the upgrade page. Callers use the static DoShow, which starts a worker thread. That thread makes
 * a blocking main-thread call to ShowForm, which shows either the trial-account form or this one
 * over the main window. The two ThreadStart delegates are cached in static fields on first use. OK
 * is both the accept and cancel button, so Enter and Escape also close the dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

using NntpApp.util;
using NntpApp.nntp;
using NntpApp.nntp.server;

namespace NntpApp.forms
{
    public class DownloadLimitForm : Form
    {
        static XResource res = new NntpApp.util.XResource("DownloadLimitForm");

        private System.Windows.Forms.LinkLabel linkLabelInfo;
        private System.Windows.Forms.Button OK;
        private System.ComponentModel.Container components = null;

        #region c'tor

        /// <summary>
        /// Private: instances are created only by ShowForm.
        /// </summary>
        private DownloadLimitForm()
        {
            // Must run first, because the following lines set text on controls that
            // InitializeComponent creates.
            InitializeComponent();

            this.Text = res.Title;
            this.OK.Text = res.OK;

            WinUtil.Translate(res, new Control[0]);
            // The resource text stores line breaks as literal \n sequences, which are turned into
            // real line breaks before the link label is filled.
            WinUtil.TranslateLinkLabel(this.linkLabelInfo,
                res["AktuelleHinweise"].Replace(@"\n", Environment.NewLine));

            WinUtil.InitColors(this);

            // Takes the icon from the main window so the notice matches it.
            this.Icon = WinUtil.MainWindow.GetIcon();
        }

        #endregion

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form-Designer generierter Code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DownloadLimitForm));
            this.OK = new System.Windows.Forms.Button();
            this.linkLabelInfo = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // OK
            // 
            this.OK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.OK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.OK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.OK.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.OK.Location = new System.Drawing.Point(268, 110);
            this.OK.Name = "OK";
            this.OK.Size = new System.Drawing.Size(76, 23);
            this.OK.TabIndex = 2;
            this.OK.Click += new System.EventHandler(this.xbOK_Click);
            // 
            // linkLabelInfo
            // 
            this.linkLabelInfo.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.linkLabelInfo.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.linkLabelInfo.LinkColor = System.Drawing.Color.DarkBlue;
            this.linkLabelInfo.Location = new System.Drawing.Point(12, 28);
            this.linkLabelInfo.Name = "linkLabelInfo";
            this.linkLabelInfo.Size = new System.Drawing.Size(330, 79);
            this.linkLabelInfo.TabIndex = 4;
            this.linkLabelInfo.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelInfo_LinkClicked);
            // 
            // DownloadLimitForm
            // 
            this.AcceptButton = this.OK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.OK;
            this.ClientSize = new System.Drawing.Size(354, 142);
            this.ControlBox = false;
            this.Controls.Add(this.linkLabelInfo);
            this.Controls.Add(this.OK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DownloadLimitForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Load += new System.EventHandler(this.DownloadLimitForm_Load);
            this.ResumeLayout(false);
        }

        #endregion

        #region Events

        private void linkLabelInfo_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Closes first and opens the upgrade page after 0.25 s on the main thread, so the page
            // opens after the dialog is gone.
            this.Close();

            ThreadUtilWindows.RunInMainThreadDelay(
                TimeSpan.FromSeconds(0.25),
                new ThreadStart(AppCommandsWindows.Instance.OpenUpgradePage));
        }

        /// <summary>
        /// The button's DialogResult is Cancel, so ShowDialog returns Cancel whether the user
        /// presses OK or Escape.
        /// </summary>
        private void xbOK_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        static ThreadStart doShowInMainThreadStart = null;
        /// <summary>
        /// Can be called from any thread; does nothing outside the Windows or Mac GUI, and only
        /// logs its own failures.
        /// </summary>
        public static void DoShow()
        {
            try
            {
                if (PlatformSpecific.Instance.IsWindowsGUI ||
                    PlatformSpecific.Instance.IsMacGUI)
                {
                    string operation = "";

                    // The delegate is created once and reused across calls.
                    if (doShowInMainThreadStart == null) doShowInMainThreadStart = new ThreadStart(DoShowInMainThread);

                    // A new thread is started only to wait for the main thread, so the caller is
                    // not blocked while the modal dialog is open.
                    ThreadUtil.StartThread(operation, doShowInMainThreadStart);
                }
            }
            catch (Exception e)
            {
                AppLog.Log("DownloadLimitForm.DoShow", e);
            }
        }

        private void DownloadLimitForm_Load(object sender, EventArgs e)
        {
            using (System.Drawing.Graphics g = this.CreateGraphics())
            {
                // This dialog has only the OK button, so null is passed for the cancel button.
                WinUtil.FixOKCancel(this, this.OK, null);
                WinUtil.FixButtons(g, new Button[] { this.OK });
            }
        }

        #endregion

        #region private

        static void DoShowInMainThread()
        {
            if (showFormStart == null)
                showFormStart = new ThreadStart(ShowForm);
            // Blocks the worker thread until ShowForm returns, which is when the modal dialog has
            // been closed and disposed.
            ThreadUtilWindows.RunInMainThreadWait(showFormStart);
        }

        static ThreadStart showFormStart = null;
        /// <summary>
        /// Must run on the main thread, because it creates and shows forms; DoShowInMainThread
        /// ensures this.
        /// </summary>
        static void ShowForm()
        {
            // Trial accounts get a different limit dialog; both are modal over the main window and
            // disposed when closed.
            if (AppConfig.Instance.IsTrialAccount)
            {
                using (InfoTestAccountLimitForm form = new InfoTestAccountLimitForm())
                    form.ShowDialog(NntpApp.util.WinUtil.MainWindow.GetForm());
            }
            else
            {
                using (DownloadLimitForm form = new DownloadLimitForm())
                    form.ShowDialog(NntpApp.util.WinUtil.MainWindow.GetForm());
            }
        }
        #endregion
    }
}
