/*
 * Loads the download folder, speed limit, connection count, connection speed, port and SSL
 * settings from AppConfig into WinForms controls, and writes them back on save. CfgLoad fills the
 * controls and a per-category folder map. CfgSave reads the controls back, re-initialises the
 * download folder watcher and saves the config. The port controls are rebuilt by UpdatePortList
 * whenever the SSL checkbox changes. SavePort turns the checkbox and combo state into one port
 * number. Per-category folders are edited in a separate dialog and replace folderConfigs only when
 * that dialog returns OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using NntpApp.util;
using NntpApp.nntp.server;

namespace NntpApp.nntp.config {
	public class ConfigTabDownload : ConfigTab {
		private static XResource resource = new XResource("NntpApp.nntp.config.resource.ConfigTabDownload");
		/// <summary>
		/// Keyed by category code, one entry per category except BASE; filled by CfgLoad, replaced
		/// by OnLocalFoldersClicked and written out by CfgSave.
		/// </summary>
		private Map<string, GroupTypeConfig> folderConfigs = new Map<string, GroupTypeConfig>();
		private CheckBox checkBoxNewsgroup, checkBoxGarnefen;
		private TextBox textBoxFolder, textBoxSpeedLimit;
		private Label labelDownloadFolder, labelNntpConnections, labelConnectionSpeed;
		private ComboBox comboSpeedLimitUnit, comboConnectionSpeed, comboNntpConnections, comboSecondaryPort;
		private LinkLabel labelLocalFolders, linkLabelSelFolder;
		private FolderBrowserDialog folderBrowserDialog;
		private CheckBox checkBoxSpeedLimit, checkBoxSecondaryPort, checkBoxSecure;
		private ToolTip toolTip;
		private IContainer components = null;
		/// <summary>
		/// Keeps the 12-or-more connections warning to at most one showing per tab instance.
		/// </summary>
		private bool connectionWarningShown = false;
		private ConfigTarget configTarget;
		/// <summary>
		/// Item for the connection speed combo: ToString supplies the displayed text and value is
		/// what gets stored as the connection speed.
		/// </summary>
		private class SpeedEntry {
			public int value = 0;
			public string text;
			public SpeedEntry(string text, int value) { this.text = text; this.value = value; }
			public override string ToString() { return text; }
		}
		/// <summary>
		/// The value is what gets stored as the speed limit unit: 0 for KByte/s and 1 for MByte/s.
		/// CfgLoad selects one of these two shared instances by reference, which works because the
		/// combo holds these exact objects.
		/// </summary>
		private class SpeedUnit {
			private string text;
			public int value;
			public static readonly SpeedUnit KBytePerSecond = new SpeedUnit("KByte/s", 0);
			public static readonly SpeedUnit MBytePerSecond = new SpeedUnit("MByte/s", 1);
			public SpeedUnit(string text, int value) { this.text = text; this.value = value; }
			public override string ToString() { return text; }
		}

		public ConfigTabDownload() {
			InitializeComponent();
			comboSpeedLimitUnit.Items.Add(SpeedUnit.KBytePerSecond);
			comboSpeedLimitUnit.Items.Add(SpeedUnit.MBytePerSecond);
			// Must run before CfgLoad, which searches these items for the stored speed.
			InitSpeedList();
			WinUtil.Translate(resource, new Control[] {
				labelDownloadFolder, linkLabelSelFolder, checkBoxNewsgroup, checkBoxGarnefen, labelLocalFolders, labelConnectionSpeed, checkBoxSpeedLimit, labelNntpConnections, checkBoxSecondaryPort
			});
			string msgSame = resource["ConfigTabDownloadPortSameAsSSL"];
			toolTip.SetToolTip(checkBoxSecondaryPort, msgSame);
			toolTip.SetToolTip(comboSecondaryPort, msgSame);
			checkBoxSecure.Text = resource["ConfigTabDownloadEnableSSL"];
		}

		private void InitSpeedList() {
			// 125 bytes per second equals one kilobit per second (1000 bits / 8), so "56k Modem"
			// stores 125 * 56 = 7000. The first entry, blank with value 0, is the fallback
			// selection.
			int kbit = 125;
			SpeedEntry[] speedt = new SpeedEntry[] {
				new SpeedEntry("", 0),
				new SpeedEntry("56k Modem", kbit *56),
				new SpeedEntry("64k ISDN", kbit *64),
				new SpeedEntry("Single ISDN", kbit *768),
				new SpeedEntry("Double ISDN", kbit *1000),
				new SpeedEntry("Triple ISDN", kbit *1536),
				new SpeedEntry("xDSL 2M", kbit *2000),
				new SpeedEntry("xDSL 3M", kbit *3000),
				new SpeedEntry("xDSL 4M", kbit *4000),
				new SpeedEntry("xDSL 5M", kbit *5000),
				new SpeedEntry("xDSL 6M", kbit *6000),
				new SpeedEntry("xDSL 8M", kbit *8000),
				new SpeedEntry("xDSL 10M", kbit *10000),
				new SpeedEntry("xDSL 16M", kbit *16000),
				new SpeedEntry("xDSL 20M", kbit *20000),
				new SpeedEntry("xDSL 25M", kbit *25000),
				new SpeedEntry("xDSL 26M", kbit *26000),
				new SpeedEntry("xDSL 30M", kbit *30000),
				new SpeedEntry("xDSL 32M", kbit *32000),
				new SpeedEntry("xDSL 50M", kbit *50000),
				new SpeedEntry("xDSL 100M", kbit *100000)
			};
			foreach(SpeedEntry s in speedt) {
				comboConnectionSpeed.Items.Add(s);
			}
		}

		public void SetConfigTarget(ConfigTarget target) {
			configTarget = target;
		}

		/// <summary>
		/// A disabled text box cannot take focus, so focus stays on the checkbox while the limit is
		/// off.
		/// </summary>
		public override void CfgSelected() {
			if (configTarget == ConfigTarget.ServerSpeed) {
				checkBoxSpeedLimit.Focus();
				if (checkBoxSpeedLimit.Checked) textBoxSpeedLimit.Focus();
			}
		}

		public override void CfgLoad() {
			textBoxFolder.Text = AppConfig.Instance.GetDownloadFolder();
			checkBoxNewsgroup.Checked = AppConfig.Instance.GetDownloadFolderNewsgroup();
			checkBoxGarnefen.Checked = AppConfig.Instance.GetDownloadFolderGarnefen();
			int index = AppConfig.Instance.GetSpeedLimitUnit();
			if (index == 0) {
				comboSpeedLimitUnit.SelectedItem = SpeedUnit.KBytePerSecond;
			} else {
				comboSpeedLimitUnit.SelectedItem = SpeedUnit.MBytePerSecond;
			}
			textBoxSpeedLimit.Text = AppConfig.Instance.GetSpeedLimitValue().ToString();
			checkBoxSpeedLimit.Checked = AppConfig.Instance.GetSpeedLimitEnabled();
			// Called explicitly because CheckedChanged fires only when the value actually changes,
			// so the enable state would otherwise go stale when it doesn't.
			UpdateSpeedLimitControls();
			int maxconn = 30;
			int conn = AppConfig.Instance.GetNntpConnections();
			for(int i = 1; i <= maxconn; i++) {
				comboNntpConnections.Items.Add(i.ToString());
			}
			// Selecting the stored count raises OnNntpConnectionsChanged, but that handler sees no
			// difference from the stored value and shows no warning.
			comboNntpConnections.SelectedItem = conn.ToString();
			int kbps = AppConfig.Instance.GetConnectionSpeed();
			bool matched = false;
			for(int i = 0; i < comboConnectionSpeed.Items.Count; i++) {
				if (((SpeedEntry)comboConnectionSpeed.Items[i]).value == kbps) {
					matched = true;
					comboConnectionSpeed.SelectedIndex = i;
					break;
				}
			}
			// Runs before the SSL checkbox is set; setting Checked to a new value then calls
			// UpdatePortList again through OnSecureCheckedChanged.
			UpdatePortList(AppConfig.Instance.GetEnableSSL());
			checkBoxSecure.Enabled = NewsServerList.Instance.GetSSLAvailable();
			checkBoxSecure.Checked = AppConfig.Instance.GetEnableSSL();
			if (matched == false) { comboConnectionSpeed.SelectedIndex = 0; }

			foreach (ServerCategory category in ServerCategory.List) {
				if (category.Code == "BASE") continue;
				GroupTypeConfig config = new GroupTypeConfig();
				config.Folder = AppConfig.Instance.GetDownloadFolderType(category.Code);
				config.SubGarnefen = AppConfig.Instance.GetDownloadFolderGarnefenType(category.Code);
				config.SubNewsgroup = AppConfig.Instance.GetDownloadFolderNewsgroupType(category.Code);
				folderConfigs[category.Code] = config;
			}
		}

		/// <summary>
		/// If the server list offers ports but not the stored one, the stored port is reset to 563
		/// or 119 and written to config at once. It is not held until save. Example with SSL off
		/// and ports {119, 80, 8000}: 119 is removed, the combo lists 80 and 8000, and a stored
		/// 8000 checks the box and selects 8000. With an empty port set, the stored port is kept.
		/// </summary>
		private void UpdatePortList(bool enableSSL) {
			int port = AppConfig.Instance.GetNntpPort();
			Set<int> setPort = new Set<int>(NewsServerList.Instance.GetAvailablePorts(enableSSL));
			if (setPort.Count > 0 && setPort.Contains(port) == false) {
				// Not available, fix config forcely...
				port = enableSSL ? 563 : 119;
				AppConfig.Instance.SetNntpPort(port);
			}

			comboSecondaryPort.Items.Clear();
			if (setPort.Count >= 2) {
				checkBoxSecondaryPort.Enabled = true;
				setPort.Remove(enableSSL ? 563 : 119);
				foreach(int nCurPort2 in setPort.GetEntriesSortedList()) {
					comboSecondaryPort.Items.Add(nCurPort2);
				}
				if (port == 119 || port == 563) {
					checkBoxSecondaryPort.Checked = false;
				} else {
					checkBoxSecondaryPort.Checked = true;
					comboSecondaryPort.SelectedItem = port;
				}
			} else {
				checkBoxSecondaryPort.Enabled = false;
				checkBoxSecondaryPort.Checked = false;
			}
		}

		/// <summary>
		/// The alternate port is used only when both alternate controls are enabled, the checkbox
		/// is checked and an item is selected. Otherwise the SSL choice gives 563 or 119. The
		/// server list reloads only on a real change.
		/// </summary>
		private void SavePort() {
			int port = (checkBoxSecure.Checked) ? 563 : 119;
			if (checkBoxSecondaryPort.Enabled && checkBoxSecondaryPort.Checked && comboSecondaryPort.Enabled) {
				object portObj = comboSecondaryPort.SelectedItem;
				if (portObj != null) port = (int)portObj;
			}
			if (AppConfig.Instance.GetNntpPort() != port) {
				AppConfig.Instance.SetNntpPort(port);
				NewsServerList.Instance.ForceReload();
			}
		}

		public override void CfgSave() {
			AppConfig.Instance.SetDownloadFolderNewsgroup(checkBoxNewsgroup.Checked);
			AppConfig.Instance.SetDownloadFolderGarnefen(checkBoxGarnefen.Checked);
			AppConfig.Instance.SetDownloadFolder(textBoxFolder.Text);
			DownloadFolderWatcher.Instance.Init(AppConfig.Instance.GetDownloadFolder());
			AppConfig.Instance.Set(AppConfig.NNTP_SPEEDLIMIT_UNIT, ((SpeedUnit)comboSpeedLimitUnit.SelectedItem).value);
			// Text that does not parse as a number is stored as 0.
			AppConfig.Instance.Set(AppConfig.NNTP_SPEEDLIMIT_VALUE, StringUtil.ToInt(textBoxSpeedLimit.Text, 0));
			AppConfig.Instance.SetBool(AppConfig.NNTP_SPEEDLIMIT_ENABLED, checkBoxSpeedLimit.Checked);
			// Falls back to 5 connections if the selection is null or does not parse.
			int conn = StringUtil.ToInt((string)comboNntpConnections.SelectedItem, 5);
			AppConfig.Instance.SetNntpConnections(conn);
			// Called after the speed limit and connection count have been written.
			AppConfig.Instance.InitDownloadSpeed();
			SpeedEntry speedt = (SpeedEntry)comboConnectionSpeed.SelectedItem;
			AppConfig.Instance.SetConnectionSpeed(speedt.value);
			// Runs before the SSL flag is written, so one save may trigger two server list
			// reloads.
			SavePort();
			bool sslEnabled = checkBoxSecure.Checked;
			if (AppConfig.Instance.GetEnableSSL() != sslEnabled) {
				AppConfig.Instance.SetEnableSSL(sslEnabled);
				NewsServerList.Instance.ForceReload();
			}

			foreach(ServerCategory category in ServerCategory.List) {
				if (category.Code == "BASE") continue;
				GroupTypeConfig config = folderConfigs[category.Code];
				// Entries that come back null are skipped. An empty folder is stored as null.
				if (config != null) {
					string folder = config.Folder;
					if (StringUtil.IsEmpty(folder)) folder = null;
					AppConfig.Instance.SetDownloadFolderType(category.Code, folder);
					AppConfig.Instance.SetDownloadFolderGarnefenType(category.Code, config.SubGarnefen);
					AppConfig.Instance.SetDownloadFolderNewsgroupType(category.Code, config.SubNewsgroup);
				}
			}
			AppConfig.Instance.Save();
		}

		private void InitializeComponent() {
			this.components = new Container();
			this.checkBoxNewsgroup = new CheckBox();
			this.checkBoxGarnefen = new CheckBox();
			this.textBoxFolder = new TextBox();
			this.labelDownloadFolder = new Label();
			this.comboSpeedLimitUnit = new ComboBox();
			this.textBoxSpeedLimit = new TextBox();
			this.checkBoxSpeedLimit = new CheckBox();
			this.folderBrowserDialog = new FolderBrowserDialog();
			this.labelNntpConnections = new Label();
			this.comboNntpConnections = new ComboBox();
			this.labelConnectionSpeed = new Label();
			this.comboConnectionSpeed = new ComboBox();
			this.checkBoxSecondaryPort = new CheckBox();
			this.comboSecondaryPort = new ComboBox();
			this.labelLocalFolders = new LinkLabel();
			this.linkLabelSelFolder = new LinkLabel();
			this.checkBoxSecure = new CheckBox();
			this.toolTip = new ToolTip(this.components);
			base.SuspendLayout();
			// checkBoxNewsgroup
			this.checkBoxNewsgroup.FlatStyle = FlatStyle.System;
			this.checkBoxNewsgroup.ImeMode = ImeMode.NoControl;
			this.checkBoxNewsgroup.Location = new Point(24, 76);
			this.checkBoxNewsgroup.Name = "checkBoxNewsgroup";
			this.checkBoxNewsgroup.Size = new Size(540, 24);
			this.checkBoxNewsgroup.TabIndex = 3;
			this.checkBoxNewsgroup.Text = "Group directory for Newsgroup type";
			// checkBoxGarnefen
			this.checkBoxGarnefen.FlatStyle = FlatStyle.System;
			this.checkBoxGarnefen.ImeMode = ImeMode.NoControl;
			this.checkBoxGarnefen.Location = new Point(24, 100);
			this.checkBoxGarnefen.Name = "checkBoxGarnefen";
			this.checkBoxGarnefen.Size = new Size(544, 24);
			this.checkBoxGarnefen.TabIndex = 4;
			this.checkBoxGarnefen.Text = "Group directory for Garnefen type";
			// textBoxFolder
			this.textBoxFolder.AutoCompleteMode = AutoCompleteMode.Suggest;
			this.textBoxFolder.AutoCompleteSource = AutoCompleteSource.FileSystemDirectories;
			this.textBoxFolder.Location = new Point(24, 48);
			this.textBoxFolder.Name = "textBoxFolder";
			this.textBoxFolder.Size = new Size(452, 20);
			this.textBoxFolder.TabIndex = 1;
			// labelDownloadFolder
			this.labelDownloadFolder.ImeMode = ImeMode.NoControl;
			this.labelDownloadFolder.Location = new Point(24, 24);
			this.labelDownloadFolder.Name = "labelDownloadFolder";
			this.labelDownloadFolder.Size = new Size(480, 20);
			this.labelDownloadFolder.TabIndex = 22;
			this.labelDownloadFolder.Text = "Default download folder";
			this.labelDownloadFolder.TextAlign = ContentAlignment.MiddleLeft;
			// comboSpeedLimitUnit
			this.comboSpeedLimitUnit.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboSpeedLimitUnit.ItemHeight = 13;
			this.comboSpeedLimitUnit.Location = new Point(76, 236);
			this.comboSpeedLimitUnit.Name = "comboSpeedLimitUnit";
			this.comboSpeedLimitUnit.Size = new Size(60, 21);
			this.comboSpeedLimitUnit.TabIndex = 9;
			// textBoxSpeedLimit
			this.textBoxSpeedLimit.Location = new Point(24, 236);
			this.textBoxSpeedLimit.Name = "textBoxSpeedLimit";
			this.textBoxSpeedLimit.Size = new Size(48, 20);
			this.textBoxSpeedLimit.TabIndex = 8;
			// checkBoxSpeedLimit
			this.checkBoxSpeedLimit.FlatStyle = FlatStyle.System;
			this.checkBoxSpeedLimit.ImeMode = ImeMode.NoControl;
			this.checkBoxSpeedLimit.Location = new Point(24, 212);
			this.checkBoxSpeedLimit.Name = "checkBoxSpeedLimit";
			this.checkBoxSpeedLimit.Size = new Size(448, 24);
			this.checkBoxSpeedLimit.TabIndex = 7;
			this.checkBoxSpeedLimit.Text = "Enable speed limit";
			this.checkBoxSpeedLimit.CheckedChanged += new EventHandler(OnSpeedLimitCheckedChanged);
			// labelNntpConnections
			this.labelNntpConnections.ImeMode = ImeMode.NoControl;
			this.labelNntpConnections.Location = new Point(20, 272);
			this.labelNntpConnections.Name = "labelNntpConnections";
			this.labelNntpConnections.Size = new Size(204, 24);
			this.labelNntpConnections.TabIndex = 32;
			this.labelNntpConnections.Text = "Maximum connections";
			this.labelNntpConnections.TextAlign = ContentAlignment.MiddleLeft;
			// comboNntpConnections
			this.comboNntpConnections.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboNntpConnections.ItemHeight = 13;
			this.comboNntpConnections.Location = new Point(220, 272);
			this.comboNntpConnections.Name = "comboNntpConnections";
			this.comboNntpConnections.Size = new Size(48, 21);
			this.comboNntpConnections.TabIndex = 10;
			this.comboNntpConnections.SelectedIndexChanged += new EventHandler(OnNntpConnectionsChanged);
			// labelConnectionSpeed
			this.labelConnectionSpeed.ImeMode = ImeMode.NoControl;
			this.labelConnectionSpeed.Location = new Point(24, 156);
			this.labelConnectionSpeed.Name = "labelConnectionSpeed";
			this.labelConnectionSpeed.Size = new Size(348, 24);
			this.labelConnectionSpeed.TabIndex = 33;
			this.labelConnectionSpeed.Text = "Connection speed limit (unused)";
			this.labelConnectionSpeed.TextAlign = ContentAlignment.MiddleLeft;
			// comboConnectionSpeed
			this.comboConnectionSpeed.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboConnectionSpeed.ItemHeight = 13;
			this.comboConnectionSpeed.Location = new Point(24, 180);
			this.comboConnectionSpeed.MaxDropDownItems = 12;
			this.comboConnectionSpeed.Name = "comboConnectionSpeed";
			this.comboConnectionSpeed.Size = new Size(120, 21);
			this.comboConnectionSpeed.TabIndex = 6;
			// checkBoxSecondaryPort
			this.checkBoxSecondaryPort.FlatStyle = FlatStyle.System;
			this.checkBoxSecondaryPort.ImeMode = ImeMode.NoControl;
			this.checkBoxSecondaryPort.Location = new Point(20, 304);
			this.checkBoxSecondaryPort.Name = "checkBoxSecondaryPort";
			this.checkBoxSecondaryPort.Size = new Size(216, 24);
			this.checkBoxSecondaryPort.TabIndex = 11;
			this.checkBoxSecondaryPort.Text = "Use alternate port";
			this.checkBoxSecondaryPort.CheckedChanged += new EventHandler(OnSecondaryPortCheckedChanged);
			// comboSecondaryPort
			this.comboSecondaryPort.DropDownStyle = ComboBoxStyle.DropDownList;
			this.comboSecondaryPort.Enabled = false;
			this.comboSecondaryPort.ItemHeight = 13;
			this.comboSecondaryPort.Location = new Point(224, 304);
			this.comboSecondaryPort.Name = "comboSecondaryPort";
			this.comboSecondaryPort.Size = new Size(52, 21);
			this.comboSecondaryPort.TabIndex = 12;
			// labelLocalFolders
			this.labelLocalFolders.ImeMode = ImeMode.NoControl;
			this.labelLocalFolders.LinkArea = new LinkArea(0, 0);
			this.labelLocalFolders.LinkColor = Color.DarkBlue;
			this.labelLocalFolders.Location = new Point(24, 128);
			this.labelLocalFolders.Name = "labelLocalFolders";
			this.labelLocalFolders.Size = new Size(400, 23);
			this.labelLocalFolders.TabIndex = 5;
			this.labelLocalFolders.Text = "Manage per plugin local folders";
			this.labelLocalFolders.LinkClicked += new LinkLabelLinkClickedEventHandler(OnLocalFoldersClicked);
			// linkLabelSelFolder
			this.linkLabelSelFolder.ImeMode = ImeMode.NoControl;
			this.linkLabelSelFolder.LinkArea = new LinkArea(0, 0);
			this.linkLabelSelFolder.LinkColor = Color.DarkBlue;
			this.linkLabelSelFolder.Location = new Point(484, 52);
			this.linkLabelSelFolder.Name = "linkLabelSelFolder";
			this.linkLabelSelFolder.Size = new Size(100, 16);
			this.linkLabelSelFolder.TabIndex = 2;
			this.linkLabelSelFolder.Text = "Choose folder...";
			this.linkLabelSelFolder.LinkClicked += new LinkLabelLinkClickedEventHandler(OnSelectFolderClicked);
			// checkBoxSecure
			this.checkBoxSecure.AutoSize = true;
			this.checkBoxSecure.Location = new Point(20, 334);
			this.checkBoxSecure.Name = "checkBoxSecure";
			this.checkBoxSecure.Size = new Size(198, 17);
			this.checkBoxSecure.TabIndex = 13;
			this.checkBoxSecure.Text = "Use encrypted connection if possible";
			this.checkBoxSecure.UseVisualStyleBackColor = true;
			this.checkBoxSecure.CheckedChanged += new EventHandler(OnSecureCheckedChanged);
			// ConfigTabDownload
			base.Controls.Add(this.checkBoxSecure);
			base.Controls.Add(this.linkLabelSelFolder);
			base.Controls.Add(this.labelLocalFolders);
			base.Controls.Add(this.comboNntpConnections);
			base.Controls.Add(this.comboSecondaryPort);
			base.Controls.Add(this.checkBoxSecondaryPort);
			base.Controls.Add(this.comboConnectionSpeed);
			base.Controls.Add(this.labelConnectionSpeed);
			base.Controls.Add(this.labelNntpConnections);
			base.Controls.Add(this.comboSpeedLimitUnit);
			base.Controls.Add(this.textBoxSpeedLimit);
			base.Controls.Add(this.checkBoxSpeedLimit);
			base.Controls.Add(this.checkBoxNewsgroup);
			base.Controls.Add(this.checkBoxGarnefen);
			base.Controls.Add(this.textBoxFolder);
			base.Controls.Add(this.labelDownloadFolder);
			base.Name = "ConfigTabDownload";
			base.Load += new EventHandler(OnTabLoad);
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		/// <summary>
		/// Only enables or disables the entry controls; their values are still saved while
		/// disabled.
		/// </summary>
		private void UpdateSpeedLimitControls() {
			bool enableSpeedLimit = checkBoxSpeedLimit.Checked;
			textBoxSpeedLimit.Enabled = enableSpeedLimit;
			comboSpeedLimitUnit.Enabled = enableSpeedLimit;
		}

		private void OnSpeedLimitCheckedChanged(object sender, EventArgs e) {
			UpdateSpeedLimitControls();
		}

		/// <summary>
		/// The Graphics object is created from this tab and disposed right after both layout
		/// adjustments.
		/// </summary>
		private void OnTabLoad(object sender, EventArgs e) {
			using (Graphics g = this.CreateGraphics()) {
				WinUtil.FixLayout(g, labelNntpConnections, comboNntpConnections);
				WinUtil.FixLayout(g, checkBoxSecondaryPort, comboSecondaryPort);
			}
		}

		private void OnSecondaryPortCheckedChanged(object sender, EventArgs e) {
			comboSecondaryPort.Enabled = checkBoxSecondaryPort.Checked;
		}

		private void OnNntpConnectionsChanged(object sender, EventArgs e) {
			int n = StringUtil.ToInt((string)comboNntpConnections.SelectedItem, 0);
			// Fires on any selection of 12 or more that differs from the stored count. The flag
			// stops the message from showing again.
			if (n >= 12 && AppConfig.Instance.GetNntpConnections() != n && connectionWarningShown == false) {
				connectionWarningShown = true;
				string msg = resource["ConfigTabDownloadMessage12ormore"] + "\n\n" + resource["ConfigTabDownloadPleaseTryAgain"];
				MessageBox.Show(this, msg.Trim(), resource["ConfigTabDownloadNetworkUsageWarning"], MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
		}

		private void OnLocalFoldersClicked(object sender, LinkLabelLinkClickedEventArgs e) {
			// The dialog edits a new map built from folderConfigs. The field is replaced only when
			// the dialog returns OK.
			Map<string, GroupTypeConfig> typeFolders = new Map<string, GroupTypeConfig>(folderConfigs);
			using (AdditionalFolderConfigForm form = new AdditionalFolderConfigForm(typeFolders)) {
				if (form.ShowDialog(this) == DialogResult.OK) {
					folderConfigs = typeFolders;
				}
			}
		}

		private void OnSelectFolderClicked(object sender, LinkLabelLinkClickedEventArgs e) {
			// The dialog opens at the current text, and the text changes only on OK.
			folderBrowserDialog.SelectedPath = textBoxFolder.Text;
			if (folderBrowserDialog.ShowDialog() == DialogResult.OK) {
				textBoxFolder.Text = folderBrowserDialog.SelectedPath;
			}
		}

		private void OnSecureCheckedChanged(object sender, EventArgs e) {
			// Rebuilding for the new SSL state may rewrite the stored port, as described in
			// UpdatePortList.
			UpdatePortList(checkBoxSecure.Checked);
		}

		protected override void Dispose(bool disposing) {
			// Disposing components also disposes the tooltip created with that container.
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
