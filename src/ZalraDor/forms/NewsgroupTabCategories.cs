/*
 * Shows the subscribed newsgroup categories in a two-column table (icon and name) with a context
 * menu to edit, add or remove categories, and reports the chosen category to subscribers of
 * OnCategorySelected. On Load the table is filled once and the control subscribes to
 * AppEvents.GroupCategoriesChanged. Each later change goes through refillDelayedTask, which hands
 * RefillTable to the control's thread. RefillTable reapplies the remembered selection and resizes
 * the control to the row count. Selection changes pass through HandleSelectionChange, which drops
 * quick repeats of the same category and may turn down a category before it is stored and
 * announced.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Drawing;
using System.Windows.Forms;
using ZalraDor.nntp;
using NntpApp;
using NntpApp.controls;
using NntpApp.nntp;
using NntpApp.util;
using NntpApp.tracking;


namespace ZalraDor.forms {

    public class NewsgroupTabCategories : TrackableUserControl {

        public delegate void CategorySelectedDlg(NewsgroupList.Category category);

        private static XResource resNewsgroupCategories = new XResource("NewsgroupCategories");

        /// <summary>
        /// The last category accepted by HandleSelectionChange; it is reselected after each refill
        /// and the context menu acts on it.
        /// </summary>
        private NewsgroupList.Category selectedCategory = null;
        /// <summary>
        /// MinValue means no selection has been accepted yet, which turns off the repeat check in
        /// HandleSelectionChange.
        /// </summary>
        private DateTime lastSelectionChange = DateTime.MinValue;
        private CategorySelectedDlg onCategorySelected;

        /// <summary>
        /// Kept so Dispose can remove the same delegate instance that Load added to the static
        /// event.
        /// </summary>
        private GroupCategoriesChangedHandler groupCategoriesChangedHandler = null;

        public TableNewsgroupCategory table;

        private DelayedTask refillDelayedTask;

        private System.Windows.Forms.ContextMenuStrip contextMenu;
        private System.Windows.Forms.ToolStripMenuItem menuItemEdit;
        private System.Windows.Forms.ToolStripMenuItem menuItemAdd;
        private System.Windows.Forms.ToolStripMenuItem menuItemRemove;
        private System.ComponentModel.IContainer components;

        public event CategorySelectedDlg OnCategorySelected {
            // Lock-free add: if another thread replaced the field between the read and
            // CompareExchange, the loop reads it again and retries, so no handler is lost.
            add {
                CategorySelectedDlg old, combined;
                do {
                    old = onCategorySelected;
                    combined = (CategorySelectedDlg)Delegate.Combine(old, value);
                } while (System.Threading.Interlocked.CompareExchange(ref onCategorySelected,
                                                                      combined, old) != old);
            }
            // Same retry loop as add, using Delegate.Remove.
            remove {
                CategorySelectedDlg old, combined;
                do {
                    old = onCategorySelected;
                    combined = (CategorySelectedDlg)Delegate.Remove(old, value);
                } while (System.Threading.Interlocked.CompareExchange(ref onCategorySelected,
                                                                      combined, old) != old);
            }
        }

        public NewsgroupTabCategories() {

            InitializeComponent();

            this.menuItemEdit.Text = resNewsgroupCategories[3];
            this.menuItemAdd.Text = resNewsgroupCategories[4];
            this.menuItemRemove.Text = resNewsgroupCategories[5];

            this.refillDelayedTask = new DelayedTask(400, new ThreadStart(this.RefillInMainThread));

            InitializeTable();

            // Assigning the property to itself runs the setter below, which copies the current
            // border style onto the inner table.
            this.BorderStyle = this.BorderStyle;

            LocalizeControls();

            TrackingManager.Instance.SetLocalizedTrackingResourceForControl(this.table, resNewsgroupCategories);

            WinUtil.InitColors(this);
        }

        public new BorderStyle BorderStyle {
            get {
                return base.BorderStyle;
            }
            set {
                base.BorderStyle = value;
                this.table.BorderStyle = value;
            }
        }

        /// <summary>
        /// Clearing selectedCategory as well as the table means a later pick of the same category
        /// is not taken for a quick repeat.
        /// </summary>
        public void SetNoSelection() {
            this.selectedCategory = null;
            this.table.SetNoSelection();
            this.table.SetNoFocus();
            this.table.ScrollTo(0);
            this.table.Refresh();
        }

        private void InitializeTable() {
            Table<NewsgroupList.Category>.Column iconColumn = this.table.AddColumn("icon", "", 27);
            iconColumn.CanResize = false;
            iconColumn.CanSort = false;
            iconColumn.CanMove = false;
            iconColumn.MaxWidth = 27;
            // The icon column has a fixed width of 27 (width, MaxWidth and no resizing), and its
            // image comes from GetCategoryImage for each row.
            iconColumn.AddImage(new Table<NewsgroupList.Category>.GetImage(GetCategoryImage), 27);

            String categoryName = resNewsgroupCategories.GetStringAlternative("CategoryName", "Name");

            Table<NewsgroupList.Category>.Column column = this.table.AddColumn("title", categoryName, 200);
            column.CanSort = false;
            column.CanMove = false;
            column.AddText(new Table<NewsgroupList.Category>.GetText(GetCategoryName));

            this.table.CaptureFocus = false;
            this.table.Refresh();
        }

        private void LocalizeControls() {
            this.menuItemEdit.Image = Images.Scroll;
            this.menuItemAdd.Image = Images.ScrollAdd;
            this.menuItemRemove.Image = Images.ScrollRemove;
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                // Null if Load never ran. Unsubscribing stops the static event from keeping this
                // control alive and calling into it after disposal.
                if (this.groupCategoriesChangedHandler != null) {
                    AppEvents.GroupCategoriesChanged -= this.groupCategoriesChangedHandler;
                }
                if (this.components != null) {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.table = new NntpApp.controls.TableNewsgroupCategory();
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuItemEdit = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemAdd = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItemRemove = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // table
            // 
            this.table.BackColor = System.Drawing.SystemColors.Control;
            this.table.CanChangeSelection = true;
            this.table.ContextMenuStrip = this.contextMenu;
            this.table.Dock = System.Windows.Forms.DockStyle.Fill;
            this.table.Font = new System.Drawing.Font("Arial", 8.25F);
            this.table.HeaderFont = new System.Drawing.Font("Arial", 8.25F);
            this.table.HeaderHeight = 18;
            this.table.ItemHeight = 24;
            this.table.LayerFont = new System.Drawing.Font("Arial", 8.25F);
            this.table.Location = new System.Drawing.Point(0, 0);
            this.table.Name = "table";
            this.table.ScrollBarAlwaysVisible = false;
            this.table.SelectionHeight = 24;
            this.table.SelectionMode = System.Windows.Forms.SelectionMode.One;
            this.table.Size = new System.Drawing.Size(368, 208);
            this.table.TabIndex = 0;
            this.table.SelectionChanged += new NntpApp.controls.Table<NntpApp.nntp.NewsgroupList.Category>.SelectionChangedHandler(this.table_SelectionChanged);
            // 
            // contextMenu
            // 
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {this.menuItemEdit, this.menuItemAdd, this.menuItemRemove});
            this.contextMenu.Name = "contextMenu";
            this.contextMenu.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.contextMenu.Size = new System.Drawing.Size(186, 48);
            // 
            // menuItemEdit
            // 
            this.menuItemEdit.Name = "menuItemEdit";
            this.menuItemEdit.Size = new System.Drawing.Size(185, 22);
            this.menuItemEdit.Click += new System.EventHandler(this.menuItemEdit_Click);

            // 
            // menuItemAdd
            // 
            this.menuItemAdd.Name = "menuItemAdd";
            this.menuItemAdd.Size = new System.Drawing.Size(185, 22);
            this.menuItemAdd.Click += new System.EventHandler(this.menuItemAdd_Click);

            // 
            // menuItemRemove
            // 
            this.menuItemRemove.Name = "menuItemRemove";
            this.menuItemRemove.Size = new System.Drawing.Size(185, 22);
            this.menuItemRemove.Click += new System.EventHandler(this.menuItemRemove_Click);

            // 
            // NewsgroupTabCategories
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.table);
            this.Name = "NewsgroupTabCategories";
            this.Size = new System.Drawing.Size(368, 208);
            this.Load += new System.EventHandler(this.NewsgroupTabCategories_Load);
            this.contextMenu.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private void OnGroupCategoriesChanged() {
            this.refillDelayedTask.Run();
        }

        /// <summary>
        /// RefillTable touches the table and Height, so it is handed to
        /// ThreadUtilWindows.RunInMainThreadNoWait with this control rather than run on the
        /// caller's thread.
        /// </summary>
        private void RefillInMainThread() {
            ThreadUtilWindows.RunInMainThreadNoWait(this, new ThreadStart(this.RefillTable));
        }

        private void NewsgroupTabCategories_Load(object sender, EventArgs e) {

            // The table is filled before subscribing, so later changes arrive only as delayed
            // refills.
            RefillInMainThread();
            this.groupCategoriesChangedHandler = new GroupCategoriesChangedHandler(this.OnGroupCategoriesChanged);
            AppEvents.GroupCategoriesChanged += this.groupCategoriesChangedHandler;
        }

        private void menuItemEdit_Click(object sender, EventArgs e) {
            AppCommandsWindowsZalraDor.Instance.ManageGroupCategories(this.selectedCategory, false);
        }

        private void menuItemAdd_Click(object sender, EventArgs e) {
            AppCommandsWindowsZalraDor.Instance.ManageGroupCategories(this.selectedCategory, true);
        }

        private void menuItemRemove_Click(object sender, EventArgs e) {
            NewsgroupList.Subscribed.RemoveCategory(this.selectedCategory);
        }

        /// <summary>
        /// Zero or several selected items are ignored; only a single selection is handled.
        /// </summary>
        private void table_SelectionChanged(List<NewsgroupList.Category> selectedItems) {
            if (selectedItems.Count != 1) {
                return;
            }
            HandleSelectionChange(selectedItems[0]);
        }

        private void HandleSelectionChange(NewsgroupList.Category category) {
            // A reselect of the current category within one second is dropped. The timestamp is
            // still moved forward, so a run of quick reselects stays suppressed until one comes at
            // least a second after the previous one.
            if (selectedCategory == category && lastSelectionChange != DateTime.MinValue) {
                DateTime now = DateTime.Now;
                TimeSpan timeSinceLastSelectionChange = now - lastSelectionChange;
                double secondsSinceLastSelectionChange = timeSinceLastSelectionChange.TotalSeconds;
                if (secondsSinceLastSelectionChange < 1.0) {
                    lastSelectionChange = now;
                    return;
                }
            }


            if (NntpUtil.ContainsMainlyEroticNewsgroups(category)) {
                // If DoShow returns false, the table goes back to the previous category, or to no
                // selection. Neither selectedCategory nor the timestamp changes, and subscribers
                // are not told.
                if (!FSKInfoForm.DoShow()) {
                    if (this.selectedCategory != null) {
                        this.table.SetSelectedItem(this.selectedCategory);
                    } else {
                        this.table.SetNoSelection();
                    }
                    this.table.Refresh();
                    return;
                }
            }

            this.selectedCategory = category;

            lastSelectionChange = DateTime.Now;

            this.table.Refresh();

            // Subscribers are called only after the selection is stored and the table is redrawn.
            if (this.onCategorySelected != null) {
                this.onCategorySelected(category);
            }
        }
        /// <summary>
        /// Maps the category's IconID to a CategoryIcon, then to an image through Images.Get.
        /// </summary>
        private static Image GetCategoryImage(NntpApp.nntp.NewsgroupList.Category category) {
            CategoryIcon categoryIcon = CategoryIcon.GetById(category.IconID);
            return Images.Get(categoryIcon.GetIcon());
        }


        private static string GetCategoryName(NntpApp.nntp.NewsgroupList.Category category) {
            return category.Name;
        }

        private void RefillTable() {
            List<NewsgroupList.Category> categories = new List<NewsgroupList.Category>();
            // The categories are copied into a new list, so the table gets its own list and not
            // the one from CategoriesFiltered.
            categories.AddRange(NewsgroupList.Subscribed.CategoriesFiltered);
            this.table.Items = categories;
            if (this.selectedCategory != null) {
                this.table.SetSelectedItem(this.selectedCategory);
            }
            this.table.Refresh();
            // The row count is clamped to 4..12 before sizing. With ItemHeight 24, two categories
            // give 23 + 4*24 = 119, and twenty give 23 + 12*24 = 311.
            this.Height = 23 + Math.Min(Math.Max(categories.Count, 4), 12) * this.table.ItemHeight;
        }
    }
}
