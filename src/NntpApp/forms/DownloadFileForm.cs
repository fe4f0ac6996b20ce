using System;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.nntp;
using NntpApp.util;

namespace NntpApp.forms
{
	/// <summary>
	/// Asks what to do with a file of an article that is opened: open it, or only save it to the
	/// download folder. ResultOkClicked tells whether the user chose at all; ResultDownload
	/// whether the choice was to save only.
	/// </summary>
	public class DownloadFileForm : Form
	{
		#region variables
		private static readonly XResource res = new XResource("DownloadFileForm");

		private bool resultOkClicked;
		private bool resultDownload;

		private Label label1;
		private PictureBox fileicon;
		private Label filename;
		private Label label2;
		private Label labelExtension;
		private Label type;
		private Label size;
		private Label labelSize;
		private GroupBox groupBox1;
		private RadioButton openFile;
		private RadioButton saveDisk;
		private Button buttonOK;
		private Button buttonCancel;
		private ToolTip toolTip;
		#endregion

		#region constructor
		public DownloadFileForm(string groupName, string fileName, string downloadPath, long fileSize, Article article, Garnefen thread)
		{
			InitializeComponent();
			this.Text = res.Title;
			WinUtil.Translate(res, label1, label2, size, groupBox1, openFile, saveDisk);
			this.buttonOK.Text = res.OK;
			this.buttonCancel.Text = res.Cancel;

			this.filename.Text = fileName;
			// the folder the file goes to, for a look before choosing
			this.toolTip.SetToolTip(this.filename, downloadPath);
			string extension = FileNameUtil.GetExtension(fileName);
			this.labelExtension.Text = extension;
			this.type.Text = res.GetString("typeUnknown");
			this.labelSize.Text = fileSize > 0 ? NntpUtil.FormatSize(fileSize) : "";
			if (article != null)
			{
				this.fileicon.Image = Images.Get(NntpUtil.GetArticleIcon(article, false, thread));
			}
			if (WinUtil.MainWindow != null)
			{
				this.Icon = WinUtil.MainWindow.GetIcon();
			}
			WinUtil.InitColors(this);
		}
		#endregion

		#region results
		/// <summary>
		/// True when the dialog was closed with OK.
		/// </summary>
		public bool ResultOkClicked
		{
			get { return resultOkClicked; }
		}

		/// <summary>
		/// True when the file is only to be saved, false when it is to be opened.
		/// </summary>
		public bool ResultDownload
		{
			get { return resultDownload; }
		}
		#endregion

		#region events
		private void buttonOK_Click(object sender, EventArgs e)
		{
			resultOkClicked = true;
			resultDownload = saveDisk.Checked;
			DialogResult = DialogResult.OK;
		}
		#endregion

		#region InitializeComponent
		private void InitializeComponent()
		{
			this.label1 = new Label();
			this.fileicon = new PictureBox();
			this.filename = new Label();
			this.label2 = new Label();
			this.labelExtension = new Label();
			this.type = new Label();
			this.size = new Label();
			this.labelSize = new Label();
			this.groupBox1 = new GroupBox();
			this.openFile = new RadioButton();
			this.saveDisk = new RadioButton();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			this.toolTip = new ToolTip();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// label1
			this.label1.Location = new Point(12, 12);
			this.label1.Name = "label1";
			this.label1.Size = new Size(376, 18);
			// fileicon
			this.fileicon.Location = new Point(12, 38);
			this.fileicon.Name = "fileicon";
			this.fileicon.Size = new Size(16, 16);
			this.fileicon.SizeMode = PictureBoxSizeMode.CenterImage;
			// filename
			this.filename.AutoEllipsis = true;
			this.filename.Font = new Font(this.Font, FontStyle.Bold);
			this.filename.Location = new Point(36, 38);
			this.filename.Name = "filename";
			this.filename.Size = new Size(352, 16);
			// label2
			this.label2.Location = new Point(12, 62);
			this.label2.Name = "label2";
			this.label2.Size = new Size(60, 16);
			// labelExtension
			this.labelExtension.Location = new Point(80, 62);
			this.labelExtension.Name = "labelExtension";
			this.labelExtension.Size = new Size(60, 16);
			// type
			this.type.Location = new Point(150, 62);
			this.type.Name = "type";
			this.type.Size = new Size(238, 16);
			// size
			this.size.Location = new Point(12, 84);
			this.size.Name = "size";
			this.size.Size = new Size(60, 16);
			// labelSize
			this.labelSize.Location = new Point(80, 84);
			this.labelSize.Name = "labelSize";
			this.labelSize.Size = new Size(150, 16);
			// openFile
			this.openFile.Checked = true;
			this.openFile.Location = new Point(12, 20);
			this.openFile.Name = "openFile";
			this.openFile.Size = new Size(350, 20);
			this.openFile.TabIndex = 0;
			// saveDisk
			this.saveDisk.Location = new Point(12, 46);
			this.saveDisk.Name = "saveDisk";
			this.saveDisk.Size = new Size(350, 20);
			this.saveDisk.TabIndex = 1;
			// groupBox1
			this.groupBox1.Controls.Add(this.openFile);
			this.groupBox1.Controls.Add(this.saveDisk);
			this.groupBox1.Location = new Point(12, 110);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new Size(376, 76);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			// buttonOK
			this.buttonOK.Location = new Point(232, 198);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new Size(75, 23);
			this.buttonOK.TabIndex = 1;
			this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
			// buttonCancel
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(313, 198);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(75, 23);
			this.buttonCancel.TabIndex = 2;
			// DownloadFileForm
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(400, 233);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.fileicon);
			this.Controls.Add(this.filename);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.labelExtension);
			this.Controls.Add(this.type);
			this.Controls.Add(this.size);
			this.Controls.Add(this.labelSize);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DownloadFileForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
