/*
 * Shows a dialog offering media-player downloads for playlists; its two links start the WinAmp and
 * VLC downloads through the app command objects. DoShow reads the AudioInfoFormDontShow flag and,
 * if it is unset, runs DoShowID on the main window's thread. DoShowID builds the form, shows it
 * modally and stores the flag when the box was ticked. The single button is both accept and cancel
 * button, so Enter and Escape both close the dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using NntpApp.util;
using NntpApp.nntp;
using NntpApp.nntp.server;

namespace ZalraDor.audio
{
    /// <summary>
    /// Dialog offering media-player downloads for playlists; once "do not show again" is ticked it
    /// stays hidden.
    /// </summary>
    public class InfoPlaylistForm : Form
    {
        /// <summary>
        /// Static and shared by every instance; it is keyed by the form's full type name and
        /// supplies the title, info text, button text and the translated control texts.
        /// </summary>
        private static XResource resources = new XResource(@"ZalraDor.audio.InfoPlaylistForm");

        private Label labelInfo;
        private Button bntOK;
        private System.ComponentModel.Container components = null;
        private CheckBox doNotShowAgain;
        private LinkLabel linkVLC;
        private LinkLabel linkWinAmp;

        public InfoPlaylistForm()
        {
            InitializeComponent();

            Text = resources.Title;

            // The resource text holds a literal backslash-n, turned into real line breaks here.
            labelInfo.Text = resources[@"TxtInfo"].Replace("\\n", "\n");

            WinUtil.Translate(resources, new Control[]
                {
                    doNotShowAgain, linkWinAmp, linkVLC,
                });

            bntOK.Text = resources.OK;

            WinUtil.InitColors(this);

            // The icon is taken from the main window, so the dialog shows the same one.
            this.Icon = WinUtil.MainWindow.GetIcon();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // InitializeComponent never assigns components, so it stays null here and only the
                // base dispose does work.
                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.labelInfo = new Label();
            this.linkVLC = new LinkLabel();
            this.bntOK = new Button();
            this.doNotShowAgain = new CheckBox();
            this.linkWinAmp = new LinkLabel();
            this.SuspendLayout();
            // 
            // labelInfo
            // 
            this.labelInfo.Anchor = ((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right);
            this.labelInfo.ImeMode = ImeMode.NoControl;
            this.labelInfo.Location = new System.Drawing.Point(16, 16);
            this.labelInfo.Name = "labelInfo";
            this.labelInfo.Size = new System.Drawing.Size(370, 48);
            this.labelInfo.TabIndex = 0;
            this.labelInfo.Text = "labelInfo";
            // 
            // linkVLC
            // 
            this.linkVLC.ImeMode = ImeMode.NoControl;
            this.linkVLC.LinkArea = new LinkArea(0, 33);
            this.linkVLC.LinkBehavior = LinkBehavior.SystemDefault;
            this.linkVLC.LinkColor = Color.DarkBlue;
            this.linkVLC.Location = new System.Drawing.Point(16, 88);
            this.linkVLC.Name = "linkVLC";
            this.linkVLC.Size = new System.Drawing.Size(376, 23);
            this.linkVLC.TabIndex = 1;
            this.linkVLC.Text = "linkVLC";
            this.linkVLC.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkClicked_VLC);
            // 
            // bntOK
            // 
            this.bntOK.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
            this.bntOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.bntOK.FlatStyle = FlatStyle.System;
            this.bntOK.ImeMode = ImeMode.NoControl;
            this.bntOK.Location = new System.Drawing.Point(314, 128);
            this.bntOK.Name = "bntOK";
            this.bntOK.Size = new System.Drawing.Size(75, 23);
            this.bntOK.TabIndex = 2;
            this.bntOK.Text = "bntOK";
            this.bntOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // doNotShowAgain
            // 
            this.doNotShowAgain.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
            this.doNotShowAgain.Checked = false;
            this.doNotShowAgain.CheckState = System.Windows.Forms.CheckState.Unchecked;
            this.doNotShowAgain.FlatStyle = FlatStyle.System;
            this.doNotShowAgain.ImeMode = ImeMode.NoControl;
            this.doNotShowAgain.Location = new System.Drawing.Point(16, 128);
            this.doNotShowAgain.Name = "doNotShowAgain";
            this.doNotShowAgain.Size = new System.Drawing.Size(312, 24);
            this.doNotShowAgain.TabIndex = 4;
            this.doNotShowAgain.Text = "doNotShowAgain";
            // 
            // linkWinAmp
            // 
            this.linkWinAmp.ImeMode = ImeMode.NoControl;
            this.linkWinAmp.LinkArea = new LinkArea(0, 6);
            this.linkWinAmp.LinkBehavior = LinkBehavior.SystemDefault;
            this.linkWinAmp.LinkColor = Color.DarkBlue;
            this.linkWinAmp.Location = new System.Drawing.Point(16, 64);
            this.linkWinAmp.Name = "linkWinAmp";
            this.linkWinAmp.Size = new System.Drawing.Size(376, 23);
            this.linkWinAmp.TabIndex = 3;
            this.linkWinAmp.Text = "linkWinAmp";
            this.linkWinAmp.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkClicked_WinAmp);
            // 
            // InfoPlaylistForm
            // 
            this.AcceptButton = this.bntOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.bntOK;
            this.ClientSize = new System.Drawing.Size(402, 160);
            this.Controls.Add(this.bntOK);
            this.Controls.Add(this.linkWinAmp);
            this.Controls.Add(this.doNotShowAgain);
            this.Controls.Add(this.linkVLC);
            this.Controls.Add(this.labelInfo);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InfoPlaylistForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "";
            this.Load += new System.EventHandler(this.InfoPlaylistForm_Load);
            this.ResumeLayout(false);

        }

        private void linkClicked_WinAmp(object sender, LinkLabelLinkClickedEventArgs e)
        {
            ZalraDor.nntp.AppCommandsWindowsZalraDor.Instance.DownloadWinAmp();
        }

        private void linkClicked_VLC(object sender, LinkLabelLinkClickedEventArgs e)
        {
            NntpApp.nntp.AppCommandsWindows.Instance.DownloadVLCPlayer();
        }

        /// <summary>
        /// Skips the dialog once the flag is set. It is marshalled onto the main window's UI
        /// thread, so it may be called from any thread. Invoke blocks the caller until the dialog
        /// closes, and any error is dropped.
        /// </summary>
        public static void DoShow()
        {
            try
            {
                if (NntpApp.nntp.AppConfig.Instance.GetBool(@"AudioInfoFormDontShow", false))
                {
                    return;
                }

                WinUtil.MainWindow.GetControl().Invoke(new ThreadStart(DoShowID));
            }
            catch
            {
            }
        }

        static void DoShowID()
        {
            try
            {
                using (InfoPlaylistForm f = new InfoPlaylistForm())
                {
                    // The main form is passed as owner, so the dialog stays modal over it.
                    f.ShowDialog(WinUtil.MainWindow.GetForm());

                    // The choice is only stored after the dialog closes and is saved at once, so
                    // it is kept even if the program ends.
                    if (f.doNotShowAgain.Checked)
                    {
                        NntpApp.nntp.AppConfig.Instance.SetBool(@"AudioInfoFormDontShow", true);
                        NntpApp.nntp.AppConfig.Instance.Save();
                    }
                }
            }
            catch
            {
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // The button's DialogResult of Cancel already closes a modal dialog; Close ends it in
            // the same way.
            Close();
        }

        private void InfoPlaylistForm_Load(object sender, EventArgs e)
        {
            // The Graphics is only needed while the buttons are adjusted and is disposed right
            // after.
            using (Graphics g = CreateGraphics())
            {
                // No separate cancel button is passed because the OK button also serves as the
                // cancel button.
                WinUtil.FixOKCancel(this, bntOK, null);
                WinUtil.FixButtons(g, new Control[] { bntOK });
            }
        }
    }
}
