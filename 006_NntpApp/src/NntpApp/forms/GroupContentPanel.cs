/*
 * Shows a newsgroup as a thread list stacked above an article list, with a draggable splitter
 * between them. Choosing a thread in the thread list is passed straight to the article list.
 * Dragging the splitter or resizing the panel lays the controls out again from the thread list's
 * bottom edge down. Open must run before GetNewsgroup, which reads the stored group.
 */
namespace NntpApp.forms
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using NntpApp.controls;
	using NntpApp.nntp;
	using NntpApp.util;

	public class GroupContentPanel : UserControl, NntpApp.controls.XTabControl.TabSelectedListener
	{
		private ThreadListPanel threadList;
		private ArticleListPanel articleList;
		private NntpApp.controls.SplitterComponent splitGroup;
	    /// <summary>
	    /// Required designer variable.
	    /// </summary>
	    private System.ComponentModel.Container components = null;

		private Newsgroup newsgroup;

		public GroupContentPanel()
		{
			//
			// Required for Windows Form Designer support
			//
			this.InitializeComponent();
			// Moves the splitter and article list to follow the thread list: with the designer
			// sizes and a 512 client height, the splitter moves to y=235 and ends at 243, so the
			// article list gets 512-243-5 = 264 pixels.
			this.LayoutControls();

			this.threadList.ThreadSelected += new ThreadSelectedHandler(this.articleList.ThreadSelected);
			this.articleList.SetDiscussionVisible(true);
			this.articleList.SetSearchVisible(false);

			WinUtil.InitColors(this);
		}

		public void Open(Newsgroup group)
		{
			this.newsgroup = group;
			this.threadList.ShowThreads(group);
		}

		public void Clear()
		{
			this.threadList.Clear();
			this.articleList.ClearArticles();
		}

		public string GetNewsgroup()
		{
			return this.newsgroup.Name;
		}

	    /// <summary>
	    /// Clean up any resources being used.
	    /// </summary>
	    protected override void Dispose(bool disposing) {
	        if(disposing && (components != null)) {
	            components.Dispose();
	        }
	        base.Dispose(disposing);
	    }

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.splitGroup = new NntpApp.controls.SplitterComponent();
			this.articleList = new ArticleListPanel();
			this.threadList = new ThreadListPanel();
			this.SuspendLayout();
			// 
			// splitGroup
			// 
			this.splitGroup.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.splitGroup.BackColor = SystemColors.Control;
			this.splitGroup.Horizontal = false;
			this.splitGroup.Location = new Point(-3, 241);
			this.splitGroup.Name = "splitGroup";
			this.splitGroup.Size = new Size(751, 8);
			this.splitGroup.TabIndex = 2;
			this.splitGroup.SplitterMoving += new NntpApp.controls.SplitterComponent.MoveSplitterHandler(this.SplitGroup_SplitterMoving);
			// 
			// articleList
			// 
			this.articleList.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.articleList.Location = new Point(0, 255);
			this.articleList.Name = "articleList";
			this.articleList.Padding = new Padding(0, 8, 0, 0);
			this.articleList.Size = new Size(748, 257);
			this.articleList.TabIndex = 1;
			// 
			// threadList
			// 
			this.threadList.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.threadList.Location = new Point(8, 0);
			this.threadList.Name = "threadList";
			this.threadList.Size = new Size(734, 235);
			this.threadList.TabIndex = 0;
			// 
			// GroupContentPanel
			// 
			this.Controls.Add(this.splitGroup);
			this.Controls.Add(this.articleList);
			this.Controls.Add(this.threadList);
			this.Name = "GroupContentPanel";
			this.Size = new System.Drawing.Size(748, 512);
			this.Resize += new EventHandler(this.GroupContentPanel_Resize);
			this.ResumeLayout(false);
		}

		private void SplitGroup_SplitterMoving(int move)
		{
			// Only the thread list is resized here. A move of 10 makes it 245 high, and
			// LayoutControls then moves the splitter and article list down after it.
			threadList.Height += move;
			this.LayoutControls();
		}
		
		private void GroupContentPanel_Resize(object sender, System.EventArgs e)
		{
			this.LayoutControls();
		}

		private void LayoutControls()
		{
			splitGroup.SetBounds(splitGroup.Left, threadList.Bottom, splitGroup.Width, splitGroup.Height);
			articleList.SetBounds(articleList.Left, splitGroup.Bottom, articleList.Width, ClientSize.Height - splitGroup.Bottom - 5);
		}

		public void TabSelected()
		{
			this.threadList.Focus();
			this.threadList.TabSelected();
		}
	}
}
