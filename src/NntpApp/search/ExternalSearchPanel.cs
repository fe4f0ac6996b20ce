/*
 * Shows a configured external search server's web pages in an embedded browser, with back and
 * forward toolbar buttons. OpenSearch sets the tab title and then navigates. The text kept in
 * searchText is what GetSearchText reports to the owning tab, and SetSearchText only stores it
 * without navigating.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.controls;
using NntpApp.util;
using NntpApp.tracking;

namespace NntpApp.search {

	[IgnoreInTrackingPath]
    public class ExternalSearchPanel : SearchPanel {
		private System.ComponentModel.IContainer components;
		private WebbrowserControl webbrowser;
		private XToolbar toolbar;

		private String	searchText = String.Empty;
		private XResource	resources = new XResource("BrowserNavigation");

		public ExternalSearchPanel() {
			InitializeComponent();

			this.toolbar.AddItem("bArrowLeft", resources, null, Images.ArrowLeftGreen, new EventHandler(delegate (object sender, EventArgs e) { this.webbrowser.GoBack(); }));
			this.toolbar.AddItem("bArrowRight", resources, null, Images.ArrowRightGreen, new EventHandler(delegate (object sender, EventArgs e) { this.webbrowser.GoForward(); }));
			WinUtil.InheritBackColor(this, this.toolbar);
		}

		public void OpenSearch(String search) {
			// An empty search keeps the previous text and tab title, so OpenWebsite leaves both
			// unchanged.
			if (StringUtil.IsNotEmpty(search)) {
				searchText = search;
				SetSearch(search);
			}

			SearchServer	sserver = SearchServer.GetConfigSearchServer();
			// If there is no configured server, or the server is marked internal, the browser
			// stays where it was, even though the title may already have changed.
			if (sserver == null  ||  sserver.IsInternalSearch)
				return;

			// An empty search opens the server's start link rather than a search URL.
			if (StringUtil.IsEmpty(search))
				this.webbrowser.URL = sserver.Link;
			else
				this.webbrowser.URL = sserver.CreateSearchLink(search);
		}

		public void OpenWebsite() {
			OpenSearch(String.Empty);
		}

        public override void CmdStartSearch() {
        }

        public override void CmdSelected() {
            webbrowser.Focus();
        }

        public override string GetSearchText() {
            return searchText;
        }

        public override void SetSearchText(string text) {
            searchText = text;
        }

		protected override void Dispose(bool disposing) {
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Von Windows Form Designer generierter Code
		private void InitializeComponent() {
			this.webbrowser = new WebbrowserControl();
			this.toolbar = new XToolbar();
			this.SuspendLayout();
			// 
			// webbrowser
			// 
			this.webbrowser.Anchor = (System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			this.webbrowser.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.webbrowser.Location = new System.Drawing.Point(4, 27);
			this.webbrowser.Name = "webbrowser";
			this.webbrowser.ShowFavorites = false;
			this.webbrowser.ShowIcons = false;
			this.webbrowser.ShowStatusBar = false;
			this.webbrowser.ShowURL = false;
			this.webbrowser.Size = new System.Drawing.Size(755, 400);
			this.webbrowser.TabIndex = 0;
			this.webbrowser.URL = null;
			// 
			// toolbar
			// 
			this.toolbar.Anchor = (System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right));
			this.toolbar.BoundsSpacing = 2;
			this.toolbar.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte) (0)));
			this.toolbar.ItemSpacing = 10;
			this.toolbar.Location = new System.Drawing.Point(3, 0);
			this.toolbar.MarginBottom = 5;
			this.toolbar.MarginLeft = 10;
			this.toolbar.MarginRight = 10;
			this.toolbar.MarginTop = 5;
			this.toolbar.Name = "toolbar";
			this.toolbar.Size = new System.Drawing.Size(760, 24);
			this.toolbar.TabIndex = 1;
			// 
			// ExternalSearchPanel
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.toolbar);
			this.Controls.Add(this.webbrowser);
			this.Name = "ExternalSearchPanel";
			this.Size = new System.Drawing.Size(763, 432);
			this.ResumeLayout(false);
		}
		#endregion
    }
}
