/*
 * Lists the files in a RAR archive and lets the user extract them and open single entries. The
 * form shows itself in the constructor and sets the running flag. OnLoad then starts a worker
 * thread that reads the archive headers, sorts the entries, and hands the list to the table on the
 * UI thread before clearing the flag. Save shows UnRarExtractForm and then UnRarProgressForm,
 * whose Finished callback clears the flag, optionally deletes the archive files, and enables Open.
 * Double-clicking an entry extracts the archive modally to a suggested folder if that has not been
 * done yet, then opens the file.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using NntpApp.controls;
using NntpApp.forms;
using NntpApp.nntp;
using NntpApp.util;

namespace NntpApp.nntp.rar
{
	public class UnRarForm : System.Windows.Forms.Form
	{
		private static XResource resource = new XResource("Rar002000.203");

		private string sourceFile;
		/// <summary>
		/// Stays null until an extraction starts, and is reset to null when one fails; file paths
		/// are built by plain concatenation with entry names.
		/// </summary>
		private string destFolder = null;
		private bool deleteRarFiles = false;

		/// <summary>
		/// Only "NAME" and "SIZE" trigger a sort; any other column leaves the read order, apart
		/// from the descending reversal.
		/// </summary>
		private string sortedBy = "NAME";
		private bool sortAscending = true;

		/// <summary>
		/// Set from construction until the listing completes and again during an extraction;
		/// SaveFiles returns at once while it is set.
		/// </summary>
		private bool running = false;

		public class RarItem
		{
			public string Name;
			public long Size;

			public class SortName: DelegateComparer<RarItem>
			{
				public override IComparable Get(RarItem rar) {return rar.Name;}
			}
			public class SortSize: DelegateComparer<RarItem>
			{
				/// <summary>
				/// Negating the size makes larger files compare lower: 500 and 20 become -500 and
				/// -20, so 500 comes first in an ascending sort.
				/// </summary>
				public override IComparable Get(RarItem rar) {return -rar.Size;}

				public override IComparable Get2(RarItem rar) {return rar.Name;}
			}

		}

		private TableRarItem tableRar;
		private XToolbar toolbar;
		private System.ComponentModel.IContainer components = null;
		private UnRarPassword rarPassword;
		private XToolbarItem tbiSave;
		private XToolbarItem tbiOpen;

		
		public UnRarForm(string sourceFile)
		{
			InitializeComponent();

			this.Icon = ZalraDor.forms.ZalraDorForm.AppIcon;
			this.sourceFile = sourceFile;
			// The same password object is handed to each UnRarProgressForm in SaveFiles.
			rarPassword = new UnRarPassword(sourceFile, true);

			this.Text = UnRarUtil.RemoveExtension(FileNameUtil.GetFilenameWithoutFolder(sourceFile));

			InitTable();
			InitToolbar();

			WinUtil.InitColors(this);

			Show();
			running = true;
		}

		private void InitToolbar()
		{
			// Open stays disabled until a successful extraction calls SetSaved.
			tbiSave = toolbar.AddItem(resource["save"], Images.DiskBlue, new EventHandler(OnSave));
			tbiOpen = toolbar.AddItem(resource["open"], Images.Folder, new EventHandler(OnOpen));
			tbiOpen.Enabled = false;

			GraphicsUtil.InitDefaultToolbar(toolbar);
		}

		/// <summary>
		/// Runs on the worker thread started in OnLoad; the table is touched only inside
		/// RunInMainThreadWait.
		/// </summary>
		private void ReadFiles()
		{
			Program.SetLanguage();

			WinUtil.SetBusy(this, true);

			List<RarItem> files = new List<RarItem>();

			try
			{
				ReadCatalog(files);

				SortAndFilter(files);

				ThreadUtilWindows.RunInMainThreadWait(this,
					delegate()
					{
						tableRar.Items = files;
						tableRar.Refresh();
					});

				WinUtil.SetBusy(this, false);

				// Cleared only on success; after an error the form closes instead.
				running = false;
			}
			catch (Exception ex)
			{
				AppLog.Log(ex);
				// The window may be closed while the archive is read; in that case nothing more is
				// shown.
				if (IsDisposed) return;

				WinUtil.SetBusy(this, false);

				try
				{
					// ReadCatalog adds entries as it goes, so this shows whatever was read before
					// the error, then the message appears and the form closes.
					ThreadUtilWindows.RunInMainThreadWait(this,
						delegate()
						{
							SortAndFilter(files);

							tableRar.Items = files;
							tableRar.Refresh();
						});
				}
				catch (Exception ex2)
				{
					AppLog.Log(ex2);
				}

				ShowError(ex.Message);
				Close();
			}
		}

		private void ShowError(string errMsg)
		{
			ThreadUtilWindows.RunInMainThreadWait(this,
				delegate()
				{
					MessageBox.Show(this, resource["error001"] + ": " + errMsg, resource["error"],
						MessageBoxButtons.OK, MessageBoxIcon.Warning);
				});
		}

		private void InitTable()
		{
			Table<RarItem>.Column c;

			c = tableRar.AddColumn("icon", "", 20);
			c.AddImage(new Table<RarItem>.GetImage(ItemIcon), 20);
			c.CanSort = false;
			c.CanMove = false;
			c.CanResize = false;

			int width;
			// The name column gets the table width minus the 100 pixels given to the size column.
			width = tableRar.Width - 100;

			c = tableRar.AddColumn("name", "name.width", width);
			c.AddText(new Table<RarItem>.GetText(ItemName));

			c = tableRar.AddSizeColumn("size", "size.width",
				new Table<RarItem>.GetTextStyle(ItemSize), 100);

			tableRar.SetSort(sortedBy, sortAscending);

			tableRar.Localize(resource);

			tableRar.LoadConfig("TableRarItem");
		}

		private Image ItemIcon(RarItem item)
		{
			return Images.Get(NntpUtil.GetFileIcon(item.Name));
		}

		private string ItemName(RarItem item)
		{
			return item.Name;
		}


		private XTextStyle ItemSize(RarItem item)
		{
			return NntpUtil.FormatSizeStyle(item.Size);
		}

		/// <summary>
		/// Opens the archive in list mode and walks every header, keeping only files and calling
		/// Skip to advance without extracting. Close runs in the finally block even on error, but
		/// OnUncompressSuccess is reached only when the whole walk succeeds.
		/// </summary>
		private void ReadCatalog(List<RarItem> list)
		{
			Unrar unrar = PlatformSpecific.Instance.GetUnrarImplementation();

			rarPassword.AddHandler(unrar);

			unrar.Open(sourceFile, Unrar.OpenMode.List);

			try 
			{ 
				while (unrar.ReadHeader()) 
				{ 
					RARFileInfo info = unrar.CurrentFile; 
					if (!info.IsDirectory) 
					{ 
						RarItem rar = new RarItem();
						rar.Name = info.FileName;
						rar.Size = info.UnpackedSize;

						list.Add(rar);
					}

					unrar.Skip(); 
				}

			}
			finally 
			{ 
				unrar.Close(); 
			}

			rarPassword.OnUncompressSuccess();
		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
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
			tableRar = new TableRarItem();
			toolbar = new XToolbar();
			SuspendLayout();
			// 
			// tableRar
			// 
			tableRar.Anchor = ((System.Windows.Forms.AnchorStyles) ((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			tableRar.BackColor = System.Drawing.SystemColors.Control;
			tableRar.CanChangeSelection = true;
			tableRar.Font = new System.Drawing.Font("Tahoma", 8.25F);
			tableRar.HeaderHeight = 18;
			tableRar.ItemHeight = 16;
			tableRar.Location = new System.Drawing.Point(0, 32);
			tableRar.Name = "tableRar";
			tableRar.ScrollBarAlwaysVisible = false;
			tableRar.SelectionMode = System.Windows.Forms.SelectionMode.One;
			tableRar.Size = new System.Drawing.Size(652, 406);
			tableRar.TabIndex = 0;
			tableRar.KeyDown += new System.Windows.Forms.KeyEventHandler(OnFormKeyDown);
			tableRar.Sort += new Table<RarItem>.SortEventHandler(OnSort);
			tableRar.DoubleClickItem += new Table<RarItem>.ClickItemHandler(OnDoubleClickItem);
			// 
			// toolbar
			// 
			toolbar.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right);
			toolbar.BackColor = System.Drawing.SystemColors.Control;
			toolbar.BoundsSpacing = 2;
			toolbar.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, GraphicsUnit.Point, ((System.Byte)(0)));
			toolbar.ItemSpacing = 10;
			toolbar.Location = new System.Drawing.Point(0, 0);
			toolbar.MarginBottom = 5;
			toolbar.MarginLeft = 10;
			toolbar.MarginRight = 10;
			toolbar.MarginTop = 5;
			toolbar.Name = "toolbar";
			toolbar.Size = new System.Drawing.Size(652, 32);
			toolbar.TabIndex = 1;
			// 
			// UnRarForm
			// 
			AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			ClientSize = new System.Drawing.Size(652, 438);
			Controls.Add(toolbar);
			Controls.Add(tableRar);
			Name = "UnRar";
			SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			Text = "UnRarForm";
			KeyDown += new System.Windows.Forms.KeyEventHandler(OnFormKeyDown);
			Load += new System.EventHandler(OnLoad);
			Closed += new System.EventHandler(OnClosed);
			ResumeLayout(false);
		}
		#endregion

		
		private void OnEscape(object sender, System.EventArgs e)
		{
			Close();
		}

		private void OnSort(List<RarItem> list, string col, bool asc)
		{
			sortedBy = col;
			sortAscending = asc;
			SortAndFilter(list);
		}

		private void SortAndFilter(List<RarItem> list)
		{
			if (sortedBy=="NAME") list.Sort(new RarItem.SortName());
			if (sortedBy=="SIZE") list.Sort(new RarItem.SortSize());

			// Reversal follows the sort, so descending SIZE lists the smallest files first.
			if (!sortAscending) list.Reverse();
		}

		private void OnSave(object sender, EventArgs e)
		{
			if (running) return;

			SaveFiles(true);
		}

		private void SaveFiles(bool dialog)
		{
			SaveFiles(dialog, false);
		}

		private void SaveFiles(bool dialog, bool modal)
		{
			if (running) return;

			// Reset on every call, so an extraction without the dialog never deletes archive
			// files.
			deleteRarFiles = false;

			string _folder;
			if (dialog)
			{
				using (UnRarExtractForm f = new UnRarExtractForm(sourceFile, tableRar.Items.Count))
				{
					DialogResult result = f.ShowDialog();
					if (result != DialogResult.OK) return;

					_folder = f.GetDestFolder();
					deleteRarFiles = f.GetDeleteRarFiles();

				}
			}
			else
			{
				_folder = UnRarUtil.SuggestFolder(sourceFile, tableRar.Items.Count);
			}

			UnRarProgressForm f2 = new UnRarProgressForm(sourceFile, _folder, modal, rarPassword);
			// Set before the extraction finishes; OnFinished clears it again on failure.
			destFolder = _folder;

			running = true;

			f2.Finished += new UnRarProgressForm.FinishedDlg(OnFinished);

			// A modal run blocks until the progress form closes and is disposed here; the
			// non-modal form is only shown.
			if (modal)
			{
				try
				{
					f2.ShowDialog(this);
				}
				finally
				{
					f2.Dispose();
				}
			}
			else
			{
				f2.Show();
			}
		}

		private void OnFinished(bool success)
		{
			running = false;
			if (success)
			{
				if (deleteRarFiles) DeleteRarFiles(sourceFile);

				// The window may have been closed while the extraction ran.
				if (!IsDisposed)
					SetSaved(true);
			}
			else destFolder = null;
		}

		private void DeleteRarFiles(string path)
		{
			// Each archive file is sent to the recycle bin; the folder check and event run only
			// for files whose deletion succeeded.
			List<string> files = UnRarUtil.GetAllFiles(path);

			foreach (string fileName in files)
			{
				if (FileUtil.DeleteRecycleBin(fileName))
				{
					FileUtil.CheckEmptyFolder(fileName);
					AppEvents.FireFileDeleted(fileName);
				}
			}
		}

		private void SetSaved(bool saved)
		{
			tbiOpen.Enabled = saved;

			toolbar.Invalidate();
		}

		private void OnOpen(object sender, EventArgs e)
		{
			WinUtil.OpenFile(destFolder);
		}


		private void OnClosed(object sender, System.EventArgs e)
		{
			this.Dispose();
		}


		private void OnDoubleClickItem(object sender, int col, string key)
		{
			RarItem item = (RarItem) sender;

			OpenFile(item);
		}

		private void OpenFile(RarItem item)
		{
			if (item == null) return;
			bool wasRunning = running;
			
			try
			{
				if (destFolder == null)
				{
					// Extracts modally to the suggested folder. If destFolder is still null
					// afterwards, because running made SaveFiles return or the extraction failed,
					// nothing opens.
					SaveFiles(false, true);
				}

				if (destFolder == null) return;

				string filename = destFolder + item.Name;

				// Skips names that resolve outside the folder, such as destFolder "C:\out\" plus
				// "..\x.txt", which resolves to "C:\x.txt".
				if (!IsInDestFolder(filename)) return;

				if (!File.Exists(filename)) return;

				AppCommandsWindows.Instance.OpenFile(filename, false, GetAllFileNames());
			}
			catch (Exception)
			{
			}
			finally
			{
				// Clears the busy flag even when opening throws, so Save works again afterwards,
				// unless a listing or extraction was already running before this call.
				if (!wasRunning) running = false;
			}
		}

		/// <summary>
		/// Collects the extracted entries that exist on disk. An entry whose path throws, for
		/// example from GetFullPath, is left out.
		/// </summary>
		private List<string> GetAllFileNames()
		{
			List<string> allFileNames = new List<string>();

			if (destFolder != null)
				foreach (RarItem item in tableRar.Items)
					try
					{
						string fileName = destFolder + item.Name;
						if (IsInDestFolder(fileName) && File.Exists(fileName))
							allFileNames.Add(fileName);
					} 
					catch {}

			return allFileNames;
		}

		private bool IsInDestFolder(string fileName)
		{
			string folder = Path.GetFullPath(destFolder);
			// Compares both full paths case-insensitively as a prefix.
			return Path.GetFullPath(fileName).StartsWith(folder, StringComparison.OrdinalIgnoreCase);
		}

		private void OnFormKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape) Close();
		}

		private void OnLoad(object sender, EventArgs e)
		{
			// The listing runs off the UI thread, so the window can paint while the headers are
			// read.
			ThreadUtil.StartThread("UnRar", new ThreadStart(ReadFiles));
		}
	}
}
