/*
 * Toolbar control offering commands on the current article selection, with a summary label to the
 * right of its buttons. Each button handler first raises BeforeAction, then hands the work to the
 * ArticleCommands held in cmds, which a host can replace through the write-only property. A host
 * must call SelectionChanged whenever the selection changes. That call reads the selected
 * articles, all articles and the thread from cmds, writes the summary text and enables or disables
 * each button. The label's left edge is moved to the toolbar's preferred width on load and
 * whenever a button's visibility changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using NntpApp.util;
using NntpApp.controls;
using NntpApp.nntp;

namespace NntpApp.forms
{
    /// <summary>
    /// Article commands
    /// </summary>
	public class ArticleButtonsBar : UserControl
	{
		public delegate void BeforeActionHandler();
		/// <summary>
		/// Raised by FireBefore at the start of every button click handler, before the command
		/// itself runs.
		/// </summary>
		public event BeforeActionHandler BeforeAction;

        private static XResource res = new XResource("NntpWindowsForms.ArticleButtonsBar");

        private XToolbarItem cmdDiscussion;
		private XToolbarItem cmdDownloadWizard;
		private XToolbarItem cmdDownload;

		private XToolbarItem cmdSelectSeries;
		private XToolbarItem cmdSelectAll;
		private XToolbarItem cmdAudiopreview;
		private XToolbarItem cmdSlideshow;
		
		/// <summary>
		/// When true and at most one article is selected, the label summarises the whole article
		/// list instead of the selection.
		/// </summary>
		public bool ShowAllFilesInfo = false;

		/// <summary>
		/// Only the multi-selection summary reads this; false drops the size part from that text.
		/// </summary>
		private bool showSize = true;
		public bool ShowSize
        {
			get
            {
				return showSize;
			}
			set
            {
				showSize = value;
			}
		}

		/// <summary>
		/// Default instance until a host assigns its own; every handler and SelectionChanged go
		/// through this field.
		/// </summary>
		private ArticleCommands cmds = new ArticleCommands();
		public ArticleCommands ArticleCommands
        {
			set
            {
				this.cmds = value;
			}
		}

		private Label lblInfos;
		private XToolbar toolbar;
		
		public ArticleButtonsBar()
		{
			InitializeComponent();
			// InitButtons must follow InitializeComponent, because it adds items to the toolbar
			// that InitializeComponent creates.
			InitButtons();
			WinUtil.InitColors(this);
		}
		
		public bool DiscussionVisible
        {
            set
            {
			    NapSetVisible(cmdDiscussion, value);
		    }
		}

        public bool DownloadWizardVisible
        {
            set
            {
                NapSetVisible(cmdDownloadWizard, value);
            }
        }

		/// <summary>
		/// Items appear in the order they are added. BeginGroup starts a new group at select-series
		/// and at the download wizard.
		/// </summary>
		private void InitButtons()
        {
			cmdDiscussion = toolbar.AddItem( res["resArticleCommands.cmdDiscussion"], Images.QuestionAnswer, new EventHandler(cmdDiscussion_Click));
			cmdSlideshow = toolbar.AddItem( res["resArticleCommands.cmdSlideshow"], Images.ImageSlideshow, new EventHandler(cmdSlideshow_Click));
			cmdAudiopreview = toolbar.AddItem( res["resArticleCommands.cmdAudioPreview"], Images.MediaPlay, new EventHandler(cmdAudiopreview_Click));
			cmdSelectSeries = toolbar.AddItem( res["resArticleCommands.cmdSelectSeries"], Images.SelectSeries, new EventHandler(cmdSelectSeries_Click));
			cmdSelectSeries.BeginGroup = true;
			cmdSelectAll = toolbar.AddItem( res["resArticleCommands.cmdSelectAll"], Images.SelectAll, new EventHandler(cmdSelectAll_Click));
			
			cmdDownloadWizard = toolbar.AddItem( res["resArticleCommands.cmdDownloadWizard"], Images.DownloadWizard, new EventHandler(cmdDownloadWizard_Click));
            // Starts hidden. NapSetVisible later decides whether the wizard or the download button
            // starts the last group.
            cmdDownloadWizard.Visible = false;
			cmdDownloadWizard.BeginGroup = true;
			cmdDownload = toolbar.AddItem( res["resArticleCommands.cmdDownload"], Images.Download, new EventHandler(cmdDownloadClick));

            GraphicsUtil.InitDefaultToolbar(toolbar);
        }

		#region Windows.Forms initialization

        private System.ComponentModel.IContainer components = null;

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
        private void InitializeComponent()
        {
			this.lblInfos = new System.Windows.Forms.Label();
			this.toolbar = new NntpApp.controls.XToolbar();
			this.SuspendLayout();
			// 
			// lblInfos
			// 
			this.lblInfos.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.lblInfos.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblInfos.Location = new System.Drawing.Point(716, 7);
			this.lblInfos.Name = "lblInfos";
			this.lblInfos.Size = new System.Drawing.Size(500, 24);
			this.lblInfos.TabIndex = 20;
			this.lblInfos.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// toolbar
			// 
			this.toolbar.BackColor = System.Drawing.SystemColors.Control;
			this.toolbar.BoundsSpacing = 2;
			this.toolbar.Dock = System.Windows.Forms.DockStyle.Fill;
			this.toolbar.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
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
			// ArticleButtonsBar
			// 
			this.Controls.Add(this.lblInfos);
			this.Controls.Add(this.toolbar);
			this.Name = "ArticleButtonsBar";
			this.Size = new System.Drawing.Size(800, 36);
			this.Load += new System.EventHandler(this.ArticleButtonsBar_Load);
			this.ResumeLayout(false);
		}
		#endregion
		#endregion
		
		private void cmdDiscussion_Click(object sender, System.EventArgs e)
		{
			FireBefore();
			cmds.ShowDiscussion();
		}

		private void cmdSlideshow_Click(object sender, System.EventArgs e)
        {
			FireBefore();
			cmds.Slideshow();
		}
			
		private void cmdSelectSeries_Click(object sender, System.EventArgs e)
        {
			FireBefore();
			cmds.SelectSeries();
		}

		private void cmdSelectAll_Click(object sender, System.EventArgs e)
        {
			FireBefore();
			cmds.SelectAll();
			// Refreshes the label and button states at once so they match the new selection.
			SelectionChanged();			
		}

		private void cmdDownloadClick(object sender, System.EventArgs e)
        {
			FireBefore();
			cmds.DownloadArticlesAskIncompletes();
		}
		
		private void cmdAudiopreview_Click(object sender, System.EventArgs e)
        {
			FireBefore();
			
			// An MP3 preview, when available, takes precedence over the garnefen preview.
			if (cmds.IsMp3PreviewEnabled())
            {
				cmds.MP3Preview();
				return;
			}
			
			Garnefen thread = cmds.GetThread();
            // A garnefen ID of zero or less means the thread has no garnefen to preview, so the
            // click does nothing.
            if (thread != null && thread.GarnefenID > 0)
            {
				// Uploaded garnefens skip the account check; otherwise a missing account aborts
				// the preview.
				if (!thread.FlagUpload && !AppCommandsWindows.Instance.CheckAccountConfigured())
                {
					return;
				}
				AppCommandsWindows.Instance.DoGarnefenPreview(thread.GarnefenID, thread.Newsgroup);
				return;
			}
		}

		private void cmdDownloadWizard_Click(object sender, System.EventArgs e)
        {
			FireBefore();
			cmds.DownloadWizard();
		}

		private void FireBefore()
        {
			if (BeforeAction != null)
            {
				BeforeAction();
			}
		}
		
		/// <summary>
		/// Call this method from outside when the selection has changed.
		/// </summary>
		public void SelectionChanged()
        {
			// Count and size come from the selection. Text and image detection come from all
			// articles.
			List<Article> list = cmds.GetArticles();
			List<Article> wholeSelection = cmds.GetAllArticles();
			Garnefen thread = cmds.GetThread();

			bool texOk = false;
			bool imgOk = false;
			
			int countSel = 0;
			
			int numImages = 0;
			
			long size = 0;
			long wholeSize = 0;
			
			foreach (Article m in list)
            {
				countSel++;
				size = size + m.Size;
			}
			
			foreach (Article m in wholeSelection)
            {
				wholeSize = wholeSize + m.Size;
				
				if (!texOk && NntpUtil.IsMaybeTextMessage(m))
                {
					texOk = true;
				}

				// Image counting stops at three, which is enough to enable the slideshow. For
				// example, a list with only two image-like articles leaves it disabled.
				if (numImages < 3)
                {
					if (NntpUtil.IsMaybeImageMessageRelaxed(m))
                    {
						numImages++;
					}
				}
			}
			imgOk = numImages >= 3;

            string s = "";
			// With zero or one selected, the label stays empty unless ShowAllFilesInfo is set. If
			// it is set and there are 5 articles, the text gives 5, the plural file word and the
			// total size. With 3 selected, the text gives the selected word, 3, the plural word
			// and, if showSize is true, the selection's size.
			if (countSel<= 1)
            {
				if (ShowAllFilesInfo && wholeSelection.Count >= 1)
                {
					s = wholeSelection.Count + " " + (wholeSelection.Count <= 1 ? res["resArticleCommands.lblFile"] : res["resArticleCommands.lblFiles"]) + " (" + res["resArticleCommands.lblSize"] + " " + NntpUtil.FormatSize(wholeSize);
				}
			}
            else
            {
				s = res["resArticleCommands.lblSelected"] + " " + countSel + " " + (countSel <= 1 ? res["resArticleCommands.lblFile"] : res["resArticleCommands.lblFiles"]) + (!showSize ? "" : ", " + res["resArticleCommands.lblSize"] + " " + NntpUtil.FormatSize(size));
			}
			lblInfos.Text = s;
			
			// Uses the same two conditions as cmdAudiopreview_Click, so the button is enabled
			// exactly when a click can act.
			cmdAudiopreview.Enabled = cmds.IsMp3PreviewEnabled() || (thread != null && thread.GarnefenID > 0);
			cmdSlideshow.Enabled = imgOk;
			// Both need at least one selected article.
			cmdSelectSeries.Enabled = list.Count > 0;
			cmdDownload.Enabled = list.Count > 0;
			cmdDiscussion.Enabled = texOk;
			
            cmdDownloadWizard.Enabled = thread != null && thread.IsDownloadWizardEnabled();

            toolbar.Invalidate();
		}
		
		/// <summary>
		/// Disabling turns off every button except audio preview. Enabling only restores
		/// select-all; the other buttons stay off until the next SelectionChanged.
		/// </summary>
		public void SetEnabled(bool enabled)
        {
			cmdSelectAll.Enabled = enabled;
			if (!enabled)
            {
				cmdDiscussion.Enabled = cmdSelectSeries.Enabled = cmdDownloadWizard.Enabled = cmdDownload.Enabled = cmdSlideshow.Enabled = false;
			}
            toolbar.Invalidate();
		}
		
		public void SetDownloadWizardVisible(bool visible)
        {
			NapSetVisible(cmdDownloadWizard, visible);
		}
		
		/// <summary>
		/// Returns without any work when the item is null or already in the requested state. For
		/// the wizard, the group boundary moves to the wizard when it is shown and back to download
		/// when it is hidden, so the separator stays before whichever of the two comes first. The
		/// label is then moved to follow the new toolbar width.
		/// </summary>
		private void NapSetVisible(XToolbarItem cmd, bool visible)
        {
			if (cmd == null || cmd.Visible == visible)
            {
				return;
			}
			cmd.Visible = visible;
			if (cmd == cmdDownloadWizard)
            {
				cmdDownloadWizard.BeginGroup = visible;
				cmdDownload.BeginGroup = !visible;
			}
			toolbar.Invalidate();
			lblInfos.Left = toolbar.GetPreferredWidth();
		}
		
		#region Layout
		
		private void ArticleButtonsBar_Load(object sender, System.EventArgs e)
        {
			// Places the label right after the buttons once their widths are known.
			lblInfos.Left = toolbar.GetPreferredWidth();
		}

		/// <summary>
		/// Width a host can use to fit the whole bar: the toolbar's and label's preferred widths
		/// plus 8 extra pixels.
		/// </summary>
		public int GetPreferredWidth()
        {
			return toolbar.GetPreferredWidth() + 8 + lblInfos.PreferredWidth;
		}
		#endregion
	}
}
