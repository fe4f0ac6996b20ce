/*
 * A list of uploads in a sortable table, with a state combo box and a search box that narrow what
 * is shown, and a context menu of per-upload actions. Reload queries all uploads asynchronously
 * and passes QueryLogsFinished as the callback. ReloadCompleted stores the result in rawItems,
 * then moves to the main thread to clear the busy state and call UpdateDisplay. UpdateDisplay
 * sorts a copy of rawItems, filters it and hands it to the table. Menu actions send the selected
 * uploads to UploadUtil, and their per-upload callbacks patch the table on the main thread instead
 * of reloading.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.util;
using NntpApp.controls;

namespace NntpApp.nntp.upload
{
	public partial class UploadAdminPanel : UserControl
	{
        /// <summary>
        /// Shared by the static Title property and by ComboShowState, so it is static rather than
        /// per instance.
        /// </summary>
        public readonly static XResource resources = new XResource("UploadAdminPanel");

        static UploadAdminPanel() {
        }
        
        public UploadAdminPanel()
		{
			// Must run first: the steps after it use the table, combo box, labels and menu items
			// it creates.
			InitializeComponent();
			InitColumns();
			WinUtil.InitColors(this);
			InitContextMenu();
			InitOtherStuff();
		}

        void InitOtherStuff() {
            // The leading null becomes the "show all" entry. Selecting index 0 fires
            // SelectedIndexChanged, which is already wired, so UpdateDisplay runs once here on the
            // still-empty rawItems.
            foreach(string state in new string[] { null, Upload.LINK_MISSING, Upload.MISSING_ARCHIVE, Upload.OK, Upload.TODO, Upload.UPLOADING, Upload.UPLOADING_FAILED, Upload.VERIFYING}) {
                cbShowState.Items.Add(new ComboShowState(state));
            }
            cbShowState.SelectedIndex = 0;
            
            lbShow.Text = resources["Show"];
            lbSearch.Text = resources["Search"];
            
            this.table.RedirectInputToTextbox = TextControlAdapter.New(searchTextControl1);
        }

        public static string Title {
            get { return resources["Title"]; }
        }
        
        /// <summary>
        /// The first argument of each column is the key used for sorting. The default sortColumn
        /// "Created" matches the date column's key, and field initializers have already run when
        /// SetSort reads it.
        /// </summary>
        void InitColumns() {
            UploadTableUtil.AddColumnIcon(table);
            table.AddDateColumn("Created", resources["ColCreated"], delegate(Upload a) { return NntpUtil.FormatDate(a.Created); }, 80);
            table.AddColumn("Site", resources["ColSite"], 100).AddText(delegate (Upload a) { return a.Author; });
            table.AddColumn("State", resources["ColState"], 100).AddTextStyle(delegate (Upload a) { return a.StateLocalized; });
            table.AddColumn("Category", resources["ColCategory"], 100).AddText(delegate (Upload a) { return a.Category; });
        	UploadTableUtil.AddColumnInfo(table);
        	UploadTableUtil.AddColumnTitle(table, 400);
            table.AddColumn("File", resources["ColFile"], 200).AddText(delegate(Upload a) { return NntpUtil.FormatNewsgroup(a.Newsgroup); });
            table.AddColumn("Links", resources["ColLinks"], 300).AddText(FormatLinks);
            table.SetSort(sortColumn, sortAscending);
		}
		
		/// <summary>
		/// Gives an empty cell for null or empty links; otherwise it joins them, e.g. {"a", "b"}
		/// becomes "a|b".
		/// </summary>
		string FormatLinks(Upload a) {
            if (a.Links == null || a.Links.Length == 0) return "";
            return ListUtil.Join(a.Links, "|");
		}

        /// <summary>
        /// The loading flag drops repeated calls, such as a second F5 press, while a query is
        /// pending. ReloadCompleted clears the flag on the main thread.
        /// </summary>
        public void Reload() {
            if (!loading) {
                loading = true;
                WinUtil.SetBusy(this, true);
                UploadUtil.QueryUploads("", 0, 0, Int32.MaxValue, true, QueryLogsFinished);
            }
        }

        /// <summary>
        /// Works on a copy so that sorting and filtering never reorder or shrink rawItems; changing
        /// the filter later starts again from the full list.
        /// </summary>
        void UpdateDisplay() {
            AppLog.Trace("UploadUtilWindows", "Found " + rawItems.Count + " uploads.");
            List<Upload> uploads = new List<Upload>(rawItems);
		    SortItems(uploads);
            // filter real items

		    String search = searchTextControl1.Text;
		    if(StringUtil.IsNotEmpty(search)) {
                StringSearch ss = StringSearch.Parse(search);
                // A null result from Parse leaves the list unfiltered by search.
                if (ss != null) {
                    List<Upload> foundItems = new List<Upload>();
                    foreach (Upload item in uploads) {
                        // Matches against title, newsgroup, author and only the first link; an
                        // upload with no links adds an empty string in its place.
                        if (ss.Search(item.Title + " " + item.Newsgroup + " " + item.Author + " " + (item.Links == null || item.Links.Length < 1 ? "" : item.Links[0])))
                            foundItems.Add(item);
                    }
                    uploads = foundItems;
                }
		    }
		    ComboShowState showFilter = cbShowState.SelectedItem as ComboShowState;
		    // A null code is the "show all" entry, so the state filter is skipped.
		    if (showFilter != null && showFilter.code != null) {
		        List<Upload> foundItems = new List<Upload>();
		        foreach (Upload item in uploads) {
		            if (item.State == showFilter.code)
		                foundItems.Add(item);
		        }
		        uploads = foundItems;
		    }
            table.ReplaceItems(uploads);
        }
        
        void OnLoad(object sender, EventArgs args) {
            if (!DesignMode) {
                Reload();
            }
        }

        void MenuOpenURL_Click(object sender, EventArgs args) {
			OpenUploadLink(Upload.OPEN_NNTP_LINK, "");
        }
        
		void OpenUploadLink(string newState, string newStateParam) {
            // Sends the state change for every selected upload. Each callback waits on the main
            // thread, and only on success, if the panel still exists, updates the local state so
            // the table shows it without a reload.
            UploadUtil.ChangeUploadState(table.GetSelectedItems(), newState, newStateParam, delegate(Upload upload, bool success) {
                ThreadUtilWindows.RunInMainThreadWait(this, delegate {
                    if (success && !IsDisposed) {
                        upload.State = newState;
                        upload.StateParam = newStateParam;
                        table.Refresh();
                    }
                });
            });
		}

        /// <summary>
        /// Any RSS upload in the selection hides the open and copy entries for the whole selection.
        /// With nothing selected, only New stays visible.
        /// </summary>
        void MenuCheck_Opening(object sender, CancelEventArgs args) {
        	List<Upload> uploads = GetSelectedUploads();
        	int count = uploads.Count;
        	bool isRss = false;
        	foreach(Upload upload in uploads) {
        		if (upload.IsRSS) isRss = true;
        	}
            MenuOpenURL.Visible = count >= 1 && !isRss;
			MenuCopyOpen.Visible = count >= 1 && !isRss;
			MenuCopyOpenSeparator.Visible = count >= 1 && !isRss;
            MenuEdit.Visible = count >= 1;
            MenuDelete.Visible = count >= 1;
			MenuToggleAutoStart.Visible = count >= 1;
			MenuShowLog.Visible = count >= 1;
            MenuSeparator.Visible = count >= 1;
            MenuNew.Visible = true;
        }

        void MenuDelete_Click(object sender, EventArgs args) {
            // The callback runs once per upload. rawItems gets a new list rather than being edited
            // in place, and the table selection is saved before the removal and restored after it.
            UploadUtil.DeleteUploads(GetSelectedUploads(), delegate(Upload upload, bool success) {
                if (success && !IsDisposed) {
                    ThreadUtilWindows.RunInMainThreadWait(this, delegate {
                        List<Upload> uploads = new List<Upload>(rawItems);
                        uploads.Remove(upload);
                        rawItems = uploads;
                    
                        List<Upload> sel = table.GetSelectedItems();
                        table.Items.Remove(upload);
                        table.SetSelection(sel);
                        
                        table.Refresh();
                    });
                }
            });
        }
        
        List<Upload> GetSelectedUploads() {
            return table.GetSelectedItems();
        }
        
        /// <summary>
        /// A double-click on the media-info expander is left to the table; a double-click anywhere
        /// else opens the upload's link.
        /// </summary>
        void TableDone(Upload item, int col, string hit) {
            if (hit != UploadTableUtil.ExpandMediaInfo) {
                UploadUtilWindows.OpenUploadLink(item);
            }
        }

        void SortItems(List<Upload> list) {
            Upload.Sort(list, sortColumn, sortAscending);
        }

        /// <summary>
        /// Handler for the table's Sort event. It stores the column and direction so later
        /// UpdateDisplay calls sort the same way.
        /// </summary>
        void SortItemsAgain(List<Upload> list, string column, bool ascending) {
            sortColumn = column;
            sortAscending = ascending;
            SortItems(list);
        }
        
        /// <summary>
        /// Acts only when exactly one upload is selected; with several selected the menu entry is
        /// visible but does nothing.
        /// </summary>
        void MenuShowLog_Click(object sender, EventArgs args) {
        	List<Upload> uploads = GetSelectedUploads();
        	if (uploads.Count == 1) {
        		UploadUtilWindows.ShowLog(uploads[0]);
        	}
        }
        
        void Table_KeyDown(object sender, KeyEventArgs ke) {
            if (ke.KeyCode == Keys.F5) {
                Reload();
            }
        }

        /// <summary>
        /// Refreshes whether or not the toggle succeeded, without waiting on the main thread.
        /// </summary>
        void MenuToggleAutoStart_Click(object sender, EventArgs args) {
            UploadUtil.ToggleAutoUpload(GetSelectedUploads(), delegate(Upload upload, bool success) {
                ThreadUtilWindows.RunInMainThreadNoWait(this, delegate {
                    table.Refresh();
                });
            });
        }

        void MenuEdit_Click(object sender, EventArgs args) {
        	List<Upload> uploads = GetSelectedUploads();
        	if (uploads.Count == 1) {
                AppCommandsWindows.Instance.OpenEditUpload(uploads[0]);
        	}
        }

        void OnLayout(object sender, LayoutEventArgs args) {
			// The Graphics object is disposed by the using block once the top row has been laid
			// out.
			using(Graphics g = CreateGraphics()) {
            	WinUtil.FixLayout(g, lbShow, 4, cbShowState, 16, lbSearch, 4, searchTextControl1);
            }
        }

        void OnComboChanged(object sender, EventArgs args) {
			UpdateDisplay();
        }
        
        void OnSearchTextChanged(object sender, EventArgs args) {
			UpdateDisplay();
        }

        /// <summary>
        /// Unfiltered result of the last query. It is replaced, never edited, so UpdateDisplay can
        /// copy it safely.
        /// </summary>
        List<Upload> rawItems = new List<Upload>();
        /// <summary>
        /// Volatile because Reload sets it on the UI thread and a delegate run through
        /// ThreadUtilWindows clears it.
        /// </summary>
        volatile bool loading = false;
        string sortColumn = "Created";
        bool sortAscending = true;
        
        void ReloadCompleted(List<Upload> uploads) {
            // Assigned before the disposed check and before switching to the main thread.
            rawItems = uploads;
            
            if (!IsDisposed) {
                ThreadUtilWindows.RunInMainThreadNoWait(this, delegate {
                    WinUtil.SetBusy(this, false);
                    loading = false;
                    
                    UpdateDisplay();
                });
            }
        }
        
        void QueryLogsFinished(List<Upload> uploads, bool complete, int id) {
            // The complete flag and id from the query are ignored; each callback replaces the
            // whole list.
            ReloadCompleted(uploads);
        }

        void MenuNew_Click(object sender, EventArgs args) {
        	// Reloads only when the form reports true.
        	if (UploadUtilWindows.ShowNewUploadForm(true))
            	Reload();
        }

        /// <summary>
        /// A combo box entry: code is the state to match, or null for all. ToString supplies the
        /// text the combo box shows.
        /// </summary>
        class ComboShowState {
            public string code;
            public string text;

            public ComboShowState(string code) {
                this.code = code;
                // Text comes from the resources for "show all" and from Upload.GetLocalizedState
                // for a real state.
                text = code == null ? UploadAdminPanel.resources["ShowAll"] : Upload.GetLocalizedState(code, null);
            }

            public override string ToString() {
                return text;
            }
        }

        protected override void Dispose(bool disposing) {
            // The components container owns the context menu, so disposing it also releases the
            // menu.
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and wires their events: menu opening and clicks, table sort, key and
        /// double-click, combo and search changes, and the panel's Load and Layout.
        /// </summary>
        void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.MenuOpenURL = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuCopyOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuCopyOpenSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.MenuEdit = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuToggleAutoStart = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuShowLog = new System.Windows.Forms.ToolStripMenuItem();
            this.MenuSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.MenuNew = new System.Windows.Forms.ToolStripMenuItem();
            this.table = new NntpApp.controls.TableUpload();
            this.cbShowState = new System.Windows.Forms.ComboBox();
            this.searchTextControl1 = new NntpApp.controls.SearchTextControl();
            this.lbSearch = new System.Windows.Forms.Label();
            this.lbShow = new System.Windows.Forms.Label();
            this.contextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenu
            // 
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.MenuOpenURL,
            this.MenuCopyOpen,
            this.MenuCopyOpenSeparator,
            this.MenuEdit,
            this.MenuDelete,
            this.MenuToggleAutoStart,
            this.MenuShowLog,
            this.MenuSeparator,
            this.MenuNew});
            this.contextMenu.Name = "contextMenu";
            this.contextMenu.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.contextMenu.ShowImageMargin = false;
            this.contextMenu.Size = new System.Drawing.Size(128, 192);
            this.contextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.MenuCheck_Opening);
            // 
            // MenuOpenURL
            // 
            this.MenuOpenURL.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.MenuOpenURL.Name = "MenuOpenURL";
            this.MenuOpenURL.Size = new System.Drawing.Size(127, 22);
            this.MenuOpenURL.Text = "Open URL";
            this.MenuOpenURL.Click += new System.EventHandler(this.MenuOpenURL_Click);
            // 
            // MenuCopyOpen
            // 
            this.MenuCopyOpen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.MenuCopyOpen.Name = "MenuCopyOpen";
            this.MenuCopyOpen.Size = new System.Drawing.Size(127, 22);
            this.MenuCopyOpen.Text = "Copy && Open";
            // 
            // MenuCopyOpenSeparator
            // 
            this.MenuCopyOpenSeparator.Name = "MenuCopyOpenSeparator";
            this.MenuCopyOpenSeparator.Size = new System.Drawing.Size(124, 6);
            // 
            // MenuEdit
            // 
            this.MenuEdit.Name = "MenuEdit";
            this.MenuEdit.Size = new System.Drawing.Size(127, 22);
            this.MenuEdit.Text = "Edit";
            this.MenuEdit.Click += new System.EventHandler(this.MenuEdit_Click);
            // 
            // MenuDelete
            // 
            this.MenuDelete.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.MenuDelete.Name = "MenuDelete";
            this.MenuDelete.Size = new System.Drawing.Size(127, 22);
            this.MenuDelete.Text = "Delete";
            this.MenuDelete.Click += new System.EventHandler(this.MenuDelete_Click);
            // 
            // MenuToggleAutoStart
            // 
            this.MenuToggleAutoStart.Name = "MenuToggleAutoStart";
            this.MenuToggleAutoStart.Size = new System.Drawing.Size(127, 22);
            this.MenuToggleAutoStart.Text = "Toggle Auto Start";
            this.MenuToggleAutoStart.Click += new System.EventHandler(this.MenuToggleAutoStart_Click);
            // 
            // MenuShowLog
            // 
            this.MenuShowLog.Name = "MenuShowLog";
            this.MenuShowLog.Size = new System.Drawing.Size(127, 22);
            this.MenuShowLog.Text = "Show Log";
            this.MenuShowLog.Click += new System.EventHandler(this.MenuShowLog_Click);
            // 
            // MenuSeparator
            // 
            this.MenuSeparator.Name = "MenuSeparator";
            this.MenuSeparator.Size = new System.Drawing.Size(124, 6);
            // 
            // MenuNew
            // 
            this.MenuNew.Name = "MenuNew";
            this.MenuNew.Size = new System.Drawing.Size(127, 22);
            this.MenuNew.Text = "New...";
            this.MenuNew.Click += new System.EventHandler(this.MenuNew_Click);
            // 
            // table
            // 
            this.table.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.table.BackColor = System.Drawing.SystemColors.Control;
            this.table.CanChangeSelection = true;
            this.table.ContextMenuStrip = this.contextMenu;
            this.table.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.table.HeaderHeight = 18;
            this.table.ItemHeight = 16;
            this.table.Location = new System.Drawing.Point(8, 28);
            this.table.Name = "table";
            this.table.ScrollBarAlwaysVisible = false;
            this.table.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.table.Size = new System.Drawing.Size(601, 316);
            this.table.TabIndex = 1;
            this.table.Sort += new NntpApp.controls.Table<Upload>.SortEventHandler(this.SortItemsAgain);
            this.table.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Table_KeyDown);
            this.table.DoubleClickItem += new NntpApp.controls.Table<Upload>.ClickItemHandler(this.TableDone);
            // 
            // cbShowState
            // 
            this.cbShowState.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbShowState.FormattingEnabled = true;
            this.cbShowState.Location = new System.Drawing.Point(42, 1);
            this.cbShowState.MaxDropDownItems = 15;
            this.cbShowState.Name = "cbShowState";
            this.cbShowState.Size = new System.Drawing.Size(175, 21);
            this.cbShowState.TabIndex = 2;
            this.cbShowState.SelectedIndexChanged += new System.EventHandler(this.OnComboChanged);
            // 
            // searchTextControl1
            // 
            this.searchTextControl1.Location = new System.Drawing.Point(285, 1);
            this.searchTextControl1.Name = "searchTextControl1";
            this.searchTextControl1.SelectionStart = 0;
            this.searchTextControl1.Size = new System.Drawing.Size(145, 21);
            this.searchTextControl1.TabIndex = 3;
            this.searchTextControl1.SearchTextChanged += new System.EventHandler(this.OnSearchTextChanged);
            // 
            // lbSearch
            // 
            this.lbSearch.AutoSize = true;
            this.lbSearch.Location = new System.Drawing.Point(235, 5);
            this.lbSearch.Name = "lbSearch";
            this.lbSearch.Size = new System.Drawing.Size(44, 13);
            this.lbSearch.TabIndex = 4;
            this.lbSearch.Text = "Search:";
            // 
            // lbShow
            // 
            this.lbShow.AutoSize = true;
            this.lbShow.Location = new System.Drawing.Point(5, 5);
            this.lbShow.Name = "lbShow";
            this.lbShow.Size = new System.Drawing.Size(32, 13);
            this.lbShow.TabIndex = 5;
            this.lbShow.Text = "Show:";
            // 
            // UploadAdminPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.table);
            this.Controls.Add(this.lbSearch);
            this.Controls.Add(this.lbShow);
            this.Controls.Add(this.searchTextControl1);
            this.Controls.Add(this.cbShowState);
            this.Name = "UploadAdminPanel";
            this.Size = new System.Drawing.Size(612, 357);
            this.Load += new System.EventHandler(this.OnLoad);
            this.Layout += new System.Windows.Forms.LayoutEventHandler(this.OnLayout);
            this.contextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Created in InitializeComponent as the owner of contextMenu and released in Dispose.
        /// </summary>
        System.ComponentModel.IContainer components = null;
        NntpApp.controls.TableUpload table;
        System.Windows.Forms.ContextMenuStrip contextMenu;
        System.Windows.Forms.ToolStripMenuItem MenuOpenURL;
        System.Windows.Forms.ToolStripMenuItem MenuCopyOpen;
        System.Windows.Forms.ToolStripMenuItem MenuDelete;
        System.Windows.Forms.ToolStripSeparator MenuCopyOpenSeparator;
        System.Windows.Forms.ToolStripMenuItem MenuShowLog;
        System.Windows.Forms.ToolStripMenuItem MenuToggleAutoStart;
        System.Windows.Forms.ToolStripMenuItem MenuEdit;
        System.Windows.Forms.ComboBox cbShowState;
        NntpApp.controls.SearchTextControl searchTextControl1;
        System.Windows.Forms.Label lbSearch;
        System.Windows.Forms.Label lbShow;
        System.Windows.Forms.ToolStripMenuItem MenuNew;
        System.Windows.Forms.ToolStripSeparator MenuSeparator;
    }
}
