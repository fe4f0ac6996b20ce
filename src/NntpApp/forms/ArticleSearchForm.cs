/*
 * Sends the typed term to a web search page built from a configured URL template and shows the
 * results in an embedded browser with back and forward buttons. A search starts from the panel's
 * own button or from the host through CmdStartSearch, and both paths share one emptiness check
 * before navigating. The host can also read or replace the term through GetSearchText and
 * SetSearchText. Label, text box and button are resized and repositioned when the panel loads.
 */
using System;
using System.Text;
using System.Security;
using System.Windows.Forms;
using NntpApp.util;
using NntpApp.nntp;
using NntpApp.controls;
using NntpApp.search;

namespace NntpApp.forms
{
	/// <summary>
	/// Fills the SearchPanel slots: start search, focus on selection, and get or set the term.
	/// </summary>
	public class ArticleSearchForm : SearchPanel
	{
		private Button cmdSearchBing;
		private Label labelSearch;
		private TextBox textBoxSearch;
		
		private WebbrowserControl windows;
		private XToolbar toolbarNavi;
		
		public ArticleSearchForm()
		{
			InitializeComponent();
			
			// Shares label, text box and button placement and text with the other search panels.
			SearchForm.AlignAndLocalizeControls(labelSearch, textBoxSearch, cmdSearchBing);
			
			// Must run after InitializeComponent, which creates toolbarNavi.
			InitButtons();
			WinUtil.InitColors(this);
		}
		
		private void InitButtons()
		{
			// These margins replace the 10 and 5 set in InitializeComponent because this runs
			// later.
			toolbarNavi.MarginLeft = 4;
			toolbarNavi.MarginTop = 4;
			// Back is added before forward, so it appears first.
			toolbarNavi.AddItem(null, Images.ArrowLeftGreen, new EventHandler(cmdBack_Click));
			toolbarNavi.AddItem(null, Images.ArrowRightGreen, new EventHandler(cmdForward_Click));
		}
		
		#region Windows.Forms generated code

        private System.ComponentModel.Container components = null;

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
		
        private void InitializeComponent()
        {
			this.cmdSearchBing = new System.Windows.Forms.Button();
			this.labelSearch = new System.Windows.Forms.Label();
			this.textBoxSearch = new System.Windows.Forms.TextBox();
			this.windows = new WebbrowserControl();
			this.toolbarNavi = new XToolbar();
			this.SuspendLayout();
			// 
			// cmdSearchBing
			// 
			this.cmdSearchBing.Enabled = false;
			this.cmdSearchBing.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmdSearchBing.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.cmdSearchBing.Location = new System.Drawing.Point(350, 15);
			this.cmdSearchBing.Name = "cmdSearchBing";
			this.cmdSearchBing.Size = new System.Drawing.Size(56, 23);
			this.cmdSearchBing.TabIndex = 26;
			this.cmdSearchBing.Text = "Suchen";
			this.cmdSearchBing.Click += new System.EventHandler(this.cmdSearchBing_Click);
			// 
			// labelSearch
			// 
			this.labelSearch.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.labelSearch.Location = new System.Drawing.Point(8, 16);
			this.labelSearch.Name = "labelSearch";
			this.labelSearch.Size = new System.Drawing.Size(76, 23);
			this.labelSearch.TabIndex = 25;
			this.labelSearch.Text = "Such&begriff:";
			this.labelSearch.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// textBoxSearch
			// 
			this.textBoxSearch.Location = new System.Drawing.Point(86, 16);
			this.textBoxSearch.Name = "textBoxSearch";
			this.textBoxSearch.Size = new System.Drawing.Size(256, 20);
			this.textBoxSearch.TabIndex = 27;
			this.textBoxSearch.TextChanged += new System.EventHandler(this.textBoxSearch_TextChanged);
			// 
			// windows
			// 
			this.windows.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.windows.BackColor = System.Drawing.SystemColors.Control;
			this.windows.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(0)), ((System.Byte)(0)), ((System.Byte)(0)));
			this.windows.Location = new System.Drawing.Point(8, 75);
			this.windows.Name = "windows";
			this.windows.ShowFavorites = false;
			this.windows.ShowIcons = true;
			this.windows.ShowStatusBar = false;
			this.windows.ShowURL = true;
			this.windows.Size = new System.Drawing.Size(728, 409);
			this.windows.TabIndex = 28;
			this.windows.URL = "about:blank";
			this.windows.Visible = false;
			// 
			// toolbarNavi
			// 
			this.toolbarNavi.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.toolbarNavi.BackColor = System.Drawing.SystemColors.Control;
			this.toolbarNavi.BoundsSpacing = 2;
			this.toolbarNavi.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.toolbarNavi.ItemSpacing = 10;
			this.toolbarNavi.Location = new System.Drawing.Point(8, 47);
			this.toolbarNavi.MarginBottom = 5;
			this.toolbarNavi.MarginLeft = 10;
			this.toolbarNavi.MarginRight = 10;
			this.toolbarNavi.MarginTop = 5;
			this.toolbarNavi.Name = "toolbarNavi";
			this.toolbarNavi.Size = new System.Drawing.Size(728, 26);
			this.toolbarNavi.TabIndex = 29;
			this.toolbarNavi.Visible = false;
			// 
			// ArticleSearchForm
			// 
			this.Controls.Add(this.toolbarNavi);
			this.Controls.Add(this.windows);
			this.Controls.Add(this.textBoxSearch);
			this.Controls.Add(this.cmdSearchBing);
			this.Controls.Add(this.labelSearch);
			this.Name = "ArticleSearchForm";
			this.Size = new System.Drawing.Size(744, 496);
			this.Load += new System.EventHandler(this.ArticleSearchForm_Load);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
		#endregion
		
		#region Windows form internals
		
		private void cmdSearchBing_Click(object sender, System.EventArgs e)
        {
			PerformBingSearch();
		}

		/// <summary>
		/// CmdStartSearch also reaches this method while the button may be disabled, so the empty
		/// check here is still needed.
		/// </summary>
		private void PerformBingSearch()
        {
			string searchfor = textBoxSearch.Text;
			// An empty term neither shows the browser nor changes the URL.
			if (StringUtil.IsEmpty(searchfor))
            {
				return;
			}
			
			// The browser and navigation toolbar stay hidden until the first search, so back and
			// forward only appear once there is history.
			SetSearch(searchfor);
			windows.Visible = true;
			windows.URL = CreateSearchQueryUrl(searchfor);
			toolbarNavi.Visible = true;
		}
		
		private string CreateSearchQueryUrl(string search)
		{
			// Every "%s" in the configured URL template is replaced by the UTF-8 URL-encoded term;
			// e.g. "a b" becomes the encoded form of that term inside the query.
			return Settings.UrlArticleSearch.Replace("%s", URLEncoding.Encode(search, System.Text.Encoding.UTF8));
		}
		
		#endregion
		
		#region SearchForm
		
		public override void CmdStartSearch()
		{
			PerformBingSearch();
		}

		public override void CmdSelected()
		{
			textBoxSearch.Focus();
		}

		public override string GetSearchText()
		{
			return textBoxSearch.Text;
		}

		public override void SetSearchText(string text)
		{
			// Assigning new text raises TextChanged, which re-enables or disables the search
			// button.
			textBoxSearch.Text = text;
			textBoxSearch.SelectAll();
			textBoxSearch.Focus();
		}
		
		#endregion
		
		private void textBoxSearch_TextChanged(object sender, System.EventArgs e)
		{
			// Keeps the button in step with the emptiness check in PerformBingSearch.
			cmdSearchBing.Enabled = StringUtil.IsNotEmpty(textBoxSearch.Text);
		}

		#region Layout
		
		/// <summary>
		/// Runs once the control is loaded and can create Graphics. For example, a preferred label
		/// width of 48 becomes 60, and the text box then starts 65 pixels right of the label's left
		/// edge.
		/// </summary>
		private void ArticleSearchForm_Load(object sender, System.EventArgs e)
		{
			using (System.Drawing.Graphics g = CreateGraphics())
			{
				// The label is at least 60 pixels wide even for a short localized caption, and the
				// text box follows it with a 5 pixel gap.
				int MIN_LBL_WIDTH = 60;
				labelSearch.Width = Math.Max(MIN_LBL_WIDTH, labelSearch.PreferredWidth);
				textBoxSearch.Left = labelSearch.Right + 5;
				
				WinUtil.FixButtons(g, new Button[]{cmdSearchBing});
				// Places the search button 4 pixels to the right of the text box after its width
				// is adjusted.
				WinUtil.FixLayout(g, new object[]{textBoxSearch, 4, cmdSearchBing});
			}
		}

		private void cmdBack_Click(object sender, EventArgs e)
		{
			// Navigation buttons act only on the browser's own history.
			windows.GoBack();
		}

		private void cmdForward_Click(object sender, EventArgs e)
		{
			windows.GoForward();
		}
		
		#endregion
	}
}
