/*
 * Settings tab for mail notifications from the watch service. When an account is configured,
 * CfgLoad fills a WatchConfig from values cached in AppConfig and shows them. It then starts a
 * background thread that fetches the current config over RPC, caches it back and updates the
 * controls on the UI thread. CfgSave validates the address, copies edited fields into the shared
 * _cfg, and sends it over RPC only when a field differs. Times are held as hour × 100.
 */
using System;
using System.Security;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Text;

using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.nntp.watch;
using NntpApp.util;
using NntpApp.config;

namespace NntpApp.nntp.config
{
	/// <summary>
	/// Summary description for ConfigTabWatch.
	/// </summary>
	public class ConfigTabWatch: ConfigTab
	{
		private static readonly XResource RES = new XResource("ConfigTabWatch");
	
		/// <summary>
		/// Written by the UI thread and by the loader thread; null until CfgLoad runs, and
		/// SyncToCfg does nothing while it is null.
		/// </summary>
		private WatchConfig _cfg = null;
		
		private System.Windows.Forms.Label labelTime;
		private System.Windows.Forms.ComboBox comboTime;
		private System.Windows.Forms.CheckBox checkDaily;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textAddress;
		private System.Windows.Forms.CheckBox checkNotify;
		private System.ComponentModel.IContainer components = null;

		public ConfigTabWatch()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			// fix language
			WinUtil.Translate(RES, new Control[] {
				checkNotify, label1, checkDaily, labelTime
			});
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
		/// config load
		/// </summary>
		public override void CfgLoad() 
		{
			_cfg = new WatchConfig();
			
			// Without an account the controls keep their designer state, with every input
			// disabled, and _cfg keeps its defaults.
			if(AppConfig.Instance.IsAccountConfigured)
			{
                _cfg.MailAddress = AppConfig.Instance.GetString("watch.mail.address", "");
                _cfg.MailDaily = AppConfig.Instance.GetBool("watch.mail.daily", false);
                // Stored as hour × 100, for example 1400 for 14:00, which SyncFromCfg shows as
                // "14".
                _cfg.MailTime = AppConfig.Instance.GetInt("watch.mail.time", 0);
                _cfg.NotifyMail = AppConfig.Instance.GetBool("watch.notify.mail", false);
                SyncFromCfg();
			    
    		    // The RPC fetch runs off the UI thread so the tab stays responsive while it
    		    // retries.
    		    ThreadUtil.StartThread("UI.loadWatchCfg", new ThreadStart(LoadWatchConfig));
			}
		}
		
		/// <summary>
		/// config save
		/// </summary>
		public override void CfgSave() 
		{
		    // Can throw ConfigException for an invalid address, carrying textAddress as the
		    // control at fault.
		    SyncToCfg();
		}
		
		/// <summary>
		/// Code for the designer
		/// </summary>
		private void InitializeComponent()
		{
			this.checkNotify = new System.Windows.Forms.CheckBox();
			this.textAddress = new System.Windows.Forms.TextBox();
			this.labelTime = new System.Windows.Forms.Label();
			this.comboTime = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.checkDaily = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// checkNotify
			// 
			this.checkNotify.Enabled = false;
			this.checkNotify.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkNotify.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.checkNotify.Location = new System.Drawing.Point(24, 24);
			this.checkNotify.Name = "checkNotify";
			this.checkNotify.Size = new System.Drawing.Size(496, 24);
			this.checkNotify.TabIndex = 1;
			this.checkNotify.Text = "Notify me by email";
			this.checkNotify.CheckedChanged += new System.EventHandler(this.OnNotifyMailChecked);
			// 
			// textAddress
			// 
			this.textAddress.Enabled = false;
			this.textAddress.Location = new System.Drawing.Point(108, 56);
			this.textAddress.Name = "textAddress";
			this.textAddress.Size = new System.Drawing.Size(168, 20);
			this.textAddress.TabIndex = 2;
			// 
			// labelTime
			// 
			this.labelTime.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.labelTime.Location = new System.Drawing.Point(88, 136);
			this.labelTime.Name = "labelTime";
			this.labelTime.Size = new System.Drawing.Size(72, 16);
			this.labelTime.TabIndex = 11;
			this.labelTime.Text = "o\'clock";
			this.labelTime.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// comboTime
			// 
			this.comboTime.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboTime.Enabled = false;
			this.comboTime.ItemHeight = 13;
			this.comboTime.Items.AddRange(new object[] {
															   "0",
															   "1",
															   "2",
															   "3",
															   "4",
															   "5",
															   "6",
															   "7",
															   "8",
															   "9",
															   "10",
															   "11",
															   "12",
															   "13",
															   "14",
															   "15",
															   "16",
															   "17",
															   "18",
															   "19",
															   "20",
															   "21",
															   "22",
															   "23"});
			this.comboTime.Location = new System.Drawing.Point(24, 136);
			this.comboTime.Name = "comboTime";
			this.comboTime.Size = new System.Drawing.Size(56, 21);
			this.comboTime.TabIndex = 4;
			// 
			// label1
			// 
			this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label1.Location = new System.Drawing.Point(24, 60);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(88, 23);
			this.label1.TabIndex = 8;
			this.label1.Text = "Email address:";
			// 
			// checkDaily
			// 
			this.checkDaily.Enabled = false;
			this.checkDaily.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkDaily.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.checkDaily.Location = new System.Drawing.Point(24, 104);
			this.checkDaily.Name = "checkDaily";
			this.checkDaily.Size = new System.Drawing.Size(452, 24);
			this.checkDaily.TabIndex = 3;
			this.checkDaily.Text = "Send a daily message";
			this.checkDaily.CheckedChanged += new System.EventHandler(this.OnDailyMailChecked);
			// 
			// ConfigTabWatch
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.textAddress,
																		  this.labelTime,
																		  this.comboTime,
																		  this.checkDaily,
																		  this.label1,
																		  this.checkNotify});
			this.Name = "ConfigTabWatch";
			this.Load += new System.EventHandler(this.OnLoad);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		
		/// <summary>
		/// notify mail checkbox changed
		/// </summary>
		private void OnNotifyMailChecked(object o, EventArgs e) 
		{
		    SyncDependent();
			// Focus moves to the field the checkbox just enabled.
			textAddress.Focus();
		}
		
		/// <summary>
		/// daily check mail
		/// </summary>
		private void OnDailyMailChecked(object o, EventArgs e) 
		{
		    SyncDependent();
			comboTime.Focus();
		}
		
		/// <summary>
		/// sync dependent controls
		/// </summary>
		private void SyncDependent() 
		{
		    bool notify = checkNotify.Checked;
		    bool daily = checkDaily.Checked;
		    
		    textAddress.Enabled = notify;
		    checkDaily.Enabled = notify;
		    // The hour combo needs both flags; with notify on and daily off it stays disabled.
		    comboTime.Enabled = notify && daily;
		}
		
		/// <summary>
		/// LoadWatchConfig
		/// </summary>
		private void LoadWatchConfig() 
		{
            WinUtil.SetBusy(this, true);
			try {
			    // Up to three attempts. An exception from the RPC moves on to the next attempt;
			    // after three failures only the cached values remain on screen.
			    for(int i=0; i<3; i++) 
			    {
				    try 
				    {
			            WatchConfig cfg;
			            using (RpcClient rpc = new RpcClient()) {
				            cfg = rpc.WatchGetCfg();
			            }
				        // A null result still counts as success: the loop breaks and redisplays
				        // the cached values unchanged.
				        if(cfg != null) 
				        {
				            _cfg = cfg;
				            AppConfig.Instance.Set("watch.mail.address", _cfg.MailAddress);
				            AppConfig.Instance.SetBool("watch.mail.daily", _cfg.MailDaily);
				            AppConfig.Instance.Set("watch.mail.time", _cfg.MailTime);
				            AppConfig.Instance.SetBool("watch.notify.mail", _cfg.NotifyMail);
				        }
				    }
				    catch { 
                        continue;
				    }
					// Invoke runs SyncFromCfg on the UI thread, since the controls may only be
					// touched there; it runs once, after the first attempt that does not throw.
					Invoke(new ThreadStart(SyncFromCfg));
                    break;
				}
			}
			catch(Exception) {
			}
			finally {
				// Clears the busy state even when every attempt failed.
				WinUtil.SetBusy(this, false);
			}
		}
		
		/// <summary>
		/// SyncFromCfg
		/// </summary>
		private void SyncFromCfg() 
		{
		    // checkNotify is enabled only once a config is available to display.
		    checkNotify.Enabled = true;
		    checkNotify.Checked = _cfg.NotifyMail;
		    textAddress.Text = _cfg.MailAddress;
		    checkDaily.Checked = _cfg.MailDaily;
		    // Hundreds are dropped: 730 gives "7", so any minutes are not shown.
		    comboTime.SelectedItem = (_cfg.MailTime/100).ToString();
			textAddress.Focus();
			// Runs last so enablement matches the final checkbox states.
			SyncDependent();
		}
		
		/// <summary>
		/// sync to cfg
		/// </summary> 
		private void SyncToCfg() 
		{
			if(_cfg == null) 
				return;
			
			if(!AppConfig.Instance.IsAccountConfigured)
				return;
			
			if(checkNotify.Checked) {
				// Validation applies only while notify is checked, so a blank address is accepted
				// when mail is off.
				if(!MailUtil.IsValidAddress(textAddress.Text)) {
					throw new ConfigException(RES.GetString("ERR_ADDR"), textAddress);
				}
			}
			
			// Set by any differing field; the RPC below is sent only if it is true.
			bool changed = false;
			
			bool notify = checkNotify.Checked;
			if(notify != _cfg.NotifyMail) 
			{
				_cfg.NotifyMail = notify;
				changed = true;
			}
				    
			string addr = textAddress.Text.Trim();
			if(addr != _cfg.MailAddress) 
			{
			    _cfg.MailAddress = addr;
			    changed = true;
			}
			    
			bool daily = checkDaily.Checked;
			if(daily != _cfg.MailDaily) 
			{
			    _cfg.MailDaily = daily;
			    changed = true;
			}
			    
			object val = comboTime.SelectedItem;
			// Null when no hour is selected, which leaves MailTime unchanged.
			if(val != null) 
			{
				// "14" becomes 1400; text that does not parse becomes 0.
				int t = StringUtil.ToInt(val.ToString(), 0) * 100;
				if(t != _cfg.MailTime) 
				{
				    _cfg.MailTime = t;
				    changed = true;
				}
			}
			    
			// The language is always copied but does not set changed, so a language-only
			// difference is not sent.
			_cfg.Language = Settings.Language;
			if(changed) 
			{
                using (RpcClient rpc = new RpcClient()) {
		            rpc.WatchSetCfg(_cfg);
                }
			}
		}
		
		/// <summary>
		/// fix layout
		/// </summary>
		private void OnLoad(object a, EventArgs b) 
		{
            using (Graphics g = CreateGraphics()) {
    			// Runs on Load, once a Graphics can be created for the tab, pairing each label
    			// with its field.
    			WinUtil.FixLayout(g, new object[] { label1, textAddress });
    			WinUtil.FixLayout(g, new object[] { comboTime, labelTime });
			}
		}
	}
}
