/*
 * Shows a modal notice that a media player is missing, with a link that starts its download and a
 * checkbox to stop future notices. DoShow checks the stored ignore flag and whether the player is
 * installed, then builds and shows the form through ThreadUtilWindows.RunInMainThreadWait. After
 * the dialog closes, a ticked checkbox is saved to AppConfig. The constructor replaces the
 * designer's fixed texts with resource strings, and the Load handler adjusts the OK button.
 * Exceptions are logged and reported as false.
 */
using NntpApp.controls;
using NntpApp.nntp;
using NntpApp.util;
using System;
using System.Windows.Forms;
using System.Threading;
using System.Drawing;

namespace NntpApp.audio
{
	/// <summary>
	/// Summary description for InfoVLCForm.
	/// </summary>
	public class InfoVLCForm : System.Windows.Forms.Form
	{

        /// <summary>
        /// Static and shared by every instance; the constructor reads the title, label, checkbox,
        /// button and link texts from it.
        /// </summary>
        private static XResource resources = new XResource("VLC Info");

        private Label labelInfo;
        private LinkLabel linkLabelVLC;
        private PlaceholderButton buttonOK;
        private CheckBox checkBoxIgnore;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public InfoVLCForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            Icon = WinUtil.MainWindow.GetIcon();

            Text = resources.Title;
            // In the resource text, "$" marks a line break.
            labelInfo.Text = resources["labelInfo"].Replace("$", "\n");
            WinUtil.Translate(resources, checkBoxIgnore);
            buttonOK.Text = resources.OK;

            linkLabelVLC.Text = resources["download"];
            // The link covers the whole translated text, because the designer's fixed length of 33
            // would not fit other languages.
            linkLabelVLC.LinkArea = new LinkArea(0, linkLabelVLC.Text.Length);

            WinUtil.InitColors(this);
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
			this.labelInfo = new System.Windows.Forms.Label();
			this.linkLabelVLC = new System.Windows.Forms.LinkLabel();
			this.buttonOK = new NntpApp.controls.PlaceholderButton();
			this.checkBoxIgnore = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// labelInfo
			// 
			this.labelInfo.Anchor = global::System.Windows.Forms.AnchorStyles.None;
			this.labelInfo.ImeMode = global::System.Windows.Forms.ImeMode.NoControl;
			this.labelInfo.Location = new global::System.Drawing.Point(16, 16);
			this.labelInfo.Name = "labelInfo";
			this.labelInfo.Size = new global::System.Drawing.Size(402, 72);
			this.labelInfo.TabIndex = 0;
			this.labelInfo.Text = "Diese Datei kann leider nicht wiedergeben werden.$Die Installation des VLC Media " +
				"Players erm�glicht das Abspielen und die Vorschau (Streaming) von Musik und Vid" +
				"eos. ";
			// 
			// linkLabelVLC
			// 
			this.linkLabelVLC.ImeMode = global::System.Windows.Forms.ImeMode.NoControl;
			this.linkLabelVLC.LinkArea = new global::System.Windows.Forms.LinkArea(0, 33);
			this.linkLabelVLC.LinkColor = global::System.Drawing.Color.DarkBlue;
			this.linkLabelVLC.Location = new global::System.Drawing.Point(16, 104);
			this.linkLabelVLC.Name = "linkLabelVLC";
			this.linkLabelVLC.Size = new global::System.Drawing.Size(392, 23);
			this.linkLabelVLC.TabIndex = 1;
			this.linkLabelVLC.TabStop = true;
			this.linkLabelVLC.Text = "VLC Media Player downloaden";
			this.linkLabelVLC.UseCompatibleTextRendering = true;
			this.linkLabelVLC.LinkClicked += new global::System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelVLC_LinkClicked);
			// 
			// buttonOK
			// 
			this.buttonOK.Anchor = global::System.Windows.Forms.AnchorStyles.Bottom | global::System.Windows.Forms.AnchorStyles.Right;
			this.buttonOK.DialogResult = global::System.Windows.Forms.DialogResult.Cancel;
			this.buttonOK.FlatStyle = global::System.Windows.Forms.FlatStyle.Flat;
			this.buttonOK.ImeMode = global::System.Windows.Forms.ImeMode.NoControl;
			this.buttonOK.Location = new global::System.Drawing.Point(346, 144);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new global::System.Drawing.Size(75, 23);
			this.buttonOK.TabIndex = 2;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new global::System.EventHandler(this.buttonOK_Click);
			// 
			// checkBoxIgnore
			// 
			this.checkBoxIgnore.Anchor = global::System.Windows.Forms.AnchorStyles.Bottom | global::System.Windows.Forms.AnchorStyles.Left;
			this.checkBoxIgnore.FlatStyle = global::System.Windows.Forms.FlatStyle.Flat;
			this.checkBoxIgnore.ImeMode = global::System.Windows.Forms.ImeMode.NoControl;
			this.checkBoxIgnore.Location = new global::System.Drawing.Point(16, 144);
			this.checkBoxIgnore.Name = "checkBoxIgnore";
			this.checkBoxIgnore.Size = new global::System.Drawing.Size(312, 24);
			this.checkBoxIgnore.TabIndex = 4;
			this.checkBoxIgnore.Text = "Diese Meldung nicht mehr anzeigen.";
			// 
			// InfoVLCForm
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new global::System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonOK;
			this.ClientSize = new global::System.Drawing.Size(434, 176);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.checkBoxIgnore);
			this.Controls.Add(this.linkLabelVLC);
			this.Controls.Add(this.labelInfo);
			this.FormBorderStyle = global::System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "InfoVLCForm";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = global::System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = global::System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Vorschau";
			this.Load += new global::System.EventHandler(this.InfoVLCForm_Load);
			this.ResumeLayout(false);
		}

        public static bool IsIgnored()
        {
            // The default of false means the notice appears until the user ticks the checkbox;
            // this key must match the one written in DoShow.
            return AppConfig.Instance.GetBool("Ignore.NoVLCPlayer.a", false);
        }

        public static bool DoShow()
        {
            // This overload honours the stored ignore flag, so a user who hid the notice never
            // sees it again.
            return DoShow(true);
        }

        /// <summary>
        /// Returns true only when the dialog was shown. It returns false when the notice is
        /// ignored, the player is installed, or an error was logged.
        /// </summary>
        public static bool DoShow(bool useIgnoredFlag)
        {
            try
            {
                if(IsIgnored())
                {
                    // Passing false shows the notice even after the user chose to hide it, unless
                    // the player is installed.
                    if(useIgnoredFlag)
                    {
                        return false;
                    }
                }
                if(nntp.audio.PlayerWindows.VLCPlayerInstalled())
                {
                    return false;
                }

                ThreadStart show = delegate
                {
                    using(InfoVLCForm d = new InfoVLCForm())
                    {
                        d.ShowDialog(WinUtil.MainWindow.GetControl());
                        // The checkbox is read after the dialog closes, but before disposal. The
                        // flag is only ever set here, never cleared.
                        if(d.checkBoxIgnore.Checked)
                        {
                            AppConfig.Instance.SetBool("Ignore.NoVLCPlayer.a", true);
                            AppConfig.Instance.Save();
                        }
                    }
                };
                // The form is created inside the delegate, so it is built and shown on the thread
                // that runs the delegate, not on the caller's thread.
                ThreadUtilWindows.RunInMainThreadWait(show);

                return true;
            }
            catch(Exception ex)
            {
                AppLog.Log(ex);
                return false;
            }
        }

        /// <summary>
        /// The handler does not close the form, so the dialog stays open while the download command
        /// runs.
        /// </summary>
        private void linkLabelVLC_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            AppCommandsWindows.Instance.DownloadVLCPlayer();
        }

        private void buttonOK_Click(object sender, System.EventArgs e)
        {
            // The form maps both AcceptButton and CancelButton to this button, so Enter and Escape
            // also close the dialog and end the ShowDialog call in DoShow.
            Close();
        }

        private void InfoVLCForm_Load(object sender, System.EventArgs e)
        {
            // The graphics object is disposed as soon as both calls return, so neither may keep
            // it.
            using(Graphics g = CreateGraphics())
            {
                WinUtil.FixOKCancel(this, buttonOK, null);
                WinUtil.FixButtons(g, buttonOK);
            }
        }

	}
}
