/*
 * A dialog that starts a background loader over a list of Garnefen objects. It shows the download
 * items the loader reports in the upper table and the files of the selected item in the lower
 * table. The user can tick items, rename them and pick a target folder before starting downloads.
 * Loader callbacks are marshalled with Invoke into handlers that copy, sort and rebind the items.
 * The tick state is kept in a map keyed by item, so it survives each rebinding. Download stays
 * disabled until the loader has finished and at least one item is ticked; clicking it calls
 * StartDownload on each ticked item with the chosen folder and closes the form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using NntpApp.controls;
using NntpApp.nntp;
using NntpApp.nntp.autodl;
using NntpApp.nntp.verify;
using NntpApp.util;

namespace NntpApp.wizard
{
	public class DownloadWizardSelectForm : Form
	{
		private static XResource resources = new XResource("Download Wizard Select");

		private List<Garnefen> garnefens;
		private DownloadWizardSelectLoader loader;
		private DownloadWizardSelectLoader.DownloadItem selectedItem;
		private bool loaderFinished;
		/// <summary>
		/// Sorted copy of the last list the loader reported; UpdateSize, CheckDownloadEnabled and
		/// buttonDownload_Click all iterate it.
		/// </summary>
		private List<DownloadWizardSelectLoader.DownloadItem> items = new List<DownloadWizardSelectLoader.DownloadItem>();
		/// <summary>
		/// Tick state per item, filled lazily by GetItemInfo, so it is independent of the list that
		/// tableTasks currently holds.
		/// </summary>
		private Map<DownloadWizardSelectLoader.DownloadItem, ItemInfo> itemInfos = new Map<DownloadWizardSelectLoader.DownloadItem, ItemInfo>();

		class ItemInfo
		{
			/// <summary>
			/// Starts true, so every item the loader reports shows up ticked until the user unticks
			/// it.
			/// </summary>
			public bool Selected = true;
		}

		/// <summary>
		/// Item and time of the last single click outside the checkbox column, used to detect the
		/// slow second click that opens rename.
		/// </summary>
		private DownloadWizardSelectLoader.DownloadItem clickItem;
		private DateTime clickTime = DateTime.Now;

		private NntpApp.controls.PlaceholderButton buttonDownload;
		private NntpApp.controls.PlaceholderButton buttonCancel;
		private NntpApp.controls.TableDownloadWizardSelectLoaderDownloadItem tableTasks;
		private NntpApp.controls.TableVerifyFileInfo tableFiles;
		private System.Windows.Forms.Label labelSize;
		private System.Windows.Forms.ComboBox comboBoxFolder;
		private System.Windows.Forms.PictureBox pictureBoxFolder;
		private System.Windows.Forms.ContextMenu ctxMenu;
		private System.Windows.Forms.MenuItem miRename;
		private System.Windows.Forms.PictureBox pictureBoxProgress;
		private System.ComponentModel.Container components = null;

		public DownloadWizardSelectForm(Garnefen garnefen)
		{
			List<Garnefen> garnefens = new List<Garnefen>();
			// A null argument yields an empty list rather than a list holding null.
			if (garnefen != null)
				garnefens.Add(garnefen);

			Init(garnefens);
		}

		public DownloadWizardSelectForm(List<Garnefen> garnefens)
		{
			Init(garnefens);
		}

		private void Init(List<Garnefen> garnefens)
		{
			// Must run first, because every step below touches controls it creates.
			this.InitializeComponent();
			this.garnefens = garnefens;
			Icon = WinUtil.MainWindow.GetIcon(); ;

			buttonCancel.Text = resources.Cancel;
			WinUtil.Translate(resources,
				buttonDownload);
			miRename.Text = resources["miRename"];
			Text = resources.Title;

			labelSize.Text = string.Empty;
			// Passing null selects index 0, the default-folder entry.
			InitFolderTargets(null);

			pictureBoxFolder.Image = Images.Folder;
			InitTableTasks();
			InitTableFiles();

			WinUtil.InitColors(this);
		}

		/// <summary>
		/// Rebuilds the combo box in a fixed order: index 0 is the default-folder entry, index 1
		/// opens the folder editor, and configured targets follow.
		/// comboBoxFolder_SelectedIndexChanged and buttonDownload_Click rely on that order.
		/// </summary>
		private void InitFolderTargets(FolderTarget selected)
		{
			comboBoxFolder.Items.Clear();
			comboBoxFolder.Items.Add("[" + resources["folder_default"] + "]");
			comboBoxFolder.Items.Add("[" + resources["folder_edit"] + "]");
			foreach(FolderTarget t in AppConfig.Instance.GetFolderTargets())
			{
				comboBoxFolder.Items.Add(t);
			}
			if (selected != null)
				comboBoxFolder.SelectedItem = selected;
			else
				comboBoxFolder.SelectedIndex = 0;
		}

		private void InitTableTasks()
		{
			Table<DownloadWizardSelectLoader.DownloadItem>.Column col;

			// The key "select" is compared in tableTasks_ClickItem and tableTasks_DoubleClickItem,
			// so changing it breaks checkbox toggling.
			col = tableTasks.AddColumn("select", string.Empty, 20);
			col.AddImage(new Table<DownloadWizardSelectLoader.DownloadItem>.GetImage(colTaskSelected), 20);
			col.ShowSortArrow = false;
			col.CanSort = false;
			col.MaxWidth = 30;

			col = tableTasks.AddColumn("name", "Name", 380);
			col.CanSort = false;
			col.AddImage(new Table<DownloadWizardSelectLoader.DownloadItem>.GetImage(delegate(DownloadWizardSelectLoader.DownloadItem item)
			{
				// An unticked item shows a grayscale folder icon, matching the dim name text from
				// colTaskName.
				if (GetItemInfo(item).Selected)
					return Images.Folder;
				else
					return GraphicsUtil.CreateGrayscaleImageCached(Images.Folder);
			}), 20);
			col.AddTextStyle(new Table<DownloadWizardSelectLoader.DownloadItem>.GetTextStyle(colTaskName));

			col = tableTasks.AddSizeColumn("size", "Size", new Table<DownloadWizardSelectLoader.DownloadItem>.GetTextStyle(colTaskSize), 60);
			col.CanSort = false;
			col = tableTasks.AddCountColumn("files", "files", new Table<DownloadWizardSelectLoader.DownloadItem>.GetTextStyle(colTaskFiles), 60);
			col.CanSort = false;

			tableTasks.CaptureFocus = false;
			tableTasks.Localize(resources, "coltasks_");
		}

		private void InitTableFiles()
		{
			Table<VerifyFileInfo>.Column col;

			col = tableFiles.AddColumn("status", string.Empty, 20);
			col.AddImage(new Table<VerifyFileInfo>.GetImage(colFilesStatus), 20);
			col.CanSort = false;

			col = tableFiles.AddColumn("filename", "Filename", 430);
			col.AddText(new Table<VerifyFileInfo>.GetText(colFilesFilename));
			col.CanSort = false;

			col = tableFiles.AddSizeColumn("size", "Size", new Table<VerifyFileInfo>.GetTextStyle(colFilesSize), 60);
			col.CanSort = false;

			tableFiles.SelectionMode = SelectionMode.MultiExtended;

			tableFiles.CaptureFocus = false;
			tableFiles.Localize(resources, "colfiles_");
		}

		private Image colTaskSelected(DownloadWizardSelectLoader.DownloadItem item)
		{
			if (GetItemInfo(item).Selected)
				return Images.CheckboxOn;
			else
				return Images.CheckboxOff;
		}

		private XTextStyle colTaskName(DownloadWizardSelectLoader.DownloadItem item)
		{
			XTextStyle style = new XTextStyle(item.Name);
			if (!GetItemInfo(item).Selected)
				style.Color = XColor.DimGray;
			return style;
		}

		private XTextStyle colTaskSize(DownloadWizardSelectLoader.DownloadItem item)
		{
			return NntpUtil.FormatSizeStyle(item.Size);
		}

		private XTextStyle colTaskFiles(DownloadWizardSelectLoader.DownloadItem item)
		{
			XTextStyle style = new XTextStyle(item.NumFiles.ToString());
			style.Align = 2;
			return style;
		}

		private Image colFilesStatus(VerifyFileInfo inf)
		{
			return Images.Get(NntpUtil.GetFileIcon(inf.Filename));
		}

		private string colFilesFilename(VerifyFileInfo inf)
		{
			return inf.Filename;
		}

		private XTextStyle colFilesSize(VerifyFileInfo inf)
		{
			return NntpUtil.FormatSizeStyle(inf.Size);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Cancels the loader when the form is disposed; the loader callbacks also test
				// IsDisposed before invoking.
				if (loader != null)
				{
					loader.Cancel();
					loader = null;
				}

				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.ctxMenu = new System.Windows.Forms.ContextMenu();
			this.miRename = new System.Windows.Forms.MenuItem();
			this.buttonDownload = new NntpApp.controls.PlaceholderButton();
			this.buttonCancel = new NntpApp.controls.PlaceholderButton();
			this.labelSize = new System.Windows.Forms.Label();
			this.comboBoxFolder = new System.Windows.Forms.ComboBox();
			this.pictureBoxFolder = new System.Windows.Forms.PictureBox();
			this.pictureBoxProgress = new System.Windows.Forms.PictureBox();
			this.tableFiles = new NntpApp.controls.TableVerifyFileInfo();
			this.tableTasks = new NntpApp.controls.TableDownloadWizardSelectLoaderDownloadItem();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxFolder)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxProgress)).BeginInit();
			this.SuspendLayout();
			// 
			// ctxMenu
			// 
			this.ctxMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.miRename});
			// 
			// miRename
			// 
			this.miRename.Index = 0;
			this.miRename.Shortcut = System.Windows.Forms.Shortcut.F2;
			this.miRename.Text = "Rename";
			this.miRename.Click += new System.EventHandler(this.miRename_Click);
			// 
			// buttonDownload
			// 
			this.buttonDownload.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonDownload.Enabled = false;
			this.buttonDownload.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonDownload.Location = new System.Drawing.Point(377, 356);
			this.buttonDownload.Name = "buttonDownload";
			this.buttonDownload.Size = new System.Drawing.Size(76, 23);
			this.buttonDownload.TabIndex = 2;
			this.buttonDownload.Text = "Download";
			this.buttonDownload.Click += new System.EventHandler(this.buttonDownload_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonCancel.Location = new System.Drawing.Point(459, 356);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(79, 23);
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// labelSize
			// 
			this.labelSize.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.labelSize.Location = new System.Drawing.Point(173, 356);
			this.labelSize.Name = "labelSize";
			this.labelSize.Size = new System.Drawing.Size(124, 23);
			this.labelSize.TabIndex = 4;
			this.labelSize.Text = "Size:";
			this.labelSize.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// comboBoxFolder
			// 
			this.comboBoxFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.comboBoxFolder.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxFolder.Location = new System.Drawing.Point(29, 356);
			this.comboBoxFolder.Name = "comboBoxFolder";
			this.comboBoxFolder.Size = new System.Drawing.Size(128, 21);
			this.comboBoxFolder.TabIndex = 5;
			this.comboBoxFolder.SelectedIndexChanged += new System.EventHandler(this.comboBoxFolder_SelectedIndexChanged);
			// 
			// pictureBoxFolder
			// 
			this.pictureBoxFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.pictureBoxFolder.Location = new System.Drawing.Point(9, 359);
			this.pictureBoxFolder.Name = "pictureBoxFolder";
			this.pictureBoxFolder.Size = new System.Drawing.Size(16, 16);
			this.pictureBoxFolder.TabIndex = 6;
			this.pictureBoxFolder.TabStop = false;
			this.pictureBoxFolder.Click += new System.EventHandler(this.pictureBoxFolder_Click);
			// 
			// pictureBoxProgress
			// 
			this.pictureBoxProgress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.pictureBoxProgress.Location = new System.Drawing.Point(350, 359);
			this.pictureBoxProgress.Name = "pictureBoxProgress";
			this.pictureBoxProgress.Size = new System.Drawing.Size(16, 16);
			this.pictureBoxProgress.TabIndex = 7;
			this.pictureBoxProgress.TabStop = false;
			// 
			// tableFiles
			// 
			this.tableFiles.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tableFiles.BackColor = System.Drawing.SystemColors.Control;
			this.tableFiles.CanChangeSelection = true;
			this.tableFiles.Cursor = System.Windows.Forms.Cursors.Default;
			this.tableFiles.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.tableFiles.HeaderHeight = 18;
			this.tableFiles.ItemHeight = 16;
			this.tableFiles.Location = new System.Drawing.Point(4, 132);
			this.tableFiles.Name = "tableFiles";
			this.tableFiles.ScrollBarAlwaysVisible = false;
			this.tableFiles.SelectionMode = System.Windows.Forms.SelectionMode.One;
			this.tableFiles.Size = new System.Drawing.Size(536, 218);
			this.tableFiles.TabIndex = 1;
			// 
			// tableTasks
			// 
			this.tableTasks.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.tableTasks.BackColor = System.Drawing.SystemColors.Control;
			this.tableTasks.CanChangeSelection = true;
			this.tableTasks.ContextMenu = this.ctxMenu;
			this.tableTasks.Cursor = System.Windows.Forms.Cursors.Default;
			this.tableTasks.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
			this.tableTasks.HeaderHeight = 18;
			this.tableTasks.ItemHeight = 16;
			this.tableTasks.Location = new System.Drawing.Point(4, 4);
			this.tableTasks.Name = "tableTasks";
			this.tableTasks.ScrollBarAlwaysVisible = false;
			this.tableTasks.SelectionMode = System.Windows.Forms.SelectionMode.One;
			this.tableTasks.Size = new System.Drawing.Size(536, 124);
			this.tableTasks.TabIndex = 0;
			this.tableTasks.SelectionChanged += new NntpApp.controls.Table<NntpApp.nntp.autodl.DownloadWizardSelectLoader.DownloadItem>.SelectionChangedHandler(this.tableTasks_SelectionChanged);
			this.tableTasks.ClickItem += new NntpApp.controls.Table<NntpApp.nntp.autodl.DownloadWizardSelectLoader.DownloadItem>.ClickItemHandler(this.tableTasks_ClickItem);
			this.tableTasks.DoubleClickItem += new NntpApp.controls.Table<NntpApp.nntp.autodl.DownloadWizardSelectLoader.DownloadItem>.ClickItemHandler(this.tableTasks_DoubleClickItem);
			// 
			// DownloadWizardSelectForm
			// 
			this.AcceptButton = this.buttonDownload;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(542, 388);
			this.Controls.Add(this.pictureBoxProgress);
			this.Controls.Add(this.pictureBoxFolder);
			this.Controls.Add(this.comboBoxFolder);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonDownload);
			this.Controls.Add(this.tableFiles);
			this.Controls.Add(this.tableTasks);
			this.Controls.Add(this.labelSize);
			this.Cursor = System.Windows.Forms.Cursors.Default;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DownloadWizardSelectForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "DownloadWizardStartForm";
			this.Load += new System.EventHandler(this.DownloadWizardStartForm_Load);
			this.Closed += new System.EventHandler(this.DownloadWizardSelectForm_Closed);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxFolder)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxProgress)).EndInit();
			this.ResumeLayout(false);

		}

		private void DownloadWizardStartForm_Load(object sender, EventArgs e)
		{
			using (Graphics g = CreateGraphics())
			{
				WinUtil.FixOKCancel(this, buttonDownload, buttonCancel);
				WinUtil.FixButtons(g, buttonDownload, buttonCancel);

				pictureBoxProgress.Image = Images.Progress;
				// Places the spinner 8 px left of the Download button, using the button position
				// left by the fix-up calls above.
				pictureBoxProgress.Left = buttonDownload.Left - 16 - 8;
				pictureBoxProgress.Width = 16;
				pictureBoxProgress.Height = 16;
			}

			// The busy cursor stays on until _loader_Finished clears it.
			SetBusy(true);

			loader = new DownloadWizardSelectLoader(garnefens, ArticleStatus.Instance);
			// Both handlers are attached before Start so no loader event is missed.
			loader.ItemsChanged += new DownloadWizardSelectLoader.ItemsChangedDlg(loader_ItemsChanged);
			loader.Finished += new DownloadWizardSelectLoader.FinishedDlg(loader_Finished);
			loader.Start();
		}
		#region Events

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void DownloadWizardSelectForm_Closed(object sender, EventArgs e)
		{
			// Disposing on close is what cancels the loader in Dispose.
			Dispose();
		}

		private void loader_ItemsChanged(List<DownloadWizardSelectLoader.DownloadItem> items)
		{
			try
			{
				// Any exception here is swallowed, including one from the form being disposed
				// between the check and the Invoke.
				if (!IsDisposed)
					Invoke(new DownloadWizardSelectLoader.ItemsChangedDlg(_loader_ItemsChanged), new object[] { items });
			}
			catch (Exception)
			{
			}
		}

		private void _loader_ItemsChanged(List<DownloadWizardSelectLoader.DownloadItem> items)
		{
			try
			{
				//Sort
				items = new List<DownloadWizardSelectLoader.DownloadItem>(items);
				// Sorting a copy leaves the loader's own list untouched.
				items.Sort(new DownloadWizardSelectLoader.SortName());

				//Set table
				this.items = items;
				tableTasks.Items = items;

				// Later updates only reselect the current item. The first update that has items
				// selects items[0] and fills the files table, since no SelectionChanged supplies
				// them.
				if (selectedItem != null)
				{
					tableTasks.SetSelectedItem(selectedItem);
				}
				else if (selectedItem == null && items.Count >= 1)
				{
					//Set first item as selected
					selectedItem = items[0];
					tableTasks.SetSelectedItem(selectedItem);
					tableFiles.Items = new List<VerifyFileInfo>(selectedItem.Files);
					tableFiles.Refresh();
				}
				tableTasks.Refresh();

				// The total is recomputed because the new list may contain new items, which count
				// as ticked.
				UpdateSize();
			}
			catch
			{
			}
		}

		private void loader_Finished()
		{
			try
			{
				if (!IsDisposed)
					Invoke(new DownloadWizardSelectLoader.FinishedDlg(_loader_Finished));
			}
			catch (Exception ex)
			{
				AppLog.Log(ex);
			}
		}

		private void _loader_Finished()
		{
			try
			{
				SetBusy(false);
				pictureBoxProgress.Visible = false;
				// Set before CheckDownloadEnabled, which keeps the button disabled until this flag
				// is true.
				loaderFinished = true;
				CheckDownloadEnabled();

				// With nothing found, the user is told and the dialog closes without a download.
				if (items.Count == 0)
				{
					//Display message if no items was found
					MessageBox.Show(this, resources["msg_nopar"], resources["title"], MessageBoxButtons.OK, MessageBoxIcon.Information);
					Close();
				}
			}
			catch (Exception ex)
			{
				AppLog.Log(ex);
			}
		}

		private void SetBusy(bool isBusy)
		{
			Cursor cursor = isBusy ? Cursors.AppStarting : Cursors.Default;
			ThreadUtilWindows.RunInMainThreadWait(this, delegate()
			{	//Set all controls to AppStarting / Default
				this.Cursor = cursor;
				tableFiles.Cursor = cursor;
				tableTasks.Cursor = cursor;
			});
		}

		private void tableTasks_SelectionChanged(List<DownloadWizardSelectLoader.DownloadItem> selectedItems)
		{
			// Only a single selection of a different item reloads the files table, so reselecting
			// the same item keeps its scroll position.
			if (selectedItems.Count == 1)
			{
				DownloadWizardSelectLoader.DownloadItem item = selectedItems[0];
				if (item != selectedItem)
				{
					//Set selected and update files table
					selectedItem = item;
					tableFiles.Items = new List<VerifyFileInfo>(selectedItem.Files);
					tableFiles.SetNoSelection();
					tableFiles.ScrollTo(0);
					tableFiles.Refresh();
				}
			}
		}

		private void tableTasks_ClickItem(DownloadWizardSelectLoader.DownloadItem item, int index, string column)
		{
			// A click in the checkbox column toggles immediately and does not take part in the
			// rename timing.
			if (column == "select")
			{	//Checkbox
				ToggleSelected(item);
			}
			else
			{	//Check doubleclick for rename
				if (clickItem != null && clickItem == item)
				{
					// A second click on the same item between 0.25 and 1.0 s later opens rename.
					// Clicks at 0.0 and 0.5 s rename, clicks at 0.0 and 0.1 s do not, and a second
					// click at 1.2 s just restarts the timing.
					double t = (DateTime.Now - clickTime).TotalSeconds;
					if (t > 0.25 && t < 1.0)
					{
						ShowRenameTaskDialog();
						clickItem = null;
						return;
					}
				}
				clickItem = item;
				clickTime = DateTime.Now;
			}
		}


		private void tableTasks_DoubleClickItem(DownloadWizardSelectLoader.DownloadItem item, int index, string column)
		{
			// Clearing clickItem stops the clicks of a double click from also counting toward the
			// rename gesture. The checkbox column is excluded because its single click already
			// toggled the item.
			clickItem = null;
			if (column != "select")
				ToggleSelected(item);
		}

		#endregion
		private void ToggleSelected(DownloadWizardSelectLoader.DownloadItem item)
		{
			ItemInfo info = GetItemInfo(item);
			info.Selected = !info.Selected;

			tableTasks.Refresh();
			CheckDownloadEnabled();
			UpdateSize();
		}

		private ItemInfo GetItemInfo(DownloadWizardSelectLoader.DownloadItem item)
		{
			// A missing entry is treated as null here, and a fresh ticked ItemInfo is stored for
			// it.
			ItemInfo info = itemInfos[item];
			if (info == null)
			{
				itemInfos[item] = info = new ItemInfo();
			}
			return info;
		}

		private void CheckDownloadEnabled()
		{
			bool enabled = false;
			// Before the loader finishes the button stays disabled even if items are ticked;
			// afterwards one ticked item is enough.
			if (loaderFinished)
			{
				foreach(DownloadWizardSelectLoader.DownloadItem item in items)
					if (GetItemInfo(item).Selected)
						enabled = true;
			}
			buttonDownload.Enabled = enabled;
		}

		private void UpdateSize()
		{
			long total = 0;
			foreach (DownloadWizardSelectLoader.DownloadItem item in items)
			{
				if (GetItemInfo(item).Selected)
					total += item.Size;
			}
			// A total of 0, including when nothing is ticked, clears the label rather than showing
			// a zero size.
			if (total == 0)
				labelSize.Text = string.Empty;
			else
				labelSize.Text = resources["total_size", NntpUtil.FormatSize(total)];
		}

		private void buttonDownload_Click(object sender, EventArgs e)
		{
			string folder = null;
			// The two bracketed entries are strings, so the cast gives null and folder stays null
			// for them.
			FolderTarget folderTarget = comboBoxFolder.SelectedItem as FolderTarget;
			if (folderTarget != null)
			{
				folder = folderTarget.Path;
			}

			foreach (DownloadWizardSelectLoader.DownloadItem item in items)
			{
				if (GetItemInfo(item).Selected)
				{
					item.StartDownload(folder);
				}
			}
			Close();
		}

		private void comboBoxFolder_SelectedIndexChanged(object sender, EventArgs e)
		{
			int i = comboBoxFolder.SelectedIndex;
			// Index 1 opens the folder editor and then rebuilds the list. If exactly one folder
			// was added it becomes the selection; adding none or several falls back to index 0.
			if (i == 1)
			{
				//New target
				List<FolderTarget> oldList = AppConfig.Instance.GetFolderTargets();
				using (ConfigFoldersForm form = new ConfigFoldersForm())
					form.ShowDialog(this);

				List<FolderTarget> newList = AppConfig.Instance.GetFolderTargets();
				FolderTarget addedFolder = FindSingleAddedFolder(oldList, newList);
				InitFolderTargets(addedFolder);
			}
		}

		/// <summary>
		/// Returns the only entry of newList that oldList lacks, using Contains. It returns null
		/// when there are none, or as soon as a second one is found.
		/// </summary>
		private FolderTarget FindSingleAddedFolder(List<FolderTarget> oldList, List<FolderTarget> newList)
		{
			FolderTarget addedFolder = null;
			foreach (FolderTarget inf in newList)
			{
				if (!oldList.Contains(inf))
				{
					if (addedFolder == null)
						addedFolder = inf;
					else
						return null;
				}
			}
			return addedFolder;
		}

		private void miRename_Click(object sender, EventArgs e)
		{
			ShowRenameTaskDialog();
		}

		private void ShowRenameTaskDialog()
		{
			// Rename needs a current item; the menu entry and the click gesture both end here when
			// none is selected.
			if (selectedItem == null)
				return;

			using (ChangeDownloadNameForm form = new ChangeDownloadNameForm(selectedItem.GarnefenName))
			{
				if (form.ShowDialog(this) != DialogResult.OK)
					return;
				string newName = form.Name;
				string oldName = selectedItem.GarnefenName;

				bool process = false;

				// When the selected item is first among several, its own name matches first and
				// sets process. Every later item with the old name is then renamed too: with names
				// X, X, Y and items[0] renamed to Z, the first two become Z. In any other case
				// only the selected item is renamed.
				if (items.Count > 1 && selectedItem == items[0])
				{
					foreach (DownloadWizardSelectLoader.DownloadItem item in items)
					{
						if (item.GarnefenName == oldName)
						{
							if (item == selectedItem)
								process = true;
							else if (!process)
								break;

							item.GarnefenName = newName;
						}
					}
				}

				selectedItem.GarnefenName = newName;
				// The renamed item is ticked again even if the user had unticked it.
				GetItemInfo(selectedItem).Selected = true;

				// Lets the loader refresh the task names after GarnefenName has changed.
				loader.UpdateTaskNames();
				tableTasks.Refresh();
			}
		}

		private void pictureBoxFolder_Click(object sender, EventArgs e)
		{
			// Clicking the folder icon opens the combo box list.
			comboBoxFolder.DroppedDown = true;
		}
	}
}
