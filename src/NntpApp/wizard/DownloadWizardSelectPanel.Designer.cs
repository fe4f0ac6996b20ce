namespace NntpApp.wizard {
	partial class DownloadWizardSelectPanel {
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.pictureBoxProgress = new System.Windows.Forms.PictureBox();
			this.pictureBoxFolder = new System.Windows.Forms.PictureBox();
			this.comboBoxFolder = new System.Windows.Forms.ComboBox();
			this.buttonDownload = new NntpApp.controls.PlaceholderButton();
			this.labelSize = new System.Windows.Forms.Label();
			this.timer = new System.Windows.Forms.Timer(this.components);
			this.progressBar = new NntpApp.controls.XProgressControl();
			this.tableFiles = new NntpApp.controls.TableVerifyFileInfo();
			this.tableTasks = new NntpApp.controls.TableDownloadWizardSelectLoaderDownloadItem();
			this.ctxMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.miRename = new System.Windows.Forms.ToolStripMenuItem();
			this.labelProgress = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxProgress)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxFolder)).BeginInit();
			this.ctxMenu.SuspendLayout();
			this.SuspendLayout();
			// 
			// pictureBoxProgress
			// 
			this.pictureBoxProgress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.pictureBoxProgress.Location = new System.Drawing.Point(727, 24);
			this.pictureBoxProgress.Name = "pictureBoxProgress";
			this.pictureBoxProgress.Size = new System.Drawing.Size(16, 16);
			this.pictureBoxProgress.TabIndex = 15;
			this.pictureBoxProgress.TabStop = false;
			// 
			// pictureBoxFolder
			// 
			this.pictureBoxFolder.Location = new System.Drawing.Point(14, 24);
			this.pictureBoxFolder.Name = "pictureBoxFolder";
			this.pictureBoxFolder.Size = new System.Drawing.Size(16, 16);
			this.pictureBoxFolder.TabIndex = 14;
			this.pictureBoxFolder.TabStop = false;
			this.pictureBoxFolder.Click += new System.EventHandler(this.pictureBoxFolder_Click);
			// 
			// comboBoxFolder
			// 
			this.comboBoxFolder.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxFolder.Location = new System.Drawing.Point(34, 21);
			this.comboBoxFolder.Name = "comboBoxFolder";
			this.comboBoxFolder.Size = new System.Drawing.Size(128, 21);
			this.comboBoxFolder.TabIndex = 13;
			this.comboBoxFolder.SelectedIndexChanged += new System.EventHandler(this.comboBoxFolder_SelectedIndexChanged);
			// 
			// buttonDownload
			// 
			this.buttonDownload.Enabled = false;
			this.buttonDownload.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonDownload.Location = new System.Drawing.Point(180, 20);
			this.buttonDownload.Name = "buttonDownload";
			this.buttonDownload.Size = new System.Drawing.Size(68, 23);
			this.buttonDownload.TabIndex = 10;
			this.buttonDownload.Text = "Download";
			this.buttonDownload.Click += new System.EventHandler(this.buttonDownload_Click);
			// 
			// labelSize
			// 
			this.labelSize.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
									| System.Windows.Forms.AnchorStyles.Right)));
			this.labelSize.Location = new System.Drawing.Point(279, 20);
			this.labelSize.Name = "labelSize";
			this.labelSize.Size = new System.Drawing.Size(344, 23);
			this.labelSize.TabIndex = 12;
			this.labelSize.Text = "Size:";
			this.labelSize.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// timer
			// 
			this.timer.Interval = 500;
			this.timer.Tick += new System.EventHandler(this.timer_Tick);
			// 
			// progressBar
			// 
			this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.progressBar.Location = new System.Drawing.Point(654, 24);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(89, 16);
			this.progressBar.TabIndex = 16;
			this.progressBar.Value = 0;
			this.progressBar.Visible = false;
			// 
			// tableFiles
			// 
			this.tableFiles.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
									| System.Windows.Forms.AnchorStyles.Left)
									| System.Windows.Forms.AnchorStyles.Right)));
			this.tableFiles.BackColor = System.Drawing.SystemColors.Control;
			this.tableFiles.CanChangeSelection = true;
			this.tableFiles.Cursor = System.Windows.Forms.Cursors.Default;
			this.tableFiles.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.tableFiles.HeaderHeight = 18;
			this.tableFiles.ItemHeight = 16;
			this.tableFiles.Location = new System.Drawing.Point(13, 243);
			this.tableFiles.Name = "tableFiles";
			this.tableFiles.ScrollBarAlwaysVisible = false;
			this.tableFiles.SelectionMode = System.Windows.Forms.SelectionMode.One;
			this.tableFiles.Size = new System.Drawing.Size(730, 240);
			this.tableFiles.TabIndex = 9;
			// 
			// tableTasks
			// 
			this.tableTasks.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
									| System.Windows.Forms.AnchorStyles.Right)));
			this.tableTasks.BackColor = System.Drawing.SystemColors.Control;
			this.tableTasks.CanChangeSelection = true;
			this.tableTasks.ContextMenuStrip = this.ctxMenu;
			this.tableTasks.Cursor = System.Windows.Forms.Cursors.Default;
			this.tableTasks.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.tableTasks.HeaderHeight = 18;
			this.tableTasks.ItemHeight = 16;
			this.tableTasks.Location = new System.Drawing.Point(13, 58);
			this.tableTasks.Name = "tableTasks";
			this.tableTasks.ScrollBarAlwaysVisible = false;
			this.tableTasks.SelectionMode = System.Windows.Forms.SelectionMode.One;
			this.tableTasks.Size = new System.Drawing.Size(730, 166);
			this.tableTasks.TabIndex = 8;
			this.tableTasks.SelectionChanged += new NntpApp.controls.Table<NntpApp.nntp.autodl.DownloadWizardSelectLoader.DownloadItem>.SelectionChangedHandler(this.tableTasks_SelectionChanged);
			this.tableTasks.ClickItem += new NntpApp.controls.Table<NntpApp.nntp.autodl.DownloadWizardSelectLoader.DownloadItem>.ClickItemHandler(this.tableTasks_ClickItem);
			this.tableTasks.DoubleClickItem += new NntpApp.controls.Table<NntpApp.nntp.autodl.DownloadWizardSelectLoader.DownloadItem>.ClickItemHandler(this.tableTasks_DoubleClickItem);
			// 
			// ctxMenu
			// 
			this.ctxMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miRename});
			this.ctxMenu.Name = "ctxMenu";
			this.ctxMenu.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.ctxMenu.Size = new System.Drawing.Size(114, 26);
			this.ctxMenu.Opening += new System.ComponentModel.CancelEventHandler(this.ctxMenu_Opening);
			// 
			// miRename
			// 
			this.miRename.Name = "miRename";
			this.miRename.Size = new System.Drawing.Size(113, 22);
			this.miRename.Text = "Rename";
			this.miRename.Click += new System.EventHandler(this.miRename_Click);
			// 
			// labelProgress
			// 
			this.labelProgress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.labelProgress.Location = new System.Drawing.Point(616, 25);
			this.labelProgress.Name = "labelProgress";
			this.labelProgress.Size = new System.Drawing.Size(35, 16);
			this.labelProgress.TabIndex = 17;
			this.labelProgress.Text = "0%";
			this.labelProgress.TextAlign = System.Drawing.ContentAlignment.TopRight;
			this.labelProgress.Visible = false;
			// 
			// DownloadWizardSelectPanel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.ControlLight;
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.labelProgress);
			this.Controls.Add(this.pictureBoxProgress);
			this.Controls.Add(this.pictureBoxFolder);
			this.Controls.Add(this.comboBoxFolder);
			this.Controls.Add(this.buttonDownload);
			this.Controls.Add(this.tableFiles);
			this.Controls.Add(this.tableTasks);
			this.Controls.Add(this.labelSize);
			this.Name = "DownloadWizardSelectPanel";
			this.Size = new System.Drawing.Size(751, 490);
			this.Load += new System.EventHandler(this.DownloadWizardSelectPanel_Load);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxProgress)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxFolder)).EndInit();
			this.ctxMenu.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		private System.Windows.Forms.PictureBox pictureBoxProgress;
		private System.Windows.Forms.PictureBox pictureBoxFolder;
		private System.Windows.Forms.ComboBox comboBoxFolder;
		private NntpApp.controls.PlaceholderButton buttonDownload;
		private System.Windows.Forms.Label labelSize;
		private NntpApp.controls.TableVerifyFileInfo tableFiles;
		private NntpApp.controls.TableDownloadWizardSelectLoaderDownloadItem tableTasks;
		private System.Windows.Forms.Timer timer;
		private NntpApp.controls.XProgressControl progressBar;
		private System.Windows.Forms.Label labelProgress;
		private System.Windows.Forms.ContextMenuStrip ctxMenu;
		private System.Windows.Forms.ToolStripMenuItem miRename;
	}
}
