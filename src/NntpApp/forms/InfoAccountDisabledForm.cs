/*
 * Shows a small modal notice whose link label text comes from the InfoAccountDisabledForm
 * resources, and DoShow keeps at most one copy open at a time. Clicking the link closes the
 * notice, opens the account tab and, half a second later on the main thread, calls
 * ConfigForm.SendToBackground.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.nntp.config;
using NntpApp.util;
using NntpApp.nntp;
using NntpApp.config;

namespace NntpApp.forms
{
	public class InfoAccountDisabledForm : System.Windows.Forms.Form
	{
		private static XResource resInfo = new XResource("InfoAccountDisabledForm");
		#region Form Designer

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.LinkLabel linkLabelInfo;

		public InfoAccountDisabledForm()
		{
			components = null;

			InitializeComponent();

			// looks
			this.Icon = WinUtil.MainWindow.GetIcon();
			WinUtil.InitColors(this);

			// texts
			this.Text = resInfo.Title;
			this.buttonOK.Text = resInfo.OK;
			
			String link = resInfo["LinkText"].Replace("{0}", "\x000B[ ");
			WinUtil.TranslateLinkLabel(linkLabelInfo, link);
		}

		void buttonOK_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}


		void linkLabelInfo_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			this.Close();

			AppCommandsWindows.Instance.OpenAccountTab();

			ThreadUtilWindows.RunInMainThreadDelay(TimeSpan.FromMilliseconds(500), ConfigForm.SendToBackground);
		}

		private void InfoAccountNotLoadedForm_Load(object sender, EventArgs e)
		{
			using (Graphics graphics = this.CreateGraphics())
			{
				WinUtil.FixOKCancel(this, this.buttonOK, null);

				// fix sizes
				WinUtil.FixButtons(graphics, this.buttonOK);
			}
		}

		private static readonly object lockObject = new object();
		/// <summary>
		/// Set while a dialog from DoShow is open; it is read and written only under lockObject.
		/// </summary>
		private static bool shownForm = false;

		public static void DoShow()
		{
			lock (lockObject)
			{
				// A second call while the dialog is open returns at once instead of queuing
				// another dialog.
				if (shownForm)
				{
					return;
				}
				else
				{
					shownForm = true;
				}
			}

			try
			{
				using (InfoAccountDisabledForm form = new InfoAccountDisabledForm())
				{
					form.ShowDialog();
				}
			}
			finally
			{
				// Cleared in finally so that a closed or failed dialog lets the next DoShow show
				// it again.
				lock (lockObject)
				{
					shownForm = false;
				}
			}
		}

		/// <summary>
		/// buttonOK is both AcceptButton and CancelButton with DialogResult Cancel, so Enter,
		/// Escape and a click all close the dialog.
		/// </summary>
		private void InitializeComponent()
		{
			this.buttonOK = new System.Windows.Forms.Button();
			this.linkLabelInfo = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			this.buttonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom
						| System.Windows.Forms.AnchorStyles.Right)));
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.buttonOK.Location = new System.Drawing.Point(246, 100);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 0;
			this.buttonOK.Text = "&OK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// linkLabelInfo
			// 
			this.linkLabelInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.linkLabelInfo.LinkColor = System.Drawing.Color.DarkBlue;
			this.linkLabelInfo.Location = new System.Drawing.Point(12, 20);
			this.linkLabelInfo.Name = "linkLabelInfo";
			this.linkLabelInfo.Size = new System.Drawing.Size(309, 64);
			this.linkLabelInfo.TabIndex = 1;
			this.linkLabelInfo.TabStop = true;
			this.linkLabelInfo.Text = "LinkedLabel";
			this.linkLabelInfo.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelInfo_LinkClicked);
			// 
			// InfoAccountDisabledForm
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonOK;
			this.ClientSize = new System.Drawing.Size(333, 135);
			this.Controls.Add(this.linkLabelInfo);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "InfoAccountDisabledForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "AppName";
			this.Load += new System.EventHandler(this.InfoAccountNotLoadedForm_Load);
			this.ResumeLayout(false);

		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion
	}
}
