/*
 * Hosts the upload tab: a toolbar over three panels (browse, my uploads, admin) that share the
 * same bounds, with one panel visible at a time. The constructor builds the toolbar from account,
 * admin and server-permission checks and records the browse panel as current. Toolbar clicks go
 * through Show, which hides the previous panel, shows the new one and updates the tab title on the
 * main form. Bookmarks come from whichever panel is current, and the static Instance holds the
 * most recently constructed tab.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.controls;
using NntpApp.forms;
using NntpApp.nntp;
using NntpApp.nntp.bookmark;
using NntpApp.nntp.config;
using NntpApp.nntp.server;
using NntpApp.nntp.upload;
using NntpApp.util;
using ZalraDor.upload;
using NntpApp.bookmark;

namespace NntpApp.nntp.upload
{
	/// <summary> 
	/// Summary description for UploadTab.
	/// </summary>
	public class UploadTab : System.Windows.Forms.UserControl, BookmarkTab, IConfigTargetTab
	{
		#region Designer

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public UploadTab()
		{
			components = null;
			Panel_TableControl = null;

			InitializeComponent();

			// If color or toolbar setup throws, the error is only logged and construction
			// continues, so the tab can appear with a partial or empty toolbar.
			try
			{
				WinUtil.InitColors(this);

				LoadToolbar();
				GraphicsUtil.InitDefaultToolbar(toolbar);
			}
			catch (Exception e)
			{
				AppLog.Log(e);
			}

			// The designer leaves only panelBrowse visible, so it is recorded as current here;
			// Show can then hide it when another panel is chosen.
			Panel_TableControl = panelBrowse;

			// Each construction overwrites this static reference, so it points to the last
			// UploadTab created.
			Instance = this;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.panelAdmin = new UploadAdminPanel();
			this.panelBrowse = new BrowseUploadsPanel();
			this.panelMy = new MyUploadsPanel();
			this.toolbar = new NntpApp.controls.XToolbar();
			this.SuspendLayout();
			// 
			// panelAdmin
			// 
			this.panelAdmin.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.panelAdmin.Cursor = System.Windows.Forms.Cursors.Default;
			this.panelAdmin.Location = new System.Drawing.Point(80, 112);
			this.panelAdmin.Name = "panelAdmin";
			this.panelAdmin.Size = new System.Drawing.Size(130, 195);
			this.panelAdmin.TabIndex = 3;
			this.panelAdmin.Visible = false;
			// 
			// panelBrowse
			// 
			this.panelBrowse.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.panelBrowse.Location = new System.Drawing.Point(57, 58);
			this.panelBrowse.Name = "panelBrowse";
			this.panelBrowse.Size = new System.Drawing.Size(135, 249);
			this.panelBrowse.TabIndex = 2;
			// 
			// panelMy
			// 
			this.panelMy.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.panelMy.Cursor = System.Windows.Forms.Cursors.Default;
			this.panelMy.Location = new System.Drawing.Point(23, 58);
			this.panelMy.Name = "panelMy";
			this.panelMy.Size = new System.Drawing.Size(222, 249);
			this.panelMy.TabIndex = 1;
			this.panelMy.Visible = false;
			// 
			// toolbar
			// 
			this.toolbar.Anchor = (System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right));
			this.toolbar.BackColor = System.Drawing.SystemColors.Control;
			this.toolbar.BoundsSpacing = 2;
			this.toolbar.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.toolbar.ItemSpacing = 10;
			this.toolbar.Location = new System.Drawing.Point(0, 0);
			this.toolbar.MarginBottom = 5;
			this.toolbar.MarginLeft = 10;
			this.toolbar.MarginRight = 10;
			this.toolbar.MarginTop = 5;
			this.toolbar.Name = "toolbar";
			this.toolbar.Size = new System.Drawing.Size(689, 36);
			this.toolbar.TabIndex = 0;
			// 
			// UploadTab
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.panelAdmin);
			this.Controls.Add(this.panelBrowse);
			this.Controls.Add(this.panelMy);
			this.Controls.Add(this.toolbar);
			this.Name = "UploadTab";
			this.Size = new System.Drawing.Size(689, 386);
			this.Load += new System.EventHandler(this.UploadTab_Load);
			this.ResumeLayout(false);

		}
		#endregion
		#endregion

		#region GetTitle

		private static XResource _resource = new XResource(XU.UploadTab);
		
		public static string Title
		{
			get
			{
				return _resource.Title;
			}
		}

		#endregion

		#region Control variables

		public static UploadTab Instance = null;

		private System.Windows.Forms.Control Panel_TableControl;
		private NntpApp.controls.XToolbar toolbar;
		private MyUploadsPanel panelMy;
		private BrowseUploadsPanel panelBrowse;
		private UploadAdminPanel panelAdmin;

		#endregion

		#region LoadToolbar

		private void LoadToolbar()
		{
			// Browse Uploads is always added; the other buttons depend on account configuration,
			// the admin flag and server permission.
			toolbar.AddItem(_resource[XU.BrowseUploads], Images.FolderUp, new EventHandler(btnBrowseUploads_Click));
			if (AppConfig.Instance.IsAccountConfigured)
			{
				toolbar.AddItem(_resource[XU.MyUploads], Images.MyUploads, new EventHandler(btnMyUploads_Click));
			}
			if (Program.IsFreezoneAdmin)
			{
				toolbar.AddItem(UploadAdminPanel.Title, Images.Text, new EventHandler(btnAdmin_Click));
			}
			if (ServerPermission.CreateUploadAllowed)
			{
				// The new-upload button appears whenever the server permits creating uploads, but
				// it stays disabled unless Program.UploadAllowed is set.
				XToolbarItem btnUpload = toolbar.AddItem(NewUploadForm.TitleNew, Images.NewUpload, new EventHandler(btnNew_Click));
				btnUpload.BeginGroup = true;
				btnUpload.Enabled = Program.UploadAllowed;
			}
			XToolbarItem btnHelp = toolbar.AddItem(_resource[XU.Help], Images.InvisibleIconSpacer, new EventHandler(btnHelp_Click));
			btnHelp.BeginGroup = true;
		}

		#endregion

		#region Toolbar handlers

		// show browse uploads
		private void btnBrowseUploads_Click(object sender, EventArgs e)
		{
			ShowBrowseUploads();
		}

		// show my uploads
		private void btnMyUploads_Click(object sender, EventArgs e)
		{
			ShowMyUploads();
		}

		// show admin
		private void btnAdmin_Click(object sender, EventArgs e)
		{
			ShowAdmin();
		}

		#endregion

		#region btnNew_Click

		private void btnNew_Click(object sender, EventArgs e)
		{
			// Panels reload only when the dialog returned OK, and the admin panel reloads only for
			// admins.
			bool changed = UploadUtilWindows.ShowNewUploadForm(false);
			if (changed)
			{
				panelMy.Reload(false);
				if (Program.IsFreezoneAdmin)
				{
					panelAdmin.Reload();
				}
			}
		}

		#endregion

		#region btnHelp_Click

		// open help page
		private void btnHelp_Click(object sender, EventArgs e)
		{
			InfoUploadForm.Show(false, true, InfoUploadForm.IsConfirmed());
		}

		#endregion

		#region UploadTab_Load

		// form loaded
		private void UploadTab_Load(object sender, System.EventArgs e)
		{
			// Panels fill the area below the toolbar with a 4-pixel inset on each side: for a
			// 689x386 tab with a toolbar bottom of 36, this gives x=4, width 681, height 350.
			Rectangle bounds = new Rectangle(4, toolbar.Bottom, this.Width - 8, this.Height - toolbar.Bottom);
			panelMy.Bounds = bounds;
			panelBrowse.Bounds = bounds;
			panelAdmin.Bounds = bounds;
			// Browse is already the current panel, so Show changes neither its visibility nor the
			// tab title here.
			ShowBrowseUploads();
			InfoUploadForm.Show(false, false, true);
		}

		#endregion

		#region ShowXXX

		// show browse
		public void ShowBrowseUploads()
		{
			Show(panelBrowse, BrowseUploadsPanel.Title);
		}

		// show my uploads
		public void ShowMyUploads()
		{
			Show(panelMy, _resource[XU.MyUploads]);
			// The list reloads every time this panel is shown, not only on the first switch.
			panelMy.Reload(true);
		}

		// show admin
		public void ShowAdmin()
		{
			// This guard keeps non-admins off the admin panel even when the method is called
			// directly rather than from the toolbar.
			if (Program.IsFreezoneAdmin)
			{
				Show(panelAdmin, UploadAdminPanel.Title);
				panelAdmin.Reload();
			}
		}

		#endregion

		#region Show

		// show panel
		private void Show(Control panel, string title)
		{
			// Selecting the panel that is already current does nothing, so the tab title is set
			// only on an actual switch.
			if (panel != Panel_TableControl)
			{
				if (Panel_TableControl != null)
				{
					Panel_TableControl.Visible = false;
				}
				Panel_TableControl = panel;
				panel.Visible = true;

				ZalraDor.forms.ZalraDorForm.Instance.SetTabTitle(this, title);
			}
		}

		#endregion

		#region Bookmark

		// get bookmark
		public Bookmark GetBookmark()
		{
			// Bookmarking is delegated to the current panel; if that panel does not implement
			// BookmarkTab, no bookmark is returned.
			if (Panel_TableControl is BookmarkTab)
				return ((BookmarkTab)Panel_TableControl).GetBookmark();
			return null;
		}

		#endregion

		#region IConfigTab

		// config target of this tab
		public ConfigTarget GetConfigTarget()
		{
			return ConfigTarget.Servers;
		}

		#endregion
	}
}
