/*
 * Provides a dialog for giving each subscribed newsgroup category its own download folder and two
 * subfolder flags. Edits are written straight into the map passed to the constructor, as they are
 * made and before OK or Cancel is pressed. When a single table row is selected, that category's
 * GroupTypeConfig is fetched or created and loaded into the controls, and it becomes
 * currentConfig. After that, every control event calls UpdateConfig, which copies the control
 * state back into currentConfig. Categories whose entry has a non-empty folder are drawn in dark
 * blue.
 */
using System.Resources;

using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using NntpApp.util;
using NntpApp.controls;
using NntpApp.nntp;

namespace NntpApp.nntp.config {
	/// <summary>
	/// Dialog that allows configuration of different folders for different newsgroup categories.
	/// </summary>
	public class AdditionalFolderConfigForm : Form {
		/// <summary>
		/// Category name to settings; shared with the caller, which sees every change made here.
		/// </summary>
		private Map<string, GroupTypeConfig> codeToConfig;
		/// <summary>
		/// The config the controls write to; null while nothing is selected or while a selection is
		/// being loaded.
		/// </summary>
		private GroupTypeConfig currentConfig = null;
		private TableNewsgroupCategory tableTypeConfig;
		private PlaceholderButton buttonOK;
		private PlaceholderButton buttonCancel;
		private Label label1;
		private CheckBox checkBoxSubNewsgroups;
		private CheckBox checkBoxSubGarnefen;
		private LinkLabel linkLabelBrowse;
		private TextBox textBoxPath;
		private CheckBox checkBoxFolder;
		private FolderBrowserDialog folderBrowserDialog;
		private Container components = null;

		private static readonly XResource resources = new XResource("Config: Advanced Folder Config");
	
		public AdditionalFolderConfigForm(Map<string, GroupTypeConfig> codeToConfig) {
			this.codeToConfig = codeToConfig;
			InitializeComponent();
			// The single "name" column takes its text and colour from colCategoryName, and sorting
			// is switched off.
			Table<NewsgroupList.Category>.Column col = tableTypeConfig.AddColumn("name", "Category", 100);
			col.AddTextStyle(new Table<NewsgroupList.Category>.GetTextStyle(colCategoryName));
			col.CanSort = false;

			tableTypeConfig.Localize(resources);

			this.Text = resources.Title;
			WinUtil.Translate(resources, new Control[] {
				label1, checkBoxFolder, linkLabelBrowse, checkBoxSubNewsgroups, checkBoxSubGarnefen
			});
			buttonOK.Text = resources.OK;
			buttonCancel.Text = resources.Cancel;
			Icon = WinUtil.MainWindow.GetIcon();
			WinUtil.InitColors(this);
		}

		/// <summary>
		/// Returns the category name, coloured dark blue when the map holds an entry for it with a
		/// non-empty Folder.
		/// </summary>
		private XTextStyle colCategoryName(NewsgroupList.Category category) {
			XTextStyle style = new XTextStyle(category.Name);
			if (codeToConfig.ContainsKey(category.Name) && StringUtil.IsNotEmpty(codeToConfig[category.Name].Folder)) {
				style.Color = XColor.DarkBlue;
			}
			return style;
		}

		private void AdditionalFolderConfigForm_Load(object sender, System.EventArgs e) {
			// The table is filled on Load rather than in the constructor, using the subscribed
			// list's filtered categories.
			foreach (NewsgroupList.Category cat in NewsgroupList.Subscribed.CategoriesFiltered) {
				tableTypeConfig.Items.Add(cat);
			}
			tableTypeConfig.Refresh();
			using (Graphics g = CreateGraphics()) {
				WinUtil.FixOKCancel(this, buttonOK, buttonCancel);
				WinUtil.FixButtons(g, new Control[] { buttonOK, buttonCancel });
			}
		}

		private void checkBoxFolder_CheckedChanged(object sender, System.EventArgs e) {
			bool enabled = checkBoxFolder.Checked;
			textBoxPath.Enabled = enabled;
			linkLabelBrowse.Enabled = enabled;
			checkBoxSubNewsgroups.Enabled = enabled;
			checkBoxSubGarnefen.Enabled = enabled;
			// Clearing the path raises TextChanged, which calls UpdateConfig; the explicit call
			// below also covers the case where the text was already empty.
			if (!enabled) {
				textBoxPath.Text = string.Empty;
			}
			UpdateConfig();
		}

		private void tableTypeConfig_SelectionChanged(List<NewsgroupList.Category> selectedItems) {
			bool selected = selectedItems.Count == 1;
			// Cleared first because setting Checked and Text below raises the change handlers,
			// which call UpdateConfig. With null they do nothing; otherwise unchecking
			// checkBoxFolder would clear the path and null the Folder of the config being loaded.
			currentConfig = null;
			GroupTypeConfig config = null;
			if (selected) {
				string categoryName = selectedItems[0].Name;
				// A missing or null entry is replaced with a new GroupTypeConfig stored under the
				// name, so later edits always have an object to write to.
				config = codeToConfig[categoryName];
				if (config == null) {
					config = new GroupTypeConfig();
					codeToConfig[categoryName] = config;
				}
			}
			if (selected) {
				// A category counts as having its own folder only when Folder is non-empty, so a
				// config with Folder null loads with the checkbox unchecked.
				bool isEnabled = config != null && StringUtil.IsNotEmpty(config.Folder);
				checkBoxFolder.Enabled = true;
				checkBoxFolder.Checked = isEnabled;
				checkBoxSubGarnefen.Enabled = isEnabled;
				checkBoxSubNewsgroups.Enabled = isEnabled;
				textBoxPath.Text = !isEnabled ? string.Empty : config.Folder;
				checkBoxSubGarnefen.Checked = config != null && config.SubGarnefen;
				checkBoxSubNewsgroups.Checked = config != null && config.SubNewsgroup;
			} else {
				checkBoxFolder.Checked = false;
				checkBoxFolder.Enabled = false;
				checkBoxSubGarnefen.Enabled = false;
				checkBoxSubNewsgroups.Enabled = false;
				textBoxPath.Text = string.Empty;
			}
			// Set only after all controls show the loaded values, so user edits from now on go to
			// this config.
			currentConfig = config;
		}

		private void textBoxPath_TextChanged(object sender, System.EventArgs e) {
			UpdateConfig();
		}

		private void checkBoxSubNewsgroups_CheckedChanged(object sender, System.EventArgs e) {
			UpdateConfig();
		}

		private void checkBoxSubGarnefen_CheckedChanged(object sender, System.EventArgs e) {
			UpdateConfig();
		}

		/// <summary>
		/// Copies both flags and sets Folder only when the checkbox is ticked and the text is
		/// non-empty; otherwise Folder is null. For example, ticking the box but leaving the path
		/// empty stores null, and reselecting the category shows it unchecked.
		/// </summary>
		private void UpdateConfig() {
			if (currentConfig != null) {
				currentConfig.SubGarnefen = checkBoxSubGarnefen.Checked;
				currentConfig.SubNewsgroup = checkBoxSubNewsgroups.Checked;
				if (checkBoxFolder.Checked && StringUtil.IsNotEmpty(textBoxPath.Text)) {
					currentConfig.Folder = textBoxPath.Text;
				} else {
					currentConfig.Folder = null;
				}
			}
		}

		private void linkLabelBrowse_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e) {
			string currentFolder = textBoxPath.Text;
			// With no path entered, the browser starts at the application's general download
			// folder.
			if (StringUtil.IsEmpty(currentFolder)) {
				currentFolder = AppConfig.Instance.GetDownloadFolder();
			}
			folderBrowserDialog.SelectedPath = currentFolder;
			if (folderBrowserDialog.ShowDialog() == DialogResult.OK) {
				textBoxPath.Text = folderBrowserDialog.SelectedPath;
				UpdateConfig();
			}
		}

		private void buttonCancel_Click(object sender, System.EventArgs e) {
			DialogResult = DialogResult.Cancel;
			Close();
		}

		private void buttonOK_Click(object sender, System.EventArgs e) {
			DialogResult = DialogResult.OK;
			Close();
		}



		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent() {
			this.tableTypeConfig = new NntpApp.controls.TableNewsgroupCategory();
			this.buttonOK = new NntpApp.controls.PlaceholderButton();
			this.buttonCancel = new NntpApp.controls.PlaceholderButton();
			this.textBoxPath = new System.Windows.Forms.TextBox();
			this.checkBoxSubNewsgroups = new System.Windows.Forms.CheckBox();
			this.checkBoxFolder = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.checkBoxSubGarnefen = new System.Windows.Forms.CheckBox();
			this.linkLabelBrowse = new System.Windows.Forms.LinkLabel();
			this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
			this.SuspendLayout();
			// 
			// tableTypeConfig
			// 
			this.tableTypeConfig.BackColor = System.Drawing.SystemColors.Control;
			this.tableTypeConfig.CanChangeSelection = true;
			this.tableTypeConfig.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.tableTypeConfig.HeaderHeight = 18;
			this.tableTypeConfig.ItemHeight = 16;
			this.tableTypeConfig.Location = new System.Drawing.Point(16, 48);
			this.tableTypeConfig.Name = "tableTypeConfig";
			this.tableTypeConfig.ScrollBarAlwaysVisible = false;
			this.tableTypeConfig.SelectionMode = System.Windows.Forms.SelectionMode.One;
			this.tableTypeConfig.Size = new System.Drawing.Size(156, 136);
			this.tableTypeConfig.TabIndex = 1;
			this.tableTypeConfig.SelectionChanged += new Table<NewsgroupList.Category>.SelectionChangedHandler(this.tableTypeConfig_SelectionChanged);
			// 
			// buttonOK
			// 
			this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonOK.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.buttonOK.Location = new System.Drawing.Point(408, 216);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 2;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.buttonCancel.Location = new System.Drawing.Point(486, 216);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Text = "Abbrechen";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// textBoxPath
			// 
			this.textBoxPath.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Append;
			this.textBoxPath.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystem;
			this.textBoxPath.Enabled = false;
			this.textBoxPath.Location = new System.Drawing.Point(188, 80);
			this.textBoxPath.Name = "textBoxPath";
			this.textBoxPath.Size = new System.Drawing.Size(296, 20);
			this.textBoxPath.TabIndex = 4;
			this.textBoxPath.TextChanged += new System.EventHandler(this.textBoxPath_TextChanged);
			// 
			// checkBoxSubNewsgroups
			// 
			this.checkBoxSubNewsgroups.Enabled = false;
			this.checkBoxSubNewsgroups.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.checkBoxSubNewsgroups.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.checkBoxSubNewsgroups.Location = new System.Drawing.Point(188, 108);
			this.checkBoxSubNewsgroups.Name = "checkBoxSubNewsgroups";
			this.checkBoxSubNewsgroups.Size = new System.Drawing.Size(248, 24);
			this.checkBoxSubNewsgroups.TabIndex = 5;
			this.checkBoxSubNewsgroups.Text = "Unterordner f√ºr Newsgroups";
			this.checkBoxSubNewsgroups.CheckedChanged += new System.EventHandler(this.checkBoxSubNewsgroups_CheckedChanged);
			// 
			// checkBoxFolder
			// 
			this.checkBoxFolder.Enabled = false;
			this.checkBoxFolder.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.checkBoxFolder.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.checkBoxFolder.Location = new System.Drawing.Point(188, 52);
			this.checkBoxFolder.Name = "checkBoxFolder";
			this.checkBoxFolder.Size = new System.Drawing.Size(360, 24);
			this.checkBoxFolder.TabIndex = 6;
			this.checkBoxFolder.Text = "Unterschiedlichen Downloadordner verwenden:";
			this.checkBoxFolder.CheckedChanged += new System.EventHandler(this.checkBoxFolder_CheckedChanged);
			// 
			// label1
			// 
			this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label1.Location = new System.Drawing.Point(16, 20);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(552, 23);
			this.label1.TabIndex = 7;
			this.label1.Text = "Je nach Art der Newsgroup kˆnnen unterschiedliche Ordner konfiguriert werden.";
			// 
			// checkBoxSubGarnefen
			// 
			this.checkBoxSubGarnefen.Enabled = false;
			this.checkBoxSubGarnefen.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.checkBoxSubGarnefen.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.checkBoxSubGarnefen.Location = new System.Drawing.Point(188, 132);
			this.checkBoxSubGarnefen.Name = "checkBoxSubGarnefen";
			this.checkBoxSubGarnefen.Size = new System.Drawing.Size(248, 24);
			this.checkBoxSubGarnefen.TabIndex = 8;
			this.checkBoxSubGarnefen.Text = "Unterordner f√ºr Dateigruppen";
			this.checkBoxSubGarnefen.CheckedChanged += new System.EventHandler(this.checkBoxSubGarnefen_CheckedChanged);
			// 
			// linkLabelBrowse
			// 
			this.linkLabelBrowse.Enabled = false;
			this.linkLabelBrowse.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.linkLabelBrowse.LinkArea = new System.Windows.Forms.LinkArea(0, 9);
			this.linkLabelBrowse.LinkColor = System.Drawing.Color.DarkBlue;
			this.linkLabelBrowse.Location = new System.Drawing.Point(492, 83);
			this.linkLabelBrowse.Name = "linkLabelBrowse";
			this.linkLabelBrowse.Size = new System.Drawing.Size(80, 20);
			this.linkLabelBrowse.TabIndex = 9;
			this.linkLabelBrowse.TabStop = true;
			this.linkLabelBrowse.Text = "Ausw‰hlen";
			this.linkLabelBrowse.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelBrowse_LinkClicked);
			// 
			// AdditionalFolderConfigForm
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(570, 248);
			this.Controls.Add(this.linkLabelBrowse);
			this.Controls.Add(this.checkBoxSubGarnefen);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.checkBoxFolder);
			this.Controls.Add(this.checkBoxSubNewsgroups);
			this.Controls.Add(this.textBoxPath);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.tableTypeConfig);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AdditionalFolderConfigForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Erweiterte Ordner Einstellungen";
			this.Load += new System.EventHandler(this.AdditionalFolderConfigForm_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
