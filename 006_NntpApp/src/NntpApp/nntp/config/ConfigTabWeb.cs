/*
 * Settings tab for the built-in web server. CfgLoad copies the enable flag, port and
 * network-access flag from AppConfig into the controls, then fills the theme combo. CfgSave writes
 * those values back, stores the chosen theme and fires the web server settings-changed event.
 * Edits to the checkboxes or port keep the port box and link label enablement in step, and rebuild
 * the link text from the current port and host choice. Clicking the link saves first, waits
 * briefly, then opens that same URL.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using NntpApp.controls;
using NntpApp.nntp;
using NntpApp.util;

namespace NntpApp.nntp.config
{
	/// <summary>
	/// webserver config
	/// </summary>
	public class ConfigTabWeb: ConfigTab
	{
		private static readonly XResource RES = new XResource("ConfigTabWeb");
	
		private System.Windows.Forms.CheckBox checkEnable;
		private System.Windows.Forms.CheckBox checkNetwork;
		private System.Windows.Forms.Label labelPort;
		private NumericTextBox textPort;
		private System.Windows.Forms.LinkLabel labelLink;
		private System.Windows.Forms.Label labelTheme;
		private System.Windows.Forms.ComboBox comboTheme;
		private System.ComponentModel.IContainer components = null;

		public ConfigTabWeb()
		{
			// InitLanguage must follow InitializeComponent, because it writes into controls that
			// are created there.
			InitializeComponent();
			InitLanguage();
			labelTheme.Text = RES["LABEL_THEME"];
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
		
		/// <summary>
		/// fix layout
		/// </summary>
		private void OnLoad(object o, EventArgs e) 
		{
            using (Graphics g = CreateGraphics()) {
    			WinUtil.FixLayout(g, new object[] { labelPort, 4, textPort });
				WinUtil.FixLayout(g, new object[] { labelTheme, 4, comboTheme });
			}
		}
		
        /// <summary>
        /// control changed
        /// </summary>
	    private void OnStateChanged(object o, EventArgs a) 
	    {
			// Only the enable checkbox is wired here, and it affects enablement but not the URL,
			// so the link text is left alone.
			SyncDependents();
	    }
	    
        /// <summary>
        /// control changed
        /// </summary>
	    private void OnAddressChanged(object o, EventArgs a) 
	    {
	        // The network checkbox switches the URL host between the machine address and loopback,
	        // so the link text is rebuilt too.
	        SyncDependents();
	        SyncLink();
	    }
	    
        /// <summary>
        /// port text changed
        /// </summary>
	    private void OnPortChanged(object o, EventArgs a) 
	    {
	        SyncLink();
	    }
		
		/// <summary>
		/// keep controls up to date
		/// </summary>
		private void SyncDependents() 
		{
			// Only the enable flag drives enablement; checkNetwork and comboTheme stay enabled
			// even when the server is off.
			textPort.Enabled = checkEnable.Checked;
			labelLink.Enabled = checkEnable.Checked;
		}

        /// <summary>
        /// init text from resource
        /// </summary>
		private void InitLanguage() 
		{
			checkEnable.Text = RES["CHECK_ENABLE"];
			labelPort.Text = RES["LABEL_PORT"];
			checkNetwork.Text = RES["CHECK_NETWORK"];
		}
		
        /// <summary>
        /// get preferences values
        /// </summary>
		public override void CfgLoad()
		{
			checkEnable.Checked = AppConfig.Instance.GetWebserverEnabled();
			textPort.Text = AppConfig.Instance.GetWebserverPort().ToString();
			checkNetwork.Checked = AppConfig.Instance.GetWebserverNetwork();
			
			// init combos
			SyncDependents();
			// Runs after the port and network flag are set, so the link shows the loaded values
			// rather than the designer text.
			SyncLink();
			InitCombos();
		}
		
        /// <summary>
        /// save preferences
        /// </summary>
		public override void CfgSave()
		{
			AppConfig.Instance.SetWebserverEnabled(checkEnable.Checked);
			// GetPort substitutes the stored port when the box holds nothing usable, so an invalid
			// entry never overwrites a good setting.
			AppConfig.Instance.SetWebserverPort(GetPort());
			AppConfig.Instance.SetWebserverNetwork(checkNetwork.Checked);

			// fix webconfiguration			
			NntpApp.web.WebConfig.SetTheme((NntpApp.web.WebTheme)comboTheme.SelectedItem);
			
			// notify of setting change
			AppEvents.FireWebserverSettingsChanged();
		}
		
		/// <summary>
		/// combos
		/// </summary>
		private void InitCombos() 
		{
			foreach(NntpApp.web.WebTheme theme in NntpApp.web.WebTheme.AllThemes) {
				comboTheme.Items.Add(theme);
			}
			comboTheme.SelectedItem = NntpApp.web.WebConfig.GetTheme();
		}
		
		/// <summary>
		/// get a port from the control
		/// </summary>
		private int GetPort() 
		{
			int port = -1;
			// TryParse sets port to 0 on failure, so empty or non-numeric text falls into the
			// range check below, as "70000" does; "8080" passes and is returned.
			int.TryParse(textPort.Text, out port);
			if(port <= 0 || port > 65535) {
				port = AppConfig.Instance.GetWebserverPort();
			}
			return port;
		}
		
		/// <summary>
		/// GetWebserverUrl
		/// </summary>
		private string GetWebserverUrl() 
		{
    		int port = GetPort();
    		string host = null;
    		// The network address is looked up only when remote access is on; a null result falls
    		// back to loopback below.
    		if(checkNetwork.Checked) {
    		    host = NetworkUtil.GetIPAddress();
    		}
    		if(host == null) {
    		    host = "127.0.0.1";
    		}
    		return "http://" + host + (port == 80 ? "" : ":" + port) + "/";
		}
		
		/// <summary>
		/// Creates and places the controls and wires the handlers: enable box to OnStateChanged,
		/// network box to OnAddressChanged, port text to OnPortChanged, link click to
		/// OnLinkClicked, and Load to OnLoad.
		/// </summary>
		private void InitializeComponent()
		{
			this.checkEnable = new System.Windows.Forms.CheckBox();
			this.checkNetwork = new System.Windows.Forms.CheckBox();
			this.labelPort = new System.Windows.Forms.Label();
			this.textPort = new NumericTextBox();
			this.labelLink = new System.Windows.Forms.LinkLabel();
			this.labelTheme = new System.Windows.Forms.Label();
			this.comboTheme = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// checkEnable
			// 
			this.checkEnable.AutoSize = true;
			this.checkEnable.Location = new System.Drawing.Point(24, 30);
			this.checkEnable.Name = "checkEnable";
			this.checkEnable.Size = new System.Drawing.Size(111, 17);
			this.checkEnable.TabIndex = 1;
			this.checkEnable.Text = "Enable webserver";
			this.checkEnable.UseVisualStyleBackColor = true;
			this.checkEnable.CheckedChanged += new System.EventHandler(this.OnStateChanged);
			// 
			// checkNetwork
			// 
			this.checkNetwork.AutoSize = true;
			this.checkNetwork.Location = new System.Drawing.Point(24, 102);
			this.checkNetwork.Name = "checkNetwork";
			this.checkNetwork.Size = new System.Drawing.Size(193, 17);
			this.checkNetwork.TabIndex = 3;
			this.checkNetwork.Text = "Accept connections from network";
			this.checkNetwork.UseVisualStyleBackColor = true;
			this.checkNetwork.CheckedChanged += new System.EventHandler(this.OnAddressChanged);
			// 
			// labelPort
			// 
			this.labelPort.AutoSize = true;
			this.labelPort.Location = new System.Drawing.Point(21, 58);
			this.labelPort.Name = "labelPort";
			this.labelPort.Size = new System.Drawing.Size(83, 13);
			this.labelPort.TabIndex = 4;
			this.labelPort.Text = "Listen on port:";
			// 
			// textPort
			// 
			this.textPort.Location = new System.Drawing.Point(111, 55);
			this.textPort.Name = "textPort";
			this.textPort.Size = new System.Drawing.Size(44, 20);
			this.textPort.TabIndex = 2;
			this.textPort.TextChanged += new System.EventHandler(this.OnPortChanged);
			// 
			// labelLink
			// 
			this.labelLink.AutoSize = true;
			this.labelLink.LinkColor = System.Drawing.Color.Navy;
			this.labelLink.Location = new System.Drawing.Point(21, 132);
			this.labelLink.Name = "labelLink";
			this.labelLink.Size = new System.Drawing.Size(85, 13);
			this.labelLink.TabIndex = 4;
			this.labelLink.TabStop = true;
			this.labelLink.Text = "NewsReader web";
			this.labelLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.OnLinkClicked);
			// 
			// labelTheme
			// 
			this.labelTheme.AutoSize = true;
			this.labelTheme.Location = new System.Drawing.Point(21, 174);
			this.labelTheme.Name = "labelTheme";
			this.labelTheme.Size = new System.Drawing.Size(43, 13);
			this.labelTheme.TabIndex = 7;
			this.labelTheme.Text = "Theme";
			// 
			// comboTheme
			// 
			this.comboTheme.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboTheme.FormattingEnabled = true;
			this.comboTheme.Location = new System.Drawing.Point(70, 169);
			this.comboTheme.Name = "comboTheme";
			this.comboTheme.Size = new System.Drawing.Size(95, 21);
			this.comboTheme.TabIndex = 5;
			// 
			// ConfigTabWeb
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.comboTheme);
			this.Controls.Add(this.labelTheme);
			this.Controls.Add(this.labelLink);
			this.Controls.Add(this.textPort);
			this.Controls.Add(this.labelPort);
			this.Controls.Add(this.checkNetwork);
			this.Controls.Add(this.checkEnable);
			this.Name = "ConfigTabWeb";
			this.Size = new System.Drawing.Size(615, 420);
			this.Load += new System.EventHandler(this.OnLoad);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		
		/// <summary>
		/// update link label
		/// </summary>
	    private void SyncLink() 
	    {
	        string url = GetWebserverUrl();
    		labelLink.Text = url;
    		// The link area spans the whole text, so the entire URL is clickable whatever its
    		// length.
    		labelLink.LinkArea = new LinkArea(0, url.Length);
	    }
		
		/// <summary>
		/// click a link 
		/// </summary>
		private void OnLinkClicked(object o, LinkLabelLinkClickedEventArgs e) 
		{
		    // save first
		    CfgSave();
		    
		    // then wait a bit..
		    System.Threading.Thread.Sleep(500);
		    // then open
		    WinUtil.OpenURL(GetWebserverUrl());
		}
	}
}
