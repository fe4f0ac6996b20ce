using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using NntpApp.nntp;
using NntpApp.util;

namespace NntpApp.forms
{
	/// <summary>
	/// Asks what to do with a file about to be loaded: open it, or save it to the download folder.
	/// After the dialog, ResultOkClicked tells whether the user went on and ResultDownload whether
	/// the file is to be saved.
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
		#endregion

		#region constructor
		public DownloadFileForm(string groupName, string fileName, string downloadPath, long fileSize, Article article, Garnefen thread)
		{
			InitializeComponent();
			this.Text = res.Title;
			WinUtil.Translate(res, label1, label2, size, groupBox1, openFile, saveDisk);
			this.buttonOK.Text = res.OK;
			this.buttonCancel.Text = res.Cancel;

			string extension = Path.GetExtension(fileName ?? string.Empty).TrimStart('.').ToLower();
			this.filename.Text = fileName;
			this.labelExtension.Text = extension.ToUpper();
			this.type.Text = res.Get("type." + extension, res["typeUnknown"]);
			this.labelSize.Text = NntpUtil.FormatSize(fileSize);
			this.fileicon.Image = Images.Get(NntpUtil.GetArticleIcon(article, false, thread));
			new ToolTip().SetToolTip(this.saveDisk, downloadPath);
			this.openFile.Checked = true;
			if (WinUtil.MainWindow != null)
			{
				this.Icon = WinUtil.MainWindow.GetIcon();
			}
			WinUtil.InitColors(this);
		}
		#endregion

		#region results
		public bool ResultOkClicked
		{
			get { return resultOkClicked; }
		}

		public bool ResultDownload
		{
			get { return resultDownload; }
		}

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
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// label1
			this.label1.Location = new Point(10, 10);
			this.label1.Name = "label1";
			this.label1.Size = new Size(380, 20);
			// fileicon
			this.fileicon.Location = new Point(54, 38);
			this.fileicon.Name = "fileicon";
			this.fileicon.Size = new Size(16, 16);
			this.fileicon.SizeMode = PictureBoxSizeMode.CenterImage;
			// filename
			this.filename.AutoEllipsis = true;
			this.filename.Location = new Point(80, 38);
			this.filename.Name = "filename";
			this.filename.Size = new Size(310, 16);
			// label2
			this.label2.Location = new Point(10, 62);
			this.label2.Name = "label2";
			this.label2.Size = new Size(62, 16);
			this.label2.TextAlign = ContentAlignment.TopRight;
			// labelExtension
			this.labelExtension.AutoSize = true;
			this.labelExtension.Location = new Point(80, 62);
			this.labelExtension.Name = "labelExtension";
			// type
			this.type.AutoSize = true;
			this.type.Location = new Point(130, 62);
			this.type.Name = "type";
			// size
			this.size.Location = new Point(10, 84);
			this.size.Name = "size";
			this.size.Size = new Size(62, 16);
			this.size.TextAlign = ContentAlignment.TopRight;
			// labelSize
			this.labelSize.AutoSize = true;
			this.labelSize.Location = new Point(80, 84);
			this.labelSize.Name = "labelSize";
			// openFile
			this.openFile.AutoSize = true;
			this.openFile.Location = new Point(12, 22);
			this.openFile.Name = "openFile";
			// saveDisk
			this.saveDisk.AutoSize = true;
			this.saveDisk.Location = new Point(12, 48);
			this.saveDisk.Name = "saveDisk";
			// groupBox1
			this.groupBox1.Controls.Add(this.openFile);
			this.groupBox1.Controls.Add(this.saveDisk);
			this.groupBox1.Location = new Point(10, 110);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new Size(380, 80);
			// buttonOK
			this.buttonOK.Location = new Point(234, 202);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new Size(75, 23);
			this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
			// buttonCancel
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(315, 202);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(75, 23);
			// DownloadFileForm
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(400, 235);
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
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
