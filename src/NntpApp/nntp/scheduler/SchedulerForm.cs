/*
 * Edits the scheduled actions and the global scheduler switch in a non-modal window. The
 * constructor loads the switch state and action list from AppConfig into m_SchedulerActions, which
 * backs the TableSchedulerAction. Adding, editing, removing and the enabled-column toggle all
 * change that list in memory, and only the OK handler writes both values back to AppConfig. Add
 * and edit open SchedulerEditForm, then re-sort with SchedulerUtil.Sort and rebind the table.
 * ShowForm reuses the window held in the static instance, which Dispose clears.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.controls;
using NntpApp.forms;
using NntpApp.util;

namespace NntpApp.nntp.scheduler {
    /// <summary>
    /// Shows a list with all scheduled actions which may
    /// be (un)checked to enable or disable, added, edited or removed.
    /// Also allows the run of all scheduled actions to be disabled.
    /// </summary>
    public class SchedulerForm: Form {
        static private XResource R = new XResource("NntpApp.nntp.scheduler.res.SchedulerForm");
        /// <summary>
        /// Window opened by ShowForm. It is set back to null by Dispose so that a disposed form is
        /// never reused.
        /// </summary>
        static private SchedulerForm instance = null;

        private List<SchedulerAction> m_SchedulerActions;

        private Button m_btnOk;
        private Button m_btnCancel;
        private Button m_btnAdd;
        private Button m_btnEdit;
        private Button m_btnRemove;
        private TableSchedulerAction m_List;
        private CheckBox m_chkEnable;
        private System.ComponentModel.IContainer components = null;
        
        public SchedulerForm() {
            m_SchedulerActions = new List<SchedulerAction>();
            this.components = null;
            InitializeComponent();

            base.Icon = ZalraDor.forms.ZalraDorForm.AppIcon;
            this.Text = R["Scheduler"];
            m_btnOk.Text = R.OK;
            m_btnCancel.Text = R.Cancel;
            m_btnAdd.Text = R["Add"];
            m_btnEdit.Text = R["Edit"];
            m_btnRemove.Text = R["Remove"];
            m_chkEnable.Text = R["EnableAll"];

            InitList();

            m_chkEnable.Checked = AppConfig.Instance.GetSchedulerEnabled();
            // Replaces the empty list created above. The table and every edit handler work on this
            // list, and it is handed back to AppConfig only on OK.
            m_SchedulerActions = AppConfig.Instance.GetSchedulerActions();
            m_List.Items = m_SchedulerActions;

            WinUtil.InitColors(this);
        }

        /// <summary>
        /// Initialze actions list with columns.
        /// </summary>
        private void InitList() {
            Table<SchedulerAction>.Column col;
            // The id "Enabled" is the colid compared in OnClick_List and OnDoubleClick_List. A
            // single click in this column toggles the action, and a double click there does not
            // open the editor.
            col = m_List.AddColumn("Enabled", "", 20);
            col.CanSort = false;
            col.MaxWidth = 30;
            col.AddImage(new Table<SchedulerAction>.GetImage(GetSchedulerActionEnabledImage), 20);
            col = m_List.AddColumn("Time", "", 50);
            col.CanSort = false;
            col.AddText(new Table<SchedulerAction>.GetText(GetSchedulerActionTime));
            col = m_List.AddColumn("Action", "", 200);
            col.CanSort = false;
            col.AddText(new Table<SchedulerAction>.GetText(GetSchedulerActionAction));
        }

        private Image GetSchedulerActionEnabledImage(SchedulerAction a) {
            return a.Enabled ? Images.CheckboxOn : Images.CheckboxOff;
        }

        private string GetSchedulerActionTime(SchedulerAction a) {
            return SchedulerUtil.FormatTime(a.Time);
        }

        private string GetSchedulerActionAction(SchedulerAction a) {
            return SchedulerAction.LocalizeAction(a.Action);
        }

        /// <summary>
        /// Shows the from. Handles cases when form is
        /// already shown and cases when form is iconized.
        /// </summary>
        public static void ShowForm() {
            // When WinUtil.BringToFront(instance) returns false, a new window is created and
            // stored in instance so the next call can reuse it.
            if (!WinUtil.BringToFront(instance)) {
                instance = new SchedulerForm();
                instance.Show();
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing) {
                // Clearing the static reference makes the next ShowForm build a new window.
                instance = null;
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            m_List = new TableSchedulerAction();
            m_btnOk = new System.Windows.Forms.Button();
            m_btnCancel = new System.Windows.Forms.Button();
            m_btnAdd = new System.Windows.Forms.Button();
            m_btnEdit = new System.Windows.Forms.Button();
            m_btnRemove = new System.Windows.Forms.Button();
            m_chkEnable = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // m_List
            // 
            this.m_List.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.m_List.BackColor = SystemColors.Control;
            this.m_List.CanChangeSelection = true;
            this.m_List.Font = new Font("Microsoft Sans Serif", 8.25F);
            this.m_List.HeaderHeight = 18;
            this.m_List.ItemHeight = 16;
            this.m_List.Location = new System.Drawing.Point(8, 36);
            this.m_List.Name = "m_List";
            this.m_List.ScrollBarAlwaysVisible = false;
            this.m_List.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.m_List.Size = new System.Drawing.Size(584, 252);
            this.m_List.TabIndex = 0;
            this.m_List.DoubleClickItem += new NntpApp.controls.Table<SchedulerAction>.ClickItemHandler(OnDoubleClick_List);
            this.m_List.ClickItem += new NntpApp.controls.Table<SchedulerAction>.ClickItemHandler(OnClick_List);
            this.m_List.SelectionChanged += new NntpApp.controls.Table<SchedulerAction>.SelectionChangedHandler(OnSelectionChanged);
            // 
            // m_btnOk
            // 
            this.m_btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btnOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_btnOk.Location = new System.Drawing.Point(436, 292);
            this.m_btnOk.Name = "m_btnOk";
            this.m_btnOk.TabIndex = 1;
            this.m_btnOk.Text = "&OK";
            this.m_btnOk.Click += new System.EventHandler(m_btnOk_Click);
            // 
            // m_btnCancel
            // 
            this.m_btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_btnCancel.Location = new System.Drawing.Point(516, 292);
            this.m_btnCancel.Name = "m_btnCancel";
            this.m_btnCancel.TabIndex = 2;
            this.m_btnCancel.Text = "&Cancel";
            this.m_btnCancel.Click += new System.EventHandler(m_btnCancel_Click);
            // 
            // m_btnAdd
            // 
            this.m_btnAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_btnAdd.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_btnAdd.Location = new System.Drawing.Point(8, 292);
            this.m_btnAdd.Name = "m_btnAdd";
            this.m_btnAdd.Size = new System.Drawing.Size(72, 23);
            this.m_btnAdd.TabIndex = 3;
            this.m_btnAdd.Text = "Add...";
            this.m_btnAdd.Click += new System.EventHandler(m_btnAdd_Click);
            // 
            // m_btnEdit
            // 
            this.m_btnEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_btnEdit.Enabled = false;
            this.m_btnEdit.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_btnEdit.Location = new System.Drawing.Point(92, 292);
            this.m_btnEdit.Name = "m_btnEdit";
            this.m_btnEdit.Size = new System.Drawing.Size(76, 23);
            this.m_btnEdit.TabIndex = 4;
            this.m_btnEdit.Text = "Edit...";
            this.m_btnEdit.Click += new System.EventHandler(m_btnEdit_Click);
            // 
            // m_btnRemove
            // 
            this.m_btnRemove.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_btnRemove.Enabled = false;
            this.m_btnRemove.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_btnRemove.Location = new System.Drawing.Point(172, 292);
            this.m_btnRemove.Name = "m_btnRemove";
            this.m_btnRemove.TabIndex = 5;
            this.m_btnRemove.Text = "Remove";
            this.m_btnRemove.Click += new System.EventHandler(m_btnRemove_Click);
            // 
            // m_chkEnable
            // 
            this.m_chkEnable.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_chkEnable.Location = new System.Drawing.Point(12, 8);
            this.m_chkEnable.Name = "m_chkEnable";
            this.m_chkEnable.Size = new System.Drawing.Size(332, 24);
            this.m_chkEnable.TabIndex = 6;
            this.m_chkEnable.Text = "Scheduling Enabled";
            // 
            // SchedulerForm
            // 
            this.AcceptButton = this.m_btnOk;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.m_btnCancel;
            this.ClientSize = new System.Drawing.Size(600, 326);
            this.Controls.Add(this.m_chkEnable);
            this.Controls.Add(this.m_btnRemove);
            this.Controls.Add(this.m_btnEdit);
            this.Controls.Add(this.m_btnAdd);
            this.Controls.Add(this.m_btnCancel);
            this.Controls.Add(this.m_btnOk);
            this.Controls.Add(this.m_List);
            this.MaximizeBox = false;
            this.Name = "SchedulerForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Scheduler";
            this.Load += new System.EventHandler(OnLoad_SchedulerForm);
            this.Closed += new System.EventHandler(OnClosed_SchedulerForm);
            this.ResumeLayout(false);
        }

        private void m_btnOk_Click(object sender, System.EventArgs e) {
            // Settings are stored only here. Cancel and the window's close button just close and
            // dispose the form, leaving AppConfig as it was.
            AppConfig.Instance.SetSchedulerEnabled(m_chkEnable.Checked);
            AppConfig.Instance.SetSchedulerActions(m_SchedulerActions);
            Close();
        }

        private void m_btnCancel_Click(object sender, System.EventArgs e) {
            Close();
        }

        private void m_btnAdd_Click(object sender, System.EventArgs e) {
            DoAdd();
        }

        private void OnClosed_SchedulerForm(object sender, System.EventArgs e) {
            // Disposing on close also runs Dispose above, which resets the static instance.
            this.Dispose();
        }

        private void OnLoad_SchedulerForm(object sender, System.EventArgs e) {
            using (Graphics graphics = this.CreateGraphics()) {
                // Buttons are adjusted at load time with a Graphics taken from the form, after the
                // constructor has set their localized texts.
                WinUtil.FixOKCancel(this, m_btnOk, m_btnCancel);
                WinUtil.FixButtons(graphics, new Button[] {m_btnOk, m_btnCancel});
                WinUtil.FixButtons(graphics, new Button[] {m_btnAdd, m_btnEdit, m_btnRemove});
            }
        }

        private void OnSelectionChanged(List<SchedulerAction> selectedItems) {
            // Edit needs exactly one selected action, while Remove works on one or more.
            m_btnEdit.Enabled = selectedItems.Count == 1;
            m_btnRemove.Enabled = selectedItems.Count >= 1;
        }

        /// <summary>
        /// Called when the user double clicks on an item of the list. If the double click is
        /// not done on the "enabled" column the SchedulerActionEditForm will be shown for editing.
        /// </summary>
        private void OnDoubleClick_List(SchedulerAction t, int col, string colid) {
            // Double clicks on the checkbox column are left to the single-click toggle, so they do
            // not also open the editor.
            if (colid != "Enabled") {
                DoEdit(t);
            }
        }

        private void DoEdit(SchedulerAction a) {
            if (a != null) {
                // The index is taken before the dialog so the result replaces the original entry
                // in place. If the action is not in the list (i == -1) or the dialog yields no
                // action, nothing changes.
                int i = m_SchedulerActions.IndexOf(a);
                using (SchedulerEditForm dlg = new SchedulerEditForm(a)) {
                    dlg.ShowDialog(this);
                    if (dlg.Action != null && i != -1) {
                        m_SchedulerActions[i] = dlg.Action;
                        // Sorting may move the edited entry. For that reason the table is rebound
                        // and the selection is set to the new object rather than to the old index.
                        SchedulerUtil.Sort(m_SchedulerActions);
                        m_List.Items = m_SchedulerActions;
                        m_List.SetNoFocus();
                        m_List.SetSelectedItem(dlg.Action);
                        m_List.Refresh();
                    }
                }
            }
        }

        private void DoRemove(SchedulerAction a) {
            if (a != null) {
                // Each call rebinds the table, clears the selection and disables Edit and Remove.
                // Removing several items repeats these steps once per item.
                m_SchedulerActions.Remove(a);
                m_List.Items = m_SchedulerActions;
                m_List.SetNoFocus();
                m_List.SetNoSelection();
                m_List.Refresh();
                m_btnEdit.Enabled = false;
                m_btnRemove.Enabled = false;
            }
        }

        private void DoAdd() {
            using (SchedulerEditForm dlg = new SchedulerEditForm(null)) {
                dlg.ShowDialog(this);
                // A null Action leaves the list untouched. A new action is appended, then sorted
                // into place.
                if (dlg.Action != null) {
                    m_SchedulerActions.Add(dlg.Action);
                    SchedulerUtil.Sort(m_SchedulerActions);
                    m_List.Items = m_SchedulerActions;
                    m_List.SetNoFocus();
                    m_List.SetNoSelection();
                    m_List.Refresh();
                }
            }
        }

        private void m_btnEdit_Click(object sender, System.EventArgs e) {
            SchedulerAction a = m_List.GetSelectedItem();
            DoEdit(a);
        }

        private void m_btnRemove_Click(object sender, System.EventArgs e) {
            foreach (SchedulerAction a in m_List.GetSelectedItems()) {
                DoRemove(a);
            }
        }

        private void OnClick_List(Object o, int col, string colid) {
            SchedulerAction a = (SchedulerAction) o;
            if (colid == "Enabled") {
                OnEnabledClick(a);
            }
        }

        private void OnEnabledClick(SchedulerAction a) {
            if (a != null) {
                // The action object is changed in place and only the table is redrawn. The change
                // reaches AppConfig when OK saves m_SchedulerActions.
                a.Enabled = !a.Enabled;
                m_List.Refresh();
            }
        }

    }
}
