/*
 * A wizard page for choosing a category and a newsgroup for an upload. Picking a category, or
 * typing in the search box, rebuilds the newsgroup list through FilterNewsgroups. Picking a
 * newsgroup writes its name into the Upload. Init preselects the Upload's own values, or else the
 * choices remembered in static fields from the last panel. The Next button is enabled only once
 * the Upload has a nonzero category ID and a newsgroup row is selected.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using NntpApp.controls;
using NntpApp.nntp;
using NntpApp.util;
using NntpApp.nntp.server;

namespace NntpApp.nntp.upload {
    public class NewUploadPanel2 : NewUploadPanel {
        private System.ComponentModel.IContainer components;
        private NntpApp.controls.TableNewsgroupFilter tableCategory;
        private NntpApp.controls.TableNewsgroup tableNewsgroup;
        private System.Windows.Forms.Label labelCategory;
        private NntpApp.controls.SearchTextControl searchTextControl;
        private System.Windows.Forms.Label labelSearch;
        private Upload _upload = null;
        
        /// <summary>
        /// These are static, so they are shared by every instance. A panel opened later in the same
        /// process starts from the last category and newsgroup picked.
        /// </summary>
        private static NewsgroupFilter lastCategory = null;
        private static Newsgroup lastNewsgroup = null;
        
        public NewUploadPanel2() {
            this.components = null;
            _upload = null;
            // This must run before the two Init*Table calls, because it creates the tables they
            // configure.
            InitializeComponent();
            InitCategoryTable();
            InitNewsgroupTable();
            tableCategory.SelectionChanged += OnSelectionChanged;
            
            // resources
            labelCategory.Text = resources["upload.panel.category"];
            labelSearch.Text = resources["upload.panel.newsgroups.search"];
        }
        
        /// <summary>
        /// The Upload's own category and newsgroup override the remembered ones. Whatever ends up
        /// chosen is written back into the Upload.
        /// </summary>
        public override void Init(Upload upload) {
            NewsgroupFilter cat = lastCategory;
            Newsgroup ng = lastNewsgroup;
            
            if (upload.CategoryID > 0) {
                foreach (NewsgroupFilter a in PresetGroupCategory.GetCategoryFilterListUpload()) {
                    if ((a is NewsgroupFilterCategory) && ((NewsgroupFilterCategory)a).CategoryID == upload.CategoryID) {
                        cat = a;
                        break;
                    }
                }
            }
            if (StringUtil.IsNotEmpty(upload.Newsgroup)) {
                ng = NewsgroupList.AllGroups.Find(upload.Newsgroup);
            }
            if (cat != null) {
                if (cat is NewsgroupFilterCategory) {
                    upload.CategoryID = ((NewsgroupFilterCategory)cat).CategoryID;
                }
                tableCategory.SetSelectedItem(cat);
                // _upload is still null here, so FilterNewsgroups does not touch the category ID.
                // The line above sets it instead.
                FilterNewsgroups();
                tableCategory.Refresh();
            }
            if (ng != null) {
                upload.Newsgroup = ng.Name;
                tableNewsgroup.SetSelectedItem(ng);
                int index = tableNewsgroup.Items.IndexOf(ng);
                // This keeps two rows visible above the selection. For example, index 5 scrolls to
                // row 3. An index of -1 (the group is not in the filtered list) scrolls to 0.
                tableNewsgroup.ScrollTo(Math.Max(0, index - 2));
                tableNewsgroup.Refresh();
            }
            _upload = upload;
        }
        
        private void InitCategoryTable() {
            tableCategory.Items.AddRange(PresetGroupCategory.GetCategoryFilterListUpload());
            
            NntpApp.controls.Table<NewsgroupFilter>.Column c = tableCategory.AddColumn("cat", resources["newsgroup"], 100);
            c.CanMove = false;
            c.CanSort = false;
            c.CanResize = false;
            c.AddImage(delegate (NewsgroupFilter f) { return Images.Get(f.GetIcon()); }, 20);
            c.AddText(delegate (NewsgroupFilter f) { return f.ToString(); });
            
            // Typing while the table has focus goes to the search box.
            tableCategory.RedirectInputToTextbox = TextControlAdapter.New(searchTextControl);
        }
        
        private void InitNewsgroupTable() {
            NntpApp.controls.Table<NntpApp.nntp.Newsgroup>.Column c = tableNewsgroup.AddColumn("ng", resources["describtion"], 100);
            c.CanMove = false;
            c.CanSort = false;
            c.CanResize = false;
            c.AddImage(delegate (Newsgroup f) { return Images.Get(NntpUtil.GetNewsgroupIcon(f)); }, 20);
            c.AddText(delegate (Newsgroup f) { return f.Name; });
            
            tableNewsgroup.RedirectInputToTextbox = TextControlAdapter.New(searchTextControl);
        }
        
        private void OnSelectionChanged(List<NewsgroupFilter> selected) {
            FilterNewsgroups();
            // Any other selection count still refilters but leaves the remembered values alone.
            // The remembered newsgroup is cleared because it may not belong to the new category.
            if (selected.Count == 1) {
                lastCategory = selected[0];
                lastNewsgroup = null;
            }
        }
        
        private void FilterNewsgroups() {
            NewsgroupFilter a = tableCategory.GetSelectedItem();
            if (a == null) {
                // With no category selected, the newsgroup list keeps its previous contents.
                return;
            }
            StringSearch search = null;
            string searchWord = searchTextControl.Text;
            if (StringUtil.IsNotEmpty(searchWord)) {
                search = StringSearch.Parse(searchWord);
            }
            // For an admin, a search is run over all binary groups instead of only the selected
            // category. The category ID is then not updated at the end, because the filter is no
            // longer a NewsgroupFilterCategory.
            if (Program.IsFreezoneAdmin && search != null) {
                a = new NewsgroupFilterAllBinary();
            }
            List<Newsgroup> list = new List<Newsgroup>();
            foreach (Newsgroup n in NewsgroupList.AllGroups) {
                if (a.Filter(n, false)) {
                    if (search == null || search.Search(n.Name)) {
                        if (IsBinaryGroup(n)) {
                            list.Add(n);
                        }
                    }
                }
            }
            list.Sort(new Newsgroup.SortSize());
            tableNewsgroup.Items = list;
            tableNewsgroup.SetNoFocus();
            // Rebuilding the list drops any newsgroup selection, so the Next button is checked
            // again below.
            tableNewsgroup.SetNoSelection();
            tableNewsgroup.ScrollTo(0);
            tableNewsgroup.Refresh();
            CheckNextButtonEnabled();
            if (_upload != null && a is NewsgroupFilterCategory) {
                _upload.CategoryID = ((NewsgroupFilterCategory)a).CategoryID;
            }
        }
        
        private bool IsBinaryGroup(Newsgroup a) {
            // "test" is matched anywhere in the name, so a group named "x.contest" is excluded as
            // well.
            return !(a.Name.Contains("test") || a.Name.EndsWith(".empty"));
        }
        
        private void OnLoad(object a, EventArgs b) {
            // The search box starts 4 pixels right of the label, which is sized to its text. It
            // stretches to the right edge of the newsgroup table.
            labelSearch.Width = labelSearch.PreferredWidth;
            searchTextControl.Left = labelSearch.Right + 4;
            searchTextControl.Width = tableNewsgroup.Right - searchTextControl.Left;
        }
        
        private void OnSelectionChanged(List<Newsgroup> list) {
            if (_upload != null) {
                if (list.Count == 1) {
                    Newsgroup newsgroup = list[0];
                    _upload.Newsgroup = newsgroup.Name;
                    lastNewsgroup = newsgroup;
                } else {
                    // When no group, or more than one, is selected, the newsgroup is cleared to an
                    // empty string, not null.
                    _upload.Newsgroup = "";
                }
            }
            CheckNextButtonEnabled();
        }
        
        public override void CheckNextButtonEnabled() {
            // Parent must be set by the time this runs, because FilterNewsgroups and the selection
            // handlers call it.
            Parent.SetNextButtonEnabled(IsCategorySelected() && IsNewsgroupSelected());
        }
        
        private bool IsNewsgroupSelected() {
            return tableNewsgroup.GetSelectedItems().Count >= 1;
        }
        
        private bool IsCategorySelected() {
            // This is false until Init has run, because _upload is null before then.
            return _upload != null && _upload.CategoryID != 0;
        }
        
        public override void PanelActivated() {
            tableNewsgroup.Focus();
        }
        
        private void OnSearchTextChanged(object a, EventArgs b) {
            FilterNewsgroups();
        }
        
        private void OnMouseHover(object a, EventArgs b) {
            // Hovering over or clicking the search label moves focus to the search box.
            FocusSearch();
        }
        
        private void OnSearchMouseHover(object a, EventArgs b) {
            FocusSearch();
        }
        
        private void OnClick(object a, EventArgs b) {
            FocusSearch();
        }
        
        private void FocusSearch() {
            searchTextControl.Focus();
        }

#region UI

        /// <summary>
        /// This disposes only what the designer registered in components, then the base control.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && this.components != null) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// These are designer-style layout and event wiring. The German default label texts are
        /// replaced with resources by the constructor.
        /// </summary>
        private void InitializeComponent() {
            this.labelCategory = new System.Windows.Forms.Label();
            this.tableCategory = new NntpApp.controls.TableNewsgroupFilter();
            this.tableNewsgroup = new NntpApp.controls.TableNewsgroup();
            this.searchTextControl = new NntpApp.controls.SearchTextControl();
            this.labelSearch = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // labelCategory
            // 
            this.labelCategory.AutoSize = true;
            this.labelCategory.Location = new System.Drawing.Point(12, 19);
            this.labelCategory.Name = "labelCategory";
            this.labelCategory.Size = new System.Drawing.Size(64, 13);
            this.labelCategory.TabIndex = 20;
            this.labelCategory.Text = "Kategorie:";
            // 
            // tableCategory
            // 
            this.tableCategory.BackColor = System.Drawing.SystemColors.Control;
            this.tableCategory.CanChangeSelection = true;
            this.tableCategory.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.tableCategory.HeaderHeight = 18;
            this.tableCategory.ItemHeight = 16;
            this.tableCategory.Location = new System.Drawing.Point(15, 44);
            this.tableCategory.Name = "tableCategory";
            this.tableCategory.ScrollBarAlwaysVisible = false;
            this.tableCategory.SelectionMode = System.Windows.Forms.SelectionMode.One;
            this.tableCategory.Size = new System.Drawing.Size(186, 243);
            this.tableCategory.TabIndex = 22;
            this.tableCategory.SelectionChanged += OnSelectionChanged;
            // 
            // tableNewsgroup
            // 
            this.tableNewsgroup.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
                        | AnchorStyles.Right)));
            this.tableNewsgroup.BackColor = System.Drawing.SystemColors.Control;
            this.tableNewsgroup.CanChangeSelection = true;
            this.tableNewsgroup.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.tableNewsgroup.HeaderHeight = 18;
            this.tableNewsgroup.ItemHeight = 16;
            this.tableNewsgroup.Location = new System.Drawing.Point(207, 71);
            this.tableNewsgroup.Name = "tableNewsgroup";
            this.tableNewsgroup.ScrollBarAlwaysVisible = false;
            this.tableNewsgroup.SelectionMode = System.Windows.Forms.SelectionMode.One;
            this.tableNewsgroup.Size = new System.Drawing.Size(214, 216);
            this.tableNewsgroup.TabIndex = 21;
            this.tableNewsgroup.SelectionChanged += OnSelectionChanged;
            this.tableNewsgroup.Load += OnLoad;
            // 
            // searchTextControl
            // 
            this.searchTextControl.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) 
                        | AnchorStyles.Right)));
            this.searchTextControl.Location = new System.Drawing.Point(256, 44);
            this.searchTextControl.Name = "searchTextControl";
            this.searchTextControl.SelectionStart = 0;
            this.searchTextControl.Size = new System.Drawing.Size(165, 21);
            this.searchTextControl.TabIndex = 23;
            this.searchTextControl.SearchTextChanged += OnSearchTextChanged;
            this.searchTextControl.MouseHover += OnSearchMouseHover;
            // 
            // labelSearch
            // 
            this.labelSearch.AutoSize = true;
            this.labelSearch.Location = new System.Drawing.Point(206, 48);
            this.labelSearch.Name = "labelSearch";
            this.labelSearch.Size = new System.Drawing.Size(44, 13);
            this.labelSearch.TabIndex = 24;
            this.labelSearch.Text = "Suchen:";
            this.labelSearch.Click += OnClick;
            this.labelSearch.MouseHover += OnMouseHover;
            // 
            // NewUploadPanel2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelSearch);
            this.Controls.Add(this.searchTextControl);
            this.Controls.Add(this.tableCategory);
            this.Controls.Add(this.tableNewsgroup);
            this.Controls.Add(this.labelCategory);
            this.Name = "NewUploadPanel2";
            this.Size = new System.Drawing.Size(434, 316);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        
#endregion
    }
}
