/*
 * Carries out user-facing commands for the Windows desktop client: it opens tabs in the main
 * form's tab control, shows dialogs and viewers, dispatches files to the matching internal handler
 * or the shell, and starts downloads, archive extraction and scheduler actions. Init creates the
 * single instance and stores it in both AppCommands.Instance and AppCommandsWindows.Instance, so
 * Init must run before any caller uses either one. Calls that may come from worker threads are
 * passed through ThreadUtilWindows, either waiting for a result or posting without waiting. Panels
 * and windows live in fields and are reused by later calls, and most are rebuilt if null or
 * disposed.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;
using NntpApp.forms;
using NntpApp.util;
using NntpApp.controls;
using NntpApp.nntp.config;
using NntpApp.nntp.rar;
using NntpApp.nntp.newzbin;
using NntpApp.nntp.server;
using NntpApp.nntp.watch;
using NntpApp.nntp.scheduler;
using NntpApp.nntp.audio;
using NntpApp.nntp.upload;
using NntpApp.nntp.autodl;
using NntpApp.task;
using NntpApp.nntp.verify;
using NntpApp.par;
using NntpApp.nntp.chat;
using NntpApp.nntp.video;
using NntpApp.nntp.bookmark;

namespace NntpApp.nntp {

public class AppCommandsWindows : AppCommands
{
  /// <summary>
  /// Set only by Init; internal calls such as Instance.OpenGroupListTab go through it, so they
  /// reach this same object.
  /// </summary>
  public static AppCommandsWindows  Instance;

  /// <summary>
  /// Created on the first OpenGroupListTab call and reused afterwards; ShowDownloadLimitInfo and
  /// OpenStartpage read it only after calling OpenGroupListTab.
  /// </summary>
  GroupListPanel            groupListPanel;
  DownloadHistoryPanel      downloadHistoryPanel;
  TransferListPanel         transferListPanel;
  ChatTab                   chatTab;
  /// <summary>
  /// The one image viewer shared by all image opens; OpenFile_OnMainThread adds files to it and
  /// replaces it only when it is null or disposed.
  /// </summary>
  IImageViewer              imageWindow;
  AutoDownloadTab           autoDownloadTab;
  CommentHistoryTab         commentHistory;
  /// <summary>
  /// Kept for the life of the object so that CreateNZB can read the folder of the last chosen file
  /// and offer it again.
  /// </summary>
  SaveFileDialog            nzbSaveFileDialog;

  /// <summary>
  /// Private, so Init is the only way to build an instance. The history panel, transfer panel and
  /// NZB dialog are built here once. If any of them throws, the error is logged and the fields not
  /// yet assigned stay null; OpenQueueTab and OpenDownloadHistoryTab then pass that null on.
  /// </summary>
  AppCommandsWindows()
  {
    groupListPanel         = null;
    downloadHistoryPanel   = null;
    transferListPanel      = null;
    chatTab                = null;
    imageWindow            = null;
    autoDownloadTab        = null;
    commentHistory         = null;
    try {
      downloadHistoryPanel = new DownloadHistoryPanel();
      transferListPanel  = new TransferListPanel();
      nzbSaveFileDialog = new SaveFileDialog();
      // RestoreDirectory makes the dialog put the process's current directory back after it
      // closes, so picking a save folder does not change it.
      nzbSaveFileDialog.RestoreDirectory = true;
    } catch (Exception ex) {
      AppLog.Log(ex);
    }
  }

  public static void Init()
  {
    // Assigns both static Instance fields in one statement so the base and the Windows type always
    // refer to the same object.
    AppCommands.Instance = AppCommandsWindows.Instance = new AppCommandsWindows();
  }

  public override void ShowProviderInfo()
  {
    // ShowProviderInfo_MainThread is static and takes no arguments, which lets it be wrapped in a
    // plain ThreadStart; this variant waits until the call has run.
    ThreadUtilWindows.RunInMainThreadWait(new System.Threading.ThreadStart(ShowProviderInfo_MainThread));
  }

  public override void ShowFlatrateInfo()
  {
    NntpApp.nntp.server.FlatrateInfo.Show();
  }

  public override void ShowFlatrateNotAvailable()
  {
    NntpApp.nntp.server.FlatrateInfo.ShowNotAvailable();
  }

  public override void ShowDownloadLimitInfo()
  {
    ShowDownloadLimitInfo(true);
  }

  /// <summary>
  /// Accounts for which IsExtraAccount is true skip the start page and can only get the dialog.
  /// Otherwise the group list tab's start page is opened: a configured non-trial account gets the
  /// renewal page, and an unconfigured or trial account gets the disabled-account page. OpenBuy and
  /// CheckAccountConfigured pass false to show only the page.
  /// </summary>
  public void ShowDownloadLimitInfo(bool showInfoDialog)
  {
    ThreadUtilWindows.RunInMainThreadNoWait(delegate()
    {
      // Show the buy tab
      if (!AppConfig.Instance.IsExtraAccount())
      {
        Instance.OpenGroupListTab();
        ZalraDorInternetPanel p = groupListPanel.OpenStartpage();
        if (p != null)
        {
          if (AppConfig.Instance.IsAccountConfigured &&
              !AppConfig.Instance.IsTrialAccount)
          {
            p.OpenAccountRenewalURL();
          }
          else
          {
            p.OpenDisabledAccountURL();
          }
        }
      }
      // Show the DownloadLimitForm
      if (showInfoDialog)
      {
        DownloadLimitForm.DoShow();
      }
    });
  }

  public void OpenAccountTab()
  {
    // Posted without waiting, so the caller returns before the page opens.
    ThreadUtilWindows.RunInMainThreadNoWait(delegate()
    {
      // OpenStartpage may return null, so its result is checked before use.
      ZalraDorInternetPanel p = OpenStartpage();
      if (p != null) {
        p.OpenAccountURL();
      }
    });
  }

  public void OpenSupportPage()
  {
    ThreadUtilWindows.RunInMainThreadNoWait(delegate()
    {
      ZalraDorInternetPanel p = OpenStartpage();
      if (p != null) {
        p.OpenSupportURL();
      }
    });
  }

  public void OpenUpgradePage()
  {
    ThreadUtilWindows.RunInMainThreadNoWait(delegate()
    {
      ZalraDorInternetPanel p = OpenStartpage();
      if (p != null) {
        p.OpenUpgradeURL();
      }
    });
  }

  /// <summary>
  /// Open the start page in the group list tab
  /// </summary>
  ZalraDorInternetPanel OpenStartpage()
  {
    Instance.OpenGroupListTab();
    return groupListPanel.OpenStartpage();
  }

  public override void ShowGarnefenFiles(string groupName, Garnefen thread, string title, GarnefenView view)
  {
    // The out value is required by ShowThreadFiles but is not needed here.
    bool isNew;
    Instance.ShowThreadFiles(groupName, thread, title, view, out isNew);
  }

  public override void ShowAccountInvalidInfo()
  {
    // The using block disposes the modal form once ShowDialog returns.
    using (InfoAccountInvalidForm form = new InfoAccountInvalidForm())
    {
      form.ShowDialog();
    }
  }

  public override void RunUpdateCheck()
  {
    nntp.update.UpdateCheck.Instance.Run(nntp.update.UpdateCheckMode.User);
  }

  /// <summary>
  /// Open a given file.
  /// </summary>
  /// <param name="path">path of document to be opened</param>
  /// <param name="inExternalApp">true, if the file should be opened with an external app,
  /// eg. for the transer list</param>
  /// <returns>true, if successful</returns>
  public override bool OpenFile(string path, bool inExternalApp, List<string> allFiles, List<Article> articles)
  {
    try {
      bool success = false;
      ThreadUtilWindows.RunInMainThreadWait(ZalraDor.Instance, delegate()
      {
        success = OpenFile_OnMainThread(path, inExternalApp, allFiles, articles);
      });
      return success;
    } catch (Exception ex) {
      AppLog.Log("AppCommands.OpenFile", ex);
      return false;
    }
  }

  /// <summary>
  /// Picks one handler in a fixed order: missing file, image viewer, NZB import, archive, NFO
  /// viewer, par/verify repair, then a warning for dangerous types, the audio player, and finally
  /// the shell. The first five branches and the audio branch apply only when inExternalApp is
  /// false. A par or verify file whose Par2RepairManager.Open returns false falls through to the
  /// later steps. False means nothing was opened or the user declined.
  /// </summary>
  bool OpenFile_OnMainThread(string path, bool inExternalApp, List<string> allFiles, List<Article> articles)
  {
    try {
      string fileName = FileNameUtil.GetFilenameWithoutFolder(path);
      string ext = FileNameUtil.GetExtension(path);

      // if the file extension is not registered: don't open it in an external app
      if (inExternalApp && ext != null && !WinUtil.IsFileTypeRegistered(ext)) {
        inExternalApp = false;
      }

      if (!File.Exists(path)) {
        // file does not exist: return false
        return false;
      } else
      if (!inExternalApp && FileNameUtil.IsImageFile(fileName)) {
        // True means the viewer was created by this call; only an existing viewer is restored from
        // minimized and raised afterwards.
        bool canSpawnNewImageWindow = false;
        if (imageWindow == null || imageWindow.IsDisposed) {
          // Image window is closed
          canSpawnNewImageWindow = true;
          imageWindow = PlatformSpecific.Instance.CreateImageViewer();
        }
        // The lock is taken on the viewer object itself, so other code locking the same viewer
        // cannot change its image list while it is refilled.
        lock(imageWindow) {
          // The article list wins over the file list when both are given. Only the file-list
          // branch sets the window title, and with neither list the viewer gets just this one
          // file.
          if (articles != null && articles.Count > 0) {
            imageWindow.ImageList.AddArticles(articles);
            imageWindow.ImageList.SetSelectedFile(path);
            imageWindow.UpdatePreviousNextEnabled();
          } else
          if (allFiles != null && allFiles.Count > 0) {
            imageWindow.ImageList.AddFiles(allFiles);
            imageWindow.ImageList.SetSelectedFile(path);
            imageWindow.UpdatePreviousNextEnabled();
            imageWindow.Text = fileName;
          } else {
            imageWindow.ImageList.AddFile(path);
            imageWindow.UpdatePreviousNextEnabled();
          }
          imageWindow.OpenImage(path, null);
          imageWindow.Show();
          if (!canSpawnNewImageWindow) {
            imageWindow.UnMinimizeWindow();
            imageWindow.BringToFront();
          }
        }
        return true;
      } else
      if (!inExternalApp && fileName.ToLower().EndsWith(NewzbinFile.NzbExtension)) {
        // open NZB file
        ImportNewzbinFile(path);
        return true;
      } else
      if (PlatformSpecific.Instance.IsRarSupport &&
                !inExternalApp && FileNameUtil.IsArchiveFile(fileName))
      {
        Instance.OpenArchive(path);
        return true;
      } else
      if (!inExternalApp && NntpApp.nntp.server.ServerNfo.IsNfoFile(path))
      {
        NntpApp.nntp.server.ServerNfoWindows.OpenNfoFile(path);
        return true;
      }
      if (!inExternalApp) {
        if (Par2Util.IsParFile(path) || VerifyUtil.IsVerifyFile(path)) {
          if (Par2RepairManager.Instance.Open(path, articles)) {
            return true;
          }
        }
      }
      // This check comes after the internal handlers, so only files going to the audio player or
      // the shell can trigger the prompt. Any answer other than Yes returns false without opening
      // anything.
      if (FileNameUtil.IsDangerousType(ext)) {
        // prompt the user before starting the file
        string text = resources.GetString("OpenDangerousFile") + " " + resources.GetString("DangerousFileHint");

        text += Environment.NewLine;
        text += resources.GetString("DoYouWantToContinue") + " " + fileName;
        string caption = resources.GetString("Attention");
        DialogResult answer = MessageBox.Show(ZalraDor.Instance, text, caption, MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
        if (answer != DialogResult.Yes) {
          return false;
        }
      }

      if (!inExternalApp &&
          NntpApp.nntp.audio.AudioPlayerUtil.IsAudioFile(path))
      {
        AudioPlayer.Instance.Play(AudioPlayerObject.FromFile(path, allFiles));
        return true;
      }
      // Files with no registered program get an info dialog instead. The false result tells the
      // caller the file was not opened.
      if (!WinUtil.IsFileTypeRegistered(ext)) {
        FiletypeInfo.ShowFileTypeInfo(ext);
        // return false, because this the file shoud be deleted
        // when downloaded to the tempfolder
        return false;
      }
      WinUtil.OpenFile(path);
      return true;
    } catch (Exception ex) {
      AppLog.Log(ex);
      return false;
    }
  }

  public override void InstallSetup(string setupPath)
  {
    PlatformSpecific.Instance.InstallSetup(setupPath);
  }

  // Returns null if the user entered no password
  public override string AskRarArchivePassword(out bool allowSubmitPassword)
  {
    allowSubmitPassword = false;
    string result = null;
    bool tmpAllowSubmitPassword = false;
    ThreadUtilWindows.RunInMainThreadWait(ZalraDor.Instance, delegate()
    {
      result = UnRarPasswordForm.AskPassword(out tmpAllowSubmitPassword);
    });
    allowSubmitPassword = tmpAllowSubmitPassword;
    return result;
  }

  /// <summary>
  /// Runs on the main thread without waiting. An existing NewsgroupTab whose GetNewsgroup()
  /// compares equal to group under == is selected instead of adding a second tab.
  /// </summary>
  public void OpenNewsgroup(Newsgroup group)
  {
    ThreadUtilWindows.RunInMainThreadNoWait(ZalraDor.Instance, delegate()
    {
      // Check if this group is already open
      foreach (XTabControl.Tab tab in ZalraDor.Instance.tabControl.Tabs)
      {
        if (tab.Content is NewsgroupTab &&
            ((NewsgroupTab)tab.Content).GetNewsgroup() == group)
        {
          ZalraDor.Instance.tabControl.SelectTab(tab);
          return;
        }
      }

      // Just add a new group tab. It will show that a group has to be opened.
      NewsgroupTab g = new NewsgroupTab();
      g.Open(group);

      XTabControl.Tab tab2 = ZalraDor.Instance.tabControl.AddTabAndSelect(group.Name, g);
      tab2.Image      = Images.Get(NntpUtil.GetNewsgroupIcon(group));
      tab2.TextShortenAlgorithm = GroupShortName.ShortenGroupNameInst;
      // The new tab's title is shortened with GroupShortName.ShortenGroupNameInst, and the icon
      // depends on the group.
      ZalraDor.Instance.tabControl.Refresh();
    });
  }

  /// <summary>
  /// An empty name is ignored. The trimmed name is looked up in the subscribed list first, then in
  /// all groups. Only if neither list has it is a new Newsgroup built, with Thumbnails switched on.
  /// Reusing the listed object lets the tab check in the other overload find an already open tab.
  /// </summary>
  public override void OpenNewsgroup(string groupname)
  {
    if (StringUtil.IsEmpty(groupname)) {
      return;
    }
    groupname = groupname.Trim();
    groupname = ReplaceGmame(groupname);

    // Get the newsgroup object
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

  string ReplaceGmame(string a)
  {
    if (a != null && a.StartsWith("gmane.user.zalrador.binsearch")) {
      a = "gmane.user.zalrador.binsearch" + a.Substring("gmane.user.zalrador.binsearch".Length);
    }
    return a;
  }

  /// <summary>
  /// Open a thread view for the specified garnefen.
  /// If the thread is already open the existing tab is opened.
  /// </summary>
  /// <param name="groupName">Group that contains the thread</param>
  /// <param name="thread">Thread that should be opened</param>
  /// <param name="view">file view type (overview, comments, ...)</param>
  /// <param name="title">Title for the tab</param>
  /// <returns>Returns the opened tab</returns>
  public GarnefenTab ShowThreadFiles(string groupName, Garnefen thread, string title, GarnefenView view, out bool isNew)
  {
    isNew = false;
    if (StringUtil.IsEmpty(title)) {
      title = "";
    }
    GarnefenTab result = null;
    bool newTab = false;
    ThreadUtilWindows.RunInMainThreadWait(ZalraDor.Instance, delegate()
    {
      // Check if this thread is already open
      result = GetThreadFileTab(thread.GarnefenID);
      // Open a new tab
      if (result == null) {
        // If the thread is not open open a new tab
        GarnefenTab g = new GarnefenTab(groupName, thread, view);

        XTabControl.Tab tab2 = ZalraDor.Instance.tabControl.AddTabAndSelect(title, g);
        tab2.Image = Images.Get(NntpUtil.GetThreadIcon(thread, false, true));
        ZalraDor.Instance.tabControl.Refresh();
        result  = g;
        newTab  = true;
      } else {
        result.Refresh();
      }
    });
    isNew = newTab;
    return result;
  }

  /// <summary>
  /// Return the thread view for the specified thread.
  /// If the thread is already open the existing tab is returned.
  /// </summary>
  /// <param name="threadID">Thread that should be opened</param>
  /// <returns>returns a garnefen tab or null</returns>
  GarnefenTab GetThreadFileTab(long threadID)
  {
    if (threadID <= 0) {
      return null;
    }
    // Search for existing tab
    foreach (XTabControl.Tab tab in ZalraDor.Instance.tabControl.Tabs) {
      if (tab.Content is GarnefenTab) {
        GarnefenTab g = (GarnefenTab)tab.Content;
        Garnefen fg = g.Garnefen;
        if (fg != null && fg.GarnefenID == threadID) {
          // select tab and return tab
          ZalraDor.Instance.tabControl.SelectTab(tab);
          return g;
        }
      }
    }
    return null;
  }

  public void OpenNZB()
  {
    // The dialog object belongs to the main form, so its settings carry over between calls.
    OpenFileDialog fileDlg = ZalraDor.Instance.openNZBFile;
    // Set the initial directory to the save NZB path
    try {
      string initialNzbDir = AppConfig.Instance.GetString("SaveNzbPath");
      if (StringUtil.IsNotEmpty(initialNzbDir) && Directory.Exists(initialNzbDir)) {
        fileDlg.InitialDirectory = initialNzbDir;
      }
    } catch { }
    DialogResult dr = fileDlg.ShowDialog(ZalraDor.Instance);
    if (dr == DialogResult.OK) {
      // The dialog's InitialDirectory is what gets stored back under SaveNzbPath; each selected
      // file is then imported in turn.
      if (StringUtil.IsNotEmpty(fileDlg.InitialDirectory)) {
        AppConfig.Instance.Set("SaveNzbPath", fileDlg.InitialDirectory);
      }
      foreach (string s in fileDlg.FileNames) {
        Instance.ImportNewzbinFile(s);
      }
    }
  }

  public void OpenGroupListTab()
  {
    if (groupListPanel == null) {
      groupListPanel = new GroupListPanel();
    }
    // SelectTabOrCreate receives the reused panel, so repeated calls show the same tab rather than
    // adding new ones.
    XTabControl.Tab tab = ZalraDor.Instance.SelectTabOrCreate(groupListPanel, resources.GetString("GroupList"), false);
    tab.Image = Images.Scroll;
  }

  public SearchForm OpenSearchTab()
  {
    // A new SearchForm is built on every call. Init and InitExternalSearchWebsite run after the
    // form has been handed to the tab control.
    SearchForm searchForm = new SearchForm();
    XTabControl.Tab tab = ZalraDor.Instance.SelectTabOrCreate(searchForm, resources.GetString("Search"), true);
    tab.Image = Images.Search;
    searchForm.Init();
    searchForm.InitExternalSearchWebsite();
    return searchForm;
  }

  /// <summary>
  /// Open the autodownload tab
  /// </summary>
  public void OpenAutoDownloadTab()
  {
    // Called first so that autoDownloadTab is non-null and not disposed before it goes to
    // SelectTabOrCreate.
    GetAutoDownloadTab();
    XTabControl.Tab tab = ZalraDor.Instance.SelectTabOrCreate(autoDownloadTab, resources.GetString("AutoDownload"), true);
    tab.Image = Images.Wizard;
  }

  /// <summary>
  /// Create the autdoownload tab and return it
  /// </summary>
  public AutoDownloadTab GetAutoDownloadTab()
  {
    if (autoDownloadTab == null || autoDownloadTab.IsDisposed) {
      autoDownloadTab = new AutoDownloadTab();
    }
    return autoDownloadTab;
  }

  /// <summary>
  /// Open the transfer list tab
  /// </summary>
  public void OpenQueueTab()
  {
    XTabControl.Tab tab = ZalraDor.Instance.SelectTabOrCreate(transferListPanel, resources.GetString("TransferList"), false);
    tab.Image = Images.FolderInto;
  }

  public void OpenDownloadHistoryTab()
  {
    XTabControl.Tab tab = ZalraDor.Instance.SelectTabOrCreate(downloadHistoryPanel, resources.GetString("DownloadHistory"), false);
    tab.Image = Images.Folder;
  }

  public void OpenChatTab()
  {
    if (chatTab == null || chatTab.IsDisposed) {
      chatTab = new ChatTab();
    }
    XTabControl.Tab tab = ZalraDor.Instance.SelectTabOrCreate(chatTab, resources[ "NewsgroupChat" ], true);
    tab.Image = Images.QuestionAnswer;
  }

  public void TogglePaused()
  {
    // Flips the global pause state: paused becomes running and running becomes paused.
    AppEvents.SetPauseDownloads(!AppEvents.IsPaused);
  }

  /// <summary>
  /// Open a Rar archive
  /// </summary>
  public void OpenArchive(string filename)
  {
    // Defaults to checking par files before extracting.
    OpenArchive(filename, true);
  }


  /// <summary>
  /// Open a Rar archive
  /// </summary>
  public void OpenArchive(string filename, bool findParFiles)
  {
    AppLog.Trace("OpenArchive", "Opening archive: " + filename);
    // A split file without a RAR header goes to the join dialog; everything else, including split
    // files that do have a RAR header, is opened as an archive.
    if (JoinFileUtil.IsSplitFile(filename) &&
        !UnRarUtil.FileHasRarHeader(filename))
    {
      // handle split file and no rar file
      var joinForm = new JoinFilesForm(filename);
    }
    else
    {
      OpenArchive_Unrar(filename, findParFiles);
    }
  }

  void OpenArchive_Unrar(string filename, bool findParFiles)
  {
    // Nothing happens when no first volume can be found for the given file.
    string firstPart = UnRarUtil.FindFirstPart(filename);
    if (firstPart == null) {
      return;
    }
    if (findParFiles) {
      // Check if the par-files can be automcatically downloaded
      if (!CheckRarComplete.VerifyPARFilesForRar(filename)) {
        // Cancel the unrar
        return;
      }
      firstPart = UnRarUtil.FindFirstPart(filename);
      if (firstPart == null) {
        return;
      }
    }
    // Check if there are any files missing in the archive
    List<string> missing_files = UnRarUtil.GetMissingParts(filename);

    // Extraction starts only when no volume is missing; otherwise the user sees the list of
    // missing volumes and nothing is extracted. A failure while building the extraction form is
    // logged, not thrown.
    if (missing_files.Count > 0) {
      // Show a message box notifying about the missing files
      OpenArchive_DisplayMissingFileMsg(missing_files);
    } else {
      // No missing files: unpack the rar archive
      try {
        UnRarForm unrarForm = new UnRarForm(firstPart);
      } catch (Exception ex) {
        AppLog.Log(ex);
      }
    }
  }


  void OpenArchive_DisplayMissingFileMsg(List<string> missing_files)
  {
    string missing_files_str = "";
    // ListUtil.First is called with 10, which caps how many missing names are added to the message
    // so that a long list does not flood the box.
    foreach (string s in ListUtil.First(10, missing_files)) {
      missing_files_str += s + Environment.NewLine;
    }
    MessageBox.Show(ZalraDor.Instance,
        resources.GetString("OpenArchive_MissingParts") + " "+
        resources.GetString("OpenArchive_MissingVolumes") + " " +
        resources.GetString("OpenArchive_MissingHint") + Environment.NewLine + missing_files_str,
          resources.GetString("ErrorMsgBoxCaption"));
  }

  public void ImportNewzbinFile(string path)
  {
    NewzbinUtilWindows.ImportNewzbinFile(path);
  }

  public void OpenZalradorLink()
  {
    using (OpenZalradorLinkForm form = new OpenZalradorLinkForm())
    {
      form.ShowDialog(ZalraDor.Instance);
    }
  }

  public void ShowFAQ()
  {
    WinUtil.OpenURL(Settings.UrlFaq);
  }

  public void DownloadVLCPlayer()
  {
    WinUtil.OpenURL(Settings.UrlVLCPlayer);
  }

  public void DownloadWinAmp()
  {
    WinUtil.OpenURL(Settings.UrlWinAmp);
  }

  public void CopyClipboardGroupLink(string groupname)
  {
    // A null name puts an empty string on the clipboard; any other name is appended unescaped to
    // the app's own browse-group link prefix.
    string zalradorGroupLink = groupname == null ? "" : "ZalraDor://CloberBrowseGroup/" + groupname;
    WinUtil.SetClipboard(zalradorGroupLink);
  }

  public void AddBookmark(Control parent, Bookmark bookmark)
  {
    if (AddOrRenameBookmark(parent, bookmark, false)) {
      BookmarkList.Instance.AddBookmark(bookmark);
    }
  }

  public void RenameBookmark(Control parent, Bookmark bookmark)
  {
    if (AddOrRenameBookmark(parent, bookmark, true)) {
      BookmarkList.Instance.UpdateBookmark(bookmark);
    }
  }

  /// <summary>
  /// Shared by add and rename; the bookmark list is changed only when the dialog closes with OK. A
  /// null bookmark returns false without showing anything.
  /// </summary>
  bool AddOrRenameBookmark(Control parent, Bookmark bookmark, bool rename)
  {
    if (bookmark == null) {
      return false;
    }
    using (BookmarkAddForm form = new BookmarkAddForm(bookmark, rename)) {
      if (form.ShowDialog(parent) != DialogResult.OK) {
        return false;
      }
    }
    return true;
  }

  public void OpenBookmarkManager()
  {
    if (BookmarkManagerForm.Instance != null) {
      // Only one manager window is kept: an open one is brought forward, and a new one is created
      // only when none exists.
      BringToFront(BookmarkManagerForm.Instance);
    } else {
      BookmarkManagerForm form = new BookmarkManagerForm();
      form.Show();
    }
  }

  public void OpenWatchConfig()
  {
    OpenWatchConfig(null);
  }

  /// <summary>
  /// Reuses the open config window if there is one. A given watch is passed to NewWatch through
  /// BeginInvoke, which queues the call on the window's thread instead of running it at once.
  /// </summary>
  public void OpenWatchConfig(Watch watch)
  {
    WatchCfgForm form = WatchCfgForm.Instance;
    if (form != null) {
      BringToFront(form);
    } else {
      form = new WatchCfgForm();
      if (!form.IsDisposed) {
        form.Show();
      }
    }
    if (watch != null) {
      form.BeginInvoke(new NewWatchInvoker(form.NewWatch), new object[] { watch });
    }
  }

  /// <summary>
  /// Open the WatchResultsForm
  /// </summary>
  public void OpenWatchResults(List<WatchResult> results, bool onlyNew, bool flash)
  {
    if (WatchResultsForm.Instance == null || WatchResultsForm.Instance.IsDisposed) {
      new WatchResultsForm(results, onlyNew);
    }
    WatchResultsForm listForm = WatchResultsForm.Instance;
    if (listForm.IsDisposed) {
      return;
    }
    foreach (XTabControl.Tab tab in ZalraDor.Instance.tabControl.Tabs) {
      if (tab.Content is WatchResultsForm) {
        ZalraDor.Instance.tabControl.SelectTab(tab);
        return;
      }
    }
    XTabControl.Tab tab2 = ZalraDor.Instance.tabControl.AddTabAndSelect(resources.GetString("WatchResults"), listForm);
    tab2.Image = Images.Notification;
    ZalraDor.Instance.tabControl.Refresh();
    if (flash) {
      WinUtil.FlashWindow(ZalraDor.Instance, false);
    }
  }

  static void BringToFront(Form f)
  {
    // A minimized form is restored first, because BringToFront alone would leave it minimized.
    if (f.WindowState == FormWindowState.Minimized) {
      f.WindowState = FormWindowState.Normal;
    }
    f.BringToFront();
  }

  /// <summary>
  /// Play the specified video.
  /// </summary>
  public void PlayVideo(string path)
  {
    if (path == null) {
      return;
    }
    if (UnRarUtil.IsRarFile(path)) {
      // the VLC player can play movies in rar-archives
      // so open the VLC Player
      if (PlayerWindows.VLCPlayerInstalled()) {
        VideoForm videoForm = new VideoForm(path);
      } else {
        InfoVLCForm.DoShow();
      }
      return;
    }
    PlayerWindows.PlayFile(path);
  }

  public void ManageGroupCategories(NewsgroupList.Category selectCategory)
  {
    GroupCategoriesForm.ShowForm(selectCategory);
  }

  public void ShowActionLog()
  {
    ActionLogForm form = new ActionLogForm();
    form.Show();
  }

  public void OpenManual()
  {
    WinUtil.OpenURL(Settings.UrlManual);
  }

  public void OpenHomepage()
  {
    WinUtil.OpenURL(Settings.UrlHomepage);
  }

  /// <summary>
  /// A single background thread works through the whole list one item at a time. An exception from
  /// one item is caught inside DownloadGarnefen, so the remaining items still run.
  /// </summary>
  public void DownloadAllFilesInThreads(List<Garnefen> garnefens)
  {
    List<Garnefen> infos = garnefens;
    ThreadUtil.StartThread("downloadingGarnefens", delegate()
    {
      bool decode = false;
      foreach (Garnefen info in infos) {
        DownloadGarnefen(info, decode);
      }
    });
  }

  /// <summary>
  /// Items that already carry articles are downloaded directly under their own title. Otherwise,
  /// for an ID above zero, the file list and thread are fetched from the server and the server's
  /// title is used. An item with neither articles nor a positive ID is skipped. The download runs
  /// only if the fetch returned files and a thread.
  /// </summary>
  void DownloadGarnefen(Garnefen group, bool decode)
  {
    try {
      string newsgroup = group.Newsgroup;
      if (group.Articles != null && group.Articles.Count > 0) {
        TaskDownload task = new TaskDownload(newsgroup, group.MessageID, group.Title, group.Articles, decode);
        task.Run();
        return;
      } else {
        long threadID = group.GarnefenID;
        if (threadID > 0) {
          List<Article> files;
          Garnefen th;
          // The using block disposes the RPC client as soon as the file list has been fetched.
          using (RpcClient rpcClient = new RpcClient(RpcClient.ServerType.Active)) {
            files = rpcClient.GetThreadFiles(threadID, out th);
          }
          if (files != null && files.Count > 0 && th != null) {
            TaskDownload task = new TaskDownload(newsgroup, group.MessageID, th.Title, files, decode);
            task.Run();
          }
          return;
        }
      }
    } catch {
    }
  }

  public DownloadHistoryPanel GetDownloadHistoryPanel()
  {
    return downloadHistoryPanel;
  }

  /// <summary>
  /// Three outcomes: if a program is registered for .m3u, useVLC stays false. If not, but the check
  /// reports the player installed, useVLC is true. In the remaining case an info dialog is shown
  /// and useVLC is false.
  /// </summary>
  public void CheckPlaylistAppInstalled(out bool useVLC)
  {
    useVLC = false;
    // Check if m3u extension is registered for the operating System
    if (WinUtil.IsFileTypeRegistered(".m3u")) {
      return;
    }
    // else we check if VLC is installed and this application will be used to open the playlist
    if (VLCPlayerUtil.IsVLCInstalled()) {
      useVLC = true;
      return;
    }
    // else we show a message telling the user (sorry) she has to install an application grab a playlist
    InfoPlaylistForm.DoShow();
  }

  /// <summary>
  /// We open the playlist the way you open .m3u playlists
  /// </summary>
  public void OpenPlaylist(string path)
  {
    bool useVLC;
    CheckPlaylistAppInstalled(out useVLC);
    // When useVLC is false, the file goes to the shell, including the case where
    // CheckPlaylistAppInstalled just showed its info dialog.
    if (useVLC) {
      PlayerWindows.OpenVLCPlayer(path, FileNameUtil.GetFilenameWithoutFolder(path));
    } else {
      WinUtil.OpenFile(path);
    }
  }

  public void SearchForFile(string filename)
  {
    // The file name is wrapped in double quotes before it is built into a search link, which is
    // then opened in the main window brought to the front.
    ZalraDorLink link = ZalraDorLink.NewSearchFileLink("\"" + filename + "\"", "*");
    string s = link.ToString();
    ZalraDor.Instance.BringToFront();
    ZalradorLinkUtil.OpenLink(ZalraDor.Instance, s, false);
  }

  /// <summary>
  /// Perform a search on google
  /// </summary>
  public void SearchGoogle(string searchText)
  {
    // The search text is URL-encoded as UTF-8 before being appended to the query, and the fixed
    // parameters follow it.
    string url = "http://www.google.com/search?q=" + HttpUtil.UrlEncode(searchText, System.Text.Encoding.UTF8) + "&ie=utf-8&oe=utf-8&aq=t&rls=org.mozilla:de:official&client=firefox-a";
    WinUtil.OpenURL(url);
  }

  public void ShowSettings()
  {
    // The general page is the fallback; a current tab that implements IConfigTargetTab chooses the
    // settings page instead.
    ConfigTarget target = ConfigTarget.PAGE_GENERAL;
    // Get the current tab
    XTabControl.Tab curTab = ZalraDor.Instance.GetCurrentTab();
    if (curTab != null && curTab.Content is IConfigTargetTab) {
      target = ((IConfigTargetTab)curTab.Content).GetConfigTarget();
    }
    ConfigForm.DoShow(target);
  }

  public void ShowSettings(ConfigTarget target)
  {
    ConfigForm.DoShow(target);
  }

  public void Shutdown()
  {
    try {
      // CloseConfirmation is cleared before Close so that closing goes ahead without the
      // confirmation that flag governs. Any exception is ignored.
      ZalraDor.Instance.CloseConfirmation = false;
      ZalraDor.Instance.Close();
    } catch {
    }
  }

  /// <summary>
  /// Returns true only when the account is set up, not marked invalid, and the trial has not
  /// expired. Each failing check first gives the user a chance to act (the account wizard, or the
  /// buy page) and is then tested again.
  /// </summary>
  public bool CheckAccountConfigured()
  {
    if (!IsAccountConfigured()) {
      // show the account setup wizard
      ThreadUtilWindows.RunInMainThreadWait(delegate()
      {
        using (AccountWizardForm form = new AccountWizardForm()) {
          form.ShowDialog(WinUtil.MainWindow.GetForm());
        }
      });
      if (!IsAccountConfigured()) {
        return false;
      }
    }
    if (ServerPermission.TrialExpired) {
      ShowDownloadLimitInfo(false);
      if (ServerPermission.TrialExpired) {
        return false;
      }
    }
    return true;
  }

  bool IsAccountConfigured()
  {
    // Both conditions are needed: a configured account that the status updater has marked invalid
    // counts as not configured.
    return AppConfig.Instance.IsAccountConfigured &&
           !AccountStatusUpdater.Instance.IsAccountInvalid;
  }

  public void OpenBuy()
  {
    ShowDownloadLimitInfo(false);
  }

  public void CancelDownloadTask(DownloadTask task)
  {
    if (task == null) {
      return;
    }
    // Goes through GetAutoDownloadTab, which creates the tab when needed, so the cancel reaches a
    // live tab. A null task is ignored.
    AutoDownloadTab autoDownloadTab = GetAutoDownloadTab();
    if (autoDownloadTab != null) {
      autoDownloadTab.CmdCancel(task);
    }
  }

  public void DoGarnefenPreview(long threadID, string newsgroup)
  {
    // newsgroup is not passed on; the preview receives only the thread ID.
    new GarnefenPreview(threadID);
  }

  public void OpenCommentHistory()
  {
    if (commentHistory == null || commentHistory.IsDisposed) {
      commentHistory = new CommentHistoryTab();
    }
    XTabControl.Tab tab = ZalraDor.Instance.SelectTabOrCreate(commentHistory, resources.GetString("CommentHistory"), true);
    tab.Image = Images.Comments;
  }

  public void OpenErrorDiagnosis()
  {
    ErrorDiagnosisForm form = new ErrorDiagnosisForm();
    form.Show();
  }

  public void OpenScheduler()
  {
    SchedulerForm.ShowForm();
  }

  public void ShowAbout()
  {
    using (InfoAboutForm form = new InfoAboutForm()) {
      form.ShowDialog();
    }
  }

  public void OpenUploadTab()
  {
    ZalraDor form = ZalraDor.Instance;
    ThreadUtilWindows.RunInMainThreadWait(form, delegate()
    {
      // The static upload tab is reused unless it is null or disposed, in which case a new one is
      // built on the main thread.
      UploadTab uploadTab = UploadTab.Instance;
      if (uploadTab == null || uploadTab.IsDisposed) {
        uploadTab = new UploadTab();
      }
      XTabControl.Tab tab = ZalraDor.Instance.SelectTabOrCreate(uploadTab, UploadTab.Title, true);
      tab.Image = Images.Upload;
    });
  }

  public void OpenNewUpload(string title, string url)
  {
    UploadUtilWindows.ShowNewUploadForm(null, title, url, false);
  }

  public void OpenEditUpload(Upload upload)
  {
    // A null upload opens an empty form with RSS off; otherwise RSS follows upload.IsRSS.
    UploadUtilWindows.ShowNewUploadForm(upload, null, null, upload != null && upload.IsRSS);
  }

  public void GarnefenList_OnDoubleClick(Control control, Garnefen fg, string column)
  {
    // The column that was double-clicked picks the view. NfoCount on an NFO item opens the NFO
    // view, and CommentCount with at least one comment opens the comments; everything else opens
    // the overview.
    if (fg != null) {
      GarnefenView view = GarnefenView.Overview;
      if (column == "NfoCount" && fg != null && fg.IsNfo) {
        view = GarnefenView.Nfo;
      } else if (column == "CommentCount" && fg != null && fg.NumComments > 0) {
        view = GarnefenView.Comments;
      }
      ZalraDorUtil.OpenGarnefen(control, fg, view);
    }
  }

  /// <summary>
  /// Run a scheduler action:
  /// - Close the application
  /// - Shutdown the computer
  /// - Reboot the computer
  /// - Hibernate the computer
  /// </summary>
  public override void RunSchedulerAction(SchedulerAction action)
  {
    // Logoff only closes the application, without confirmation. Shutdown, reboot and hibernate
    // each need the countdown dialog to end with Shutdown set. Any other action value does
    // nothing.
    if (action.Action == SchedulerAction.ACTION_LOGOFF) {
      ZalraDor.Instance.CloseConfirmation = false;
      ZalraDor.Instance.Close();
    } else if (action.Action == SchedulerAction.ACTION_SHUTDOWN) {
      if (CountDownShutdown()) {
        PlatformSpecific.Instance.Shutdown(ShutdownMode.Shutdown);
      }
    } else if (action.Action == SchedulerAction.ACTION_REBOOT) {
      if (CountDownShutdown()) {
        PlatformSpecific.Instance.Shutdown(ShutdownMode.Reboot);
      }
    } else if (action.Action == SchedulerAction.ACTION_HIBERNATE) {
      if (CountDownShutdown()) {
        PlatformSpecific.Instance.Shutdown(ShutdownMode.Hibernate);
      }
    }
  }

  /// <summary>
  /// Returns false when the countdown form ends without Shutdown set, or when showing it throws;
  /// the exception is logged.
  /// </summary>
  bool CountDownShutdown()
  {
    try {
      using (ShutdownCountDownForm form = new ShutdownCountDownForm()) {
        form.ShowDialog(ZalraDor.Instance);
        if (!form.Shutdown) {
          return false;
        }
      }
    } catch (Exception ex) {
      AppLog.Log(ex);
      return false;
    }
    return true;
  }

  public override void UpdateGUI()
  {
    try {
      // Invalidate only marks the main form for repainting; any exception is ignored.
      ZalraDor.Instance.Invalidate();
    } catch {
    }
  }

  public override void ShowConfigForm(ConfigTarget target)
  {
    ConfigForm.DoShow(target);
  }

  public override void ShowAccountDisabledInfo()
  {
    // Posted without waiting, so the caller does not block on the dialog.
    ThreadUtilWindows.RunInMainThreadNoWait(new System.Threading.ThreadStart(InfoAccountDisabledForm.DoShow));
  }

  public override void ShowAccountNotExistsInfo()
  {
    ThreadUtilWindows.RunInMainThreadNoWait(new System.Threading.ThreadStart(InfoAccountNotFoundForm.DoShow));
  }

  /// <summary>
  /// The dialog opens in the folder of the last saved NZB, or in the user's Personal folder when
  /// there is none. The suggested name is cleaned, cut to 40 characters and given the NZB
  /// extension: a 55-character default keeps its first 40 characters, then the extension is added.
  /// </summary>
  public void CreateNZB(Control parent, List<NewzbinFile.NFile> fileList, string defaultFileName)
  {
    string path = FileNameUtil.GetFolder(nzbSaveFileDialog.FileName);
    AppLog.Trace("CreateNZB", "DefaultFilename: " + defaultFileName);
    if (StringUtil.IsEmpty(path)) {
      path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
    }
    AppLog.Trace("CreateNZB", "Initial directory: " + path);

    string filename = FileNameUtil.FixDownloadFilename(defaultFileName);
    filename    = StringUtil.Left(filename, 40);
    filename    = Path.Combine(path, filename + NewzbinFile.NzbExtension);
    nzbSaveFileDialog.FileName = filename;

    AppLog.Trace("CreateNZB", "Initial filename: " + filename);
    DialogResult dr = nzbSaveFileDialog.ShowDialog(parent);
    if (dr == DialogResult.OK) {
      filename = nzbSaveFileDialog.FileName;
      AppLog.Trace("CreateNZB", "Using filename: " + filename);
      // An existing file at the chosen path is deleted, so Export starts from an empty file
      // instead of one that already had content.
      if (File.Exists(filename)) {
        File.Delete(filename);
      }
      NewzbinFileCreate nzbExport = new NewzbinFileCreate();
      nzbExport.Export(fileList, filename);
    }
  }

  #region Utility and Inner
  static void ShowProviderInfo_MainThread()
  {
    ProviderInfoForm form = new ProviderInfoForm();
    form.Show();
  }

  /// <summary>
  /// Its signature matches form.NewWatch, so OpenWatchConfig can pass that method to BeginInvoke
  /// with the watch as the only argument.
  /// </summary>
  delegate void NewWatchInvoker(Watch watch);

  #endregion
}

} // nntp
