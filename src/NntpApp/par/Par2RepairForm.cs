/*
 * Shows the files listed by a PAR2 or PAR1 recovery set, or by another kind of verify file, with
 * their status. The user can start a repair, extract a complete RAR set, search for more files or
 * hand the set to the download wizard. The constructor picks a Par2Repair, a Par1Repair or the
 * plain verify mode, then subscribes to application events. Load starts one background thread,
 * Run. It scans, then sleeps on the form's own monitor until UI handlers or application events set
 * a flag under lock(this) and pulse it. Worker callbacks store progress under the same lock, and a
 * DelayedTask copies it to the controls on the main thread. Dispose sets cancel and pulses, so the
 * worker wakes and exits.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using NntpApp.nntp;
using NntpApp.util;
using NntpApp.controls;
using System.IO;
using static NntpApp.par.Errors;
using System.ComponentModel;
using System.Threading;
using NntpApp.task;
using System.Drawing;
using NntpApp.nntp.rar;
using NntpApp.nntp.verify;
using NntpApp.nntp.autodl;

namespace NntpApp.par
{
	/// <summary>
	/// lock(this) is the single monitor for every field shared between the UI thread, event
	/// callbacks and the worker thread.
	/// </summary>
	public class Par2RepairForm : System.Windows.Forms.Form 
	{
		/// <summary>
		/// Matched to file descriptions by subject text. The constructor makes sure it is never
		/// null.
		/// </summary>
		private List<Article> articles;
		/// <summary>
		/// Stays null when the file is neither PAR1 nor PAR2, in which case isOtherVerifyFile is
		/// set and Run never touches it.
		/// </summary>
		private ParRepair repair;
		private string file;
		private string fileBasename;
		/// <summary>
		/// Runs UpdateProgress_2, so worker callbacks only request a refresh and never touch
		/// controls themselves.
		/// </summary>
		private DelayedTask delayUpdateProgress;
		/// <summary>
		/// Fields from here to fileDescriptions are written by worker callbacks under the lock,
		/// then read and reset by UpdateProgress_3.
		/// </summary>
		private bool statusChanged;
		private RepairStatus repairStatus;
		private string progressTitle;
		private int progressPercent;
		private long neededRepairBytes;
		private List<FileDescription> fileDescriptions;
		/// <summary>
		/// Starts at -1, so the first non-null list is always taken. After that, a list is only
		/// taken when its count differs from the previous one.
		/// </summary>
		private int oldFileDescriptionsCount = -1;
		private bool threadStarted;
		/// <summary>
		/// These flags are volatile because the worker checks them in loop conditions without
		/// holding the lock.
		/// </summary>
		private volatile bool cancel;
		private volatile bool startRepair;
		private volatile bool quickScan;
		/// <summary>
		/// Once a repair has been requested, a later TooManyDamaged status is displayed as
		/// RepairFailed.
		/// </summary>
		private bool didRepair;
		/// <summary>
		/// Paths queued by FileDownloaded. GetNewFiles swaps this list out as a whole batch.
		/// </summary>
		private List<string> newFiles = new List<string>();
		private bool isOtherVerifyFile;
		private bool canUncompress;
		/// <summary>
		/// True when buttonRepair currently means "extract archive" rather than "repair".
		/// </summary>
		private bool cmdUncompress;
		private ArticleCommands cmds;
		/// <summary>
		/// The delegates are kept so that Dispose unsubscribes the same instances it added.
		/// </summary>
		private FileDownloadedHandler myFileDownloadedHandler;
		private DownloadFolderChangedHandler myDownloadFolderChangedHandler;
		private StatusChangedHandler myStatusChangedHandler;
		/// <summary>
		/// Must be one of the column ids given in InitTable for Sort to apply a comparer.
		/// </summary>
		private string sort = "filename";
		private bool sortDown = true;
		/// <summary>
		/// Cache from description to article, filled by AssignDescriptionsToArticles. Entries are
		/// never removed or replaced.
		/// </summary>
		private Map<FileDescription, Article> descriptionToArticle = new Map<FileDescription, Article>();

		private NntpApp.controls.TableFileDescription table;
		private NntpApp.controls.PlaceholderButton buttonCancel;
		private NntpApp.controls.PlaceholderButton buttonRepair;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Label labelInfo1;
		private System.Windows.Forms.Label labelInfo2;
		private NntpApp.controls.PlaceholderButton buttonFindMore;
		private NntpApp.controls.PlaceholderButton buttonAutoDownload;
		private NntpApp.controls.ArticleContextMenuBase articleContextMenu;

		private static XResource resources = new XResource("PAR Form");

		public Par2RepairForm(string parfile, List<Article> articles) 
		{
			InitializeComponent();

			this.Icon = WinUtil.MainWindow.GetIcon();

			// A null list is replaced by an empty one, so the matching loops need no null checks.
			if (articles == null)
				articles = new List<Article>();

			this.articles = articles;

			InitTable();

			cmds = new ArticleCmdsImpl(this);
			// Swaps the designer placeholder for the app-specific context menu, then removes it
			// from Controls. Only its ContextMenuStrip is used, and table_SelectionChanged
			// attaches it per selection.
			articleContextMenu = (ArticleContextMenuBase)
					GraphicsUtil.ReplaceSimpleControls(
						this,
						articleContextMenu,
						AppSpecific.Instance.CreateArticleContextMenu(cmds));
			this.Controls.Remove(articleContextMenu);
			this.table.ContextMenu = null;

			this.file = parfile;
			delayUpdateProgress = new DelayedTask(300, new System.Threading.ThreadStart(UpdateProgress_2));

			// The file name decides the mode. For PAR2 and PAR1 files, progress and status events
			// from the repair object feed the shared fields.
			if (Par2Util.IsPar2File(parfile))
			{
				fileBasename = Par2Util.GetPar2Basename(FileNameUtil.GetFilenameWithoutFolder(parfile));
				this.Text = fileBasename;
				repair = new Par2Repair(parfile);
				((Par2Repair)repair).Progress.Changed += new ProgressStatusChanged(Progress_Changed);
				((Par2Repair)repair).StatusChanged += new Par2Repair.StatusChangedDlg(repair_StatusChanged);
			}
			else if (Par2Util.IsPar1File(parfile))
			{
				fileBasename = Par2Util.GetPar1Basename(FileNameUtil.GetFilenameWithoutFolder(parfile));
				this.Text = fileBasename;
				repair = new Par1Repair(parfile);
				((Par1Repair)repair).Progress.Changed += new ProgressStatusChanged(Progress_Changed);
				((Par1Repair)repair).StatusChanged += new Par1Repair.StatusChangedDlg(repair_StatusChanged);
			}
			else
			{
				// Plain verify mode has no repair object and no base name, and the download wizard
				// button is hidden.
				fileBasename = null;
				this.Text = FileNameUtil.GetFilenameWithoutExtension(parfile);
				isOtherVerifyFile = true;
				buttonAutoDownload.Visible = false;
			}

			// All three subscriptions are removed again in Dispose.
			myFileDownloadedHandler = new FileDownloadedHandler(AppEvents_FileDownloaded);
			AppEvents.FileDownloaded += myFileDownloadedHandler;
			myDownloadFolderChangedHandler = new DownloadFolderChangedHandler(AppEvents_DownloadFolderChanged);
			AppEvents.DownloadFolderChanged += myDownloadFolderChangedHandler;
			myStatusChangedHandler = new StatusChangedHandler(AppEvents_StatusChanged);
			AppEvents.StatusChanged += myStatusChangedHandler;

			WinUtil.Translate(resources, new Control[] {
				buttonRepair,
				buttonFindMore,
				buttonAutoDownload
			});
			buttonCancel.Text = resources.Cancel;

			WinUtil.InitColors(this);
		}

		private void InitTable()
		{
			Table<FileDescription>.Column col;
			// The column ids "status", "filename", "size" and "status_info" are the keys used by
			// Sort and by table_ClickItem.
			col = table.AddColumn("status", string.Empty, 20);
				col.AddImage(new Table<FileDescription>.GetImage(colStatus), 20);
				col.CanResize = false;
				col.CanMove = false;
			col = table.AddColumn("filename", "Filename", 400);
				col.AddText(new Table<FileDescription>.GetText(colFilename));
			col = table.AddSizeColumn("size", "Size", new Table<FileDescription>.GetTextStyle(colSize), 60);
			col = table.AddColumn("status_info", "Status", 150);
				col.AddTextStyle(new Table<FileDescription>.GetTextStyle(colStatusInfo));
			table.Localize(Resources.Instance);
			table.SetSort(sort, sortDown);
			table.LoadConfig("Par2RepairForm");
		}

		private System.Drawing.Image colStatus(FileDescription desc)
		{
			// Local, Verified and Incomplete share the success overlay. A Server file shows its
			// article's icon when one matched, otherwise the failed overlay. Any unlisted status
			// gets no image.
			switch (desc.Status)
			{
				case FileStatus.Local:
				case FileStatus.Verified:
				case FileStatus.Incomplete:
					return Images.Get(NntpUtil.GetFileIcon(desc.FileName) | XImage.OverlaySucceeded);
				case FileStatus.Damaged:
					return Images.Get(NntpUtil.GetFileIcon(desc.FileName) | XImage.OverlayFailed);
				case FileStatus.Server:
					Article art = GetArticle(desc);
					if (art != null)
						return Images.Get(NntpUtil.GetArticleIcon(art, true, null));
					return Images.Get(NntpUtil.GetFileIcon(desc.FileName) | XImage.OverlayFailed);
				case FileStatus.Unknown:
					return Images.Get(NntpUtil.GetFileIcon(desc.FileName) | XImage.Overlay4);
			}
			return null;
		}

		private string colFilename(FileDescription desc)
		{
			return desc.FileName;
		}

		private XTextStyle colSize(FileDescription desc)
		{
			long size = desc.FileLength;
			// -1 means the length is unknown. The matched article's size is used instead, and the
			// cell stays empty if that is unavailable too.
			if (size == -1)
			{
				Article art = GetArticle(desc);
				if (art != null)
					size = art.Size;
			}
			if (size == -1)
				return new XTextStyle(string.Empty);
			return NntpUtil.FormatSizeStyle(size);
		}

		private XTextStyle colStatusInfo(FileDescription desc)
		{
			FileStatus status = desc.Status;
			Article art = GetArticle(desc);
			// The base text comes from the resource key "filestatus_" plus the enum name.
			XTextStyle style = new XTextStyle(Resources.Instance.GetString("filestatus_" + status.ToString()));
			if (status == FileStatus.Server)
			{
				// A Server file with no matching article is shown in dark red, one that can still
				// be fetched in black.
				if (art == null)
					style.Color = XColor.DarkRed;
				else
				{
					style.Color = XColor.Black;
					style.Text = Resources.Instance.GetString("filestatus_Server");
				}
			}
			else if (status == FileStatus.Damaged)
			{
				style.Color = XColor.DarkRed;
				// Example: 30 of 120 slices found gives 3000 / 120 = 25, shown as " (25%)".
				// Math.Max(1, …) prevents division by zero when NumSlices is 0. A result of 0 adds
				// no suffix, and values over 100 are capped.
				int percent = desc.NumFoundSlices * 100 / Math.Max(1, desc.NumSlices);
				if (percent > 0)
				{
					if (percent > 100)
						percent = 100;
					style.Text += " (" + percent + "%)";
				}
			}
			else if (status == FileStatus.Local || status == FileStatus.Verified || status == FileStatus.Incomplete)
			{
				style.Color = XColor.DarkBlue;
			}
			return style;
		}

		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				AppEvents.FileDownloaded -= myFileDownloadedHandler;
				AppEvents.DownloadFolderChanged -= myDownloadFolderChangedHandler;
				AppEvents.StatusChanged -= myStatusChangedHandler;
				// Setting cancel and pulsing under the lock wakes a worker blocked in
				// Monitor.Wait, so it sees cancel and leaves its loop.
				lock (this)
				{
					cancel = true;
					if (repair != null)
						repair.Stop();
					System.Threading.Monitor.PulseAll(this);
				}

				// The manager is told only on a disposing call, after the worker has been
				// signalled.
				Par2RepairManager.Instance.Closed(this);
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			table = new NntpApp.controls.TableFileDescription();
			buttonCancel = new PlaceholderButton();
			buttonRepair = new PlaceholderButton();
			progressBar = new System.Windows.Forms.ProgressBar();
			labelInfo1 = new System.Windows.Forms.Label();
			labelInfo2 = new System.Windows.Forms.Label();
			buttonFindMore = new NntpApp.controls.PlaceholderButton();
			buttonAutoDownload = new NntpApp.controls.PlaceholderButton();
			articleContextMenu = new NntpApp.controls.ArticleContextMenuBase();
			this.SuspendLayout();
			//
			// table
			//
			this.table.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.table.BackColor = System.Drawing.SystemColors.Control;
			this.table.CanChangeSelection = true;
			this.table.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25f);
			this.table.HeaderHeight = 18;
			this.table.ItemHeight = 16;
			this.table.Location = new System.Drawing.Point(0, 0);
			this.table.Name = "table";
			this.table.ScrollBarAlwaysVisible = false;
			this.table.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.table.Size = new System.Drawing.Size(672, 436);
			this.table.TabIndex = 0;
			this.table.SelectionChanged += new NntpApp.controls.Table<FileDescription>.SelectionChangedHandler(this.table_SelectionChanged);
			this.table.Sort += new NntpApp.controls.Table<FileDescription>.SortEventHandler(this.table_Sort);
			this.table.ClickItem += new NntpApp.controls.Table<FileDescription>.ClickItemHandler(this.table_ClickItem);
			this.table.DragDropItems += new NntpApp.controls.Table<FileDescription>.DragDropItemsHandler(this.table_DragDropItems);
			this.table.DoubleClickItem += new NntpApp.controls.Table<FileDescription>.ClickItemHandler(this.table_DoubleClickItem);
			//
			// buttonCancel
			//
			this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Bottom)));
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.buttonCancel.Location = new System.Drawing.Point(580, 508);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(80, 23);
			this.buttonCancel.TabIndex = 1;
			this.buttonCancel.Text = "Abbrechen";
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			//
			// buttonRepair
			//
			this.buttonRepair.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Bottom)));
			this.buttonRepair.Enabled = false;
			this.buttonRepair.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonRepair.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.buttonRepair.Location = new System.Drawing.Point(500, 508);
			this.buttonRepair.Name = "buttonRepair";
			this.buttonRepair.Size = new System.Drawing.Size(76, 23);
			this.buttonRepair.TabIndex = 2;
			this.buttonRepair.Text = "Reparieren";
			this.buttonRepair.Click += new System.EventHandler(this.buttonRepair_Click);
			//
			// progressBar
			//
			this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.progressBar.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.progressBar.Location = new System.Drawing.Point(0, 436);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(672, 12);
			this.progressBar.TabIndex = 3;
			//
			// labelInfo1
			//
			this.labelInfo1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.labelInfo1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.labelInfo1.Location = new System.Drawing.Point(8, 452);
			this.labelInfo1.Name = "labelInfo1";
			this.labelInfo1.Size = new System.Drawing.Size(656, 24);
			this.labelInfo1.TabIndex = 4;
			this.labelInfo1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.labelInfo1.UseMnemonic = false;
			//
			// articleContextMenu
			//
			this.articleContextMenu.Location = new System.Drawing.Point(256, 80);
			this.articleContextMenu.Name = "articleContextMenu";
			this.articleContextMenu.Size = new System.Drawing.Size(136, 24);
			this.articleContextMenu.TabIndex = 8;
			this.articleContextMenu.Visible = false;
			//
			// labelInfo2
			//
			this.labelInfo2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.labelInfo2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.labelInfo2.Location = new System.Drawing.Point(8, 480);
			this.labelInfo2.Name = "labelInfo2";
			this.labelInfo2.Size = new System.Drawing.Size(656, 20);
			this.labelInfo2.TabIndex = 5;
			this.labelInfo2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.labelInfo2.UseMnemonic = false;
			//
			// buttonFindMore
			//
			this.buttonFindMore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Bottom)));
			this.buttonFindMore.Enabled = false;
			this.buttonFindMore.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonFindMore.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.buttonFindMore.Location = new System.Drawing.Point(404, 508);
			this.buttonFindMore.Name = "buttonFindMore";
			this.buttonFindMore.Size = new System.Drawing.Size(80, 23);
			this.buttonFindMore.TabIndex = 6;
			this.buttonFindMore.Text = "Nach Dateien suchen";
			this.buttonFindMore.Click += new System.EventHandler(this.buttonFindMore_Click);
			//
			// buttonAutoDownload
			//
			this.buttonAutoDownload.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Right | System.Windows.Forms.AnchorStyles.Bottom)));
			this.buttonAutoDownload.Enabled = false;
			this.buttonAutoDownload.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonAutoDownload.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.buttonAutoDownload.Location = new System.Drawing.Point(316, 508);
			this.buttonAutoDownload.Name = "buttonAutoDownload";
			this.buttonAutoDownload.Size = new System.Drawing.Size(84, 23);
			this.buttonAutoDownload.TabIndex = 7;
			this.buttonAutoDownload.Text = "Download Wizard";
			this.buttonAutoDownload.Click += new System.EventHandler(this.buttonAutoDownload_Click);
			//
			// Par2RepairForm
			//
			this.AcceptButton = this.buttonRepair;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(672, 538);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonRepair);
			this.Controls.Add(this.buttonAutoDownload);
			this.Controls.Add(this.buttonFindMore);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.labelInfo2);
			this.Controls.Add(this.labelInfo1);
			this.Controls.Add(this.table);
			this.Name = "Par2RepairForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Par2RepairForm";
			this.Closed += new System.EventHandler(this.Par2RepairForm_Closed);
			this.Activated += new System.EventHandler(this.Par2RepairForm_Activated);
			this.Load += new System.EventHandler(this.Par2RepairForm_Load);
			this.ResumeLayout(false);
		}

		private void Par2RepairForm_Closed(object sender, System.EventArgs e)
		{
			// Closing the window disposes it at once, which stops the worker and unsubscribes the
			// events.
			Dispose();
		}

		private void Par2RepairForm_Activated(object sender, System.EventArgs e)
		{
			table.Focus();
		}

		private void StartThread()
		{
			lock (this)
			{
				// threadStarted, checked under the lock, ensures at most one worker per form.
				if (!threadStarted)
				{
					threadStarted = true;
					ThreadUtil.StartThread("ParRepair", new System.Threading.ThreadStart(this.Run));
				}
			}
		}

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Called on the worker thread and from Run. Only stores the values; the controls are
		/// updated later on the main thread.
		/// </summary>
		private void Progress_Changed(string title, int percent)
		{
			lock (this)
			{
				this.progressTitle = title;
				this.progressPercent = percent;
			}
			UpdatedProgress();
		}

		private void repair_StatusChanged(RepairStatus status, long neededRepairBytes, List<FileDescription> fileDescriptions, long recoveryBytes)
		{
			lock (this)
			{
				statusChanged = true;
				this.repairStatus = status;
				this.neededRepairBytes = neededRepairBytes;
				// In verify mode the same list object is passed on every call, so only the first
				// call hands it to the table. Later status changes still show because the
				// descriptions are updated in place and the table is refreshed.
				if (fileDescriptions != null && oldFileDescriptionsCount != fileDescriptions.Count)
				{
					this.fileDescriptions = fileDescriptions;
					oldFileDescriptionsCount = fileDescriptions.Count;
				}
			}
			UpdatedProgress();
		}

		private void UpdatedProgress()
		{
			// After cancel, no refresh is scheduled for a form that is being disposed.
			if (cancel)
				return;
			delayUpdateProgress.Run();
		}

		private void UpdateProgress_2()
		{
			if (cancel)
				return;
			try
			{
				// Runs on the DelayedTask's thread and waits until the main thread has applied the
				// update. Errors are only logged.
				ThreadUtilWindows.RunInMainThreadWait(new System.Threading.ThreadStart(UpdateProgress_3));
			}
			catch (Exception e)
			{
				AppLog.Log(e);
			}
		}

		private void UpdateProgress_3()
		{
			if (cancel)
				return;
			try
			{
				string title;
				int percent;
				RepairStatus status;
				long bytes;
				List<FileDescription> descrs;
				bool changed;
				// Takes a snapshot under the lock and clears statusChanged and fileDescriptions,
				// so each new list is applied once.
				lock (this)
				{
					changed = statusChanged;
					title = progressTitle;
					percent = progressPercent;
					status = repairStatus;
					bytes = neededRepairBytes;
					descrs = fileDescriptions;
					statusChanged = false;
					fileDescriptions = null;
				}
				// ProgressBar.Value throws outside its 0–100 range, so for example -5 becomes 0
				// and 130 becomes 100.
				percent = Math.Min(100, Math.Max(0, percent));
				progressBar.Value = percent;
				if (title == null)
					title = string.Empty;
				labelInfo1.Text = title;
				if (changed)
				{
					if (descrs != null)
					{
						// Copies the list, so sorting the table's items does not reorder the list
						// object the worker passed in.
						table.Items = new List<FileDescription>(descrs);
						canUncompress = ContainsArchiveFiles(descrs);
						Sort(table.Items);
					}
					AssignDescriptionsToArticles();
					table.Refresh();
					if (status == RepairStatus.TooManyDamaged && didRepair)
						status = RepairStatus.RepairFailed;
					string statusStr = Resources.Instance.GetString("info_" + status.ToString());
					// The TooManyNeeded text contains a {0} placeholder, which is filled with the
					// formatted number of missing bytes.
					if (status == RepairStatus.TooManyNeeded)
						statusStr = statusStr.Replace("{0}", NntpUtil.FormatSize(bytes));
					labelInfo2.Text = statusStr;
					// A finished state keeps the Repair label enabled. Otherwise the button
					// becomes Extract if RAR support exists and every part of the archive set is
					// Local. In all other cases it is disabled.
					if (status == RepairStatus.Repaired || status == RepairStatus.NothingDamaged || status == RepairStatus.NothingNeeded)
					{
						buttonRepair.Enabled = true;
						buttonRepair.Text = Resources.Instance["btn_repair"];
						cmdUncompress = false;
					}
					else if (PlatformSpecific.Instance.IsRarSupport && canUncompress && IsArchiveComplete(table.Items))
					{
						buttonRepair.Enabled = true;
						buttonRepair.Text = Resources.Instance["btn_extract"];
						cmdUncompress = true;
					}
					else
					{
						buttonRepair.Enabled = false;
						buttonRepair.Text = Resources.Instance["btn_repair"];
						cmdUncompress = false;
					}
					// Search and download wizard need at least one listed file.
					bool canFind = table.Items.Count > 0;
					buttonFindMore.Enabled = canFind;
					buttonAutoDownload.Enabled = canFind;
				}
			}
			catch (Exception e)
			{
				AppLog.Log(e);
			}
		}

		private Article GetArticle(FileDescription desc)
		{
			if (desc == null)
				return null;
			// Callers still check the result for null, since a description may have no matched
			// article.
			return descriptionToArticle[desc];
		}

		private void AssignDescriptionsToArticles()
		{
			foreach (FileDescription desc in table.Items)
			{
				if (!descriptionToArticle.ContainsKey(desc))
				{
					foreach (Article art in articles)
					{
						// Case-insensitive substring test. For example, file "Foo.part01.rar"
						// matches the subject "[1/9] foo.part01.rar yEnc". The first matching
						// article wins, and mapped descriptions are skipped on later calls.
						if (art.Subject.ToLower().IndexOf(desc.FileName.ToLower()) != -1)
						{
							descriptionToArticle[desc] = art;
							break;
						}
					}
				}
			}
		}

		private void Run()
		{
			if (cancel)
				return;
			Program.SetLanguage();

			try
			{
				if (isOtherVerifyFile)
				{
					RunOtherVerifyFile();
					return;
				}

				// InitialScan runs once. After that, each pass handles a requested quick scan,
				// then either a requested repair or a batch of downloaded files, and otherwise
				// sleeps.
				repair.InitialScan();
				Progress_Changed(string.Empty, 0);
				while (!cancel)
				{
					if (quickScan)
					{
						quickScan = false;
						repair.QuickScan();
						Progress_Changed(string.Empty, 0);
					}
					if (startRepair)
					{
						// The busy state brackets the repair. buttonRepair_Click sets it before
						// pulsing the worker.
						WinUtil.SetBusy(this, true);
						startRepair = false;
						repair.Repair();
						WinUtil.SetBusy(this, false);
						Progress_Changed(string.Empty, 0);
					}
					else
					{
						List<string> files = GetNewFiles();
						if (files != null)
						{
							repair.ScanNewFiles(files, false);
							Progress_Changed(string.Empty, 0);
						}
						else
						{
							lock (this)
							{
								// The conditions are checked again inside the lock before Wait.
								// Every setter pulses while holding the same lock, so a request
								// made between the outer checks and here is not missed.
								if (!cancel && !quickScan && !startRepair && newFiles.Count == 0)
									Monitor.Wait(this);
							}
						}
					}
				}
			}
			catch (Exception e)
			{
				// Errors raised once cancelled are dropped, because the form is already going
				// away.
				if (cancel)
					return;
				ShowError(e);
			}
		}

		private void RunOtherVerifyFile()
		{
			try
			{
				// A null list ends the thread silently, leaving the table empty.
				List<VerifyFileInfo> files = VerifyManager.ListFiles(file);
				if (files == null)
					return;

				string folder = FileNameUtil.GetFolder(file);
				List<FileDescription> descrs = new List<FileDescription>();
				foreach (VerifyFileInfo inf in files)
				{
					FileDescription desc = new FileDescription();
					desc.FileNameOriginal = inf.Filename;
					// FileNameOriginal keeps the listed name, while FileName holds the result of
					// SecurityUtil.CheckFilename, which is also used to build the path.
					desc.FileName = NntpApp.util.SecurityUtil.CheckFilename(inf.Filename, true);
					desc.FilePath = folder + desc.FileName;
					// When the list gives no size, the length of an existing local file is used.
					// Any error leaves -1.
					desc.FileLength = inf.IsSize ? inf.Size : -1;
					if (!inf.IsSize)
					{
						try
						{
							if (File.Exists(desc.FilePath))
								desc.FileLength = new FileInfo(desc.FilePath).Length;
						}
						catch (Exception) {};
					}
					desc.Status = FileStatus.Unknown;
					descrs.Add(desc);
				}

				// Every pass verifies all files again. Any pulse, whether from a download, a
				// folder change or Dispose, triggers the next pass.
				while (!cancel)
				{
					for (int i = 0; i < files.Count; i++)
					{
						if (cancel)
							break;
						VerifyFileInfo inf = files[i];
						FileDescription desc = descrs[i];
						// Example: file index 3 of 12 gives 300 / 12 = 25 percent.
						int perc = i * 100 / files.Count;
						repair_StatusChanged(RepairStatus.Searching, 0, descrs, 0);
						Progress_Changed(desc.FileName, perc);
						// FileNotFound maps to Server, FileDamaged to Damaged, FileIncomplete to
						// Local and FileOk to Verified. Any other result stays Server, and an
						// exception counts as Damaged.
						FileStatus status = FileStatus.Server;
						try
						{
							// desc.FilePath is passed by ref, because VerifyFile may switch it to
							// a similarly named file.
							VerifyStatus verify = VerifyFile(inf, ref desc.FilePath);
							if (verify == VerifyStatus.FileNotFound)
								status = FileStatus.Server;
							if (verify == VerifyStatus.FileDamaged)
								status = FileStatus.Damaged;
							if (verify == VerifyStatus.FileIncomplete)
								status = FileStatus.Local;
							if (verify == VerifyStatus.FileOk)
								status = FileStatus.Verified;
						}
						catch (Exception) {
							status = FileStatus.Damaged;
						}
						desc.Status = status;
					}
					Progress_Changed(string.Empty, 0);

					lock (this)
					{
						if (!cancel)
							Monitor.Wait(this);
					}
				}
			}
			catch (Exception e)
			{
				if (cancel)
					return;
				ShowError(e);
			}
		}

		/// <summary>
		/// if file cannot be verified, try to find a similar file in the same folder
		/// </summary>
		private static VerifyStatus VerifyFile(VerifyFileInfo inf, ref string path)
		{
			// FileIncomplete, FileOk and FileIncompleteIncoherent are returned as they are. For
			// other results, the folder is scanned for files whose lowercase name starts with the
			// path's name, stripped of its incomplete and normal extensions.
			VerifyStatus status = VerifyManager.Verify(inf, path);
			if (status == VerifyStatus.FileIncomplete || status == VerifyStatus.FileOk || status == VerifyStatus.FileIncompleteIncoherent)
				return status;

			try
			{
				string goodFilePath = null;
				string subj = TaskDownloadUtil.RemoveIncompleteExtension(path);
				subj = FileNameUtil.GetFilenameWithoutExtension(subj);
				subj = subj.ToLower();
				foreach (string file in Directory.GetFiles(FileNameUtil.GetFolder(path)))
				{
					if (FileNameUtil.GetFilenameWithoutFolder(file).ToLower().StartsWith(subj))
					{
						VerifyStatus otherStatus = VerifyManager.Verify(inf, file);
						// The first candidate that is Incomplete or Ok wins immediately. An Ok
						// file still named as incomplete is reported as Damaged.
						if (otherStatus == VerifyStatus.FileIncomplete)
						{
							path = file;
							return VerifyStatus.FileIncomplete;
						}
						if (otherStatus == VerifyStatus.FileOk)
						{
							path = file;
							return TaskDownloadUtil.IsIncompleteFile(file) ? VerifyStatus.FileDamaged : VerifyStatus.FileOk;
						}
						if (otherStatus == VerifyStatus.FileDamaged)
						{
							// Damaged candidates are only a fallback, and the last one found is
							// kept. If none is found, or an error occurs, the first result is
							// returned with the path unchanged.
							goodFilePath = file;
						}
					}
				}

				if (goodFilePath != null)
				{
					path = goodFilePath;
					return VerifyStatus.FileDamaged;
				}
			}
			catch (Exception) {}

			return status;
		}


		private void ShowError(Exception e)
		{
			AppLog.Log(e);
			try
			{
				string text = string.Empty;
				string file = string.Empty;
				string path = null;
				bool tryInner = false;
				// Read, write and rename failures get localized text, the inner exception's
				// message and a file name line. Other exceptions show only their Message.
				if (e is ReadFileException)
				{
					text = Resources.Instance.GetString("err_read");
					path = ((ReadFileException)e).File;
					tryInner = true;
				}
				else if (e is WriteFileException)
				{
					text = Resources.Instance.GetString("err_write");
					path = ((WriteFileException)e).File;
					tryInner = true;
				}
				else if (e is RenameFileException)
				{
					text = Resources.Instance.GetString("err_rename");
					path = ((RenameFileException)e).File;
					tryInner = true;
				}
				else
				{
					text = e.Message;
				}
				if (tryInner && e.InnerException != null)
					text += "\n" + e.InnerException.Message;
				if (path != null)
					file = Resources.Instance["err_filename"] + " " + FileNameUtil.GetFilenameWithoutFolder(path);
				// The msg_error resource fills {0} with the text, and the appended line holds {1},
				// the file name. The form closes once the dialog is dismissed.
				MessageBox.Show(this, string.Format(resources["msg_error"] +  "\n{1}", text, file), resources["msg_error_title"],
					MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
				Close();
			}
		    catch (Exception e2)
			{
				AppLog.Log(e2);
			}
		}

		private List<string> GetNewFiles()
		{
			List<string> files = null;
			lock (this)
			{
				// The whole list is swapped out, so the worker scans a batch without holding the
				// lock. Null means nothing is pending.
				if (newFiles.Count > 0)
				{
					files = newFiles;
					newFiles = new List<string>();
				}
			}
			return files;
		}

		private void AppEvents_FileDownloaded(string path)
		{
			// Application events may arrive on any thread. Queuing and pulsing under the lock
			// pairs with the Wait in Run.
			lock (this)
			{
				newFiles.Add(path);
				Monitor.PulseAll(this);
			}
		}

		private void AppEvents_DownloadFolderChanged(DownloadFolderMessage message)
		{
			lock (this)
			{
				quickScan = true;
				Monitor.PulseAll(this);
			}
		}

		private void buttonRepair_Click(object sender, System.EventArgs e)
		{
			lock (this)
			{
				// In extract mode the work is done here on the UI thread. In repair mode the
				// worker is only signalled, and the button stays disabled until a later status
				// re-enables it.
				if (cmdUncompress)
				{
					if (PlatformSpecific.Instance.IsRarSupport)
						UncompressArchive(table.Items);
				}
				else
				{
					WinUtil.SetBusy(this, true);
					startRepair = true;
					didRepair = true;
					Monitor.PulseAll(this);
					buttonRepair.Enabled = false;
				}
			}
		}

		private void Sort(List<FileDescription> list)
		{
			// The size comparer's order is inverted relative to sortDown. With sortDown true, the
			// size list is reversed, while other columns keep the comparer's order. An unknown key
			// leaves the order unchanged and may only reverse it.
			bool down = sortDown;
			if (sort == "filename")
				list.Sort(new FileDescription.SortFilename());
			if (sort == "size")
			{
				list.Sort(new FileDescription.SortFilesize());
				down = !down;
			}
			if (sort == "status" || sort == "status_info")
				list.Sort(new FileDescription.SortStatus());
			if (!down)
				list.Reverse();
		}

		private void table_Sort(List<FileDescription> list, string column, bool down)
		{
			// The column is stored so UpdateProgress_3 re-sorts new lists the same way.
			this.sort = column;
			sortDown = down;
			Sort(list);
		}

		private void table_DoubleClickItem(FileDescription desc, int index, string column)
		{
			try
			{
				// An existing local file opens. Otherwise the matched article opens, or failing
				// that a search by file name starts. Errors are ignored.
				if (desc != null && File.Exists(desc.FilePath))
				{
					AppCommandsWindows.Instance.OpenFile(desc.FilePath, false, null);
				}
				else if (desc != null)
				{
					Article art = GetArticle(desc);
					if (art != null)
					{
						cmds.OpenArticle(art);
					}
					else
					{
						AppCommandsWindows.Instance.SearchForFile(desc.FileName);
					}
				}
			}
			catch {}
		}

		private void table_DragDropItems(List<FileDescription> items)
		{
			// Only paths of existing files are dragged, and they are sorted.
			List<string> files = ToFileList(items);
			if (files.Count == 0)
				return;
			files = new List<string>(files);
			files.Sort();
			DataObject data = new DataObject();
			data.SetData(DataFormats.FileDrop, files.ToArray());
			this.DoDragDrop(data, DragDropEffects.All);
		}

		private List<string> ToFileList(List<FileDescription> items)
		{
			List<string> files = new List<string>();
			foreach (FileDescription d in items)
			{
				try
				{
					if (FileUtil.ExistsFile(d.FilePath))
					{
						files.Add(d.FilePath);
					}
				} 
				catch (Exception) {}
			}
			return files;
		}
		
		private void buttonFindMore_Click(object sender, System.EventArgs ea)
		{
			try
			{
				// FindMoreFiles gets the verify file, its base name, the current rows and the
				// missing byte count, and the main window is brought forward.
				new FindMoreFiles(file, fileBasename, table.Items, neededRepairBytes);
				WinUtil.MainWindow.BringToFront();
			} 
			catch (Exception e) 
			{
				AppLog.Log(e);
			}
		}

		private bool ContainsArchiveFiles(List<FileDescription> descList)
		{
			return GetArchiveFile(descList) != null;
		}

		private FileDescription GetArchiveFile(List<FileDescription> descList)
		{
			if (descList == null)
				return null;

			foreach (FileDescription desc in descList)
			{
				// Returns the first listed file recognised as an archive by name, or null for a
				// null list.
				if (FileNameUtil.IsArchiveFile(desc.FileName))
					return desc;
			}
			return null;
		}

		private bool IsArchiveComplete(List<FileDescription> descList)
		{
			FileDescription archFile = GetArchiveFile(descList);
			if (archFile == null)
				return false;
			// Every description in the same RAR set as the first archive must have status Local.
			// Any other status, including Verified, makes the set incomplete.
			UnRarUtil.RarPart part = UnRarUtil.GetPartInfo(archFile.FileName);
			if (part == null)
				return false;
			foreach (FileDescription desc in descList)
			{
				if (part.FileMatches(desc.FileName))
				{
					if (desc.Status != FileStatus.Local)
					{
						return false;
					}
				}
			}
			return true;
		}

		private bool UncompressArchive(List<FileDescription> descList)
		{
			FileDescription archFile = GetArchiveFile(descList);
			if (archFile == null)
				return false;

			if (!IsArchiveComplete(descList))
				return false;

			// The form closes before the archive is opened.
			Close();

			AppCommandsWindows.Instance.OpenArchive(archFile.FilePath, false);
			return true;
		}

		private void buttonAutoDownload_Click(object sender, System.EventArgs e)
		{
			// The verify file and the articles are handed to the auto-download manager, its tab is
			// shown and this form closes.
			AutoDownloadManager.Instance.AddTask(this.file, this.articles, 0, null, false);
			AppCommandsWindows.Instance.OpenAutoDownloadTab();
			Close();
		}

		private void table_ClickItem(object item, int index, string column)
		{
			// Clicking the status icon downloads the row's matched article, if it has one.
			if (column == "status")
			{
				Article art = GetArticle((FileDescription)item);
				if (art != null)
				{
					cmds.DownloadArticle(art);
				}
			}
		}

		private void AppEvents_StatusChanged()
		{
			// The event may come from any thread, so the refresh is posted to the UI thread
			// without waiting.
			ThreadUtilWindows.RunInMainThreadNoWait((Control)this, new System.Threading.ThreadStart(delegate {
				this.table.Refresh();
			}));
		}

		private void Par2RepairForm_Load(object sender, System.EventArgs e)
		{
			using (Graphics g = this.CreateGraphics())
			{
				WinUtil.FixButtons(g, new Control[] {
					buttonCancel,
					buttonRepair,
					buttonFindMore,
					buttonAutoDownload
				});
			}

			// The worker starts only when the form loads, after the buttons are sized.
			StartThread();
		}

		private void table_SelectionChanged(List<FileDescription> selectedItems)
		{
			bool hasArticle = false;
			foreach (FileDescription desc in selectedItems)
			{
				if (GetArticle(desc) != null)
					hasArticle = true;
			}
			// The article menu is offered only when at least one selected row has a matched
			// article.
			if (hasArticle)
			{
				table.ContextMenuStrip = articleContextMenu.GetContextMenu();
			}
			else
			{
				table.ContextMenuStrip = null;
			}
		}

		/// <summary>
		/// Exposes the table's rows to the shared article commands through their matched articles,
		/// skipping rows that have none.
		/// </summary>
		private class ArticleCmdsImpl : ArticleCommands
		{
			private Par2RepairForm frm;

			public ArticleCmdsImpl(Par2RepairForm frm)
			{
				this.frm = frm;
			}

			public override List<Article> GetArticles()
			{
				List<Article> articles = new List<Article>();
				foreach (FileDescription desc in frm.table.GetSelectedItems())
				{
					Article art = frm.GetArticle(desc);
					if (art != null)
						articles.Add(art);
				}
				return articles;
			}

			public override List<Article> GetAllArticles()
			{
				List<Article> articles = new List<Article>();
				foreach (FileDescription desc in frm.table.Items)
				{
					Article art = frm.GetArticle(desc);
					if (art != null)
						articles.Add(art);
				}
				return articles;
			}

			public override Garnefen GetThread()
			{
				// Groups all matched articles under the base name, with an empty MessageID.
				Garnefen group = new Garnefen();
				group.Newsgroup = GetGroupName();
				group.Title = frm.fileBasename;
				group.NiceTitle = frm.fileBasename;
				group.MessageID = string.Empty;
				group.Articles = GetAllArticles();
				return group;
			}

			public override void SelectArticles(List<Article> articles)
			{
				// The Set gives fast membership tests. Rows whose article is in it become the new
				// table selection.
				Set<Article> set = new Set<Article>(articles);
				List<FileDescription> selection = new List<FileDescription>();
				foreach (FileDescription desc in frm.table.Items)
				{
					Article art = frm.GetArticle(desc);
					if (art != null && set.Contains(art))
						selection.Add(desc);
				}
				frm.table.SetSelection(selection);
				frm.table.Refresh();
			}

			protected override void Refresh()
			{
				frm.table.Refresh();
			}
		}
	}
}
