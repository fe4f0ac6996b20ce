namespace NntpApp.forms
{
    partial class ArticleListPanel
    {
        private System.ComponentModel.IContainer components = null;

        private NntpApp.controls.TableArticle articleTable;
        private ZalraDor.forms.ArticleContextMenu contextMenu;
        private ArticleButtonsBar buttonsBar;
        private NntpApp.controls.SearchTextControl textboxSearch;
        private System.Windows.Forms.Label labelSearch;

        private void InitializeComponent()
        {
            this.articleTable = new NntpApp.controls.TableArticle();
            this.contextMenu = new ZalraDor.forms.ArticleContextMenu();
            this.buttonsBar = new ArticleButtonsBar();
            this.textboxSearch = new NntpApp.controls.SearchTextControl();
            this.labelSearch = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // articleTable
            // 
            this.articleTable.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.articleTable.BackColor = System.Drawing.SystemColors.Control;
            this.articleTable.CanChangeSelection = true;
            this.articleTable.Font = new System.Drawing.Font("TableFont", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.articleTable.HeaderHeight = 18;
            this.articleTable.ItemHeight = 16;
            this.articleTable.Location = new System.Drawing.Point(8, 36);
            this.articleTable.Name = "articleTable";
            this.articleTable.ScrollBarAlwaysVisible = false;
            this.articleTable.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.articleTable.Size = new System.Drawing.Size(669, 308);
            this.articleTable.TabIndex = 0;
            this.articleTable.SelectionChanged += new NntpApp.controls.Table<NntpApp.nntp.Article>.SelectionChangedHandler(this.SelectedArticlesChanged);
            this.articleTable.Search += new NntpApp.controls.Table<NntpApp.nntp.Article>.SearchHandler(this.searchHandler);
            this.articleTable.Sort += new NntpApp.controls.Table<NntpApp.nntp.Article>.SortEventHandler(this.sortHandler);
            this.articleTable.ClickItem += new NntpApp.controls.Table<NntpApp.nntp.Article>.ClickItemHandler(this.articleTable_ClickItem);
            this.articleTable.KeyDown += new System.Windows.Forms.KeyEventHandler(this.articleTable_KeyDown);
            this.articleTable.DoubleClickItem += new NntpApp.controls.Table<NntpApp.nntp.Article>.ClickItemHandler(this.articleTable_DoubleClickItem);
            // 
            // contextMenu
            // 
            this.contextMenu.Location = new System.Drawing.Point(8, 240);
            this.contextMenu.Name = "contextMenu";
            this.contextMenu.Size = new System.Drawing.Size(80, 20);
            this.contextMenu.TabIndex = 14;
            this.contextMenu.Visible = false;
            // 
            // buttonsBar
            // 
            this.buttonsBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonsBar.BackColor = System.Drawing.SystemColors.Control;
            this.buttonsBar.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.buttonsBar.Location = new System.Drawing.Point(0, 0);
            this.buttonsBar.Name = "buttonsBar";
            this.buttonsBar.ShowSize = true;
            this.buttonsBar.Size = new System.Drawing.Size(680, 36);
            this.buttonsBar.TabIndex = 15;
            this.buttonsBar.Load += new System.EventHandler(this.ArticleListPanel_Load);
            this.buttonsBar.BeforeAction += new ArticleButtonsBar.BeforeActionHandler(this.ButtonsBar_BeforeAction);
            // 
            // textboxSearch
            // 
            this.textboxSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.textboxSearch.Location = new System.Drawing.Point(560, 7);
            this.textboxSearch.Name = "textboxSearch";
            this.textboxSearch.SelectionStart = 0;
            this.textboxSearch.Size = new System.Drawing.Size(115, 22);
            this.textboxSearch.TabIndex = 16;
            this.textboxSearch.SearchTextChanged += new System.EventHandler(this.textboxSearch_SearchTextChanged);
            // 
            // labelSearch
            // 
            this.labelSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelSearch.AutoSize = true;
            this.labelSearch.Location = new System.Drawing.Point(514, 12);
            this.labelSearch.Name = "labelSearch";
            this.labelSearch.Size = new System.Drawing.Size(44, 13);
            this.labelSearch.TabIndex = 17;
            this.labelSearch.Text = "Search:";
            this.labelSearch.MouseDown += new System.Windows.Forms.MouseEventHandler(this.labelSearch_MouseDown);
            // 
            // ArticleListPanel
            // 
            this.Controls.Add(this.labelSearch);
            this.Controls.Add(this.textboxSearch);
            this.Controls.Add(this.buttonsBar);
            this.Controls.Add(this.contextMenu);
            this.Controls.Add(this.articleTable);
            this.Name = "ArticleListPanel";
            this.Padding = new System.Windows.Forms.Padding(0, 8, 0, 0);
            this.Size = new System.Drawing.Size(680, 344);
            this.Load += new System.EventHandler(this.ArticleListPanel_Load_disable_search_label);
            this.Resize += new System.EventHandler(this.Resize_disable_search_label);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
