/*
 * Lets the user create, rename and delete newsgroup categories and tick which newsgroups belong to
 * each one. Edits are held until OK is pressed. The left table lists category wrappers. Picking
 * one fills the name box, the filter combo and the newsgroup table on the right, and RebuildTable
 * assembles the visible groups from the chosen filter and search text. Each edit updates
 * per-category working copies of names and group lists and is also queued as a CategoryChange,
 * where every new change drops earlier queued changes it cancels. OnClickOK replays the queue
 * against the subscribed list, while Cancel or closing the window discards it, and ShowForm reuses
 * an open instance held in a static field.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using NntpApp.controls;
using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.util;

namespace NntpApp.forms {
    public class GroupCategoriesForm : Form {

        #region Variables

        /// <summary>
        /// Localized strings for this dialog, shared by all instances and looked up by key, such as
        /// "Form.Text" or "DEFAULT_CATEGORY_NAME".
        /// </summary>
        static XResource res = new XResource("NntpApp.GroupCategoriesForm");

        /// <summary>
        /// The instance currently open. It is set in the constructor and cleared in Dispose, so
        /// ShowForm can bring it to front instead of opening a second one.
        /// </summary>
        static GroupCategoriesForm currentForm = null;
        /// <summary>
        /// Names of the groups ticked for the selected category. It is rebuilt from GetGroups on
        /// every selection and drives the checkbox images, the blue name colour and the
        /// assigned-category filter.
        /// </summary>
        Set<string> categoryGroups;
        string sortColumn;
        bool sortAsc;
        /// <summary>
        /// Working copy of each category's group names, taken at construction, so ticking groups
        /// never touches the real category until the change queue is applied.
        /// </summary>
        Map<NewsgroupList.Category, List<string>> categoryGroupsChanged;
        /// <summary>
        /// Working copy of each category's display name. The name box and the category table both
        /// read from it instead of Category.Name.
        /// </summary>
        Map<NewsgroupList.Category, string> categoryNameChanged;
        /// <summary>
        /// Filter objects keyed by their config id. filterNames is the reverse map, so a selected
        /// filter can be saved by id and an id read from config can be turned back into its filter.
        /// </summary>
        Dictionary<string, NewsgroupFilter> filters;
        Dictionary<NewsgroupFilter, string> filterNames;
        NewsgroupList.Category categorySelected;
        /// <summary>
        /// Pending edits in the order they were made. AddCategoryChanged replaces the whole list on
        /// every call, and applyCatChanges replays it on OK.
        /// </summary>
        List<CategoryChange> categoryChanges;

        /// <summary>
        /// While false, the name box and category-table handlers do nothing. Code that sets
        /// tbName.Text or the table selection itself clears it, so those assignments are not
        /// treated as user edits.
        /// </summary>
        bool enableEvents;
        Label laName;
        TextBox tbName;
        Button btnCreate;
        Button btnDelete;
        Panel pnl;
        Button btnClear;
        Button btnOK;
        ContextMenu contextMenuGroups;
        MenuItem miRemoveGroup;
        MenuItem miRemoveAll;
        TableNewsgroup tableNewsgroups;
        ComboBoxEx cbFilter;
        controls.SearchTextControl searchText;
        TableCategoryWrapper tableCategories;
        Label laSearch;
        Label laFilter;
        Button btnDownload;
        private ContextMenuStrip _rightClickMenu;
        private ToolStripMenuItem miGroupHome;
        private System.ComponentModel.IContainer components;
        #endregion

        #region Construct

        /// <summary>
        /// Private, so the only way in is ShowForm. A null selectCategory leaves the right panel
        /// disabled until the user picks a category.
        /// </summary>
        private GroupCategoriesForm(NewsgroupList.Category selectCategory)
        {
            categoryGroups = new Set<string>();
            categoryGroupsChanged = new Map<NewsgroupList.Category, List<string>>();
            categoryNameChanged = new Map<NewsgroupList.Category, string>();
            filters = new Dictionary<string, NewsgroupFilter>();
            filterNames = new Dictionary<NewsgroupFilter, string>();
            categorySelected = null;
            categoryChanges = new List<CategoryChange>();
            enableEvents = true;

            // Registered before InitializeComponent so ShowForm sees this instance even while the
            // controls are still being built.
            currentForm = this;
            InitializeComponent();

            Icon = ZalraDor.AppIcon;

            // System categories cannot be edited here, so a request to preselect one opens the
            // dialog with nothing selected.
            if (selectCategory is SystemCategory)
            {
                selectCategory = null;
            }

            // Copied from CategoriesFiltered, so only those categories appear. Each one gets its
            // own group list copy and its current name as the starting point for edits.
            List<NewsgroupList.Category> categories = new List<NewsgroupList.Category>(NewsgroupList.Subscribed.CategoriesFiltered);
            foreach (NewsgroupList.Category cat in categories)
            {
                tableCategories.Items.Add(new CategoryWrapper(this, cat));
                categoryGroupsChanged[cat] = new List<string>(cat.Newsgroups);
                categoryNameChanged[cat] = cat.Name;
            }

            Text = res["Form.Text"];

            WinUtil.Translate(res,
                new Control[]{ btnCreate, btnDelete, laName, laFilter, laSearch});
            WinUtil.Translate(res, miRemoveGroup, "MI_REMOVE_GROUP");
            WinUtil.Translate(res, miRemoveAll, "miRemoveAll");

            btnClear.Text = res.Cancel;
            btnOK.Text = res.OK;

            btnDownload.Text = res["BTN_DOWNLOAD"];
            miGroupHome.Text = new XResource("NntpApp.Menu")["MI_TOOLS_GROUP_HOME"];
            miGroupHome.Image = Images.Newsgroup;

            // InitFilter must run before SelectCategory, because selecting a category looks up its
            // preferred filter in the filters dictionary and sets cbFilter's selection.
            InitCategoryDialog();
            InitTableHeaderText();
            InitFilter();

            WinUtil.InitColors(this);
            if (selectCategory != null)
            {
                SelectCategory(selectCategory);
            }
        }

        /// <summary>
        /// Builds three newsgroup columns: a checkbox column whose header toggles the filter, the
        /// name column with icon and selection colour, and a size column. It then seeds the shared
        /// sort state with name ascending.
        /// </summary>
        void InitCategoryDialog()
        {
            Table<Newsgroup>.Column col = tableNewsgroups.AddColumn(RCName.SELECT, "", 20);
            col.ShowSortArrow = false;
            col.CanSort = false;
            tableNewsgroups.ClickHeader += ClickHeader;

            col.MaxWidth = 30;
            // The checkbox image is computed per row from categoryGroups, so a tick changes once
            // the table is refreshed after categoryGroups changes.
            col.AddImage(GetItemImage, 20);

            col = tableNewsgroups.AddColumn(RCName.GROUP, res["COL_NAME"], 440);
            col.AddImage(GetNewsgroupImage, 20);
            col.AddTextStyle(colName);

            col = NntpUtilWindows.AddNewsgroupSizeColumn<Newsgroup>(tableNewsgroups, GetSize);
            col.CanMove = false;

            tableNewsgroups.CaptureFocus = false;
            // Typing while either table has focus goes to the search box, whose change event
            // rebuilds the newsgroup list.
            tableNewsgroups.RedirectInputToTextbox = TextControlAdapter.New(searchText);

            sortColumn = NewsgroupCompare.NAME;
            sortAsc = true;
            tableCategories.SetSort(sortColumn, sortAsc);
        }

        private void ClickHeader(string id)
        {
            if (id == RCName.SELECT)
            {
                ClickAll();
            }
        }

        /// <summary>
        /// Toggles the filter combo between the "assigned" view and a broader one. From the
        /// assigned filter it jumps to the category's most used preset filter, or to all groups if
        /// none exists. From any other filter it goes back to index 0, which InitFilter fills with
        /// the assigned filter.
        /// </summary>
        void ClickAll()
        {
            NewsgroupFilter filter = cbFilter.SelectedItem as NewsgroupFilter;
            if (filter == null)
            {
                return;
            }

            // Does nothing when no category is selected, because getMostUsedFilter needs one to
            // count over.
            if (filter is NewsgroupFilterAssignedCategory)
            {
                if (categorySelected != null)
                {
                    NewsgroupFilter tmp = getMostUsedFilter(categorySelected);
                    if (tmp == null)
                    {
                        filters.TryGetValue(CAT_ALLGROUPS, out tmp);
                    }
                    if (tmp != null)
                    {
                        cbFilter.SelectedItem = tmp;
                    }
                }
            }
            else
            {
                cbFilter.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// The category table has one column that cannot be sorted or moved. Its text comes from
        /// the working names rather than Category.Name, so a rename shows up before OK.
        /// </summary>
        void InitTableHeaderText()
        {
            Table<CategoryWrapper>.Column col = tableCategories.AddColumn(RCName.CATEGORY, res["COL_CATEGORY"], 200);
            col.CanSort = false;
            col.CanMove = false;
            col.AddImage(delegate(CategoryWrapper cat) {
                // The selected category is drawn with the "requested" variant of the folder icon
                // so it stands out in the list.
                if (categorySelected != null && categorySelected == cat.Category)
                {
                    return Images.GetRequested(Images.Folder);
                } else
                {
                    return Images.Folder;
                }
            }, 16);
            col.AddText(delegate(object cat) {
                return GetCategoryName(((CategoryWrapper)cat).Category);
            });

            tableCategories.CaptureFocus = false;
            tableCategories.RedirectInputToTextbox = TextControlAdapter.New(searchText);
        }

        Image GetItemImage(Newsgroup a)
        {
            return IsSelected(a) ? Images.CheckboxOn : Images.CheckboxOff;
        }

        Image GetNewsgroupImage(Newsgroup a)
        {
            return Images.Get(NntpUtil.GetNewsgroupIcon(a));
        }

        /// <summary>
        /// Returns the group name, coloured dark blue when the group is ticked for the selected
        /// category, so ticked rows stand out in the name column too.
        /// </summary>
        public XTextStyle colName(Newsgroup group)
        {
            XTextStyle ss = new XTextStyle(group.Name);
            if (IsSelected(group))
            {
                ss.Color = XColor.DarkBlue;
            }
            return ss;
        }

        /// <summary>
        /// Matches by name, so a Newsgroup taken from AllGroups and one taken from Subscribed count
        /// as the same group.
        /// </summary>
        bool IsSelected(Newsgroup a)
        {
            return categoryGroups.Contains(a.Name);
        }

        #endregion

        #region Public functions

        /// <summary>
        /// Brings the open instance to front when BringToFront reports success. Otherwise it builds
        /// and shows a new, non-modal form.
        /// </summary>
        public static void ShowForm(NewsgroupList.Category selectCategory)
        {
            if (!WinUtil.BringToFront(currentForm))
            {
                GroupCategoriesForm frm = new GroupCategoriesForm(selectCategory);
                frm.Show();
            }
        }

        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if(disposing)
            {
                // Clearing the static field lets the next ShowForm call build a fresh dialog.
                currentForm = null;
                if(components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.laName = new System.Windows.Forms.Label();
            this.tbName = new System.Windows.Forms.TextBox();
            this.btnCreate = new System.Windows.Forms.Button();
            this.btnDelete = new System.Windows.Forms.Button();
            this.pnl = new System.Windows.Forms.Panel();
            this.cbFilter = new NntpApp.controls.ComboBoxEx();
            this.tableNewsgroups = new NntpApp.controls.TableNewsgroup();
            this._rightClickMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.miGroupHome = new System.Windows.Forms.ToolStripMenuItem();
            this.searchText = new NntpApp.controls.SearchTextControl();
            this.laFilter = new System.Windows.Forms.Label();
            this.laSearch = new System.Windows.Forms.Label();
            this.btnClear = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.contextMenuGroups = new System.Windows.Forms.ContextMenu();
            this.miRemoveAll = new System.Windows.Forms.MenuItem();
            this.miRemoveGroup = new System.Windows.Forms.MenuItem();
            this.tableCategories = new NntpApp.controls.TableCategoryWrapper();
            this.btnDownload = new System.Windows.Forms.Button();
            this.pnl.SuspendLayout();
            this._rightClickMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // laName
            // 
            this.laName.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.laName.Location = new System.Drawing.Point(12, 8);
            this.laName.Name = "laName";
            this.laName.Size = new System.Drawing.Size(40, 24);
            this.laName.TabIndex = 1;
            this.laName.Text = "Ordner";
            this.laName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.laName.Click += new System.EventHandler(this.OnClickLabelName);
            // 
            // tbName
            // 
            this.tbName.Enabled = false;
            this.tbName.Location = new System.Drawing.Point(64, 8);
            this.tbName.Name = "tbName";
            this.tbName.Size = new System.Drawing.Size(168, 20);
            this.tbName.TabIndex = 2;
            this.tbName.TextChanged += new System.EventHandler(this.OnChangeName);
            // 
            // btnCreate
            // 
            this.btnCreate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnCreate.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnCreate.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnCreate.Location = new System.Drawing.Point(8, 496);
            this.btnCreate.Name = "btnCreate";
            this.btnCreate.Size = new System.Drawing.Size(96, 23);
            this.btnCreate.TabIndex = 5;
            this.btnCreate.Text = "New...";
            this.btnCreate.Click += new System.EventHandler(this.OnClickCreate);
            // 
            // btnDelete
            // 
            this.btnDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnDelete.Enabled = false;
            this.btnDelete.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnDelete.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnDelete.Location = new System.Drawing.Point(112, 496);
            this.btnDelete.Name = "btnDelete";
            this.btnDelete.Size = new System.Drawing.Size(64, 23);
            this.btnDelete.TabIndex = 6;
            this.btnDelete.Text = "Delete";
            this.btnDelete.Click += new System.EventHandler(this.OnClickDelete);
            // 
            // pnl
            // 
            this.pnl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnl.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pnl.Controls.Add(this.cbFilter);
            this.pnl.Controls.Add(this.tableNewsgroups);
            this.pnl.Controls.Add(this.tbName);
            this.pnl.Controls.Add(this.laName);
            this.pnl.Controls.Add(this.searchText);
            this.pnl.Controls.Add(this.laFilter);
            this.pnl.Controls.Add(this.laSearch);
            this.pnl.Location = new System.Drawing.Point(204, 8);
            this.pnl.Name = "pnl";
            this.pnl.Size = new System.Drawing.Size(574, 484);
            this.pnl.TabIndex = 8;
            // 
            // cbFilter
            // 
            this.cbFilter.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cbFilter.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbFilter.Enabled = false;
            this.cbFilter.Location = new System.Drawing.Point(56, 55);
            this.cbFilter.MaxDropDownItems = 20;
            this.cbFilter.Name = "cbFilter";
            this.cbFilter.Size = new System.Drawing.Size(234, 21);
            this.cbFilter.TabIndex = 6;
            this.cbFilter.SelectedIndexChanged += new System.EventHandler(this.OnFilterChanged);
            // 
            // tableNewsgroups
            // 
            this.tableNewsgroups.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableNewsgroups.BackColor = System.Drawing.SystemColors.Control;
            this.tableNewsgroups.CanChangeSelection = true;
            this.tableNewsgroups.ContextMenuStrip = this._rightClickMenu;
            this.tableNewsgroups.Enabled = false;
            this.tableNewsgroups.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.tableNewsgroups.HeaderHeight = 18;
            this.tableNewsgroups.ItemHeight = 16;
            this.tableNewsgroups.Location = new System.Drawing.Point(12, 81);
            this.tableNewsgroups.Name = "tableNewsgroups";
            this.tableNewsgroups.ScrollBarAlwaysVisible = false;
            this.tableNewsgroups.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.tableNewsgroups.Size = new System.Drawing.Size(550, 391);
            this.tableNewsgroups.TabIndex = 5;
            this.tableNewsgroups.Sort += new NntpApp.controls.Table<NntpApp.nntp.Newsgroup>.SortEventHandler(this.OnSortChanged);
            this.tableNewsgroups.ClickItem += new NntpApp.controls.Table<NntpApp.nntp.Newsgroup>.ClickItemHandler(this.OnClickItem);
            this.tableNewsgroups.DoubleClickItem += new NntpApp.controls.Table<NntpApp.nntp.Newsgroup>.ClickItemHandler(this.OnDoubleClickItem);
            // 
            // _rightClickMenu
            // 
            this._rightClickMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miGroupHome});
            this._rightClickMenu.Name = "_rightClickMenu";
            this._rightClickMenu.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this._rightClickMenu.Size = new System.Drawing.Size(169, 26);
            this._rightClickMenu.Opening += new System.ComponentModel.CancelEventHandler(this._rightClickMenu_Opening);
            // 
            // miGroupHome
            // 
            this.miGroupHome.Name = "miGroupHome";
            this.miGroupHome.Size = new System.Drawing.Size(168, 22);
            this.miGroupHome.Text = "&Homepage";
            this.miGroupHome.Click += new System.EventHandler(this.openHomepage_Click);
            // 
            // searchText
            // 
            this.searchText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.searchText.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this.searchText.Enabled = false;
            this.searchText.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.searchText.Location = new System.Drawing.Point(422, 54);
            this.searchText.Name = "searchText";
            this.searchText.SelectionStart = 0;
            this.searchText.Size = new System.Drawing.Size(137, 24);
            this.searchText.TabIndex = 7;
            this.searchText.SearchTextChanged += new System.EventHandler(this.OnSearchChanged);
            // 
            // laFilter
            // 
            this.laFilter.Location = new System.Drawing.Point(13, 57);
            this.laFilter.Name = "laFilter";
            this.laFilter.Size = new System.Drawing.Size(41, 16);
            this.laFilter.TabIndex = 9;
            this.laFilter.Text = "Filter:";
            this.laFilter.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.laFilter.Click += new System.EventHandler(this.OnClickFilter);
            // 
            // laSearch
            // 
            this.laSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.laSearch.Location = new System.Drawing.Point(338, 57);
            this.laSearch.Name = "laSearch";
            this.laSearch.Size = new System.Drawing.Size(77, 15);
            this.laSearch.TabIndex = 8;
            this.laSearch.Text = "Search pattern:";
            this.laSearch.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.laSearch.Click += new System.EventHandler(this.OnClickSearch);
            // 
            // btnClear
            // 
            this.btnClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClear.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClear.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnClear.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnClear.Location = new System.Drawing.Point(706, 496);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new System.Drawing.Size(75, 23);
            this.btnClear.TabIndex = 10;
            this.btnClear.Text = "Cancel";
            this.btnClear.Click += new System.EventHandler(this.OnClickCancel);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnOK.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnOK.Location = new System.Drawing.Point(626, 496);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 9;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.OnClickOK);
            // 
            // contextMenuGroups
            // 
            this.contextMenuGroups.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miRemoveAll,
            this.miRemoveGroup});
            // 
            // miRemoveAll
            // 
            this.miRemoveAll.Index = 0;
            this.miRemoveAll.Text = "Remove group";
            this.miRemoveAll.Click += new System.EventHandler(this.OnClickMenuCreate);
            // 
            // miRemoveGroup
            // 
            this.miRemoveGroup.Index = 1;
            this.miRemoveGroup.Text = "Remove all groups";
            this.miRemoveGroup.Click += new System.EventHandler(this.OnRemoveAllGroups);
            // 
            // tableCategories
            // 
            this.tableCategories.AllowDrop = true;
            this.tableCategories.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.tableCategories.BackColor = System.Drawing.SystemColors.Control;
            this.tableCategories.CanChangeSelection = true;
            this.tableCategories.ContextMenu = this.contextMenuGroups;
            this.tableCategories.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.tableCategories.HeaderHeight = 18;
            this.tableCategories.ImeMode = System.Windows.Forms.ImeMode.On;
            this.tableCategories.ItemHeight = 16;
            this.tableCategories.Location = new System.Drawing.Point(8, 8);
            this.tableCategories.Name = "tableCategories";
            this.tableCategories.ScrollBarAlwaysVisible = false;
            this.tableCategories.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.tableCategories.Size = new System.Drawing.Size(192, 484);
            this.tableCategories.TabIndex = 12;
            this.tableCategories.SelectionChanged += new NntpApp.controls.Table<GroupCategoriesForm.CategoryWrapper>.SelectionChangedHandler(this.OnSelectionChanged);
            // 
            // btnDownload
            // 
            this.btnDownload.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnDownload.Location = new System.Drawing.Point(185, 496);
            this.btnDownload.Name = "btnDownload";
            this.btnDownload.Size = new System.Drawing.Size(88, 23);
            this.btnDownload.TabIndex = 13;
            this.btnDownload.Text = "Download...";
            this.btnDownload.UseVisualStyleBackColor = true;
            this.btnDownload.Click += new System.EventHandler(this.btnDownload_Click);
            // 
            // GroupCategoriesForm
            // 
            this.CancelButton = this.btnClear;
            this.ClientSize = new System.Drawing.Size(786, 526);
            this.Controls.Add(this.btnDownload);
            this.Controls.Add(this.tableCategories);
            this.Controls.Add(this.btnClear);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.pnl);
            this.Controls.Add(this.btnDelete);
            this.Controls.Add(this.btnCreate);
            this.MaximizeBox = false;
            this.Name = "GroupCategoriesForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Newsgroups Assignment Dialog";
            this.Closed += new System.EventHandler(this.OnClose);
            this.Activated += new System.EventHandler(this.OnActivate);
            this.Load += new System.EventHandler(this.OnLoad);
            this.pnl.ResumeLayout(false);
            this.pnl.PerformLayout();
            this._rightClickMenu.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Closing disposes the form, which also resets currentForm through Dispose.
        /// </summary>
        private void OnClose(object sender, EventArgs e)
        {
            Dispose();
        }
		#endregion
        #endregion

        #region Handler

        /// <summary>
        /// Only closes the form. categoryChanges and the working copies die with it, so nothing
        /// reaches NewsgroupList.
        /// </summary>
        void OnClickCancel(object sender, EventArgs e)
        {
            Close();
        }

        void OnClickOK(object sender, EventArgs e)
        {
            // Changes must be applied before Close, because Close disposes the form.
            applyCatChanges();
            Close();
        }

        void OnRemoveAllGroups(object sender, EventArgs e)
        {
            RemoveCategories();
        }

        void OnClickDelete(object sender, EventArgs e)
        {
            RemoveCategories();
        }

        void OnClickCreate(object sender, EventArgs e)
        {
            CreateCategory();
        }

        void OnClickMenuCreate(object sender, EventArgs e)
        {
            CreateCategory();
        }

        /// <summary>
        /// Returns the live working list for a category, so callers that add or remove names change
        /// the pending state directly.
        /// </summary>
        List<string> GetGroups(NewsgroupList.Category a)
        {
            List<string> groups = categoryGroupsChanged[a];
            if (groups == null)
            {
                // no entry; groups where never added or deleted from that category
                categoryGroupsChanged[a] = groups = new List<string>();
            }
            return groups;
        }

        string GetCategoryName(NewsgroupList.Category a)
        {
            string name = categoryNameChanged[a];
            if (name == null)
            {
                // no entry; category name wasn't changed, use original name
                categoryNameChanged[a] = name = a.Name;
            }
            return name;
        }

        /// <summary>
        /// Iterates a copy of the selection, since RemoveCategory changes the table's items and
        /// clears the selection while the loop runs.
        /// </summary>
        void RemoveCategories()
        {
            List<CategoryWrapper> lItems = new List<CategoryWrapper>(tableCategories.GetSelectedItems ());
            foreach (CategoryWrapper item in lItems)
            {
                RemoveCategory(item.Category);
            }
            tableCategories.Refresh();
        }

        /// <summary>
        /// Finds the table row through CategoryWrapper.Equals, which compares only the wrapped
        /// category, so a fresh wrapper matches the existing row. Events stay off so the resulting
        /// selection change does not re-enter SelectCategory.
        /// </summary>
        void RemoveCategory(NewsgroupList.Category a)
        {
            if (a == null)
            {
                return;
            }
            enableEvents = false;
            try
            {
                tableCategories.Items.Remove(new CategoryWrapper(this, a));
                AddCategoryChanged(new CategoryChange(ChangeType.REMOVE_CATEGORY, a, null));
                SelectCategory(null);
            }
            finally
            {
                enableEvents = true;
            }
        }

        /// <summary>
        /// The new category exists only in the dialog until OK. Its name and group list are created
        /// lazily by GetCategoryName and GetGroups when SelectCategory reads them.
        /// </summary>
        void CreateCategory()
        {
            enableEvents = false;
            try
            {
                NewsgroupList.Category cat = new NewsgroupList.Category(res["DEFAULT_CATEGORY_NAME"]);
                // Selected before the row is added, so the name box, filter and empty newsgroup
                // table are ready when the row appears and is highlighted.
                SelectCategory(cat);
                CategoryWrapper your = new CategoryWrapper(this, cat);
                tableCategories.Items.Add(your);
                tableCategories.SetSelectedItem(your);
                AddCategoryChanged(new CategoryChange(ChangeType.ADD_CATEGORY, cat, null));
                tableCategories.Refresh();
            }
            finally
            {
                enableEvents = true;
            }
        }

        /// <summary>
        /// Called for every keystroke in the name box. Each call replaces the previous RENAME entry
        /// for the category in the queue, so only the last name is applied on OK.
        /// </summary>
        void SetCategoryName(string a)
        {
            if (StringUtil.IsEmpty(a))
            {
                // fix up if new name contains only whitespaces
                a = res["DEFAULT_CATEGORY_NAME"];
            }
            enableEvents = false;
            try
            {
                NewsgroupList.Category cat = categorySelected;
                if (cat == null)
                {
                    return;
                }
                // Skipping an unchanged name keeps a no-op rename out of the queue, for example
                // when the text is reset to a name it already had.
                if (GetCategoryName(cat) == a)
                {
                    return;
                }
                categoryNameChanged[cat] = a;
                AddCategoryChanged(new CategoryChange(ChangeType.RENAME_CATEGORY, cat, a));
                // forces the category to update
                CategoryWrapper w = new CategoryWrapper(this, cat);
                int i = tableCategories.Items.IndexOf(w);
                if (i != -1)
                {
                    tableCategories.Items[i] = w;
                }
                tableCategories.Refresh();
            }
            finally
            {
                enableEvents = true;
            }
        }

        /// <summary>
        /// Updates both the working list and the queue. ChangeSelection has already updated
        /// categoryGroups, so the three views stay in step.
        /// </summary>
        void AddGroup(string newsgroup)
        {
            if (categorySelected == null)
            {
                return;
            }
            GetGroups(categorySelected).Add(newsgroup);
            AddCategoryChanged(new CategoryChange(ChangeType.ADD_GROUP, categorySelected, newsgroup));
        }

        void RemoveGroup(string newsgroup)
        {
            if (categorySelected == null)
            {
                return;
            }
            GetGroups(categorySelected).Remove(newsgroup);
            AddCategoryChanged(new CategoryChange(ChangeType.REMOVE_GROUP, categorySelected, newsgroup));
        }

        /// <summary>
        /// Drops every queued change that the new one cancels, then always appends the new change.
        /// For example, ADD_GROUP x followed by REMOVE_GROUP x leaves only the REMOVE_GROUP entry.
        /// REMOVE_CATEGORY removes every earlier entry for that category, its ADD_CATEGORY
        /// included, and keeps itself.
        /// </summary>
        void AddCategoryChanged(CategoryChange change)
        {
            // The list is rebuilt and then swapped in whole inside the lock, so code that reads
            // categoryChanges under the same lock never sees a half-built list.
            lock(this)
            {
                List<CategoryChange> newChanges = new List<CategoryChange>();
                foreach (CategoryChange ch in categoryChanges)
                {
                    if (!change.Cancel(ch))
                    {
                        newChanges.Add(ch);
                    }
                }
                newChanges.Add(change);
                categoryChanges = newChanges;
            }
        }

        void OnChangeName(object sender, EventArgs e)
        {
            if (enableEvents)
            {
                SetCategoryName(tbName.Text);
            }
        }

        /// <summary>
        /// Loads one category into the right-hand panel, or clears and disables it for null.
        /// Selecting the category already shown returns at once, so repeated table events cause no
        /// rebuild.
        /// </summary>
        void SelectCategory(NewsgroupList.Category a)
        {
            if (categorySelected == a)
            {
                return;
            }
            // Assigned before the filter combo is touched. Setting cbFilter's selection fires
            // OnFilterChanged, which saves the preferred filter for categorySelected and rebuilds
            // from categoryGroups.
            categorySelected = a;
            enableEvents = false;
            try
            {
                if (a != null)
                {
                    tbName.Enabled = true;
                    tbName.Text = GetCategoryName(a);
                    tbName.Select(0, 0);

                    searchText.Enabled = true;
                    searchText.Text = "";

                    cbFilter.Enabled = true;
                    // A fresh set is built from the working list, so ticks made for the previous
                    // category do not carry over.
                    categoryGroups = new Set<string>(GetGroups(a));
                    tableCategories.SetSelectedItem(new CategoryWrapper(this, a));
                    NewsgroupFilter filter = getPreferredFilter(a);
                    if (filter != null)
                    {
                        cbFilter.SelectedItem = filter;
                    }
                    else
                    {
                        // Index 0 is the assigned-category filter, so a category with no stored or
                        // derivable preference opens showing only its own groups.
                        cbFilter.SelectedIndex = 0;
                    }
                    RebuildTable();
                }
                else
                {
                    tbName.Text = "";
                    tbName.Enabled = false;
                    
                    searchText.Enabled = false;
                    searchText.Text = "";
                    
                    cbFilter.Enabled = false;
                    categoryGroups.Clear();
                    tableNewsgroups.Enabled = false;
                    tableNewsgroups.Items.Clear();
                    tableNewsgroups.ScrollTo(0);
                    tableNewsgroups.Refresh();
                }
                // Set on both paths. OnSelectionChanged turns Delete back on after this when
                // several categories are selected.
                btnDelete.Enabled = a != null;
                if (a != null)
                {
                    tableNewsgroups.Focus();
                }
            }
            finally
            {
                enableEvents = true;
            }
        }

        /// <summary>
        /// Stores the filter's id under CAT_FILTER plus the category's Name, not its pending
        /// working name. Filters without an id and a missing category are ignored.
        /// </summary>
        void savePreferredFilter(NewsgroupList.Category a, NewsgroupFilter filter)
        {
            if (a == null || filter == null || !filterNames.ContainsKey(filter))
            {
                return;
            }
            string name = filterNames[filter];
            AppConfig.Instance.Set(CAT_FILTER + a.Name, name);
        }

        /// <summary>
        /// A stored id wins only if it still names a registered filter. For example, an id for a
        /// preset skipped by InitFilter falls through to getMostUsedFilter.
        /// </summary>
        NewsgroupFilter getPreferredFilter(NewsgroupList.Category a)
        {
            if (a == null)
            {
                return null;
            }
            string name = AppConfig.Instance.GetString(CAT_FILTER + a.Name);
            if (StringUtil.IsNotEmpty(name) && filters.ContainsKey(name))
            {
                return filters[name];
            }
            else
            {
                return getMostUsedFilter(a);
            }
        }

        /// <summary>
        /// Picks the preset category shared by the most of this category's groups. Each group
        /// stored on the category is looked up in AllGroups, then in Subscribed, and each of its
        /// CategoryIDs is counted. Example: groups with IDs {3,5} and {3} give counts 3:2 and 5:1,
        /// so the key is CAT_PRESET + "3". Because only a strictly higher count replaces the
        /// leader, a tie goes to whichever key the dictionary enumerates first.
        /// </summary>
        NewsgroupFilter getMostUsedFilter(NewsgroupList.Category cat)
        {
            if (cat == null)
            {
                return null;
            }
            Dictionary<int, int> dict = new Dictionary<int, int>();
            List<string> names = GetGroups(cat);
            if (names != null)
            {

                foreach (string name in cat.Newsgroups)
                {
                    Newsgroup g = NewsgroupList.AllGroups.Find(name);
                    if (g == null)
                    {
                        g = NewsgroupList.Subscribed.Find(name);
                    }
                    if (g == null)
                    {
                        continue;
                    }
                    if (g.CategoryIDs != null)
                    {
                        foreach (int i in g.CategoryIDs)
                        {
                            if (dict.ContainsKey(i))
                            {
                                dict[i]++;
                            }
                            else
                            {
                                dict[i] = 1;
                            }
                        }
                    }
                }
            }
            int id = 0;
            int count = 0;
            foreach (int key in dict.Keys)
            {
                if (dict[key] > count)
                {
                    id = key;
                    count = dict[key];
                }
            }
            // With no counted IDs, or a winning preset that InitFilter did not register, the
            // all-groups filter is returned instead. This returns null only if that filter is
            // missing too.
            if (count >= 1)
            {
                string name = CAT_PRESET + id;
                if (filters.ContainsKey(name))
                {
                    return filters[name];
                }
            }
            {
                NewsgroupFilter f;
                if (filters.TryGetValue(CAT_ALLGROUPS, out f))
                {
                    return f;
                }
                return null;
            }
        }

        /// <summary>
        /// Rebuilds the newsgroup table from the current filter and search text. The subscribed and
        /// assigned filters walk the subscribed list, and every other filter walks AllGroups
        /// through NewsgroupFilter.Filter. The result is then sorted with the stored column and
        /// direction and shown from the top with no selection.
        /// </summary>
        void RebuildTable()
        {
            List<Newsgroup> newsgroups = new List<Newsgroup>();

            StringSearch stringFilter = null;
            string query = searchText.Text;
            if (StringUtil.IsNotEmpty(query))
            {
                stringFilter = StringSearch.Parse(query);
            }

            NewsgroupFilter filter = cbFilter.SelectedItem as NewsgroupFilter;
            // With no filter selected, every known group passes the filter step.
            if (filter == null)
            {
                filter = new NewsgroupFilterAllGroups();
            }
            if (filter is NewsgroupFilterSubscribed)
            {
                foreach (Newsgroup group in NewsgroupList.Subscribed)
                {
                    if (IsSearchMatch(group, stringFilter))
                    {
                        newsgroups.Add(group);
                    }
                }
            } else if (filter is NewsgroupFilterAssignedCategory)
            {
                foreach (Newsgroup group in NewsgroupList.Subscribed)
                {
                    if (categoryGroups.Contains(group.Name))
                    {
                        if (IsSearchMatch(group, stringFilter))
                        {
                            newsgroups.Add(group);
                        }
                    }
                }
            }
            else
            {
                foreach (Newsgroup group in NewsgroupList.AllGroups)
                {
                    if (filter.Filter(group, false) && IsSearchMatch(group, stringFilter))
                    {
                        newsgroups.Add(group);
                    }
                }
            }

            // Erotic groups are removed after filtering whatever filter produced the list,
            // matching the presets that InitFilter hides under the same setting.
            if (AppConfig.Instance.GetFilterErotic())
            {
                newsgroups = NntpUtil.RemoveEroticNewsgroups(newsgroups);
            }

            SortTable(newsgroups);
            tableNewsgroups.Enabled = true;
            tableNewsgroups.Items = newsgroups;
            tableNewsgroups.SetNoSelection();
            tableNewsgroups.ScrollTo(0);
            tableNewsgroups.Refresh();

            // A search that finds nothing in the category's own groups switches to index 1, the
            // all-groups filter. That selection change fires OnFilterChanged, which rebuilds the
            // table again with the wider list.
            if (stringFilter != null && newsgroups.Count == 0  && cbFilter.SelectedIndex == 0)
            {
                cbFilter.SelectedIndex = 1;
            }
        }

        /// <summary>
        /// Sorts ascending with the matching comparer and reverses for descending. Any other column
        /// id leaves the list in the order it was built.
        /// </summary>
        void SortTable(List<Newsgroup> list)
        {
            if (sortColumn == NewsgroupCompare.NAME)
            {
                list.Sort(new Newsgroup.SortName());
                if (!sortAsc)
                {
                    list.Reverse();
                }
            } else if (sortColumn == NewsgroupCompare.SIZE)
            {
                list.Sort(new Newsgroup.SortSize());
                if (!sortAsc)
                {
                    list.Reverse();
                }
            }
        }

        bool IsSearchMatch(Newsgroup a, StringSearch filter)
        {
            // A null search, which is what an empty query gives, matches every group.
            return (filter == null || filter.Search(a.Name));
        }

        /// <summary>
        /// Items appear in the combo in call order, so the assigned filter added first is index 0
        /// and all groups is index 1, which ClickAll, SelectCategory and RebuildTable rely on.
        /// </summary>
        void AddFilter(string id, NewsgroupFilter filter)
        {
            cbFilter.Items.Add(filter);
            filters[id] = filter;
            filterNames[filter] = id;
        }

        /// <summary>
        /// Ids used both as keys into filters and as values saved per category under CAT_FILTER.
        /// Preset ids are CAT_PRESET followed by the preset's numeric ID.
        /// </summary>
        const string CAT_ASSIGNED = "nntpapp.category.assigned";
        const string CAT_ALLGROUPS = "nntpapp.category.allgroups";
        const string CAT_ALLBINARY = "nntpapp.category.allbinary";
        const string CAT_ALLTEXT = "nntpapp.category.alltext";
        const string CAT_PRESET = "nntpapp.category.preset.";
        const string CAT_FILTER = "nntpapp.category.filter.";

        void InitFilter()
        {
            cbFilter.Items.Clear();
            AddFilter(CAT_ASSIGNED, new NewsgroupFilterAssignedCategory());
            AddFilter(CAT_ALLGROUPS, new NewsgroupFilterAllGroups());
            AddFilter(CAT_ALLBINARY, new NewsgroupFilterAllBinary());
            AddFilter(CAT_ALLTEXT, new NewsgroupFilterText());

            string allbin = res["CAT_ALLBINARY"];
            bool nsfw = AppConfig.Instance.GetFilterErotic();

            // Registered under the empty id and placed between the fixed filters and the presets
            // in the combo.
            AddFilter("", new NewsgroupFilterEmpty(""));

            // Adds one filter per binary preset, labelled with the localized "all binary" text and
            // the preset name. It skips other-language presets, the English binary preset, and the
            // erotic presets when the erotic filter setting is on.
            foreach (PresetGroupCategory c in PresetGroupCategory.AllBinary)
            {
                if (PresetGroupCategory.IsDifferentLanguageCategory(c))
                {
                    continue;
                }
                if (c == PresetGroupCategory.BinaryEnglish)
                {
                    continue;
                }
                if (nsfw && (c == PresetGroupCategory.BinaryEroticImage || c == PresetGroupCategory.BinaryEroticVideo))
                {
                    continue;
                }
                AddFilter(CAT_PRESET + c.ID, new NewsgroupFilterCategory(c, allbin + ": " + c.Name));
            }

            cbFilter.SelectedIndex = 0;

            cbFilter.GetText = GetText;
            cbFilter.GetIcon = GetIcon;
        }

        /// <summary>
        /// Replays the queue in the order the changes were made, so a category is added before
        /// groups are assigned to it or it is renamed. Clearing afterwards stops a second OK from
        /// applying the same changes twice.
        /// </summary>
        void applyCatChanges()
        {
            NewsgroupList ngl = NewsgroupList.Subscribed;
            foreach (CategoryChange ch in categoryChanges)
            {
                ch.Apply(ngl);
            }
            categoryChanges.Clear();
        }

        private void OnLoad(object sender, EventArgs e)
        {
            // Sizes and aligns buttons and labels for the translated texts with a measuring
            // Graphics, which is disposed right after.
            using (Graphics g = CreateGraphics())
            {
                WinUtil.FixOKCancel(this, btnOK, btnClear);
                WinUtil.FixButtons(g, btnCreate, btnDelete, btnDownload);
                WinUtil.FixButtons(g, btnOK, btnClear);
                WinUtil.FixLayout(g, laName, 5, tbName);
                WinUtil.FixLayout(g, laFilter, 3, cbFilter);
                WinUtil.FixLayout(g, btnDelete, 20, btnDownload);
            }
        }

        private void OnClickLabelName(object sender, EventArgs e)
        {
            tbName.Focus();
        }

        private void openHomepage_Click(object sender, EventArgs e)
        {
            Newsgroup group = tableNewsgroups.GetSelectedItem();
            if (group != null)
            {
                AppCommandsWindows.Instance.OpenNewsgroup(group);
            }
        }

        private void _rightClickMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Opening the homepage needs exactly one group, so the item is disabled for zero or
            // several selected rows.
            miGroupHome.Enabled = tableNewsgroups.GetSelectedItems().Count == 1;
        }

        /// <summary>
        /// Only a click in the checkbox column toggles a single group. Clicks in other columns just
        /// move the row selection.
        /// </summary>
        private void OnClickItem(Newsgroup group, int id, string name)
        {
            AppLog.Trace("GroupCategoriesForm", "OnClickItem() "+(group != null ? group.Name : "")+" col:"+name);
            if (name == RCName.SELECT && group != null)
            {
                List<Newsgroup> list = new List<Newsgroup>();
                list.Add(group);
                ChangeSelection(list);
            }
        }

        /// <summary>
        /// A double-click outside the checkbox column toggles every selected row at once.
        /// </summary>
        private void OnDoubleClickItem(Newsgroup group, int id, string name)
        {
            if (name != RCName.SELECT)
            {
                ChangeSelection(tableNewsgroups.GetSelectedItems());
            }
        }

        /// <summary>
        /// Treats the rows as one unit. If all of them are already ticked, all are unticked;
        /// otherwise the missing ones are ticked and the already ticked ones are left alone.
        /// Example: rows a (ticked) and b (unticked) tick only b. A change is queued only when the
        /// Set call reports that membership actually changed.
        /// </summary>
        void ChangeSelection(List<Newsgroup> newsgroups)
        {
            bool allSelected = true;
            foreach (Newsgroup newsgroup in newsgroups)
            {
                if (!categoryGroups.Contains(newsgroup.Name))
                {
                    allSelected = false;
                }
            }
            bool setFlag = !allSelected;
            if (setFlag)
            {
                foreach (Newsgroup newsgroup in newsgroups)
                {
                    if (categoryGroups.Add(newsgroup.Name))
                    {
                        AddGroup(newsgroup.Name);
                    }
                }
            }
            else
            {
                foreach (Newsgroup newsgroup in newsgroups)
                {
                    if (categoryGroups.Remove(newsgroup.Name))
                    {
                        RemoveGroup(newsgroup.Name);
                    }
                }
            }
            tableNewsgroups.Refresh();
        }

        /// <summary>
        /// Zero or one selected category loads that category, or clears the panel. Several selected
        /// clears the panel but keeps Delete enabled so RemoveCategories can remove them all.
        /// </summary>
        private void OnSelectionChanged(List<CategoryWrapper> selectedItems)
        {
            if (enableEvents)
            {
                int len = tableCategories.GetSelectedItems().Count;
                if (len == 0 || len == 1)
                {
                    CategoryWrapper cat = tableCategories.GetSelectedItem();
                    SelectCategory(cat == null ? null : cat.Category);
                }
                else
                {
                    SelectCategory(null);
                    btnDelete.Enabled = true;
                }
            }
        }

        private void OnFilterChanged(object sender, EventArgs e)
        {
            // Going back to the assigned filter drops the search text.
            if (cbFilter.SelectedIndex == 0)
            {
                searchText.Text = "";
            }
            NewsgroupFilter filter = cbFilter.SelectedItem as NewsgroupFilter;
            savePreferredFilter(categorySelected, filter);
            RebuildTable();
        }

        private void OnSearchChanged(object sender, EventArgs e)
        {
            RebuildTable();
        }

        /// <summary>
        /// The table hands over the list it shows. Storing the column and direction makes later
        /// RebuildTable calls keep the user's sort.
        /// </summary>
        private void OnSortChanged(List<Newsgroup> list, string name, bool asc)
        {
            sortColumn = name;
            sortAsc = asc;
            SortTable(list);
        }

        /// <summary>
        /// A category holding exactly one ticked group gets focus in the newsgroup table. Any other
        /// count puts focus on the category list.
        /// </summary>
        private void OnActivate(object sender, EventArgs e)
        {
            if (categoryGroups.Count == 1)
            {
                tableNewsgroups.Focus();
            }
            else
            {
                tableCategories.Focus();
            }
        }

        private void btnDownload_Click(object sender, EventArgs e)
        {
            DownloadGroups frm = new DownloadGroups();
            frm.Location = new Point(Left + 50, Top + 50);
            // Shown modally and offset from this form. The newsgroup table is rebuilt afterwards
            // so newly downloaded groups appear.
            frm.ShowDialog();
            RebuildTable();
        }

        private void OnClickFilter(object sender, EventArgs e)
        {
            ClickAll();
        }

        private void OnClickSearch(object sender, EventArgs e)
        {
            searchText.Focus();
        }

        /// <summary>
        /// The size column takes the whole Newsgroup, so the value selector returns the row
        /// unchanged.
        /// </summary>
        private static Newsgroup GetSize(Newsgroup a)
        {
            return a;
        }

        private static string GetText(object a)
        {
            return a.ToString();
        }

        private static Image GetIcon(object a)
        {
            // The combo only ever holds NewsgroupFilter items, all added through AddFilter, so the
            // cast always applies here.
            return Images.Get(((NewsgroupFilter)a).GetIcon());
        }

    #endregion

        enum ChangeType {
            ADD_CATEGORY,
            REMOVE_CATEGORY,
            RENAME_CATEGORY,
            ADD_GROUP,
            REMOVE_GROUP
        }

        /// <summary>
        /// One queued edit: a change type, the category it targets, and either a group name or a
        /// new category name in value, which is null for category add and remove.
        /// </summary>
        private class CategoryChange {
            #region Variables

            ChangeType type;
            NewsgroupList.Category category;
            string value;

            #endregion

            #region Public functions

            public CategoryChange(ChangeType a, NewsgroupList.Category b, string e)
            {
                type = a;
                category = b;
                value = e;
            }

            public void Apply(NewsgroupList a)
            {
                if (type == ChangeType.ADD_CATEGORY)
                {                
                    a.AddCategory(category);
                } else if (type == ChangeType.REMOVE_CATEGORY)
                {
                    a.RemoveCategory(category);
                } else if (type == ChangeType.RENAME_CATEGORY)
                {
                    a.RenameCategory(category, value);
                } else if (type == ChangeType.ADD_GROUP)
                {
                    a.AddGroupToCategory(category, value);
                } else if (type == ChangeType.REMOVE_GROUP)
                {
                    a.RemoveGroupFromCategory(category, value);
                }
            }

            /// <summary>
            /// Returns whether this change makes the earlier change a obsolete. A remove drops
            /// everything for the category, a rename drops an earlier rename, and adding or
            /// removing a group drops the opposite change for the same group. An add-category
            /// change cancels nothing.
            /// </summary>
            public bool Cancel(CategoryChange a)
            {
                if (type == ChangeType.REMOVE_CATEGORY)
                {
                    return a.category == category;
                } else if (type == ChangeType.RENAME_CATEGORY)
                {
                    return a.category == category && a.type == ChangeType.RENAME_CATEGORY;
                } else if (type == ChangeType.ADD_GROUP)
                {
                    return a.category == category && a.type == ChangeType.REMOVE_GROUP && a.value == value;
                } else if (type == ChangeType.REMOVE_GROUP)
                {
                    return a.category == category && a.type == ChangeType.ADD_GROUP && a.value == value;
                }
                return false;
            }

			#endregion
        }

        /// <summary>
        /// Table row for a category. Rows are equal when they wrap the same Category reference, so
        /// the form can find, replace or remove rows with newly built wrappers.
        /// </summary>
        public class CategoryWrapper {
            #region Variables

            GroupCategoriesForm pf;
            public NewsgroupList.Category Category;

			#endregion

            #region Construct

            public CategoryWrapper(GroupCategoriesForm frm, NewsgroupList.Category cat)
            {
                pf = frm;
                Category = cat;
            }

            #endregion

            #region Public functions

			public override string ToString() {
				// Shows the working name, so a pending rename is what the list displays and sorts
				// on.
				return pf.GetCategoryName(Category);
			}
			
			public override bool Equals(object obj) {
				return ((CategoryWrapper)obj).Category == Category;
			}
			
			public override int GetHashCode() {
				// Hashes the wrapped category, in line with Equals, so equal wrappers also share a
				// hash code.
				return ((object)Category).GetHashCode();
			}
			
			#endregion
        }
    }
}
