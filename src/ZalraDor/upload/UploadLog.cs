using System;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.nntp.upload;
using NntpApp.util;

namespace ZalraDor.upload
{
	/// <summary>
	/// Shows what the service did with an upload (its log), read only.
	/// </summary>
	public class UploadLog : Form
	{
		private static readonly XResource res = new XResource("UploadLog");

		private TextBox textBoxLog;

		public UploadLog(Upload upload, string text)
		{
			this.textBoxLog = new TextBox();
			this.textBoxLog.Name = "textBoxLog";
			this.textBoxLog.Multiline = true;
			this.textBoxLog.ReadOnly = true;
			this.textBoxLog.ScrollBars = ScrollBars.Both;
			this.textBoxLog.WordWrap = false;
			this.textBoxLog.Dock = DockStyle.Fill;
			this.textBoxLog.Text = (text ?? "").Replace("\r\n", "\n").Replace("\n", "\r\n");
			this.Controls.Add(this.textBoxLog);
			this.ClientSize = new Size(560, 360);
			this.Name = "UploadLog";
			this.Text = res.Title + ": " + upload.Title;
			this.StartPosition = FormStartPosition.CenterScreen;
			if (WinUtil.MainWindow != null) {
				this.Icon = WinUtil.MainWindow.GetIcon();
			}
		}
	}
}
