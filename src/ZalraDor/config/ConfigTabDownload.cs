/*
 * Provides a settings tab that loads download, speed-limit, connection, port, SSL and per-category
 * folder options from AppConfig.Instance into WinForms controls, and writes them back. CfgLoad
 * fills the controls, event handlers keep dependent controls enabled or in sync, and CfgSave
 * writes every value and then calls AppConfig.Instance.Save once. Port and SSL changes trigger
 * NewsServerList.Instance.ForceReload only when the stored value actually differs. Per-category
 * folder settings live in _oGroupTypeConfig between load and save, and the additional-folder
 * dialog edits only a copy of them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.config;
using NntpApp.util;
using NntpApp.nntp;
using NntpApp.nntp.config;

namespace ZalraDor.config
{
	public class ConfigTabDownload : ConfigTab
	{
		private static XResource _res= new XResource("Resources");

		/// <summary>
		/// Per-category folder settings keyed by category name; filled in CfgLoad, replaced
		/// wholesale when the additional-folder dialog returns OK, and written out in CfgSave.
		/// </summary>
		private Map<string,GroupTypeConfig> _oGroupTypeConfig = new Map<string,GroupTypeConfig>();
		private System.Windows.Forms.CheckBox checkBox_downloadToNewsgroupSubfolder;
		private System.Windows.Forms.CheckBox checkBox_downloadToGarnefenSubfolder;
		private System.Windows.Forms.TextBox textBox_folder;
		private System.Windows.Forms.Label label_folder;
		private System.Windows.Forms.ComboBox comboBox_speedlimitunit;
		private System.Windows.Forms.TextBox textBox_speedlimit;
		private System.Windows.Forms.CheckBox checkBox_speedlimit;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
		private System.Windows.Forms.Label label_connections;
		private System.Windows.Forms.ComboBox comboBox_connections;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox comboBox_connectionSpeed;
		private System.Windows.Forms.CheckBox checkBox_overridePort;
		private System.Windows.Forms.ComboBox comboBox_Port;
		private System.Windows.Forms.LinkLabel linkLabel_additionalFolder;
		private System.Windows.Forms.LinkLabel linkLabel_changeDirectory;
		private System.Windows.Forms.CheckBox checkBox_SSL;
		private System.Windows.Forms.ToolTip _oToolTip;
		private System.ComponentModel.IContainer _components = null;
		/// <summary>
		/// Set once the many-connections note has been shown, so that note appears at most once for
		/// the life of this tab.
		/// </summary>
		private bool _OverridePortChange = false;

		/// <summary>
		/// Speed-limit unit entry: ToString gives the localized label shown in the combo box, and
		/// _Value (0 or 1) is what gets stored as SpeedLimitUnit.
		/// </summary>
		private class Datentyp
		{
			private String _Name;
			public int _Value;
			public Datentyp(String name, int value) { _Name = name; _Value = value; }
			public override string ToString() { return _Name; }
			public static readonly Datentyp KBps= new Datentyp(_res["CONFIG_DOWNLOAD_SPEEDLIMITUNIT_KBPS"], 0);
			public static readonly Datentyp MBps= new Datentyp(_res["CONFIG_DOWNLOAD_SPEEDLIMITUNIT_MBPS"], 1);
		}

		/// <summary>
		/// Connection-speed entry pairing a display label with the number stored through
		/// SetConnectionSpeed.
		/// </summary>
		class Datentyp2
		{
			public string _Name;
			public int _Value = 0;
			public Datentyp2(String name, int value) { _Name = name; _Value = value; }
			public override string ToString() { return _Name; }
		}

		public ConfigTabDownload()
		{
			InitializeComponent();

			this.comboBox_speedlimitunit.Items.Add(Datentyp.KBps);
			this.comboBox_speedlimitunit.Items.Add(Datentyp.MBps);

			FillConnectionSpeeds();

			string sSpeedLimitToolTip= (string)_res["CONFIG_DOWNLOAD_SPEEDLIMIT_TOOLTIP"];
			this._oToolTip.SetToolTip(this.checkBox_overridePort, sSpeedLimitToolTip);
			this._oToolTip.SetToolTip(this.comboBox_Port, sSpeedLimitToolTip);

			WinUtil.Translate( _res, this.label_folder, this.linkLabel_changeDirectory, this.checkBox_downloadToNewsgroupSubfolder, this.checkBox_downloadToGarnefenSubfolder, this.linkLabel_additionalFolder, this.label3, this.checkBox_speedlimit, this.label_connections, this.checkBox_overridePort );
			this.checkBox_SSL.Text= (string)_res["GENERAL_ENABLE_SSL"];
		}

		/// <summary>
		/// Each value is 125 times its kbit figure, which is bytes per second at 1000 bits per
		/// kbit; for example 56 kbit/s stores 7000 and 1 Mbit/s stores 125000. The first entry has
		/// value 0 and doubles as the fallback selection in CfgLoad.
		/// </summary>
		private void FillConnectionSpeeds()
		{
			int nFactor = 125;

			Datentyp2[] aSpeeds = new Datentyp2[]
			{
				new Datentyp2("", 0),
				new Datentyp2("56 kbit/s", nFactor * 56),
				new Datentyp2("64 kbit/s", nFactor * 64),
				new Datentyp2("768 kbit/s", nFactor * 768),
				new Datentyp2("1 Mbit/s", nFactor * 1000),
				new Datentyp2("1.5 Mbit/s", nFactor * 1536),
				new Datentyp2("2 Mbit/s", nFactor * 2000),
				new Datentyp2("3 Mbit/s", nFactor * 3000),
				new Datentyp2("4 Mbit/s", nFactor * 4000),
				new Datentyp2("5 Mbit/s", nFactor * 5000),
				new Datentyp2("6 Mbit/s", nFactor * 6000),
				new Datentyp2("8 Mbit/s", nFactor * 8000),
				new Datentyp2("10 Mbit/s", nFactor * 10000),
				new Datentyp2("16 Mbit/s", nFactor * 16000),
				new Datentyp2("20 Mbit/s", nFactor * 20000),
				new Datentyp2("25 Mbit/s", nFactor * 25000),
				new Datentyp2("26 Mbit/s", nFactor * 26000),
				new Datentyp2("30 Mbit/s", nFactor * 30000),
				new Datentyp2("32 Mbit/s", nFactor * 32000),
				new Datentyp2("50 Mbit/s", nFactor * 50000),
				new Datentyp2("100 Mbit/s", nFactor * 100000)
			};

			foreach( Datentyp2 oSpeed in aSpeeds )
			{
				this.comboBox_connectionSpeed.Items.Add(oSpeed);
			}
		}

		/// <summary>
		/// Acts only when the dialog targets the network settings, moving focus to the speed-limit
		/// controls.
		/// </summary>
		public override void CfgSelected()
		{
			if( this.target != ConfigTarget.network )
			{
				return;
			}

			this.checkBox_speedlimit.Focus();
			if( this.checkBox_speedlimit.Checked )
			{
				this.textBox_speedlimit.Focus();
			}
		}

		public override void CfgLoad()
		{
			this.textBox_folder.Text= AppConfig.Instance.GetDownloadFolder();
			this.checkBox_downloadToNewsgroupSubfolder.Checked= AppConfig.Instance.GetDownloadFolderNewsgroup();
			this.checkBox_downloadToGarnefenSubfolder.Checked= AppConfig.Instance.GetDownloadFolderGarnefen();

			// Any stored unit other than 0 is shown as MBps.
			switch( AppConfig.Instance.GetSpeedLimitUnit() )
			{
				case 0: this.comboBox_speedlimitunit.SelectedItem = Datentyp.KBps; break;
				default: this.comboBox_speedlimitunit.SelectedItem = Datentyp.MBps; break;
			}
			this.textBox_speedlimit.Text= AppConfig.Instance.GetSpeedLimitValue().ToString();
			this.checkBox_speedlimit.Checked= AppConfig.Instance.GetSpeedLimitEnabled();
			EnableDisableSpeedLimit();

			const int m = 30;

			int nCurPos = AppConfig.Instance.GetNntpConnections();

			// Offers 1 to 30 connections as strings; a stored count outside that range matches no
			// item and leaves the selection unchanged.
			for (int i = 1; i <= m; i++)
				comboBox_connections.Items.Add(i.ToString());

			// Setting this fires comboBox_connectionCount_SelectedIndexChanged, but the note there
			// stays silent because the value equals the stored count.
			comboBox_connections.SelectedItem = nCurPos.ToString();

			// Connection Speed hinzufügen
			int connSpeed = AppConfig.Instance.GetConnectionSpeed();
			bool bFound = false;

			// Finds the entry whose value equals the stored speed; if none matches, index 0 is
			// selected further down.
			for (int i = 0; i < this.comboBox_connectionSpeed.Items.Count; i++)
			{
				if ((this.comboBox_connectionSpeed.Items[i] as Datentyp2)._Value == connSpeed)
				{
					bFound = true;
					this.comboBox_connectionSpeed.SelectedIndex = i;
					break;
				}
			}

			// Runs before the SSL box is set; assigning Checked below reruns EnableDisableSSL
			// through the CheckedChanged handler only if the value actually changes.
			EnableDisableSSL( AppConfig.Instance.GetEnableSSL() );
			this.checkBox_SSL.Enabled= NewsServerList.Instance.GetSSLAvailable();
			this.checkBox_SSL.Checked = AppConfig.Instance.GetEnableSSL();

			if (!bFound)
				this.comboBox_connectionSpeed.SelectedIndex = 0;

			foreach( NewsgroupList.Category category in NewsgroupList.Subscribed.CategoriesFiltered )
			{
				GroupTypeConfig oGroupTypeConfig = new GroupTypeConfig();

				oGroupTypeConfig.Folder= AppConfig.Instance.GetDownloadFolderType(category.Name);
				oGroupTypeConfig.SubGarnefen= AppConfig.Instance.GetDownloadFolderGarnefenType(category.Name);
				oGroupTypeConfig.SubNewsgroup= AppConfig.Instance.GetDownloadFolderNewsgroupType(category.Name);

				_oGroupTypeConfig[category.Name]= oGroupTypeConfig;
			}
		}

		/// <summary>
		/// Rebuilds the port choices for the given SSL state. If the server list offers ports and
		/// the configured one is not among them, the config is reset right away to 119 (plain) or
		/// 563 (SSL), before any save. With two or more ports the default is removed and the rest
		/// listed sorted; for example SSL off with ports {119, 8080} and current port 8080 lists
		/// 8080 and checks the override box. With fewer than two ports the override is disabled and
		/// cleared.
		/// </summary>
		void EnableDisableSSL(bool bSSLEnabled)
		{
			int nCurrentPort= AppConfig.Instance.GetNntpPort();
			
			Set<int> availablePorts= new Set<int>( NewsServerList.Instance.GetAvailablePorts(bSSLEnabled) );
			if( availablePorts.Count > 0 )
			{
				if( availablePorts.Contains(nCurrentPort) == false )
				{
					nCurrentPort = bSSLEnabled == false ? 119 : 563;
					AppConfig.Instance.SetNntpPort(nCurrentPort);
				}
			}

			comboBox_Port.Items.Clear();

			if( availablePorts.Count >= 2 )
			{
				this.checkBox_overridePort.Enabled = true;

				availablePorts.Remove( bSSLEnabled == false ? 119 : 563 );
				foreach( int port in availablePorts.GetEntriesSortedList() )
				{
					this.comboBox_Port.Items.Add(port);
				}
				
				if( nCurrentPort == 119 || nCurrentPort == 563 )
				{
					this.checkBox_overridePort.Checked = false;
				}
				else
				{
					this.checkBox_overridePort.Checked = true;
					this.comboBox_Port.SelectedItem= nCurrentPort;
				}
			}
			else
			{
				this.checkBox_overridePort.Enabled = false;
				this.checkBox_overridePort.Checked = false;
			}
		}

		/// <summary>
		/// Resolves the port to store: the default for the SSL state, replaced by the combo
		/// selection only when override is enabled, checked and the combo is enabled with an item
		/// selected.
		/// </summary>
		void SetNntpPort()
		{
			int nPort= 119;
			int nSSLPort= 563;

			if( this.checkBox_SSL.Checked == true )
			{
				nPort= nSSLPort;
			}

			if( this.checkBox_overridePort.Enabled == true && this.checkBox_overridePort.Checked == true && this.comboBox_Port.Enabled == true )
			{
				object oPort= this.comboBox_Port.SelectedItem;
				if( oPort != null )
				{
					nPort= (int)oPort;
				}
			}

			// Writes and forces a server-list reload only on a real change, so saving unchanged
			// settings causes no reload.
			if( AppConfig.Instance.GetNntpPort() != nPort )
			{
				AppConfig.Instance.SetNntpPort(nPort);
				NewsServerList.Instance.ForceReload();
			}
		}

		public override void CfgSave()
		{
			AppConfig.Instance.SetDownloadFolderNewsgroup(this.checkBox_downloadToNewsgroupSubfolder.Checked);
			AppConfig.Instance.SetDownloadFolderGarnefen(this.checkBox_downloadToGarnefenSubfolder.Checked);
			AppConfig.Instance.SetDownloadFolder(this.textBox_folder.Text);
			// Called after the new folder has been stored with SetDownloadFolder.
			DownloadFolderWatcher.Instance.Init();
			
			AppConfig.Instance.Set("SpeedLimitUnit", ((Datentyp) this.comboBox_speedlimitunit.SelectedItem)._Value);
			// Non-numeric speed-limit text is stored as 0; an unparsable or missing connection
			// count falls back to 5.
			AppConfig.Instance.Set("SpeedLimitValue", StringUtil.ToInt(this.textBox_speedlimit.Text,0));
			AppConfig.Instance.SetBool("SpeedLimitEnabled", this.checkBox_speedlimit.Checked);
			int nConnections = StringUtil.ToInt((string) this.comboBox_connections.SelectedItem, 5);
			AppConfig.Instance.SetNntpConnections(nConnections);
			// apply chnages
			AppConfig.Instance.InitDownloadSpeed();

			// Connection Speed setzen
			Datentyp2 datSpeed = this.comboBox_connectionSpeed.SelectedItem as Datentyp2;
			AppConfig.Instance.SetConnectionSpeed(datSpeed._Value);

			// The port is resolved before the SSL flag is stored; each step may force its own
			// server-list reload.
			SetNntpPort();

			bool sslEnabled = this.checkBox_SSL.Checked;
			if( AppConfig.Instance.GetEnableSSL() != sslEnabled )
			{
				AppConfig.Instance.SetEnableSSL(sslEnabled);
				NewsServerList.Instance.ForceReload();
			}

			foreach( NewsgroupList.Category category in NewsgroupList.Subscribed.CategoriesFiltered )
			{
				GroupTypeConfig oGroupTypeConfig= (GroupTypeConfig)_oGroupTypeConfig[category.Name];
				if( oGroupTypeConfig != null )
				{
					string sFolder= oGroupTypeConfig.Folder;
					// An empty folder is stored as null rather than as an empty string.
					if( StringUtil.IsEmpty(sFolder) )
						sFolder= null;
					AppConfig.Instance.SetDownloadFolderType(category.Name, sFolder );
					AppConfig.Instance.SetDownloadFolderGarnefenType(category.Name, oGroupTypeConfig.SubGarnefen);
					AppConfig.Instance.SetDownloadFolderNewsgroupType(category.Name, oGroupTypeConfig.SubNewsgroup);
				}
			}

			AppConfig.Instance.Save();
		}

		/// <summary>
		/// Disposes the component container, which owns the tooltip, before the base disposal.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(_components != null)
					_components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Vom Designer generierter Code
		private void InitializeComponent() 
			{
			this._components = new System.ComponentModel.Container();
			this.checkBox_downloadToNewsgroupSubfolder = new System.Windows.Forms.CheckBox();
			this.checkBox_downloadToGarnefenSubfolder = new System.Windows.Forms.CheckBox();
			this.textBox_folder = new System.Windows.Forms.TextBox();
			this.label_folder = new System.Windows.Forms.Label();
			this.comboBox_speedlimitunit = new System.Windows.Forms.ComboBox();
			this.textBox_speedlimit = new System.Windows.Forms.TextBox();
			this.checkBox_speedlimit = new System.Windows.Forms.CheckBox();
			this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
			this.label_connections = new System.Windows.Forms.Label();
			this.comboBox_connections = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.comboBox_connectionSpeed = new System.Windows.Forms.ComboBox();
			this.comboBox_Port = new System.Windows.Forms.ComboBox();
			this.checkBox_overridePort = new System.Windows.Forms.CheckBox();
			this.linkLabel_additionalFolder = new System.Windows.Forms.LinkLabel();
			this.linkLabel_changeDirectory = new System.Windows.Forms.LinkLabel();
			this.checkBox_SSL = new System.Windows.Forms.CheckBox();
			this._oToolTip = new System.Windows.Forms.ToolTip(this._components);
			this.SuspendLayout();
			// 
			// checkBox_downloadToNewsgroupSubfolder
			// 
			this.checkBox_downloadToNewsgroupSubfolder.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBox_downloadToNewsgroupSubfolder.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.checkBox_downloadToNewsgroupSubfolder.Location = new System.Drawing.Point(24, 76);
			this.checkBox_downloadToNewsgroupSubfolder.Name = "checkBox_downloadToNewsgroupSubfolder";
			this.checkBox_downloadToNewsgroupSubfolder.Size = new System.Drawing.Size(540, 24);
			this.checkBox_downloadToNewsgroupSubfolder.TabIndex = 3;
			this.checkBox_downloadToNewsgroupSubfolder.Text = "CONFIG_DOWNLOAD_NEWSGROUP";
			// 
			// checkBox_downloadToGarnefenSubfolder
			// 
			this.checkBox_downloadToGarnefenSubfolder.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBox_downloadToGarnefenSubfolder.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.checkBox_downloadToGarnefenSubfolder.Location = new System.Drawing.Point(24, 100);
			this.checkBox_downloadToGarnefenSubfolder.Name = "checkBox_downloadToGarnefenSubfolder";
			this.checkBox_downloadToGarnefenSubfolder.Size = new System.Drawing.Size(544, 24);
			this.checkBox_downloadToGarnefenSubfolder.TabIndex = 4;
			this.checkBox_downloadToGarnefenSubfolder.Text = "CONFIG_DOWNLOAD_GARNEFEN";
			// 
			// textBox_folder
			// 
			this.textBox_folder.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
			this.textBox_folder.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystemDirectories;
			this.textBox_folder.Location = new System.Drawing.Point(24, 48);
			this.textBox_folder.Name = "textBox_folder";
			this.textBox_folder.Size = new System.Drawing.Size(452, 20);
			this.textBox_folder.TabIndex = 1;
			// 
			// label_folder
			// 
			this.label_folder.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label_folder.Location = new System.Drawing.Point(24, 24);
			this.label_folder.Name = "label_folder";
			this.label_folder.Size = new System.Drawing.Size(480, 20);
			this.label_folder.TabIndex = 22;
			this.label_folder.Text = "CONFIG_DOWNLOAD_FOLDER_:";
			this.label_folder.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// comboBox_speedlimitunit
			// 
			this.comboBox_speedlimitunit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_speedlimitunit.ItemHeight = 13;
			this.comboBox_speedlimitunit.Location = new System.Drawing.Point(76, 236);
			this.comboBox_speedlimitunit.Name = "comboBox_speedlimitunit";
			this.comboBox_speedlimitunit.Size = new System.Drawing.Size(60, 21);
			this.comboBox_speedlimitunit.TabIndex = 9;
			// 
			// textBox_speedlimit
			// 
			this.textBox_speedlimit.Location = new System.Drawing.Point(24, 236);
			this.textBox_speedlimit.Name = "textBox_speedlimit";
			this.textBox_speedlimit.Size = new System.Drawing.Size(48, 20);
			this.textBox_speedlimit.TabIndex = 8;
			// 
			// checkBox_speedlimit
			// 
			this.checkBox_speedlimit.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBox_speedlimit.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.checkBox_speedlimit.Location = new System.Drawing.Point(24, 212);
			this.checkBox_speedlimit.Name = "checkBox_speedlimit";
			this.checkBox_speedlimit.Size = new System.Drawing.Size(448, 24);
			this.checkBox_speedlimit.TabIndex = 7;
			this.checkBox_speedlimit.Text = "CONFIG_DOWNLOAD_SPEEDLIMIT_";
			this.checkBox_speedlimit.CheckedChanged += new System.EventHandler(this.checkBox_speedlimit_CheckedChanged);
			// 
			// label_connections
			// 
			this.label_connections.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label_connections.Location = new System.Drawing.Point(20, 272);
			this.label_connections.Name = "label_connections";
			this.label_connections.Size = new System.Drawing.Size(204, 24);
			this.label_connections.TabIndex = 32;
			this.label_connections.Text = "CONFIG_DOWNLOAD_CONNECTIONS_:";
			this.label_connections.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// comboBox_connections
			// 
			this.comboBox_connections.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_connections.ItemHeight = 13;
			this.comboBox_connections.Location = new System.Drawing.Point(220, 272);
			this.comboBox_connections.Name = "comboBox_connections";
			this.comboBox_connections.Size = new System.Drawing.Size(48, 21);
			this.comboBox_connections.TabIndex = 10;
			this.comboBox_connections.SelectedIndexChanged += new System.EventHandler(this.comboBox_connectionCount_SelectedIndexChanged);
			// 
			// label3
			// 
			this.label3.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label3.Location = new System.Drawing.Point(24, 156);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(348, 24);
			this.label3.TabIndex = 33;
			this.label3.Text = "CONFIG_DOWNLOAD_SPEED_CONNECTION_:";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// comboBox_connectionSpeed
			// 
			this.comboBox_connectionSpeed.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_connectionSpeed.ItemHeight = 13;
			this.comboBox_connectionSpeed.Location = new System.Drawing.Point(24, 180);
			this.comboBox_connectionSpeed.MaxDropDownItems = 12;
			this.comboBox_connectionSpeed.Name = "comboBox_connectionSpeed";
			this.comboBox_connectionSpeed.Size = new System.Drawing.Size(120, 21);
			this.comboBox_connectionSpeed.TabIndex = 6;
			// 
			// checkBox_overridePort
			// 
			this.checkBox_overridePort.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkBox_overridePort.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.checkBox_overridePort.Location = new System.Drawing.Point(20, 304);
			this.checkBox_overridePort.Name = "checkBox_overridePort";
			this.checkBox_overridePort.Size = new System.Drawing.Size(216, 24);
			this.checkBox_overridePort.TabIndex = 11;
			this.checkBox_overridePort.Text = "CONFIG_OVERRIDE_NNTP_PORT";
			this.checkBox_overridePort.CheckedChanged += new System.EventHandler(this.checkBox2_CheckedChanged);
			// 
			// comboBox_Port
			// 
			this.comboBox_Port.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_Port.Enabled = false;
			this.comboBox_Port.ItemHeight = 13;
			this.comboBox_Port.Location = new System.Drawing.Point(224, 304);
			this.comboBox_Port.Name = "comboBox_Port";
			this.comboBox_Port.Size = new System.Drawing.Size(52, 21);
			this.comboBox_Port.TabIndex = 12;
			// 
			// linkLabel_additionalFolder
			// 
			this.linkLabel_additionalFolder.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.linkLabel_additionalFolder.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
			this.linkLabel_additionalFolder.LinkColor = System.Drawing.Color.DarkBlue;
			this.linkLabel_additionalFolder.Location = new System.Drawing.Point(24, 128);
			this.linkLabel_additionalFolder.Name = "linkLabel_additionalFolder";
			this.linkLabel_additionalFolder.Size = new System.Drawing.Size(400, 23);
			this.linkLabel_additionalFolder.TabIndex = 5;
			this.linkLabel_additionalFolder.Text = "CONFIG_DOWNLOAD_ADDITIONAL_FOLDER_MORE";
			this.linkLabel_additionalFolder.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_additionalFolder_LinkClicked);
			// 
			// linkLabel_changeDirectory
			// 
			this.linkLabel_changeDirectory.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.linkLabel_changeDirectory.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
			this.linkLabel_changeDirectory.LinkColor = System.Drawing.Color.DarkBlue;
			this.linkLabel_changeDirectory.Location = new System.Drawing.Point(484, 52);
			this.linkLabel_changeDirectory.Name = "linkLabel_changeDirectory";
			this.linkLabel_changeDirectory.Size = new System.Drawing.Size(100, 16);
			this.linkLabel_changeDirectory.TabIndex = 2;
			this.linkLabel_changeDirectory.Text = "GENERAL_CHANGE_DOTS";
			this.linkLabel_changeDirectory.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_dirlist_LinkClicked);
			// 
			// checkBox_SSL
			// 
			this.checkBox_SSL.AutoSize = true;
			this.checkBox_SSL.Location = new System.Drawing.Point(20, 334);
			this.checkBox_SSL.Name = "checkBox_SSL";
			this.checkBox_SSL.Size = new System.Drawing.Size(198, 17);
			this.checkBox_SSL.TabIndex = 13;
			this.checkBox_SSL.Text = "GENERAL_ENABLE_SSL (Port_560_";
			this.checkBox_SSL.UseVisualStyleBackColor = true;
			this.checkBox_SSL.CheckedChanged += new System.EventHandler(this.checkBox_SSL_CheckedChanged);
			// 
			// ConfigTabDownload
			// 
			this.Controls.Add(this.checkBox_SSL);
			this.Controls.Add(this.linkLabel_changeDirectory);
			this.Controls.Add(this.linkLabel_additionalFolder);
			this.Controls.Add(this.comboBox_connections);
			this.Controls.Add(this.comboBox_Port);
			this.Controls.Add(this.checkBox_overridePort);
			this.Controls.Add(this.comboBox_connectionSpeed);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label_connections);
			this.Controls.Add(this.comboBox_speedlimitunit);
			this.Controls.Add(this.textBox_speedlimit);
			this.Controls.Add(this.checkBox_speedlimit);
			this.Controls.Add(this.checkBox_downloadToNewsgroupSubfolder);
			this.Controls.Add(this.checkBox_downloadToGarnefenSubfolder);
			this.Controls.Add(this.textBox_folder);
			this.Controls.Add(this.label_folder);
			this.Name = "ConfigTabDownload";
			this.Load += new System.EventHandler(this.OnLoad);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// The value box and the unit combo are enabled only while the speed-limit box is checked.
		/// </summary>
		void EnableDisableSpeedLimit()
		{//TextBox_SpeedLimit, ComboBox_SpeedLimit
			this.textBox_speedlimit.Enabled = this.comboBox_speedlimitunit.Enabled = checkBox_speedlimit.Checked;
		}

		private void checkBox_speedlimit_CheckedChanged(object sender, System.EventArgs e)
		{
			EnableDisableSpeedLimit();
		}

		private void OnLoad(object sender, System.EventArgs e)
		{
			// Adjusts the layout of the two label/combo pairs using a Graphics object that is
			// disposed right after.
			using( Graphics g= CreateGraphics() )
			{
				WinUtil.FixLayout( g, this.label_connections, this.comboBox_connections );
				WinUtil.FixLayout( g, this.checkBox_overridePort, this.comboBox_Port );
			}
		}

		/// <summary>
		/// The port combo is usable only while override is checked, which also gates its use in
		/// SetNntpPort.
		/// </summary>
		private void checkBox2_CheckedChanged(object sender, System.EventArgs e)
		{
			this.comboBox_Port.Enabled = this.checkBox_overridePort.Checked;
		}

		private void comboBox_connectionCount_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Shows an informational note the first time the user picks 12 or more connections
			// that differ from the stored count; an unparsable selection counts as 0 and shows
			// nothing.
			int nCurrentConnections = StringUtil.ToInt((string)this.comboBox_connections.SelectedItem, 0);
			if(	nCurrentConnections >= 12 &&
				AppConfig.Instance.GetNntpConnections() != nCurrentConnections &&
				_OverridePortChange == false )
			{
				_OverridePortChange = true;
				MessageBox.Show(
					this,
					(_res["CONFIG_DOWNLOAD_REDUCING_NUMBER_OF_CONNECTIONS_MAY_IMPROVE"] + "\n" + _res["CONFIG_DOWNLOAD_REDUCING_NUMBER_OF_CONNECTIONS_MAY_IMPROVE_ADJUST_PLEASE"]).Trim(),
					(string)_res["Note"],
					MessageBoxButtons.OK,
					MessageBoxIcon.Information);
			}
		}

		/// <summary>
		/// Each entry is deep-copied so the dialog edits only the copy; the copy replaces
		/// _oGroupTypeConfig only on OK, and cancelling leaves the loaded settings untouched.
		/// </summary>
		private void linkLabel_additionalFolder_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			Map<string,GroupTypeConfig> oGroupTypeConfigClone= new Map<string,GroupTypeConfig>();

			foreach( string sGroupTypeConfigKey in _oGroupTypeConfig.Keys )
			{
				oGroupTypeConfigClone.Add(sGroupTypeConfigKey, ((GroupTypeConfig)_oGroupTypeConfig[sGroupTypeConfigKey]).DeepCopy());
			}

			using( AdditionalFolderConfigForm formAdditionalFolderConfig= new AdditionalFolderConfigForm(oGroupTypeConfigClone) )
			if( formAdditionalFolderConfig.ShowDialog(this) == DialogResult.OK )
			{
				_oGroupTypeConfig= oGroupTypeConfigClone;
			}
		}

		/// <summary>
		/// Opens the folder browser at the current text and copies the chosen path back only on OK.
		/// </summary>
		private void linkLabel_dirlist_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			this.folderBrowserDialog.SelectedPath= this.textBox_folder.Text;
			if( this.folderBrowserDialog.ShowDialog() == DialogResult.OK )
			{
				this.textBox_folder.Text= this.folderBrowserDialog.SelectedPath;
			}
		}

		/// <summary>
		/// Toggling SSL rebuilds the port list for the new state, which may also reset the stored
		/// port.
		/// </summary>
		private void checkBox_SSL_CheckedChanged(object sender, System.EventArgs e)
		{
			EnableDisableSSL(this.checkBox_SSL.Checked);
		}
	}
}
