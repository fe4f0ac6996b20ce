/*
 * Always-on-top countdown dialog: a background thread polls every 100 ms and sends the remaining
 * seconds to the label on the UI thread. When time runs out, it sets Shutdown to true and closes
 * the form. Closing the form any other way sets the thread's quit flag and leaves Shutdown false.
 */
using NntpApp.nntp;
using NntpApp.util;
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace NntpApp.forms
{
	public class ShutdownCountDownForm : Form
	{
		/// <summary>
		/// The label counts from 15 down to 0, and the form closes once 16 whole seconds have
		/// elapsed, when left becomes -1.
		/// </summary>
		private const int TOTAL_SECONDS = 15;

		/// <summary>
		/// Set to true only by the worker's expiry callback, just before Close, so it tells expiry
		/// apart from cancel.
		/// </summary>
		public bool Shutdown;

		private static XResource Resource;

		private CountDownThread th;

		private Label labelMsg;

		private Label LabelMsg2;

		private Label labelSeconds;

		private Button ButtonCancel;

		private Label LabelCopyright;

		private System.ComponentModel.Container components;

		public ShutdownCountDownForm()
		{
			Shutdown = false;
			th = null;
			components = null;
			InitializeComponent();
			base.Icon = ZalraDor.forms.ZalraDorForm.AppIcon;
			base.Text = Resource.Title;
			labelMsg.Text = Resource.TranslateAppName(Resource[App.L("遂朮ݮ堰㶲熴ࡶ")], false);
			LabelMsg2.Text = Resource[App.L("遘朮ݮ堰㶲熴ࡶସ劺")];
			LabelCopyright.Text = Resource[App.L("遚朮ݮ堰㶲熴ࡶସ劺ᕼ屾ᅀ呂楄ᝆ㱈ొੌ੎")];
			ButtonCancel.Text = Resource.Cancel;
			WinUtil.InitColors(this);
		}

		static ShutdownCountDownForm()
		{
			Resource = new XResource(App.L("遜朮ݮ堰㶲熴ࡶସ劺ᕼ"));
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Runs on the UI thread through RunInMainThreadWait. A call arriving after close is
		/// skipped, and any exception is logged rather than passed back to the worker.
		/// </summary>
		public void ShowSeconds(int left)
		{
			try
			{
				if (!base.IsDisposed)
				{
					labelSeconds.Text = left.ToString();
				}
			}
			catch (Exception ex)
			{
				AppLog.Log(ex);
			}
		}

		private void InitializeComponent()
		{
			labelMsg = new Label();
			LabelMsg2 = new Label();
			labelSeconds = new Label();
			ButtonCancel = new Button();
			LabelCopyright = new Label();
			SuspendLayout();
			labelMsg.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
			labelMsg.FlatStyle = FlatStyle.System;
			labelMsg.ImeMode = ImeMode.NoControl;
			labelMsg.Location = new Point(24, 24);
			labelMsg.Name = App.L("埝札ݮ快䙘熬ࡢଛ劎ᘐ屢");
			labelMsg.Size = new Size(344, 48);
			labelMsg.TabIndex = 0;
			labelMsg.Text = App.L("域札ݮ快䙘熬ࡢଛ劎ᘐ屢ᕖ孚ᅂ呐楂ᝄ㱀ੂ譌㖞氠ತ౪䬬澮呰柲聴殶");
			LabelMsg2.FlatStyle = FlatStyle.System;
			LabelMsg2.ImeMode = ImeMode.NoControl;
			LabelMsg2.Location = new Point(24, 88);
			LabelMsg2.Name = App.L("埡札ݮ卜䙘熬ࡢଛ劎ᘐ屢ᕖ孚ᅐ");
			LabelMsg2.Size = new Size(56, 23);
			LabelMsg2.TabIndex = 1;
			LabelMsg2.Text = App.L("埣札ݮ卜䙜熠ࡄ");
			labelSeconds.FlatStyle = FlatStyle.System;
			labelSeconds.ImeMode = ImeMode.NoControl;
			labelSeconds.Location = new Point(80, 88);
			labelSeconds.Name = App.L("埥札ݮ吜䘞熠ࡄଈ劚ᘜ屴ᅊ囀楈ᝀ");
			labelSeconds.Size = new Size(24, 23);
			labelSeconds.TabIndex = 2;
			labelSeconds.TextAlign = ContentAlignment.TopCenter;
			ButtonCancel.Anchor = (AnchorStyles.Bottom | AnchorStyles.Right);
			ButtonCancel.DialogResult = DialogResult.Cancel;
			ButtonCancel.FlatStyle = FlatStyle.System;
			ButtonCancel.ImeMode = ImeMode.NoControl;
			ButtonCancel.Location = new Point(296, 128);
			ButtonCancel.Name = App.L("埪札ݮ吜䗐愒䙀ൂଔ劀ᘜ屴ᅊ囀ౖ扄");
			ButtonCancel.Size = new Size(80, 23);
			ButtonCancel.TabIndex = 3;
			ButtonCancel.Text = App.L("埬札ݮഈ剚㈜䀞");
			LabelCopyright.FlatStyle = FlatStyle.System;
			LabelCopyright.ImeMode = ImeMode.NoControl;
			LabelCopyright.Location = new Point(104, 88);
			LabelCopyright.Name = App.L("埮札ݮ嘜㈞䘠ᭂൄଚ劜ᘞ");
			LabelCopyright.TabIndex = 4;
			LabelCopyright.Text = App.L("埰札ݮ娜㈠䜢");
			AcceptButton = ButtonCancel;
			base.AutoScaleBaseSize = new Size(5, 13);
			CancelButton = ButtonCancel;
			base.ClientSize = new Size(386, 160);
			base.Controls.Add(LabelCopyright);
			base.Controls.Add(ButtonCancel);
			base.Controls.Add(labelSeconds);
			base.Controls.Add(LabelMsg2);
			base.Controls.Add(labelMsg);
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			base.MaximizeBox = false;
			base.MinimizeBox = false;
			base.Name = App.L("埲札ݮഔᝈ塠戢㈤ഠ屢");
			base.StartPosition = FormStartPosition.CenterScreen;
			base.Text = App.L("埞札ݮ堰㶲熴ࡶ");
			base.TopMost = true;
			base.Closing += new System.ComponentModel.CancelEventHandler(this.ShutdownCountDownForm_Closing);
			base.Load += new EventHandler(this.ShutdownCountDownForm_Load);
			ResumeLayout(false);
		}

		/// <summary>
		/// th is null until Load runs. The worker sees quit on its next poll, within about 100 ms.
		/// </summary>
		private void ShutdownCountDownForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (th != null)
			{
				th.quit = true;
			}
		}

		private void ShutdownCountDownForm_Load(object sender, EventArgs e)
		{
			using (Graphics gfx = CreateGraphics())
			{
				WinUtil.FixOKCancel(this, null, ButtonCancel);
				WinUtil.FixButtons(gfx, new Button[1]
				{
					ButtonCancel
				});
				ShowSeconds(TOTAL_SECONDS);
				WinUtil.FixLayout(gfx, LabelMsg2, labelSeconds, LabelCopyright);
			}
			// The thread starts only after the initial 15 is shown and the layout is fixed.
			th = new CountDownThread(this);
		}

		private class CountDownThread
		{
			private ShutdownCountDownForm form;

			public volatile bool quit;

			public CountDownThread(ShutdownCountDownForm form)
			{
				quit = false;
				this.form = form;
				ThreadUtil.StartThread("ShutdownCountDown", new ThreadStart(Run));
			}

			private void Run()
			{
				try
				{
					DateTime start = DateTime.Now;
					// Since no left value equals -1 before expiry, the first pass always updates
					// the label.
					int lastShown = -1;
					while (true)
					{
						// Whole seconds of wall-clock time, truncated: 2.9 s gives 2.
						int elapsed = (int)(DateTime.Now - start).TotalSeconds;
						// Ends the loop if the system clock is set back by two seconds or more.
						if (elapsed < -1)
						{
							break;
						}
						if (quit || form.IsDisposed)
						{
							break;
						}
						int left = TOTAL_SECONDS - elapsed;
						if (left < 0)
						{
							ThreadUtilWindows.RunInMainThreadWait(form, new ThreadStart(() =>
							{
								form.Shutdown = true;
								form.Close();
							}));
						}
						// The UI is called only when the whole-second value changes, roughly once
						// a second rather than every poll.
						if (lastShown != left)
						{
							lastShown = left;
							try
							{
								ThreadUtilWindows.RunInMainThreadWait(form, new ThreadStart(() => form.ShowSeconds(left)));
							}
							catch (Exception ex)
							{
								AppLog.Log("Could not show the remaining seconds", ex);
							}
						}
						Thread.Sleep(100);
					}
				}
				catch (Exception ex)
				{
					AppLog.Log("Shutdown countdown failed", ex);
				}
			}
		}
	}
}
