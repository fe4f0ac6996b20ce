/*
 * Shows uploads filtered by a category. A left-hand filter list picks the category, and the outer
 * panel stores it, sets its heading label and passes it to an inner tabbed panel holding a search
 * list and an upload list. Only the list on the selected tab is loaded. A category click clears
 * both lists first, while F5, switching tabs and the inner panel's Load event reload the
 * remembered category without clearing. Choosing "All" gives a null category, and bookmark
 * requests go down to the list on the visible tab.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using NntpApp.controls;
using NntpApp.nntp.server;
using NntpApp.nntp.bookmark;
using NntpApp.nntp.upload;
using NntpApp.util;
using ZalraDor.upload;
using NntpApp.bookmark;

namespace NntpApp.nntp.upload
{
	public class BrowseUploadsPanel : UserControl, BookmarkTab
	{
		private static readonly XResource s_Text = new XResource("App.nntp.upload.BrowseUploadsPanel");

		/// <summary>
		/// Time of the last accepted filter click. MinValue means there has been no click yet, so
		/// the first click is never suppressed.
		/// </summary>
		private DateTime m_LastTime = DateTime.MinValue;
		/// <summary>
		/// Null stands for the "All" entry as well as for the state before any choice.
		/// </summary>
		PresetGroupCategory m_SelectedCategory = null;

		public BrowseUploadsPanel()
		{
			this.InitializeComponent();
			this.InitTableFilter();
			WinUtil.InitColors(this);
			m_Label1.Text = UploadTab.Title;
			m_Label1.Visible = true;
        }

		public static string Title { get { return UploadTab.Title; } }


		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		private void InitTableFilter()
		{
			// ShowAll goes first so that index 0, selected just below, is the unfiltered view.
			m_TableFilter.Items.Add(new ShowAll());
			m_TableFilter.Items.AddRange(PresetGroupCategory.GetCategoryFilterListUpload());
			m_TableFilter.SetSelectedIndex(0);

			// One fixed column holding a 20 px icon followed by the filter's text.
			TableNewsgroupFilter.Column col = m_TableFilter.AddColumn("", s_Text["column2title"], 100);
			col.CanMove = false;
			col.CanResize = false;
			col.CanSort = false;
			col.AddImage(delegate(NewsgroupFilter item) { return Images.Get(item.GetIcon()); }, 20);
			col.AddText(delegate(NewsgroupFilter item) { return item.ToString(); });
		}

		//
		// TableFilter
		// 
		private void TableFilter_ItemClicked(NewsgroupFilter sender, int index, string text)
		{
			// Any filter that is not a NewsgroupFilterCategory, such as ShowAll, maps to a null
			// category.
			PresetGroupCategory newCategory = null;
			if (sender is NewsgroupFilterCategory)
				newCategory = ((NewsgroupFilterCategory)sender).Category;

			// Disable repeated loads in case of a click on the current category.
			if (newCategory == m_SelectedCategory &&	// Old Category == New Category and
				m_LastTime != DateTime.MinValue)		//last click was more than 1 sec ago (this
			{										//avoids disabling effect caused by doubleclick)
				// Clicking the same category again 0.4 s after the last accepted click is ignored,
				// while a click after 1.2 s reloads and clears. Ignored clicks leave m_LastTime
				// unchanged, and a different category always loads.
				if ((DateTime.Now - m_LastTime).TotalSeconds < 1)
					return;
			}
			m_LastTime = DateTime.Now;

			LoadItems(newCategory, true);
		}

		private void BrowseGroupsPanel_Layout(object sender, LayoutEventArgs e)
		{
			DetailsBorder_Resize();
		}

		private void BrowseGroupsPanel_Resize(object sender, EventArgs e)
		{
			DetailsBorder_Resize();
		}

		private void DetailsBorder_Resize()
		{
			// The switch panel stretches to 10 px short of the right edge and down to 5 px below
			// the filter's bottom. With the designer sizes: 724 - 164 - 10 = 550 wide and 494 - 25
			// + 5 = 474 high.
			int width = this.Width - m_SwitchPanel.Left - 10;
			int height = m_TableFilter.Bottom - m_SwitchPanel.Top + 5;

			m_SwitchPanel.SetBounds(m_SwitchPanel.Left, m_SwitchPanel.Top, width, height);
		}

		private void BrowseGroupsPanel_Selected(object sender, TabControlEventArgs e)
		{
			// Reloads the remembered category and clears both lists.
			this.LoadItems(m_SelectedCategory, true);
		}

		private void LoadItems(PresetGroupCategory category, bool clear)
		{
			// Stored before loading so that F5 can reuse the category later.
			m_SelectedCategory = category;
			m_SwitchPanel.LoadUploads(category, clear);

			m_Label1.Visible = true;
			m_Label1.Text = category == null ? UploadTab.Title : category.Name;
		}

		private void OnKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.F5)
			{
                e.Handled = true;
				// F5 reloads the current category without clearing the lists first.
				LoadItems(m_SelectedCategory, false);
			}
		}

		public Bookmark GetBookmark()
		{
			// Returns null while the inner panel is hidden.
			return m_SwitchPanel.Visible ? m_SwitchPanel.GetBookmark() : null;
		}


		#region Designer generated code

		private IContainer components = null;
		private TableNewsgroupFilter m_TableFilter;
		private BrowseUploadsSwitchPanel m_SwitchPanel;
		private Label m_Label1;

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.m_SwitchPanel = new NntpApp.nntp.upload.BrowseUploadsSwitchPanel();
            this.m_TableFilter = new NntpApp.controls.TableNewsgroupFilter();
            this.m_Label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_SwitchPanel
            // 
            this.m_SwitchPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_SwitchPanel.Location = new System.Drawing.Point(164, 25);
            this.m_SwitchPanel.Name = "m_SwitchPanel";
            this.m_SwitchPanel.Size = new System.Drawing.Size(529, 469);
            this.m_SwitchPanel.TabIndex = 1;
            // 
            // m_TableFilter
            // 
            this.m_TableFilter.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.m_TableFilter.BackColor = System.Drawing.SystemColors.Control;
            this.m_TableFilter.CanChangeSelection = true;
            this.m_TableFilter.Font = new System.Drawing.Font("Verdana", 8.25F);
            this.m_TableFilter.HeaderHeight = 18;
            this.m_TableFilter.ItemHeight = 16;
            this.m_TableFilter.Location = new System.Drawing.Point(8, 0);
            this.m_TableFilter.Name = "m_TableFilter";
            this.m_TableFilter.ScrollBarAlwaysVisible = false;
            this.m_TableFilter.SelectionMode = System.Windows.Forms.SelectionMode.One;
            this.m_TableFilter.Size = new System.Drawing.Size(150, 494);
            this.m_TableFilter.TabIndex = 0;
            this.m_TableFilter.ClickItem += new NntpApp.controls.Table<NntpApp.nntp.NewsgroupFilter>.ClickItemHandler(this.TableFilter_ItemClicked);
            // 
            // m_Label1
            // 
            this.m_Label1.AutoSize = true;
            this.m_Label1.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_Label1.Location = new System.Drawing.Point(164, 0);
            this.m_Label1.Name = "m_Label1";
            this.m_Label1.Size = new System.Drawing.Size(35, 16);
            this.m_Label1.TabIndex = 2;
            this.m_Label1.Text = "label1";
            this.m_Label1.UseMnemonic = false;
            this.m_Label1.Visible = false;
            // 
            // BrowseUploadsPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_Label1);
            this.Controls.Add(this.m_SwitchPanel);
            this.Controls.Add(this.m_TableFilter);
            this.Name = "BrowseUploadsPanel";
            this.Size = new System.Drawing.Size(724, 505);
            this.Layout += new System.Windows.Forms.LayoutEventHandler(this.BrowseGroupsPanel_Layout);
            this.Resize += new System.EventHandler(this.BrowseGroupsPanel_Resize);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnKeyDown);
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion Designer generated code

		/// <summary>
		/// Accepts every group. Because it is not a category filter, selecting it passes a null
		/// category.
		/// </summary>
		class ShowAll : NewsgroupFilter
		{
			public override bool Filter(Newsgroup group, bool isNew)
			{
				return true;
			}

			public override string ToString()
			{
				return s_Text.GetString("All");
			}

			public override XImage GetIcon()
			{
				return XImage.Newspaper;
			}
		}
	}


	public class BrowseUploadsSwitchPanel : UserControl, BookmarkTab
	{
		/// <summary>
		/// Last category given to LoadUploads, reused by tab changes, Load and F5.
		/// </summary>
		PresetGroupCategory m_SelectedCategory = null;

		public BrowseUploadsSwitchPanel()
		{
            this.InitializeComponent();
			// Both lists have the same type and are told apart by this mode flag.
			m_SearchListCtrl.SetMode(true);
			m_UploadListCtrl.SetMode(false);
			// The search tab starts selected even though it was added after the upload tab.
			m_TabControl.SelectedTab = m_SearchTab;

            WinUtil.InitColors(this);
			WinUtil.InitColors(m_SearchListCtrl);
			WinUtil.InitColors(m_UploadListCtrl);
			XResource res = new XResource("App.nntp.upload.BrowseUploadsSwitchPanel");
			m_SearchTab.Text = res["searchTab"];
			m_UploadTab.Text = res["uploadTab"];
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Designer generated code

		private IContainer components = null;
		private SmallTabControl m_TabControl;
		private TabPage m_UploadTab;
		private BrowseUploadsListPanel m_UploadListCtrl;
		private TabPage m_SearchTab;
		private BrowseUploadsListPanel m_SearchListCtrl;

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.m_TabControl = new NntpApp.controls.SmallTabControl();
            this.m_UploadTab = new System.Windows.Forms.TabPage();
            this.m_UploadListCtrl = new ZalraDor.upload.BrowseUploadsListPanel();
            this.m_SearchTab = new System.Windows.Forms.TabPage();
            this.m_SearchListCtrl = new ZalraDor.upload.BrowseUploadsListPanel();
            this.m_TabControl.SuspendLayout();
            this.m_UploadTab.SuspendLayout();
            this.m_SearchTab.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_TabControl
            // 
            this.m_TabControl.Controls.Add(this.m_UploadTab);
            this.m_TabControl.Controls.Add(this.m_SearchTab);
            this.m_TabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_TabControl.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_TabControl.ItemSize = new System.Drawing.Size(49, 18);
            this.m_TabControl.Location = new System.Drawing.Point(0, 0);
            this.m_TabControl.Name = "m_TabControl";
            this.m_TabControl.SelectedIndex = 0;
            this.m_TabControl.Size = new System.Drawing.Size(806, 511);
            this.m_TabControl.TabIndex = 2;
            this.m_TabControl.Selected += new System.Windows.Forms.TabControlEventHandler(this.TabChanged);
            // 
            // m_UploadTab
            // 
            this.m_UploadTab.BackColor = System.Drawing.Color.Transparent;
            this.m_UploadTab.Controls.Add(this.m_UploadListCtrl);
            this.m_UploadTab.Location = new System.Drawing.Point(4, 22);
            this.m_UploadTab.Margin = new System.Windows.Forms.Padding(0);
            this.m_UploadTab.Name = "m_UploadTab";
            this.m_UploadTab.Size = new System.Drawing.Size(798, 485);
            this.m_UploadTab.TabIndex = 0;
            this.m_UploadTab.Text = "Uploads";
            this.m_UploadTab.UseVisualStyleBackColor = true;
            // 
            // m_UploadListCtrl
            // 
            this.m_UploadListCtrl.BackColor = System.Drawing.SystemColors.Control;
            this.m_UploadListCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_UploadListCtrl.Location = new System.Drawing.Point(0, 0);
            this.m_UploadListCtrl.Margin = new System.Windows.Forms.Padding(0);
            this.m_UploadListCtrl.Name = "m_UploadListCtrl";
            this.m_UploadListCtrl.Size = new System.Drawing.Size(798, 485);
            this.m_UploadListCtrl.TabIndex = 0;
            // 
            // m_SearchTab
            // 
            this.m_SearchTab.BackColor = System.Drawing.Color.Transparent;
            this.m_SearchTab.Controls.Add(this.m_SearchListCtrl);
            this.m_SearchTab.Location = new System.Drawing.Point(4, 22);
            this.m_SearchTab.Margin = new System.Windows.Forms.Padding(0);
            this.m_SearchTab.Name = "m_SearchTab";
            this.m_SearchTab.Size = new System.Drawing.Size(798, 485);
            this.m_SearchTab.TabIndex = 1;
            this.m_SearchTab.Text = "Search";
            this.m_SearchTab.UseVisualStyleBackColor = true;
            // 
            // m_SearchListCtrl
            // 
            this.m_SearchListCtrl.BackColor = System.Drawing.SystemColors.Control;
            this.m_SearchListCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_SearchListCtrl.Location = new System.Drawing.Point(0, 0);
            this.m_SearchListCtrl.Margin = new System.Windows.Forms.Padding(0);
            this.m_SearchListCtrl.Name = "m_SearchListCtrl";
            this.m_SearchListCtrl.Size = new System.Drawing.Size(798, 485);
            this.m_SearchListCtrl.TabIndex = 0;
            // 
            // BrowseUploadsSwitchPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_TabControl);
            this.Name = "BrowseUploadsSwitchPanel";
            this.Size = new System.Drawing.Size(806, 511);
            this.Load += new System.EventHandler(this.BrowseUploadsSwitchPanel_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnKeyDown);
            this.m_TabControl.ResumeLayout(false);
            this.m_UploadTab.ResumeLayout(false);
            this.m_SearchTab.ResumeLayout(false);
            this.ResumeLayout(false);

		}

		#endregion Designer generated code

		public void LoadUploads(PresetGroupCategory category, bool clear)
		{
			m_SelectedCategory = category;

			if (clear)
            {
				// Clears both lists so that the hidden tab does not keep items from the previous
				// category. That list is loaded later through TabChanged when its tab is shown.
				foreach (BrowseUploadsListPanel panel in GetPanels())
						panel.Clear();
			}

			// Only the visible tab's list is loaded here.
			BrowseUploadsListPanel ctrl = GetCurrentPanel();
			if (ctrl != null)
				ctrl.LoadUploads(category);
		}

		List<BrowseUploadsListPanel> GetPanels()
		{
			List<BrowseUploadsListPanel> panels = new List<BrowseUploadsListPanel>();
			panels.Add(m_SearchListCtrl);
			panels.Add(m_UploadListCtrl);
			return panels;
		}

		BrowseUploadsListPanel GetCurrentPanel()
		{
			if (m_TabControl.SelectedTab == m_SearchTab)
				return m_SearchListCtrl;

			else if (m_TabControl.SelectedTab == m_UploadTab)
				return m_UploadListCtrl;

			// Falls back to the search list when neither tab matches.
			return m_SearchListCtrl;
		}

		private void TabChanged(object sender, TabControlEventArgs e)
		{
			// Loads the newly shown list for the remembered category without clearing.
			LoadUploads(m_SelectedCategory, false);
		}

		private void BrowseUploadsSwitchPanel_Load(object sender, EventArgs e)
		{
			LoadUploads(m_SelectedCategory, false);
		}

		private void OnKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.F5)
			{
                e.Handled = true;
				LoadUploads(m_SelectedCategory, false);
			}
		}

		public Bookmark GetBookmark()
		{
			if (m_TabControl.SelectedTab == m_SearchTab)
				return m_SearchListCtrl.GetBookmark();

			if (m_TabControl.SelectedTab == m_UploadTab)
				return m_UploadListCtrl.GetBookmark();

			// Returns null when the selected tab is neither of the two.
			return null;
		}
	}
}
