using System;
using System.Drawing;
using System.Windows.Forms;
using NntpApp;
using NntpApp.util;

namespace ZalraDor.forms
{
	/// <summary>
	/// Tells that a feature (writing in the chat, writing comments) is not available to the
	/// account; the text is the resource entry named after the feature.
	/// </summary>
	public class InfoFeatureNotAvailable : Form
	{
		#region variables
		private static readonly XResource res = new XResource("InfoFeatureNotAvailable");

		private PictureBox pictureBoxIcon;
		private Label labelInfo;
		private Button buttonOK;
		#endregion

		#region constructor
		public InfoFeatureNotAvailable(DisabledFeature feature)
		{
			InitializeComponent();
			this.Text = res.Title;
			this.labelInfo.Text = res.TranslateAppName(res[feature.ToString()], false);
			this.buttonOK.Text = res.OK;
			this.pictureBoxIcon.Image = (Image)Images.Info;
			if (WinUtil.MainWindow != null)
			{
				this.Icon = WinUtil.MainWindow.GetIcon();
			}
			WinUtil.InitColors(this);
		}
		#endregion

		#region static
		public static void DoShow(DisabledFeature feature)
		{
			using (InfoFeatureNotAvailable form = new InfoFeatureNotAvailable(feature))
			{
				form.ShowDialog(WinUtil.MainWindow == null ? null : WinUtil.MainWindow.GetControl());
			}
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
			this.buttonOK.DialogResult = DialogResult.OK;
			this.buttonOK.Location = new Point(333, 124);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new Size(75, 23);
			// InfoFeatureNotAvailable
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonOK;
			this.ClientSize = new Size(420, 159);
			this.Controls.Add(this.pictureBoxIcon);
			this.Controls.Add(this.labelInfo);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "InfoFeatureNotAvailable";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
		}
		#endregion
	}
}
