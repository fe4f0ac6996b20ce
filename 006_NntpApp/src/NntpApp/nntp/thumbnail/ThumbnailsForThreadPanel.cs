/*
 * Shows the thumbnails of one newsgroup thread one page at a time inside a bookmarkable tab. Open
 * cancels any pending loader, clears the grid, stores the newsgroup, thread, title and page, marks
 * the page URL visited and creates a new ThumbnailsForThreadLoader. Page links, navigation buttons
 * and the mouse back and forward buttons all go through OpenPage, which reuses the stored thread.
 * SetupPages sets the enable flags that gate navigation. Open and CancelLoader share the loader
 * field under lock(this).
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;

using NntpApp.controls;
using NntpApp.controls.XTabControl;
using NntpApp.forms;
using NntpApp.nntp;
using NntpApp.nntp.bookmark;
using NntpApp.util;

namespace NntpApp.nntp.thumbnail
{
	public class ThumbnailsForThreadPanel : UserControl, IThumbnailPanel, BookmarkTab, TabSelectedListener
	{
		private static XResource resources = new XResource("Page");
		
		private System.Windows.Forms.Label lblPage;

		private NntpApp.controls.LinkListControl pageLinks;
		private NntpApp.controls.NavigationButton navigationButton;
		private ThumbnailControl thumbnailControl;
		private System.ComponentModel.IContainer components;
		private NntpApp.controls.ImageButtonBar imageButtonBar;

		private bool previousEnabled;
		private bool nextEnabled;
		
		private string newsgroup;
		private long threadID;

		private int	currentPage;

		private string title;
		
		private ThumbnailsForThreadLoader loader;

		public ThumbnailsForThreadPanel()
		{
			previousEnabled = false;
			nextEnabled = false;
			newsgroup = null;
			loader = null;

			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			navigationButton.PreviousClicked += new EventHandler(OnPreviousClicked);
			navigationButton.NextClicked += new EventHandler(OnNextClicked);
			// The open-thread menu item is hidden here, and the navigation handlers are registered
			// for both the panel and the thumbnail grid.
			thumbnailControl.miOpenThread.Visible = false;
			navigationButton.AddHandler(this);
			navigationButton.AddHandler(thumbnailControl);
			imageButtonBar.SetArticleCommands(thumbnailControl.ArticleCommands);

			WinUtil.Translate(resources, new Control[] { lblPage });
			WinUtil.InitColors(this);
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				// Any running loader is flagged as canceled before the child components are
				// disposed.
				CancelLoader();
				
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.navigationButton = new NntpApp.controls.NavigationButton();
			this.pageLinks = new NntpApp.controls.LinkListControl();
			this.lblPage = new System.Windows.Forms.Label();
			this.thumbnailControl = new NntpApp.forms.ThumbnailControl();
			this.imageButtonBar = new NntpApp.controls.ImageButtonBar();
			this.SuspendLayout();
			// 
			// navigationButton
			// 
			this.navigationButton.Location = new System.Drawing.Point(8, 32);
			this.navigationButton.Name = "dXFzSu4iQW";
			this.navigationButton.Size = new System.Drawing.Size(136, 24);
			this.navigationButton.TabIndex = 15;
			// 
			// pageLinks
			// 
			this.pageLinks.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.pageLinks.ColorMouseOver = System.Drawing.Color.Red;
			this.pageLinks.ColorNormal = System.Drawing.Color.MediumBlue;
			this.pageLinks.ColorText = System.Drawing.Color.Black;
			this.pageLinks.Font = new System.Drawing.Font("MKDJeqoYJQ8LVlxI", 9F, System.Drawing.FontStyle.Underline);
			this.pageLinks.FontText = new System.Drawing.Font("gS9L2klZve1mowEf", 9F);
			this.pageLinks.HSpace = 5;
			this.pageLinks.Location = new System.Drawing.Point(56, 8);
			this.pageLinks.Name = "ixy36IZ9HToYsm2N";
			this.pageLinks.Size = new System.Drawing.Size(496, 16);
			this.pageLinks.TabIndex = 10;
			// 
			// lblPage
			// 
			this.lblPage.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblPage.Location = new System.Drawing.Point(16, 8);
			this.lblPage.Name = "TxKWdvBQDN";
			this.lblPage.Size = new System.Drawing.Size(40, 16);
			this.lblPage.TabIndex = 12;
			this.lblPage.Text = "DPDGRKbYO";
			this.lblPage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// thumbnailControl
			// 
			this.thumbnailControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.thumbnailControl.AutoScroll = true;
			this.thumbnailControl.AutoScrollMinSize = new System.Drawing.Size(1, 15);
			this.thumbnailControl.BackColor = System.Drawing.SystemColors.Control;
			this.thumbnailControl.Location = new System.Drawing.Point(8, 64);
			this.thumbnailControl.Name = "dapb24ndVhrs4fLC";
			this.thumbnailControl.Size = new System.Drawing.Size(768, 408);
			this.thumbnailControl.TabIndex = 11;
			this.thumbnailControl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnThumbnailMouseDown);
			// 
			// imageButtonBar
			// 
			this.imageButtonBar.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(240)), ((System.Byte)(240)), ((System.Byte)(240)));
			this.imageButtonBar.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
			this.imageButtonBar.Location = new System.Drawing.Point(160, 32);
			this.imageButtonBar.Name = "uxOKcx6ow8AQ";
			this.imageButtonBar.Size = new System.Drawing.Size(616, 26);
			this.imageButtonBar.TabIndex = 14;
			// 
			// ThumbnailsForThreadPanel
			// 
			this.Controls.Add(this.navigationButton);
			this.Controls.Add(this.pageLinks);
			this.Controls.Add(this.lblPage);
			this.Controls.Add(this.thumbnailControl);
			this.Controls.Add(this.imageButtonBar);
			this.Name = "LE3IG1OJI6yHsW4tjwT";
			this.Size = new System.Drawing.Size(784, 480);
			this.Load += new System.EventHandler(this.OnPanelLoad);
			this.ResumeLayout(false);

		}
		private void CancelLoader()
		{
			// Open calls this while it already holds the same lock, which is allowed because C#
			// locks are reentrant.
			lock (this)
			{
				if (loader != null)
				{
					loader.Canceled = true;
					loader = null;
				}
			}
		}

		public void SetupPages(int curPage, int numPages, int totalCount)
		{
			int linksPerPage = 8;
			pageLinks.SetupPages(curPage, numPages, linksPerPage, new LinkListControl.LinkClickedHandler(OnPageLinkClicked), GetPageUrl(-1));
			// For example, page 1 of 3 disables previous and enables next, and page 3 of 3
			// disables next.
			previousEnabled = curPage > 1;
			navigationButton.SetPreviousEnabled(previousEnabled);
			nextEnabled = curPage < numPages;
			navigationButton.SetNextEnabled(nextEnabled);
		}

		private string GetPageUrl(int page)
		{
			// A page of -1 leaves the page value empty, giving the base URL that pageLinks
			// receives. For thread 42 and page 3, the URL ends with "&sp.threadid=42&sp.page=3".
			return "dRTEZrduc2eI651J&sp.threadid=" + threadID + "&sp.page=" + (page == -1 ? "" : page.ToString());
		}

		public void SetNoResults()
		{
		}
		private void OnPageLinkClicked(object page)
		{
			OpenPage((int)page);
		}

		private void nextPageSelected()
		{
			OpenPage(currentPage + 1);
		}

		private void prevPageSelected()
		{
			if (currentPage > 1)
			{
				OpenPage(currentPage - 1);
			}
		}

		public void AddThumbnails(List<Thumbnail> thumbnails)
		{
			thumbnailControl.AddThumbnails(thumbnails);
			thumbnailControl.Refresh();
		}

		private void OpenPage(int page)
		{
			VisitedLinks.Instance.SetVisited(GetPageUrl(page));
			// Marks the page URL visited and then reopens the same thread at the new page.
			Open(newsgroup, threadID, title, page);
		}

		public void Open(string newsgroup, long threadID, string title)
		{
			Open(newsgroup, threadID, title, 1);
		}

		public void Open(string newsgroup, long threadID, string title, int page)
		{
			lock (this)
			{
				CancelLoader();
				
				// The previous page's thumbnails are removed before the new loader is created, so
				// the grid starts empty.
				thumbnailControl.ClearThumbnails();

				this.newsgroup = newsgroup;
				this.threadID = threadID;
				currentPage = page;
				this.title = title;
				
				VisitedLinks.Instance.SetVisited(GetPageUrl(page));
				loader = new ThumbnailsForThreadLoader(this, threadID, page);

				// Describes the whole thread to the article commands, reusing threadID as both
				// message ID and record ID.
				Garnefen f = new Garnefen();
				f.MessageID = threadID.ToString();   // the threadID is sent as messageID
				f.Title = title;
				f.Newsgroup = newsgroup;
				f.GarnefenID = threadID;
				thumbnailControl.ArticleCommands.Garnefen = f;
			}
		}

		public void Clear()
		{
			thumbnailControl.ClearThumbnails();
		}
		
		private void OnPreviousClicked(object sender, EventArgs e)
		{
			prevPageSelected();
		}

		private void OnNextClicked(object sender, EventArgs e)
		{
			nextPageSelected();
		}
		
		public Control GetControl()
		{
			return this;
		}

		public void TabSelected()
		{
			thumbnailControl.Focus();
		}

		public Bookmark GetBookmark()
		{
			// Returns no bookmark until Open has stored a newsgroup and a title.
			if (newsgroup == null || title == null)
			{
				return null;
			}
			else
			{
				string name = title;
				// The shortened title serves as both the link's name and the bookmark name.
				name = StringUtil.Left(name, 40);
				
				Bookmark m = new Bookmark();
				m.Link = (ZalraDorLink.NewThumbnailThreadLink(threadID, newsgroup, name)).ToString();
				m.Name = name;
				m.TargetType = BookmarkType.THUMBNAIL2;
				return m;
			}
		}

		private void OnPanelLoad(object sender, System.EventArgs e)
		{
			using (Graphics f = this.CreateGraphics())
			{
				WinUtil.FixLayout(f, this.lblPage, 8, this.pageLinks);
				WinUtil.FixLayout(f, this.navigationButton, this.imageButtonBar);
			}
		}

		private void OnThumbnailMouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// XButton1 and XButton2 are the mouse's back and forward side buttons.
			if (e.Button == System.Windows.Forms.MouseButtons.XButton1)
			{
				if (previousEnabled)
				{
					// Both flags are cleared so that repeated side-button presses do nothing until
					// SetupPages sets them again.
					previousEnabled = false;
					nextEnabled = false;
					prevPageSelected();
				}
			}
			else if (e.Button == System.Windows.Forms.MouseButtons.XButton2)
			{
				if (nextEnabled)
				{
					previousEnabled = false;
					nextEnabled = false;
					nextPageSelected();
				}
			}
		}
	}
}
