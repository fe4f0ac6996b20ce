/*
 * Lists the downloadable items that a background DownloadWizardSelectLoader finds for one
 * Garnefen, lets the user tick items, choose a target folder and rename items, then starts their
 * download tasks and follows their progress. Open stores the Garnefen and starts the loader. The
 * loader's ItemsChanged and Finished callbacks are passed to the UI thread with Invoke before they
 * touch any control. Tick state is kept per item in itemInfos rather than on the items. After
 * StartDownload the 500 ms timer polls the started tasks and shows the status, percent and
 * progress bar of one of them.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using NntpApp.util;
using NntpApp.nntp;
using NntpApp.nntp.autodl;
using NntpApp.nntp.verify;
using NntpApp.par;
using NntpApp.controls;

namespace NntpApp.wizard {
	public partial class DownloadWizardSelectPanel : UserControl {
		/// <summary>
		/// Static, so every panel instance shares one string table; buttons, menu text, column
		/// headers and messages all read from it.
		/// </summary>
		private static XResource resources = new XResource("Download Wizard Select");

		/// <summary>
		/// Set only by Open; StartLoader does nothing while it is null.
		/// </summary>
		private Garnefen garnefen;
		/// <summary>
		/// The row whose files fill tableFiles and the target of rename; this is separate from the
		/// tick state in itemInfos.
		/// </summary>
		private DownloadWizardSelectLoader.DownloadItem selectedItem;
		private DownloadWizardSelectLoader loader;
		/// <summary>
		/// The sorted copy from the latest ItemsChanged, replaced as a whole each time; size,
		/// download enabling and StartDownload all iterate it.
		/// </summary>
		private List <DownloadWizardSelectLoader.DownloadItem> items = new List <DownloadWizardSelectLoader.DownloadItem> ();
		/// <summary>
		/// Tick state keyed by item, so a tick survives a new item list only for items that the map
		/// treats as the same key.
		/// </summary>
		private Map <DownloadWizardSelectLoader.DownloadItem, ItemInfo> itemInfos = new Map <DownloadWizardSelectLoader.DownloadItem, ItemInfo> ();

		/// <summary>
		/// The previous single click and its time, used by tableTasks_ClickItem to spot a slow
		/// second click that opens rename.
		/// </summary>
		private DownloadWizardSelectLoader.DownloadItem clickItem;
		private DateTime clickTime = DateTime.Now;
		/// <summary>
		/// Download stays disabled until the loader has finished, and after a download has started,
		/// toggling, renaming and a second start are all blocked.
		/// </summary>
		private bool loaderFinished;
		private bool downloadStarted;

		/// <summary>
		/// Distinct tasks started by this panel; the timer picks the one to show from this list.
		/// </summary>
		private List <DownloadTask> downloadTasks = new List <DownloadTask> ();

		public DownloadWizardSelectPanel () {
			InitializeComponent ();

			// Localize.
			WinUtil.Translate (resources, new Control[] {
				buttonDownload,
			});
			miRename.Text = resources["miRename"];
			miRename.Image = Images.Rename;
			labelSize.Text = string.Empty;

			// With null the combo lands on index 0, the default folder entry.
			InitFolderTargets (null);

			pictureBoxFolder.Image = Images.Folder;

			InitTableTasks ();
			InitTableFiles ();

			// Init colors.
			WinUtil.InitColors (this);

			// Cancels the loader so it stops sending events to a disposed panel.
			Disposed += delegate {
				CancelLoader ();
			};
		}

		public void Open (Garnefen garnefen) {
			this.garnefen = garnefen;

			StartLoader ();
		}

		/// <summary>
		/// Fixed order: index 0 is the default entry, index 1 opens the folder editor, then one
		/// entry per configured target; only these FolderTarget entries give StartDownload a path.
		/// </summary>
		private void InitFolderTargets (FolderTarget selected) {
			comboBoxFolder.Items.Clear ();
			comboBoxFolder.Items.Add ("[" + resources["folder_default"] + "]");
			comboBoxFolder.Items.Add ("[" + resources["folder_edit"] + "]");
			foreach (FolderTarget it in AppConfig.Instance.GetFolderTargets ()) {
				comboBoxFolder.Items.Add (it);
			}

			if (selected != null) {
				comboBoxFolder.SelectedItem = selected;
			}
			else {
				comboBoxFolder.SelectedIndex = 0;
			}
		}

		private void InitTableTasks () {
			Table <DownloadWizardSelectLoader.DownloadItem>.Column col;

			// The column name "select" is what the click handlers compare against to tell a
			// checkbox click from a row click.
			col = tableTasks.AddColumn ("select", string.Empty, 20);
			col.AddImage (colTaskSelected, 20);
			col.ShowSortArrow = false;
			col.CanSort = false;
			col.MaxWidth = 30;

			col = tableTasks.AddColumn ("name", "Name", 380);
			col.CanSort = false;
			col.AddImage (delegate (DownloadWizardSelectLoader.DownloadItem item) {
				// Unticked items get a grayscale copy of the folder icon.
				return GetItemInfo (item).Selected ? Images.Folder : GraphicsUtil.CreateGrayscaleImageCached (Images.Folder);
			}, 20);
			col.AddTextStyle (colTaskName);

			col = tableTasks.AddSizeColumn ("size", "size", colTaskSize, 60);
			col.CanSort = false;

			col = tableTasks.AddCountColumn ("files", "files", colTaskFiles, 60);
			col.CanSort = false;

			col = tableTasks.AddColumn ("fill", string.Empty, 10);
			col.CanMove = false;
			col.CanSort = false;

			tableTasks.CaptureFocus = false;

			tableTasks.Localize (resources, "coltasks_");
		}

		private void InitTableFiles () {
			Table <VerifyFileInfo>.Column col;

			col = tableFiles.AddColumn ("status", string.Empty, 20);
			col.AddImage (colFilesStatus, 20);
			col.CanSort = false;

			col = tableFiles.AddColumn ("filename", "Filename", 430);
			col.AddText (colFilesFilename);
			col.CanSort = false;

			col = tableFiles.AddSizeColumn ("size", "Size", colFilesSize, 60);
			col.CanSort = false;

			tableFiles.SelectionMode = SelectionMode.MultiExtended;
			tableFiles.CaptureFocus = false;

			tableFiles.Localize (resources, "colfiles_");
		}

		/// <summary>
		/// Selected starts true, so every newly seen item is ticked for download.
		/// </summary>
		private class ItemInfo {
			public bool Selected = true;
		}

		private Image colTaskSelected (DownloadWizardSelectLoader.DownloadItem item) {
			return GetItemInfo (item).Selected ? Images.CheckboxOn : Images.CheckboxOff;
		}

		private XTextStyle colTaskName (DownloadWizardSelectLoader.DownloadItem item) {
			XTextStyle xts = new XTextStyle (item.Name);
			if (!GetItemInfo (item).Selected) {
				xts.Color = XColor.DimGray;
			}
			return xts;
		}

		private XTextStyle colTaskSize (DownloadWizardSelectLoader.DownloadItem item) {
			return NntpUtil.FormatSizeStyle (item.Size);
		}

		private XTextStyle colTaskFiles (DownloadWizardSelectLoader.DownloadItem item) {
			XTextStyle xts = new XTextStyle (item.NumFiles.ToString ());
			xts.Align = (int)StringAlignment.Center;
			return xts;
		}

		private Image colFilesStatus (VerifyFileInfo inf) {
			return Images.Get (NntpUtil.GetFileIcon (inf.Filename));
		}

		private string colFilesFilename (VerifyFileInfo inf) {
			return inf.Filename;
		}

		private XTextStyle colFilesSize (VerifyFileInfo inf) {
			return NntpUtil.FormatSizeStyle (inf.Size);
		}

		/// <summary>
		/// Creates the info lazily, treating a null lookup as a missing entry, so callers never get
		/// null.
		/// </summary>
		private ItemInfo GetItemInfo (DownloadWizardSelectLoader.DownloadItem item) {
			ItemInfo itemInfo = itemInfos[item];
			if (itemInfo == null) {
				itemInfos[item] = itemInfo = new ItemInfo ();
			}
			return itemInfo;
		}

		private void DownloadWizardSelectPanel_Load (object sender, EventArgs e) {
			using (Graphics g = CreateGraphics ()) {
				// Fix buttons.
				WinUtil.FixButtons (g, new Control[] {
					buttonDownload,
				});

				// Fix layout.
				WinUtil.FixLayout (g, new object[] { pictureBoxFolder, 4, comboBoxFolder, 20, buttonDownload });
				// Places the size label 20 pixels after the button once FixLayout has resized and
				// moved it.
				labelSize.Left = buttonDownload.Right + 20;
			}
		}

		private void pictureBoxFolder_Click (object sender, EventArgs e) {
			comboBoxFolder.DroppedDown = true;
		}

		private void comboBoxFolder_SelectedIndexChanged (object sender, EventArgs e) {
			int index = comboBoxFolder.SelectedIndex;
			// Index 1 is the edit entry. Rebuilding the list afterwards moves the selection to
			// index 0 or to a new target, so the combo never stays on the edit entry.
			if (index == 1) { // Edit target folders.
				List<FolderTarget> oldTargets = AppConfig.Instance.GetFolderTargets ();

				using (ConfigFoldersForm form = new ConfigFoldersForm ()) {
					form.ShowDialog (this);
				}

				List<FolderTarget> newTargets = AppConfig.Instance.GetFolderTargets ();

				// If one single folder was added, select it, otherwise select default.
				FolderTarget selected = FindSingleAddedFolder (oldTargets, newTargets);
				InitFolderTargets (selected);
			}
		}

		/// <summary>
		/// Returns a folder only when exactly one entry of newList is absent from oldList. For
		/// example old [A,B] and new [A,B,C] give C, new [A,C,D] gives null at D, and removals
		/// alone give null.
		/// </summary>
		private FolderTarget FindSingleAddedFolder (List <FolderTarget> oldList, List <FolderTarget> newList) {
			FolderTarget single = null;
			foreach (FolderTarget folder in newList) {
				if (!oldList.Contains (folder)) {
					if (single == null) {
						single = folder;
					}
					else {
						return null; // more than one added.
					}
				}
			}
			return single;
		}

		/// <summary>
		/// Renaming needs a selected row, a running or finished loader, and no download started
		/// yet.
		/// </summary>
		private bool IsRenameAllowed () {
			return selectedItem != null && loader != null && !downloadStarted;
		}

		private void ShowRenameTaskDialog () {
			if (!IsRenameAllowed ()) {
				return;
			}

			using (ChangeDownloadNameForm form = new ChangeDownloadNameForm (selectedItem.GarnefenName)) {
				if (form.ShowDialog (this) != DialogResult.OK) {
					return;
				}

				string name = form.Name;
				string oldName = selectedItem.GarnefenName;

				bool wasSame = false;
				// When the first of several items is renamed, every other item that had the same
				// old name is renamed too. For example, with A"x", B"x" and C"y", renaming A to
				// "z" gives A"z", B"z" and C"y".
				if (items.Count > 1 && selectedItem == items[0]) {
					// If renaming first item, rename all items together if they have the same name.
					foreach (DownloadWizardSelectLoader.DownloadItem it in items) {
						if (it.GarnefenName == oldName) {
							if (it == selectedItem) {
								wasSame = true;
							}
							else if (!wasSame) {
								break;
							}
							it.GarnefenName = name;
						}
					}
				}

				selectedItem.GarnefenName = name;

				// A renamed item is ticked again, even if it was unticked before.
				GetItemInfo (selectedItem).Selected = true;

				// Passes the edited GarnefenName values back to the loader.
				loader.UpdateTaskNames ();

				tableTasks.Refresh ();
			}
		}

		/// <summary>
		/// Called by the loader. Invoke runs the handler on the UI thread and waits for it; any
		/// exception, such as one raised after the window closed, is swallowed.
		/// </summary>
		private void loader_ItemsChanged (List <DownloadWizardSelectLoader.DownloadItem> items) {
			try {
				if (!IsDisposed) {
					Invoke (new DownloadWizardSelectLoader.ItemsChangedDlg (_loader_ItemsChanged), items);
				}
			}
			catch (Exception) {
				// Window has probably been closed.
			}
		}

		private void _loader_ItemsChanged (List <DownloadWizardSelectLoader.DownloadItem> items) {
			try {
				// Sorts a copy, so the loader's own list is never reordered.
				items = new List <DownloadWizardSelectLoader.DownloadItem> (items);
				items.Sort (new DownloadWizardSelectLoader.SortName ());

				// Set new items.
				this.items = items;
				tableTasks.Items = items;

				// Select proper item.
				if (selectedItem != null) {
					// Try to keep selected item.
					tableTasks.SetSelectedItem (selectedItem);
				}
				else if (selectedItem == null && items.Count >= 1) {
					// Select first item by default, and update list of files.
					selectedItem = items[0];
					tableTasks.SetSelectedItem (selectedItem);

					tableFiles.Items = new List <VerifyFileInfo> (selectedItem.Files);
					tableFiles.Refresh ();
				}

				tableTasks.Refresh ();
				// New items start ticked, so the total size is computed again.
				UpdateSize ();
			}
			catch {
			}
		}

		private void loader_Finished () {
			try {
				if (!IsDisposed) {
					Invoke (new DownloadWizardSelectLoader.FinishedDlg (_loader_Finished));
				}
			}
			catch (Exception x) {
				AppLog.Log (x);
			}
		}

		/// <summary>
		/// Runs on the UI thread once loading ends. It clears the busy state, allows download if
		/// anything is ticked, and tells the user when no items were found.
		/// </summary>
		private void _loader_Finished () {
			try {
				SetBusy (false);
				pictureBoxProgress.Visible = false;
				loaderFinished = true;
				CheckDownloadEnabled ();

				if (items.Count == 0) {
					MessageBox.Show (this, resources["msg_nopar"], resources["title"], MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}
			catch (Exception x) {
				AppLog.Log (x);
			}
		}

		/// <summary>
		/// The changes run on the main thread and the call waits for them, so this can be called
		/// from any thread.
		/// </summary>
		private void SetBusy (bool isBusy) {
			Cursor cur = isBusy ? Cursors.AppStarting : Cursors.Default;

			ThreadUtilWindows.RunInMainThreadWait (this, delegate {
				Cursor = cur;
				tableFiles.Cursor = cur;
				tableTasks.Cursor = cur;
				pictureBoxProgress.Image = Images.Progress;
				pictureBoxProgress.Visible = isBusy;
			});
		}

		/// <summary>
		/// The button is enabled only when loading has finished, no download has started, and at
		/// least one item is ticked.
		/// </summary>
		private void CheckDownloadEnabled () {
			bool enabled = false;
			if (loaderFinished && !downloadStarted) {
				foreach (DownloadWizardSelectLoader.DownloadItem it in items) {
					if (GetItemInfo (it).Selected) {
						enabled = true;
					}
				}
			}
			buttonDownload.Enabled = enabled;
		}

		private void UpdateSize () {
			long size = 0;
			foreach (DownloadWizardSelectLoader.DownloadItem item in items) {
				if (GetItemInfo (item).Selected) {
					size += item.Size;
				}
			}
			// A total of zero clears the label instead of showing a zero size.
			labelSize.Text = (size == 0) ? string.Empty : resources["total_size", NntpUtil.FormatSize (size)];
		}

		private void buttonDownload_Click (object sender, EventArgs e) {
			StartDownload ();
		}

		/// <summary>
		/// The default entry is a string, not a FolderTarget, so it gives a null targetPath. Items
		/// that return the same task are added once. Afterwards the button and folder combo are
		/// locked and polling starts.
		/// </summary>
		private void StartDownload () {
			// Get target folder.
			string targetPath = null;
			FolderTarget target = comboBoxFolder.SelectedItem as FolderTarget;
			if (target != null) {
				targetPath = target.Path;
			}

			foreach (DownloadWizardSelectLoader.DownloadItem item in items) {
				if (GetItemInfo (item).Selected) {
					DownloadTask task = item.StartDownload (targetPath);
					if (task != null && !downloadTasks.Contains (task)) {
						downloadTasks.Add (task);
					}
				}
			}

			downloadStarted = true;
			buttonDownload.Enabled = false;

			comboBoxFolder.Enabled = false;

			timer.Start ();
		}

		/// <summary>
		/// After a download has started, ticks are frozen.
		/// </summary>
		private void ToggleSelected (DownloadWizardSelectLoader.DownloadItem item) {
			if (!downloadStarted) {
				ItemInfo info = GetItemInfo (item);
				info.Selected = !info.Selected;

				tableTasks.Refresh ();
				CheckDownloadEnabled ();
				UpdateSize ();
			}
		}

		/// <summary>
		/// A task in the Done state with an output folder opens that folder; otherwise an existing
		/// par file is opened in the repair manager. Errors are only logged.
		/// </summary>
		private void OpenDownload (DownloadTask task) {
			if (task != null) {
				try {
					if (task.State == DownloadState.Done && task.OutFolder != null) {
						WinUtil.OpenFile (task.OutFolder);
					}
					else if (task.ParFile != null && FileUtil.ExistsFile (task.ParFile)) {
						Par2RepairManager.Instance.Open (task.ParFile, null);
					}
				}
				catch (Exception x) {
					AppLog.Log (x);
				}
			}
		}

		/// <summary>
		/// Only a single selection that differs from the current one reloads the file list, which
		/// is then shown unselected and scrolled to the top.
		/// </summary>
		private void tableTasks_SelectionChanged (List <DownloadWizardSelectLoader.DownloadItem> selectedItems) {
			if (selectedItems.Count == 1) {
				DownloadWizardSelectLoader.DownloadItem item = selectedItems[0];

				if (item != selectedItem) {
					selectedItem = item;

					tableFiles.Items = new List <VerifyFileInfo> (selectedItem.Files);
					tableFiles.SetNoSelection ();
					tableFiles.ScrollTo (0);
					tableFiles.Refresh ();
				}
			}
		}

		/// <summary>
		/// A second click on the same row between 0.25 and 1.0 seconds after the first opens
		/// rename. For example, clicks at 0 and 0.6 seconds rename, while clicks at 0 and 0.1
		/// seconds only restart the timing.
		/// </summary>
		private void tableTasks_ClickItem (DownloadWizardSelectLoader.DownloadItem item, int index, string column) {
			if (column == "select") {
				ToggleSelected (item);
			}
			else {
				if (clickItem != null && clickItem == item) {
					double timeSpan = (DateTime.Now - clickTime).TotalSeconds;
					if (timeSpan > 0.25 && timeSpan < 1.0) {
						// Slow double click.
						ShowRenameTaskDialog ();
						clickItem = null;
						return;
					}
				}

				clickItem = item;
				clickTime = DateTime.Now;
			}
		}

		private void tableTasks_DoubleClickItem (DownloadWizardSelectLoader.DownloadItem item, int index, string column) {
			// Clearing the remembered click stops the clicks of a double-click from later counting
			// as a slow second click.
			clickItem = null;

			if (column != "select") {
				if (downloadStarted) {
					// After the download has started, a double-click opens the result instead of
					// toggling the tick.
					OpenDownload (item.Task);
				}
				else {
					ToggleSelected (item);
				}
			}
		}

		private void CancelLoader () {
			if (loader != null) {
				loader.Cancel ();
				loader = null;
			}
		}

		/// <summary>
		/// A second call while a loader exists does nothing. The loader always receives a
		/// one-element list holding the Garnefen from Open.
		/// </summary>
		private void StartLoader () {
			if (loader == null && this.garnefen != null) {
				SetBusy (true);

				List<Garnefen> infos = new List<Garnefen> ();

				infos.Add (this.garnefen);

				loader = new DownloadWizardSelectLoader (infos, ArticleStatus.Instance);
				loader.ItemsChanged += new DownloadWizardSelectLoader.ItemsChangedDlg (loader_ItemsChanged);
				loader.Finished += new DownloadWizardSelectLoader.FinishedDlg (loader_Finished);
				loader.Start ();
			}
		}

		private void timer_Tick (object sender, EventArgs e) {
			DownloadTask task = GetCurrentTask ();

			if (task != null) {
				// Update status text.
				string text;
				XColor color;
				DownloadWizardUtil.GetDownloadTaskStatus (task, out text, out color);
				labelSize.Text = text;

				// Update progress bar.
				progressBar.Value = Math.Max (0, Math.Min (100, task.Progress));
				labelProgress.Text = progressBar.Value + "%";
			}

			// Progress and percent are shown only while downloading.
			bool isBusy = task != null && task.IsRunning;
			progressBar.Visible = isBusy;
			labelProgress.Visible = isBusy;

			if (task == null) {
				labelSize.Text = string.Empty;
			}
		}

		/// <summary>
		/// Considers only tasks the AutoDownloadManager still lists. A running one wins; otherwise
		/// the first listed one is used, and null means none remain, which clears the label.
		/// </summary>
		private DownloadTask GetCurrentTask () {
			DownloadTask first = null;
			foreach (DownloadTask task in downloadTasks) {
				if (AutoDownloadManager.Instance.GetTasks ().Contains (task)) {
					if (task.IsRunning) {
						return task;
					}
					else if (first == null) {
						first = task;
					}
				}
			}
			return first;
		}

		/// <summary>
		/// Cancelling the event stops the menu from opening when rename is not allowed.
		/// </summary>
		private void ctxMenu_Opening (object sender, System.ComponentModel.CancelEventArgs e) {
			if (!IsRenameAllowed ()) {
				e.Cancel = true;
			}
		}

		private void miRename_Click (object sender, EventArgs e) {
			ShowRenameTaskDialog ();
		}
	}
}
