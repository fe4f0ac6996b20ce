/*
 * A toolbar of article buttons with a status label to their right, over a shared ArticleCommands
 * object. Each button click raises BeforeAction and then forwards to the matching command.
 * SelectionChanged reads the selected articles, all articles and the current garnefen from that
 * object, then sets which buttons are enabled and what the label says. The label is placed at the
 * toolbar's preferred width on Load and again whenever a button's visibility changes. The host
 * should call SelectionChanged after each selection change, since nothing here refreshes the
 * buttons on its own.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;

using NntpApp.nntp;
using NntpApp.util;
using NntpApp.tracking;

namespace NntpApp.controls
{
	[IgnoreInTrackingPath]
	public class ArticleToolbar : UserControl
	{
		/// <summary>
		/// Static, so every instance shares one resource set for button captions and for the status
		/// text keys.
		/// </summary>
		static XResource resources = new XResource("Article Toolbar");

		/// <summary>
		/// When false, the status text for a multi-article selection leaves out the total size.
		/// </summary>
		bool showSize = true;
		public bool ShowSize
		{
			set { showSize = value; }
			get { return showSize; }
		}

		XToolbarItem bDiscussion;
		XToolbarItem bDownloadWizard;
		XToolbarItem bDownload;
		XToolbarItem bSelectSeries;
		XToolbarItem bSelectAll;
		XToolbarItem bSlideshow;
		XToolbarItem bMp3Preview;
		/// <summary>
		/// When at most one article is selected, this makes the label show the count and total size
		/// of all articles instead of staying blank.
		/// </summary>
		public bool ShowAllFilesInfo = false;

		public delegate void BeforeActionHandler();
		/// <summary>
		/// Raised at the start of every button click, before the command runs; with no subscribers
		/// nothing happens.
		/// </summary>
		public event BeforeActionHandler BeforeAction;
		/// <summary>
		/// A default instance is used until the ArticleCommands setter replaces it.
		/// </summary>
		ArticleCommands cmds = new ArticleCommands();

		/// <summary>
		/// Write-only; replacing the commands does not refresh the buttons, so call
		/// SelectionChanged afterwards.
		/// </summary>
		public ArticleCommands ArticleCommands { set { cmds = value; } }

		public bool DiscussionVisible { set { _setVisible(bDiscussion, value); } }

		public bool DownloadWizardVisible { set { _setVisible(bDownloadWizard, value); } }

		System.Windows.Forms.Label labelInfo;
		XToolbar toolbar;
		private System.ComponentModel.IContainer components;

		public ArticleToolbar()
		{
			InitializeComponent();

			// Must run after InitializeComponent, which creates the toolbar that items are added
			// to.
			InitToolbar();
			WinUtil.InitColors(this);

			WinUtil.InheritBackColor(this, toolbar);
		}

		void InitToolbar()
		{
			bDiscussion = toolbar.AddItem("bDiscussion", resources, resources["bDiscussion"], Images.QuestionAnswer, new EventHandler(buttonDiscussion_Click));
			bSlideshow = toolbar.AddItem("bSlideshow", resources, resources["bSlideshow"], Images.ImageSlideshow, new EventHandler(buttonSlideshow_Click));
			bMp3Preview = toolbar.AddItem("bMP3Preview", resources, resources["bMp3Preview"], Images.MediaPlay, new EventHandler(buttonMp3Preview_Click));
			bSelectSeries = toolbar.AddItem("bSelectSeries", resources, resources["bSelectSeries"], Images.SelectSeries, new EventHandler(buttonSelectSeries_Click));
			bSelectSeries.BeginGroup = true;
			bSelectAll = toolbar.AddItem("bSelectAll", resources, resources["bSelectAll"], Images.SelectAll, new EventHandler(buttonSelectAll_Click));
			bDownloadWizard = toolbar.AddItem("bDownloadWizard", resources, resources["bDownloadWizard"], Images.DownloadWizard, new EventHandler(buttonDownloadWizard_Click));
			// Hidden at start; _setVisible moves the group start to Download while the wizard is
			// hidden and back to the wizard when it is shown.
			bDownloadWizard.Visible = false;
			bDownloadWizard.BeginGroup = true;
			bDownload = toolbar.AddItem("bDownload", resources, resources["bDownload"], Images.Download, new EventHandler(buttonDownload_Click));

			GraphicsUtil.InitDefaultToolbar(toolbar);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.labelInfo = new System.Windows.Forms.Label();
			this.toolbar = new XToolbar();
			this.SuspendLayout();
			//
			// labelInfo
			//
			this.labelInfo.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
			this.labelInfo.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.labelInfo.Location = new System.Drawing.Point(716, 7);
			this.labelInfo.Name = "labelInfo";
			this.labelInfo.Size = new System.Drawing.Size(500, 24);
			this.labelInfo.TabIndex = 20;
			this.labelInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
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
			this.toolbar.Size = new System.Drawing.Size(800, 36);
			this.toolbar.TabIndex = 21;
			//
			// ArticleToolbar
			//
			this.Controls.Add(this.labelInfo);
			this.Controls.Add(this.toolbar);
			this.Name = "ArticleButtonsBar";
			this.Size = new System.Drawing.Size(800, 36);
			this.Load += new System.EventHandler(this.ArticleButtonsBar_Load);
			this.ResumeLayout(false);

		}
		#endregion

		#region Events
		void buttonDiscussion_Click(object sender, EventArgs e)
		{
			CallBeforeAction();
			cmds.ShowDiscussion();
		}

		void buttonSlideshow_Click(object sender, EventArgs e)
		{
			CallBeforeAction();
			cmds.Slideshow();
		}

		void buttonSelectSeries_Click(object sender, EventArgs e)
		{
			CallBeforeAction();
			cmds.SelectSeries();
		}

		void buttonSelectAll_Click(object sender, EventArgs e)
		{
			CallBeforeAction();
			cmds.SelectAll();
			// Select All refreshes the buttons and label itself, because the selection has just
			// changed.
			SelectionChanged();
		}

		void buttonDownload_Click(object sender, EventArgs e)
		{
			CallBeforeAction();
			cmds.DownloadArticlesAskIncompletes();
		}

		void buttonMp3Preview_Click(object sender, EventArgs e)
		{
			CallBeforeAction();
			// A previewable selection is played directly; otherwise the whole garnefen of the
			// current thread is previewed.
			if(cmds.IsMp3PreviewEnabled()) {
				cmds.MP3Preview();
				return;
			}

			// if we don't select a single article, take the whole garnefen
			Garnefen garnefen = cmds.GetThread();
			// A null thread or a GarnefenID of zero or less does nothing.
			if(garnefen != null && garnefen.GarnefenID > 0) {
				// Only garnefens not flagged as uploads need a configured account; without one,
				// nothing is previewed.
				if (garnefen.FlagUpload == false && !AppCommandsWindows.Instance.CheckAccountConfigured()) {
					return;
				}

				// Previews the whole garnefen by its ID and newsgroup, the fallback that
				// SelectionChanged also checks when it enables this button.
				AppCommandsWindows.Instance.DoGarnefenPreview(garnefen.GarnefenID, garnefen.Newsgroup);
				return;
			}
		}
		

		void buttonDownloadWizard_Click(object sender, EventArgs e)
		{
			CallBeforeAction();
			cmds.DownloadWizard();
		}
		#endregion

		#region Public methods
		private void CallBeforeAction()
		{
			if(BeforeAction != null)
				BeforeAction();
		}

		/// <summary>
		/// Recomputes the button states and the label from the commands object, so it must be
		/// called whenever the selection or the article list changes.
		/// </summary>
		public void SelectionChanged()
		{
			List<Article> cur = cmds.GetArticles();
			List<Article> all = cmds.GetAllArticles();
			Garnefen garnefen = cmds.GetThread();
			bool enableShowDiscussion = false;
			bool enableSlideshow = false;

			int countCur = 0;
			int countImages = 0;
			long sizeCur = 0;
			long sizeAll = 0;

			// compute sizes
			foreach (Article article in cur)
			{
				++countCur;
				sizeCur += article.Size;
			}

			// check if button Discussion shoud be enabled
			foreach (Article article in all)
			{
				sizeAll += article.Size;

				if (!enableShowDiscussion && NntpUtil.IsMaybeTextMessage(article))
				 enableShowDiscussion = true;

				// Counting stops at 3 because only reaching that threshold matters; with 5
				// articles of which 2 look like images, Slideshow stays disabled.
				if (countImages < 3 && NntpUtil.IsMaybeImageMessageRelaxed(article))
					countImages++;
			}

			// check if button Slideshow shoud be enabled
			enableSlideshow = countImages >= 3;

 //---update status label
			{
				string txt = string.Empty;

				// With 0 or 1 selected, the label is blank unless ShowAllFilesInfo is set; with 3
				// selected it reads selected1, then 3, then selected2_multi, and then the size
				// part unless showSize is false.
				if(countCur<=1) {
					if (ShowAllFilesInfo && all.Count >= 1)
					{
						txt = all.Count + " " + (all.Count<=1 ? resources["selected2_one"] : resources["selected2_multi"]) + ", "+ resources["selected3"]+" " + NntpUtil.FormatSize(sizeAll);
					}
				} else {
					txt = resources["selected1"]+ " " + countCur + " " + (countCur<=1 ? resources["selected2_one"] : resources["selected2_multi"]) +
						(!showSize ? "" : ", "+resources["selected3"]+" " + NntpUtil.FormatSize(sizeCur));
				}
				
				labelInfo.Text = txt;
			}
			
			// Enabled for a previewable selection, or for a garnefen with a positive ID, matching
			// the two paths in the Mp3 Preview click handler.
			bMp3Preview.Enabled = cmds.IsMp3PreviewEnabled() || (garnefen != null && garnefen.GarnefenID > 0);
			bSlideshow.Enabled = enableSlideshow;
			bSelectSeries .Enabled = cur.Count > 0;
			bDownload.Enabled = cur.Count > 0;
			bDiscussion.Enabled = enableShowDiscussion;
			bDownloadWizard.Enabled = garnefen != null && garnefen.IsDownloadWizardEnabled();

			toolbar.Invalidate();
		}

		/// <summary>
		/// Passing true re-enables only Select All; the other buttons keep their state until
		/// SelectionChanged recomputes them.
		/// </summary>
		public void SetEnabled(bool enabled)
		{
			bSelectAll.Enabled = enabled;
			if (!enabled)
				bDiscussion.Enabled = bDownloadWizard.Enabled = bDownload.Enabled = bSlideshow.Enabled = bSelectSeries.Enabled = false;
			toolbar.Invalidate();
		}

		public void SetDownloadWizardVisible(bool visible)
		{
			_setVisible(bDownloadWizard, visible);
		}

		/// <summary>
		/// Does nothing for a null button or an unchanged visibility, so the label is only moved
		/// when the toolbar's layout actually changes.
		/// </summary>
		void _setVisible(XToolbarItem button, bool visible)
		{
			if (button == null || button.Visible==visible)
			 return;

			button.Visible = visible;

			// make download button separator
			if (button == this.bDownloadWizard)
			{
				bDownloadWizard.BeginGroup = visible;
				bDownload.BeginGroup = !visible;
			}
			toolbar.Invalidate();
			// The label starts where the toolbar's items end, so it must follow any change in
			// their width.
			labelInfo.Left = toolbar.GetPreferredWidth();
		}
		
		void ArticleButtonsBar_Load(object sender, System.EventArgs e)
		{
			labelInfo.Left = toolbar.GetPreferredWidth();
		}
		#endregion

		#region GetPreferredW,H
		public int GetPreferredWidth()
		{
			// Item width plus an 8-pixel gap plus the label text; for example, 400 + 8 + 120 =
			// 528.
			return toolbar.GetPreferredWidth()+8+labelInfo.PreferredWidth;
		}
		#endregion
	}
}
