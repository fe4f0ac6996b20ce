/*
 * Edits a list of folder targets, each a name and a path, shown as rows of a ListView beside two
 * edit boxes. The targets list mirrors the table row for row, so a selected row index also indexes
 * the list. Typing in either box writes straight into the selected target and its row. The
 * updating flag keeps the code's own changes to the selection and boxes from causing that
 * write-back or a redisplay. OK drops incomplete entries and saves the configuration.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.nntp;
using NntpApp.nntp.autodl;
using NntpApp.util;

namespace NntpApp.wizard
{
	/// <summary>
	/// Edits the named download folders (AppConfig folder targets). Changes are kept in a copy
	/// and saved only on OK.
	/// </summary>
	public class ConfigFoldersForm : Form
	{
		#region variables
		private static readonly XResource res = new XResource("ConfigFoldersForm");

		/// <summary>
		/// Kept in the same order as the table rows; every add or delete rebuilds the table through
		/// FillTable to keep that true.
		/// </summary>
		private readonly List<FolderTarget> targets = new List<FolderTarget>();
		/// <summary>
		/// Set while the code fills the table or the boxes, so the events those changes raise do
		/// not copy half-filled boxes into a target.
		/// </summary>
		private bool updating;

		private ListView table;
		private Label labelName;
		private TextBox textBoxName;
		private Label labelFolder;
		private TextBox textBoxFolder;
		private LinkLabel linkLabelSelect;
		private Button buttonNew;
		private Button buttonDelete;
		private Button buttonCancel;
		private Button buttonOK;
		#endregion

		#region constructor
		public ConfigFoldersForm()
		{
			InitializeComponent();
			this.Text = res.Title;
			WinUtil.Translate(res, labelName, labelFolder, linkLabelSelect, buttonNew, buttonDelete);
			this.table.Columns[0].Text = res["columnName"];
			this.table.Columns[1].Text = res["columnFolder"];
			this.buttonOK.Text = res.OK;
			this.buttonCancel.Text = res.Cancel;
			if (WinUtil.MainWindow != null)
			{
				this.Icon = WinUtil.MainWindow.GetIcon();
			}
			WinUtil.InitColors(this);

			targets.AddRange(AppConfig.Instance.GetFolderTargets());
			// Selects the first row when there is one; -1 leaves nothing selected and the edit
			// fields disabled.
			FillTable(targets.Count > 0 ? 0 : -1);
		}
		#endregion

		#region table
		/// <summary>
		/// Rebuilds every row from targets and selects the given row if it is in range. The
		/// selection event is muted during the rebuild, so ShowSelected runs once at the end.
		/// </summary>
		private void FillTable(int select)
		{
			updating = true;
			table.Items.Clear();
			foreach (FolderTarget target in targets)
			{
				table.Items.Add(new ListViewItem(new string[] { target.Name, target.Path }));
			}
			if (select >= 0 && select < table.Items.Count)
			{
				table.Items[select].Selected = true;
			}
			updating = false;
			ShowSelected();
		}

		private FolderTarget Selected
		{
			get { return table.SelectedIndices.Count == 0 ? null : targets[table.SelectedIndices[0]]; }
		}

		private void ShowSelected()
		{
			FolderTarget target = Selected;
			updating = true;
			textBoxName.Text = target == null ? string.Empty : target.Name;
			textBoxFolder.Text = target == null ? string.Empty : target.Path;
			updating = false;
			// With no selection the boxes, the folder link and Delete are disabled, so nothing can
			// be typed for a missing target.
			textBoxName.Enabled = textBoxFolder.Enabled = linkLabelSelect.Enabled = buttonDelete.Enabled = target != null;
		}

		/// <summary>
		/// Copies the edit fields into the selected target and its row.
		/// </summary>
		private void StoreSelected()
		{
			FolderTarget target = Selected;
			if (updating || target == null)
			{
				return;
			}
			target.Name = textBoxName.Text;
			target.Path = textBoxFolder.Text;
			ListViewItem row = table.Items[table.SelectedIndices[0]];
			row.SubItems[0].Text = target.Name;
			row.SubItems[1].Text = target.Path;
		}
		#endregion

		#region events
		private void table_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!updating)
			{
				ShowSelected();
			}
		}

		private void textBox_TextChanged(object sender, EventArgs e)
		{
			StoreSelected();
		}

		private void linkLabelSelect_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			using (FolderBrowserDialog dialog = new FolderBrowserDialog())
			{
				dialog.SelectedPath = textBoxFolder.Text;
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					// Setting the text raises TextChanged, which stores the chosen path into the
					// selected target.
					textBoxFolder.Text = dialog.SelectedPath;
				}
			}
		}

		private void buttonNew_Click(object sender, EventArgs e)
		{
			FolderTarget target = new FolderTarget();
			target.Name = res["newName"];
			target.Path = AppConfig.Instance.GetDownloadFolder();
			targets.Add(target);
			FillTable(targets.Count - 1);
			textBoxName.Focus();
			textBoxName.SelectAll();
		}

		private void buttonDelete_Click(object sender, EventArgs e)
		{
			if (table.SelectedIndices.Count == 0)
			{
				return;
			}
			int index = table.SelectedIndices[0];
			targets.RemoveAt(index);
			// Selects the row that moved into the deleted index, or the new last row; deleting the
			// only target gives -1, so nothing is selected. Example: with 3 targets, deleting
			// index 2 selects Math.Min(2, 1) = 1.
			FillTable(Math.Min(index, targets.Count - 1));
		}

		/// <summary>
		/// Targets without a name or a folder are dropped when saving.
		/// </summary>
		private void buttonOK_Click(object sender, EventArgs e)
		{
			List<FolderTarget> valid = new List<FolderTarget>();
			foreach (FolderTarget target in targets)
			{
				if (!StringUtil.IsEmpty(target.Name) && !StringUtil.IsEmpty(target.Path))
				{
					valid.Add(target);
				}
			}
			AppConfig.Instance.SetFolderTargets(valid);
			AppConfig.Instance.Save();
			DialogResult = DialogResult.OK;
		}
		#endregion

		#region InitializeComponent
		private void InitializeComponent()
		{
			this.table = new ListView();
			this.labelName = new Label();
			this.textBoxName = new TextBox();
			this.labelFolder = new Label();
			this.textBoxFolder = new TextBox();
			this.linkLabelSelect = new LinkLabel();
			this.buttonNew = new Button();
			this.buttonDelete = new Button();
			this.buttonCancel = new Button();
			this.buttonOK = new Button();
			this.SuspendLayout();
			// table
			this.table.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.table.Columns.Add("name", 120);
			this.table.Columns.Add("folder", 200);
			this.table.FullRowSelect = true;
			this.table.HideSelection = false;
			this.table.Location = new Point(12, 12);
			this.table.MultiSelect = false;
			this.table.Name = "table";
			this.table.Size = new Size(340, 220);
			this.table.View = View.Details;
			this.table.SelectedIndexChanged += new EventHandler(this.table_SelectedIndexChanged);
			// labelName
			this.labelName.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.labelName.AutoSize = true;
			this.labelName.Location = new Point(364, 12);
			this.labelName.Name = "labelName";
			// textBoxName
			this.textBoxName.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.textBoxName.Location = new Point(364, 32);
			this.textBoxName.Name = "textBoxName";
			this.textBoxName.Size = new Size(200, 20);
			this.textBoxName.TextChanged += new EventHandler(this.textBox_TextChanged);
			// labelFolder
			this.labelFolder.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.labelFolder.AutoSize = true;
			this.labelFolder.Location = new Point(364, 62);
			this.labelFolder.Name = "labelFolder";
			// textBoxFolder
			this.textBoxFolder.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.textBoxFolder.Location = new Point(364, 82);
			this.textBoxFolder.Name = "textBoxFolder";
			this.textBoxFolder.Size = new Size(200, 20);
			this.textBoxFolder.TextChanged += new EventHandler(this.textBox_TextChanged);
			// linkLabelSelect
			this.linkLabelSelect.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.linkLabelSelect.AutoSize = true;
			this.linkLabelSelect.Location = new Point(364, 110);
			this.linkLabelSelect.Name = "linkLabelSelect";
			this.linkLabelSelect.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabelSelect_LinkClicked);
			// buttonNew
			this.buttonNew.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.buttonNew.Location = new Point(12, 244);
			this.buttonNew.Name = "buttonNew";
			this.buttonNew.Size = new Size(75, 23);
			this.buttonNew.Click += new EventHandler(this.buttonNew_Click);
			// buttonDelete
			this.buttonDelete.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			this.buttonDelete.Location = new Point(97, 244);
			this.buttonDelete.Name = "buttonDelete";
			this.buttonDelete.Size = new Size(75, 23);
			this.buttonDelete.Click += new EventHandler(this.buttonDelete_Click);
			// buttonCancel
			this.buttonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.Location = new Point(404, 244);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new Size(75, 23);
			// buttonOK
			this.buttonOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonOK.Location = new Point(489, 244);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new Size(75, 23);
			this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
			// ConfigFoldersForm
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(576, 279);
			this.Controls.Add(this.table);
			this.Controls.Add(this.labelName);
			this.Controls.Add(this.textBoxName);
			this.Controls.Add(this.labelFolder);
			this.Controls.Add(this.textBoxFolder);
			this.Controls.Add(this.linkLabelSelect);
			this.Controls.Add(this.buttonNew);
			this.Controls.Add(this.buttonDelete);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.MinimizeBox = false;
			this.Name = "ConfigFoldersForm";
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	}
}
