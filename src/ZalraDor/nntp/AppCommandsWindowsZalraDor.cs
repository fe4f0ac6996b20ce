/*
 * Supplies the application's command set for the Windows UI, opening tabs, help and account pages,
 * info dialogs, search, clipboard links and upload forms. Init builds the single instance and
 * installs it as the instance of this class and of both base classes, so base-class callers reach
 * these overrides. Most public commands post a private "1"-suffixed method to the main thread
 * without waiting; the modal dialogs run on the caller's thread and OpenUploadTab waits for the
 * main thread. Browser pages go through the newsgroups tab, whose panel is created lazily and
 * reused.
 */
using System.Windows.Forms;
using System.Threading;
using System.Text;
using NntpApp;
using NntpApp.util;
using NntpApp.controls;
using NntpApp.nntp;
using NntpApp.nntp.upload;
using NntpApp.nntp.server;
using NntpApp.forms;
using NntpApp.search;
using ZalraDor.search;
using ZalraDor.forms;
using ZalraDor.upload;
using ZalraDor.audio;


namespace ZalraDor.nntp
{
	public class AppCommandsWindowsZalraDor : AppCommandsWindows
	{
		public static AppCommandsWindowsZalraDor Instance;
		/// <summary>
		/// Created on first use by OpenGroupListTab and then kept for later calls.
		/// </summary>
		private GroupListPanel groupListPanel;

		private AppCommandsWindowsZalraDor()
		{
			this.groupListPanel = null;
		}
		
		public static void Init()
		{
			AppCommandsWindowsZalraDor a = new AppCommandsWindowsZalraDor();
			Instance = a;
			AppCommandsWindows.Instance = a;
			AppCommands.Instance = a;
		}

		public override void ShowDownloadLimitInfo()
		{
			ThreadUtilWindows.RunInMainThreadNoWait(new ThreadStart(ShowDownloadLimitInfo1));
		}

		/// <summary>
		/// Extra accounts get nothing. Otherwise a configured non-trial account is sent to the
		/// renewal page and any other account to the disabled-account page.
		/// </summary>
		private void ShowDownloadLimitInfo1()
		{
			if (!AppConfig.Instance.IsExtraAccount()) {
				Instance.OpenGroupListTab();
				ZalraDorInternetPanel groupListTab = this.groupListPanel.OpenStartpage();
				if (groupListTab != null) {
					if (AppConfig.Instance.IsAccountConfigured && !AppConfig.Instance.IsTrialAccount) {
						groupListTab.OpenAccountRenewalURL();
					} else {
						groupListTab.OpenDisabledAccountURL();
					}
				}
			}
		}
		
		public override void OpenAccountTab()
		{
			ThreadUtilWindows.RunInMainThreadNoWait(new ThreadStart(this.OpenAccountTab1));
		}

		private void OpenAccountTab1()
		{
			ZalraDorInternetPanel browserPanel = GetBrowserPanel();
			if (browserPanel != null)
				browserPanel.OpenAccountURL();
		}

		public override void OpenSupportPage()
		{
			ThreadUtilWindows.RunInMainThreadNoWait(new ThreadStart(this.OpenSupportPage1));
		}

		private void OpenSupportPage1()
		{
			OpenPage(Settings.UrlSupport);
		}

		public override void OpenUpgradePage()
		{
			ThreadUtilWindows.RunInMainThreadNoWait(new ThreadStart(this.OpenUpgradePage1));
		}

		private void OpenUpgradePage1()
		{
			ZalraDorInternetPanel browserPanel = GetBrowserPanel();
			if (browserPanel != null)
				browserPanel.OpenUpgradeURL();
		}

		private void OpenFAQ1()
		{
			OpenPage(Settings.UrlFaq);
		}

		private void OpenManual1()
		{
			OpenPage(Settings.UrlManual);
		}

		/// <summary>
		/// Opens a help page in the newsgroups tab's browser; a platform without an embedded
		/// browser (PlatformSpecific.SupportWebbrowser) has none there, so the system browser opens it.
		/// </summary>
		private void OpenPage(string url)
		{
			ZalraDorInternetPanel browserPanel = GetBrowserPanel();
			if (browserPanel == null)
				WinUtil.OpenURL(url);
			else
				browserPanel.Open(url);
		}

		private void OpenMemberArea1()
		{
			// The member area URL carries the website authentication parameters added by
			// AppConfig.
			string url = AppConfig.Instance.AppendWebsiteAuthParameters("https://members.example/auth/clientarea.php");
			GetBrowserPanel().Open(url);
		}

		private void OpenClientStartpage1()
		{
			GetBrowserPanel().Open(Settings.UrlClientStartpage);
		}

		/// <summary>
		/// Ensures the newsgroups tab exists and is selected, then asks it for its start page
		/// panel, which may be null.
		/// </summary>
		private ZalraDorInternetPanel GetBrowserPanel()
		{
			Instance.OpenGroupListTab();
			ZalraDorInternetPanel browserPanel = this.groupListPanel.OpenStartpage();
			return browserPanel;
		}

		public override void ShowDownloadLimitInfo(bool showInfoDialog)
		{
			// Same account check as the parameterless overload, with the download-limit dialog
			// optionally shown afterwards on the main thread.
			ThreadUtilWindows.RunInMainThreadNoWait(() => {
				if (!AppConfig.Instance.IsExtraAccount()) {
					Instance.OpenGroupListTab();
					ZalraDorInternetPanel groupListTab = this.groupListPanel.OpenStartpage();
					if (groupListTab != null) {
						if (AppConfig.Instance.IsAccountConfigured && !AppConfig.Instance.IsTrialAccount) {
							groupListTab.OpenAccountRenewalURL();
						} else {
							groupListTab.OpenDisabledAccountURL();
						}
					}
				}
				if (showInfoDialog) {
					DownloadLimitForm.DoShow();
				}
			});
		}

		public override void ShowGarnefenFiles(string groupName, Garnefen thread, string title, GarnefenView view)
		{
			bool removedTabID;
			// The removed-tab flag from the base call is not used here.
			AppCommandsWindows.Instance.ShowThreadFiles(groupName, thread, title, view, out removedTabID);
		}

		public override void ShowTrialExpiredInfo()
		{
			ThreadUtilWindows.RunInMainThreadNoWait(new ThreadStart(this.ShowTrialExpiredInfo1));
		}

		private void ShowTrialExpiredInfo1()
		{
			// This overload queues its own work on the main thread again, so the page opens in a
			// later main-thread pass.
			ShowDownloadLimitInfo(false);
		}

		public override void ShowAccountInvalidInfo()
		{
			// Shown modally on the calling thread and disposed when closed.
			using (InfoAccountInvalidForm infoBadLoginForm = new InfoAccountInvalidForm()) {
				infoBadLoginForm.ShowDialog();
			}
		}

		public void OpenGroupListTab()
		{
			if (this.groupListPanel == null) {
				this.groupListPanel = new GroupListPanel();
			}
			// The fixed key "TabNewsgroups" makes repeated calls select the same tab.
			XTabControl.Tab tab = base.SelectTabOrCreate(this.groupListPanel, "TabNewsgroups", AppCommands.resources, AppCommands.resources.GetString("TitleNewsgroups"), false);
			tab.Image = Images.Home;
		}

		public override SearchTabBase OpenSearchTab()
		{
			SearchForm searchTabPage = new SearchForm();
			// The static counter makes each key unique, so every call opens a new search tab; Init
			// and the external website setup run only after the tab exists.
			XTabControl.Tab tab = base.SelectTabOrCreate(searchTabPage, "tvSearch" + (AppCommandsWindows.tabID++) + "_", AppCommands.resources, AppCommands.resources.GetString("TabSearch"), true);
			tab.Image = Images.Search;
			searchTabPage.Init();
			searchTabPage.InitExternalSearchWebsite();
			return searchTabPage;
		}

		public override bool CheckPlaylistAppInstalled(out bool useVLC)
		{
			bool ok = base.CheckPlaylistAppInstalled(out useVLC);
			if (!ok) {
				// Shown only when the base check reports no playlist player installed.
				InfoPlaylistForm.DoShow();
			}
			return ok;
		}

		public override void SearchForFile(string filename)
		{
			// The file name is wrapped between the configured prefix and suffix and searched
			// across all server categories; the main window is raised before the link opens.
			SearchQueryZalraDor searchQuery = new SearchQueryZalraDor(Settings.FormatSearchSingleFile + filename + Settings.FormatSearchSingleFileDefaultSuffix, ServerCategory.ALL);
			string searchValue = LinkFactory.Instance.NewSearchFileLink(searchQuery).ToString();
			WinUtil.MainWindow.GetForm().BringToFront();
			AppCommandsWindows.Instance.OpenLink(WinUtil.MainWindow.GetControl(), searchValue, false, null);
		}

		public void TogglePaused()
		{
			AppEvents.SetPauseDownloads(!AppEvents.IsPaused);
		}

		public void ShowFAQ()
		{
			ThreadUtilWindows.RunInMainThreadNoWait(new ThreadStart(this.OpenFAQ1));
		}

		public void DownloadWinAmp()
		{
			WinUtil.OpenURL(NntpApp.nntp.Settings.UrlWinAmp);
		}

		public void CopyClipboardGroupLink(string groupname)
		{
			// A null group name puts an empty string on the clipboard; any other name is appended
			// to the link as given.
			string url = ((groupname == null) ? "" : ("https://portal.example/www/portal/group_overview?group=" + groupname));
			WinUtil.SetClipboard(url);
		}

		public void ManageGroupCategories(NewsgroupList.Category selectCategory, bool addNewCategory = false)
		{
			GroupCategoriesForm.ShowForm(selectCategory, addNewCategory);
		}

		public void ShowActionLog()
		{
			NntpApp.nntp.server.ActionLogForm log = new NntpApp.nntp.server.ActionLogForm();
			log.Show();
		}

		public void OpenBuy()
		{
			this.ShowDownloadLimitInfo(false);
		}

		public override void ShowAbout()
		{
			using (InfoAboutForm infoAboutForm = new InfoAboutForm())  {
				infoAboutForm.ShowDialog();
			}
		}

		public void OpenManual()
		{
			ThreadUtilWindows.RunInMainThreadNoWait(new ThreadStart(this.OpenManual1));
		}

		public void OpenMemberArea()
		{
			ThreadUtilWindows.RunInMainThreadNoWait(new ThreadStart(this.OpenMemberArea1));
		}

		public void OpenClientStartpage()
		{
			ThreadUtilWindows.RunInMainThreadNoWait(new ThreadStart(this.OpenClientStartpage1));
		}

		public void OpenHomepage()
		{
			WinUtil.OpenURL(Settings.UrlHomepage);
		}

		public void OpenUploadTab()
		{
			// Unlike the other commands this blocks until the main thread has opened the tab.
			ThreadUtilWindows.RunInMainThreadWait(WinUtil.MainWindow.GetControl(), new ThreadStart(this.OpenUploadTab1));
		}

		private void OpenUploadTab1()
		{
			UploadTab tab2 = UploadTab.Instance;
			// A closed upload tab is disposed and replaced by a new one; a live one is reselected.
			if (tab2 == null || tab2.IsDisposed) {
				tab2 = new UploadTab();
			}
			XTabControl.Tab tab = base.SelectTabOrCreate(tab2, "tabShowUploads", AppCommands.resources, UploadTab.Title, true);
			tab.Image = Images.Upload;
		}

		public void OpenNewUpload(string title, string url)
		{
			UploadUtilWindows.ShowNewUploadForm(null, title, url, false);
		}

		public void OpenEditUpload(Upload upload)
		{
			// A null upload opens an empty form with the RSS flag off.
			UploadUtilWindows.ShowNewUploadForm(upload, null, null, upload != null && upload.IsRSS);
		}
	}
}
