/*
 * Runs a dialog that requests a trial account for an e-mail address, guarded by a captcha fetched
 * for that address. Each edit of the address drops the current captcha; once the address is valid,
 * a worker thread waits a second and asks the UI thread to reload. ReloadCaptcha (UI thread)
 * starts _ReloadCaptcha2 on a background thread, which fetches over anonymous RPC and hands the
 * result to _ReloadCaptcha3 back on the UI thread. The captcha and isLoadingCaptcha fields carry
 * state between these threads, and CanSubmit reads both to decide whether Create is enabled.
 * Submitting sends the address, challenge hash and typed response through ServerTrialAccountUtil
 * and reports the outcome in a message box.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Threading;

using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.util;
using NntpApp.controls;

namespace NntpApp.nntp.server
{
    public class TrialAccountForm : System.Windows.Forms.Form
    {
        public TrialAccountForm()
        {
            InitializeComponent();
            
            // Recorded before the label's text is replaced, so LayoutInfo can measure how much the
            // auto-sized label grew or shrank from its designed height.
            this.origLabelInfoHeight = this.labelInfo.Height;

            this.Icon = WinUtil.MainWindow.GetIcon();
            this.Text = resources.Title;
            // Each "$" in the resource text becomes a line break, so the label's new height
            // includes those lines.
            this.labelInfo.Text = resources.TranslateAppName(resources["labelInfo"].Replace("$", "\n"), false);
            WinUtil.Translate(resources, this.label2, this.buttonOK, this.buttonCancel, this.linkLabelReloadCaptcha, this.labelCaptcha);
            // Must follow the assignment of labelInfo.Text, because LayoutInfo reads the label's
            // resulting height.
            this.LayoutInfo();
            // Assigned after the Translate call, so it replaces any text that call gave
            // buttonCancel.
            this.buttonCancel.Text = resources.Cancel;
            WinUtil.InitColors(this);
        }

        /// <summary>
        /// ErrorImage and LoadingImage return shared images; RemoveCaptchaImage compares against
        /// them so it never disposes them.
        /// </summary>
        private System.Drawing.Image ErrorImage
        {
            get
            {
                return Images.Delete.Image;
            }
        }
        
        private System.Drawing.Image LoadingImage
        {
            get
            {
                return Images.Progress.Image;
            }
        }

        /// <summary>
        /// Moves every control except labelInfo and the buttons by the label's height change, and
        /// grows the form by the same amount. For example, a label designed 26 high that wraps to
        /// 52 gives diff 26: label2 moves from y 63 to 89 and the form becomes 26 taller. A shorter
        /// label gives a negative diff and moves everything up. The buttons are anchored bottom and
        /// right, so the taller form carries them down.
        /// </summary>
        private void LayoutInfo()
        {
            Control c = this.labelInfo;
            int diff = c.Size.Height - this.origLabelInfoHeight;
            foreach (Control c2 in this.Controls)
            {
                if (c2 != c && !(c2 is Button))
                {
                    Point p = c2.Location;
                    p.Offset(0, diff);
                    c2.Location = p;
                }
            }
            this.Height += diff;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if (components != null) 
                {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Vom Windows Form-Designer generierter Code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.textBoxEMail = new System.Windows.Forms.TextBox();
            this.buttonCancel = new NntpApp.controls.PlaceholderButton();
            this.buttonOK = new NntpApp.controls.PlaceholderButton();
            this.labelInfo = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.captchaImage = new System.Windows.Forms.PictureBox();
            this.labelCaptcha = new System.Windows.Forms.Label();
            this.textBoxCaptcha = new System.Windows.Forms.TextBox();
            this.linkLabelReloadCaptcha = new System.Windows.Forms.LinkLabel();
            ((System.ComponentModel.ISupportInitialize)(this.captchaImage)).BeginInit();
            this.SuspendLayout();
            // 
            // textBoxEMail
            // 
            this.textBoxEMail.Location = new System.Drawing.Point(16, 87);
            this.textBoxEMail.Name = "textBoxEMail";
            this.textBoxEMail.Size = new System.Drawing.Size(224, 20);
            this.textBoxEMail.TabIndex = 1;
            this.textBoxEMail.TextChanged += new System.EventHandler(this.textBoxEMail_TextChanged);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.buttonCancel.Location = new System.Drawing.Point(363, 269);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(79, 23);
            this.buttonCancel.TabIndex = 5;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
            this.buttonOK.Enabled = false;
            this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonOK.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.buttonOK.Location = new System.Drawing.Point(277, 269);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(80, 23);
            this.buttonOK.TabIndex = 4;
            this.buttonOK.Text = "Create";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // labelInfo
            // 
            this.labelInfo.AutoSize = true;
            this.labelInfo.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelInfo.Location = new System.Drawing.Point(16, 16);
            this.labelInfo.MaximumSize = new System.Drawing.Size(448, 0);
            this.labelInfo.Name = "labelInfo";
            this.labelInfo.Size = new System.Drawing.Size(426, 26);
            this.labelInfo.TabIndex = 3;
            this.labelInfo.Text = "Um ZalraDor kostenlos testen zu können, geben Sie bitte Ihre E-Mail Adresse an.$$D" +
                "ie Zugangsdaten werden Ihnen dann per Mail zugeschickt.";
            // 
            // label2
            // 
            this.label2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label2.Location = new System.Drawing.Point(16, 63);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(424, 23);
            this.label2.TabIndex = 4;
            this.label2.Text = "Ihre E-Mail Adresse: ";
            this.label2.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // captchaImage
            // 
            this.captchaImage.BackColor = System.Drawing.Color.White;
            this.captchaImage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.captchaImage.Location = new System.Drawing.Point(16, 177);
            this.captchaImage.Name = "captchaImage";
            this.captchaImage.Size = new System.Drawing.Size(170, 65);
            this.captchaImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.captchaImage.TabIndex = 5;
            this.captchaImage.TabStop = false;
            this.captchaImage.Click += new System.EventHandler(this.captchaImage_Click);
            // 
            // labelCaptcha
            // 
            this.labelCaptcha.Enabled = false;
            this.labelCaptcha.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.labelCaptcha.Location = new System.Drawing.Point(13, 126);
            this.labelCaptcha.Name = "labelCaptcha";
            this.labelCaptcha.Size = new System.Drawing.Size(424, 23);
            this.labelCaptcha.TabIndex = 6;
            this.labelCaptcha.Text = "Type the code below:";
            this.labelCaptcha.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
            // 
            // textBoxCaptcha
            // 
            this.textBoxCaptcha.Enabled = false;
            this.textBoxCaptcha.Location = new System.Drawing.Point(16, 151);
            this.textBoxCaptcha.Name = "textBoxCaptcha";
            this.textBoxCaptcha.Size = new System.Drawing.Size(88, 20);
            this.textBoxCaptcha.TabIndex = 2;
            this.textBoxCaptcha.TextChanged += new System.EventHandler(this.textBoxCaptcha_TextChanged);
            // 
            // linkLabelReloadCaptcha
            // 
            this.linkLabelReloadCaptcha.AutoSize = true;
            this.linkLabelReloadCaptcha.Location = new System.Drawing.Point(192, 177);
            this.linkLabelReloadCaptcha.Name = "linkLabelReloadCaptcha";
            this.linkLabelReloadCaptcha.Size = new System.Drawing.Size(99, 13);
            this.linkLabelReloadCaptcha.TabIndex = 3;
            this.linkLabelReloadCaptcha.TabStop = true;
            this.linkLabelReloadCaptcha.Text = "Try a different code";
            this.linkLabelReloadCaptcha.Visible = false;
            this.linkLabelReloadCaptcha.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelReloadCaptcha_LinkClicked);
            // 
            // TrialAccountForm
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(454, 304);
            this.Controls.Add(this.linkLabelReloadCaptcha);
            this.Controls.Add(this.textBoxCaptcha);
            this.Controls.Add(this.labelCaptcha);
            this.Controls.Add(this.captchaImage);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.labelInfo);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.textBoxEMail);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TrialAccountForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Kostenloser Testzugang";
            this.Load += new System.EventHandler(this.ZalraDorTrialAccountForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.captchaImage)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Static, so every instance of the dialog shares one resource set.
        /// </summary>
        private static readonly XResource resources = new XResource("Create Trial Account");

        #region Controls

        private NntpApp.controls.PlaceholderButton buttonCancel;
        private NntpApp.controls.PlaceholderButton buttonOK;

        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBoxEMail;

        private System.Windows.Forms.Label labelInfo;

        private System.Windows.Forms.PictureBox captchaImage;
        private System.Windows.Forms.Label labelCaptcha;
        private System.Windows.Forms.TextBox textBoxCaptcha;

        private System.Windows.Forms.LinkLabel linkLabelReloadCaptcha;

        private System.ComponentModel.Container components = null;
        
        #endregion
        
        private void buttonCancel_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Volatile because the worker in CheckUpdateCaptcha polls it while the UI thread sets it
        /// in ReloadCaptcha and clears it in _ReloadCaptcha3.
        /// </summary>
        private volatile bool isLoadingCaptcha;

        /// <summary>
        /// Submitting needs all of these: a valid trimmed address, a non-empty response, no captcha
        /// load in progress and a loaded captcha.
        /// </summary>
        private bool CanSubmit()
        {
            // Validate entries
            string email;
            string captchaResponse;

            email = this.textBoxEMail.Text.Trim();
            captchaResponse = this.textBoxCaptcha.Text;

            if (!MailUtil.IsValidAddress(email))
                return false;
            if (StringUtil.IsEmpty(captchaResponse))
                return false;
            if (this.isLoadingCaptcha)
                return false;
            if (this.captcha == null)
                return false;

            return true;
        }

        private void CheckSubmitEnabled()
        {
            this.buttonOK.Enabled = this.CanSubmit();
        }
        
        /// <summary>
        /// Re-checks before sending, then disables the button so a second click cannot submit again
        /// while the request runs. CreateAccount re-enables it through CheckSubmitEnabled when the
        /// request fails.
        /// </summary>
        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            if (!this.CanSubmit())
                return;

            this.buttonOK.Enabled = false;
            this.CreateAccount();
        }

        /// <summary>
        /// A captcha is fetched for one address, so any edit discards it at once. Each edit with a
        /// valid address starts its own worker, and only the worker whose captured text still
        /// matches after its pause triggers a reload.
        /// </summary>
        private void textBoxEMail_TextChanged(object sender, System.EventArgs e)
        {
            this.captcha = null;
            this.RemoveCaptchaImage();
            this.CheckSubmitEnabled();

            // Captured untrimmed, because CheckUpdateCaptcha compares it with the untrimmed
            // current text.
            string email = this.textBoxEMail.Text;
            if (MailUtil.IsValidAddress(email.Trim()))
            {
                ThreadUtil.StartThread(
                    "UpdateCaptcha",
                    delegate()
                    {
                        AppLog.Trace("trialaccount", "about to call CheckUpdateCaptcha");
                        this.CheckUpdateCaptcha(email); 
                    }
                    );
            }
        }

        /// <summary>
        /// This should not be called from the main thread because we wait inside.
        /// </summary>
        private void CheckUpdateCaptcha(string email)
        {
            // Wait a moment while typing
            AppLog.Trace("trialaccount", "CheckUpdateCaptcha: wait one sec");
            // One-second pause while typing. If the user keeps editing, the text no longer matches
            // and this worker does nothing.
            System.Threading.Thread.Sleep(TimeSpan.FromSeconds(1));
            AppLog.Trace("trialaccount", "CheckUpdateCaptcha: wait while loading");

            // Wait until previous captcha request has finished
            while (this.isLoadingCaptcha)
            {
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(0.1));
            }

            AppLog.Trace("trialaccount", "CheckUpdateCaptcha: start reloadcaptchq");
            // Blocks this worker until the delegate has run on the UI thread. ReloadCaptcha still
            // returns early if another load began in the meantime.
            ThreadUtilWindows.RunInMainThreadWait(
                delegate()
                {
                    string curEmail = this.textBoxEMail.Text;
                    AppLog.Trace("trialaccount", "CheckUpdateCaptcha: about to reload");
                    if (email == curEmail)
                        this.ReloadCaptcha(false);
                }
                );
        }

        /// <summary>
        /// Sends the request on the calling thread, which is the UI thread, with the form shown
        /// busy until the request finishes.
        /// </summary>
        private void CreateAccount()
        {
            // Ensure we use the correct language for emails, for this special case
            Program.SetLanguage();

            // Validate entries
            string email = this.textBoxEMail.Text.Trim();
            // Null when no captcha is loaded; CanSubmit normally prevents that case from reaching
            // here.
            string captchaChallengeHash = (this.captcha == null ? null : this.captcha.ChallengeHash);
            string captchaResponse = this.textBoxCaptcha.Text.Trim();

            try
            {
                // Records whether the form was closed, so the finally block does not clear the
                // busy state of a closed form.
                bool close = false;

                WinUtil.SetBusy(this, true);
                try
                {
                    var result = ServerTrialAccountUtil.CreateTestAccount(
                        email,
                        captchaChallengeHash,
                        captchaResponse
                        );
                    // Only the literal "OK" counts as success. It records the created trial
                    // account and closes the dialog.
                    if (result == "OK")
                    {
                        // Success!
                        MessageBox.Show(
                            WinUtil.MainWindow.GetForm(),
                            resources.GetString("err_success_text"),
                            resources.GetString("err_success_caption"),
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Information
                            );
                        AppSpecific.Instance.SetCreatedTrialAccount();
                        this.Close();
                        close = true;
                    }
                    else
                    {
                        // An empty reply becomes the no-response message, and any reply starting
                        // with "error-" (in any case) becomes the generic message. Any other reply
                        // is inserted verbatim at "{0}".
                        if (result == String.Empty)
                            result = resources.GetString("err_no_response");
                        else if (result.ToLower().StartsWith("error-"))
                            result = resources.GetString("err_general");
                        MessageBox.Show(
                            WinUtil.MainWindow.GetForm(),
                            resources.GetString("err_result_text").Replace("{0}", result),
                            resources.GetString("err_result_caption"),
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error
                            );
                        // The button was disabled on submit; this restores it from the current
                        // field state.
                        this.CheckSubmitEnabled();
                    }
                }
                catch (Exception ex)
                {
                    // Network or server failures put the exception message into the
                    // connection-error text.
                    MessageBox.Show(
                        WinUtil.MainWindow.GetForm(),
                        resources.TranslateAppName(resources.GetString("err_connect_text").Replace("{0}", ex.Message), false),
                        resources.GetString("err_connect_caption"),
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error
                    );
                    this.CheckSubmitEnabled();
                }
                finally
                {
                    if (!close)
                    {
                        WinUtil.SetBusy(this, false);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs on Load, when the form can create a Graphics for the button adjustments.
        /// </summary>
        private void ZalraDorTrialAccountForm_Load(object sender, System.EventArgs e)
        {
            using (Graphics g = CreateGraphics())
            {
                WinUtil.FixOKCancel(this, this.buttonOK, this.buttonCancel);
                WinUtil.FixButtons(g, this.buttonCancel, this.buttonOK);
            }
        }

        /// <summary>
        /// Runs on the UI thread. It returns if a load is already running or the address is
        /// invalid. Otherwise it clears the response, shows the loading image and starts a
        /// background fetch. moveFocus is true only for user clicks, so focus jumps to the response
        /// box after a requested reload.
        /// </summary>
        private void ReloadCaptcha(bool moveFocus)
        {
            if (this.isLoadingCaptcha)
                return;

            string email = this.textBoxEMail.Text.Trim();
            if (!MailUtil.IsValidAddress(email))
                return;

            this.isLoadingCaptcha = true;
            this.textBoxCaptcha.Text = String.Empty;
            this.textBoxCaptcha.Enabled = false;
            this.captcha = null;
            this.RemoveCaptchaImage();
            this.captchaImage.Image = this.LoadingImage;
            string email2 = this.textBoxEMail.Text.Trim();
            Thread thread = new Thread(
                delegate()
                {
                    this._ReloadCaptcha2(moveFocus, email2);
                }
            );

            thread.IsBackground = true;
            thread.Name = "ReloadCaptcha";
            thread.Start();
        }

        /// <summary>
        /// Tries the RPC up to three times. Each exception is logged, reported and followed by a
        /// 200 ms pause. A returned value, even null, ends the loop. If every attempt throws,
        /// captcha stays null and _ReloadCaptcha3 shows the error image.
        /// </summary>
        private void _ReloadCaptcha2(bool moveFocus, string key)
        {
            CaptchaChallenge captcha = null;
            for (int retry = 0; retry < 3; retry++)
            {
                try
                {
                    using (var rpc = RpcClient.SearchAnonymous())
                    {
                        captcha = rpc.GetCaptcha(key);
                    }
                }
                catch (Exception ex)
                {
                    AppLog.Log(ex);
                    AppEvents.ErrorWithNotification(ex, false);
                    System.Threading.Thread.Sleep(TimeSpan.FromSeconds(0.2));
                    continue;
                }
                break;
            }

            // Skips the UI update when the form was disposed while the fetch ran.
            if (!this.IsDisposed)
            {
                ThreadUtilWindows.RunInMainThreadNoWait(
                    delegate()
                    {
                        this._ReloadCaptcha3(moveFocus, captcha);
                    }
                );
            }
        }

        /// <summary>
        /// Runs on the UI thread. It clears the loading flag and enables the response box even when
        /// the fetch failed, and shows the reload link so the user can retry.
        /// </summary>
        private void _ReloadCaptcha3(bool moveFocus, CaptchaChallenge captcha)
        {
            this.captcha = captcha;

            this.isLoadingCaptcha = false;
            this.textBoxCaptcha.Text = String.Empty;
            this.textBoxCaptcha.Enabled = true;
            this.labelCaptcha.Enabled = true;
            // Focus moves only when a captcha actually arrived.
            if (moveFocus && captcha != null)
                this.textBoxCaptcha.Focus();
            this.RemoveCaptchaImage();
            if (this.captcha != null && this.captcha.ImageDataPNG != null)
            {
                using (var stream = new System.IO.MemoryStream(this.captcha.ImageDataPNG))
                {
                    var image = System.Drawing.Image.FromStream(stream);
                    this.captchaImage.Image = image;
                }
            }
            if (this.captcha == null)
                this.captchaImage.Image = this.ErrorImage;
            this.linkLabelReloadCaptcha.Visible = true;
            this.CheckSubmitEnabled();
        }

        private CaptchaChallenge captcha;

        /// <summary>
        /// Detaches the current image and disposes it only if it was decoded from a captcha, never
        /// the shared loading or error image.
        /// </summary>
        private void RemoveCaptchaImage()
        {
            System.Drawing.Image image = this.captchaImage.Image;
            if (image != null)
            {
                this.captchaImage.Image = null;
                if (image != this.ErrorImage && image != this.LoadingImage)
                {
                    image.Dispose();
                }
            }
        }

        private int origLabelInfoHeight;

        private void textBoxCaptcha_TextChanged(object sender, System.EventArgs e)
        {
            this.CheckSubmitEnabled();
        }

        private void linkLabelReloadCaptcha_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            this.ReloadCaptcha(true);
        }

        /// <summary>
        /// Clicking the image requests a new code, just like the reload link.
        /// </summary>
        private void captchaImage_Click(object sender, System.EventArgs e)
        {
            this.ReloadCaptcha(true);
        }
    }
}
