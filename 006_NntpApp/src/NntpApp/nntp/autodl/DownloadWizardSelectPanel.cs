/*
 * Lists the download items that a background loader finds for one Garnefen, lets the user tick
 * items and pick a target folder, starts the downloads and then shows their progress. Open stores
 * the Garnefen and starts the loader, whose ItemsChanged and Finished events are passed to the UI
 * thread through Invoke, where UpdateItems and OnLoadFinished refresh the tables. Tick state is
 * kept per item in itemStates, and every item starts ticked. The download button enables only
 * after loading ends, while at least one item is ticked and before downloads start. After
 * StartDownloads the panel is locked, and a 500 ms timer polls the started tasks for status and
 * progress.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.controls;
using NntpApp.nntp;
using NntpApp.nntp.verify;
using NntpApp.par;
using NntpApp.util;
using System.Threading;
using System.ComponentModel;

namespace NntpApp.nntp.autodl
{
	public class DownloadWizardSelectPanel : UserControl
	{
		/// <summary>
		/// Localized strings, looked up by key, for labels, menus, table headers and messages.
		/// </summary>
		private static XResource resources = new XResource("LDocTaskList");
		private Garnefen garnefen = null;
		/// <summary>
		/// Item whose files fill fileTable and which a rename acts on; once set it stays set across
		/// later loader updates.
		/// </summary>
		private DownloadWizardSelectLoader.DownloadItem currentItem = null;
		/// <summary>
		/// Sorted copy of the loader's latest list, replaced as a whole on each update.
		/// </summary>
		private List<DownloadWizardSelectLoader.DownloadItem> items = new List<DownloadWizardSelectLoader.DownloadItem>();
		/// <summary>
		/// Filled lazily by GetState, so items never shown or counted have no entry.
		/// </summary>
		private Map<DownloadWizardSelectLoader.DownloadItem, DownloadWizardSelectPanel.ItemState> itemStates = new Map<DownloadWizardSelectLoader.DownloadItem, DownloadWizardSelectPanel.ItemState>();
		private DownloadWizardSelectLoader loader = null;
		/// <summary>
		/// Together with lastClickTime, detects a slow second click on the same item, which starts
		/// a rename.
		/// </summary>
		private DownloadWizardSelectLoader.DownloadItem lastClickedItem = null;
		private DateTime lastClickTime = DateTime.Now;
		private bool loadFinished = false;
		/// <summary>
		/// Once true, ticking, renaming and starting downloads again are all blocked.
		/// </summary>
		private bool downloadStarted = false;
		/// <summary>
		/// Tasks started from this panel, without duplicates, polled by the progress timer.
		/// </summary>
		private List<DownloadTask> tasks = new List<DownloadTask>();
		private IContainer components = null;
		private PictureBox busyPicture;
		private PictureBox folderPicture;
		private ComboBox folderCombo;
		private Button downloadButton;
		private Label statusLabel;
		private TableVerifyFileInfo fileTable;
		private TableDownloadWizardSelectLoaderDownloadItem itemTable;
		private System.Windows.Forms.Timer progressTimer;
		private XProgressControl progressBar;
		private Label progressLabel;
		private ContextMenuStrip itemContextMenu;
		private ToolStripMenuItem renameMenuItem;

		/// <summary>
		/// InitializeComponent must run first so the controls exist before they are translated and
		/// filled. FillFolderTargets(null) selects the placeholder entry at index 0, and the
		/// Disposed handler cancels a loader that is still running.
		/// </summary>
		public DownloadWizardSelectPanel()
		{
			InitializeComponent();
			NntpApp.util.WinUtil.Translate(resources, new Control[] { downloadButton });
			renameMenuItem.Text = resources["int205"];
			renameMenuItem.Image = NntpApp.Images.Rename;
			statusLabel.Text = "";
			FillFolderTargets(null);
			folderPicture.Image = NntpApp.Images.Folder;
			InitItemTable();
			InitFileTable();
			NntpApp.util.WinUtil.InitColors(this);
			this.Disposed += new EventHandler(Panel_Disposed);
		}

		public void Open(Garnefen garnefen)
		{
			this.garnefen = garnefen;
			StartLoader();
		}
		/// <summary>
		/// Index 0 is a placeholder string, not a FolderTarget, so StartDownloads passes a null
		/// path when it is chosen; index 1 opens the folder setup dialog. Setting the selection
		/// here raises SelectedIndexChanged, but never with index 1, so the dialog does not reopen.
		/// </summary>
		private void FillFolderTargets(FolderTarget selected)
		{
			folderCombo.Items.Clear();
			folderCombo.Items.Add("<" + resources["int239"] + ">");
			folderCombo.Items.Add("<" + resources["int240"] + "...>");
			foreach (FolderTarget target in AppConfig.Instance.GetFolderTargets())
			{
				folderCombo.Items.Add(target);
			}
			if (selected != null)
			{
				folderCombo.SelectedItem = selected;
			}
			else
			{
				folderCombo.SelectedIndex = 0;
			}
		}
		private void InitItemTable()
		{
			Table<DownloadWizardSelectLoader.DownloadItem>.Column column = itemTable.AddColumn("", "", 20);
			column.AddImage (GetCheckImage, 20);
			column.ShowSortArrow = false;
			column.CanSort = false;
			column.MaxWidth = 30;
			// Name column, whose folder icon and text colour follow the item's tick state.
			column = itemTable.AddColumn("", "int244", 380);
			column.CanSort = false;
			column.AddImage (GetFolderImage, 20);
			column.AddTextStyle(GetNameStyle);
			column = itemTable.AddSizeColumn("int216", "int217", GetSizeStyle, 60);
			column.CanSort = false;
			column = itemTable.AddCountColumn("int218", "int219", GetCountStyle, 60);
			column.CanSort = false;
			// Narrow last column that cannot be moved or sorted.
			column = itemTable.AddColumn("", "", 10);
			column.CanMove = false;
			column.CanSort = false;
			itemTable.CaptureFocus = false;
			itemTable.Localize(resources, "int243");
		}
		private void InitFileTable()
		{
			Table<VerifyFileInfo>.Column column = fileTable.AddColumn("", "", 20);
			column.AddImage (GetFileImage, 20);
			column.CanSort = false;
			column = fileTable.AddColumn("int194", "int187", 430);
			column.AddText (GetFileName);
			column.CanSort = false;
			column = fileTable.AddSizeColumn("int197", "int198", GetFileSizeStyle, 60);
			column.CanSort = false;
			fileTable.SelectionMode = SelectionMode.MultiExtended;
			fileTable.CaptureFocus = false;
			fileTable.Localize(resources, "int324");
		}
		private System.Drawing.Image GetCheckImage(DownloadWizardSelectLoader.DownloadItem item)
		{
			if (GetState(item).Selected)
			{
				return NntpApp.Images.CheckboxOn;
			}
			return NntpApp.Images.CheckboxOff;
		}
		private System.Drawing.Image GetFolderImage(DownloadWizardSelectLoader.DownloadItem item)
		{
			if (GetState(item).Selected)
			{
				return NntpApp.Images.Folder;
			}
			// Unticked items get a grey version of the folder icon, taken from a cache rather than
			// rebuilt on every paint.
			return GraphicsUtil.CreateGrayscaleImageCached(NntpApp.Images.Folder);
		}
		private XTextStyle GetNameStyle(DownloadWizardSelectLoader.DownloadItem item)
		{
			XTextStyle style = new XTextStyle(item.Name);
			if (!GetState(item).Selected)
			{
				style.Color = XColor.DimGray;
			}
			return style;
		}
		private XTextStyle GetSizeStyle(DownloadWizardSelectLoader.DownloadItem item)
		{
			return NntpUtil.FormatSizeStyle(item.Size);
		}
		private XTextStyle GetCountStyle(DownloadWizardSelectLoader.DownloadItem item)
		{
			XTextStyle style = new XTextStyle(item.NumFiles.ToString());
			style.Align = TextAlign.Center;
			return style;
		}
		/// <summary>
		/// Missing or null entries are created on first use with Selected true, so any item counts
		/// as ticked until toggled.
		/// </summary>
		private DownloadWizardSelectPanel.ItemState GetState(DownloadWizardSelectLoader.DownloadItem item)
		{
			DownloadWizardSelectPanel.ItemState state = this.itemStates[item];
			if (state == null)
			{
				this.itemStates[item] = state = new DownloadWizardSelectPanel.ItemState();
			}
			return state;
		}
		private System.Drawing.Image GetFileImage(VerifyFileInfo file)
		{
			return Images.Get(NntpUtil.GetFileIcon(file.Filename));
		}
		private string GetFileName(VerifyFileInfo file)
		{
			return file.Filename;
		}
		private XTextStyle GetFileSizeStyle(VerifyFileInfo file)
		{
			return NntpUtil.FormatSizeStyle(file.Size);
		}
		private void Panel_Load(object sender, EventArgs e)
		{
			// downloadButton.Right is read after FixLayout, so the status label sits 20 px past
			// the button's final position.
			using (Graphics graphics = base.CreateGraphics())
			{
				WinUtil.FixButtons(graphics, new Button[] { downloadButton });
				WinUtil.FixLayout(graphics, new object[]
				{
					folderPicture,
					4,
					folderCombo,
					20,
					downloadButton
				});
				statusLabel.Left = downloadButton.Right + 20;
			}
		}
		private void FolderPicture_Click(object sender, EventArgs e)
		{
			folderCombo.DroppedDown = true;
		}
		private void FolderCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			int index = folderCombo.SelectedIndex;
			// Index 1 is the setup entry. The targets are read before and after the dialog so a
			// single newly added target can be selected; otherwise the list is refilled with index
			// 0 selected, which moves the selection off the setup entry.
			if (index == 1)
			{
				List<FolderTarget> oldTargets = AppConfig.Instance.GetFolderTargets();
				using (ConfigFoldersForm form = new ConfigFoldersForm())
				{
					form.ShowDialog(this);
				}
				List<FolderTarget> newTargets = AppConfig.Instance.GetFolderTargets();
				FolderTarget added = this.FindAddedTarget(oldTargets, newTargets);
				this.FillFolderTargets(added);
			}
		}
		/// <summary>
		/// Returns the new target only when exactly one was added, using Contains and so the
		/// targets' own equality. Example: old [A], new [A, B] gives B; new [A, B, C] gives null,
		/// as does new [A].
		/// </summary>
		private FolderTarget FindAddedTarget(List<FolderTarget> oldList, List<FolderTarget> newList)
		{
			FolderTarget added = null;
			foreach (FolderTarget target in newList)
			{
				if (!oldList.Contains(target))
				{
					if (added == null)
					{
						added = target;
					}
					else
					{
						return null;
					}
				}
			}
			return added;
		}
		private bool CanRename()
		{
			// A loader must still exist because the rename calls loader.UpdateTaskNames; after
			// CancelLoader it is null and renaming is refused.
			return this.currentItem != null && this.loader != null && !this.downloadStarted;
		}
		private void RenameCurrentItem()
		{
			if (!this.CanRename())
			{
				return;
			}
			using (ChangeDownloadNameForm form = new ChangeDownloadNameForm(this.currentItem.GarnefenName))
			{
				if (form.ShowDialog(this) != DialogResult.OK)
				{
					return;
				}
				string newName = form.Name;
				string oldName = this.currentItem.GarnefenName;
				bool foundCurrent = false;
				// Only when the renamed item is the first of several does the rename spread to the
				// other items sharing its GarnefenName. If a sharing item comes before the
				// current one in the list, the loop stops and only the current item is renamed.
				if (this.items.Count > 1 && this.currentItem == this.items[0])
				{
					foreach (DownloadWizardSelectLoader.DownloadItem item in this.items)
					{
						if (item.GarnefenName == oldName)
						{
							if (item == this.currentItem)
							{
								foundCurrent = true;
							}
							else if (!foundCurrent)
							{
								break;
							}
							// Items after the current one that share the old GarnefenName take
							// the new name too, so they stay grouped under one name.
							item.GarnefenName = newName;
						}
					}
				}
				// A renamed item is ticked again, so a rename also selects it for download.
				this.currentItem.GarnefenName = newName;
				this.GetState(this.currentItem).Selected = true;
				this.loader.UpdateTaskNames();
				itemTable.Refresh();
			}
		}
		/// <summary>
		/// Raised by the loader, so the update runs on the UI thread through a synchronous Invoke.
		/// Any exception, including one from invoking on a control being disposed, is dropped.
		/// </summary>
		private void Loader_ItemsChanged(List<DownloadWizardSelectLoader.DownloadItem> items)
		{

			try
			{
				if (base.IsDisposed)
				{
					return;
				}
				base.Invoke(new DownloadWizardSelectLoader.ItemsChangedDlg(UpdateItems), new object[]
				{
					items
				});
			}
			catch (Exception)
			{
			}
		}
		private void UpdateItems(List<DownloadWizardSelectLoader.DownloadItem> items)
		{
			try
			{
				// The list is copied before sorting so the loader's own list is left in its order.
				items = new List<DownloadWizardSelectLoader.DownloadItem>(items);
				items.Sort(new DownloadWizardSelectLoader.SortName());
				this.items = items;
				itemTable.Items = items;
				if (this.currentItem != null)
				{
					itemTable.SetSelectedItem(this.currentItem);
				}
				else if (this.currentItem == null && items.Count >= 1)
				{
					this.currentItem = items[0];
					itemTable.SetSelectedItem(this.currentItem);
					fileTable.Items = new List<VerifyFileInfo>(this.currentItem.Files);
					fileTable.Refresh();
				}
				itemTable.Refresh();
				this.UpdateTotalSize();
			}
			catch
			{
			}
		}
		/// <summary>
		/// Same hand-off to the UI thread as Loader_ItemsChanged, but failures are logged.
		/// </summary>
		private void Loader_Finished()
		{

			try
			{
				if (!base.IsDisposed)
				{
					base.Invoke(new DownloadWizardSelectLoader.FinishedDlg(OnLoadFinished));
				}
			}
			catch (Exception ex)
			{
				NntpApp.nntp.AppLog.Log(ex);
			}
		}
		private void OnLoadFinished()
		{
			try
			{
				// Setting loadFinished before UpdateDownloadButton is what first lets the button
				// enable. An empty result shows an information message.
				this.SetBusy(false);
				this.busyPicture.Visible = false;
				this.loadFinished = true;
				this.UpdateDownloadButton();
				if (this.items.Count == 0)
				{
					MessageBox.Show(this, resources["int257"], resources["int270"], MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				}
			}
			catch (Exception ex)
			{
				AppLog.Log(ex);
			}
		}
		private void SetBusy(bool busy)
		{
			// AppStarting cursor while loading; the same cursor is set on both tables so it shows
			// over them too.
			Cursor cursor = busy ? Cursors.AppStarting : Cursors.Default;
			ThreadUtilWindows.RunInMainThreadWait(this, delegate
			{
				this.Cursor = cursor;
				this.fileTable.Cursor = cursor;
				this.itemTable.Cursor = cursor;
				this.busyPicture.Image = Images.Progress;
				this.busyPicture.Visible = busy;
			});
		}
		private void UpdateDownloadButton()
		{
			// True only when loading has ended, downloads have not started and at least one item
			// is ticked.
			bool flag = false;
			if (this.loadFinished && !this.downloadStarted)
			{
				foreach (DownloadWizardSelectLoader.DownloadItem item in this.items)
				{
					if (this.GetState(item).Selected)
					{
						flag = true;
					}
				}
			}
			downloadButton.Enabled = flag;
		}
		private void UpdateTotalSize()
		{
			// Sums the sizes of ticked items: ticked items of 100 MB and 50 MB show 150 MB in the
			// status text. A zero total, from no ticks or zero sizes, clears the label.
			long num = 0L;
			foreach (DownloadWizardSelectLoader.DownloadItem item in this.items)
			{
				if (this.GetState(item).Selected)
				{
					num += item.Size;
				}
			}
			if (num == 0L)
			{
				statusLabel.Text = "";
			}
			else
			{
				statusLabel.Text = resources["int206", NntpUtil.FormatSize(num)];
			}
		}
		private void DownloadButton_Click(object sender, EventArgs e)
		{
			this.StartDownloads();
		}
		private void StartDownloads()
		{
			// Stays null when the placeholder entry is chosen, since only FolderTarget entries
			// give a path.
			string path = null;
			FolderTarget target = folderCombo.SelectedItem as FolderTarget;
			if (target != null)
			{
				path = target.Path;
			}
			foreach (DownloadWizardSelectLoader.DownloadItem item in this.items)
			{
				if (this.GetState(item).Selected)
				{
					// StartDownload can return null or a task already held, and neither is added
					// twice.
					DownloadTask task = item.StartDownload(path);
					if (task != null && !this.tasks.Contains(task))
					{
						this.tasks.Add(task);
					}
				}
			}
			// From here on the panel is locked and the timer starts polling every 500 ms.
			this.downloadStarted = true;
			downloadButton.Enabled = false;
			folderCombo.Enabled = false;
			progressTimer.Start();
		}
		private void ToggleItem(DownloadWizardSelectLoader.DownloadItem item)
		{
			if (!this.downloadStarted)
			{
				DownloadWizardSelectPanel.ItemState state = this.GetState(item);
				state.Selected = !state.Selected;
				itemTable.Refresh();
				this.UpdateDownloadButton();
				this.UpdateTotalSize();
			}
		}
		/// <summary>
		/// A finished task with an output folder opens that folder; otherwise an existing par file
		/// opens in the repair manager. Errors are logged, not shown.
		/// </summary>
		private void OpenTask(DownloadTask task)
		{
			if (task != null)
			{
				try
				{
					if (task.State == DownloadState.Done && task.OutFolder != null)
					{
						WinUtil.OpenFile(task.OutFolder);
					}
					else if (task.ParFile != null && FileUtil.ExistsFile(task.ParFile))
					{
						Par2RepairManager.Instance.Open(task.ParFile, null);
					}
				}
				catch (Exception ex)
				{
					NntpApp.nntp.AppLog.Log(ex);
				}
			}
		}
		private void ItemTable_SelectionChanged(List<DownloadWizardSelectLoader.DownloadItem> selectedItems)
		{
			// Multi-selection is ignored; switching to another item clears the file table's
			// selection and scrolls it to the top.
			if (selectedItems.Count == 1)
			{
				DownloadWizardSelectLoader.DownloadItem item = selectedItems[0];
				if (item != this.currentItem)
				{
					this.currentItem = item;
					fileTable.Items = new List<VerifyFileInfo>(this.currentItem.Files);
					fileTable.SetNoSelection();
					fileTable.ScrollTo(0);
					fileTable.Refresh();
				}
			}
		}
		private void ItemTable_ClickItem(DownloadWizardSelectLoader.DownloadItem item, int index, string columnId)
		{
			// A click in the SELECT column only toggles the tick and does not start rename timing.
			if (columnId == "SELECT")
			{
				this.ToggleItem(item);
				return;
			}
			if (this.lastClickedItem != null && this.lastClickedItem == item)
			{
				// Rename starts on a second click 0.25 to 1 s after the first. Example: clicks at
				// 0 and 0.6 s rename; at 0 and 0.1 s they do not, and the timing restarts from 0.1
				// s.
				double seconds = (DateTime.Now - this.lastClickTime).TotalSeconds;
				if (seconds > 0.25 && seconds < 1.0)
				{
					this.RenameCurrentItem();
					this.lastClickedItem = null;
					return;
				}
			}
			this.lastClickedItem = item;
			this.lastClickTime = DateTime.Now;
		}
		private void ItemTable_DoubleClickItem(DownloadWizardSelectLoader.DownloadItem item, int index, string columnId)
		{
			// Reset so the clicks of a double-click are not taken as a slow second click.
			this.lastClickedItem = null;
			if (columnId != "FILENAME")
			{
				// After downloads start a double-click opens the item's task; before, it toggles
				// the tick. Clicks in the FILENAME column do neither.
				if (this.downloadStarted)
				{
					this.OpenTask(item.Task);
					return;
				}
				this.ToggleItem(item);
			}
		}
		private void CancelLoader()
		{
			// Nulling the field lets StartLoader create a new loader and makes CanRename false.
			if (this.loader != null)
			{
				this.loader.Cancel();
				this.loader = null;
			}
		}
		private void StartLoader()
		{
			// A loader is created only when none is running and a garnefen has been given.
			if (this.loader == null && this.garnefen != null)
			{
				this.SetBusy(true);
				List<Garnefen> list = new List<Garnefen>();
				list.Add(this.garnefen);
				this.loader = new DownloadWizardSelectLoader(list);
				this.loader.ItemsChanged += new DownloadWizardSelectLoader.ItemsChangedDlg(this.Loader_ItemsChanged);
				this.loader.Finished += new DownloadWizardSelectLoader.FinishedDlg(this.Loader_Finished);
				this.loader.Start();
			}
		}
		private void ProgressTimer_Tick(object sender, EventArgs e)
		{
			DownloadTask task = this.GetCurrentTask();
			string statusText;
			XColor statusColor;
			if (task != null)
			{
				DownloadWizardUtil.GetDownloadTaskStatus(task, out statusText, out statusColor);
				statusLabel.Text = statusText;
				// Progress is clamped to 0..100, so 130 shows 100 % and -5 shows 0 %.
				progressBar.Value = Math.Max(0, Math.Min(100, task.Progress));
				progressLabel.Text = this.progressBar.Value + "%";
			}
			// Bar and percent show only while the chosen task runs; with no task the status text
			// is cleared.
			bool running = task != null && task.IsRunning;
			progressBar.Visible = running;
			progressLabel.Visible = running;
			if (task == null)
			{
				statusLabel.Text = "";
			}
		}
		/// <summary>
		/// Only tasks still held by AutoDownloadManager count. The first running one wins;
		/// otherwise the first such task is returned, or null.
		/// </summary>
		private DownloadTask GetCurrentTask()
		{
			DownloadTask result = null;
			foreach (DownloadTask task in this.tasks)
			{
				if (AutoDownloadManager.Instance.GetTasks().Contains(task))
				{
					if (task.IsRunning)
					{
						return task;
					}
					if (result == null)
					{
						result = task;
					}
				}
			}
			return result;
		}
		private void ItemContextMenu_Opening(object sender, CancelEventArgs e)
		{
			// Cancelling the opening hides the menu whenever a rename would be refused.
			if (!this.CanRename())
			{
				e.Cancel = true;
			}
		}
		private void RenameMenuItem_Click(object sender, EventArgs e)
		{
			this.RenameCurrentItem();
		}
		private void Panel_Disposed(object sender, EventArgs e)
		{
			this.CancelLoader();
		}

		/// <summary>
		/// components holds the progress timer and the context menu, so they are disposed with the
		/// panel.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout: downloadButton starts disabled until UpdateDownloadButton enables it,
		/// and progressTimer's 500 ms interval sets the polling rate.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			this.busyPicture = new PictureBox();
			this.folderPicture = new PictureBox();
			this.folderCombo = new ComboBox();
			this.downloadButton = new Button();
			this.statusLabel = new Label();
			this.progressTimer = new System.Windows.Forms.Timer(this.components);
			this.progressBar = new XProgressControl();
			this.fileTable = new TableVerifyFileInfo();
			this.itemTable = new TableDownloadWizardSelectLoaderDownloadItem();
			this.itemContextMenu = new ContextMenuStrip(this.components);
			this.renameMenuItem = new ToolStripMenuItem();
			this.progressLabel = new Label();
			((ISupportInitialize)this.busyPicture).BeginInit();
			((ISupportInitialize)this.folderPicture).BeginInit();
			this.itemContextMenu.SuspendLayout();
			this.SuspendLayout();
			// 
			// busyPicture
			// 
			this.busyPicture.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.busyPicture.Location = new Point(727, 24);
			this.busyPicture.Name = "busyPicture";
			this.busyPicture.Size = new Size(16, 16);
			this.busyPicture.TabIndex = 15;
			this.busyPicture.TabStop = false;
			// 
			// folderPicture
			// 
			this.folderPicture.Location = new Point(14, 24);
			this.folderPicture.Name = "folderPicture";
			this.folderPicture.Size = new Size(16, 16);
			this.folderPicture.TabIndex = 14;
			this.folderPicture.TabStop = false;
			this.folderPicture.Click += new EventHandler(this.FolderPicture_Click);
			// 
			// folderCombo
			// 
			this.folderCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			this.folderCombo.Location = new Point(34, 21);
			this.folderCombo.Name = "folderCombo";
			this.folderCombo.Size = new Size(128, 21);
			this.folderCombo.TabIndex = 13;
			this.folderCombo.SelectedIndexChanged += new EventHandler(this.FolderCombo_SelectedIndexChanged);
			// 
			// downloadButton
			// 
			this.downloadButton.Enabled = false;
			this.downloadButton.FlatStyle = FlatStyle.System;
			this.downloadButton.Location = new Point(180, 20);
			this.downloadButton.Name = "downloadButton";
			this.downloadButton.Size = new Size(68, 23);
			this.downloadButton.TabIndex = 10;
			this.downloadButton.Text = "";
			this.downloadButton.Click += new EventHandler(this.DownloadButton_Click);
			// 
			// statusLabel
			// 
			this.statusLabel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.statusLabel.Location = new Point(279, 20);
			this.statusLabel.Name = "statusLabel";
			this.statusLabel.Size = new Size(344, 23);
			this.statusLabel.TabIndex = 12;
			this.statusLabel.Text = "";
			this.statusLabel.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// progressTimer
			// 
			this.progressTimer.Interval = 500;
			this.progressTimer.Tick += new EventHandler(this.ProgressTimer_Tick);
			// 
			// progressBar
			// 
			this.progressBar.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.progressBar.Location = new Point(654, 24);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new Size(89, 16);
			this.progressBar.TabIndex = 16;
			this.progressBar.Value = 0;
			this.progressBar.Visible = false;
			// 
			// fileTable
			// 
			this.fileTable.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.fileTable.BackColor = SystemColors.Control;
			this.fileTable.CanChangeSelection = true;
			this.fileTable.Cursor = Cursors.Default;
			this.fileTable.Font = new Font("", 8.25F);
			this.fileTable.HeaderHeight = 18;
			this.fileTable.ItemHeight = 16;
			this.fileTable.Location = new Point(13, 243);
			this.fileTable.Name = "fileTable";
			this.fileTable.ScrollBarAlwaysVisible = false;
			this.fileTable.SelectionMode = SelectionMode.One;
			this.fileTable.Size = new Size(730, 240);
			this.fileTable.TabIndex = 9;
			// 
			// itemTable
			// 
			this.itemTable.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.itemTable.BackColor = SystemColors.Control;
			this.itemTable.CanChangeSelection = true;
			this.itemTable.ContextMenuStrip = this.itemContextMenu;
			this.itemTable.Cursor = Cursors.Default;
			this.itemTable.Font = new Font("", 8.25F);
			this.itemTable.HeaderHeight = 18;
			this.itemTable.ItemHeight = 16;
			this.itemTable.Location = new Point(13, 58);
			this.itemTable.Name = "itemTable";
			this.itemTable.ScrollBarAlwaysVisible = false;
			this.itemTable.SelectionMode = SelectionMode.One;
			this.itemTable.Size = new Size(730, 166);
			this.itemTable.TabIndex = 8;
			this.itemTable.SelectionChanged += new Table<DownloadWizardSelectLoader.DownloadItem>.SelectionChangedHandler(this.ItemTable_SelectionChanged);
			this.itemTable.ClickItem += new Table<DownloadWizardSelectLoader.DownloadItem>.ClickItemHandler(this.ItemTable_ClickItem);
			this.itemTable.DoubleClickItem += new Table<DownloadWizardSelectLoader.DownloadItem>.ClickItemHandler(this.ItemTable_DoubleClickItem);
			// 
			// itemContextMenu
			// 
			this.itemContextMenu.Items.AddRange(new ToolStripItem[] { this.renameMenuItem });
			this.itemContextMenu.Name = "itemContextMenu";
			this.itemContextMenu.RenderMode = ToolStripRenderMode.System;
			this.itemContextMenu.Size = new Size(125, 26);
			this.itemContextMenu.Opening += new CancelEventHandler(this.ItemContextMenu_Opening);
			// 
			// renameMenuItem
			// 
			this.renameMenuItem.Name = "renameMenuItem";
			this.renameMenuItem.Size = new Size(124, 22);
			this.renameMenuItem.Text = "";
			this.renameMenuItem.Click += new EventHandler(this.RenameMenuItem_Click);
			// 
			// progressLabel
			// 
			this.progressLabel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.progressLabel.Location = new Point(616, 25);
			this.progressLabel.Name = "progressLabel";
			this.progressLabel.Size = new Size(35, 16);
			this.progressLabel.TabIndex = 17;
			this.progressLabel.Text = "";
			this.progressLabel.TextAlign = ContentAlignment.TopRight;
			this.progressLabel.Visible = false;
			// 
			// DownloadWizardSelectPanel
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.progressLabel);
			this.Controls.Add(this.busyPicture);
			this.Controls.Add(this.folderPicture);
			this.Controls.Add(this.folderCombo);
			this.Controls.Add(this.downloadButton);
			this.Controls.Add(this.fileTable);
			this.Controls.Add(this.itemTable);
			this.Controls.Add(this.statusLabel);
			this.Name = "DownloadWizardSelectPanel";
			this.Size = new Size(751, 490);
			this.Load += new EventHandler(this.Panel_Load);
			((ISupportInitialize)this.busyPicture).EndInit();
			((ISupportInitialize)this.folderPicture).EndInit();
			this.itemContextMenu.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Per-item tick state; Selected starts true, so each item is ticked until the user toggles
		/// it.
		/// </summary>
		private class ItemState
		{
			public bool Selected = true;
		}
	}
}
