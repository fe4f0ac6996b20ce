using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using NntpApp;
using NntpApp.controls;
using NntpApp.nntp;
using NntpApp.nntp.bookmark;
using NntpApp.nntp.server;
using NntpApp.util;

namespace NntpApp.forms {

	public partial class GroupListPanel : System.Windows.Forms.UserControl, NntpApp.bookmark.BookmarkTab
	, MouseXButtonListener, XTabControl.TabSelectedListener {

		#region resources

		private static XResource res = new XResource("GroupListPanel");

		#endregion


		#region attributes

		private Newsgroup selectedNewsgroup = null;
		private Newsgroup lastSelected = null;

		private NewsgroupList.Category selectedCategory = null;

		#endregion


		#region controls

		private NntpApp.controls.TableNewsgroup tableList;
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.ContextMenu categoryMenu;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem localFileMenuRename;
		private System.Windows.Forms.ContextMenu systemCategoryMenu;
		private System.Windows.Forms.MenuItem pwCheckFSK;
		private System.Windows.Forms.MenuItem pwRestore;
		private ZalraDor.forms.ZalraDorInternetPanel fpIntZalraDor;
		private ZalraDor.forms.NewsgroupTabCategories m_groupCategories;
		private NntpApp.forms.SearchBoxControl searchPanel;
		private NntpApp.controls.XToolbar toolbar;
		private System.Windows.Forms.Label lblSubgroup;
		private System.Windows.Forms.MenuItem menuItemAddGroups;
		private NntpApp.controls.SystemCategoriesControl categorySelector;
		private NntpApp.forms.GroupContentSwitchPanel fpTabSwitch;

		#endregion
		
		/** Constructor */
		public GroupListPanel() {

			//
			// The InitializeComponent() call is required for Windows Forms designer support.
			//
			InitializeComponent();

			try {

				InitWebbrowser();
				SetupGroupTable();

				NewsgroupList.Subscribed.Updated += new NewsgroupList.ListUpdateHandler(onSubscribedListChanged);

				setupToolbar();
				updateTableList();

				AppEvents.GroupCategoriesChanged += new GroupCategoriesChangedHandler(onCategoryChange);
				UpdateCategories();

				categorySelector.OnSelectedCategoryChanged += new EventHandler(onCategoryChanged);
				m_groupCategories.OnCategorySelected += new ZalraDor.forms.NewsgroupTabCategories.CategorySelectedDlg(onSelectCategory);

				if (fpIntZalraDor != null) {
					fpIntZalraDor.Top = searchPanel.Top;
					fpIntZalraDor.Height = ClientRectangle.Height - fpIntZalraDor.Top - 10;
				}

				lblSubgroup.Text = "";
				lblSubgroup.Visible = false;
				lblSubgroup.Top = searchPanel.Top;

				fpTabSwitch.Top = lblSubgroup.Bottom + 5;
				fpTabSwitch.Height = ClientRectangle.Height - fpTabSwitch.Top - 10;

				menuItem1.Text = res[40];
				localFileMenuRename.Text = res[41];
				pwCheckFSK.Text = res[42];
				pwRestore.Text = res[43];

				menuItemAddGroups.Text = res[44];

				NntpApp.util.WinUtil.InitColors((Control)this);
			} catch (Exception ex) {
				AppLog.Log("GroupListPanel", ex);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitWebbrowser() {
			fpIntZalraDor = null;

			if (!PlatformSpecific.Instance.SupportWebbrowser) return;
            
			try {
                this.fpIntZalraDor = new ZalraDor.forms.ZalraDorInternetPanel();
                
				this.fpIntZalraDor.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
                this.fpIntZalraDor.BackColor = System.Drawing.SystemColors.Control;
                this.fpIntZalraDor.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
                this.fpIntZalraDor.Location = new System.Drawing.Point(256, 248);
                this.fpIntZalraDor.Name = "fpIntZalraDor";
                this.fpIntZalraDor.Size = new System.Drawing.Size(512, 240);
                this.fpIntZalraDor.TabIndex = 9;
                this.Controls.Add(this.fpIntZalraDor);
			} catch {
				fpIntZalraDor = null;
			}
		}

		private void setupToolbar() {
			if (PlatformSpecific.Instance.SupportWebbrowser) {
				toolbar.AddItem(res.TranslateAppName(res["BtnShowNeXTInternet"], true), Images.HelpEarth, 
					new EventHandler(onClickBtnOpenStartPage));
			}
			
			toolbar.AddItem(res["BtnEditCategories"], Images.ScrollAdd, new EventHandler(onClickBtnEditCategories));

			GraphicsUtil.InitDefaultToolbar(toolbar);
		}

		#region set up groups table

		private void SetupGroupTable() {
			NntpApp.controls.Table<Newsgroup>.Column colIcon = tableList.AddColumn(res[160], "", 20);
			colIcon.AddImage(new NntpApp.controls.Table<Newsgroup>.GetImage(groupIcon), 20);
			colIcon.MaxWidth = 20;
			colIcon.CanSort = false;
			colIcon.CanMove = false;

			NntpApp.controls.Table<Newsgroup>.Column colText = tableList.AddColumn(res[161], res[162], 160);
			colText.CanSort = false;
			colText.CanMove = false;
			
			colText.AddTextStyle(new Table<Newsgroup>.GetTextStyle(groupText));

			tableList.Localize(res);
			tableList.LoadConfig("Groups");
		}

		// different textstyling for specific category

		private XTextStyle groupText(Newsgroup n) {
			XTextStyle t = new XTextStyle();
			t.Shorten = TextShortenAlgorithm.Newsgroup;

			Newsgroup g = (Newsgroup)n;

			if (g is CategoryNewsgroup) {
				t.Text = res[163];
			} else {
				t.Text = n.Name;
			}

			if (lastSelected == g) {
				t.Color = XColor.DarkBlue;
			}
			
			return t;
		}

		private System.Drawing.Image groupIcon(Newsgroup g) {
			
			if (lastSelected == g) {
				return Images.Get(NntpUtil.GetNewsgroupIcon(g) | XImage.IMAGE_OVERLAY_FLAG_OPEN);
			} else {
				return Images.Get(NntpUtil.GetNewsgroupIcon(g));
			}
		}
		
		#endregion

		#region create widgets

		private void InitializeComponent() {
			this.categoryMenu = new System.Windows.Forms.ContextMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.localFileMenuRename = new System.Windows.Forms.MenuItem();
			this.menuItemAddGroups = new System.Windows.Forms.MenuItem();
			this.pwRestore = new System.Windows.Forms.MenuItem();
			this.systemCategoryMenu = new System.Windows.Forms.ContextMenu();
			this.pwCheckFSK = new System.Windows.Forms.MenuItem();
			this.toolbar = new NntpApp.controls.XToolbar();
			this.tableList = new NntpApp.controls.TableNewsgroup();
			this.lblSubgroup = new System.Windows.Forms.Label();
			this.categorySelector = new NntpApp.controls.SystemCategoriesControl();
			this.m_groupCategories = new ZalraDor.forms.NewsgroupTabCategories();
			this.fpTabSwitch = new NntpApp.forms.GroupContentSwitchPanel();
			this.searchPanel = new NntpApp.forms.SearchBoxControl();
			this.SuspendLayout();
			// 
			// categoryMenu
			// 
			this.categoryMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem1,
            this.localFileMenuRename,
            this.menuItemAddGroups,
            this.pwRestore});
			this.categoryMenu.Popup += new System.EventHandler(this.onPopupMenu);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.Text = "RemoveFromChanneling";
			this.menuItem1.Click += new System.EventHandler(this.onClickOpenGroup);
			// 
			// localFileMenuRename
			// 
			this.localFileMenuRename.Index = 1;
			this.localFileMenuRename.Text = "BtnRenameNewsgroup";
			this.localFileMenuRename.Click += new System.EventHandler(this.onClickMenuCopyGroupLink);
			// 
			// menuItemAddGroups
			// 
			this.menuItemAddGroups.Index = 2;
			this.menuItemAddGroups.Text = "BtnAddChannelingGroup";
			this.menuItemAddGroups.Click += new System.EventHandler(this.onClickMenuItemRestore);
			// 
			// pwRestore
			// 
			this.pwRestore.Index = 3;
			this.pwRestore.Text = "ChanneKdGroupRestore";
			this.pwRestore.Click += new System.EventHandler(this.onClickMenuAddLocalFile);
			// 
			// systemCategoryMenu
			// 
			this.systemCategoryMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.pwCheckFSK});
			// 
			// pwCheckFSK
			// 
			this.pwCheckFSK.Index = 0;
			this.pwCheckFSK.Text = "Parent Control FSK";
			this.pwCheckFSK.Click += new System.EventHandler(this.onClickMenuAddLocalFile);
			// 
			// toolbar
			// 
			this.toolbar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.toolbar.BackColor = System.Drawing.SystemColors.Control;
			this.toolbar.BoundsSpacing = 2;
			this.toolbar.Font = new System.Drawing.Font("XFOsaka", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.toolbar.ItemSpacing = 10;
			this.toolbar.Location = new System.Drawing.Point(0, 0);
			this.toolbar.MarginBottom = 5;
			this.toolbar.MarginLeft = 10;
			this.toolbar.MarginRight = 10;
			this.toolbar.MarginTop = 5;
			this.toolbar.Name = "toolbar";
			this.toolbar.Size = new System.Drawing.Size(776, 36);
			this.toolbar.TabIndex = 11;
			// 
			// tableList
			// 
			this.tableList.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)));
			this.tableList.BackColor = System.Drawing.SystemColors.Control;
			this.tableList.CanChangeSelection = true;
			this.tableList.ContextMenu = this.categoryMenu;
			this.tableList.Font = new System.Drawing.Font("XSerif", 8.25F);
			this.tableList.HeaderHeight = 18;
			this.tableList.ItemHeight = 16;
			this.tableList.Location = new System.Drawing.Point(12, 398);
			this.tableList.Name = "tableList";
			this.tableList.ScrollBarAlwaysVisible = false;
			this.tableList.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.tableList.Size = new System.Drawing.Size(240, 106);
			this.tableList.TabIndex = 0;
			this.tableList.SelectionChanged += new NntpApp.controls.Table<NntpApp.nntp.Newsgroup>.SelectionChangedHandler(this.onChangeSelection);
			this.tableList.Search += new NntpApp.controls.Table<NntpApp.nntp.Newsgroup>.SearchHandler(this.onSearch);
			this.tableList.ClickItem += new NntpApp.controls.Table<NntpApp.nntp.Newsgroup>.ClickItemHandler(this.onClickItem);
			// 
			// lblSubgroup
			// 
			this.lblSubgroup.AutoSize = true;
			this.lblSubgroup.Font = new System.Drawing.Font("XSerif", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblSubgroup.Location = new System.Drawing.Point(258, 48);
			this.lblSubgroup.Name = "lblSubgroup";
			this.lblSubgroup.Size = new System.Drawing.Size(35, 16);
			this.lblSubgroup.TabIndex = 12;
			this.lblSubgroup.Text = "label1";
			this.lblSubgroup.UseMnemonic = false;
			// 
			// categorySelector
			// 
			this.categorySelector.BackColor = System.Drawing.SystemColors.ControlLight;
			this.categorySelector.Location = new System.Drawing.Point(12, 91);
			this.categorySelector.Name = "categorySelector";
			this.categorySelector.SelectedCategory = null;
			this.categorySelector.Size = new System.Drawing.Size(238, 196);
			this.categorySelector.TabIndex = 13;
			// 
			// m_groupCategories
			// 
			this.m_groupCategories.BackColor = System.Drawing.SystemColors.Control;
			this.m_groupCategories.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
			this.m_groupCategories.Location = new System.Drawing.Point(12, 293);
			this.m_groupCategories.Name = "m_groupCategories";
			this.m_groupCategories.Size = new System.Drawing.Size(239, 103);
			this.m_groupCategories.TabIndex = 8;
			this.m_groupCategories.Resize += new System.EventHandler(this.onResizeWebbrowser);
			// 
			// fpTabSwitch
			// 
			this.fpTabSwitch.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.fpTabSwitch.BackColor = System.Drawing.SystemColors.Control;
			this.fpTabSwitch.ForeColor = System.Drawing.Color.FromArgb(0, 0, 0);
			this.fpTabSwitch.Location = new System.Drawing.Point(256, 67);
			this.fpTabSwitch.Name = "fpTabSwitch";
			this.fpTabSwitch.Size = new System.Drawing.Size(517, 437);
			this.fpTabSwitch.TabIndex = 2;
			this.fpTabSwitch.Visible = false;
			// 
			// searchPanel
			// 
			this.searchPanel.Location = new System.Drawing.Point(12, 39);
			this.searchPanel.Name = "searchPanel";
			this.searchPanel.Size = new System.Drawing.Size(240, 46);
			this.searchPanel.TabIndex = 10;
			// 
			// GroupListPanel
			// 
			this.Controls.Add(this.categorySelector);
			this.Controls.Add(this.lblSubgroup);
			this.Controls.Add(this.toolbar);
			this.Controls.Add(this.tableList);
			this.Controls.Add(this.m_groupCategories);
			this.Controls.Add(this.fpTabSwitch);
			this.Controls.Add(this.searchPanel);
			this.Name = "GroupListPanel";
			this.Size = new System.Drawing.Size(776, 524);
			this.Load += new System.EventHandler(this.onLoadPanel);
			this.Resize += new System.EventHandler(this.onResizePanel);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion


		private void onChangeSelection(List<Newsgroup> selectedItems) {
			if (selectedItems.Count == 0) {
				selectedNewsgroup = null;
			} else {
				Newsgroup n = (Newsgroup)selectedItems[0];

				// group selection changed?

				if (selectedNewsgroup == null || (selectedNewsgroup != null && !selectedNewsgroup.Equals(n))) {
					selectedNewsgroup = n;
					AppEvents.FireGroupSelected(n);
				}
			}
		}


		#region table update

		private void reloadTable() {
			updateTableList();
		}

		private void updateTableList() {
			AppLog.Trace("updateTableList","begin");

			List<Newsgroup> l;

			if (selectedCategory == null) {
				AppLog.Trace("updateTableList","show topfolders");
				l = NewsgroupList.AllGroups.GetTopNewsgroups(150);
			} else if (selectedCategory is SystemCategory) {
				AppLog.Trace("updateTableList","show categorytree " + selectedCategory.Name);
				l = NewsgroupList.AllGroups.GetNewsgroupsForPresetCategory(((SystemCategory)selectedCategory).PresetCategory);
			} else {
				AppLog.Trace("updateTableList","GetNewsgroupsForCategory " + selectedCategory.ToString());
				l = NewsgroupList.Subscribed.GetNewsgroupsForCategory(selectedCategory);
			}

			AppLog.Trace("updateTableList","update table");

			l.Sort(new Newsgroup.SortSize());

			if (AppConfig.Instance.GetFilterErotic()) {
				l = NntpUtil.RemoveEroticNewsgroups(l);
			}
			
			int selectIndex = -1;

			if (selectedNewsgroup != null) {
				for (int i=0; i<l.Count; i++) {
					Newsgroup n = (Newsgroup)l[i];
					if (n.Name == selectedNewsgroup.Name) selectIndex = i;
				}
			}

			tableList.Items = l;
			if (selectIndex >= 0) tableList.SetSelectedIndex(selectIndex);
			else tableList.SetNoSelection();
			tableList.ScrollTo(0);
			tableList.Refresh();

			AppLog.Trace("updateTableList","end");

			if (selectIndex==-1)
				selectedNewsgroup = null;
		}

		#endregion

		
		#region button and command implementation

		private void onPopupMenu(object sender, EventArgs ea) {
			// modify command view

			List<Newsgroup> list = getTableSelectedList();

			bool catSelected = (selectedNewsgroup is CategoryNewsgroup && list.Count == 1);
			bool normSelected = (!catSelected && selectedNewsgroup != null && list.Count == 1);

			localFileMenuRename.Visible = normSelected;
			menuItem1.Visible = normSelected ? true : catSelected;
			menuItemAddGroups.Visible = (normSelected || list.Count >= 2)
				&& selectedCategory != null && !(selectedCategory is SystemCategory);

			menuItemAddGroups.Text
				= (list.Count == 1)
				? res[50]
				: res[49];
			
		}

		private void onClickMenuRemoveGroup(object sender, EventArgs ea) {
			removeCategorySelection();
		}

		private void removeCategorySelection() {

			foreach (Newsgroup n in getTableSelectedList()) {
				if (!(n is CategoryNewsgroup)) {
					NewsgroupList.Subscribed.Remove(n);
				}
			}
			
		}

		#endregion


		#region table and category handling

		private List<Newsgroup> getTableSelectedList() {
			return tableList.GetSelectedItems();
		}

		private void showGroupInfo(Newsgroup n) {
			
			if (fpIntZalraDor != null) fpIntZalraDor.Visible = false;
			lblSubgroup.Text = (n == null) ? "" : n.Name;
			lblSubgroup.Visible = true;

			lastSelected = n;
			// Mono lays out no hidden control and takes its anchors anew from its bounds each time
			// this panel is shown: the view, hidden while the page was sized, gets the page's size here
			fpTabSwitch.Width = ClientRectangle.Width - fpTabSwitch.Left - 3;
			fpTabSwitch.Height = ClientRectangle.Height - fpTabSwitch.Top - 10;
			fpTabSwitch.Visible = true;

			fpTabSwitch.Open(n);
		}

		private void onClickMenuEditGroups(object sender, EventArgs ea) {
			removeCategorySelection();
		}

		#endregion


		private Newsgroup getTableSelection() {
			return tableList.GetSelectedItem();
		}

		private void onClickOpenGroup(object sender, EventArgs ea) {
			Newsgroup n = getTableSelection();
			if (n!=null) {
				AppCommandsWindows.Instance.OpenNewsgroup(n);
			}
		}

		#region 'add group' dialog

		private void onClickMenuAddGroup(object sender, EventArgs ea) {
			Newsgroup n = getTableSelection();
			if (n != null) {
				showGroupInfo(n);
			}
		}


		#endregion


		#region web browser

		public ZalraDor.forms.ZalraDorInternetPanel OpenStartpage() {
			fpTabSwitch.Visible = false;
			lblSubgroup.Visible = false;

			if (fpIntZalraDor != null) {
				fpIntZalraDor.Visible = true;
			}

			return fpIntZalraDor;
		}

		private void onClickBtnOpenStartPage(object sender, EventArgs e) {
			OpenStartpage();
		}

		public void TabSelected() {
			if (fpTabSwitch.Visible) {
				fpTabSwitch.TabSelected();
			}
		}

		#region command implementation

		private void onClickMenuCopyGroupLink(object sender, EventArgs ea) {
			Newsgroup n = getTableSelection();

			if (n!=null) {
				ZalraDor.nntp.AppCommandsWindowsZalraDor.Instance.CopyClipboardGroupLink(n.Name);
			}
		}
		#endregion

		#endregion


		#region bookmark interface

		public Bookmark GetBookmark() {
			Bookmark b = null;
			if (fpTabSwitch.Visible) {
				b = fpTabSwitch.GetBookmark();
			}

			if (b == null) {
				if (selectedNewsgroup != null && !(selectedNewsgroup is CategoryNewsgroup)) {
					b = new Bookmark();
					b.Name = selectedNewsgroup.Name;
					b.Link = NntpApp.nntp.ZalraDorLink.NewNewsgroupLink(selectedNewsgroup.Name).ToString();
					b.TargetType = BookmarkType.Newsgroup;
					b.Newsgroup = selectedNewsgroup;
				}
			}

			return b;
		}
		#endregion

		
		#region event handling

		private void onClickMenuAddLocalFile(object sender, EventArgs a) {
			ZalraDor.nntp.AppCommandsWindowsZalraDor.Instance.ManageGroupCategories(selectedCategory);
		}

		private void onResizeWebbrowser(object sender, EventArgs e) {
		}

		#endregion


		#region category changed

		private void onSelectCategory(NewsgroupList.Category c) {
			selectCustomCategory(c);
		}

		private void selectCustomCategory(NewsgroupList.Category c) {
			categorySelector.SelectedCategory = null;
			exit_onSelectCategory(c);
		}

		private void onCategoryChanged(object sender, EventArgs ea) {
			onSelectNewsgroupsCategory(categorySelector.SelectedCategory); 
		}

		private void onSelectNewsgroupsCategory(NewsgroupList.Category c) {
			m_groupCategories.SetNoSelection();

			SystemCategory sc = c as SystemCategory;
			if (sc != null && sc.IsErotic && !ZalraDor.forms.FSKInfoForm.DoShow()) return;

			exit_onSelectCategory(c);
		}

		/* first selection: auto enter category items or content */
		private void exit_onSelectCategory(NewsgroupList.Category c) {
			selectedCategory = c;
			selectedNewsgroup = null;
			updateTableList();
			tableList.Focus();

			if (c != null) {
				AutoZapMode m = exit_shouldAutoZap(c);

				if (m == AutoZapMode.SHOW_FIRST_GROUP || m == AutoZapMode.SHOW_FIRST_SUBCATEGORY) {
					fpTabSwitch.Visible = false;
					lblSubgroup.Visible = false;

				} else {
					String autocheckInvisible = AppConfig.Instance.GetString(c.Name + "_autocheckinvisible", "");
				
					if (autocheckInvisible == "NO" && m == AutoZapMode.OPEN_GROUP_WITH_SUBGROUPS) {
						AppConfig.Instance.Set(c.Name + "_autocheckinvisible", "YES");
					}

					showGroupInfo(new CategoryNewsgroup(c));
				}
			}
		}

		private AutoZapMode exit_shouldAutoZap(NewsgroupList.Category c) {
			if (c is SystemCategory) return AutoZapMode.OPEN_SYSTEM_CATEGORY;
			if (c.Newsgroups.Count < 2) return AutoZapMode.SHOW_FIRST_GROUP;

			int realCount = 0, groupCount = 0, dirCount = 0;
			foreach (Newsgroup boundGroup in NewsgroupList.Subscribed.GetNewsgroupsForCategory(c)) {

				Newsgroup realGroup = NewsgroupList.AllGroups.Find(boundGroup.Name);
				Newsgroup n = (realGroup == null) ? boundGroup : realGroup;

				if (n.NewsgroupType == "directory") {
					dirCount++;
				} else if (NntpApp.util.StringUtil.IsEmpty(n.NewsgroupType) || n.NewsgroupType == "group") {
					realCount++;
				} else {
					groupCount++;
				}
			}

			if (groupCount + dirCount > (int)(c.Newsgroups.Count * 0.5)) {
				if (dirCount < groupCount) return AutoZapMode.OPEN_GROUP;
				if (c.Name.ToLower().IndexOf("binaries") != -1) return AutoZapMode.OPEN_GROUP;
				return AutoZapMode.OPEN_GROUP_WITH_SUBGROUPS;
			} else {
				return AutoZapMode.SHOW_FIRST_SUBCATEGORY;
			}
		}

		#endregion

		
		#region search handling

		private bool onSearch(Newsgroup n, string s) {
			return n.Name.Contains(s);
		}

		#endregion


		#region resizing categories

		private void UpdateCategories() {
#if WXWIDGETS
			categorySelector.CustomizedLayout();
#endif

			bool categoriesEnabled
				= NewsgroupList.Subscribed.CategoriesFiltered.Count > 0;
			if (categoriesEnabled) {
				m_groupCategories.Visible = true;
			} else {
				m_groupCategories.Visible = false;
			}

#if WXWIDGETS
			if (m_groupCategories.CanWxWidgetsControlBeUsed) {
				m_groupCategories.WxParent.Parent.Sizer.Layout();
			}
#endif
		}

		#endregion


		private void onClickItem(Newsgroup n, int x, string s) { 
			showGroupInfo(n);
		}

		
		#region mouse "go back" button


		public void OnMouseXButton(bool isX1, bool isX2) {
			if (fpIntZalraDor != null && fpIntZalraDor.Visible) {
				if (ZalraDor.forms.ZalraDorForm.Instance != null && ZalraDor.forms.ZalraDorForm.Instance.ContainsFocus) {
					if (isX1) {
						fpIntZalraDor.CmdBack(this, null);
					} else if (isX2) {
						fpIntZalraDor.CmdForward(this, null);
					}
				}
			}
		}

		#endregion


		#region button side

		private void onClickBtnEditCategories(object sender, EventArgs e) {
			ZalraDor.nntp.AppCommandsWindowsZalraDor.Instance.ManageGroupCategories(selectedCategory);
		}
		#endregion


		#region other events

		private void onLoadPanel(object sender, EventArgs e) {
			if (fpIntZalraDor != null) {
				fpIntZalraDor.Focus();
			}
		}

		#endregion


		private void onResizePanel(object sender, EventArgs e) {
			UpdateCategories();
		}

		/* category events */

		private void onClickMenuItemRestore(object sender, EventArgs e) {
			foreach (Newsgroup n in getTableSelectedList()) {
				NewsgroupList.Subscribed.Remove(n);
			}
		}

		private void onSubscribedListChanged() {
			AppLog.Trace("GroupListPanel","subscribedchanged");
			AppLog.Trace("GroupListPanel","subscribedchanged" + Environment.StackTrace);

			ThreadUtilWindows.RunInMainThreadNoWait(this, new System.Threading.ThreadStart(onSubscribedListChangedImpl));
		}

		private void onCategoryChange() {
			AppLog.Trace("GroupListPanel","categorychange");

			ThreadUtilWindows.RunInMainThreadNoWait(this, new System.Threading.ThreadStart(onCategoryChangedImpl));
		}


		private void onSubscribedListChangedImpl() {
			updateTableList();
		}

		private void onCategoryChangedImpl() {
			reloadTable();
			UpdateCategories();
		}
	}
}
