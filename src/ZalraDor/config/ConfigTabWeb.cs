/*
 * Settings tab for the web server: CfgLoad copies the enabled flag, port and network visibility
 * from AppConfig and the theme from WebConfig into the controls, and CfgSave writes them back and
 * then raises the web-server settings event. The link label always shows a URL built from the
 * current port text and network checkbox, and it is refreshed whenever either changes. GetPort is
 * the single validation point for the port, so both saving and URL building fall back to the
 * stored port on bad input. Clicking the link saves before opening the browser.
 */
namespace ZalraDor.config {
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using NntpApp.controls;
    using NntpApp.nntp;
    using NntpApp.util;
    using NntpApp.web;
    // ------------------------------------------------------------------------
    public class ConfigTabWeb : NntpApp.config.ConfigTab {
        /// <summary>
        /// Keys follow the pattern control name plus ".Text"; the looked-up strings replace the
        /// German designer defaults.
        /// </summary>
        private static readonly XResource RES = new XResource("ZalraDor.config.ConfigTabWeb");

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.CheckBox chkEnabled;
        private System.Windows.Forms.CheckBox chkNetwork;
        private System.Windows.Forms.Label lblPort;
        private NumericTextBox tbPort;
        private System.Windows.Forms.LinkLabel llUrl;
        private System.Windows.Forms.Label lblTheme;
        private System.Windows.Forms.ComboBox cbTheme;
        // --------------------------------------------------------------------
        public ConfigTabWeb() {
            // InitializeComponent must run first, because InitLanguage and the next line assign
            // text to controls it creates.
            InitializeComponent();
            InitLanguage();
            this.lblTheme.Text = RES["lblTheme.Text"];
        }
        // --------------------------------------------------------------------
        private void chkNetwork_CheckedChanged(object sender, EventArgs e) {
            // The network choice changes the host part of the URL, so the link is rebuilt here;
            // the plain enabled checkbox only needs UpdateControls.
            UpdateControls();
            UpdateLinkLable();
        }
        // --------------------------------------------------------------------
        private void chkChanged(object sender, EventArgs e) {
            UpdateControls();
        }
        // --------------------------------------------------------------------
        private void ConfigTabAdvanced_Load(object sender, EventArgs e) {
            using(Graphics g = this.CreateGraphics()) {
                WinUtil.FixLayout(g, lblPort, 4, tbPort);
                WinUtil.FixLayout(g, lblTheme, 4, cbTheme);
            }
        }
        // --------------------------------------------------------------------
        private void UpdateControls() {
            // Only the port box and link follow the enabled flag; the network checkbox and theme
            // box stay editable while the server is off.
            tbPort.Enabled = chkEnabled.Checked;
            llUrl.Enabled = chkEnabled.Checked;
        }
        // --------------------------------------------------------------------
        private void InitLanguage() {
            this.chkEnabled.Text = RES["chkEnabled.Text"];
            this.lblPort.Text = RES["lblPort.Text"];
            this.chkNetwork.Text = RES["chkNetwork.Text"];
        }
        // --------------------------------------------------------------------
        public override void CfgLoad() {
            // Setting these values fires the CheckedChanged and TextChanged handlers wired in
            // InitializeComponent, so UpdateControls and the link refresh may already run here
            // before the explicit calls below.
            chkEnabled.Checked = AppConfig.Instance.GetWebserverEnabled();
            tbPort.Text = AppConfig.Instance.GetWebserverPort().ToString();
            chkNetwork.Checked = AppConfig.Instance.GetWebserverNetwork();

            UpdateControls();
            UpdateLinkLable();
            LoadThemes();
        }
        // --------------------------------------------------------------------
        public override void CfgSave() {
            AppConfig.Instance.SetWebserverEnabled(chkEnabled.Checked);
            AppConfig.Instance.SetWebserverPort(GetPort());
            AppConfig.Instance.SetWebserverNetwork(chkNetwork.Checked);

            // The theme is stored through WebConfig rather than AppConfig; the event is raised
            // last so listeners see every new value.
            WebConfig.SetTheme((WebTheme)cbTheme.SelectedItem);

            AppEvents.FireWebserverSettingsChanged();
        }
        // --------------------------------------------------------------------
        private void LoadThemes() {
            foreach(WebTheme theme in WebTheme.AllThemes) {
                this.cbTheme.Items.Add(theme);
            }
            // Items are the WebTheme objects themselves, so the stored theme is selected by
            // matching against the list; with no match the box shows no selection.
            this.cbTheme.SelectedItem = WebConfig.GetTheme();
        }
        // --------------------------------------------------------------------
        private int GetPort() {
            int port = -1;
            // TryParse writes 0 when parsing fails, so "abc" becomes 0 and, like "70000", falls
            // back to the stored port.
            int.TryParse(tbPort.Text, out port);
            if(port <= 0 || port > 65535) {
                port = AppConfig.Instance.GetWebserverPort();
            }
            return port;
        }
        // --------------------------------------------------------------------
        private string CreateURL() {
            int port = GetPort();
            // The host stays null unless network visibility is checked and NetworkUtil returns an
            // address; both null cases end at localhost.
            string host = null;

            if(chkNetwork.Checked) {
                host = NetworkUtil.GetIPAddress();
            }
            
            if(host == null) {
                host = "localhost";
            }
            
            return "http://" + host + ((port == 80) ? "" : ":" + port) + "/";
        }
        // --------------------------------------------------------------------
        private void tbPort_TextChanged(object sender, EventArgs e) {
            UpdateLinkLable();
        }
        // --------------------------------------------------------------------
        private void UpdateLinkLable() {
            string url = CreateURL();
            llUrl.Text = url;
            // The link area spans the whole text, so every character of the URL is clickable.
            llUrl.LinkArea = new LinkArea(0, url.Length);
        }
        // --------------------------------------------------------------------
        private void llUrl_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            CfgSave(); // allow server to bind immediately (instead of restart)
            // This blocks the UI thread for 500 ms after the settings event has fired and before
            // the browser is opened.
            System.Threading.Thread.Sleep(500);
            WinUtil.OpenURL(CreateURL());
        }
        // --------------------------------------------------------------------
        protected override void Dispose(bool disposing) {
            // The components container is disposed only on an explicit Dispose, not when called
            // from a finalizer.
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        // --------------------------------------------------------------------
        #region Designer-Code
        // --------------------------------------------------------------------
        private void InitializeComponent() {
            this.chkEnabled = new System.Windows.Forms.CheckBox();
            this.chkNetwork = new System.Windows.Forms.CheckBox();
            this.lblPort = new System.Windows.Forms.Label();
            this.tbPort = new NntpApp.controls.NumericTextBox();
            this.llUrl = new System.Windows.Forms.LinkLabel();
            this.lblTheme = new System.Windows.Forms.Label();
            this.cbTheme = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // chkEnabled
            // 
            this.chkEnabled.AutoSize = true;
            this.chkEnabled.Location = new System.Drawing.Point(24, 30);
            this.chkEnabled.Name = "chkEnabled";
            this.chkEnabled.Size = new System.Drawing.Size(111, 17);
            this.chkEnabled.TabIndex = 1;
            this.chkEnabled.Text = "Webserver aktiv";
            this.chkEnabled.UseVisualStyleBackColor = true;
            this.chkEnabled.CheckedChanged += new System.EventHandler(this.chkChanged);
            // 
            // chkNetwork
            // 
            this.chkNetwork.AutoSize = true;
            this.chkNetwork.Location = new System.Drawing.Point(24, 102);
            this.chkNetwork.Name = "chkNetwork";
            this.chkNetwork.Size = new System.Drawing.Size(193, 17);
            this.chkNetwork.TabIndex = 3;
            this.chkNetwork.Text = "Für andere Netzwerkgeräte sichtbar";
            this.chkNetwork.UseVisualStyleBackColor = true;
            this.chkNetwork.CheckedChanged += new System.EventHandler(this.chkNetwork_CheckedChanged);
            // 
            // lblPort
            // 
            this.lblPort.AutoSize = true;
            this.lblPort.Location = new System.Drawing.Point(21, 58);
            this.lblPort.Name = "lblPort";
            this.lblPort.Size = new System.Drawing.Size(83, 13);
            this.lblPort.TabIndex = 4;
            this.lblPort.Text = "Port 1042 frei?";
            // 
            // tbPort
            // 
            this.tbPort.Location = new System.Drawing.Point(111, 55);
            this.tbPort.Name = "tbPort";
            this.tbPort.Size = new System.Drawing.Size(44, 20);
            this.tbPort.TabIndex = 2;
            this.tbPort.TextChanged += new System.EventHandler(this.tbPort_TextChanged);
            // 
            // llUrl
            // 
            this.llUrl.AutoSize = true;
            this.llUrl.LinkColor = System.Drawing.Color.Navy;
            this.llUrl.Location = new System.Drawing.Point(21, 132);
            this.llUrl.Name = "llUrl";
            this.llUrl.Size = new System.Drawing.Size(85, 13);
            this.llUrl.TabIndex = 4;
            this.llUrl.TabStop = true;
            this.llUrl.Text = "http://localhost/";
            this.llUrl.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llUrl_LinkClicked);
            // 
            // lblTheme
            // 
            this.lblTheme.AutoSize = true;
            this.lblTheme.Location = new System.Drawing.Point(21, 174);
            this.lblTheme.Name = "lblTheme";
            this.lblTheme.Size = new System.Drawing.Size(43, 13);
            this.lblTheme.TabIndex = 7;
            this.lblTheme.Text = "Design";
            // 
            // cbTheme
            // 
            this.cbTheme.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbTheme.FormattingEnabled = true;
            this.cbTheme.Location = new System.Drawing.Point(70, 169);
            this.cbTheme.Name = "cbTheme";
            this.cbTheme.Size = new System.Drawing.Size(95, 21);
            this.cbTheme.TabIndex = 5;
            // 
            // ConfigTabWeb
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cbTheme);
            this.Controls.Add(this.lblTheme);
            this.Controls.Add(this.llUrl);
            this.Controls.Add(this.tbPort);
            this.Controls.Add(this.lblPort);
            this.Controls.Add(this.chkNetwork);
            this.Controls.Add(this.chkEnabled);
            this.Name = "ConfigTabWeb";
            this.Size = new System.Drawing.Size(615, 420);
            this.Load += new System.EventHandler(this.ConfigTabAdvanced_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        // --------------------------------------------------------------------
    }
}
