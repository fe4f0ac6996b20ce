/*
 * Shows uploads in a sortable table, filtered by state and by search text, and offers a context
 * menu of actions on the selected rows. Reload fetches every upload through
 * UploadUtil.QueryUploads and keeps the unfiltered result in the uploads field. On the main
 * thread, UpdateTable then copies that list, sorts it and filters it before handing it to the
 * table. Menu actions call UploadUtil asynchronously; their callbacks marshal back to the main
 * thread and either patch the Upload objects in place or swap in a new uploads list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.controls;
using NntpApp.nntp;
using NntpApp.nntp.upload;
using NntpApp.util;
using ZalraDor.nntp;
using NntpApp.controls.tablelayer;

namespace ZalraDor.upload {
	public partial class UploadAdminPanel : UserControl {
		public static readonly XResource resources = new XResource("ZalraDor.upload.UploadAdminPanel");
		const int LIMIT_SHOW = int.MaxValue;

		IContainer components;

		/// <summary>
		/// Makes Reload ignore new requests while a query is pending; it is cleared on the main
		/// thread once results arrive.
		/// </summary>
		volatile bool isReloading;
		/// <summary>
		/// Holds the full, unfiltered query result. The code replaces this list whole (in Reload
		/// and after deletes) instead of editing it, and UpdateTable works on a copy.
		/// </summary>
		List<Upload> uploads;
		/// <summary>
		/// Starts as "uploadID" ascending. OnSortChanged updates this pair so that UpdateTable
		/// keeps the user's chosen order after a reload or a filter change.
		/// </summary>
		string sortBy;
		bool sortAsc;
		Timer<Upload> timer;
		TableUpload table;
		ContextMenuStrip menu;
		ToolStripMenuItem autoUploadToolStripMenuItem;
		ToolStripMenuItem setOptionsToolStripMenuItem;
		ToolStripMenuItem queryApiToolStripMenuItem;
		ToolStripSeparator toolStripSeparator16;
		ToolStripMenuItem showLogToolStripMenuItem;
		ToolStripMenuItem deleteToolStripMenuItem1;
		ToolStripMenuItem editSettingsToolStripMenuItem;
		ComboBox comboBoxStatus;
		SearchTextControl searchTextBox;
		Label labelSearch;
		Label labelStatus;
		ToolStripMenuItem retryToolStripMenuItem;
		ToolStripSeparator toolStripSeparator17;

		public static string Title {
			get {
				return resources["Title"];
			}
		}

		public UploadAdminPanel() {
			isReloading = false;
			uploads = new List<Upload>();
			sortBy = "uploadID";
			sortAsc = true;
			components = null;
			InitializeComponent();

			AddTableColumns();

			WinUtil.InitColors(this);

			InitStateMenu();
			InitOtherControls();
		}

		/// <summary>
		/// Adds a submenu that sets the selected uploads to one of the states.
		/// </summary>
		void InitStateMenu() {
			// Copying the loop variable gives each delegate its own state value; older C#
			// compilers share one foreach variable across iterations. Each entry calls ChangeState
			// with an empty parameter. Index 1 places the submenu right after Retry, which is item
			// 0 in InitializeComponent.
			ToolStripMenuItem stateMenu = new ToolStripMenuItem(resources["SetState"]);
			foreach (String st in new String[]{ Upload.STATE_WAITING, Upload.STATE_UPLOADING,
				Upload.STATE_RETRY_ERROR, Upload.STATE_ERROR, Upload.STATE_DELETED,
				Upload.STATE_CANCELED, Upload.STATE_DONE }) {
				String state = st;
				stateMenu.DropDownItems.Add(state, null, delegate { ChangeState(state, ""); });
			}
			menu.Items.Insert(1, stateMenu);
		}

		void InitOtherControls() {
			// The leading null becomes the "all states" entry, which UpdateTable treats as no
			// state filter. Selecting index 0 raises SelectedIndexChanged, which is already wired,
			// so UpdateTable runs once on the still empty list.
			foreach (String st in new String[]{ null,
				Upload.STATE_WAITING, Upload.STATE_UPLOADING,
				Upload.STATE_RETRY_ERROR, Upload.STATE_ERROR,
				Upload.STATE_DELETED, Upload.STATE_CANCELED,
				Upload.STATE_DONE
			}) {
				comboBoxStatus.Items.Add(new StatusFilter(st));
			}
			comboBoxStatus.SelectedIndex = 0;

			labelSearch.Text = resources["textBox_Search_label"];
			labelStatus.Text = resources["comboBox_Status_label"];

			table.RedirectInputToTextbox = TextControlAdapter.New(searchTextBox);
		}

		void AddTableColumns() {
			UploadTableUtil.AddColumnIcon(table);
			table.AddDateColumn(UploadProp.CREATED, resources["Dateiname.Text"], delegate(Upload upload) { return NntpUtil.FormatDate(upload.Created); }, 80);
			table.AddColumn(UploadProp.AUTHOR, resources["User.Text"], 100).AddText(delegate(Upload upload) { return upload.Author; });
			table.AddNewsgroupColumn(UploadProp.NEWSGROUP, resources["Newsgroup.Text"], delegate(Upload upload) { return NntpUtil.FormatNewsgroup(upload.Newsgroup); }, 100);
			table.AddColumn(UploadProp.CATEGORY, resources["Categroy.Text"], 100).AddText(delegate(Upload upload) { return upload.Category; });
			UploadTableUtil.AddColumnInfo(table);
			UploadTableUtil.AddColumnTitle(table, 400);
			table.AddColumn(UploadProp.STATE, resources["Status.Text"], 200).AddText(delegate(Upload upload) { return upload.StateLocalized; });
			table.AddColumn(UploadTableUtil.COLUMN_links, resources["Links.Header"], 300).AddText(delegate(Upload upload) { return formatLinks(upload); });

			table.AddLayerElement(new UploadLayerElement());
			// Applies the starting sortBy/sortAsc so the header matches the order that UpdateTable
			// uses.
			table.SetSort(sortBy, sortAsc);
		}

		/// <summary>
		/// Joins all links with ";": for example, {"a","b"} gives "a;b", and a null or empty array
		/// gives "".
		/// </summary>
		string formatLinks(Upload upload) {
			if (upload.Links==null || upload.Links.Length==0)
				return "";
			return ListUtil.Join(upload.Links, ";");
		}

		/// <summary>
		/// A call made while a query is pending is dropped, not queued. The callback stores the
		/// result before checking IsDisposed, but only touches the controls through the main
		/// thread.
		/// </summary>
		public void Reload() {
			if (!isReloading) {
				isReloading = true;
				WinUtil.SetBusy(this, true);
				UploadUtil.QueryUploads("Test Uploads", 0, 0, LIMIT_SHOW, true, delegate(List<Upload> uploads, bool busy, int runningUploadId) {
					this.uploads = uploads;
					if (!IsDisposed)
						ThreadUtilWindows.RunInMainThreadNoWait(this, delegate {
							WinUtil.SetBusy(this, false);
							isReloading = false;
							UpdateTable();
						});
				});
			}
		}

		/// <summary>
		/// Works on a copy so that sorting and filtering never reorder the shared list. Sorting
		/// happens first, so both filters keep that order.
		/// </summary>
		void UpdateTable() {
			AppLog.Trace("ZalraDor", "Total ["+uploads.Count+"]");
			List<Upload> xuploads = new List<Upload>(this.uploads);

			Sort(xuploads);

			String search = searchTextBox.Text;
			if (StringUtil.IsNotEmpty(search)) {
				StringSearch ss = StringSearch.Parse(search);
				if (ss!=null) {
					List<Upload> filtered = new List<Upload>();
					foreach (Upload upload in xuploads) {
						// Search text is matched against title, newsgroup, author and the first
						// link, joined with spaces. If Parse returns null, the list stays
						// unfiltered.
						if (ss.Search(upload.Title+" "+upload.Newsgroup+" "+upload.Author+" "+((upload.Links==null||upload.Links.Length<1)?"":upload.Links[0]))) {
							filtered.Add(upload);
						}
					}
					xuploads = filtered;
				}
			}

			StatusFilter statusSelect = comboBoxStatus.SelectedItem as StatusFilter;
			if (statusSelect!=null && statusSelect.state!=null) {
				List<Upload> filtered = new List<Upload>();
				foreach (Upload upload in xuploads) {
					// C# string == compares values. For example, choosing the done entry keeps
					// only uploads whose State equals Upload.STATE_DONE.
					if (upload.State==statusSelect.state) {
						filtered.Add(upload);
					}
				}
				xuploads = filtered;
			}
			table.ReplaceItems(xuploads);
		}

		void OnLoad(Object sender, EventArgs e) {
			if (!DesignMode)
				Reload();

			timer = new Timer<Upload>(this, table);
		}

		void OnMenuRetry(Object sender, EventArgs e) {
			ChangeState(Upload.STATE_WAITING, "");
		}

		/// <summary>
		/// Works on the current selection. For each upload that succeeds, the callback waits for
		/// the main thread and writes the new state and parameter into the local object, then
		/// refreshes the table without querying again.
		/// </summary>
		void ChangeState(String newState, String newStateParam) {
			UploadUtil.ChangeUploadState(table.GetSelectedItems(), newState, newStateParam, 
				delegate(Upload upload, bool success) {
					ThreadUtilWindows.RunInMainThreadWait(this, delegate {
						if (success && !this.IsDisposed) {
							upload.State = newState;
							upload.StateParam = newStateParam;
							this.table.Refresh();
						}
					});
				});
		}

		/// <summary>
		/// With nothing selected, only "New Upload" shows. If any selected upload is RSS, Retry,
		/// Query API and their separator are hidden. For example, two rows with one RSS still show
		/// Edit, Delete, Auto Upload and Show Log.
		/// </summary>
		void menu_Opening(Object sender, CancelEventArgs e) {
			List<Upload> uploadss = GetSelectedUploads();
			Int32 count = uploadss.Count;
			bool hasRSS = false;
			foreach (Upload upload in uploadss) {
				if (upload.IsRSS)
					hasRSS = true;
			}
			retryToolStripMenuItem.Visible = count >= 1 && !hasRSS;
			queryApiToolStripMenuItem.Visible = count >= 1 && !hasRSS;
			toolStripSeparator16.Visible = count >= 1 && !hasRSS;

			editSettingsToolStripMenuItem.Visible = count >= 1;
			deleteToolStripMenuItem1.Visible = count >= 1;
			autoUploadToolStripMenuItem.Visible = count >= 1;
			showLogToolStripMenuItem.Visible = count >= 1;

			toolStripSeparator17.Visible = count >= 1;

			setOptionsToolStripMenuItem.Visible = true;
		}

		void OnMenuDelete(Object sender, EventArgs e) {
			UploadUtil.DeleteUploads(GetSelectedUploads(), UploadDeletedDelegate);
		}

		List<Upload> GetSelectedUploads() {
			return table.GetSelectedItems();
		}

		/// <summary>
		/// Handles double-clicks: any column except the info column opens the upload's link.
		/// </summary>
		void OnClickItem(Upload upload, int button, string column) {
			if (column!=UploadTableUtil.COLUMN_info)
				UploadUtilWindows.OpenUploadLink(upload);
		}

		private void Sort(List<Upload> list) {
			Upload.Sort(list, sortBy, sortAsc);
		}

		/// <summary>
		/// The table passes its own item list; it is sorted in place, and the column and direction
		/// are kept for later calls to UpdateTable.
		/// </summary>
		void OnSortChanged(List<Upload> items, String column, bool sortAsc) {
			this.sortBy = column;
			this.sortAsc = sortAsc;
			Sort(items);
		}

		void OnMenuInfo(Object sender, EventArgs e) {
			List<Upload> selected = GetSelectedUploads();
			// Does nothing unless exactly one row is selected, even though the menu item shows for
			// any selection.
			if (selected.Count==1) {
				UploadUtilWindows.ShowLog(selected[0]);
			}
		}

		private void txt_KeyDown(object sender, KeyEventArgs e) {
			if (e.KeyCode==Keys.F5) {
				Reload();
			}
		}

		void OnMenuAutoUpload(Object sender, EventArgs e) {
			// Refreshes the table after each callback, whether or not wasError is set.
			UploadUtil.ToggleAutoUpload(GetSelectedUploads(), delegate(Upload retry, bool wasError) {
				ThreadUtilWindows.RunInMainThreadNoWait(this, delegate {
					table.Refresh();
				});
			});
		}

		void OnMenuEdit(Object sender, EventArgs e) {
			List<Upload> selected = GetSelectedUploads();
			if (selected.Count==1) {
				AppCommandsWindowsZalraDor.Instance.OpenEditUpload(selected[0]);
			}
		}

		void OnSizeChanged(Object sender, LayoutEventArgs e) {
			// The first layout runs in InitializeComponent, before the tab holds the panel; a
			// window made there (by CreateGraphics) stays apart from the tab under Mono, unseen.
			if (!IsHandleCreated)
				return;
			using (Graphics g = CreateGraphics()) {
				WinUtil.FixLayout(g,
					labelStatus, 4, comboBoxStatus, 16, labelSearch, 4, searchTextBox
				);
			}
		}

		void StatusFilter_SelectedIndexChanged(Object sender, EventArgs e) {
			UpdateTable();
		}

		void OnMenuItemNew(Object sender, EventArgs e) {
			if (UploadUtilWindows.ShowNewUploadForm(true))
				Reload();
		}

		/// <summary>
		/// Used as a combo box entry. ComboBox displays ToString, so name is the shown text; a null
		/// state means all states.
		/// </summary>
		class StatusFilter {
			public String state;
			public String name;
			public StatusFilter(String state) {
				this.state = state;
				this.name = state==null ? resources["StatusFilter_All"] : Upload.GetLocalizedState(state, null);
			}

			public override String ToString() {
				return name;
			}
		}

		private void SearchChanged(Object sender, EventArgs e) {
			UpdateTable();
		}

		/// <summary>
		/// Builds a new list without the deleted upload instead of changing the shared one in
		/// place. It saves the selection before removing the row and restores it afterwards, so the
		/// other selected rows stay selected.
		/// </summary>
		void UploadDeletedDelegate(Upload upload, bool success) {
			if (success && !IsDisposed) {
				ThreadUtilWindows.RunInMainThreadWait(this, delegate {
					List<Upload> list = new List<Upload>(uploads);
					list.Remove(upload);
					uploads = list;

					List<Upload> selected = table.GetSelectedItems();
					table.Items.Remove(upload);
					table.SetSelection(selected);
					table.Refresh();
				});
			}
		}

		/// <summary>
		/// The context menu was created with components as its container, so disposing components
		/// also disposes the menu.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null))
				components.Dispose();
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Wires every event handler; the Layout handler already fires here, which is why
		/// OnSizeChanged checks IsHandleCreated.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.menu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.retryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.queryApiToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator16 = new System.Windows.Forms.ToolStripSeparator();
			this.editSettingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.deleteToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
			this.autoUploadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.showLogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator17 = new System.Windows.Forms.ToolStripSeparator();
			this.setOptionsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.table = new NntpApp.controls.TableUpload();
			this.comboBoxStatus = new System.Windows.Forms.ComboBox();
			this.searchTextBox = new NntpApp.controls.SearchTextControl();
			this.labelSearch = new System.Windows.Forms.Label();
			this.labelStatus = new System.Windows.Forms.Label();
			this.menu.SuspendLayout();
			this.SuspendLayout();
			//
			// menu
			//
			this.menu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.retryToolStripMenuItem,
            this.queryApiToolStripMenuItem,
            this.toolStripSeparator16,
            this.editSettingsToolStripMenuItem,
            this.deleteToolStripMenuItem1,
            this.autoUploadToolStripMenuItem,
            this.showLogToolStripMenuItem,
            this.toolStripSeparator17,
            this.setOptionsToolStripMenuItem});
			this.menu.Name = "exportMenu";
			this.menu.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			this.menu.ShowImageMargin = false;
			this.menu.Size = new System.Drawing.Size(128, 192);
			this.menu.Opening += new System.ComponentModel.CancelEventHandler(this.menu_Opening);
			//
			// retryToolStripMenuItem
			//
			this.retryToolStripMenuItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.retryToolStripMenuItem.Name = "retryToolStripMenuItem";
			this.retryToolStripMenuItem.Size = new System.Drawing.Size(127, 22);
			this.retryToolStripMenuItem.Text = "Retry";
			this.retryToolStripMenuItem.Click += new System.EventHandler(this.OnMenuRetry);
			//
			// queryApiToolStripMenuItem
			//
			this.queryApiToolStripMenuItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.queryApiToolStripMenuItem.Name = "queryApiToolStripMenuItem";
			this.queryApiToolStripMenuItem.Size = new System.Drawing.Size(127, 22);
			this.queryApiToolStripMenuItem.Text = "Query API";
			//
			// toolStripSeparator16
			//
			this.toolStripSeparator16.Name = "toolStripSeparator16";
			this.toolStripSeparator16.Size = new System.Drawing.Size(124, 6);
			//
			// editSettingsToolStripMenuItem
			//
			this.editSettingsToolStripMenuItem.Name = "editSettingsToolStripMenuItem";
			this.editSettingsToolStripMenuItem.Size = new System.Drawing.Size(127, 22);
			this.editSettingsToolStripMenuItem.Text = "Edit Settings";
			this.editSettingsToolStripMenuItem.Click += new System.EventHandler(this.OnMenuEdit);
			//
			// deleteToolStripMenuItem1
			//
			this.deleteToolStripMenuItem1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			this.deleteToolStripMenuItem1.Name = "deleteToolStripMenuItem1";
			this.deleteToolStripMenuItem1.Size = new System.Drawing.Size(127, 22);
			this.deleteToolStripMenuItem1.Text = "Delete";
			this.deleteToolStripMenuItem1.Click += new System.EventHandler(this.OnMenuDelete);
			//
			// autoUploadToolStripMenuItem
			//
			this.autoUploadToolStripMenuItem.Name = "autoUploadToolStripMenuItem";
			this.autoUploadToolStripMenuItem.Size = new System.Drawing.Size(127, 22);
			this.autoUploadToolStripMenuItem.Text = "Auto Upload";
			this.autoUploadToolStripMenuItem.Click += new System.EventHandler(this.OnMenuAutoUpload);
			//
			// showLogToolStripMenuItem
			//
			this.showLogToolStripMenuItem.Name = "showLogToolStripMenuItem";
			this.showLogToolStripMenuItem.Size = new System.Drawing.Size(127, 22);
			this.showLogToolStripMenuItem.Text = "Show Log";
			this.showLogToolStripMenuItem.Click += new System.EventHandler(this.OnMenuInfo);
			//
			// toolStripSeparator17
			//
			this.toolStripSeparator17.Name = "toolStripSeparator17";
			this.toolStripSeparator17.Size = new System.Drawing.Size(124, 6);
			//
			// setOptionsToolStripMenuItem
			//
			this.setOptionsToolStripMenuItem.Name = "setOptionsToolStripMenuItem";
			this.setOptionsToolStripMenuItem.Size = new System.Drawing.Size(127, 22);
			this.setOptionsToolStripMenuItem.Text = "New Upload";
			this.setOptionsToolStripMenuItem.Click += new System.EventHandler(this.OnMenuItemNew);
			//
			// table
			//
			this.table.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.table.BackColor = System.Drawing.SystemColors.Control;
			this.table.CanChangeSelection = true;
			this.table.ContextMenuStrip = this.menu;
			this.table.Font = new System.Drawing.Font("Tahoma", 8.25F);
			this.table.HeaderHeight = 18;
			this.table.ItemHeight = 16;
			this.table.Location = new System.Drawing.Point(8, 28);
			this.table.Name = "table";
			this.table.ScrollBarAlwaysVisible = false;
			this.table.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.table.Size = new System.Drawing.Size(601, 316);
			this.table.TabIndex = 1;
			this.table.Sort += new NntpApp.controls.Table<NntpApp.nntp.upload.Upload>.SortEventHandler(this.OnSortChanged);
			this.table.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txt_KeyDown);
			this.table.DoubleClickItem += new NntpApp.controls.Table<NntpApp.nntp.upload.Upload>.ClickItemHandler(this.OnClickItem);
			//
			// comboBoxStatus
			//
			this.comboBoxStatus.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxStatus.FormattingEnabled = true;
			this.comboBoxStatus.Location = new System.Drawing.Point(42, 1);
			this.comboBoxStatus.MaxDropDownItems = 15;
			this.comboBoxStatus.Name = "comboBoxStatus";
			this.comboBoxStatus.Size = new System.Drawing.Size(175, 21);
			this.comboBoxStatus.TabIndex = 2;
			this.comboBoxStatus.SelectedIndexChanged += new System.EventHandler(this.StatusFilter_SelectedIndexChanged);
			//
			// searchTextBox
			//
			this.searchTextBox.Location = new System.Drawing.Point(285, 1);
			this.searchTextBox.Name = "searchTextBox";
			this.searchTextBox.SelectionStart = 0;
			this.searchTextBox.Size = new System.Drawing.Size(145, 21);
			this.searchTextBox.TabIndex = 3;
			this.searchTextBox.SearchTextChanged += new System.EventHandler(this.SearchChanged);
			//
			// textBoxSearch
			//
			this.labelSearch.AutoSize = true;
			this.labelSearch.Location = new System.Drawing.Point(235, 5);
			this.labelSearch.Name = "textBoxSearch";
			this.labelSearch.Size = new System.Drawing.Size(44, 13);
			this.labelSearch.TabIndex = 4;
			this.labelSearch.Text = "&Search:";
			//
			// labelStatus
			//
			this.labelStatus.AutoSize = true;
			this.labelStatus.Location = new System.Drawing.Point(5, 5);
			this.labelStatus.Name = "label1";
			this.labelStatus.Size = new System.Drawing.Size(32, 13);
			this.labelStatus.TabIndex = 5;
			this.labelStatus.Text = "Status";
			//
			// UploadAdminPanel
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.table);
			this.Controls.Add(this.labelSearch);
			this.Controls.Add(this.labelStatus);
			this.Controls.Add(this.searchTextBox);
			this.Controls.Add(this.comboBoxStatus);
			this.Name = "UploadAdminPanel";
			this.Size = new System.Drawing.Size(612, 357);
			this.Load += new System.EventHandler(this.OnLoad);
			this.Layout += new System.Windows.Forms.LayoutEventHandler(this.OnSizeChanged);
			this.menu.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
