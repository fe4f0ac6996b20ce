/*
 * Builds the main toolbar as a single XToolbar that fills the control, adding one item per command
 * with a label from xt, an image and a click handler. Each handler only forwards to the shared
 * AppCommandsWindows instance. The pause and order items are kept as fields because application
 * events change their state later. AccountChanged re-runs InitStyle to set the order item's
 * visibility, and PauseChanged syncs the pause item's checked state through UpdatePause.
 */
namespace NntpApp.forms
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// Summary description for ZalradorToolbar.
	/// </summary>
	public class ZalradorToolbar : UserControl
	{
		/// <summary>
		/// Static, so every toolbar instance shares one resource object; its string keys give the
		/// item captions.
		/// </summary>
		private static util.XResource xt = new util.XResource("forms.ToolbarMain");

		/// <summary>
		/// Of all the items, only these two are stored, because their Checked or Visible state
		/// changes after construction.
		/// </summary>
		private controls.XToolbarItem order_button;
		private controls.XToolbarItem pause_button;
		private controls.XToolbar panel_toolbar;

		private IContainer components = null;

		/// <summary>
		/// Create a new instance
		/// </summary>
		public ZalradorToolbar()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// anzeigen
			this.panel_toolbar.SetDefaultStyle(controls.XToolbarStyle.StyleImageAndText);
			this.panel_toolbar.AddItem(xt["button_blacklist"], NntpApp.Images.ToolbarNewsgroups, new EventHandler(this.newsgroups_Click));
			this.panel_toolbar.AddItem(xt["button_upload"], NntpApp.Images.ToolbarUpload, new EventHandler(this.upload_Click));			
			this.panel_toolbar.AddItem(xt["button_search"], NntpApp.Images.ToolbarSearch, new EventHandler(this.searchEdit_ButtonClick));
            this.panel_toolbar.AddItem(xt["button_queueg"], NntpApp.Images.ToolbarTransferlist, new EventHandler(this.button_transfers_Click));
            this.panel_toolbar.AddItem(xt["button_autodlg"], NntpApp.Images.ToolbarWizard, new EventHandler(this.button_autodl_Click));
			// Stored so UpdatePause can set its checked state when the pause state changes
			// elsewhere.
			pause_button = this.panel_toolbar.AddItem(xt["button_pause"], NntpApp.Images.ToolbarPause, new EventHandler(this.pause_ButtonClick));
			this.panel_toolbar.AddItem(xt["button_files"], NntpApp.Images.ToolbarFiles, new EventHandler(this.files_ButtonClick));
			this.panel_toolbar.AddItem(xt["button_chat"], NntpApp.Images.ToolbarChat, new EventHandler(this.button_chat_Click));
			this.panel_toolbar.AddItem(xt["button_settings"], NntpApp.Images.ToolbarSettings, new EventHandler(this.settings_ButtonClick));
			// Stored so InitStyle can show it only for trial accounts.
			order_button = this.panel_toolbar.AddItem(xt["button_order"], NntpApp.Images.ToolbarOrder, new EventHandler(this.order_ButtonClick));

			// anzeigen
			this.panel_toolbar.BackgroundImage = NntpApp.Images.Background2;

			this.panel_toolbar.MarginBottom = 7;
			this.panel_toolbar.ItemSpacing = 18;

			// Must run after order_button has been assigned above, since InitStyle sets that
			// item's Visible flag.
			InitStyle();
			
			// A changed account can change IsTrialAccount, so the order item's visibility is
			// worked out again.
			nntp.AppEvents.AccountChanged += delegate { InitStyle(); };
			nntp.AppEvents.PauseChanged += delegate(bool paused)
			{
				// The paused value is captured in the inner delegate and handed, together with
				// this control, to RunInMainThreadNoWait, so UpdatePause gets the value from this
				// particular event.
				util.ThreadUtilWindows.RunInMainThreadNoWait(this, delegate { UpdatePause(paused); });
			};
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null) 
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void UpdatePause(bool a)
		{
			// Repaints only on a real change: with Checked false and a = true, it sets Checked and
			// invalidates, and a second call with true does nothing.
			if (this.pause_button.Checked != a)
			{
				this.pause_button.Checked = a;
				
				// Changing Checked alone does not redraw, so the toolbar is invalidated to show
				// the new state.
				this.panel_toolbar.Invalidate();
			}
		}	

		#region Vom Designer generierter Code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{			
			this.panel_toolbar = new NntpApp.controls.XToolbar();
			this.SuspendLayout();

			//
			// panel_toolbar
			//
			this.panel_toolbar.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel_toolbar.Location = new System.Drawing.Point(0, 0);
			this.panel_toolbar.Name = "UvS1HGOCA";
			this.panel_toolbar.Size = new System.Drawing.Size(840, 80);
			this.panel_toolbar.TabIndex = 0;

			this.Controls.Add(this.panel_toolbar);

			//
			// ZalradorToolbar
			//
			this.Name = "ZalradorToolbar";
			this.Size = new System.Drawing.Size(840, 80);
			this.ResumeLayout(false);
		}
		#endregion

		private void InitStyle()
		{
			// Visible exactly when the current configuration reports a trial account, hidden
			// otherwise.
			this.order_button.Visible = nntp.AppConfig.Instance.IsTrialAccount;
			this.panel_toolbar.Invalidate();
		}

		private void highSpeedCheckBox1_CheckedChanged(object sender, System.EventArgs e)
		{
			nntp.AppCommands.Instance.SetFlatrateActivated(true, true);
		}

		private void tempSpeedCheckBox2_CheckedChanged(object sender, System.EventArgs e)
		{
			nntp.AppCommands.Instance.SetFlatrateActivated(false, true);
		}

		private void panel_toolbar_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{

			System.Drawing.Image img = NntpApp.Images.Background2;			
			// If Background2 is null nothing is drawn; otherwise the image is stretched over the
			// whole client area.
			if (img != null)
			{
				e.Graphics.DrawImage(img, ClientRectangle);
			}
		}

		/// <summary>
		/// Like the handlers below, this one ignores sender and args and makes a single call on the
		/// shared AppCommandsWindows instance.
		/// </summary>
		private void newsgroups_Click(object sender, EventArgs args)
		{
			nntp.AppCommandsWindows.Instance.OpenGroupListTab();
		}

		private void upload_Click(object sender, EventArgs args)
		{
			nntp.AppCommandsWindows.Instance.OpenUploadTab();
		}

		private void searchEdit_ButtonClick(object sender, EventArgs args)
		{
			nntp.AppCommandsWindows.Instance.OpenSearchTab();
		}

		private void pause_ButtonClick(object sender, EventArgs args)
		{
			nntp.AppCommandsWindows.Instance.TogglePaused();
		}

		private void button_transfers_Click(object sender, EventArgs args)
		{
			nntp.AppCommandsWindows.Instance.OpenQueueTab();
		}
		
		private void files_ButtonClick(object sender, EventArgs args)
		{
			nntp.AppCommandsWindows.Instance.OpenDownloadHistoryTab();
		}
		
		private void button_autodl_Click(object sender, EventArgs args)
		{
			nntp.AppCommandsWindows.Instance.OpenAutoDownloadTab();
		}

		private void order_ButtonClick(object sender, EventArgs args)
		{
			nntp.AppCommandsWindows.Instance.OpenBuy();
		}

		private void settings_ButtonClick(object sender, EventArgs args)
		{
			nntp.AppCommandsWindows.Instance.ShowSettings();
		}
		
		private void button_chat_Click(object sender, EventArgs args)
		{
			nntp.AppCommandsWindows.Instance.OpenChatTab();
		}
	}
}
