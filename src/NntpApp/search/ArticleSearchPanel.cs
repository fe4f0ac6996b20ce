/*
 * A search panel that sends the typed text to a configured URL template and shows the result page
 * in an embedded browser with back and forward buttons. The Search button, OpenSearch and
 * CmdStartSearch all run through StartSearch, which builds the URL with GetSearchURL. The browser
 * and toolbar start hidden in InitializeComponent and are first shown by StartSearch. The Load
 * handler then sizes the label and moves the text box and button after it.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using NntpApp.controls;
using NntpApp.nntp;
using NntpApp.util;
using NntpApp.tracking;

namespace NntpApp.search {

	/// <summary>
	/// Excluded from tracking paths.
	/// </summary>
	[IgnoreInTrackingPath]
	public class ArticleSearchPanel : SearchPanel {
		public PlaceholderButton buttonGo;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textBoxSearch;
		private WebbrowserControl webbrowserControl;
		private XToolbar toolbarNav;
		private System.ComponentModel.Container components;
		private XResource				resources = new XResource("BrowserNavigation");

		public ArticleSearchPanel() {
			InitializeComponent();

			// Runs right after InitializeComponent so the designer's German label text is replaced
			// before display.
			SearchTabBase.AlignAndLocalizeControls(label1, textBoxSearch, buttonGo);

			InitToolbar();
			WinUtil.InitColors(this);
		}

		private void InitToolbar() {
			// These margins replace the 10 and 5 set in InitializeComponent, so this must run
			// after it.
			this.toolbarNav.MarginLeft = 4;
			this.toolbarNav.MarginTop = 4;
			
			// Back and forward act on the embedded browser's own history.
			this.toolbarNav.AddItem("bArrowLeft", resources, null, Images.ArrowLeftGreen, new EventHandler(delegate (object sender, EventArgs e) { webbrowserControl.GoBack(); }));
			this.toolbarNav.AddItem("bArrowRight", resources, null, Images.ArrowRightGreen, new EventHandler(delegate (object sender, EventArgs e) { webbrowserControl.GoForward(); }));
			WinUtil.InheritBackColor(this, this.toolbarNav);
		}

		protected override void Dispose(bool disposing) {
			if(disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Auto-generated code
		private void InitializeComponent() {
            this.buttonGo = new NntpApp.controls.PlaceholderButton();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxSearch = new System.Windows.Forms.TextBox();
            this.webbrowserControl = new NntpApp.controls.WebbrowserControl();
            this.toolbarNav = new NntpApp.controls.XToolbar();
            this.SuspendLayout();
            // 
            // buttonGo
            // 
            this.buttonGo.Enabled = false;
            this.buttonGo.Location = new System.Drawing.Point(352, 15);
            this.buttonGo.Name = "buttonGo";
            this.buttonGo.Size = new System.Drawing.Size(56, 23);
            this.buttonGo.TabIndex = 26;
            this.buttonGo.Text = "Search";
            this.buttonGo.Click += new System.EventHandler(this.buttonGo_Click);
            // 
            // label1
            // 
            this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.label1.Location = new System.Drawing.Point(8, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(80, 23);
            this.label1.TabIndex = 25;
            this.label1.Text = "Suchen nach:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // textBoxSearch
            // 
            this.textBoxSearch.Location = new System.Drawing.Point(88, 16);
            this.textBoxSearch.Name = "textBoxSearch";
            this.textBoxSearch.Size = new System.Drawing.Size(264, 20);
            this.textBoxSearch.TabIndex = 27;
            this.textBoxSearch.TextChanged += new System.EventHandler(this.textBoxSearch_TextChanged);
            // 
            // webbrowserControl
            // 
            this.webbrowserControl.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right);
            this.webbrowserControl.BackColor = System.Drawing.SystemColors.Control;
            this.webbrowserControl.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.webbrowserControl.Location = new System.Drawing.Point(8, 75);
            this.webbrowserControl.Name = "webbrowserControl";
            this.webbrowserControl.ShowFavorites = false;
            this.webbrowserControl.ShowIcons = true;
            this.webbrowserControl.ShowStatusBar = false;
            this.webbrowserControl.ShowURL = true;
            this.webbrowserControl.Size = new System.Drawing.Size(728, 409);
            this.webbrowserControl.TabIndex = 28;
            this.webbrowserControl.URL = "about:blank";
            this.webbrowserControl.Visible = false;
            // 
            // toolbarNav
            // 
            this.toolbarNav.Anchor = (System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right));
            this.toolbarNav.BackColor = System.Drawing.SystemColors.Control;
            this.toolbarNav.BoundsSpacing = 2;
            this.toolbarNav.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toolbarNav.ItemSpacing = 10;
            this.toolbarNav.Location = new System.Drawing.Point(8, 47);
            this.toolbarNav.MarginBottom = 5;
            this.toolbarNav.MarginLeft = 10;
            this.toolbarNav.MarginRight = 10;
            this.toolbarNav.MarginTop = 5;
            this.toolbarNav.Name = "toolbarNav";
            this.toolbarNav.Size = new System.Drawing.Size(728, 26);
            this.toolbarNav.TabIndex = 29;
            this.toolbarNav.Visible = false;
            // 
            // ArticleSearchPanel
            // 
            this.Controls.Add(this.toolbarNav);
            this.Controls.Add(this.webbrowserControl);
            this.Controls.Add(this.textBoxSearch);
            this.Controls.Add(this.buttonGo);
            this.Controls.Add(this.label1);
            this.Name = "ArticleSearchPanel";
            this.Size = new System.Drawing.Size(744, 496);
            this.Load += new System.EventHandler(this.ArticleSearchForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
		}
		#endregion

		private void buttonGo_Click(object sender, EventArgs e) {
			StartSearch();
		}

		/// <summary>
		/// Empty text does nothing. The browser and toolbar stay hidden until the first real
		/// search.
		/// </summary>
		private void StartSearch() {
			String		search = this.textBoxSearch.Text;
			if (StringUtil.IsEmpty(search))
				return;

			// Runs before the browser is shown, so the base class receives every text that
			// actually starts a search.
			SetSearch(search);

			this.webbrowserControl.Visible = true;
			webbrowserControl.URL = GetSearchURL(search);
			this.toolbarNav.Visible = true;
		}

		/// <summary>
		/// For example, a template containing "$" twice gets the encoded text in both places, and a
		/// template without "$" is used unchanged.
		/// </summary>
		private String	GetSearchURL(String search) {
			// Every "$" in the configured URL template is replaced with the UTF-8 URL-encoded
			// search text.
			return Settings.UrlArticleSearch.Replace("$", URLEncoding.Encode(search, Encoding.UTF8));
		}

		///////////////////////////////////////////////////////////////////////////////////////////////
		/// public methods							  //
		///////////////////////////////////////////////////////////////////////////////////////////////

		public void OpenSearch(string searchText) {
			// Assigning Text raises TextChanged, which also enables or disables buttonGo.
			this.textBoxSearch.Text = searchText;

			// Empty text only fills the box and starts no search.
			if (StringUtil.IsNotEmpty(searchText))
				StartSearch();
		}

		private void textBoxSearch_TextChanged(object sender, EventArgs e) {
			// The button is enabled only while the box has text.
			this.buttonGo.Enabled = StringUtil.IsNotEmpty(this.textBoxSearch.Text);
		}

		private void ArticleSearchForm_Load(object sender, EventArgs e) {
			// The Graphics object is only needed for measuring during this handler and is disposed
			// at its end.
			using(Graphics g = CreateGraphics()) {
                WinUtil.FixButtons(g, new Control[] { buttonGo });

                // The label keeps at least 60 pixels even when the localized text is shorter, and
                // the text box starts 5 pixels to its right.
                int width = Math.Max(60, label1.PreferredWidth);
				label1.Width = width;

				// For example, a preferred label width of 50 is raised to 60, so with the label at
				// x=8 its Right is 68 and the text box starts at 73.
				textBoxSearch.Left = label1.Right + 5;

				WinUtil.FixLayout(g, textBoxSearch, 4, buttonGo);
			}
		}

        #region SearchForm overrides
        /// <summary>
        /// Commands coming through the SearchPanel base go down the same checked path as the Search
        /// button.
        /// </summary>
        public override void CmdStartSearch() {
            StartSearch();
        }

        public override void CmdSelected()
        {
            textBoxSearch.Focus();
        }

        public override string GetSearchText() {
            return textBoxSearch.Text;
        }

        /// <summary>
        /// Only fills the box and starts no search; selecting all lets the next keystroke replace
        /// the text.
        /// </summary>
        public override void SetSearchText(string text) {
            textBoxSearch.Text = text;
            textBoxSearch.SelectAll();
            textBoxSearch.Focus();
        }
        #endregion
    }
}
