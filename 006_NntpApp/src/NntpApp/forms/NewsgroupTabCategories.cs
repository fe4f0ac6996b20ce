using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using NntpApp.controls;
using NntpApp.nntp;
using NntpApp.util;

namespace NntpApp.forms
{
	/// <summary>
	/// GUI component that displays a table with the categories.
	/// </summary>
	public class NewsgroupTabCategories : UserControl
	{
	#region IMPLEMENTATION

		/// <summary>
		/// Resource with the strings for the language.
		/// </summary>
		private static XResource resource = new XResource("NewsgroupTabCategories");

		/// <summary> Active group </summary>
		private NewsgroupList.Category activeGroup = null;

		/// <summary> Last time the selection was changed </summary>
		private DateTime lastTimeSelectionChanged = DateTime.MinValue;

		/// <summary> Event triggered when a category is selected </summary>
		public event CategorySelectedDlg OnCategorySelected;

		/// <summary>
		/// Handler for the event when the group categories change.
		/// </summary>
		private GroupCategoriesChangedHandler groupCategoriesChangedHandler;

		/// <summary>
		/// Component for stopping, restart, and delay thread.
		/// </summary>
		private DelayedTask updateGroupsTask;

		/// <summary> Table with the categories </summary>
		public TableNewsgroupCategory table;

		/// <summary> Context menu of the table </summary>
		private ContextMenuStrip contextMenu;

		/// <summary> Context menu item for managing the categories </summary>
		private ToolStripMenuItem menuOpenGroupContextmenu;

		/// <summary> Container of the components </summary>
		private IContainer components;

		/// <summary>
		/// Constructor.
		/// </summary>
		public NewsgroupTabCategories()
		{
			activeGroup = null;
			lastTimeSelectionChanged = DateTime.MinValue;

			InitializeComponent(); 

			// context menu
			this.menuOpenGroupContextmenu.Text = 
				resource["MainTabNewsgroupView.menuOpenGroupContextmenu"];

			// delayed update event 
			updateGroupsTask = new DelayedTask(
				400, new ThreadStart(this.UpdateGroupPanel));

			// the table with the categories
			this.InitializeTable();

			// context menu icons
			this.InitImages();

			// barva
			WinUtil.InitColors(this);

		} // constructor


		/// <summary>
		///  Clears the selected category.
		/// </summary>
		public void SetNoSelection()
		{
			// Clearing activeGroup also resets the folder icon and makes the next click on any
			// category count as a new selection.
			this.activeGroup = null;
			this.table.SetNoSelection();
			this.table.SetNoFocus();
			this.table.ScrollTo(0);
			this.table.Refresh();
		} // SetNoSelection


		/// <summary>
		/// Set the property of the table: columns, etc.
		/// </summary>
		private void InitializeTable()
		{
			// icon
			Table<NewsgroupList.Category>.Column column1 = table.AddColumn(
				"IMAGE", "", 20);
			column1.CanResize = false;
			column1.CanSort = false;
			column1.CanMove = false;
			column1.MaxWidth = 20;
			column1.AddImage(
				new Table<NewsgroupList.Category>.GetImage(this.getCategoryImage),20);

			// name
			string nameHeader = 
				resource.GetStringAlternative(
					"NewsgroupTabCategories.NAME-CATEGORY", "Name of category");
			Table<NewsgroupList.Category>.Column column3 = 
				table.AddColumn("NAME", nameHeader, 200);
			column3.CanSort = false;
			column3.CanMove = false;
			column3.AddText(delegate(NewsgroupList.Category category) { return category.Name; }  );

			// focus can hide when someone clicks on a button
			table.CaptureFocus = false;
		} // InitializeTable

        /// <summary>
        /// Init button images.
        /// </summary>
        private void InitImages()
        {
            this.menuOpenGroupContextmenu.Image =
                Images.ManageNewsgroups;
        } // InitImages

        /// <summary>
        /// Clean resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The handler is created only in Load, so it stays null and there is nothing to
                // unsubscribe when the control was never loaded.
                if (groupCategoriesChangedHandler != null)
                {
                    // Unsubscribing stops the static AppEvents from keeping a disposed control
                    // alive and from calling UpdateGroup on it.
                    AppEvents.GroupCategoriesChanged -= groupCategoriesChangedHandler;
                }
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        } // Dispose


		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			this.table = new TableNewsgroupCategory();
			this.contextMenu = new ContextMenuStrip(this.components);
			this.menuOpenGroupContextmenu = new ToolStripMenuItem();
			this.contextMenu.SuspendLayout();
			this.SuspendLayout();
			// 
			// table
			// 
			this.table.BackColor = System.Drawing.SystemColors.Control;
			this.table.CanChangeSelection = true;
			this.table.ContextMenuStrip = this.contextMenu;
			this.table.Dock = DockStyle.Fill;
			this.table.Font = new System.Drawing.Font("Times New Roman", 8.25F);
			this.table.HeaderHeight = 18;
			this.table.ItemHeight = 16;
			this.table.Location = new System.Drawing.Point(0, 0);
			this.table.Name = "table";
			this.table.ScrollBarAlwaysVisible = false;
			this.table.SelectionMode = SelectionMode.One;
			this.table.Size = new System.Drawing.Size(368, 208);
			this.table.TabIndex = 0;
			this.table.SelectionChanged += delegate(List<NewsgroupList.Category> selectedItems) { if (selectedItems.Count != 1) return; this.OnCategorySelection((NewsgroupList.Category)selectedItems[0]); };
			// 
			// contextMenu
			// 
			this.contextMenu.Items.AddRange(new ToolStripItem[] {
									this.menuOpenGroupContextmenu});
			this.contextMenu.Name = "menuSkopiruj2";
			this.contextMenu.RenderMode = ToolStripRenderMode.System;
			this.contextMenu.Size = new System.Drawing.Size(186, 48);
			// 
			// menuOpenGroupContextmenu
			// 
			this.menuOpenGroupContextmenu.Name = "menuOpenGroupContextmenu";
			this.menuOpenGroupContextmenu.Size = new System.Drawing.Size(185, 22);
			this.menuOpenGroupContextmenu.Text = "(m) Open selected group";
			this.menuOpenGroupContextmenu.Click += delegate(System.Object sender, System.EventArgs e) { AppCommandsWindows.Instance.ManageGroupCategories(this.activeGroup); };
			// 
			// NewsgroupTabCategories
			// 
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.table);
			this.Name = "NewsgroupTabCategories";
			this.Size = new System.Drawing.Size(368, 208);
			this.Load += delegate(object sender, EventArgs e) { this.UpdateGroupPanel();   this.groupCategoriesChangedHandler = new GroupCategoriesChangedHandler(this.groupCategoriesChanged);   AppEvents.GroupCategoriesChanged += this.groupCategoriesChangedHandler; };
			this.contextMenu.ResumeLayout(false);
			this.ResumeLayout(false);

		} // InitializeComponent
		#endregion

		/// <summary>
		/// Event handler when selected group changes.
		/// </summary>
		private void OnCategorySelection(NewsgroupList.Category category)
		{
			// Clicking the same category again within one second is ignored, so a double click
			// does not re-run the selection or show the confirmation twice; the timestamp is
			// refreshed so repeated quick clicks keep being ignored.
			if ( activeGroup == category && this.lastTimeSelectionChanged != DateTime.MinValue )
			{
				if ( (DateTime.Now - this.lastTimeSelectionChanged).TotalSeconds < 1 )
				{
					// mozna se uzivatel "okliknul"
					this.lastTimeSelectionChanged = DateTime.Now;
					return;
				}
			}

			// When the user declines the confirmation, nothing changes: the active group, the
			// timestamp and the listeners all stay as they were.
			if ( NntpUtil.ContainsMainlyEroticNewsgroups(category) &&
				! nntp.server.FSKInfoForm.DoShow() )
			{
				// uzivatel nepotvrdil aktivni obsah, takze zmena se neprovede
				// a pryc z teto metody
				return;
			}

			// The active group is set before the refresh, because getCategoryImage compares each
			// row against it to choose the highlighted folder icon.
			activeGroup = category;

			this.lastTimeSelectionChanged = DateTime.Now;

			// http://stackoverflow.com/questions/2479461/winforms-data-grid-view-selectionmode-fullrowselect-doesnt-repaint-on-focus-rem
			this.table.Refresh();

			// This is raised only for a new selection that passed the confirmation, never for a
			// repeated click inside the one-second window.
			if ( this.OnCategorySelected != null )
			{
				// inform the others
				this.OnCategorySelected(category);
			}
		} // OnCategorySelection

		/// <summary>
		/// Get the image for the category.
		/// </summary>
		private Image getCategoryImage(NewsgroupList.Category category)
		{
			if ( this.activeGroup == category )
				return Images.GetRequested(Images.Folder);
			else
				return (Image) Images.Folder;
		} // getCategoryImage


		/// <summary>
		/// Sets the categories into the table.
		/// </summary>
		private void UpdateGroup()
		{
            List<NewsgroupList.Category> items = new List<NewsgroupList.Category>();
            items.AddRange(NntpApp.nntp.NewsgroupList.Subscribed.CategoriesFiltered);
            this.table.Items = items;

			// The table gets a fresh list, so the previous selection is restored from activeGroup
			// after each reload.
			if ( this.activeGroup != null )
				this.table.SetSelectedItem(this.activeGroup);

			this.table.Refresh();
            // The height fits between 4 and 12 rows plus 23 pixels for the header, so with
            // 16-pixel rows, 2 categories give 23 + 4*16 = 87 and 30 categories give 23 + 12*16 =
            // 215.
            this.Height = 23 + Math.Min(Math.Max(items.Count, 4), 12) * this.table.ItemHeight;

		} // UpdateGroup


		/// <summary>
		/// Event handler when some group is changed.
		/// </summary>
		private void groupCategoriesChanged()
		{
			// Several change events that arrive close together go through the 400 ms DelayedTask,
			// so the table is rebuilt from the latest state instead of once per event.
			this.updateGroupsTask.Run();
		} // groupCategoriesChanged


		/// <summary>
		/// Updates the table in the main thread.
		/// </summary>
		private void UpdateGroupPanel()
		{
			// UpdateGroup touches controls, so it has to run on the UI thread even when
			// DelayedTask calls it from elsewhere; NoWait keeps the caller from blocking.
			ThreadUtilWindows.RunInMainThreadNoWait(this,
				new ThreadStart(this.UpdateGroup));
        } // UpdateGroupPanel


		/// <summary>
		/// Delegate for the category selection event.
		/// </summary>
		public delegate void CategorySelectedDlg(NewsgroupList.Category category);

	#endregion IMPLEMENTATION

    } // NewsgroupTabCategories

} // namespace
