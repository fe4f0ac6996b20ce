/*
 * Shows the configured external search server's pages inside an embedded web browser, with back
 * and forward buttons on a toolbar above it. OpenSearch is the entry point: it stores a non-empty
 * query, passes it on to the base panel through SetSearch, and then loads either the server's
 * start link or a search link built from the query. The stored query is what GetSearchText returns
 * and SetSearchText overwrites; neither of them navigates.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using NntpApp.forms;

using NntpApp.util;
using NntpApp.nntp;
using NntpApp.controls;
using NntpApp.nntp.zalrador;


namespace NntpApp.nntp.server
{
	public class ExternalSearchPanel : SearchPanel
	{
		private string search;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		private NntpApp.controls.WebbrowserControl webBrowser;
		private NntpApp.controls.XToolbar toolbarControl;

        public ExternalSearchPanel() : base()
		{
			components = null;
			search = "";
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// The toolbar items are added only after InitializeComponent, because toolbarControl
			// is created there.
			toolbarControl.AddItem(null, Images.ArrowLeftGreen, new EventHandler(this.OnGoBack));
			toolbarControl.AddItem(null, Images.ArrowRightGreen, new EventHandler(this.OnGoForward));

			WinUtil.InheritBackColor(this, toolbarControl);
        }

		public void OpenSearch(string search)
		{
			// An empty argument leaves the stored query unchanged, yet the empty argument still
			// selects the server's start link further down.
			if (StringUtil.IsNotEmpty(search))
			{
				this.search = search;
				this.SetSearch(search);
			}
			SearchServer searchServer = SearchServer.GetConfigSearchServer();
			// When no server is configured, or the server does internal search, the browser keeps
			// whatever page it already has.
			if (searchServer == null || searchServer.IsInternalSearch) return;
			if (StringUtil.IsEmpty(search))
			{
				webBrowser.URL = searchServer.Link;
			}
			else
			{
				webBrowser.URL = searchServer.CreateSearchLink(search);
			}
		}

		public void OpenWebsite()
		{
			// Passing an empty string makes OpenSearch load the server's start link rather than a
			// search link.
			OpenSearch("");
		}

		public override void CmdStartSearch()
		{
		}

		public override void CmdSelected()
		{
			webBrowser.Focus();
		}

		public override string GetSearchText()
		{
			return search;
		}

		/// <summary>
		/// This only replaces the stored query; unlike OpenSearch it neither calls SetSearch nor
		/// loads a page.
		/// </summary>
		public override void SetSearchText(string text)
		{
			search = text;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing && components != null)
			{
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
			this.webBrowser = new NntpApp.controls.WebbrowserControl();
			this.toolbarControl = new NntpApp.controls.XToolbar();
			this.SuspendLayout();
			// 
			// webBrowser
			// 
			this.webBrowser.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.webBrowser.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.webBrowser.Location = new System.Drawing.Point(4, 27);
			this.webBrowser.Name = "webBrowser";
			this.webBrowser.ShowFavorites = false;
			this.webBrowser.ShowIcons = false;
			this.webBrowser.ShowStatusBar = false;
			this.webBrowser.ShowURL = false;
			this.webBrowser.Size = new System.Drawing.Size(755, 400);
			this.webBrowser.TabIndex = 0;
			this.webBrowser.URL = null;
			// 
			// toolbarControl
			// 
			this.toolbarControl.Anchor = ((System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.toolbarControl.BackColor = System.Drawing.SystemColors.Control;
			this.toolbarControl.BoundsSpacing = 2;
			this.toolbarControl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.toolbarControl.ItemSpacing = 10;
			this.toolbarControl.Location = new System.Drawing.Point(3, 0);
			this.toolbarControl.MarginBottom = 5;
			this.toolbarControl.MarginLeft = 10;
			this.toolbarControl.MarginRight = 10;
			this.toolbarControl.MarginTop = 5;
			this.toolbarControl.Name = "toolbarControl";
			this.toolbarControl.Size = new System.Drawing.Size(760, 24);
			this.toolbarControl.TabIndex = 1;
			// 
			// ExternalSearchPanel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.toolbarControl);
			this.Controls.Add(this.webBrowser);
			this.Name = "ExternalSearchPanel";
			this.Size = new System.Drawing.Size(763, 432);
			this.ResumeLayout(false);

		}
		#endregion

		private void OnGoBack(object sender, EventArgs e)
		{
			webBrowser.GoBack();
		}

		private void OnGoForward(object sender, EventArgs e)
		{
			webBrowser.GoForward();
		}
	}
}
