/*
 * Gathers the Windows Forms side of the application's commands: opening files, links, newsgroups,
 * threads, archives, NZB files and settings, and managing the main window's tabs. Calls from
 * worker threads are routed onto the UI thread through ThreadUtilWindows, most often waiting for
 * the result, with values carried back through captured locals. Tab panels such as the queue,
 * download history and auto-download panels are kept in fields and reused: an open tab is
 * selected, and a new one is added only when the panel has none. Link handling parses a string
 * into a Link, then dispatches on its kind to file, thread, newsgroup, search, view or
 * account-setup handlers. File opening tries internal viewers in a fixed order before handing the
 * file to its associated program.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using NntpApp.audio;
using NntpApp.bookmark;
using NntpApp.chat;
using NntpApp.controls;
using NntpApp.par;
using NntpApp.search;
using NntpApp.util;
using NntpApp.wizard;
using NntpApp.garnefen;
using NntpApp.forms;
using NntpApp.nntp.autodl;
using NntpApp.nntp.newzbin;
using NntpApp.nntp.server;
using NntpApp.nntp.update;
using NntpApp.scheduler;
using NntpApp.task;
using NntpApp.update;
using NntpApp.config;
using NntpApp.nntp.config;
using NntpApp.nntp.scheduler;
using NntpApp.nntp.video;
using NntpApp.nntp.verify;
using NntpApp.nntp.rar;
using NntpApp.tracking;

namespace NntpApp.nntp
{
	/// <summary>
	/// Base for the platform's command set; subclasses supply the account, about, search, upgrade
	/// and support entry points declared abstract below.
	/// </summary>
	public abstract class AppCommandsWindows : AppCommands
	{
		
		/// <summary>
		/// Dialogs are created once and kept, so each remembers its last folder and file name
		/// between uses.
		/// </summary>
		private SaveFileDialog savePlaylist;
		private SaveFileDialog saveNzb;
		private OpenFileDialog openNZBFile;
		private CommentHistoryTab commentHistoryTab;
		private chat.ChatTab chatTab;
		private DownloadHistoryPanel filesTab;
		private IImageViewer imageViewer;
		/// <summary>
		/// Auto-download panel; also created without a tab by GetAutoDownloadTab so that tasks can
		/// be cancelled through it.
		/// </summary>
		private AutoDownloadTab downloadWizardTab;
		/// <summary>
		/// Shared instance that OpenView, _OpenFile, OpenNZB and others call through rather than
		/// using this.
		/// </summary>
		public static AppCommandsWindows Instance;
		/// <summary>
		/// Counter appended to newsgroup and thread tab names, e.g. "tab_newsgroup{3}", so each
		/// such tab gets its own name; it is incremented on every new tab.
		/// </summary>
		protected static int tabID;
		private QueuePanel transferTab;
		/// <summary>
		/// These delegates are built on first use and reused for every later call.
		/// </summary>
		private static ThreadStart showAccountWizard;
		private static ThreadStart showAccountDisabledInfo;
		private static ThreadStart showAccountNotExistsInfo;
		private static ThreadStart showProviderInfo;
		private static ThreadStart closeCurrentTab;

		public abstract void OpenAccountTab();

		public abstract void ShowAbout();

		public abstract SearchTabBase OpenSearchTab();

		public abstract void OpenUpgradePage();

		public abstract void OpenSupportPage();

		/// <summary>
		/// Builds the three file dialogs; the playlist filter is read from the "Main Window"
		/// resources, while the NZB filters are fixed.
		/// </summary>
		public AppCommandsWindows()
		{
			XResource resourceForm = new XResource("Main Window");

			openNZBFile = new OpenFileDialog();
			openNZBFile.Filter = "NZB Files|*.nzb";
			openNZBFile.Multiselect = true;
			openNZBFile.RestoreDirectory = true;

			saveNzb = new SaveFileDialog();
			saveNzb.Filter = "Newzbin Files|*.nzb";
			saveNzb.RestoreDirectory = true;

			savePlaylist = new SaveFileDialog();
			savePlaylist.Filter = resourceForm["PlaylistFile.filter"];
			savePlaylist.RestoreDirectory = true;
		}

		/// <summary>
		/// Maps a view name to the matching command; an unknown view name does nothing. The
		/// search_* views open the search tab with a null query.
		/// </summary>
		public override void OpenView(Link link)
		{
			if (link.View == "search") {
				Instance.OpenSearchTab();
				return;
			} else if (link.View == "queue") {
				Instance.OpenQueueTab();
				return;
			} else if (link.View == "files") {
				Instance.OpenDownloadHistoryTab();
				return;
			} else if (link.View == "cfg") {
				Instance.ShowConfigForm();
				return ;
			} else if (link.View == "cfg_account") { 
				Instance.ShowConfigForm(ConfigTarget.Account);
				return ;
			} else if (link.View == "cfg_download") { 
				Instance.ShowConfigForm(ConfigTarget.Download);
				return ;
			} else if (link.View == "cfg_nickname") { 
				Instance.ShowConfigForm(ConfigTarget.Nickname);
				return ;
			} else if (link.View == "cfg_speedlimit") { 
				Instance.ShowConfigForm(ConfigTarget.Speeflimit);
				return ;
			} else if (link.View == "dl_wizard") { 
				Instance.OpenAutoDownloadTab();
				return ;
			} else if (link.View == "bookmarks") { 
				Instance.OpenBookmarkManager();
				return ;
			} else if (link.View == "search_file") { 
				Instance.OpenSearchTab().SetSearchFile(null);
				return ;
			} else if (link.View == "search_garnefen") { 
				Instance.OpenSearchTab().SetSearchThread(null);
				return ;
			} else if (link.View == "search_image") { 
				Instance.OpenSearchTab().SetSearchImage(null);
				return ;
			} else if (link.View == "errordiagnosis") {
				Instance.OpenErrorDiagnosis();
				return ;
			}
		}

		/// <summary>
		/// Runs _OpenFile on the UI thread and waits for it, so the result can be returned to a
		/// worker thread; any exception is logged and reported as false.
		/// </summary>
		public override bool OpenFile(string path, bool inExternalApp, List<string> allFiles, List<Article> articles)
		{
			try
			{
				bool success = false;
				ThreadUtilWindows.RunInMainThreadWait(
					WinUtil.MainWindow.GetControl(), 
					new ThreadStart(()=>{ success = _OpenFile(path, inExternalApp, allFiles, articles); }));
				return success;
			}
			catch(Exception ex)
			{
				AppLog.Log("Open file", ex); 
				return false;
			}
		}

		/// <summary>
		/// Tries internal handlers in this order: image viewer, NZB import, archive form, NFO
		/// viewer, PAR/verify repair, then the associated program. Each internal handler is skipped
		/// when an external program was requested. A file that fails every internal check still
		/// reaches the last step, which opens it with its associated program when one is
		/// registered.
		/// </summary>
		bool _OpenFile(string path, bool inExternalApp, List<string> allFiles, List<Article> articles)
		{
			try
			{
				string fileName  = FileNameUtil.GetFilenameWithoutFolder(path);
				string extension = FileNameUtil.GetExtension(path);

				// An external open is only possible when the extension has a registered program;
				// otherwise the file is handled internally instead.
				if (inExternalApp && extension != null && !WinUtil.IsFileTypeRegistered(extension)) {
					inExternalApp = false;
				}

				if (!File.Exists(path))
					return false;

				// images: optionally view in internal image viewer
				if (!inExternalApp && FileNameUtil.IsImageFile(fileName))
				{
					// Set when the viewer is newly created; only an existing viewer needs to be
					// restored from minimized and brought forward.
					bool firstR = false;

					if (imageViewer == null || imageViewer.IsDisposed)
					{
						firstR = true;
						imageViewer = PlatformSpecific.Instance.GetImageViewer();
					}

					lock (imageViewer) 
					{
						// Articles take precedence over the file list; with neither, only this
						// file is added. The window title is set to the file name only in the
						// file-list case.
						if (articles != null && articles.Count > 0) {
							imageViewer.ImageList.AddArticles(articles);
							imageViewer.ImageList.SetSelectedFile(path);
							imageViewer.UpdatePreviousNextEnabled();
						} else if (allFiles != null && allFiles.Count > 0) {
							imageViewer.ImageList.AddFiles(allFiles);
							imageViewer.ImageList.SetSelectedFile(path);
							imageViewer.UpdatePreviousNextEnabled();
							imageViewer.Text = fileName;
						} else {
							imageViewer.ImageList.AddFile(path);
							imageViewer.UpdatePreviousNextEnabled();
						}

						imageViewer.OpenImage(path, null);
						imageViewer.Show();

						if (!firstR) {
							imageViewer.UnMinimizeWindow();
							imageViewer.BringToFront();
						}
					}

					return true;
				}

				// nzb files: import
				if (!inExternalApp && fileName.ToLower().EndsWith(".nzb"))
				{
					Instance.ImportNewzbinFile(path);
					return true;
				}

				// rars:  view in internal unrar form
				if (PlatformSpecific.Instance.IsRarSupport && !inExternalApp && FileNameUtil.IsArchiveFile(fileName))
				{
					Instance.OpenArchive(path);
					return true;
				}

				// nfo files: view internally
				if (!inExternalApp && ServerNfo.IsNfoFile(path) ) {
					ServerNfoWindows.OpenNfoFile(path);
					return true;
				}

				if (!inExternalApp) {
					// When the repair manager does not accept the file, processing falls through
					// to the later steps.
					if (Par2Util.IsParFile(path) || VerifyUtil.IsVerifyFile(path)) {
						if (Par2RepairManager.Instance.Open(path, articles)) {
							return true;
						}
					}
				}

				// exe files: show dialog
				if (FileNameUtil.IsDangerousType(extension))
				{
					string msg = resources.GetString("exe_file1") + " " + resources.GetString("exe_file2") 
						+ Environment.NewLine + resources.GetString("exe_file3") + " " + fileName;
					string title = resources.GetString("exe_file_title");
					DialogResult result = MessageBox.Show(
						WinUtil.MainWindow.GetControl(),
						msg, title,									
						MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
					if (result != DialogResult.Yes) {
						return false;
					}
				}

				// other extensions: open with calling associated application
				if (!WinUtil.IsFileTypeRegistered(extension))
				{
					FiletypeInfo.ShowFileTypeInfo(extension);
					return false;
				}
				else
				{
					WinUtil.OpenFile(path);
					return true;
				}
			}
			catch(Exception ex)
			{
				AppLog.Log(ex);
				return false;
			}
		}

		public override void InstallSetup(string setupPath) 
		{
			PlatformSpecific.Instance.InstallSetup(setupPath);
		}
		
		public virtual void OpenDownloadHistoryTab()
		{
			// Posted to the UI thread without waiting. The panel is created once and then reused;
			// the IsDisposed check used by other tabs is not made here.
			ThreadUtilWindows.RunInMainThreadNoWait(
				new ThreadStart(()=>
				{
					if (filesTab == null) {
						filesTab = new DownloadHistoryPanel();
					}
					XTabControl.Tab t = SelectTabOrCreate(filesTab, "tab_files", resources,
					                                      resources["tab_files"], false);
					t.Image = Images.Folder;
				}));
		}

		/// <summary>
		/// Empty here; subclasses may override it.
		/// </summary>
		public virtual void CreateTrackingDictionary(string path)
		{
		}

		public override string AskRarArchivePassword(out bool allowSubmitPassword)
		{
			// Out parameters cannot be used inside a lambda in C#, so the flag is captured in a
			// local and copied out after the UI-thread call returns.
			allowSubmitPassword = false;
			string password = null;
			
			bool tmpAllowSubmitPassword = false;
			ThreadUtilWindows.RunInMainThreadWait(new ThreadStart(()=>
				password = UnRarPasswordForm.AskPassword(out tmpAllowSubmitPassword)));
			
			allowSubmitPassword = tmpAllowSubmitPassword;
			return password;
		}
		
		public void OpenBookmarkManager()
		{
			// Only one manager window at a time: an open one is brought to the front instead of
			// creating a second.
			if (BookmarkManagerForm.Instance != null) {
				WinUtil.BringToFront(BookmarkManagerForm.Instance);
				return;
			}
			
			BookmarkManagerForm form = new BookmarkManagerForm();
			form.Show();
		}
		
		public void SearchGoogle(string searchText)
		{
			// The search text is URL-encoded as UTF-8 before being placed in the query string.
			string link = "http://www.google.com/#q=" 
				+ URLEncoding.Encode(searchText, true, Encoding.UTF8) 
				+ "&start=0&ie=utf-8&oe=utf-8";
			WinUtil.OpenURL(link);
		}

		/// <summary>
		/// The column that was double-clicked chooses the view: the info column opens the NFO when
		/// the thread has one, and the rating column opens comments when there are any. Every other
		/// case opens the normal view.
		/// </summary>
		public void GarnefenList_OnDoubleClick(Control control, Garnefen fg, string column)
		{
			if (fg != null)
			{
				GarnefenView view = GarnefenView.Normal;
				if (column == "info" && fg != null && fg.IsNfo) {
					view = GarnefenView.NFO;
				} else if (column == "rating" && fg != null && fg.NumComments > 0) {
					view = GarnefenView.Comment;
				}

				ServerUtil.OpenGarnefen(control, fg, view);
			}
		}

		public bool CheckAccountConfigured()
		{
			return CheckAccountConfigured(true, true);
		}

		/// <summary>
		/// One flag controls both prompts: the account wizard and the trial-expired info.
		/// </summary>
		public bool CheckAccountConfigured(bool showAccountPageIfNecessary)
		{
			return CheckAccountConfigured(showAccountPageIfNecessary, showAccountPageIfNecessary);
		}

		/// <summary>
		/// Returns true only when the account is valid and the trial has not expired. If the first
		/// check fails and prompting is allowed, the wizard is shown modally on the UI thread.
		/// Validity is then checked again, because the user may have set up the account in the
		/// wizard.
		/// </summary>
		public bool CheckAccountConfigured(bool showAccountPageIfNecessary, bool showTrialExpiredIfNecessary)
		{
			AppLog.Trace("account", "CheckAccountConfigured()");

			if (!IsAccountValid()) {
				AppLog.Trace("account", "CheckAccountConfigured: accout is not configured, showAccountPageIfNecessary is " + showAccountPageIfNecessary);
				if (showAccountPageIfNecessary) {
					if (showAccountWizard == null) {
						showAccountWizard = new ThreadStart(() => {
							using(AccountWizardForm f = new AccountWizardForm()) {
								f.ShowDialog(WinUtil.MainWindow.GetForm());
							}
						});
					}
					ThreadUtilWindows.RunInMainThreadWait(showAccountWizard);
				}
				if (!IsAccountValid()) {
					return false;
				}
			}

			if (ServerPermission.TrialExpired) {
				if (showTrialExpiredIfNecessary) {
					ShowTrialExpiredInfo();					
				}
				// Checked again after the info is shown; the result reflects whatever
				// ServerPermission reports at that moment.
				if (ServerPermission.TrialExpired) {
					return false;
				}
			}

			return true;
		}

		private bool IsAccountValid()
		{
			// Both conditions must hold: the app configuration has an account, and the main
			// account is not marked invalid.
			return AppConfig.Instance.IsAccountConfigured && !AccountManager.Instance.MainAccount.IsAccountInvalid;
		}
		
		public override void ShowDownloadLimitInfo()
		{
			ShowDownloadLimitInfo(true);
		}

		/// <summary>
		/// With false nothing is shown; subclasses can override this to react differently.
		/// </summary>
		public virtual void ShowDownloadLimitInfo(bool showInfoDialog)
		{
			if (showInfoDialog) {
				DownloadLimitForm.DoShow();
			}
		}

		public override void ShowAccountDisabledInfo() 
		{
			// Posted without waiting, so the caller continues while the form opens.
			if (showAccountDisabledInfo == null) {
				showAccountDisabledInfo = new ThreadStart(InfoAccountDisabledForm.DoShow);
			}
			ThreadUtilWindows.RunInMainThreadNoWait(showAccountDisabledInfo);
		}
		
		public override void ShowAccountNotExistsInfo() 
		{
			if (showAccountNotExistsInfo == null) {
				showAccountNotExistsInfo = new ThreadStart(InfoAccountNotFoundForm.DoShow);
			}
			ThreadUtilWindows.RunInMainThreadNoWait(showAccountNotExistsInfo);
		}
		
		/// <summary>
		/// On this platform the trial-expired notice is the download-limit form.
		/// </summary>
		public virtual void ShowTrialExpiredInfo()
		{
			ThreadUtilWindows.RunInMainThreadNoWait(
				new ThreadStart(()=>ShowDownloadLimitInfo(true)));
		}

		public void OpenNZB()
		{
			OpenFileDialog f = openNZBFile;
			// A bad or unreadable stored folder must not stop the dialog from opening, so errors
			// here are ignored and the dialog keeps its own folder.
			try
			{
				// use remembered dir
				string path = AppConfig.Instance.GetString("NzbFolder");
				if (StringUtil.IsNotEmpty(path) && Directory.Exists(path))
				{
					f.InitialDirectory = path;
				}	
			}
			catch {}
						
			DialogResult result = f.ShowDialog(WinUtil.MainWindow.GetForm());
			if (result == DialogResult.OK)
			{
				// remember dir
				if (StringUtil.IsNotEmpty(f.FileName)) {
					// FileName is the first selected file; its folder is stored for the next time
					// the dialog opens.
					AppConfig.Instance.Set("NzbFolder", Path.GetDirectoryName(f.FileName));
				}

				foreach (string fileName in f.FileNames)
					Instance.ImportNewzbinFile(fileName);
			}
		}

		public void PlayVideo(string path)
		{
			if (path == null)
				return;

			// RAR files need VLC, which plays them in an internal video form; without VLC an info
			// form is shown instead. Other files go to the external player.
			if (UnRarUtil.IsRarFile(path)) {
				if (nntp.audio.PlayerWindows.VLCPlayerInstalled()) {
					new VideoForm(path);
				} else {
					InfoVLCForm.DoShow();
				}
			} else {
				// open external player
				nntp.audio.PlayerWindows.PlayFile(path);
			}
		}
		
		// returns true if an external player can open playlists, out-paramter useVLC is set if the vlc-player is to be used
		// If no external player is installed, returns false
		public virtual bool CheckPlaylistAppInstalled(out bool useVLC)
		{
			useVLC = false;
			// A registered .pls handler is preferred; VLC is only chosen when no such handler
			// exists.
			if (WinUtil.IsFileTypeRegistered(".pls")) {
				return true;
			}
			if (VLCPlayerUtil.IsVLCInstalled()) {
				// use external vlc-player
				useVLC = true;
				return true;
			}
			return false;
		}

		/// <summary>
		/// "exit" closes the app with the close confirmation turned off. The power actions first
		/// show a countdown that the user can cancel. Because of the &amp;&amp; short-circuit,
		/// ShutdownTimer only runs for the action that matches. Unknown actions are ignored.
		/// </summary>
		public override void RunSchedulerAction(SchedulerAction action)
		{
			if (action.Action == "exit") {
				WinUtil.MainWindow.CloseConfirmation = false;
				WinUtil.MainWindow.Exit();
			}
			else if (action.Action == "off" && ShutdownTimer() == true) {
				PlatformSpecific.Instance.Shutdown(ShutdownMode.Shutdown);
			}
			else if (action.Action == "standby" && ShutdownTimer() == true) {
				PlatformSpecific.Instance.Shutdown(ShutdownMode.Standby);
			}
			else if (action.Action == "hibernate" && ShutdownTimer() == true) {
				PlatformSpecific.Instance.Shutdown(ShutdownMode.Hibernate);
			}
		}
		
		/// <summary>
		/// Returns true only when the countdown dialog closes with Shutdown set; a cancelled
		/// countdown or any exception returns false, so no shutdown happens.
		/// </summary>
		private bool ShutdownTimer()
		{
			try
			{
				using(ShutdownCountDownForm form = new ShutdownCountDownForm())
				{
					AppLog.Trace("shutdowntimer", "about to show countdown form.");
					form.ShowDialog(WinUtil.MainWindow.GetForm());
					if (! form.Shutdown) {
						AppLog.Trace("shutdowntimer", "returns false");
						return false;
					}
				}
			}
			catch(Exception ex)
			{
				AppLog.Log(ex);
				return false;
			}
			AppLog.Trace("shutdowntimer", "returns true");
			return true;
		}

		public override void RunUpdateCheck()
		{
			UpdateCheck.Instance.Run(UpdateCheckMode.UserRequest);
		}

		/// <summary>
		/// Trims and expands the name, then looks it up in the subscribed groups, then in all
		/// groups. If neither has it, a new group with that name and thumbnails on is created.
		/// Example: " a.b.test " becomes "alt.binaries.test".
		/// </summary>
		public override void OpenNewsgroup(string groupname)
		{
			if (StringUtil.IsEmpty(groupname)) {
				return ;
			}
			groupname = groupname.Trim();
			groupname = ExpandABToAltBinaries(groupname);
			Newsgroup group = NewsgroupList.Subscribed.Find(groupname);
			if (group == null) {
				group = NewsgroupList.AllGroups.Find(groupname);
			}
			if (group == null) {
				group = new Newsgroup();
				group.Name = groupname;
				group.Thumbnails = true;
			}
			OpenNewsgroup(group);
		}

		private string ExpandABToAltBinaries(string groupname)
		{
			// Only the leading "a.b." is expanded, e.g. "a.b.x" becomes "alt.binaries.x"; other
			// names are returned as they are.
			if (groupname != null && groupname.StartsWith("a.b.")) {
				groupname = "alt.binaries." + groupname.Substring("a.b.".Length);
			}
			return groupname;
		}

		public void OpenNewsgroup(Newsgroup group)
		{
			// Runs on the UI thread without waiting. An existing tab for the same group is
			// selected instead of opening a duplicate.
			ThreadUtilWindows.RunInMainThreadNoWait(
				new ThreadStart(()=>
			{	
				foreach (XTabControl.Tab t in GetTabs()) {
					if (t.Content is NewsgroupTabBase && 
					    MatchesNewsgroup(((NewsgroupTabBase)t.Content).GetNewsgroup(), group)) {
						SelectTab(t);
						return ;
					}
				}

			    NewsgroupTabBase v = AppSpecific.Instance.CreateNewsgroupTab();
				v.Open(group);

				XTabControl.Tab newTab = AddTabAndSelect(v, 
					"tab_newsgroup{" + tabID++ + "}", resources, group.Name, true);
				newTab.Image = Images.Get(NntpUtil.GetNewsgroupIcon(group));
				newTab.TextShortenAlgorithm = GroupShortName.ShortenGroupNameInst;
			
			}));
		}

		/// <summary>
		/// Two nulls match. Category groups match only other category groups with the same
		/// Category. All other groups are compared by Name, so a plain group can match a category
		/// group that has the same name.
		/// </summary>
		private static bool MatchesNewsgroup(Newsgroup groupA, Newsgroup groupB)
		{
			if (groupA == null) {
				return groupB == null;
			}
			if (groupB == null) {
				return false;
			}
			if (groupA is CategoryNewsgroup) {
				if (! (groupB is CategoryNewsgroup)) {
					return false;
				}
				return ((CategoryNewsgroup)groupA).Category == ((CategoryNewsgroup)groupB).Category;
			}
			return groupA.Name.Equals( groupB.Name);
		}
		
		public override void ShowProviderInfo() 
		{
			if (showProviderInfo == null) {
				showProviderInfo = 	
					new ThreadStart(()=>
					{
						NntpApp.admin.ProviderInfoForm g = new NntpApp.admin.ProviderInfoForm();
						g.Show();
					});
			}
			// Waits on the UI thread only until the form is shown, because Show does not block.
			ThreadUtilWindows.RunInMainThreadWait(showProviderInfo);
		}
		
		public override void ShowFlatrateInfo() 
		{
			FlatrateInfo.Show();
		}
		
		public override void ShowFlatrateNotAvailable() 
		{
			FlatrateInfo.ShowNotAvailable();
		}
		
		public void OpenPlaylist(string path)
		{
			// The return value is not used here. When VLC is not selected, the path goes to the
			// associated program even if none is registered.
			bool useVLC;
			CheckPlaylistAppInstalled(out useVLC);
			
			if (useVLC) {
				nntp.audio.PlayerWindows.OpenVLCPlayer(path, FileNameUtil.GetFilenameWithoutFolder(path));
			} else {
				WinUtil.OpenFile(path);
			}
		}

		public void OpenLink()
		{
			using(OpenLinkForm f = new OpenLinkForm()) 
			{
				f.ShowDialog(WinUtil.MainWindow.GetForm());
			}
		}
		
		/// <summary>
		/// Returns false without doing anything for an invalid link; otherwise it opens the link
		/// and returns true.
		/// </summary>
		public bool OpenIfValidLink(Control form, string link, bool allowStartDownload)
		{
			if (!Link.IsValidLink(link)) {
				return false;
			}
			OpenLink(form, link, allowStartDownload, null);
			return true;
		}
		
		public void OpenLink(Control form, string strLink, bool allowStartDownload, Garnefen garnefen = null)
		{
			if (!Link.IsValidLink(strLink)) {
				return ;
			}
			Link link = LinkFactory.Instance.ParseLink(strLink);
			OpenLink(form, link, allowStartDownload, garnefen);
		}
		
		/// <summary>
		/// The form is marked busy for the whole call, and finally clears it even when the link is
		/// null or handling throws. A download starts only when both the link asks for it and the
		/// caller allows it. Errors are logged, not rethrown.
		/// </summary>
		public void OpenLink(Control form, Link link, bool allowStartDownload, Garnefen garnefen = null) 
		{
			if (form != null) {
				WinUtil.SetBusy(form, true);
			}
			try
			{
				if (link == null) {
					return ;
				}

				if (link.IsFileLink) 
				{
					ServerUtil.OpenFiles(link.IDs, link.StartDownload && allowStartDownload);
				}
				else if (link.IsThreadLink) 
				{
					if (garnefen != null) {
						// The caller's garnefen object takes the ID from the link before it is
						// opened.
						garnefen.GarnefenID = link.ID;
					}
					GarnefenView view = link.Thumbnails ? GarnefenView.Visuals : GarnefenView.Normal;
					ServerUtil.OpenGarnefen(link.ID, 
					                         link.StartDownload && allowStartDownload, 
					                         garnefen, 
					                         view);
				}
				else if (link.IsNewsgroup) 
				{
					this.OpenNewsgroup(link.Newsgroup);
				}
				else if (link.IsSearchFile) 
				{
					OpenSearchTab().SetSearchFile(link.SearchQuery);
				}
				else if (link.IsSearchThread) 
				{
					OpenSearchTab().SetSearchThread(link.SearchQuery);
				}
				else if (link.IsSearchImage) 
				{
					OpenSearchTab().SetSearchImage(link.SearchQuery);
				}
				else if (link.IsSearchArticle) 
				{
					OpenSearchTab().SetSearchArticle(link.SearchQuery);
				}
				else if (link.IsView) 
				{
					link.OpenView();
				}
				else if (link.IsConfigAccount) 
				{
					// Account setup from a link reuses the allowStartDownload flag as permission;
					// without it the link is ignored.
					if (allowStartDownload) {
						ServerUtil.ConfigureNewAccount(link.User, link.Password);
					}
				}
			}
			catch(Exception ex)
			{
				AppLog.Log(ex);
			}
			finally
			{	
				if (form != null) {
					WinUtil.SetBusy(form, false);
				}
			}
		}

		/// <summary>
		/// Opens on the Account page unless the selected tab can name its own config target.
		/// </summary>
		public void ShowConfigForm()
		{
			ConfigTarget target = ConfigTarget.Account;
			XTabControl.Tab currentTab = WinUtil.MainWindow.GetTabControl().SelectedTab;
			if (currentTab != null && currentTab.Content is IConfigTargetTab) {
				target = ((IConfigTargetTab)currentTab.Content).GetConfigTarget();
			}
			ConfigForm.DoShow(target);
		}
		
		public override void ShowConfigForm(ConfigTarget target)
		{
			ConfigForm.DoShow(target);
		}

		public void CopyThreadLink(Garnefen thread)
		{
			WinUtil.SetClipboard(GetThreadLink(thread));
		}
		
		/// <summary>
		/// Returns null for a missing thread, an ID of 0, or a link the factory cannot create; in
		/// each case that null is what reaches the clipboard.
		/// </summary>
		private string GetThreadLink(Garnefen thread)
		{
			if (thread == null) {
				return null;
			}
			long garnefenID = thread.GarnefenID;
			if (garnefenID == 0) {
				return null;
			}
			Link link = LinkFactory.Instance.NewThreadLink(garnefenID, false);
			if (link == null) {
				return null;
			}
			return link.ToString();
		}
		
		/// <summary>
		/// Keeps only ServerArticle entries and takes their FileID; other article types are
		/// skipped.
		/// </summary>
		private static long[] ArticlesToIds(List<Article> articles)
		{
			List<long> ids = new List<long>();
			foreach (Article a in articles) {
				if (a is ServerArticle) {
					ids.Add(((ServerArticle)a).FileID);
				}
			}
			return ids.ToArray();
		}
		
		public void OpenCommentHistory()
		{
			// A disposed panel, e.g. after its tab was closed, is replaced with a new one before
			// the tab is looked up or added.
			if (commentHistoryTab == null || commentHistoryTab.IsDisposed) {
			    commentHistoryTab = new CommentHistoryTab();
			}
			XTabControl.Tab t = SelectTabOrCreate(commentHistoryTab, 
			                 "tab_commenthistory", resources, 
			                 resources.GetString("tab_commenthistory"), true);
			t.Image = Images.Comments;
		}

		public void OpenChatTab()
		{
			if (chatTab == null || chatTab.IsDisposed) {
				chatTab = new chat.ChatTab();
			}
			SelectTabOrCreate(chatTab, "tab_chat", resources, resources["NewsgroupChat"], true).Image = Images.QuestionAnswer;
		}

		public void OpenWatchConfig()
		{
			OpenWatchConfig(null);
		}

		/// <summary>
		/// Shows the one watch config window; a given watch is posted to it as a new entry.
		/// </summary>
		public void OpenWatchConfig(watch.Watch newWatch)
		{
			// With no open form, a new one is created and shown. BeginInvoke then queues NewWatch
			// onto the form's UI thread, where it runs after the current message finishes.
			watch.WatchCfgForm form = watch.WatchCfgForm.Instance;
			if (form != null) {
				WinUtil.BringToFront(form);
			} else {
				form = new watch.WatchCfgForm();
				// The form may dispose itself during construction.
				if (!form.IsDisposed) {
					form.Show();
				}
			}
			if (newWatch != null) {
				form.BeginInvoke(new Action<watch.Watch>(form.NewWatch), newWatch);
			}
		}

		/// <summary>
		/// An open results tab keeps its results and is only selected, without flashing.
		/// </summary>
		public void OpenWatchResults(List<watch.WatchResult> results, bool onlyNew, bool flash)
		{
			// The results are only used when a new form is created. The form is then read back
			// from WatchResultsForm.Instance, which its construction is expected to set.
			if (watch.WatchResultsForm.Instance == null || watch.WatchResultsForm.Instance.IsDisposed) {
				new watch.WatchResultsForm(results, onlyNew);
			}
			watch.WatchResultsForm form = watch.WatchResultsForm.Instance;
			if (form.IsDisposed) {
				return;
			}
			XTabControl.Tab tab = WinUtil.MainWindow.GetTabControl().FindTab(form);
			if (tab != null) {
				SelectTab(tab);
				return;
			}
			// Flashing only happens when a new tab is added; selecting an existing tab never
			// flashes.
			AddTabAndSelect(form, "tab_watchresults", resources, resources["WatchResults"], true).Image = Images.Notification;
			if (flash) {
				WinUtil.FlashWindow(WinUtil.MainWindow.GetForm(), false);
			}
		}

		public void OpenAutoDownloadTab()
		{
			// Waits on the UI thread, unlike the download-history tab, so the tab exists when this
			// returns.
			ThreadUtilWindows.RunInMainThreadWait(
				new ThreadStart(()=>
				{
					if (downloadWizardTab == null) {
						downloadWizardTab = new AutoDownloadTab();
					}
					XTabControl.Tab t = SelectTabOrCreate(downloadWizardTab, 
					                                      "tab_wizard", resources, 
					                                      resources["tab_wizard"], false);
					t.Image = Images.Wizard;
				}));
		}

		public void OpenErrorDiagnosis()
		{
			ErrorDiagnosisForm form = new ErrorDiagnosisForm();
			form.Show();
		}
		
		public override void ShowAccountInvalidInfo()
		{
			using(InfoAccountInvalidForm f = new InfoAccountInvalidForm()) {
				f.ShowDialog();
			}
		}
		
		public nntp.bookmark.Bookmark GetCurrentBookmark()
		{
			XTabControl.Tab t = GetCurrentTab();
			if (t == null) {
				return null;
			}
			if (! (t.Content is BookmarkTab)) {
				return null;
			}
			return ((BookmarkTab)t.Content).GetBookmark();
		}
		
		/// <summary>
		/// The list is updated only when the user confirms the dialog with OK.
		/// </summary>
		public void RenameBookmark(Control parent, nntp.bookmark.Bookmark bookmark)
		{
			if (BookmarkAddForm(parent, bookmark, true)) {
				nntp.bookmark.BookmarkList.Instance.UpdateBookmark(bookmark);
			}
		}

		public void AddBookmark(Control parent, nntp.bookmark.Bookmark bookmark)
		{
			if (BookmarkAddForm(parent, bookmark, false)) {
				nntp.bookmark.BookmarkList.Instance.AddBookmark(bookmark);
			}
		}
		
		/// <summary>
		/// Returns false for a null bookmark or any dialog result other than OK. The dialog is
		/// disposed before the method returns.
		/// </summary>
		private bool BookmarkAddForm(Control parent, nntp.bookmark.Bookmark bookmark, bool rename)
		{
			if (bookmark == null) {
				return false;
			}
			using(BookmarkAddForm form = new BookmarkAddForm(bookmark, rename)) {
				if (form.ShowDialog(parent) != DialogResult.OK) {
					return false;
				}
			}
			return true;
		}

		public void OpenScheduler()
		{
			SchedulerForm.ShowForm();
		}

		public void OpenQueueTab()
		{
			// Same pattern as OpenAutoDownloadTab: the panel is created once and its tab is
			// selected or added while the caller waits.
			ThreadUtilWindows.RunInMainThreadWait(
				new ThreadStart(()=>
				{
					if (transferTab == null) {
						transferTab = new QueuePanel();
					}
					XTabControl.Tab t = SelectTabOrCreate(transferTab, "tab_transfer", 
					                                      resources, resources["tab_transfer"], false);
					t.Image = Images.FolderInto;
				}));
		}
		
		public void DoGarnefenPreview(long threadID, string newsgroup)
		{
			GarnefenPreview fs = new GarnefenPreview(threadID);
		}
		
		/// <summary>
		/// Downloads run one after another on a single new thread, so the caller does not block.
		/// Each thread is queued with force set to false.
		/// </summary>
		public void DownloadAllFilesInThreads(List<Garnefen> garnefens)
		{
			ThreadUtil.StartThread("DownloadFiles", new ThreadStart(() => {
                bool force = false;
				foreach (Garnefen thread in garnefens) {
                    _Download(thread, force);
				}
			}));
        }

        /// <summary>
        /// Uses the thread's own articles when it has any. Otherwise it fetches the file list from
        /// the server by thread ID; IDs of 0 or less are skipped. With fetched files, the title
        /// comes from the returned thread. Any exception is swallowed, so one failing thread does
        /// not stop the rest of the loop.
        /// </summary>
        void _Download(Garnefen thread, bool force)
        {
            try
            {
                string group = thread.Newsgroup;
                if (thread.Articles != null && thread.Articles.Count > 0)
                {
                    TaskDownload down = new TaskDownload(group, thread.MessageID, thread.Title, thread.Articles, force);
                    down.Run();
                }
                else
                {
                    long threadID = thread.GarnefenID;
                    if (threadID > 0)
                    {
                        List<Article> articles;
                        Garnefen fg;
                        using (RpcClient client = new RpcClient(RpcClient.ServerType.GetThreadFiles))
                        {
                            articles = client.GetThreadFiles(threadID, out fg, ArticleStatus.Instance);
                        }
                        if (articles != null && articles.Count > 0 && fg != null)
                        {
                            TaskDownload down = new TaskDownload(group, thread.MessageID, fg.Title, articles, force);
                            down.Run();
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Wraps the file name in double quotes before building the search link, then opens it from
        /// the main form with downloads not allowed.
        /// </summary>
        public virtual void SearchForFile(string filename)
        {
			string searchLink = LinkFactory.Instance.NewSearchFileLink("\"" + filename + "\"").ToString();
			WinUtil.MainWindow.BringToFront();
			Instance.OpenLink(WinUtil.MainWindow.GetForm(), searchLink, false);
        }

        public void DownloadVLCPlayer()
        {
            WinUtil.OpenURL(Settings.UrlVLCPlayer);			
        }

		public string ShowSavePlaylistDialog()
		{
			return ShowSavePlaylistDialog(null);
		}
		
		/// <summary>
		/// Without a folder argument, the dialog keeps the folder it last used. Returns null when
		/// the dialog is cancelled.
		/// </summary>
		public string ShowSavePlaylistDialog(string initialDirectory)
		{
			if (initialDirectory != null) {	
				savePlaylist.InitialDirectory = initialDirectory;	
			}
			if (savePlaylist.ShowDialog(WinUtil.MainWindow.GetControl()) != DialogResult.OK) {
				return null;
			}
			return savePlaylist.FileName;
		}
		
		public void ImportNewzbinFile(string path)
		{
			NewzbinUtilWindows.ImportNewzbinFile(path);
		}
		
		/// <summary>
		/// The folder of the last saved NZB is reused; the first time, it falls back to the user's
		/// Personal folder. The default name is cleaned, cut to 40 characters and given ".nzb".
		/// Example: "My Release" in C:\nzb gives C:\nzb\My Release.nzb.
		/// </summary>
		public void CreateNZB(Control parent, List<NewzbinFile.NFile> fileList, string defaultFileName)
		{
			string folder = FileNameUtil.GetFolder(saveNzb.FileName);
			AppLog.Trace("app", "AppCommandsWindows.CreateNZB: defaultFileName= " + defaultFileName);
			if (StringUtil.IsEmpty(folder)) {
				folder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			}
			AppLog.Trace("app", "AppCommandsWindows.CreateNZB: folder= " + folder);
			
			string tmp = FileNameUtil.FixDownloadFilename(defaultFileName);
			tmp = StringUtil.Left(tmp, 40);		
			tmp = Path.Combine(folder, tmp + ".nzb");
			saveNzb.FileName = tmp;
			
			AppLog.Trace("app", "AppCommandsWindows.CreateNZB: set saveNzb.FileName= " + tmp);
			
			DialogResult result = saveNzb.ShowDialog(parent);
			if (result == DialogResult.OK)
			{
				tmp = saveNzb.FileName;
				AppLog.Trace("app", "AppCommandsWindows.CreateNZB: get saveNzb.FileName= " + tmp);
				
				// delete existing file
				if (File.Exists(tmp)) {
					// An existing file at the chosen path is deleted first, so the export always
					// writes a new file.
					File.Delete(tmp);
				}
				
				// export created nzb-file
				NewzbinFileCreate created = new NewzbinFileCreate();
				created.Export(fileList, tmp);
			}
		}

		public void OpenArchive(string filename)
		{
			OpenArchive(filename, true);
		}

		public void OpenArchive(string filename, bool findParFiles)
		{
			// A split file without a RAR header is not a RAR volume; it goes to the join form
			// instead of the unrar path.
			if (JoinFileUtil.IsSplitFile(filename) && !UnRarUtil.FileHasRarHeader(filename)) {
				// not rar, treat as join file
				JoinFilesForm form = new JoinFilesForm(filename);
				return ;
			}

			OpenRar(filename, findParFiles);
		}

		/// <summary>
		/// Stops quietly when no first volume is found. When PAR checking is on and the check
		/// returns false, it stops too. The first volume is looked up again after the check, since
		/// a repair may have changed the files. If volumes are still missing, it shows them instead
		/// of opening the unrar form.
		/// </summary>
		private void OpenRar(string filename, bool findParFiles)
		{
			string f = UnRarUtil.FindFirstPart(filename);
			if (f == null) {
				return ;
			}

			if (findParFiles) {
				// find and ask to repair
				if (!CheckRarComplete.VerifyPARFilesForRar(filename)) {
					return ;
				}
				f = UnRarUtil.FindFirstPart(filename);
				if (f == null) {
					return ;
				}
			}

			List<string> missing = UnRarUtil.GetMissingParts(filename);
			if (missing.Count > 0) {
				ShowMissingRarInfo(missing);
				return ;
			}

			try
			{
				new UnRarForm(f);
			}
			catch(Exception ex)
			{
				AppLog.Log(ex);
			}
		}
		
		/// <summary>
		/// Lists the names from ListUtil.First(10, ...) one per line beneath the three resource
		/// messages.
		/// </summary>
		private void ShowMissingRarInfo(List<string> missing_files)
		{
			string files = string.Empty;
			foreach (string f in ListUtil.First(10, missing_files)) {
				files += f + "\n";
			}
			
			MessageBox.Show(WinUtil.MainWindow.GetForm(),
			                resources.GetString("rar_incomplete1") + " " +
			                resources.GetString("rar_incomplete2") + "\n" +
			                resources.GetString("rar_incomplete3") + "\n" + files,
			                resources.GetString("rar_incomplete_title"));
			
		}

		/// <summary>
		/// A null task is ignored. GetAutoDownloadTab always returns a panel, creating it when
		/// needed, so the cancel goes through it.
		/// </summary>
		public void CancelDownloadTask(DownloadTask task)
		{	
			if (task == null) {
				return ;
			}
			
			AutoDownloadTab w = GetAutoDownloadTab();
			if (w != null) {
				w.CmdCancel(task);
			}
		}

		/// <summary>
		/// Creates the panel when it is missing or disposed, but does not add it as a tab;
		/// OpenAutoDownloadTab does that.
		/// </summary>
		public AutoDownloadTab GetAutoDownloadTab()
		{
			if (downloadWizardTab == null || downloadWizardTab.IsDisposed) {
				downloadWizardTab = new AutoDownloadTab();
			}
			return downloadWizardTab;
		}

        public override void ShowGarnefenFiles(string groupName, Garnefen thread, string title, GarnefenView view)
        {
            bool isNew;
            Instance.ShowThreadFiles(groupName, thread, title, view, out isNew);
        }

        /// <summary>
        /// Runs on the UI thread and waits. An open tab for the same thread ID is selected and
        /// refreshed; otherwise a new tab is added with a unique name. A null or empty title
        /// becomes an empty string. isNew goes through a local because out parameters cannot be
        /// captured in a lambda.
        /// </summary>
        public GarnefenTabBase ShowThreadFiles(string groupName, Garnefen thread, string title, GarnefenView view, out bool isNew)
		{
			bool _isNew = false;
			if (StringUtil.IsEmpty(title)) {
				title = string.Empty;
			}
			GarnefenTabBase result = null;
			ThreadUtilWindows.RunInMainThreadWait(new ThreadStart(()=>{
				result = SelectExistingGarnefenTab(thread.GarnefenID);
				if (result == null) {
					GarnefenTabBase v = AppSpecific.Instance.CreateGarnefenTab(groupName, thread, view);
					XTabControl.Tab t = AddTabAndSelect(v, "tab_garnefen{" + 
					                    tabID++ + "}", resources, title, true);
					t.Image = Images.Get(NntpUtil.GetThreadIcon(thread, false, true));
					result = v;
					_isNew = true;
				} else {
					result.Refresh();
				}
			}));
			isNew = _isNew;
			return result;
		}
		
		/// <summary>
		/// IDs of 0 or less never match, so threads without a server ID always get a new tab. The
		/// first matching tab is selected as well as returned.
		/// </summary>
		private GarnefenTabBase SelectExistingGarnefenTab(long garnefenID)
		{
			if (garnefenID <= 0) {
				return null;
			}
			foreach (XTabControl.Tab t in GetTabs()) {
				
				if (t.Content is GarnefenTabBase)
				{
					GarnefenTabBase garneFenTab = ((GarnefenTabBase)t.Content);
					Garnefen threadInTab = garneFenTab.Garnefen;
					if (threadInTab != null && threadInTab.GarnefenID == garnefenID) {
						SelectTab(t);
						return garneFenTab;
					}
				}
			}
			return null;
		}

		public void SetTabTitle(Control control, string title)
		{
			// Does nothing when the control is not in any tab; otherwise it sets the text and
			// redraws the tab strip.
			ThreadUtilWindows.RunInMainThreadWait(new ThreadStart(()=>
			{
				XTabControl tabControl = WinUtil.MainWindow.GetTabControl();
				XTabControl.Tab tab = tabControl.FindTab(control);
				if (tab != null) {
					tab.Text = title;
					tabControl.Refresh();
				}
			}));
		}
		
		public void CloseTab(Control control)
		{
			// Runs asynchronously, so a tab's own content can ask to close itself without waiting
			// for its own removal.
			ThreadUtilWindows.RunAsynchronously(new ThreadStart(()=>
			{
				XTabControl tabControl = WinUtil.MainWindow.GetTabControl();
				XTabControl.Tab tab = tabControl.FindTab(control);
				if (tab != null) { 
					tabControl.CloseTab(tab);
				}
			}));
		}
		
		public void CloseCurrentTab()
		{
			if (closeCurrentTab == null) {
				closeCurrentTab = new ThreadStart(
					()=>
					{
						XTabControl tabControl = WinUtil.MainWindow.GetTabControl();
						tabControl.CloseCurrentTab();
					});
			}
			ThreadUtilWindows.RunInMainThreadWait(closeCurrentTab);
		}

		public XTabControl.Tab GetCurrentTab()
		{
			XTabControl.Tab resultTab = null;
			ThreadUtilWindows.RunInMainThreadWait(new ThreadStart(()=>
			{
				XTabControl tabControl = WinUtil.MainWindow.GetTabControl();
				resultTab = tabControl.SelectedTab;
			}));
			return resultTab;
		}
		
		/// <summary>
		/// The tracking resource is attached right after the tab is added, in the same UI-thread
		/// call. The dispose flag is passed on to the tab control with the tab.
		/// </summary>
		public XTabControl.Tab AddTabAndSelect(Control tab, string name, XResource resources, string title, bool dispose)
		{
			XTabControl.Tab newTab = null;
			ThreadUtilWindows.RunInMainThreadWait(
				new ThreadStart(
				()=>
				{
					XTabControl tabControl = WinUtil.MainWindow.GetTabControl();
					newTab = tabControl.AddTabAndSelect(name, title, tab, dispose);
					TrackingManager.Instance.SetLocalizedTrackingResourceForControl(tab, resources);
				}));
			return newTab;
		}

		/// <summary>
		/// Reads the tab list on the calling thread and returns the tab control's own list.
		/// </summary>
		public IList<XTabControl.Tab> GetTabs()
		{
			XTabControl t = WinUtil.MainWindow.GetTabControl();
			return t.Tabs;
		}

		public void SelectTab(XTabControl.Tab tab)
		{
			ThreadUtilWindows.RunInMainThreadWait(new ThreadStart(()=>
			{
				XTabControl tabControl = WinUtil.MainWindow.GetTabControl();
				tabControl.SelectTab(tab);
			}));
		}

		/// <summary>
		/// The lookup runs on the calling thread; only selecting or adding the tab is moved to the
		/// UI thread.
		/// </summary>
		public XTabControl.Tab SelectTabOrCreate(Control tab, string name, XResource resources,
		                                             string title, bool dispose)
		{
            XTabControl.Tab resultTab = null;

            XTabControl tabControl = WinUtil.MainWindow.GetTabControl();
            resultTab = tabControl.FindTab(tab);
            if (resultTab != null)
            {
                ThreadUtilWindows.RunInMainThreadWait(new ThreadStart(() =>
                {
                    tabControl.SelectTab(resultTab);
                }));
            }
            else
            {
                resultTab = AddTabAndSelect(tab, name, resources, title, dispose);
            }

            return resultTab;
        }
		
		/// <summary>
		/// Invalidate only requests a repaint of the main window; any exception here is ignored.
		/// </summary>
		public override void UpdateGUI()
		{
			try {
				WinUtil.MainWindow.GetControl().Invalidate();
			} catch {
				// ignore
			}
		}
	}
}
