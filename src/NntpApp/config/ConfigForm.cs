/*
 * Runs a settings dialog that holds ConfigTab pages keyed by ConfigTabID and shows one page at a
 * time over the area of a hidden content panel. Subclasses fill configTabs in DoInitConfigTabs and
 * add toolbar buttons in InitToolbar, and the constructor calls both after the designer controls
 * exist. Leaving a page calls its CfgSwitch. A page gets CfgLoad once and CfgSelected on every
 * show. OK runs CfgValidate, CfgSave and CfgFinished over loaded pages in three passes and stops
 * at the first exception. DoShow reuses the dialog in the static Instance while it is not
 * disposed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.controls;
using NntpApp.nntp;
using NntpApp.nntp.config;
using NntpApp.util;

namespace NntpApp.config {
	#region ConfigForm
	public abstract class ConfigForm : Form {
		protected static XResource resources = new XResource("Config");
		/// <summary>
		/// Set by the constructor and cleared when the form closes; DoShow and SendToBackground act
		/// on it only while it is set and not disposed.
		/// </summary>
		static ConfigForm Instance = null;
		private ConfigTab currentTab = null;
		/// <summary>
		/// Filled by subclasses; SwitchTo, DoShow and the toolbar handlers index it directly, so
		/// every id they name must be present.
		/// </summary>
		protected Map<ConfigTabID, ConfigTab> configTabs = new Map<ConfigTabID, ConfigTab>();
		/// <summary>
		/// Pages whose CfgLoad completed; Save touches only these, so a page the user never opened
		/// is neither validated nor saved.
		/// </summary>
		private Set<ConfigTab> loadedTabs = new Set<ConfigTab>();
		/// <summary>
		/// Closing an error box reactivates the form, which runs CfgSelected again; this flag shows
		/// a repeating failure once, until a later activation succeeds.
		/// </summary>
		private bool activationErrorShown = false;
		/// <summary>
		/// Lets OpenTab uncheck the old page's button and check the new one.
		/// </summary>
		protected Map<ConfigTabID, XToolbarItem> tabIDToToolbarItem = new Map<ConfigTabID, XToolbarItem>();
		private PlaceholderButton buttonOK;
		private PlaceholderButton buttonCancel;
		protected XToolbarBase toolbar;
		private Panel contentPanel;
		private HDividerControl2 hDividerControl;
		private Container components;
		//---------------------------------------------------------------------------
		public ConfigForm() {
			// Any setup failure is logged and swallowed, so the form can still be returned and
			// shown partly built.
			try {
				//
				Instance = this;
				InitializeComponent();
				//
				Icon = WinUtil.MainWindow.GetIcon();
				Text = resources.Title;
				buttonCancel.Text = resources.Cancel;
				buttonOK.Text = resources.OK;
				//
				InitConfigTabs();
				//
				toolbar = (XToolbarBase) GraphicsUtil.ReplacePlaceholderControl(this, toolbar, CreateToolbar());
				toolbar.Visible = true;
				InitToolbar();
				//
				WinUtil.InitColors(this);
				//
			} catch (Exception e) {
				AppLog.Log("ConfigForm", e);
			}
		}
		//-----------------------------------------------------------------------------
		public virtual XToolbarBase CreateToolbar() {
			return new XToolbar();
		}
		//-----------------------------------------------------------------------------
		public virtual void DoInitConfigTabs() {
		}
		//-----------------------------------------------------------------------------
		private void InitConfigTabs() {
			// Pages are stamped with their key and added hidden as direct children of the form,
			// not of contentPanel.
			DoInitConfigTabs();
			//
			foreach (ConfigTabID cfgTabID in configTabs.Keys) {
				ConfigTab tab = configTabs[cfgTabID];
				tab.TabID = cfgTabID;
				tab.Visible = false;
				Controls.Add(tab);
			}
		}
		//-----------------------------------------------------------------------------
		public virtual void InitToolbar() {
		}
		//---------------------------------------------------------------------------
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		//-----------------------------------------------------------------------------
		#region Windows Form Designer generated code
		private void InitializeComponent() {
			this.buttonOK = new NntpApp.controls.PlaceholderButton();
			this.buttonCancel = new NntpApp.controls.PlaceholderButton();
			this.toolbar = new NntpApp.controls.XToolbarBase();
			this.contentPanel = new System.Windows.Forms.Panel();
			this.hDividerControl = new NntpApp.controls.HDividerControl2();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonOK.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.buttonOK.Location = new System.Drawing.Point(464, 433);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(79, 23);
			this.buttonOK.TabIndex = 2;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.buttonCancel.Location = new System.Drawing.Point(546, 433);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(79, 23);
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// toolbar
			// 
			this.toolbar.BoundsSpacing = 2;
			this.toolbar.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.toolbar.Location = new System.Drawing.Point(0, 0);
			this.toolbar.ItemSpacing = 10;
			this.toolbar.MarginBottom = 5;
			this.toolbar.MarginLeft = 10;
			this.toolbar.MarginRight = 10;
			this.toolbar.MarginTop = 5;
			this.toolbar.Name = "toolbar";
			this.toolbar.Size = new System.Drawing.Size(636, 56);
			this.toolbar.TabIndex = 4;
			this.toolbar.TabStop = false;
			// 
			// contentPanel
			// 
			this.contentPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.contentPanel.Location = new System.Drawing.Point(4, 60);
			this.contentPanel.Name = "contentPanel";
			this.contentPanel.Size = new System.Drawing.Size(628, 364);
			this.contentPanel.TabIndex = 1;
			this.contentPanel.Visible = false;
			// 
			// hDividerControl
			// 
			this.hDividerControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.hDividerControl.Location = new System.Drawing.Point(0, 56);
			this.hDividerControl.Name = "hDividerControl";
			this.hDividerControl.Size = new System.Drawing.Size(636, 3);
			this.hDividerControl.TabIndex = 6;
			// 
			// ConfigForm
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(634, 464);
			this.Controls.Add(this.hDividerControl);
			this.Controls.Add(this.contentPanel);
			this.Controls.Add(this.toolbar);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConfigForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Settings";
			this.Load += new System.EventHandler(this.ConfigForm_Load);
			this.Closed += new System.EventHandler(this.ConfigForm_Closed);
			this.Activated += new System.EventHandler(this.ConfigForm_Activated);
			this.ResumeLayout(false);

		}
		#endregion
		//-----------------------------------------------------------------------------
		void buttonCancel_Click(object sender, EventArgs e) {
			Close();
		}
		//-----------------------------------------------------------------------------
		void buttonOK_Click(object sender, EventArgs e) {
			// On failure the dialog stays open on the failing page.
			if (Save()) {
				Close();
			}
		}
		//-----------------------------------------------------------------------------
		public bool Save() {
			// Each catch clears the busy state before ShowError so the message box is not shown
			// under a busy cursor; finally clears it again.
			WinUtil.SetBusy(this, true);
			try {
				// make sure all data is valid
				foreach (ConfigTab cfgTab in configTabs.Values) {
					if (loadedTabs.Contains(cfgTab)) {
						try {
							cfgTab.CfgValidate();
						} catch (Exception e) {
							WinUtil.SetBusy(this, false);
							ShowError(cfgTab, e);
							return false;
						}
					}
				}
				// save each config tab
				foreach (ConfigTab cfgTab in configTabs.Values) {
					if (loadedTabs.Contains(cfgTab)) {
						try {
							cfgTab.CfgSave();
						} catch (Exception e) {
							WinUtil.SetBusy(this, false);
							ShowError(cfgTab, e);
							return false;
						}
					}
				}
				// notify
				foreach (ConfigTab cfgTab in configTabs.Values) {
					if (loadedTabs.Contains(cfgTab)) {
						try {
							cfgTab.CfgFinished();
						} catch (Exception e) {
							WinUtil.SetBusy(this, false);
							ShowError(cfgTab, e);
							return false;
						}
					}
				}
			} finally {
				WinUtil.SetBusy(this, false);
			}
			return true;
		}
		//-----------------------------------------------------------------------------
		void ConfigForm_Closed(object sender, EventArgs e) {
			// Cleared so the next DoShow builds a fresh form rather than reusing a disposed one.
			ConfigForm.Instance = null;
			Dispose(true);
		}
		//-----------------------------------------------------------------------------
		void ShowError(ConfigTab tab, Exception e) {
			// Brings the failing page forward; if the current page refuses to be left, its own
			// error is shown instead.
			OpenTab(tab);
			String msg = e.Message;
			Control ctl = null;
			if (e is ConfigException) {
				ctl = ((ConfigException) e).Control;
			}
			// Focusing before and after the box leaves the named control focused once the box is
			// dismissed.
			if (ctl != null) {
				ctl.Focus();
			}
			// An empty message shows no box; the page switch and focus still happen.
			if (StringUtil.IsNotEmpty(msg)) {
				MessageBox.Show(this, msg, resources["error_title"], MessageBoxButtons.OK, MessageBoxIcon.Information);
			}
			if (ctl != null) {
				ctl.Focus();
			}
		}
		//-----------------------------------------------------------------------------
		protected void AddToolbarItem(ConfigTabID target, XResource resources, String title, Image image) {
			// The item is named by the id's ToString. The handler looks the page up at click time.
			XToolbarItem xbi = toolbar.AddItem(target.ToString(), resources, title, image, new EventHandler(
				delegate(Object sender, EventArgs args) {
					OpenTab(configTabs[target]);
				}));
			tabIDToToolbarItem[target] = xbi;
		}
		//-----------------------------------------------------------------------------
		void OpenTab(ConfigTab tab) {
			// Re-opening the current page does nothing, not even CfgSelected.
			if (tab == null || tab == currentTab) {
				return;
			}
			// check prev tab data first
			if (currentTab != null) {
				try {
					// An exception from CfgSwitch vetoes the switch and the current page stays.
					currentTab.CfgSwitch();
				} catch (Exception e) {
					AppLog.Log(e);
					ShowError(currentTab, e);
					return;
				}
			}
			// show the tab
			try {
				// Pages are children of the form, so each is placed over the content panel's
				// bounds when shown.
				WinUtil.SetBounds(tab, contentPanel.Left, contentPanel.Top, contentPanel.Width, contentPanel.Height);
				tab.Visible = true;
				if (currentTab != null) {
					currentTab.Visible = false;
					XToolbarItem xbi = tabIDToToolbarItem[currentTab.TabID];
					if (xbi != null) {
						xbi.Checked = false;
						toolbar.Invalidate();
					}
				}
				currentTab = tab;
				XToolbarItem xbi2 = tabIDToToolbarItem[tab.TabID];
				if (xbi2 != null) {
					xbi2.Checked = true;
					toolbar.Invalidate();
				}
			} catch (Exception e) {
				AppLog.Log(e);
			}
			// init the tab
			try {
				// A page whose CfgLoad throws is still shown but not marked loaded, so it retries
				// next time and Save skips it.
				if (!loadedTabs.Contains(tab)) {
					tab.CfgLoad();
					loadedTabs.Add(tab);
				}
				tab.CfgSelected();
			} catch (Exception e) {
				AppLog.Log(e);
				ShowError(tab, e);
			}
		}
		//-----------------------------------------------------------------------------
		void ConfigForm_Activated(object sender, EventArgs ea) {
			// CfgSelected runs again each time the form regains focus.
			if (currentTab != null) {
				try {
					currentTab.CfgSelected();
					activationErrorShown = false;
				} catch (Exception e) {
					AppLog.Log(e);
					if (!activationErrorShown) {
						activationErrorShown = true;
						ShowError(currentTab, e);
					}
				}
			}
		}
		//-----------------------------------------------------------------------------
		private void SwitchTo(ConfigTarget target) {
			// Targets not listed here leave the current page of an open dialog unchanged.
			if (target == ConfigTarget.ConfigAccount || target == ConfigTarget.LoginAccount) {
				// ConfigAccount and LoginAccount both open the account page; the target is stored
				// on it first. ConfigNews and ConfigNewsDownload both open the download page.
				ConfigTab tab = configTabs[ConfigTabID.tabAccount];
				tab.SetConfigTarget(target);
				OpenTab(tab);
			} else if (target == ConfigTarget.ConfigChat) {
				ConfigTab tab = configTabs[ConfigTabID.tabChat];
				OpenTab(tab);
			} else if (target == ConfigTarget.ConfigNews) {
				OpenTab(configTabs[ConfigTabID.tabDownload]);
			} else if (target == ConfigTarget.ConfigNewsDownload) {
				ConfigTab tab = configTabs[ConfigTabID.tabDownload];
				OpenTab(tab);
			} else if (target == ConfigTarget.ConfigWeb) {
				OpenTab(configTabs[ConfigTabID.tabWeb]);
			} else if (currentTab == null) {
				// A new dialog opens on the account page.
				OpenTab(configTabs[ConfigTabID.tabAccount]);
			}
		}
		//-----------------------------------------------------------------------------
		public static void DoShow(ConfigTarget target) {
			DoShow(target, null, null);
		}
		//-----------------------------------------------------------------------------
		public static void DoShow(ConfigTarget target, String user, String password) {
			try {
				ConfigForm form;
				// An open dialog is restored from minimized, raised and switched rather than
				// duplicated.
				if (Instance != null && !Instance.IsDisposed) {
					Instance.WindowState = FormWindowState.Normal;
					Instance.BringToFront();
					Instance.SwitchTo(target);
					form = Instance;
				} else {
					// SwitchTo runs before Show, and on a new form an unlisted target still lands
					// on the account page because no page is current yet.
					form = AppSpecific.Instance.CreateConfigForm();
					form.SwitchTo(target);
					form.Show();
				}
				// Credentials go to the account page after it is open. The main window is raised
				// before the dialog is made foreground, so the dialog ends on top.
				if (target == ConfigTarget.LoginAccount) {
					IConfigTabAccount loginTab = form.configTabs[ConfigTabID.tabAccount] as IConfigTabAccount;
					loginTab.ConfigAccount(user, password);
					WinUtil.BringToFront(WinUtil.MainWindow.GetForm());
					WinUtil.SetForegroundWindow(form.Handle);
				}
			} catch (Exception e) {
				AppLog.Log(e);
			}
		}
		//-----------------------------------------------------------------------------
		public static void SendToBackground() {
			if (Instance != null && !Instance.IsDisposed) {
				Instance.SendToBack();
			}
		}
		//-----------------------------------------------------------------------------
		private void ConfigForm_Load(object sender, EventArgs e) {
			// The graphics object is disposed as soon as the buttons are adjusted.
			using (Graphics g = this.CreateGraphics()) {
				WinUtil.FixOKCancel(this, buttonOK, buttonCancel);
				WinUtil.FixButtons(g, new Control[] { buttonOK, buttonCancel });
			}
		}
		//-----------------------------------------------------------------------------
	}
	#endregion
}
