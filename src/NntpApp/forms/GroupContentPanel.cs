/*
 * Thread list above an article list, with a splitter bar between them; a thread selected in the
 * list is passed to the article list through the ThreadSelected event. Layout is done by hand:
 * DoLayout places the splitter directly under the thread list and stretches the article list into
 * the remaining height. It runs again on every resize and splitter drag. Open must come before
 * GetNewsgroup.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

using NntpApp.controls;
using NntpApp.nntp;
using NntpApp.util;
using static NntpApp.controls.XTabControl;
using NntpApp.tracking;

namespace NntpApp.forms
{
	/// <summary>
	/// Displays a thread list and the according article list to a thread.
	/// </summary>
	[IgnoreInTrackingPath]
	public class GroupContentPanel:  UserControl, TabSelectedListener
	{
		private ThreadListPanel threadListPanel;
		private ArticleListPanel articleListPanel;

		private SplitterComponent splitter;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private Newsgroup group;

		public GroupContentPanel()
		{
			InitializeComponent();
			// The designer's fixed positions are replaced at once, so the splitter and article
			// list follow the thread list's height.
			DoLayout();
			
			// let articles pane listen to thread selection events
			threadListPanel.ThreadSelected += new ThreadSelectedHandler( articleListPanel.ThreadSelected );
			articleListPanel.SetDiscussionVisible( true );
			articleListPanel.SetSearchVisible( false );
			
			
			WinUtil.InitColors( this );
		}
		
		public void Open( Newsgroup group )
		{
			this.group = group;
			threadListPanel.ShowThreads( group );
		}
		
		public void Clear()
		{
			threadListPanel.Clear();
			articleListPanel.ClearArticles();
		}

		public string GetNewsgroup()
		{
			// group stays null until Open is called, so an earlier call throws a
			// NullReferenceException.
			return group.Name;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		    this.splitter = new NntpApp.controls.SplitterComponent();
            this.articleListPanel = new NntpApp.forms.ArticleListPanel();
            this.threadListPanel = new NntpApp.forms.ThreadListPanel();
            this.SuspendLayout();
            // 
            // splitter
            // 
            this.splitter.Anchor = ( ( System.Windows.Forms.AnchorStyles )( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right )));
            this.splitter.Horizontal = false;
            this.splitter.Location = new System.Drawing.Point( -3, 241 );
            this.splitter.Name = "splitter";
            this.splitter.Size = new System.Drawing.Size( 751, 8 );
            this.splitter.TabIndex = 2;
            this.splitter.SplitterMoving += new NntpApp.controls.SplitterComponent.MoveSplitterHandler( this.splitter_SplitterMoving );
            // 
            // articleListPanel
            // 
            this.articleListPanel.Anchor = ( ( System.Windows.Forms.AnchorStyles )
                ( ( ( System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.articleListPanel.Location = new System.Drawing.Point( 0, 255 );
            this.articleListPanel.Name = "articleListPanel";
            this.articleListPanel.Padding = new System.Windows.Forms.Padding( 0, 8, 0, 0 );
            this.articleListPanel.Size = new System.Drawing.Size( 748, 257 );
            this.articleListPanel.TabIndex = 1;
            // 
            // threadListPanel
            // 
            this.threadListPanel.Anchor = ( ( System.Windows.Forms.AnchorStyles )( ( ( System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left )
                        | System.Windows.Forms.AnchorStyles.Right ) ) );
            this.threadListPanel.Location = new System.Drawing.Point( 8, 0 );
            this.threadListPanel.Name = "threadListPanel";
            this.threadListPanel.Size = new System.Drawing.Size( 734, 235 );
            this.threadListPanel.TabIndex = 0;
            // 
            // GroupContentPanel
            // 
            this.Controls.Add( this.splitter );
            this.Controls.Add( this.articleListPanel );
            this.Controls.Add( this.threadListPanel );
            this.Name = "GroupContentPanel";
            this.Size = new System.Drawing.Size( 748, 512 );
            this.Resize += new System.EventHandler( this.GroupContentPanel_Resize );
            this.ResumeLayout( false );
        }
		#endregion

		private void splitter_SplitterMoving( int delta )
		{
			// Only the thread list is resized here; DoLayout then moves the splitter and article
			// list to match.
			threadListPanel.Height += delta;
			DoLayout();
		}

		private void GroupContentPanel_Resize( object sender, System.EventArgs e )
		{
			DoLayout();
		}

		private void DoLayout()
		{
			splitter.SetBounds( splitter.Left, threadListPanel.Bottom, splitter.Width, splitter.Height );
			// With the designer sizes, the thread list ends at 235 and the splitter at 243, so a
			// 512-high client gives the article list 512 - 243 - 5 = 264 pixels.
			articleListPanel.SetBounds( articleListPanel.Left, splitter.Bottom, articleListPanel.Width, ClientSize.Height - splitter.Bottom - 5 );
		}

        public void TabSelected()
        {
            // Focus goes to the thread list before the tab selection is passed on to it.
            this.threadListPanel.Focus();
            this.threadListPanel.TabSelected();
        }
	}
}
