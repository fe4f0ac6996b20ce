/*
 * Shows a modal dialog that asks where an archive should be extracted and whether its archive
 * files should be deleted afterwards. The caller constructs it with the source path and a file
 * count, which seed the folder box with a suggestion, then calls ShowDialog and, on OK, reads
 * GetDestFolder and GetDeleteRarFiles. The OK and Cancel buttons carry DialogResult values, so
 * their click handlers only need to close the form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using NntpApp.nntp;
using NntpApp.util;

namespace NntpApp.nntp.rar
{
	public class UnRarExtractForm : System.Windows.Forms.Form
	{
		private static XResource resource = new XResource("Rar002000.201");

		private string sourceFile;

		private System.Windows.Forms.Button ok;
		private System.Windows.Forms.Button cancel;
		private System.Windows.Forms.Label destLabel;
		private System.Windows.Forms.Button browseButton;
		private System.Windows.Forms.TextBox destTextBox;
		private System.Windows.Forms.FolderBrowserDialog dlgSelectDestFolder;
		private System.Windows.Forms.CheckBox deleteRarCheckBox;
		private System.ComponentModel.Container components = null;
		
		public UnRarExtractForm(string sourceFile, int numFiles)
		{
			InitializeComponent();
			this.sourceFile = sourceFile;

			// The suggestion is only a starting value; the user may edit it freely and nothing
			// here checks that the folder exists.
			destTextBox.Text = UnRarUtil.SuggestFolder(sourceFile, numFiles);

			this.Text = resource.Title;
			WinUtil.Translate(resource, new Control[] {destLabel, deleteRarCheckBox, ok, browseButton });
			cancel.Text = resource.Cancel;

			WinUtil.InitColors(this);
		}

		/// <summary>
		/// Returns the raw box text, which may be empty; callers read it after ShowDialog, before
		/// the form is disposed.
		/// </summary>
		public string GetDestFolder()
		{
			return destTextBox.Text;
		}

		public bool GetDeleteRarFiles()
		{
			return deleteRarCheckBox.Checked;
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UnRarExtractForm));
			this.ok = new System.Windows.Forms.Button();
			this.cancel = new System.Windows.Forms.Button();
			this.destTextBox = new System.Windows.Forms.TextBox();
			this.destLabel = new System.Windows.Forms.Label();
			this.browseButton = new System.Windows.Forms.Button();
			this.dlgSelectDestFolder = new System.Windows.Forms.FolderBrowserDialog();
			this.deleteRarCheckBox = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// ok
			// 
			this.ok.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.ok.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.ok.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.ok.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.ok.Location = new System.Drawing.Point(432, 96);
			this.ok.Name = "ok";
			this.ok.Size = new System.Drawing.Size(75, 23);
			this.ok.TabIndex = 1;
			this.ok.Text = "OK";
			this.ok.Click += new System.EventHandler(this.OnOK);
			// 
			// cancel
			// 
			this.cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.cancel.Location = new System.Drawing.Point(512, 96);
			this.cancel.Name = "cancel";
			this.cancel.Size = new System.Drawing.Size(75, 23);
			this.cancel.TabIndex = 2;
			this.cancel.Text = "Cancel";
			this.cancel.Click += new System.EventHandler(this.OnCancel);
			// 
			// destTextBox
			// 
			this.destTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.destTextBox.Location = new System.Drawing.Point(16, 40);
			this.destTextBox.Name = "destTextBox";
			this.destTextBox.Size = new System.Drawing.Size(484, 20);
			this.destTextBox.TabIndex = 3;
			// 
			// destLabel
			// 
			this.destLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.destLabel.Location = new System.Drawing.Point(16, 16);
			this.destLabel.Name = "destLabel";
			this.destLabel.Size = new System.Drawing.Size(316, 23);
			this.destLabel.TabIndex = 4;
			this.destLabel.Text = "Destination folder:";
			this.destLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// browseButton
			// 
			this.browseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.browseButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.browseButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.browseButton.Location = new System.Drawing.Point(504, 40);
			this.browseButton.Name = "browseButton";
			this.browseButton.Size = new System.Drawing.Size(80, 23);
			this.browseButton.TabIndex = 5;
			this.browseButton.Text = "Browse...";
			this.browseButton.Click += new System.EventHandler(this.OnBrowse);
			// 
			// deleteRarCheckBox
			// 
			this.deleteRarCheckBox.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.deleteRarCheckBox.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.deleteRarCheckBox.Location = new System.Drawing.Point(16, 72);
			this.deleteRarCheckBox.Name = "deleteRarCheckBox";
			this.deleteRarCheckBox.Size = new System.Drawing.Size(328, 24);
			this.deleteRarCheckBox.TabIndex = 6;
			this.deleteRarCheckBox.Text = "Delete RAR files after extraction";
			// 
			// UnRarExtractForm
			// 
			this.AcceptButton = this.ok;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancel;
			this.ClientSize = new System.Drawing.Size(592, 126);
			this.Controls.Add(this.deleteRarCheckBox);
			this.Controls.Add(this.browseButton);
			this.Controls.Add(this.destLabel);
			this.Controls.Add(this.destTextBox);
			this.Controls.Add(this.cancel);
			this.Controls.Add(this.ok);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "UnRarExtractForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Extract Files";
			this.Activated += new System.EventHandler(this.OnActivated);
			this.Load += new System.EventHandler(this.OnLoad);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
		
		/// <summary>
		/// ShowDialog reports Cancel because the button's DialogResult is Cancel, not because of
		/// this handler.
		/// </summary>
		private void OnCancel(object sender, System.EventArgs e)
		{
			Close();
		}

		private void OnActivated(object sender, System.EventArgs e)
		{
			destTextBox.Focus();
		}

		private void OnBrowse(object sender, System.EventArgs e)
		{
			// Seeding with the current text opens the browser at the typed folder; the box changes
			// only when the browser returns OK.
			dlgSelectDestFolder.SelectedPath = GetDestFolder();
			if (dlgSelectDestFolder.ShowDialog(this)==DialogResult.OK)
			{
				destTextBox.Text = dlgSelectDestFolder.SelectedPath;
			}
		}

		/// <summary>
		/// The OK result comes from the button's DialogResult set in InitializeComponent.
		/// </summary>
		private void OnOK(object sender, System.EventArgs e)
		{
			Close();
		}

		private void OnLoad(object sender, System.EventArgs e)
		{
			using (Graphics g = CreateGraphics())
			{
				WinUtil.FixOKCancel(this, ok, cancel);
				WinUtil.FixButtons(g, cancel, ok);
				WinUtil.FixButtons(g, browseButton);

				// Recomputed after FixButtons may have resized the browse button, so the box ends
				// 4 pixels left of it.
				destTextBox.Width = browseButton.Left - destTextBox.Left - 4;
			}
		}
	}
}
