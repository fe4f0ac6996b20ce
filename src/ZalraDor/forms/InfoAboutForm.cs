using System;
using System.Drawing;
using System.Windows.Forms;
using NntpApp;
using NntpApp.nntp;
using NntpApp.util;

namespace ZalraDor.forms
{
	/// <summary>
	/// The about box: the program's picture, its version, the support e-mail link and the
	/// copyright line.
	/// </summary>
	public class InfoAboutForm : Form
	{
		#region variables
		private static readonly XResource res = new XResource("InfoAboutForm");

		private PictureBox pictureBox1;
		private Label labelVersion;
		private LinkLabel linkEMail;
		private Label label1;
		private Button buttonOK;
		#endregion

		#region constructor
		public InfoAboutForm()
		{
			InitializeComponent();
			this.Text = res.TranslateAppName(res.Title, false);
			this.labelVersion.Text = res.GetStringFormat("labelVersion", Settings.AppVersion);
			this.linkEMail.Text = res["linkEMail"];
			this.label1.Text = res.TranslateAppName(res["label1"], false);
			this.buttonOK.Text = res.OK;
			Image picture = (Image)Images.About;
			this.pictureBox1.Image = picture;
			if (picture != null)
			{
				this.pictureBox1.Size = picture.Size;
			}
			if (WinUtil.MainWindow != null)
			{
				this.Icon = WinUtil.MainWindow.GetIcon();
			}
			WinUtil.InitColors(this);
		}
		#endregion

		#region events
		private void linkEMail_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			WinUtil.OpenURL("mailto:" + linkEMail.Text);
		}
		#endregion

		#region InitializeComponent
		private void InitializeComponent()
		{
			this.pictureBox1 = new PictureBox();
			this.labelVersion = new Label();
			this.linkEMail = new LinkLabel();
			this.label1 = new Label();
			this.buttonOK = new Button();
			this.SuspendLayout();
			// pictureBox1
			this.pictureBox1.Location = new Point(0, 10);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new Size(400, 200);
			this.pictureBox1.SizeMode = PictureBoxSizeMode.AutoSize;
			// labelVersion
			this.labelVersion.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.labelVersion.AutoSize = true;
			this.labelVersion.Location = new Point(10, 220);
			this.labelVersion.Name = "labelVersion";
			// linkEMail
			this.linkEMail.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.linkEMail.AutoSize = true;
			this.linkEMail.Location = new Point(250, 220);
			this.linkEMail.Name = "linkEMail";
			this.linkEMail.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkEMail_LinkClicked);
			// label1
			this.label1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.label1.AutoSize = true;
			this.label1.Location = new Point(10, 246);
			this.label1.Name = "label1";
			// buttonOK
			this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonOK.DialogResult = DialogResult.OK;
			this.buttonOK.Location = new Point(325, 270);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new Size(75, 23);
			// InfoAboutForm
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonOK;
			this.AutoSize = true;
			this.ClientSize = new Size(410, 303);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.labelVersion);
			this.Controls.Add(this.linkEMail);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "InfoAboutForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
