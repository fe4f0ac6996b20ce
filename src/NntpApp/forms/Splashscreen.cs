using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.util;
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
#if WXWIDGETS
using System.Windows.Forms.Customization;
#endif

namespace NntpApp.forms
{
	public class Splashscreen : Form
	{
		private Image Image0;

		private PictureBox PictureBox1;

		private bool Close2;

		public Splashscreen()
		{
			Close2 = false;
			InitializeComponent();
			string text = App.L("慞堲ݤ強ᡤ曦魨ࡪ倬吮ᅰല倲ھ");
			if (Partner.Instance.IsCustomSplashscreen())
			{
				text = Partner.Instance.GetCustomSplashscreen();
			}
			// If the custom splash path is used, its image sets the window size instead of the
			// designer's 400 by 250.
			Image0 = (Image)new ImageObject(text);
			if (Image0 != null)
			{
				base.Width = Image0.Width;
				base.Height = Image0.Height;
				PictureBox1.Image = Image0;
			}
			WinUtil.InitColors(this);
#if WXWIDGETS
			ICreateWxWidgetsControl createWxWidgetsControl = base.Customization as ICreateWxWidgetsControl;
			if (createWxWidgetsControl != null)
			{
				createWxWidgetsControl.CreateWxWidgetsControl(this);
				SetIsWxWidgetControlCreated();
			}
#endif
			ThreadUtil.StartThread(App.L("慭堲＞᡼ᑂ吨挊ᅦྎ⭤ᑤỂ"), new ThreadStart(MainThread));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && Image0 != null)
			{
				Image0.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			PictureBox1 = new PictureBox();
			((System.ComponentModel.ISupportInitialize)PictureBox1).BeginInit();
			base.SuspendLayout();
			PictureBox1.Dock = DockStyle.Fill;
			PictureBox1.Location = new Point(0, 0);
			PictureBox1.Name = App.L("慺堲ࡤ戠□椢");
			PictureBox1.Size = new Size(400, 250);
			PictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
			PictureBox1.TabIndex = 0;
			PictureBox1.TabStop = false;
			PictureBox1.Click += new EventHandler(this.Splashscreen_Click);
			base.AutoScaleBaseSize = new Size(5, 13);
			base.ClientSize = new Size(400, 250);
			base.Controls.Add(PictureBox1);
			base.FormBorderStyle = FormBorderStyle.None;
			base.Name = App.L("慽堲改㰰ᘲԴᘶ䴸᰺");
			base.ShowInTaskbar = false;
			base.SizeGripStyle = SizeGripStyle.Hide;
			base.StartPosition = FormStartPosition.CenterScreen;
			base.Text = App.L("慾堲改㰰ᘲԴᘶ䴸᰺ᙼ吾愀壂");
			base.TopMost = true;
			base.Closing += new System.ComponentModel.CancelEventHandler(this.Splashscreen_Closing);
			((System.ComponentModel.ISupportInitialize)PictureBox1).EndInit();
			base.ResumeLayout(false);
		}

		private void Splashscreen_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void MainThread()
		{
			try
			{
				// The splash stays about 1.25 seconds unless a click closes it first.
				Thread.Sleep(1250);
				if (!base.IsDisposed && !Close2)
				{
					// Closing is queued to the UI loop, since this runs on a background thread.
#if WXWIDGETS
					Application.WxWidgetsApplication.Enqueue(new ThreadStart(DoClose));
#else
					BeginInvoke(new ThreadStart(DoClose));
#endif
				}
			}
			catch
			{
			}
		}

		private void Splashscreen_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			AppLog.Log(App.L("慾堲倰吲㠂ᘊō䘌敎倐䱒Ϥ"));
			e.Cancel = false;
			// Marks the form closed so a queued DoClose arriving later does nothing.
			Close2 = true;
		}

		private void DoClose()
		{
			if (!Close2)
			{
				// Mono ignores Close on a form that a modal screen (the account wizard) has disabled.
				Enabled = true;
				Close();
			}
		}
	}
}
