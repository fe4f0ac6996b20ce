/*
 * A fixed-size information dialog with an icon, a message and one OK button, which Enter and
 * Escape both press to close it with DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.util;

namespace NntpApp.nntp.server
{
	/// <summary>
	/// Tells that the server did not accept the account's login name or password.
	/// </summary>
	public class InfoAccountInvalidForm : Form
	{
		#region variables
		private static readonly XResource res = new XResource("InfoAccountInvalidForm");

		private PictureBox pictureBoxIcon;
		private Label labelInfo;
		private Button buttonOK;
		#endregion

		#region constructor
		/// <summary>
		/// Texts, icon and colors are set after InitializeComponent, because the controls exist
		/// only from then on.
		/// </summary>
		public InfoAccountInvalidForm()
		{
			InitializeComponent();
			this.Text = res.Title;
			this.labelInfo.Text = res.TranslateAppName(res["labelInfo"], false);
			this.buttonOK.Text = res.OK;
			this.pictureBoxIcon.Image = (Image)Images.Info;
			// Without a main window the form keeps its default icon.
			if (WinUtil.MainWindow != null)
			{
				this.Icon = WinUtil.MainWindow.GetIcon();
			}
			WinUtil.InitColors(this);
		}
		#endregion

		#region InitializeComponent
		private void InitializeComponent()
		{
			this.pictureBoxIcon = new PictureBox();
			this.labelInfo = new Label();
			this.buttonOK = new Button();
			this.SuspendLayout();
			// pictureBoxIcon
			this.pictureBoxIcon.Location = new Point(12, 12);
			this.pictureBoxIcon.Name = "pictureBoxIcon";
			this.pictureBoxIcon.Size = new Size(32, 32);
			this.pictureBoxIcon.SizeMode = PictureBoxSizeMode.CenterImage;
			// labelInfo
			this.labelInfo.Location = new Point(56, 12);
			this.labelInfo.Name = "labelInfo";
			this.labelInfo.Size = new Size(352, 100);
			// buttonOK
			this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonOK.DialogResult = DialogResult.OK;
			this.buttonOK.Location = new Point(333, 124);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new Size(75, 23);
			// InfoAccountInvalidForm
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonOK;
			this.ClientSize = new Size(420, 159);
			this.Controls.Add(this.pictureBoxIcon);
			this.Controls.Add(this.labelInfo);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "InfoAccountInvalidForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.ResumeLayout(false);
		}
		#endregion
	}
}
