/*
 * Shows a small panel for choosing between two download modes, with an optional partner logo above
 * a two-item toolbar. On load it refreshes its state once and then subscribes to the flatrate and
 * account change events, so that each later event refreshes it again. Each refresh runs on the
 * main window's thread and reads ServerPermission and AppConfig to decide visibility and which
 * item is checked. Clicking an item only issues the command to AppCommands; the check marks
 * themselves are set solely by the refresh path.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;

using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.util;

namespace NntpApp.forms
{
    /// <summary>
    /// Zusammenfassung für DownloadModePanel.
    /// </summary>
    public class DownloadModePanel : System.Windows.Forms.UserControl
    {
        private static XResource res = new XResource("DownloadModePanel");

        private NntpApp.controls.XToolbarItem itemFree;
        private NntpApp.controls.XToolbarItem itemHighspeed;
        private System.Windows.Forms.PictureBox pictureBox1;
        private NntpApp.controls.XToolbar xToolbar1;
        private System.ComponentModel.Container components = null;

        #region c'tor

        public DownloadModePanel()
        {
            // Dieser Aufruf ist für den Windows Form-Designer erforderlich.
            InitializeComponent();

            // Must run after InitializeComponent, because xToolbar1 is created there.
            XToolbarInit();

            // Without the logo the toolbar is centred vertically, e.g. a control height of 64 and
            // toolbar height of 38 give (64 - 38) / 2 - 3 = 10.
            if (Partner.Instance.GetShowHybridLogo())
                pictureBox1.Image = NntpApp.Images.Get("Image_Partner");
            else
                xToolbar1.Top = (this.Height - xToolbar1.Height) / 2 - 3;
        }

        #endregion

        #region toolbar items

        void XToolbarInit()
        {
            // Image-only items: the first stands for flatrate on, the second for flatrate off, and
            // exactly one is checked once flatrate is available.
            this.itemFree = xToolbar1.AddItem(null, NntpApp.Images.HybridFree, toolbarItem1_Click);
            this.itemHighspeed = xToolbar1.AddItem(null, NntpApp.Images.HybridHighspeed, toolbarItem2_Click);

            // These margins replace the 10 and 5 set by the designer code.
            xToolbar1.MarginLeft = 3;
            xToolbar1.MarginTop = 3;
        }

        #endregion

        #region Dispose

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

        #endregion

        #region Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.xToolbar1 = new NntpApp.controls.XToolbar();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox1.Location = new System.Drawing.Point(17, 1);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(169, 20);
            this.pictureBox1.TabIndex = 1;
            this.pictureBox1.TabStop = false;
            // 
            // xToolbar1
            // 
            this.xToolbar1.BackColor = System.Drawing.Color.Transparent;
            this.xToolbar1.BoundsSpacing = 2;
            this.xToolbar1.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.xToolbar1.ItemSpacing = 10;
            this.xToolbar1.Location = new System.Drawing.Point(19, 20);
            this.xToolbar1.MarginBottom = 5;
            this.xToolbar1.MarginLeft = 10;
            this.xToolbar1.MarginRight = 10;
            this.xToolbar1.MarginTop = 5;
            this.xToolbar1.Name = "xToolbar1";
            this.xToolbar1.Size = new System.Drawing.Size(169, 38);
            this.xToolbar1.TabIndex = 2;
            // 
            // DownloadModePanel
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.xToolbar1);
            this.Controls.Add(this.pictureBox1);
            this.Name = "DownloadModePanel";
            this.Size = new System.Drawing.Size(205, 64);
            this.Load += new System.EventHandler(this.DownloadModePanel_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.DownloadModePanel_Paint);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }
        #endregion

        #region Events

        /// <summary>
        /// The background image is stretched over the whole client area; if it is null nothing is
        /// drawn.
        /// </summary>
        private void DownloadModePanel_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            Image image = NntpApp.Images.Background2;
            if (image != null)
                e.Graphics.DrawImage(image, this.ClientRectangle);
        }

        private void DownloadModePanel_Load(object sender, EventArgs e)
        {
            AppLog.Log("DownloadModePanel_Load");

            // The first call sets the initial state before any event has fired.
            AppEvents_FlatrateChanged();
            AppEvents.FlatrateChanged += new FlatrateChangedHandler(AppEvents_FlatrateChanged);
            AppEvents.AccountChanged += new AccountChangedHandler(AppEvents_AccountChanged);
        }

        /// <summary>
        /// An account change runs the same refresh as a flatrate change.
        /// </summary>
        void AppEvents_AccountChanged()
        {
            AppEvents_FlatrateChanged();
        }

        void AppEvents_FlatrateChanged()
        {
            try
            {
                // Events may be raised on worker threads, so the refresh is marshalled to the main
                // window's thread and Invoke blocks until it has run.
                if (ZalraDor.Instance.InvokeRequired)
                    ZalraDor.Instance.Invoke(new ThreadStart(AppEvents_FlatrateChanged_));
                else
                    AppEvents_FlatrateChanged_();
            }
            catch (Exception e)
            {
                AppLog.Log("AppEvents_NavigationPanel19450", e);
            }
        }

        void AppEvents_FlatrateChanged_()
        {
            try
            {
                AppLog.Log("DownloadModePanel.AppEvents_FlatrateChanged_:" + ServerPermission.FlatrateAvailable);

                // Without flatrate permission both the logo and the toolbar are hidden, leaving
                // only the background.
                if (!ServerPermission.FlatrateAvailable)
                {
                    pictureBox1.Visible = false;
                    xToolbar1.Visible = false;
                }
                else
                {
                    pictureBox1.Visible = true;
                    xToolbar1.Visible = true;

                    bool flatrateenabled = AppConfig.Instance.GetFlatrateActivated();
                    this.itemFree.Checked = flatrateenabled;
                    this.itemHighspeed.Checked = !flatrateenabled;
                }

                // Repaints the toolbar so that the new check state becomes visible.
                xToolbar1.Invalidate();
            }
            catch (Exception ex)
            {
                AppLog.Log("AppEvents_FlatrateChanged_", ex);
            }
        }

        private void toolbarItem1_Click(object sender, EventArgs e)
        {
            // Only requests the mode change; the items' check marks are updated by the refresh,
            // not here.
            AppCommands.Instance.SetFlatrateActivated(true, true);
        }

        private void toolbarItem2_Click(object sender, EventArgs e)
        {
            AppCommands.Instance.SetFlatrateActivated(false, true);
        }

        #endregion
    }
}
