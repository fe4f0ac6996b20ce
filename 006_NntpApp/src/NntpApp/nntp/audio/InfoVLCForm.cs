/*
 * Suggests installing the VLC player in a modal dialog with a download link and a "don't show
 * again" checkbox, stored under audio.vlc.info.ignore. DoShow decides whether to show it, runs the
 * private Show through ZalraDor.Instance.Invoke, and returns true only when it got that far. Show
 * saves the flag when the box is ticked, and swallows errors.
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
	/// Info dialog suggesting to install the VLC player.
	/// </summary>
	public class InfoVLCForm : System.Windows.Forms.Form
	{
		private static NntpApp.util.XResource rs = new NntpApp.util.XResource("audio-vlc");
		
		private System.Windows.Forms.Label lblText;
		private System.Windows.Forms.LinkLabel linkLabel;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.CheckBox cbxIgnoreStart;

		private System.ComponentModel.Container components = null;

		//////////////////////////////////////////////////////////////////////////

		private InfoVLCForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Icon
			this.Icon = global::NntpApp.forms.ZalraDor.Instance.Icon;

			Text = rs.Title;
			// The resource marks line breaks as <br>, and these become newlines in the label.
			lblText.Text = rs[1].Replace("<br>", "\n");
			cbxIgnoreStart.Text = rs.XTranslate(cbxIgnoreStart.Text);
			btnOK.Text = rs.OK;
			linkLabel.Text = rs[2];
			// The link area is recomputed from the translated text, so the whole link string is
			// clickable whatever its length.
			linkLabel.LinkArea = new LinkArea(0, linkLabel.Text.Length);
			
			// Init colors
			NntpApp.util.WinUtil.InitColors(this);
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
			this.linkLabel = new System.Windows.Forms.LinkLabel();
			this.btnOK = new System.Windows.Forms.Button();
			this.cbxIgnoreStart = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// lblText
			// 
			this.lblText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.lblText.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblText.Location = new System.Drawing.Point(16, 16);
			this.lblText.Name = "lblText";
			this.lblText.Size = new System.Drawing.Size(402, 72);
			this.lblText.TabIndex = 0;
			this.lblText.Text = "NntpApp.properties.resource.label.B";
			// 
			// linkLabel
			// 
			this.linkLabel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.linkLabel.LinkArea = new System.Windows.Forms.LinkArea(0, 33);
			this.linkLabel.LinkColor = System.Drawing.Color.DarkBlue;
			this.linkLabel.Location = new System.Drawing.Point(16, 104);
			this.linkLabel.Name = "linkLabel";
			this.linkLabel.Size = new System.Drawing.Size(392, 23);
			this.linkLabel.TabIndex = 1;
			this.linkLabel.TabStop = true;
			this.linkLabel.Text = "NntpApp.properties.resource.label.A";
			this.linkLabel.UseCompatibleTextRendering = true;
			this.linkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkClicked);
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnOK.FlatStyle = FlatStyle.System;
			this.btnOK.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.btnOK.Location = new System.Drawing.Point(346, 144);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// cbxIgnoreStart
			// 
			this.cbxIgnoreStart.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.cbxIgnoreStart.FlatStyle = FlatStyle.System;
			this.cbxIgnoreStart.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.cbxIgnoreStart.Location = new System.Drawing.Point(16, 144);
			this.cbxIgnoreStart.Name = "cbxIgnoreStart";
			this.cbxIgnoreStart.Size = new System.Drawing.Size(312, 24);
			this.cbxIgnoreStart.TabIndex = 4;
			this.cbxIgnoreStart.Text = "NntpApp.properties.resource.label.C";
			// 
			// InfoVLCForm
			// 
			this.AcceptButton = this.btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnOK;
			this.ClientSize = new System.Drawing.Size(434, 176);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.cbxIgnoreStart);
			this.Controls.Add(this.linkLabel);
			this.Controls.Add(this.lblText);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "InfoVLCForm";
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
		/// Whether the info has been ignored
		/// </summary>
		public static bool IsIgnored()
		{
			// A missing key counts as not ignored.
			return AppConfig.Instance.GetBool("audio.vlc.info.ignore", false);
		}
		
		/// <summary>
		/// Show, if not ignored
		/// </summary>
		public static bool DoShow()
		{
			return DoShow(true);
		}
		
		/// <summary>
		/// Show, if not ignored
		/// </summary>
		public static bool DoShow(bool useIgnoredFlag)
		{
			try
			{
				// The ignore flag only blocks the dialog when useIgnoredFlag is true. With false,
				// an ignored dialog can still appear.
				if (IsIgnored())
				{
					if (useIgnoredFlag) 
					{
						return false;
					}
				}
				
				// The dialog is never shown if VLC is already installed, whichever flag is passed.
				if (PlayerWindows.VLCPlayerInstalled())
				{
					return false;
				}
				
				ZalraDor.Instance.Invoke(new ThreadStart(InfoVLCForm.Show));
				return true;
			}
			catch
			{
				// Any failure reports false, the same as not shown.
				return false;
			}
		}
		
		private static void Show()
		{
			try
			{
				using (InfoVLCForm f = new InfoVLCForm())
				{
					f.ShowDialog(ZalraDor.Instance);
					// The checkbox is read after the modal dialog returns, while the form is not
					// yet disposed.
					if (f.cbxIgnoreStart.Checked)
					{
						AppConfig.Instance.SetBool("audio.vlc.info.ignore", true);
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

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			Close();
		}
		
		private void InfoVLCForm_Load(object sender, System.EventArgs e)
		{
			using (System.Drawing.Graphics canvas = this.CreateGraphics())
			{
				NntpApp.util.WinUtil.FixOKCancel(this, btnOK, null);
				NntpApp.util.WinUtil.FixButtons(canvas, btnOK);
			}
		}
	}
}
