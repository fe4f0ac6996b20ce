/*
 * Shows a small fixed-size dialog that announces an available update and lets the user either
 * start the download or cancel. The constructor keeps the update description and check mode,
 * builds the controls, and then replaces the designer text with translated strings and a version
 * line. Choosing download opens DownloadUpdateForm with the same description and mode, then closes
 * this form. Closing by either path runs the Closed handler, which disposes the form. When the
 * form loads, the two buttons are adjusted through WinUtil helpers.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using NntpApp.controls;
using NntpApp.nntp.update;
using NntpApp.util;

namespace NntpApp.update
{
    public class NewVersionForm : Form
    {
        /// <summary>
        /// Static, so every instance shares one translation source, and keys such as "labelInfo"
        /// and "labelVersion" are looked up in it.
        /// </summary>
        static XResource resources = new XResource("New Version Form");

        UpdateVersionInfo updateInfo;
        /// <summary>
        /// This form never branches on the mode; it only passes it on to DownloadUpdateForm.
        /// </summary>
        UpdateCheckMode mode;

        private Label labelInfo;
        private PlaceholderButton buttonClose;
        private PlaceholderButton buttonDownload;
        private Container components = null;

        public NewVersionForm(UpdateVersionInfo updateInfo, UpdateCheckMode mode)
        {
            // A null argument is replaced by a placeholder beta "0.0", so the label and the
            // download dialog always have an object to read.
            if (updateInfo == null)
            {
                updateInfo = new UpdateVersionInfo();
                updateInfo.ReleaseType = ReleaseType.Beta;
                updateInfo.Version = "0.0";
                updateInfo.Variant = ProgramVariant.Light;
                updateInfo.UpdateURL = String.Empty;
                updateInfo.LastModified = DateTime.Now;
            }

            this.updateInfo = updateInfo;
            this.mode = mode;

            // Controls exist only after this call, so the translations and colours below must come
            // after it.
            InitializeComponent();

            this.Text = resources.TranslateAppName(resources.Title, false);

            WinUtil.Translate(resources, buttonDownload);
            // The close button uses the shared Cancel text, which matches its DialogResult.Cancel
            // and its role as the form's CancelButton.
            buttonClose.Text = resources.Cancel;

            string versionText = updateInfo.Version;
            // Only beta and internal builds get a suffix, e.g. "2.1" as Internal becomes "2.1
            // (" + the Internal type name + ")".
            if (updateInfo.ReleaseType == ReleaseType.Beta ||
                updateInfo.ReleaseType == ReleaseType.Internal)
            {
                versionText += " (" +
                    DownloadUpdateForm.GetReleaseTypeName(updateInfo.ReleaseType) +
                    ")";
            }
            // Trimming the version label leaves exactly one space before the version, so a label
            // of "Version: " followed by "2.1" becomes "Version: 2.1".
            labelInfo.Text = resources.TranslateAppName(resources["labelInfo"], false) + Environment.NewLine +
                Environment.NewLine + resources["labelVersion"].Trim() + " " + versionText;

            this.Icon = WinUtil.MainWindow.GetIcon();

            WinUtil.InitColors(this);
        }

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

        private void InitializeComponent()
        {
            this.labelInfo = new Label();
            this.buttonClose = new PlaceholderButton();
            this.buttonDownload = new PlaceholderButton();
            this.SuspendLayout();

            this.labelInfo.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.labelInfo.ImeMode = ImeMode.NoControl;
            this.labelInfo.Location = new Point(12, 9);
            this.labelInfo.Name = "labelInfo";
            this.labelInfo.Size = new Size(332, 86);
            this.labelInfo.TabIndex = 3;
            this.labelInfo.Text = "Eine neue Version von Telvovan ist vorhanden und kann installiert werden.\r\n\r\nVersion: x";
            this.buttonClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonClose.DialogResult = DialogResult.Cancel;
            this.buttonClose.FlatStyle = FlatStyle.System;
            this.buttonClose.ImeMode = ImeMode.NoControl;
            this.buttonClose.Location = new Point(274, 98);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new Size(72, 23);
            this.buttonClose.TabIndex = 2;
            this.buttonClose.Text = "Abbrechen";
            this.buttonClose.Click += new EventHandler(this.buttonClose_Click);
            this.buttonDownload.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.buttonDownload.DialogResult = DialogResult.OK;
            this.buttonDownload.FlatStyle = FlatStyle.System;
            this.buttonDownload.ImeMode = ImeMode.NoControl;
            this.buttonDownload.Location = new Point(198, 98);
            this.buttonDownload.Name = "buttonDownload";
            this.buttonDownload.Size = new Size(72, 23);
            this.buttonDownload.TabIndex = 1;
            this.buttonDownload.Text = "Installieren";
            this.buttonDownload.Click += new EventHandler(this.buttonDownload_Click);

            this.AcceptButton = this.buttonDownload;
            this.AutoScaleBaseSize = new Size(5, 13);
            this.CancelButton = this.buttonClose;
            this.ClientSize = new Size(356, 130);
            this.Controls.Add(this.buttonDownload);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.labelInfo);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewVersionForm";
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Telvovan Update";
            this.Load += new EventHandler(this.NewVersionForm_Load);
            this.Closed += new EventHandler(this.NewVersionForm_Closed);
            this.ResumeLayout(false);

        }

        #region event handling
        private void buttonClose_Click(object sender, EventArgs e)
        {
            // Closing raises Closed, which disposes the form, so no further calls on it are valid.
            this.Close();
        }

        private void buttonDownload_Click(object sender, EventArgs e)
        {
            // The dialog gets the same info object, so the placeholder built in the constructor is
            // passed along too.
            DownloadUpdateForm dlg = new DownloadUpdateForm(updateInfo, mode);
            // The download dialog is owned by the main window, not by this form, so it stays open
            // after this form closes and disposes itself.
            WinUtil.MainWindow.GetForm().AddOwnedForm(dlg);
            dlg.Show();
            this.Close();
        }

        private void NewVersionForm_Closed(object sender, EventArgs e)
        {
            // The form disposes itself on close, so it cannot be shown again.
            this.Dispose();
        }

        private void NewVersionForm_Load(object sender, EventArgs e)
        {
            // The Graphics object lives only for the button fixes and is disposed at the end of
            // the using block.
            using (Graphics g = this.CreateGraphics())
            {
                // This runs on Load, after the constructor has set the translated button texts the
                // helpers work with.
                WinUtil.FixOKCancel(this, buttonDownload, buttonClose);
                WinUtil.FixButtons(g, buttonDownload, buttonClose);
            }
        }
        #endregion
    }
}   // namespace NntpApp.update
