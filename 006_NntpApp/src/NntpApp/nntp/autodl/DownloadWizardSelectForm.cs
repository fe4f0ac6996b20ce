/*
 * Shows the download items that a DownloadWizardSelectLoader builds for one or more Garnefen
 * objects, lets the user tick items, rename groups and choose a target folder, and starts the
 * download of each ticked item when OK is pressed. The loader is started in Load, and its
 * ItemsChanged and Finished callbacks are marshalled onto the UI thread with Invoke before they
 * touch controls. Each item's ticked state lives in badMap, created lazily by getBft with ok set
 * to true, so every item starts ticked. Rendering, totals, the OK button state and the download
 * loop all read that same map over the sorted items list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using NntpApp.nntp;
using NntpApp.nntp.verify;
using NntpApp.controls;
using NntpApp.forms;
using NntpApp.util;

namespace NntpApp.nntp.autodl {
	public class DownloadWizardSelectForm : Form {
		private static XResource res = new XResource("NntpApp.nntp.autodl.Res.DownloadWizardSelectForm");

		/// <summary>
		/// Sorted copy of the loader's latest list, replaced by ItemsChangedMain; the totals, the
		/// OK button, the download loop and RenameGroup all iterate it.
		/// </summary>
		private List<DownloadWizardSelectLoader.DownloadItem> items = new List<DownloadWizardSelectLoader.DownloadItem>();
		private List<Garnefen> garnefens = null;
		private DownloadWizardSelectLoader loader = null;
		/// <summary>
		/// Item whose files fill tableFiles and which RenameGroup acts on.
		/// </summary>
		private DownloadWizardSelectLoader.DownloadItem curItem = null;
		/// <summary>
		/// Ticked state per item; entries appear only through getBft.
		/// </summary>
		private NntpApp.util.Map<DownloadWizardSelectLoader.DownloadItem, BadFilesTracker> badMap = new NntpApp.util.Map<DownloadWizardSelectLoader.DownloadItem, BadFilesTracker>();
		/// <summary>
		/// Set by FinishedMain; the OK button stays disabled until it is true.
		/// </summary>
		private bool finishedLoading = false;

		private Button buttonOK;
		private Button buttonCancel;
		private TableDownloadWizardSelectLoaderDownloadItem tableItems;
		private TableVerifyFileInfo tableFiles;
		private Label labelTotalSize;
		private ComboBox comboBoxDownloadFolder;
		private PictureBox pictureFolder;
		private ContextMenu popupRight;
		private MenuItem menuItemRenameGroup;
		private PictureBox pictureLoading;

		// used to avoid the double click editing
		private DownloadWizardSelectLoader.DownloadItem clickItem = null;
		/// <summary>
		/// Time of the last single click on clickItem, compared against the next click to detect a
		/// slow second click.
		/// </summary>
		private DateTime clickItemTime = DateTime.Now;
		private System.ComponentModel.Container components = null;

		public DownloadWizardSelectForm(Garnefen garnefen) : this(new List<Garnefen>() { garnefen }) {
		}

		/// <summary>
		/// InitializeComponent has to run first because the following lines set text and images on
		/// the controls it creates; the loader is not started until Load.
		/// </summary>
		public DownloadWizardSelectForm(List<Garnefen> garnefens) {
			InitializeComponent();

			Icon = ZalraDor.AppIcon;
			buttonCancel.Text = res.Cancel;
			WinUtil.Translate(res, new Control[] { buttonOK });
			menuItemRenameGroup.Text = res["RenameGroupDots"];

			this.Text = res.Title;

			labelTotalSize.Text = "";

			this.garnefens = garnefens;
			InitFolder(null);
			pictureFolder.Image = NntpApp.Images.Folder;

			InitTableItems();
			InitFiles();

			WinUtil.InitColors(this);
		}

		#region Misc

		/// <summary>
		/// Index 0 is the default entry and index 1 opens the folder configuration dialog (see
		/// comboBoxDownloadFolder_SelectedIndexChanged); the configured targets follow from index
		/// 2. Both placeholders are strings, not FolderTarget objects.
		/// </summary>
		private void InitFolder(FolderTarget select) {
			comboBoxDownloadFolder.Items.Clear();
			comboBoxDownloadFolder.Items.Add(@"<" + res["Default"] + @">\");
			comboBoxDownloadFolder.Items.Add(@"<" + res["FolderTargetsSelect"] + @">");
			foreach (FolderTarget ft in NntpApp.nntp.AppConfig.Instance.GetFolderTargets()) {
				comboBoxDownloadFolder.Items.Add(ft);
			}
			if (select != null) {
				comboBoxDownloadFolder.SelectedItem = select;
			} else {
				comboBoxDownloadFolder.SelectedIndex = 0;
			}
		}

		private void InitTableItems() {
			// The checkbox column draws its image from the item's ok flag.
			TableDownloadWizardSelectLoaderDownloadItem.Column colCheck = tableItems.AddColumn("", "", 20);
			colCheck.AddImage(new TableDownloadWizardSelectLoaderDownloadItem.GetImage(getCheckImage), 20);
			colCheck.ShowSortArrow = false;
			colCheck.CanSort = false;
			colCheck.MaxWidth = 30;

			TableDownloadWizardSelectLoaderDownloadItem.Column colName = tableItems.AddColumn("Name", "NameColumn", 380);
			colName.CanSort = false;
			colName.AddImage(new TableDownloadWizardSelectLoaderDownloadItem.GetImage(getGarnefenImage), 20);
			colName.AddTextStyle(new TableDownloadWizardSelectLoaderDownloadItem.GetTextStyle(getNameTextStyle));

			TableDownloadWizardSelectLoaderDownloadItem.Column colSize = tableItems.AddSizeColumn("Size", "SizeColumn", new TableDownloadWizardSelectLoaderDownloadItem.GetTextStyle(getSizeTextStyle), 60);
			colSize.CanSort = false;

			TableDownloadWizardSelectLoaderDownloadItem.Column colFiles = tableItems.AddCountColumn("NumFiles", "NumFilesColumn", new TableDownloadWizardSelectLoaderDownloadItem.GetTextStyle(getNumFilesTextStyle), 60);
			colFiles.CanSort = false;

			tableItems.CaptureFocus = false;
			tableItems.Localize(res, "TableItems");
		}

		private void InitFiles() {
			TableVerifyFileInfo.Column colCheck = tableFiles.AddColumn("", "", 20);
			colCheck.AddImage(new TableVerifyFileInfo.GetImage(GetFileImage), 20);
			colCheck.CanSort = false;

			TableVerifyFileInfo.Column colName = tableFiles.AddColumn("", "NameColumn", 430);
			colName.AddText(new TableVerifyFileInfo.GetText(GetFilename));
			colName.CanSort = false;

			TableVerifyFileInfo.Column colSize = tableFiles.AddSizeColumn("Size", "SizeColumn", new TableVerifyFileInfo.GetTextStyle(GetFileSize), 60);
			colSize.CanSort = false;

			// Overrides the designer's single selection so several files can be selected.
			tableFiles.SelectionMode = SelectionMode.MultiExtended;
			tableFiles.CaptureFocus = false;
			tableFiles.Localize(res, "TableFiles");
		}

		private Image getCheckImage(DownloadWizardSelectLoader.DownloadItem di) {
			BadFilesTracker bft = getBft(di);
			return bft.ok ? NntpApp.Images.CheckboxOn : NntpApp.Images.CheckboxOff;
		}

		/// <summary>
		/// Unticked items are drawn in dim gray.
		/// </summary>
		private XTextStyle getNameTextStyle(DownloadWizardSelectLoader.DownloadItem di) {
			XTextStyle xts = new XTextStyle(di.Name);
			if (!getBft(di).ok) {
				xts.Color = XColor.DimGray;
			}
			return xts;
		}

		private XTextStyle getSizeTextStyle(DownloadWizardSelectLoader.DownloadItem di) {
			return NntpUtil.FormatSizeStyle(di.Size);
		}

		private XTextStyle getNumFilesTextStyle(DownloadWizardSelectLoader.DownloadItem di) {
			XTextStyle xts = new XTextStyle(di.NumFiles.ToString());
			xts.Align = 1;
			return xts;
		}

		private Image GetFileImage(VerifyFileInfo vfi) {
			return NntpApp.Images.Get(NntpUtil.GetFileIcon(vfi.Filename));
		}

		private string GetFilename(VerifyFileInfo vfi) {
			return vfi.Filename;
		}

		private XTextStyle GetFileSize(VerifyFileInfo vfi) {
			return NntpUtil.FormatSizeStyle(vfi.Size);
		}

		#endregion // Misc

		#region Dispose

		/// <summary>
		/// Cancelling the loader here stops its callbacks from reaching a form that is going away.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (loader != null) {
					loader.Cancel();
					loader = null;
				}
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#endregion // Dispose

		#region Component Designer generated code

		private void InitializeComponent() {
			this.popupRight = new ContextMenu();
			this.menuItemRenameGroup = new MenuItem();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.labelTotalSize = new System.Windows.Forms.Label();
			this.comboBoxDownloadFolder = new System.Windows.Forms.ComboBox();
			this.pictureFolder = new System.Windows.Forms.PictureBox();
			this.pictureLoading = new System.Windows.Forms.PictureBox();
			this.tableFiles = new NntpApp.controls.TableVerifyFileInfo();
			this.tableItems = new NntpApp.controls.TableDownloadWizardSelectLoaderDownloadItem();
			((System.ComponentModel.ISupportInitialize)(this.pictureFolder)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureLoading)).BeginInit();
			this.SuspendLayout();
			this.popupRight.MenuItems.AddRange(new MenuItem[] {
																  this.menuItemRenameGroup});
			this.menuItemRenameGroup.Index = 0;
			this.menuItemRenameGroup.Shortcut = System.Windows.Forms.Shortcut.F2;
			this.menuItemRenameGroup.Text = "RenameGroup";
			this.menuItemRenameGroup.Click += new EventHandler(menuItemRenameGroup_Click);

			this.buttonOK.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right));
			this.buttonOK.Enabled = false;
			this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonOK.Location = new System.Drawing.Point(377, 356);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(76, 23);
			this.buttonOK.TabIndex = 2;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new EventHandler(buttonOK_Click);

			this.buttonCancel.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right));
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonCancel.Location = new System.Drawing.Point(459, 356);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(79, 23);
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.Click += new EventHandler(buttonCancel_Click);

			this.labelTotalSize.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Left));
			this.labelTotalSize.Location = new System.Drawing.Point(173, 356);
			this.labelTotalSize.Name = "labelTotalSize";
			this.labelTotalSize.Size = new System.Drawing.Size(124, 23);
			this.labelTotalSize.TabIndex = 4;
			this.labelTotalSize.Text = "<size>";
			this.labelTotalSize.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;

			this.comboBoxDownloadFolder.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Left));
			this.comboBoxDownloadFolder.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxDownloadFolder.Location = new System.Drawing.Point(29, 356);
			this.comboBoxDownloadFolder.Name = "comboBoxDownloadFolder";
			this.comboBoxDownloadFolder.Size = new System.Drawing.Size(128, 21);
			this.comboBoxDownloadFolder.TabIndex = 5;
			this.comboBoxDownloadFolder.SelectedIndexChanged += new EventHandler(comboBoxDownloadFolder_SelectedIndexChanged);

			this.pictureFolder.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Left));
			this.pictureFolder.Location = new System.Drawing.Point(9, 359);
			this.pictureFolder.Name = "pictureFolder";
			this.pictureFolder.Size = new System.Drawing.Size(16, 16);
			this.pictureFolder.TabIndex = 6;
			this.pictureFolder.TabStop = false;
			this.pictureFolder.Click += new EventHandler(pictureFolder_Click);

			this.pictureLoading.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right));
			this.pictureLoading.Location = new System.Drawing.Point(350, 359);
			this.pictureLoading.Name = "pictureLoading";
			this.pictureLoading.Size = new System.Drawing.Size(16, 16);
			this.pictureLoading.TabIndex = 7;
			this.pictureLoading.TabStop = false;

			this.tableFiles.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right));
			this.tableFiles.BackColor = System.Drawing.SystemColors.Control;
			this.tableFiles.CanChangeSelection = true;
			this.tableFiles.Cursor = System.Windows.Forms.Cursors.Default;
			this.tableFiles.Font = new System.Drawing.Font("Segoe UI", 8.25F);
			this.tableFiles.HeaderHeight = 18;
			this.tableFiles.ItemHeight = 16;
			this.tableFiles.Location = new System.Drawing.Point(4, 132);
			this.tableFiles.Name = "tableFiles";
			this.tableFiles.ScrollBarAlwaysVisible = false;
			this.tableFiles.SelectionMode = System.Windows.Forms.SelectionMode.One;
			this.tableFiles.Size = new System.Drawing.Size(536, 218);
			this.tableFiles.TabIndex = 1;

			this.tableItems.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right));
			this.tableItems.BackColor = System.Drawing.SystemColors.Control;
			this.tableItems.CanChangeSelection = true;
			this.tableItems.ContextMenu = this.popupRight;
			this.tableItems.Cursor = System.Windows.Forms.Cursors.Default;
			this.tableItems.Font = new System.Drawing.Font("Segoe UI", 8.25F);
			this.tableItems.HeaderHeight = 18;
			this.tableItems.ItemHeight = 16;
			this.tableItems.Location = new System.Drawing.Point(4, 4);
			this.tableItems.Name = "tableItems";
			this.tableItems.ScrollBarAlwaysVisible = false;
			this.tableItems.SelectionMode = System.Windows.Forms.SelectionMode.One;
			this.tableItems.Size = new System.Drawing.Size(536, 124);
			this.tableItems.TabIndex = 0;
			this.tableItems.SelectionChanged += new TableDownloadWizardSelectLoaderDownloadItem.SelectionChangedHandler(tableItems_SelectionChanged);
			this.tableItems.ClickItem += new TableDownloadWizardSelectLoaderDownloadItem.ClickItemHandler(tableItems_ClickItem);
			this.tableItems.DoubleClickItem += new TableDownloadWizardSelectLoaderDownloadItem.ClickItemHandler(tableItems_DoubleClickItem);

			this.AcceptButton = this.buttonOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(542, 388);
			this.Controls.Add(this.pictureLoading);
			this.Controls.Add(this.pictureFolder);
			this.Controls.Add(this.comboBoxDownloadFolder);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.tableFiles);
			this.Controls.Add(this.tableItems);
			this.Controls.Add(this.labelTotalSize);
			this.Cursor = System.Windows.Forms.Cursors.Default;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DownloadWizardSelectForm";
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Download Wizard";
			this.Load += new System.EventHandler(this.DownloadWizardSelectForm_Load);
			this.Closed += new System.EventHandler(this.DownloadWizardSelectForm_Closed);
			((System.ComponentModel.ISupportInitialize)(this.pictureFolder)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureLoading)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion // Component Designer generated code

		#region Loading

		/// <summary>
		/// The spinner sits 16 px wide with an 8 px gap left of OK, e.g. OK at Left 377 puts it at
		/// 353. The loader starts here rather than in the constructor, so the window handle exists
		/// before its callbacks call Invoke.
		/// </summary>
		private void DownloadWizardSelectForm_Load(object sender, EventArgs e) {
			using (Graphics g = CreateGraphics()) {
				WinUtil.FixOKCancel(this, buttonOK, buttonCancel);
				WinUtil.FixButtons(g, new Button[] { buttonOK, buttonCancel });

				pictureLoading.Image = NntpApp.Images.Progress;
				pictureLoading.Left = (buttonOK.Left - 16) - 8;
				pictureLoading.Width = 16;
				pictureLoading.Height = 16;
			}
			SetCursor(true);

			loader = new DownloadWizardSelectLoader(garnefens);
			loader.ItemsChanged += new DownloadWizardSelectLoader.ItemsChangedDlg(ItemsChanged);
			loader.Finished += new DownloadWizardSelectLoader.FinishedDlg(Finished);
			loader.Start();
		}

		private void buttonCancel_Click(object sender, EventArgs e) {
			Close();
		}

		/// <summary>
		/// Disposing on close also cancels the loader through Dispose.
		/// </summary>
		private void DownloadWizardSelectForm_Closed(object sender, EventArgs e) {
			Dispose();
		}

		#endregion // Loading

		#region Items

		/// <summary>
		/// Loader callback; it is skipped once the form is disposed, and any exception from Invoke
		/// is discarded.
		/// </summary>
		private void ItemsChanged(List<DownloadWizardSelectLoader.DownloadItem> items) {
			try {
				if (!IsDisposed) {
					Invoke(new DownloadWizardSelectLoader.ItemsChangedDlg(ItemsChangedMain), items);
				}
			} catch (Exception) {
			}
		}

		/// <summary>
		/// The list is copied before sorting so the loader's own list keeps its order. On the first
		/// non-empty batch the first item becomes curItem and its files are shown; later batches
		/// only restore the selection of curItem.
		/// </summary>
		private void ItemsChangedMain(List<DownloadWizardSelectLoader.DownloadItem> items) {
			try {
				items = new List<DownloadWizardSelectLoader.DownloadItem>(items);
				items.Sort(new DownloadWizardSelectLoader.SortName());
				this.items = items;
				tableItems.Items = items;
				if (curItem != null) {
					tableItems.SetSelectedItem(curItem);
				} else if (curItem == null && items.Count >= 1) {
					curItem = items[0];
					tableItems.SetSelectedItem(curItem);
					tableFiles.Items = new List<VerifyFileInfo>(curItem.Files);
					tableFiles.Refresh();
				}
				tableItems.Refresh();
				UpdateTotal();
			} catch {
			}
		}

		/// <summary>
		/// Unlike ItemsChanged, exceptions here are logged.
		/// </summary>
		private void Finished() {
			try {
				if (!IsDisposed) {
					this.Invoke(new DownloadWizardSelectLoader.FinishedDlg(FinishedMain));
				}
			} catch (Exception e) {
				AppLog.Log(e);
			}
		}

		/// <summary>
		/// Stops the busy cursor and spinner, lets the OK button enable, and closes the dialog with
		/// a message if loading produced no items.
		/// </summary>
		private void FinishedMain() {
			try {
				SetCursor(false);
				pictureLoading.Visible = false;
				finishedLoading = true;
				UpdateButtonOK();
				if (items.Count == 0) {
					MessageBox.Show(this, res["NoFilesToDownload"], res["NoFilesTitle"],
						MessageBoxButtons.OK, MessageBoxIcon.Information);
					Close();
				}
			} catch (Exception e) {
				AppLog.Log(e);
			}
		}

		/// <summary>
		/// Runs on the main thread and waits for it; AppStarting is shown while busy.
		/// </summary>
		private void SetCursor(bool busy) {
			ThreadUtilWindows.RunInMainThreadWait(this, new ThreadStart(delegate {
				Cursor cursor = !busy ? Cursors.Default : Cursors.AppStarting;
				this.Cursor = cursor;
				tableFiles.Cursor = cursor;
				tableItems.Cursor = cursor;
			}));
		}

		#endregion // Items

		#region Selecting/clicking items

		/// <summary>
		/// Acts only when exactly one item is selected; selecting the item already shown leaves the
		/// file list, its selection and its scroll position alone.
		/// </summary>
		private void tableItems_SelectionChanged(List<DownloadWizardSelectLoader.DownloadItem> selectedItems) {
			if (selectedItems.Count == 1) {
				DownloadWizardSelectLoader.DownloadItem selItem = selectedItems[0];
				if (selItem != curItem) {
					curItem = selItem;
					tableFiles.Items = new List<VerifyFileInfo>(curItem.Files);
					tableFiles.SetNoSelection();
					tableFiles.ScrollTo(0);
					tableFiles.Refresh();
				}
			}
		}

		/// <summary>
		/// A click in the Name column toggles the item. In other columns a second click on the same
		/// item between 0.25 and 1.0 s after the first opens the rename dialog: clicks at 0 and 0.6
		/// s rename, while clicks at 0 and 1.2 s (or 0 and 0.1 s) only restart the timer from the
		/// second click.
		/// </summary>
		private void tableItems_ClickItem(DownloadWizardSelectLoader.DownloadItem item, int row, string column) {
			if (column == "Name") {
				ToggleItem(item);
			} else {
				if (clickItem != null && clickItem == item) {
					double s = (DateTime.Now - clickItemTime).TotalSeconds;
					if (s > (0.25) && s < (1.0)) {
						RenameGroup();
						clickItem = null;
						return;
					}
				}
				clickItem = item;
				clickItemTime = DateTime.Now;
			}
		}

		/// <summary>
		/// Clearing clickItem keeps the clicks of a double click from being read as a slow second
		/// click; a double click toggles only outside the Name column.
		/// </summary>
		private void tableItems_DoubleClickItem(DownloadWizardSelectLoader.DownloadItem item, int row, string column) {
			clickItem = null;  // avoid the double click editor
			if (column != "Name") {
				ToggleItem(item);
			}
		}

		/// <summary>
		/// Flips the item's ticked state and refreshes everything that depends on it: the table,
		/// the OK button and the total.
		/// </summary>
		private void ToggleItem(DownloadWizardSelectLoader.DownloadItem item) {
			BadFilesTracker bft = getBft(item);
			bft.ok = !bft.ok;
			tableItems.Refresh();
			UpdateButtonOK();
			UpdateTotal();
		}

		/// <summary>
		/// A null from badMap is treated as no entry, and a new tracker (ticked) is stored.
		/// </summary>
		private BadFilesTracker getBft(DownloadWizardSelectLoader.DownloadItem item) {
			BadFilesTracker bft = badMap[item];
			if (bft == null) {
				badMap[item] = bft = new BadFilesTracker();
			}
			return bft;
		}

		/// <summary>
		/// Enabled only after loading has finished and at least one item is ticked.
		/// </summary>
		private void UpdateButtonOK() {
			bool on = false;
			if (finishedLoading) {
				foreach (DownloadWizardSelectLoader.DownloadItem item in items) {
					if (getBft(item).ok) {
						on = true;
					}
				}
			}
			buttonOK.Enabled = on;
		}

		#endregion // Selecting/clicking items

		#region Totals

		/// <summary>
		/// Sums the sizes of ticked items; a zero total clears the label, even when ticked items
		/// exist but all have size 0.
		/// </summary>
		private void UpdateTotal() {
			long size = 0;
			foreach (DownloadWizardSelectLoader.DownloadItem item in items) {
				if (getBft(item).ok) {
					size += item.Size;
				}
			}
			if (size == 0) {
				labelTotalSize.Text = "";
			} else {
				labelTotalSize.Text = res["TotalSize", NntpUtil.FormatSize(size)];
			}
		}

		#endregion // Totals

		#region OK button

		/// <summary>
		/// Only a FolderTarget entry gives a path; with either placeholder selected, downFolder
		/// stays null and is passed as null to StartDownload. Downloads start in sorted list order.
		/// </summary>
		private void buttonOK_Click(object sender, EventArgs e) {
			string downFolder = null;
			FolderTarget combitem = comboBoxDownloadFolder.SelectedItem as FolderTarget;
			if (combitem != null) {
				downFolder = combitem.Path;
			}

			foreach (DownloadWizardSelectLoader.DownloadItem item in items) {
				if (getBft(item).ok) {
					item.StartDownload(downFolder);
				}
			}
			Close();
		}

		#endregion // OK button

		#region More folder targets

		/// <summary>
		/// Choosing index 1 opens the folder configuration dialog, then rebuilds the combo box and
		/// selects the one newly added target or, failing that, the default. When InitFolder
		/// selects index 0, this handler runs again but does nothing.
		/// </summary>
		private void comboBoxDownloadFolder_SelectedIndexChanged(object sender, EventArgs e) {
			int index = comboBoxDownloadFolder.SelectedIndex;
			if (index == 1) {
				List<FolderTarget> oldList = NntpApp.nntp.AppConfig.Instance.GetFolderTargets();
				using (ConfigFoldersForm dlg = new ConfigFoldersForm()) {
					dlg.ShowDialog(this);
				}
				{
					List<FolderTarget> newList = NntpApp.nntp.AppConfig.Instance.GetFolderTargets();
					FolderTarget newFT = NewFolderTarget(oldList, newList);
					this.InitFolder(newFT);
				}
			}
		}

		/// <summary>
		/// Returns the single target in newList that oldList does not contain (by Contains), or
		/// null when there is none or more than one. E.g. old {A,B}, new {A,B,C} gives C; new
		/// {A,C,D} gives null.
		/// </summary>
		private FolderTarget NewFolderTarget(List<FolderTarget> oldList, List<FolderTarget> newList) {
			FolderTarget result = null;
			foreach (FolderTarget ft in newList) {
				if (!oldList.Contains(ft)) {
					if (result == null) {
						result = ft;
					} else {
						return null;
					}
				}
			}
			return result;
		}

		#endregion // More folder targets

		#region Change name

		private void menuItemRenameGroup_Click(object sender, EventArgs e) {
			RenameGroup();
		}

		/// <summary>
		/// When curItem is the first of several items, every item with the same old name gets the
		/// new name; otherwise only curItem is renamed. The renamed item is ticked again and the
		/// loader is told to refresh its task names.
		/// </summary>
		private void RenameGroup() {
			if (curItem == null) {
				return;
			}

			using (ChangeDownloadNameForm dlg = new ChangeDownloadNameForm(curItem.GarnefenName)) {
				if (dlg.ShowDialog(this) != DialogResult.OK) {
					return;
				}

				string newName = dlg.Name;
				string oldName = curItem.GarnefenName;

				bool editRest = false;
				if (items.Count > 1 && curItem == items[0]) {
					foreach (DownloadWizardSelectLoader.DownloadItem item in items) {
						if (item.GarnefenName == oldName) {
							if (item == curItem) {
								editRest = true;
							} else if (!editRest) {
								break;
							}
							item.GarnefenName = newName;
						}
					}
				}

				// just in case
				curItem.GarnefenName = newName;
				getBft(curItem).ok = true;

				loader.UpdateTaskNames();
				tableItems.Refresh();
			}
		}

		#endregion // Change name

		#region Download folder

		private void pictureFolder_Click(object sender, EventArgs e) {
			comboBoxDownloadFolder.DroppedDown = true;
		}

		/// <summary>
		/// Unticked items get a cached grayscale copy of the folder image.
		/// </summary>
		private Image getGarnefenImage(DownloadWizardSelectLoader.DownloadItem di) {
			if (getBft(di).ok) {
				return NntpApp.Images.Folder;
			} else {
				return GraphicsUtil.CreateGrayscaleImageCached(NntpApp.Images.Folder);
			}
		}

		#endregion // Download folder

		#region BadFilesTracker class

		/// <summary>
		/// ok true means the item is included in the total and downloaded on OK.
		/// </summary>
		private class BadFilesTracker {
			public bool ok = true;
		}

		#endregion
	}
}
