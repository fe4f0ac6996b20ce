/*
 * A bar of image-view buttons for Slideshow, Select All, Select None, Download and a Comments
 * button that starts hidden. Each handler forwards directly to an ArticleCommands object given by
 * SetArticleCommands. Unlike the article toolbar, it raises no before-action event and does not
 * change which buttons are enabled.
 */
using System.ComponentModel;
using System.Windows.Forms;

using NntpApp.util;
using NntpApp.nntp;

namespace NntpApp.controls
{
	/// <summary>
	/// Image button bar
	/// </summary>
	public class ImageButtonBar : System.Windows.Forms.UserControl
	{
		static XResource resources = new XResource("Image Toolbar");

		XToolbarItem bSlideshow;
		XToolbarItem bSelectAll;
		XToolbarItem bSelectNone;
		XToolbarItem bDownload;
		XToolbarItem bComments;

		/// <summary>
		/// Stays null until SetArticleCommands is called, and every click handler dereferences it,
		/// so it must be set before the bar is used.
		/// </summary>
		ArticleCommands cmds;

		XToolbar toolbar;
		private System.ComponentModel.IContainer components;
		
		public ImageButtonBar()
		{
			InitializeComponent();

			InitToolbar();
			WinUtil.InitColors(this);
			WinUtil.InheritBackColor(this, this.toolbar);
		}

		void InitToolbar()
		{
			bSlideshow = toolbar.AddItem("bSlideshow", resources, resources["bSlideshow"], Images.ImageSlideshow, new System.EventHandler(bSlideshow_Click));
			bSelectAll = toolbar.AddItem("bSelectAll", resources, resources["bSelectAll"], Images.Check, new System.EventHandler(bSelectAll_Click));
			bSelectNone = toolbar.AddItem("bSelectNone", resources, resources["bSelectNone"], Images.Delete, new System.EventHandler(bSelectNone_Click));
			bDownload = toolbar.AddItem("bDownload", resources, resources["bDownload"], Images.DiskBlue, new System.EventHandler(bDownload_Click));

			// The Comments caption comes from the Garnefen Toolbar resource set, not from this
			// toolbar's own.
			XResource resourcesGarnefen = new XResource("Garnefen Toolbar");
			bComments = toolbar.AddItem("bComments", resourcesGarnefen, resourcesGarnefen["bComments"], Images.Comments, delegate(object a, System.EventArgs b) { CmdComments(); });
			// The Comments button stays hidden until the host calls ShowComments.
			bComments.Visible = false;
		}

		public void ShowComments()
		{
			bComments.Visible = true;
		}

		/// <summary>
		/// Opens the current garnefen in its Comments view, owned by the parent form; with no
		/// current garnefen the click does nothing.
		/// </summary>
		void CmdComments()
		{
			Garnefen garnefen = cmds.GetThread();
			if(garnefen != null)
				ServerUtil.OpenGarnefen(ParentForm, garnefen, GarnefenView.Comments);
		}

		public void SetArticleCommands(ArticleCommands cmds)
		{
			this.cmds = cmds;
		}

		#region Event Handlers
		void bSlideshow_Click(object sender, System.EventArgs e)
		{
			cmds.Slideshow();
		}

		void bSelectNone_Click(object sender, System.EventArgs e)
		{
			cmds.SelectNone();
		}

		void bSelectAll_Click(object sender, System.EventArgs e)
		{
			cmds.SelectAll();
		}

		void bDownload_Click(object sender, System.EventArgs e)
		{
			cmds.DownloadArticles(false);
		}
		#endregion

		#region Component Designer generated code
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.toolbar = new XToolbar();
			this.SuspendLayout();
			//
			// toolbar
			//
			this.toolbar.BoundsSpacing = 2;
			this.toolbar.Dock = System.Windows.Forms.DockStyle.Fill;
			this.toolbar.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.toolbar.ItemSpacing = 10;
			this.toolbar.Location = new System.Drawing.Point(0, 0);
			this.toolbar.MarginBottom = 5;
			this.toolbar.MarginLeft = 10;
			this.toolbar.MarginRight = 10;
			this.toolbar.MarginTop = 5;
			this.toolbar.Name = "toolbar";
			this.toolbar.Size = new System.Drawing.Size(808, 22);
			this.toolbar.TabIndex = 0;
			//
			// ImageButtonBar
			//
			this.Controls.Add(this.toolbar);
			this.Name = "ImageButtonBar";
			this.Size = new System.Drawing.Size(808, 22);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
