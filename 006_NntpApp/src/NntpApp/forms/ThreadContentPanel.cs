using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using NntpApp.nntp;
using NntpApp.nntp.bookmark;
using NntpApp.nntp.server;
using NntpApp.util;
using NntpApp.controls;

namespace NntpApp.forms
{
	/// <summary>
	/// garnefen panel, which holds the displayed files
	/// </summary>
	public class ThreadContentPanel : UserControl, BookmarkTab
	{
        private static XResource         resources = new XResource("nntpapp.Resources.strings-CategoryThreadListPanel.txt");

		private Garnefen            selectedGarnefen = null;

		private ArticleListPanel panel1;
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// ctor
		/// </summary>
		public ThreadContentPanel() : this(null, null) {
		}

		/// <summary>
		/// ctor with the newsgroup name and the displayed garnefen
		/// </summary>
		public ThreadContentPanel(string groupName, Garnefen thread)
		{
			InitializeComponent();
			
			this.panel1.SetDiscussionVisible(false);
			// The download wizard shows only for a garnefen with a positive ID. The parameterless
			// ctor passes null, so it stays hidden.
			this.panel1.SetDownloadWizardVisible(thread != null && thread.GarnefenID > 0);
			this.panel1.SetOpenGarnefenVisible(false);

			if (thread != null) {
				SetFiles(groupName, thread);
			}

			// Colours are applied last so they also cover the panel filled in by SetFiles.
			WinUtil.InitColors(this);
		}

		/// <summary>
		/// sets the displayed garnefen
		/// </summary>
		public void SetFiles(string groupName, Garnefen thread) {			
			// Runs the update on the UI thread and waits, so callers on worker threads see the new
			// garnefen once SetFiles returns.
			ThreadUtilWindows.RunInMainThreadWait(this, delegate {
				this.selectedGarnefen = thread;
				this.panel1.SetDownloadWizardVisible(thread != null && thread.GarnefenID > 0);

				// display it
                this.panel1.ThreadSelected(groupName == null ? "" : groupName, thread);
            });  
		}

		/// <summary>
		/// Shortens a newsgroups header line that starts with the given prefix to "Newsgroups: ..."
		/// followed by the rest.
		/// </summary>
		private static string trunc(string text) {
			// cut off long newsgroups lists
			if (text.Length > 30 && text.StartsWith("Newsgroups: a.b.a.b.a.b.a.b.a")) {
				text = "Newsgroups: ..."+text.Substring("Newsgroups: a.b.a.b.a.b.a.b.a".Length);
			}
            return text;
		}

		/// <summary>
		/// selects the given articles
		/// </summary>
		public void SelectArticles(List<Article> articles) {
			this.panel1.SelectArticles(articles);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.panel1 = new NntpApp.forms.ArticleListPanel();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
								| System.Windows.Forms.AnchorStyles.Left)
								| System.Windows.Forms.AnchorStyles.Right)));
			this.panel1.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(240)), ((System.Byte)(240)), ((System.Byte)(240)));
			this.panel1.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Padding = new System.Windows.Forms.Padding(0, 8, 0, 0);
			this.panel1.Size = new System.Drawing.Size(824, 422);
			this.panel1.TabIndex = 0;
			// 
			// ThreadContentPanel
			// 
			this.Controls.Add(this.panel1);
			this.Name = "ThreadContentPanel";
			this.Size = new System.Drawing.Size(824, 425);
			this.ResumeLayout(false);

		}
		#endregion

		#region BookmarkTab Members

		public Bookmark GetBookmark() {			
			// The bookmark is built from the garnefen last passed to SetFiles, which may be null.
			return ZalraDorUtil.CreateBookmark(this.selectedGarnefen);
		}

		#endregion
	}

}
