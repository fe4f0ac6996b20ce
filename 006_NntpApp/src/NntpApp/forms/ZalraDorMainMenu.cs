/*
 * Builds the application's main menu bar as a MenuStrip subclass: it fills top-level menus and
 * their drop-down items with text looked up from a resource, and wires each item to a command. The
 * constructor runs InitMenu, then InitBookmark, then InitEvents. AddMenu sets a current-menu
 * field, and each later AddMenuItem or AddMenuItemSeperator call appends to it, so items land
 * under the most recently added top-level menu. Bookmarks from a shared list become extra items at
 * the end of the Bookmark menu and are kept in step through added, removed and updated events that
 * are run on the main thread. Pause and account events recolor the pause item and show or hide the
 * notification item.
 */
namespace NntpApp.forms
{
    using NntpApp.util;

    using System.Drawing;
    using System.Windows.Forms;

    public class ZalraDorMainMenu:MenuStrip
    {
        /// <summary>
        /// Static, so every instance shares one resource; keys such as "m_file" are read through
        /// its indexer.
        /// </summary>
        static XResource resource=new XResource("NntpApp.forms.ZalraDorMainMenu");

        /// <summary>
        /// The color is set before InitMenu because AddMenuItem, AddMenuItemSeperator and the
        /// bookmark handlers all read it. The three init calls run only when DesignMode is false,
        /// so the menu is not built and no events are subscribed in that case.
        /// </summary>
        public ZalraDorMainMenu()
        {
            this.color=WinUtil.ColorControlLight;
            InitializeComponent();
            if (!DesignMode)
            {
                InitMenu();
                InitBookmark();
                InitEvents();
            }
        }       

        /// <summary>
        /// Back color given to every drop-down item, separator and bookmark item; it is assigned
        /// once, in the constructor.
        /// </summary>
        Color color;        

        //------------------------------------------------------------------------------
        #region Menu
        //------------------------------------------------------------------------------

        ToolStripMenuItem menuBookmark;
        /// <summary>
        /// Enabled or disabled on each menu activation, depending on whether there is a current
        /// bookmark.
        /// </summary>
        ToolStripMenuItem menuBookmarkAdd;
        ToolStripMenuItem menuBookmarkInternetLink;
        /// <summary>
        /// Separates the fixed Bookmark commands from the bookmark entries appended after it; it is
        /// visible only while at least one bookmark entry exists.
        /// </summary>
        ToolStripItem menuBookmarkSeperator;
        /// <summary>
        /// Its visibility follows AppConfig.IsAccountConfigured, both at build time and on every
        /// account change.
        /// </summary>
        ToolStripMenuItem menuWindow;
        /// <summary>
        /// Kept so AppEvents_PauseChanged can recolor it.
        /// </summary>
        ToolStripMenuItem menuDownloadQueuePause;
        /// <summary>
        /// Target for the next AddMenuItem or separator call; while it is null, those calls add
        /// nothing and return null.
        /// </summary>
        ToolStripMenuItem menuWork = null;

        /// <summary>
        /// Each AddMenu call must come before the items meant for it, since items always go to the
        /// most recently added top-level menu.
        /// </summary>
        void InitMenu()
        {
			//
			//File
			//
			AddMenu(resource["m_file"]);
			AddMenuItem(resource["m_file_nzb"], Images.Import, MenuAddNZBFile_Click);
			AddMenuItem(resource.TranslateAppName(resource["m_file_internet_link"],false), Images.DocumentInto, MenuAddInternetLink_Click);
			AddMenuItemSeperator();
			// The returned item is kept only to attach the Ctrl+W shortcut.
			ToolStripMenuItem itputClose=AddMenuItem(resource["m_file_close"], null, MenuClose_Click);
			itputClose.ShortcutKeys=Keys.Control|Keys.W;
			//
			//Tools
			//
			AddMenu(resource["m_tools"]);
			AddMenuItem(resource["m_tools_options"], Images.Settings, MenuOptions_Click);
			AddMenuItem(resource["m_tools_download_center"], Images.ScrollAdd, MenuDownloadCenter_Click);
            menuWindow = AddMenuItem(resource["m_tools_download_notification"], Images.Notification, MenuOpenSystemTrayWindow_Click);
            menuWindow.Visible = nntp.AppConfig.Instance.IsAccountConfigured;
			// An inline delegate is used here instead of a named handler method.
			AddMenuItem(resource["m_tools_comment_center"], Images.Comments, delegate{nntp.AppCommandsWindows.Instance.OpenCommentHistory();});
			//
			//Stream2Usenet
			//
			AddMenu(resource["m_stream2usenet"]);
			menuDownloadQueuePause=AddMenuItem(resource["m_stream2usenet_pause_prepare"], Images.Pause, MenuPauseTransferQueue_Click);
			AddMenuItem(resource["m_stream2usenet_auto_upload"], Images.DownloadWizard,      MenuAutoUploadDownload_Click);
			AddMenuItem(resource["m_stream2usenet_startpage"],   Images.Computer,            MenuStartPage_Click);
			AddMenuItem(resource["m_stream2usenet_scheduler"],   Images.History,             MenuScheduler_Click);
			//
            //Bookmark
            //
            menuBookmark = AddMenu(resource["m_bookmark"]);
            menuBookmarkAdd = AddMenuItem(resource["m_bookmark_add"], Images.BookmarkAdd, MenuBookmarkAdd_Click);
            AddMenuItem(resource["m_bookmark_manage"], Images.Bookmark, MenuBookmarkManage_Click);            
            menuBookmarkInternetLink = AddMenuItem(resource["m_bookmark_copylink"], Images.Copy, MenuBookmarkCopyInternetLink_Click);
            // The separator starts hidden and is shown by nntp_BookmarkAdded when the first
            // bookmark entry arrives.
            menuBookmarkSeperator = AddMenuItemSeperator();
            menuBookmarkSeperator.Visible=false;
            menuBookmarkSeperator.BackColor = color;
            //
            //help
            //
			AddMenu(resource["m_help"]);
			AddMenuItem(resource.TranslateAppName(resource["m_help_manual"],true),Images.HelpEarth,MenuHelpManual_Click);
			AddMenuItem(resource["m_help_faq"],Images.QuestionAnswer,MenuHelpFaq_Click);
			AddMenuItem(resource["m_help_update_check"],Images.HelpEarth,MenuUpdate_Click);
			AddMenuItem(resource.TranslateAppName(resource["m_help_homepage"],true),Images.HelpEarth,MenuHomePage_Click);
			AddMenuItem(resource["m_help_showlog"],Images.GearWarning,MenuShowActionLog_Click);			
			AddMenuItem(resource.TranslateAppName(resource["m_help_support"],true),Images.HelpEarth,MenuHomePageCommunity_Click);
			AddMenuItem(resource.TranslateAppName(resource["m_help_about"],false),Images.About,MenuAbout_Click);
            //
            //Admin
            //
            if (Program.IsAdmin||Program.IsFreezoneAdmin)
            {
                AddMenu("RBS-Admin");
                if(Program.IsAdmin)
                {
                AddMenuItem("Webserver-Log / RBS-GUI",Images.Text,
                    delegate{new NntpApp.nntp.server.ZalraDorLogForm().Show();});
                AddMenuItem("Webserver-ActonLog / RBS-ServerLog",Images.Text,
                    delegate{nntp.AppCommandsWindows.Instance.ShowActionLog();});
                AddMenuItem("Providerinfo",Images.Text,
                    delegate{new NntpApp.nntp.server.ProviderInfoForm().Show();});
                AddMenuItem("Stream2Usenet-Release",Images.Text,
                    delegate{new NntpApp.nntp.update.ReleaseManageForm().Show();});
                AddMenuItem("Klartext-Accountmanager",Images.Text,
                    delegate{new NntpApp.nntp.server.AdminAccountForm().Show();});                    
                }                
                if(Program.IsFreezoneAdmin)
                AddMenuItem("Freezone-Accountmanager",Images.Text,
                    delegate{new NntpApp.nntp.upload.UploadWebsiteAdminForm().Show();});
                if(Program.IsAdmin)
                AddMenuItem("Chat-Whitelist",Images.Text,
                    delegate{nntp.chat.ChatAdminListForm.DoShow();});
            }
			//
			// Events
			//
			MenuActivate+=ZalraDorMainMenu_MenuActivate;
        }

        /// <summary>
        /// Runs whenever the menu bar is activated, so the add and copy-link items reflect the view
        /// current at that moment. Both are enabled only when GetCurrentBookmark returns non-null.
        /// </summary>
        public void ZalraDorMainMenu_MenuActivate(object sender, System.EventArgs e)
        {
            if (DesignMode)
            {
                return;
            }		

            NntpApp.nntp.bookmark.Bookmark bookmark = ZalraDor.Instance.GetCurrentBookmark();
            menuBookmarkAdd.Enabled = (bookmark != null);
            menuBookmarkInternetLink.Enabled = (bookmark != null);
        }

        /// <summary>
        /// Appends a top-level menu and makes it the target for the item calls that follow.
        /// </summary>
        public ToolStripMenuItem AddMenu(string text)
        {
            menuWork = new ToolStripMenuItem(text);
            Items.Add(menuWork);
            return menuWork;
        }

        /// <summary>
        /// Icon and handler are optional; a null for either simply leaves the image unset or
        /// attaches no Click handler. Returns null without adding anything if no top-level menu has
        /// been added yet.
        /// </summary>
        public ToolStripMenuItem AddMenuItem(string text, Image icon, System.EventHandler eventHandler)
        {
            if (menuWork == null)
            {
                return null;
            }

            ToolStripMenuItem item = new ToolStripMenuItem(text);
            if (icon != null)
            {
                item.Image = icon;
            }
            if (eventHandler != null)
            {
                item.Click += eventHandler;
            }
            menuWork.DropDownItems.Add(item);
            item.BackColor = color;

            return item;
        }

        /// <summary>
        /// Same target rule as AddMenuItem: the separator goes under menuWork, or nothing happens
        /// and null is returned.
        /// </summary>
        ToolStripItem AddMenuItemSeperator()
        {
            if (menuWork != null)
            {
                ToolStripSeparator itpuSep = new ToolStripSeparator();
                itpuSep.BackColor = color;
                menuWork.DropDownItems.Add(itpuSep);
                return itpuSep;
            }
            return null;
        }	

		#endregion
		//------------------------------------------------------------------------------
		#region Bookmark
		//------------------------------------------------------------------------------

        void InitBookmark()
        {
            // Existing bookmarks are first passed through the same handler used for later
            // additions, and only then are the list events subscribed. Any exception is logged and
            // construction continues, possibly without bookmark entries.
            try
            {

                foreach (nntp.bookmark.Bookmark bookmark in nntp.bookmark.BookmarkList.Instance.GetList())
                {
                    nntp_BookmarkAdded(bookmark);
                }
                nntp.bookmark.BookmarkList.Instance.BookmarkAdded += nntp_BookmarkAdded;
                nntp.bookmark.BookmarkList.Instance.BookmarkRemoved += nntp_BookmarkRemoved;
                nntp.bookmark.BookmarkList.Instance.BookmarkUpdated += nntp_BookmarkUpdated;
            }
            catch (System.Exception err)
            {
                nntp.AppLog.Log(err);
            }
        }

        void nntp_BookmarkAdded(nntp.bookmark.Bookmark bookmark)
        {
            // The work runs on the main thread and the caller waits for it to finish. The count is
            // taken before adding: with no entries yet the count is 0, so the separator is shown
            // and then the first entry follows it.
            ThreadUtilWindows.RunInMainThreadWait(
                delegate
                {
                    if(ListBookmark().Count==0)
                    {
                        this.menuBookmarkSeperator.Visible = true;
                    }
                    nntp.bookmark.BookmarkMenuItem itemBookmark = new nntp.bookmark.BookmarkMenuItem(bookmark);
                    itemBookmark.BackColor = color;
                    menuBookmark.DropDownItems.Add(itemBookmark);
                }
                );
        }

        void nntp_BookmarkRemoved(nntp.bookmark.Bookmark bookmark)
        {
            ThreadUtilWindows.RunInMainThreadWait(
                delegate
                {
                    // ListBookmark returns a new list, so removing from DropDownItems inside this
                    // loop does not alter the sequence being iterated. Matching is by reference,
                    // and only the first matching entry is removed.
                    foreach (nntp.bookmark.BookmarkMenuItem itemBookmark in ListBookmark())
                    {
                        if (itemBookmark.Bookmark == bookmark)
                        {
                            this.menuBookmark.DropDownItems.Remove(itemBookmark);
                            // The count is taken again after the removal: removing the last of one
                            // entry gives 0 and hides the separator.
                            if (ListBookmark().Count == 0)
                            {
                                this.menuBookmarkSeperator.Visible = false;
                            }
                            break;
                        }
                    }                  
                }
                );
        }

        void nntp_BookmarkUpdated(nntp.bookmark.Bookmark bookmark)
        {
            ThreadUtilWindows.RunInMainThreadWait(
                delegate
                {
                    foreach (nntp.bookmark.BookmarkMenuItem itemBookmark in ListBookmark())
                    {
                        if (itemBookmark.Bookmark == bookmark)
                        {
                            // Only the visible text is refreshed; the entry keeps its place and
                            // its Bookmark reference.
                            itemBookmark.Text = bookmark.Name;
                            break;
                        }
                    }
                }
                );
        }

		/// <summary>
		/// Collects only BookmarkMenuItem entries from the Bookmark drop-down, leaving out the
		/// fixed commands and the separator, so Count is exactly the number of bookmark entries.
		/// </summary>
		System.Collections.Generic.List<nntp.bookmark.BookmarkMenuItem> ListBookmark()
		{			
			System.Collections.Generic.List<nntp.bookmark.BookmarkMenuItem> list= new System.Collections.Generic.List<nntp.bookmark.BookmarkMenuItem>();
			foreach (ToolStripItem item in this.menuBookmark.DropDownItems)
			{
				if (item is nntp.bookmark.BookmarkMenuItem)
				{
					list.Add((nntp.bookmark.BookmarkMenuItem)item);
				}
			}	
			return list;
		}

		#endregion
		//------------------------------------------------------------------------------
		#region Event and Object
		//------------------------------------------------------------------------------

		System.ComponentModel.IContainer components = null;

		/// <summary>
		/// The components container is disposed only on an explicit dispose and only if it is set;
		/// the base class then releases the strip itself.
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
		/// Suspends and immediately resumes layout with nothing added in between; all menu content
		/// comes from InitMenu.
		/// </summary>
		void InitializeComponent()
		{
			SuspendLayout();
			ResumeLayout(false);
		}

        //------------------------------------------------------------------------------
        #region Event-Handler
        //------------------------------------------------------------------------------      

		//----------------------------------------
		void MenuAddNZBFile_Click(object sender, System.EventArgs e)
		{			
			nntp.AppCommandsWindows.Instance.OpenNZB();
		}

		//----------------------------------------
		void MenuAddInternetLink_Click(object sender, System.EventArgs e)
		{			
			nntp.AppCommandsWindows.Instance.OpenZalradorLink();
		}

        //----------------------------------------
        void MenuClose_Click(object sender, System.EventArgs e)
        {
            // When the main window is active, Ctrl+W closes its current tab rather than the window
            // itself. Any other active form is closed, and with no active form nothing happens.
            Form frmactive=Form.ActiveForm;
            if (frmactive == ZalraDor.Instance)
            {
                ZalraDor.Instance.CloseCurrentTab();
            }
            else if (frmactive != null)
            {
                // Its an other window. Close it by standard windows-Method
                Form.ActiveForm.Close();
            }
        }	

		//----------------------------------------
		void MenuOptions_Click(object sender, System.EventArgs e)
		{
			nntp.config.ConfigForm.DoShow(nntp.config.ConfigTarget.config_form_auto);
		}

		//----------------------------------------
		void MenuDownloadCenter_Click(object sender, System.EventArgs e)
		{
			nntp.AppCommandsWindows.Instance.ManageGroupCategories(null);
		}

		//----------------------------------------
		void MenuOpenSystemTrayWindow_Click(object sender, System.EventArgs e)
		{
			nntp.AppCommandsWindows.Instance.OpenWatchResults(null, false, false);
		}

		//----------------------------------------
		void MenuPauseTransferQueue_Click(object sender, System.EventArgs e)
		{
			nntp.AppEvents.TogglePauseDownloads();
		}

		//----------------------------------------
		void MenuAutoUploadDownload_Click(object sender, System.EventArgs e)
		{
			nntp.AppCommandsWindows.Instance.OpenAutoDownloadTab();
		}

		//----------------------------------------
		void MenuStartPage_Click(object sender, System.EventArgs e)
		{
			// Each click flips the Enabled state of the ShutdownFinished instance.
			nntp.ShutdownFinished.Instance.SetEnabled(!nntp.ShutdownFinished.Instance.Enabled);
		}

		//----------------------------------------
		void MenuScheduler_Click(object sender, System.EventArgs e)
		{
			nntp.AppCommandsWindows.Instance.OpenScheduler();
		}		

		//----------------------------------------
		void MenuBookmarkAdd_Click(object sender, System.EventArgs e)
		{
			nntp.AppCommandsWindows.Instance.AddBookmark(this, ZalraDor.Instance.GetCurrentBookmark());
		}		

		//----------------------------------------
		void MenuBookmarkManage_Click(object sender,System.EventArgs e)
		{
			nntp.AppCommandsWindows.Instance.OpenBookmarkManager();
		}		

		//----------------------------------------
        void MenuBookmarkCopyInternetLink_Click(object sender, System.EventArgs e)
		{
			nntp.bookmark.Bookmark bookmark=ZalraDor.Instance.GetCurrentBookmark();
			// When there is no current bookmark, an empty string is put on the clipboard.
			WinUtil.SetClipboard(bookmark==null?"":bookmark.Link);
		}
		//----------------------------------------
		void MenuHelpManual_Click(object sender, System.EventArgs e)
		{
			nntp.AppCommandsWindows.Instance.OpenManual();
		}

		//----------------------------------------
		void MenuHelpFaq_Click(object sender, System.EventArgs e)
		{
			nntp.AppCommandsWindows.Instance.ShowFAQ();
		}

		//----------------------------------------
		void MenuUpdate_Click(object sender, System.EventArgs e)
		{
			// The update check is started in ByUser mode.
			nntp.update.UpdateCheck.Instance.Run(nntp.update.UpdateCheckMode.ByUser);
		}	

		//----------------------------------------
		void MenuHomePage_Click(object sender, System.EventArgs e)
		{
			nntp.AppCommandsWindows.Instance.OpenHomepage();
		}

		//----------------------------------------
		void MenuShowActionLog_Click(object sender, System.EventArgs e)
		{
			nntp.AppCommandsWindows.Instance.OpenErrorDiagnosis();
		}		

		//----------------------------------------
		void MenuHomePageCommunity_Click(object sender, System.EventArgs e)
		{
			WinUtil.OpenURL(nntp.Settings.UrlSupport);
		}

		//----------------------------------------
		void MenuAbout_Click(object sender, System.EventArgs e)
		{
			nntp.AppCommandsWindows.Instance.ShowAbout();
		}		

		#endregion
		//------------------------------------------------------------------------------
		#region nntp-Event
		//------------------------------------------------------------------------------

        void InitEvents()
        {
            // Subscribes to static application events; their handlers only queue UI changes.
            nntp.AppEvents.PauseChanged += new nntp.PauseChangedHandler(AppEvents_PauseChanged);
            nntp.AppEvents.AccountChanged += new nntp.AccountChangedHandler(OnAccountChanged);
        }

		//----------------------------------------
		void AppEvents_PauseChanged(bool isPaused)
		{
			// The no-wait variant does not block the thread that raised the event. The item turns
			// blue while paused and black otherwise.
			ThreadUtilWindows.RunInMainThreadNoWait(this, 
				delegate {
					menuDownloadQueuePause.ForeColor=isPaused?Color.Blue:Color.Black;
				});
		}             

        //----------------------------------------
        void OnAccountChanged()
        {
            // Visibility is read again from AppConfig rather than taken from the event, which
            // carries no arguments.
            ThreadUtilWindows.RunInMainThreadNoWait(this, 
                delegate {
                        menuWindow.Visible=nntp.AppConfig.Instance.IsAccountConfigured;
                    });
        }
        #endregion
        //------------------------------------------------------------------------------
        #endregion
    }
}
