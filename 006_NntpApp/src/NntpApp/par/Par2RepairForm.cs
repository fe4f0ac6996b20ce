/*
 * Shows the data files named by a PAR1 or PAR2 set, or by a verification file list for any other
 * file, with each file's status, and runs scanning and repair on one background thread. The
 * engine's progress and status callbacks store a snapshot in fields guarded by lock(this) and call
 * Update. Update runs a delayed task that invokes DoUpdate2 on the main window's thread, which
 * copies the snapshot and refreshes the table, labels and buttons. UI and application events set
 * flags or queue file names, then pulse the form's monitor to wake the worker waiting in
 * ThreadMain. Dispose sets disposed, stops the engine and pulses, so the worker leaves its loop.
 */
namespace NntpApp.par
{
	using System;
	using System.Drawing;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.IO;
	using System.Windows.Forms;
	using System.Threading;

	using NntpApp.util;
	using NntpApp.nntp;
	using NntpApp.controls;
	using NntpApp.forms;
	using NntpApp.nntp.rar;
	using NntpApp.nntp.autodl;
	using NntpApp.nntp.verify;
	using NntpApp.task;
	using NntpApp.nntp.yenc;

	public class Par2RepairForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Localized strings for this form, created once by the static constructor and shared by
		/// every instance.
		/// </summary>
		private static XResource resource;

		private List<Article> articles;
		/// <summary>
		/// A Par2Repair or Par1Repair chosen by the constructor; it stays null in existing-files
		/// mode, where the worker never touches it.
		/// </summary>
		private ParRepair par;
		private string par2File;
		/// <summary>
		/// Base name of the set, used as the window title and thread title; null when the opened
		/// file is neither PAR1 nor PAR2.
		/// </summary>
		private string par2Name;
		/// <summary>
		/// Update runs this for each progress or status callback; its action, DoUpdate, moves the
		/// refresh onto the main window's thread.
		/// </summary>
		private DelayedTask changeTask;

		/// <summary>
		/// Set by OnStatusChanged and cleared by DoUpdate2, so table and button state are rebuilt
		/// only after a new status arrives.
		/// </summary>
		private bool statusChanged = false;
		private RepairStatus status;
		private string currentFile = null;
		private int currentProgress = 0;
		private long numbadbytes = 0;
		/// <summary>
		/// Taken by DoUpdate2 and then set to null, so a given list replaces the table rows once.
		/// </summary>
		private List<FileDescription> currentFiles = null;
		/// <summary>
		/// Starts at -1, which no list count can equal, so the first non-null list is always
		/// accepted; a later list with the same count is ignored.
		/// </summary>
		private int currentNumFiles = -1;

		/// <summary>
		/// File names queued by OnFileDownloaded; GetPendingFiles swaps in a fresh list under the
		/// lock.
		/// </summary>
		private List<string> eventList = new List<string>();
		/// <summary>
		/// Guarded by lock(this) so CreateRepaingThread starts at most one worker.
		/// </summary>
		private bool createdThread = false;

		private string sortColumn = "Filename";
		private bool sortAsc = true;

		/// <summary>
		/// These three are read by the worker outside the lock, hence volatile; they are written
		/// under the lock.
		/// </summary>
		private volatile bool disposed = false;
		private volatile bool reRepair = false;
		private volatile bool reScan = false;
		/// <summary>
		/// Once true, a READY_TO_REPAIR status is displayed as REPAIRED.
		/// </summary>
		private bool userInitiatedRepairStarted = false;
		private bool existingFilesMode = false;
		private bool showTryRarButton = false;
		/// <summary>
		/// True while the repair button is labelled for trying to unrar; OnRepair uses it to choose
		/// between opening the archive and starting a repair.
		/// </summary>
		private bool showTryRarButtonInTryingState = false;

		private ArticleCommands cmd;
		/// <summary>
		/// Cache filled by LookupArticles and read by GetArticle; a row that has a match is never
		/// matched again.
		/// </summary>
		private Map<FileDescription, Article> descToArticle = new Map<FileDescription, Article>();

		/// <summary>
		/// The delegates are kept so Dispose can unsubscribe the same instances from AppEvents.
		/// </summary>
		private FileDownloadedHandler fileDownloadedHandler;
		private DownloadFolderChangedHandler downloadFolderChangedHandler;
		private StatusChangedHandler statusChangedHandler;

		private TableFileDescription table;
		private System.Windows.Forms.Button cancel;
		private System.Windows.Forms.Button repair;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Label info;
		private System.Windows.Forms.Label verifyInfo;
		private System.Windows.Forms.Button findButton;
		private System.Windows.Forms.Button downloadButton;
		private NntpApp.forms.ArticleContextMenu tableContextMenu;

		static Par2RepairForm()
		{
			resource = new XResource("Par2RepairForm");
		}

		/// <summary>
		/// A null article list becomes empty. The PAR2 check runs before the PAR1 check, and a file
		/// that passes neither switches the form to existing-files mode without a repair engine.
		/// </summary>
		public Par2RepairForm(string parfile, List<Article> articles)
		{
			InitializeComponent();
			Icon = ZalraDor.AppIcon;

			if (articles == null)
			{
				articles = new List<Article>();
			}
			this.articles = articles;

			InitColumns();

			cmd = new MyArticleCommands(this);
			tableContextMenu.SetArticleCommands(cmd);
			// No plain context menu; OnTableSelectionChanged sets a context menu strip only when a
			// selected row has a matched article.
			table.ContextMenu = null;

			par2File = parfile;
			changeTask = new DelayedTask(300, new ThreadStart(DoUpdate));

			if (Par2Util.IsPar2File(parfile))
			{
				par2Name = Par2Util.GetPar2Basename(FileNameUtil.GetFilenameWithoutFolder(parfile));
				Text = par2Name;
				par = new Par2Repair(parfile);
				((Par2Repair) par).Progress.Changed += new ProgressStatusChanged(OnProgressChanged);
				((Par2Repair) par).StatusChanged += new Par2Repair.StatusChangedDlg(OnStatusChanged);
			}
			else if (Par2Util.IsPar1File(parfile))
			{
				par2Name = Par2Util.GetPar1Basename(FileNameUtil.GetFilenameWithoutFolder(parfile));
				Text = par2Name;
				par = new Par1Repair(parfile);
				((Par1Repair) par).Progress.Changed += new ProgressStatusChanged(OnProgressChanged);
				((Par1Repair) par).StatusChanged += new Par1Repair.StatusChangedDlg(OnStatusChanged);
			}
			else
			{
				// Existing-files mode: the worker verifies the files listed for this file instead
				// of running a PAR engine, and auto-download is hidden.
				par2Name = null;
				Text = FileNameUtil.GetFilenameWithoutExtension(parfile);
				existingFilesMode = true;
				downloadButton.Visible = false;
			}

			fileDownloadedHandler = new FileDownloadedHandler(OnFileDownloaded);
			AppEvents.FileDownloaded += fileDownloadedHandler;
			downloadFolderChangedHandler = new DownloadFolderChangedHandler(OnDownloadFolderChanged);
			AppEvents.DownloadFolderChanged += downloadFolderChangedHandler;
			statusChangedHandler = new StatusChangedHandler(OnAppStatusChanged);
			AppEvents.StatusChanged += statusChangedHandler;

			WinUtil.Translate(resource, new Control[] { repair, findButton, downloadButton });
			cancel.Text = resource.Cancel;
			WinUtil.InitColors(this);
		}

		/// <summary>
		/// Adds a fixed 20-pixel icon column, then name, size and status columns. The sort comes
		/// from sortColumn and sortAsc before the saved layout is loaded.
		/// </summary>
		private void InitColumns()
		{
			TableFileDescription.Column statusColumn = (TableFileDescription.Column) table.AddColumn("Status", "", 20);
			statusColumn.AddImage(new TableFileDescription.GetImage(GetStatusIcon), 20);
			statusColumn.CanResize = false;
			statusColumn.CanMove = false;

			TableFileDescription.Column nameColumn = (TableFileDescription.Column) table.AddColumn("Name", "Header_Files_Name", 400);
			nameColumn.AddText(new TableFileDescription.GetText(GetFileName));

			TableFileDescription.Column filesizeColumn = (TableFileDescription.Column) table.AddSizeColumn("Size", "Header_Files_Size", new TableFileDescription.GetTextStyle(GetFilesize), 60);

			TableFileDescription.Column statusColumn2 = (TableFileDescription.Column) table.AddColumn("Status", "Header_Files_Status", 150);
			statusColumn2.AddTextStyle(new TableFileDescription.GetTextStyle(GetStatus));
			table.Localize(Resources.Instance);

			table.SetSort(sortColumn, sortAsc);
			table.LoadConfig("ParFilesColumns");
		}

		/// <summary>
		/// Combines the file-type icon with an overlay picked by status. FOUND rows with a matched
		/// article use the article's icon instead, and any other status gives no icon.
		/// </summary>
		private Image GetStatusIcon(FileDescription desc)
		{
			FileStatus fileStatus = desc.Status;
			if (fileStatus == FileStatus.COMPLETE || fileStatus == FileStatus.CORRUPT || fileStatus == FileStatus.NOTOWNED)
			{
				return Images.Get(NntpUtil.GetFileIcon(desc.FileName) | XImage.SEARCH);
			}
			else if (fileStatus == FileStatus.RECOVERABLE)
			{
				return Images.Get(NntpUtil.GetFileIcon(desc.FileName) | XImage.BRIEFCASE);
			}
			else if (fileStatus == FileStatus.FOUND)
			{
				Article article = GetArticle(desc);
				if (article != null)
				{
					return Images.Get(NntpUtil.GetArticleIcon(article, true, null));
				}
				else
				{
					return Images.Get(NntpUtil.GetFileIcon(desc.FileName) | XImage.BRIEFCASE);
				}
			}
			else if (fileStatus == FileStatus.MISSING)
			{
				return Images.Get(NntpUtil.GetFileIcon(desc.FileName) | XImage.NOTOWNED);
			}
			return null;
		}

		private string GetFileName(FileDescription desc)
		{
			return desc.FileName;
		}

		/// <summary>
		/// A length of -1 means unknown; the matched article's size is used instead, and the cell
		/// stays blank if that is also unknown.
		/// </summary>
		private XTextStyle GetFilesize(FileDescription desc)
		{
			long size = desc.FileLength;
			if (size == -1)
			{
				Article article = GetArticle(desc);
				if (article != null)
				{
					size = article.Size;
				}
			}
			if (size == -1)
			{
				return new XTextStyle("");
			}
			return NntpUtil.FormatSizeStyle(size);
		}

		/// <summary>
		/// Text comes from the resource key "File_" plus the status name. For RECOVERABLE, 30 of 40
		/// slices gives 30*100/40 = 75 and appends ", 75 %". Math.Max guards a zero slice count,
		/// values over 100 are capped, and 0 % adds nothing.
		/// </summary>
		private XTextStyle GetStatus(FileDescription desc)
		{
			FileStatus fileStatus = desc.Status;
			Article article = GetArticle(desc);

			XTextStyle style = new XTextStyle(Resources.Instance.GetString("File_" + fileStatus.ToString()));
			if (fileStatus == FileStatus.FOUND)
			{
				if (article == null)
				{
					style.Color = XColor.DarkRed;
				}
				else
				{
					style.Color = XColor.Black;
					style.Text = Resources.Instance.GetString("File_FOUND_DOWNLOADED");
				}
			}
			else if (fileStatus == FileStatus.RECOVERABLE)
			{
				style.Color = XColor.DarkRed;
				int percent = desc.NumFoundSlices * 100 / Math.Max(1, desc.NumSlices);
				if (percent > 0)
				{
					if (percent > 100)
					{
						percent = 100;
					}
					style.Text += ", " + percent + " %";
				}
			}
			else if (fileStatus == FileStatus.COMPLETE || fileStatus == FileStatus.CORRUPT || fileStatus == FileStatus.NOTOWNED)
			{
				style.Color = XColor.DarkBlue;
			}

			return style;
		}

		/// <summary>
		/// The handlers are removed first. Then, under the lock, disposed is set, the engine is
		/// stopped and every waiter is pulsed, so a worker blocked in Monitor.Wait wakes, sees
		/// disposed and exits.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				AppEvents.FileDownloaded -= fileDownloadedHandler;
				AppEvents.DownloadFolderChanged -= downloadFolderChangedHandler;
				AppEvents.StatusChanged -= statusChangedHandler;
				lock (this)
				{
					disposed = true;
					if (par != null)
					{
						par.Stop();
					}
					Monitor.PulseAll(this);
				}
				Par2RepairManager.Instance.Closed(this);
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.table = new NntpApp.controls.TableFileDescription();
			this.cancel = new System.Windows.Forms.Button();
			this.repair = new System.Windows.Forms.Button();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.info = new System.Windows.Forms.Label();
			this.verifyInfo = new System.Windows.Forms.Label();
			this.findButton = new System.Windows.Forms.Button();
			this.downloadButton = new System.Windows.Forms.Button();
			this.tableContextMenu = new NntpApp.forms.ArticleContextMenu();
			this.SuspendLayout();
			// 
			// table
			// 
			this.table.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
				| System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.table.BackColor = System.Drawing.SystemColors.Control;
			this.table.CanChangeSelection = true;
			this.table.Font = new System.Drawing.Font("Verdana", 8.25F);
			this.table.HeaderHeight = 18;
			this.table.ItemHeight = 16;
			this.table.Location = new System.Drawing.Point(0, 0);
			this.table.Name = "table";
			this.table.ScrollBarAlwaysVisible = false;
			this.table.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.table.Size = new System.Drawing.Size(672, 436);
			this.table.TabIndex = 0;
			this.table.SelectionChanged += new NntpApp.controls.Table<NntpApp.par.FileDescription>.SelectionChangedHandler(this.OnTableSelectionChanged);
			this.table.Sort += new NntpApp.controls.Table<NntpApp.par.FileDescription>.SortEventHandler(this.OnSort);
			this.table.ClickItem += new NntpApp.controls.Table<NntpApp.par.FileDescription>.ClickItemHandler(this.OnTableSelect);
			this.table.DragDropItems += new NntpApp.controls.Table<NntpApp.par.FileDescription>.DragDropItemsHandler(this.OnDragged);
			this.table.DoubleClickItem += new NntpApp.controls.Table<NntpApp.par.FileDescription>.ClickItemHandler(this.OnTableDoubleClick);
			// 
			// cancel
			// 
			this.cancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.cancel.Location = new System.Drawing.Point(580, 508);
			this.cancel.Name = "cancel";
			this.cancel.Size = new System.Drawing.Size(80, 23);
			this.cancel.TabIndex = 1;
			this.cancel.Text = "Cancel";
			this.cancel.Click += new System.EventHandler(this.OnClickClose);
			// 
			// repair
			// 
			this.repair.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.repair.Enabled = false;
			this.repair.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.repair.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.repair.Location = new System.Drawing.Point(500, 508);
			this.repair.Name = "repair";
			this.repair.Size = new System.Drawing.Size(76, 23);
			this.repair.TabIndex = 2;
			this.repair.Text = "Repair";
			this.repair.Click += new System.EventHandler(this.OnRepair);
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
			// info
			// 
			this.info.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.info.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.info.Location = new System.Drawing.Point(8, 452);
			this.info.Name = "info";
			this.info.Size = new System.Drawing.Size(656, 24);
			this.info.TabIndex = 4;
			this.info.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.info.UseMnemonic = false;
			// 
			// verifyInfo
			// 
			this.verifyInfo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.verifyInfo.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.verifyInfo.Location = new System.Drawing.Point(8, 480);
			this.verifyInfo.Name = "verifyInfo";
			this.verifyInfo.Size = new System.Drawing.Size(656, 20);
			this.verifyInfo.TabIndex = 5;
			this.verifyInfo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.verifyInfo.UseMnemonic = false;
			// 
			// findButton
			// 
			this.findButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.findButton.Enabled = false;
			this.findButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.findButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.findButton.Location = new System.Drawing.Point(404, 508);
			this.findButton.Name = "findButton";
			this.findButton.Size = new System.Drawing.Size(80, 23);
			this.findButton.TabIndex = 6;
			this.findButton.Text = "Find";
			this.findButton.Click += new System.EventHandler(this.OnFind);
			// 
			// downloadButton
			// 
			this.downloadButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.downloadButton.Enabled = false;
			this.downloadButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.downloadButton.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.downloadButton.Location = new System.Drawing.Point(316, 508);
			this.downloadButton.Name = "downloadButton";
			this.downloadButton.Size = new System.Drawing.Size(84, 23);
			this.downloadButton.TabIndex = 7;
			this.downloadButton.Text = "Download";
			this.downloadButton.Click += new System.EventHandler(this.OnAutoLoad);
			// 
			// tableContextMenu
			// 
			this.tableContextMenu.Location = new System.Drawing.Point(256, 80);
			this.tableContextMenu.Name = "tableContextMenu";
			this.tableContextMenu.Size = new System.Drawing.Size(136, 24);
			this.tableContextMenu.TabIndex = 8;
			this.tableContextMenu.Visible = false;
			// 
			// Par2RepairForm
			// 
			this.AcceptButton = this.repair;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cancel;
			this.ClientSize = new System.Drawing.Size(672, 538);
			this.Controls.Add(this.cancel);
			this.Controls.Add(this.repair);
			this.Controls.Add(this.tableContextMenu);
			this.Controls.Add(this.downloadButton);
			this.Controls.Add(this.findButton);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.verifyInfo);
			this.Controls.Add(this.info);
			this.Controls.Add(this.table);
			this.Name = "Par2RepairForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Repair...";
			this.Closed += new System.EventHandler(this.OnClosed);
			this.Activated += new System.EventHandler(this.OnActivated);
			this.Load += new System.EventHandler(this.OnFormLoad);
			this.ResumeLayout(false);
		}
		#endregion

		
		private void OnClosed(object sender, EventArgs e)
		{
			this.Dispose();
		}

		private void OnActivated(object sender, EventArgs e)
		{
			table.Focus();
		}

		/// <summary>
		/// Called from OnFormLoad; a later call does nothing.
		/// </summary>
		private void CreateRepaingThread()
		{
			lock(this)
			{
				if (!createdThread)
				{
					createdThread = true;
					ThreadUtil.StartThread("Par2RepairForm", new ThreadStart(ThreadMain));
				}
			}
		}

		private void OnClickClose(object sender, EventArgs ev)
		{
			Close();
		}

		/// <summary>
		/// The engine calls this during its work, and ThreadMain calls it with ("", 0) after each
		/// step to clear the bar and label.
		/// </summary>
		private void OnProgressChanged(string fileName, int progress)
		{
			lock(this)
			{
				currentFile = fileName;
				currentProgress = progress;
			}
			Update();
		}

		/// <summary>
		/// The list is adopted only when its count differs from the last one. In existing-files
		/// mode the same list is passed each time, and its rows change in place.
		/// </summary>
		private void OnStatusChanged(RepairStatus a_status, long a_numbadbytes, List<FileDescription> fileDescriptions, long neededBySize)
		{
			lock(this)
			{
				statusChanged = true;
				status = a_status;
				numbadbytes = a_numbadbytes;
				if (fileDescriptions != null && currentNumFiles != fileDescriptions.Count)
				{
					currentFiles = fileDescriptions;
					currentNumFiles = fileDescriptions.Count;
				}
			}
			Update();
		}

		/// <summary>
		/// Ignores calls after disposal so no refresh is queued for a closed form.
		/// </summary>
		private void Update()
		{
			if (disposed)
			{
				return;
			}
			changeTask.Run();
		}

		/// <summary>
		/// The outer catch logs failures from Invoke, for example when the main window can no
		/// longer process the call.
		/// </summary>
		private void DoUpdate()
		{
			if (disposed)
			{
				return;
			}
			try
			{
				ZalraDor.Instance.Invoke(new ThreadStart(DoUpdate2));
			}
			catch (Exception e)
			{
				AppLog.Log(e);
			}
		}

		/// <summary>
		/// Copies the shared fields and clears the one-shot ones while holding the lock, then does
		/// all control work outside it. Progress and info update on every call, while rows and
		/// buttons update only after a status change.
		/// </summary>
		private void DoUpdate2()
		{
			if (disposed)
			{
				return;
			}
			try
			{
				bool statusChanged;
				string currentFile;
				int currentProgress;

				RepairStatus status;
				long numbadbytes;
				List<FileDescription> currentFiles;
				lock(this)
				{
					statusChanged = this.statusChanged;
					currentFile = this.currentFile;
					currentProgress = this.currentProgress;

					status = this.status;
					numbadbytes = this.numbadbytes;
					currentFiles = this.currentFiles;

					this.statusChanged = false;
					this.currentFiles = null;
				}

				// ProgressBar.Value throws outside its range, which defaults to 0 to 100, so the
				// value is clamped first.
				currentProgress = Math.Min(100, Math.Max(0, currentProgress));

				progressBar.Value = currentProgress;

				if (currentFile == null)
				{
					currentFile = "";
				}

				info.Text = currentFile;

				if (statusChanged)
				{
					if (currentFiles != null)
					{
						// A copy is stored and sorted with the current sort settings, so the
						// engine's own list keeps its order.
						table.Items = new List<FileDescription>(currentFiles);
						showTryRarButton = CanTryUnrarSomething(currentFiles);
						SortList(table.Items);
					}

					LookupArticles();

					table.Refresh();

					if (status == RepairStatus.READY_TO_REPAIR && userInitiatedRepairStarted)
					{
						status = RepairStatus.REPAIRED;
					}

					String statusString = Resources.Instance.GetString("ParStatus_" + status.ToString());
					
					// The status text holds "@", which becomes the formatted count of bad bytes.
					if (status == RepairStatus.NEED_MORE_BLOCKS)
					{
						statusString = statusString.Replace("@", NntpUtil.FormatSize(numbadbytes));
					}
					verifyInfo.Text = statusString;

					// The button has three roles: done for a finished or RAR-matched set; try
					// unrar when RAR is supported, the rows include an archive and every part of
					// it is COMPLETE; otherwise repair, enabled only when READY_TO_REPAIR.
					if (status == RepairStatus.COMPLETE || status == RepairStatus.CORRUPT || status == RepairStatus.RAR_MATCH)
					{
						repair.Enabled = true;

						repair.Text = Resources.Instance["Par2Button_Done"];
						showTryRarButtonInTryingState = false;
					}
					else if (NntpApp.util.PlatformSpecific.Instance.IsRarSupport && showTryRarButton && ExistsFilesToTry(table.Items))
					{
						repair.Enabled = true;

						repair.Text = Resources.Instance["Par2Button_TryUnrar"];
						showTryRarButtonInTryingState = true;
					}
					else
					{
						repair.Enabled = status == RepairStatus.READY_TO_REPAIR;

						repair.Text = Resources.Instance["Par2Button_Repair"];
						showTryRarButtonInTryingState = false;
					}

					bool hasFiles = table.Items.Count > 0;
					findButton.Enabled = hasFiles;
					downloadButton.Enabled = hasFiles;
				}
			}
			catch (Exception e)
			{
				AppLog.Log(e);
			}
		}


		/// <summary>
		/// Callers treat a null result as meaning the row has no matching article.
		/// </summary>
		private Article GetArticle(FileDescription desc)
		{
			if (desc == null)
			{
				return null;
			}
			return descToArticle[desc];
		}

		/// <summary>
		/// For each row not cached yet, takes the first article whose subject contains the file
		/// name, ignoring case; for example, a row named movie.r01 matches a subject containing
		/// "Movie.R01". Rows with no match are tried again on the next refresh.
		/// </summary>
		private void LookupArticles()
		{
				foreach (FileDescription desc in table.Items)
				{
					if (!descToArticle.ContainsKey(desc))
					{
						foreach (Article article in articles)
						{
							if (article.Subject.ToLower().IndexOf(desc.FileName.ToLower()) != -1)
							{
								descToArticle[desc] = article;
								break;
							}
						}
					}
				}
		}


		/// <summary>
		/// PAR mode scans once, then loops. A rescan is handled first, then a requested repair,
		/// otherwise newly downloaded files are scanned. With nothing to do it waits. The flags are
		/// checked again under the lock before waiting, so a pulse sent between the checks is not
		/// lost.
		/// </summary>
		private void ThreadMain()
		{
			if (disposed)
			{
				return;
			}
			Program.SetLanguage();
			try
			{
				if (existingFilesMode)
				{
					ThreadModeFindMatching();
				}
				else
				{
					par.InitialScan();
					
					OnProgressChanged("", 0);

					while (!disposed)
					{
						if (reScan)
						{
							reScan = false;
							par.QuickScan();

							OnProgressChanged("", 0);
						}

						if (reRepair)
						{
							WinUtil.SetBusy(this, true);
							reRepair = false;
							par.Repair();
							WinUtil.SetBusy(this, false);

							OnProgressChanged("", 0);
						}
						else
						{
							List<string> list = GetPendingFiles();
							if (list != null)
							{
								par.ScanNewFiles(list, false);

								OnProgressChanged("", 0);
							}
							else
							{
								lock(this)
								{
									if (!disposed && !reScan && !reRepair && eventList.Count == 0)
										Monitor.Wait(this);
								}
							}
						}
					}												
				}
			}
			catch (Exception e)
			{
				// Errors after disposal are dropped. Otherwise HandleError shows them and closes
				// the form.
				if (disposed)
				{
					return;
				}
				HandleError(e);
			}
		}


		/// <summary>
		/// Builds one MISSING row per listed file. FilePath is the folder plus the checked name,
		/// and the length comes from the list or, failing that, from disk. Each pass verifies every
		/// file, reporting i*100/count progress: with 4 files that is 0, 25, 50 and 75. The worker
		/// then waits until a pulse arrives, from a download, a folder change, a repair click or
		/// disposal, and verifies them all again.
		/// </summary>
		private void ThreadModeFindMatching()
		{
			try
			{
				List<VerifyFileInfo> files = VerifyManager.ListFiles(par2File);
				if (files == null)
				{
					return;
				}

				String folder = FileNameUtil.GetFolder(par2File);

				List<FileDescription> descList = new List<FileDescription>();

				foreach (VerifyFileInfo f in files)
				{
					FileDescription d = new FileDescription();
					d.FileNameOriginal = f.Filename;
					d.FileName = SecurityUtil.CheckFilename(f.Filename, true);
					d.FilePath = folder + d.FileName;
					d.FileLength = f.IsSize ? f.Size : -1;
					if (!f.IsSize)
					{
						try
						{
							if (System.IO.File.Exists(d.FilePath))
							{
								d.FileLength = new System.IO.FileInfo(d.FilePath).Length;
							}
						}
						catch (Exception)
						{
						}
					}
					d.Status = FileStatus.MISSING;
					descList.Add(d);
				}

				while (!disposed)
				{
					for (int i = 0; i < files.Count; i++)
					{
						if (disposed)
						{
							break;
						}

						VerifyFileInfo file = files[i];
						FileDescription desc = descList[i];

						int progress = i * 100 / files.Count;
						OnStatusChanged(RepairStatus.NOT_ANALYZED, 0, descList, 0);
						OnProgressChanged(desc.FileName, progress);

						// OK maps to FOUND, and any status without its own mapping also stays
						// FOUND; an exception during verification marks the row RECOVERABLE.
						FileStatus newStatus = FileStatus.FOUND;
						try
						{
							// FilePath is passed by ref because VerifyArticles may point the row
							// at a differently named file that verified better.
							VerifyStatus vstatus = VerifyArticles(file, ref desc.FilePath);
							if (vstatus == VerifyStatus.OK)
							{
								newStatus = FileStatus.FOUND;
							}
							if (vstatus == VerifyStatus.RECOVERABLE)
							{
								newStatus = FileStatus.RECOVERABLE;
							}
							if (vstatus == VerifyStatus.COMPLETE)
							{
								newStatus = FileStatus.COMPLETE;
							}
							if (vstatus == VerifyStatus.CORRUPT)
							{
								newStatus = FileStatus.CORRUPT;
							}
						}
						catch (Exception)
						{
							newStatus = FileStatus.RECOVERABLE;
						}

						desc.Status = newStatus;
					}

					OnProgressChanged("", 0);

					lock(this)
					{
						if (!disposed)
							Monitor.Wait(this);
					}
				}								
			}
			catch (Exception e)
			{
				if (disposed)
				{
					return;
				}
				HandleError(e);
			}
		}


		/// <summary>
		/// COMPLETE, CORRUPT and UNKNOWN for the expected path are returned at once. Otherwise
		/// every file in the folder whose name starts with the expected base name, lowercased, is
		/// verified. The first COMPLETE wins. The first CORRUPT wins too, as RECOVERABLE if it is
		/// an incomplete download. The last RECOVERABLE is used if nothing better appears.
		/// </summary>
		private static VerifyStatus VerifyArticles(VerifyFileInfo file, ref String filePath)
		{
			VerifyStatus status = VerifyManager.Verify(file, filePath);

			if (status == VerifyStatus.COMPLETE || status == VerifyStatus.CORRUPT || status == VerifyStatus.UNKNOWN)
			{
				return status;
			}

			try
			{
				String bestMatch = null;

				// For video.avi the key is "video", so video.avi and video_2.avi are both
				// candidates. The outcome can depend on Directory.GetFiles order.
				String fileKey = TaskDownloadUtil.RemoveIncompleteExtension(filePath);
				fileKey = FileNameUtil.GetFilenameWithoutExtension(fileKey);
				fileKey = fileKey.ToLower();

				foreach(String file2 in Directory.GetFiles(FileNameUtil.GetFolder(filePath)))
				{
					if (FileNameUtil.GetFilenameWithoutFolder(file2).ToLower().StartsWith(fileKey))
					{
						VerifyStatus status2 = VerifyManager.Verify(file, file2);
						if (status2 == VerifyStatus.COMPLETE)
						{
							filePath = file2;
							return VerifyStatus.COMPLETE;
						}
						if (status2 == VerifyStatus.CORRUPT)
						{
							filePath = file2;
							return TaskDownloadUtil.IsIncompleteFile(file2) ? VerifyStatus.RECOVERABLE : VerifyStatus.CORRUPT;
						}
						if (status2 == VerifyStatus.RECOVERABLE)
						{
							bestMatch = file2;
						}
					}
				}

				if (bestMatch != null)
				{
					filePath = bestMatch;
					return VerifyStatus.RECOVERABLE;
				}
			}
			catch (Exception)
			{
			}

			return status;
		}

		/// <summary>
		/// Read, write and rename exceptions get a localized message with the inner exception's
		/// message and the file name as details. Any other exception shows its own message. The
		/// form closes after the message box.
		/// </summary>
		private void HandleError(Exception e)
		{
			AppLog.Log(e);
			try
			{
				string errorMsg = "";
				string details = "";
				string file = null;

				bool fileError = false;

				if (e is Errors.ReadFileException)
				{
					errorMsg = Resources.Instance.GetString("Error_Message_Read");
					file = ((Errors.ReadFileException)e).File;
					fileError = true;
				}
				else if (e is Errors.WriteFileException)
				{
					errorMsg = Resources.Instance.GetString("Error_Message_Write");
					file = ((Errors.WriteFileException)e).File;
					fileError = true;
				}
				else if (e is Errors.RenameFileException)
				{
					errorMsg = Resources.Instance.GetString("Error_Message_Rename");
					file = ((Errors.RenameFileException)e).File;
					fileError = true;
				}
				else
				{
					errorMsg = e.Message;
				}

				if (fileError && e.InnerException != null)
				{
					errorMsg = errorMsg + ": " + e.InnerException.Message;
				}

				if (file != null)
				{
					details = Resources.Instance["Error_Details_File"] + ": " + FileNameUtil.GetFilenameWithoutFolder(file);
				}

				MessageBox.Show(this, string.Format(resource["Par2RepairForm_Error"], errorMsg, details), resource["Error_Title"], MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
				Close();
			}
			catch (Exception e2)
			{
				AppLog.Log(e2);
			}
		}


		/// <summary>
		/// Swapping the list lets the worker scan the names outside the lock while new events fill
		/// a fresh list; it returns null when nothing is queued.
		/// </summary>
		private List<string> GetPendingFiles()
		{
			List<string> result = null;

			lock(this)
			{
				if (eventList.Count > 0)
				{
					result = eventList;
					eventList = new List<string>();
				}
			}

			return result;
		}


		/// <summary>
		/// Queues the name and wakes the worker; in existing-files mode the pulse alone triggers a
		/// full re-verify.
		/// </summary>
		private void OnFileDownloaded(string a_filename)
		{
			lock(this)
			{
				eventList.Add(a_filename);
				Monitor.PulseAll(this);
			}
		}

		private void OnDownloadFolderChanged()
		{
			lock(this)
			{
				reScan = true;
				Monitor.PulseAll(this);
			}
		}

		/// <summary>
		/// In try-unrar state it may close the form and open the archive. Otherwise it flags a
		/// repair for the worker, marks the form busy and disables the button until the next status
		/// refresh.
		/// </summary>
		private void OnRepair(object sender, EventArgs e)
		{
			lock(this)
			{
				if (showTryRarButtonInTryingState)
				{
					if (NntpApp.util.PlatformSpecific.Instance.IsRarSupport)
					{
						RarMatch(table.Items);
					}
				}
				else
				{
					WinUtil.SetBusy(this, true);
					reRepair = true;
					userInitiatedRepairStarted = true;
					Monitor.PulseAll(this);
					repair.Enabled = false;
				}
			}
		}


		/// <summary>
		/// Both the column keys and the names used by the initial sort are accepted. Size sorting
		/// flips the direction once more, and an unknown column keeps the order but is still
		/// reversed when descending.
		/// </summary>
		private void SortList(List<FileDescription> list)
		{
			bool asc = sortAsc;
			if (sortColumn == "Filename" || sortColumn == "Name")
			{
				list.Sort(new FileDescription.SortFilename());
			}
			if (sortColumn == "Filesize" || sortColumn == "Size")
			{
				list.Sort(new FileDescription.SortFilesize());
				asc = !asc;
			}
			if (sortColumn == "Status" || sortColumn == "Status2")
			{
				list.Sort(new FileDescription.SortStatus());
			}

			if (!asc)
			{
				list.Reverse();
			}
		}


		/// <summary>
		/// Stores the sort so lists that arrive later from DoUpdate2 are ordered the same way.
		/// </summary>
		private void OnSort(List<FileDescription> list, string column, bool asc)
		{
			sortColumn = column;
			sortAsc = asc;
			SortList(list);
		}

		/// <summary>
		/// Opens the file if it exists on disk; otherwise opens the matched article, or with no
		/// match, searches for the file name. All failures are ignored.
		/// </summary>
		private void OnTableDoubleClick(FileDescription desc, int index, string columnKey)
		{
			try
			{
				if (desc != null && File.Exists(desc.FilePath))
				{
					AppCommandsWindows.Instance.OpenFile(desc.FilePath, false, null);
				}
				else if (desc != null)
				{
					Article article = GetArticle(desc);
					if (article != null)
					{
						cmd.OpenArticle(article);
					}
					else
					{
						AppCommandsWindows.Instance.SearchForFile(desc.FileName);
					}
				}
			}
			catch
			{
			}
		}

		/// <summary>
		/// Only paths that exist are dragged, in sorted order; nothing starts when none exist.
		/// </summary>
		private void OnDragged(List<FileDescription> items)
		{
			List<String> files = GetFilesFromDescription(items);
			if (files.Count == 0)
			{
				return;
			}

			files = new List<string>(files);
			files.Sort();

			DataObject data = new DataObject();
			data.SetData(DataFormats.FileDrop, files.ToArray());
			DoDragDrop(data, DragDropEffects.Scroll | DragDropEffects.Move | DragDropEffects.Copy);
		}


		private List<String> GetFilesFromDescription(List<FileDescription> items)
		{
			List<String> result = new List<String>();
			foreach(FileDescription desc in items)
			{
				try
				{
					if (FileUtil.ExistsFile(desc.FilePath))
					{
						result.Add(desc.FilePath);
					}
				}
				catch (Exception)
				{
				}
			}
			return result;
		}

		private void OnFind(object sender, EventArgs e)
		{
			try
			{
				new FindMoreFiles(par2File, par2Name, table.Items, numbadbytes);
				ZalraDor.Instance.BringToFront();
			}
			catch (Exception ex)
			{
				AppLog.Log(ex);
			}
		}

		private bool CanTryUnrarSomething(List<FileDescription> descList)
		{
			return GetOpenFile(descList) != null;
		}

		/// <summary>
		/// Returns the first row, in list order, whose name is an archive file.
		/// </summary>
		private FileDescription GetOpenFile(List<FileDescription> descList)
		{
			if (descList == null)
			{
				return null;
			}

			foreach(FileDescription desc in descList)
			{
				if (FileNameUtil.IsArchiveFile(desc.FileName))
				{
					return desc;
				}
			}

			return null;
		}

		/// <summary>
		/// True only if that archive's part naming can be parsed and every row belonging to the
		/// same archive set is COMPLETE.
		/// </summary>
		private bool ExistsFilesToTry(List<FileDescription> descList)
		{
			FileDescription desc = GetOpenFile(descList);
			if (desc == null)
			{
				return false;
			}

			UnRarUtil.RarPart part = UnRarUtil.GetPartInfo(desc.FileName);
			if (part == null)
			{
				return false;
			}

			foreach(FileDescription desc2 in descList)
			{
				if (part.FileMatches(desc2.FileName) && desc2.Status != FileStatus.COMPLETE)
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Checks the same conditions as the button state, then closes this form and opens the
		/// archive.
		/// </summary>
		private bool RarMatch(List<FileDescription> descList)
		{
			FileDescription desc = GetOpenFile(descList);
			if (desc == null)
			{
				return false;
			}

			if (!ExistsFilesToTry(descList))
			{
				return false;
			}

			Close();
			AppCommandsWindows.Instance.OpenArchive(desc.FilePath, false);

			return true;
		}

		/// <summary>
		/// Acts only for the "download" column key, passing the row's matched article to the
		/// download command.
		/// </summary>
		private void OnTableSelect(object sender, int index, string columnKey)
		{
			if (columnKey == "download")
			{
				FileDescription desc = (FileDescription) sender;
				Article article = GetArticle(desc);
				if (article != null)
				{
					cmd.DownloadArticle(article);
				}
			}
		}

		/// <summary>
		/// Hands the set file and the article list to automatic download, shows its tab and closes
		/// this form.
		/// </summary>
		private void OnAutoLoad(object sender, EventArgs e)
		{
			AutoDownloadManager.Instance.AddTask(par2File, articles, 0, null, false);
			AppCommandsWindows.Instance.OpenAutoDownloadTab();
			Close();
		}

		/// <summary>
		/// Posts a table refresh to the main thread without blocking the caller.
		/// </summary>
		private void OnAppStatusChanged()
		{
			ThreadUtilWindows.RunInMainThreadNoWait(this, new ThreadStart(AfterInvoke));
		}

		/// <summary>
		/// The worker starts on Load, after the buttons have been sized.
		/// </summary>
		private void OnFormLoad(object sender, EventArgs e)
		{
			using (Graphics g = this.CreateGraphics())
			{
				WinUtil.FixButtons(g, new Button[] { this.cancel, this.repair, this.findButton, this.downloadButton });
			}
			CreateRepaingThread();
		}

		/// <summary>
		/// A context menu strip is set only when at least one selected row has a matched article.
		/// </summary>
		private void OnTableSelectionChanged(List<FileDescription> selectedItems)
		{
			bool hasArticle = false;
			foreach (FileDescription desc in selectedItems)
			{
				if (GetArticle(desc) != null)
				{
					hasArticle = true;
				}
			}
			if (hasArticle)
			{
				table.ContextMenuStrip = tableContextMenu.GetContextMenu();
			}
			else
			{
				table.ContextMenuStrip = null;
			}
		}

		private void AfterInvoke()
		{
			table.Refresh();
		}

		/// <summary>
		/// Maps the table's rows to their matched articles for the shared article commands; rows
		/// without a match are skipped.
		/// </summary>
		class MyArticleCommands : ArticleCommands
		{
			private Par2RepairForm form;

			public MyArticleCommands(Par2RepairForm form)
			{
				this.form = form;
			}

			public override System.Collections.Generic.List<Article> GetArticles()
			{
				System.Collections.Generic.List<Article> result = new System.Collections.Generic.List<Article>();
				foreach (FileDescription desc in form.table.GetSelectedItems())
				{
					Article a = form.GetArticle(desc);
					if (a != null)
					{
						result.Add(a);
					}
				}
				return result;
			}

			public override System.Collections.Generic.List<Article> GetAllArticles()
			{
				System.Collections.Generic.List<Article> result = new System.Collections.Generic.List<Article>();
				foreach (FileDescription desc in form.table.Items)
				{
					Article a = form.GetArticle(desc);
					if (a != null)
					{
						result.Add(a);
					}
				}
				return result;
			}

			/// <summary>
			/// Builds a Garnefen from the group name, the set name as title, an empty message ID
			/// and every matched article in the table.
			/// </summary>
			public override Garnefen GetThread()
			{
				Garnefen fg = new Garnefen();
				fg.Newsgroup = GetGroupName();
				fg.Title = form.par2Name;
				fg.NiceTitle = form.par2Name;
				fg.MessageID = "";
				fg.Articles = GetAllArticles();
				return fg;
			}

			/// <summary>
			/// Selects the rows whose matched article is in the given list, then redraws the table.
			/// </summary>
			public override void SelectArticles(System.Collections.Generic.List<Article> articles)
			{
				Set<Article> set = new Set<Article>(articles);
				System.Collections.Generic.List<FileDescription> list = new System.Collections.Generic.List<FileDescription>();
				foreach (FileDescription desc in form.table.Items)
				{
					Article a = form.GetArticle(desc);
					if (a != null && set.Contains(a))
					{
						list.Add(desc);
					}
				}
				form.table.SetSelection(list);
				form.table.Refresh();
			}

			protected override void Refresh()
			{
				form.table.Refresh();
			}
		}
	}
}
