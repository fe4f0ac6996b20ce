/*
 * Shows a modal dialog about playlists with links to download VLC and WinAmp, unless the user has
 * turned it off through the config key audio.playlist.info.ignore. Callers use DoShow, which
 * checks the flag and runs the private Show through ZalraDor.Instance.Invoke. Show creates, shows
 * and disposes the form, and saves the flag if the checkbox was ticked. Errors in either step are
 * swallowed.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using NntpApp.nntp;
using NntpApp.forms;

namespace NntpApp.nntp.audio
{
	/// <summary>
	/// Info dialog about playlists, with links to download audio players.
	/// </summary>
	public class InfoPlaylistForm : System.Windows.Forms.Form
	{
		private static NntpApp.util.XResource rs = new NntpApp.util.XResource("audio-playlist");
		
		private System.Windows.Forms.Label lblText;
		private System.Windows.Forms.LinkLabel linkVLC;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.CheckBox cbxIgnoreStart;
		private System.Windows.Forms.LinkLabel linkWinAmp;
		private System.ComponentModel.Container components = null;

		//////////////////////////////////////////////////////////////////////////

		private InfoPlaylistForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			Text = rs.Title;
			// The resource text marks line breaks as <br>, and these are turned into real newlines
			// for the label.
			lblText.Text = rs[1].Replace("<br>", "\n");
			cbxIgnoreStart.Text = rs.XTranslate(cbxIgnoreStart.Text);
			// Only the text is translated. The link area stays at the designer's first 33
			// characters.
			linkVLC.Text = rs.XTranslate(linkVLC.Text);
			btnOK.Text = rs.OK;
			
			// Init colors
			NntpApp.util.WinUtil.InitColors(this);
			
			// Icon
			this.Icon = global::NntpApp.forms.ZalraDor.Instance.Icon;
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


		private void InitializeComponent()
		{
			this.lblText = new System.Windows.Forms.Label();
			this.linkVLC = new System.Windows.Forms.LinkLabel();
			this.btnOK = new System.Windows.Forms.Button();
			this.cbxIgnoreStart = new System.Windows.Forms.CheckBox();
			this.linkWinAmp = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			// 
			// lblText
			// 
			this.lblText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblText.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblText.Location = new System.Drawing.Point(16, 16);
			this.lblText.Name = "lblText";
			this.lblText.Size = new System.Drawing.Size(370, 48);
			this.lblText.TabIndex = 0;
			this.lblText.Text = "NntpApp.properties.resource.label.B";
			// 
			// linkVLC
			// 
			this.linkVLC.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.linkVLC.LinkArea = new System.Windows.Forms.LinkArea(0, 33);
			this.linkVLC.LinkBehavior = System.Windows.Forms.LinkBehavior.SystemDefault;
			this.linkVLC.LinkColor = System.Drawing.Color.DarkBlue;
			this.linkVLC.Location = new System.Drawing.Point(16, 88);
			this.linkVLC.Name = "linkVLC";
			this.linkVLC.Size = new System.Drawing.Size(376, 23);
			this.linkVLC.TabIndex = 1;
			this.linkVLC.Text = "NntpApp.properties.resource.label.A";
			this.linkVLC.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkClicked);
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnOK.FlatStyle = FlatStyle.System;
			this.btnOK.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.btnOK.Location = new System.Drawing.Point(314, 128);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// cbxIgnoreStart
			// 
			this.cbxIgnoreStart.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.cbxIgnoreStart.Checked = false;
			this.cbxIgnoreStart.CheckState = System.Windows.Forms.CheckState.Unchecked;
			this.cbxIgnoreStart.FlatStyle = FlatStyle.System;
			this.cbxIgnoreStart.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.cbxIgnoreStart.Location = new System.Drawing.Point(16, 128);
			this.cbxIgnoreStart.Name = "cbxIgnoreStart";
			this.cbxIgnoreStart.Size = new System.Drawing.Size(312, 24);
			this.cbxIgnoreStart.TabIndex = 4;
			this.cbxIgnoreStart.Text = "NntpApp.properties.resource.label.C";
			// 
			// linkWinAmp
			// 
			this.linkWinAmp.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.linkWinAmp.LinkArea = new System.Windows.Forms.LinkArea(0, 6);
			this.linkWinAmp.LinkBehavior = System.Windows.Forms.LinkBehavior.SystemDefault;
			this.linkWinAmp.LinkColor = System.Drawing.Color.DarkBlue;
			this.linkWinAmp.Location = new System.Drawing.Point(16, 64);
			this.linkWinAmp.Name = "linkWinAmp";
			this.linkWinAmp.Size = new System.Drawing.Size(376, 23);
			this.linkWinAmp.TabIndex = 3;
			this.linkWinAmp.Text = "WinAmp.link";
			this.linkWinAmp.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkWinAmp_LinkClicked);
			// 
			// InfoHttpForm
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnOK;
			this.ClientSize = new System.Drawing.Size(402, 160);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.linkWinAmp);
			this.Controls.Add(this.cbxIgnoreStart);
			this.Controls.Add(this.linkVLC);
			this.Controls.Add(this.lblText);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "InfoHttpForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "NntpApp.properties.resource.title.NntpApp.InfoVLCForm";
			this.Load += new EventHandler(InfoVLCForm_Load);
			this.ResumeLayout(false);
		}
		
		//////////////////////////////////////////////////////////////////////////
		// Show
		//////////////////////////////////////////////////////////////////////////

		/// <summary>
		/// Show, if not ignored
		/// </summary>
		public static void DoShow()
		{
			try
			{
				// A missing key counts as false, so the dialog shows until the user opts out.
				if (AppConfig.Instance.GetBool("audio.playlist.info.ignore", false))
				{
					return;
				}
				
				// The form is built and shown inside Invoke rather than on the calling thread.
				ZalraDor.Instance.Invoke(new ThreadStart(InfoPlaylistForm.Show));
			}
			catch
			{
			}
		}

		private static void Show()
		{
			try
			{
				using (InfoPlaylistForm f = new InfoPlaylistForm())
				{
					f.ShowDialog(ZalraDor.Instance);
					// The checkbox is read after the modal dialog closes, before the using block
					// disposes the form.
					if (f.cbxIgnoreStart.Checked)
					{
						AppConfig.Instance.SetBool("audio.playlist.info.ignore", true);
						AppConfig.Instance.Save();
					}
				}
			}
			catch 
			{
			}
		}
		
		//////////////////////////////////////////////////////////////////////////
		// Event
		//////////////////////////////////////////////////////////////////////////
		
		private void LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs args)
		{
			AppCommandsWindows.Instance.DownloadVLCPlayer();
		}

		private void linkWinAmp_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			AppCommandsWindows.Instance.DownloadWinAmp();
		}
		
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			Close();
		}
		
		private void InfoVLCForm_Load(object sender, System.EventArgs e)
		{
			// The Graphics object is only needed for these two button adjustments and is disposed
			// right after them.
			using (System.Drawing.Graphics canvas = this.CreateGraphics())
			{
				NntpApp.util.WinUtil.FixOKCancel(this, btnOK, null);
				NntpApp.util.WinUtil.FixButtons(canvas, btnOK);
			}
		}
	}
}
