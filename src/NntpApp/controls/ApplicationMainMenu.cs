/*
 * Builds the application's main menu bar from localized item names and keeps a bookmark submenu in
 * step with the shared bookmark list. Init runs only outside the designer. It calls the virtual
 * InitMenu, where a subclass fills the bar. It then appends a Debug menu when developer features
 * are on, loads bookmarks and calls InitEvents. The AddMenu, AddMenuItem and AddSeperator helpers
 * share curMenu: AddMenu makes a new top-level menu current, and later items and separators go
 * into it. Bookmark list events add, remove and rename BookmarkMenuItem entries, and each
 * activation of the menu bar re-evaluates which bookmark items are enabled or visible.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.bookmark;
using NntpApp.forms;
using NntpApp.nntp;
using NntpApp.nntp.bookmark;
using NntpApp.nntp.server;
using NntpApp.nntp.update;
using NntpApp.tracking;
using NntpApp.update;
using NntpApp.util;

namespace NntpApp.controls
{
	public class ApplicationMainMenu : MenuStrip
	{
		/// <summary>
		/// Localized text lookup for the "Main Window" section; item names double as keys, so
		/// AddMenu(name) and AddMenuItem(name, ...) display resources[name].
		/// </summary>
		public static XResource resources = new XResource("Main Window");

		public string appName;

		public ToolStripMenuItem miAbout;

		protected ToolStripMenuItem miBookmark;

		protected ToolStripMenuItem miAddBookmark;

		protected ToolStripMenuItem miCopyBookmark;

		public ToolStripMenuItem miConfigure;

		public ToolStripMenuItem miCopy;

		public ToolStripMenuItem miCut;

		public ToolStripMenuItem miDelete;

		public ToolStripMenuItem menuDebug;

		public ToolStripMenuItem miPause;

		public ToolStripMenuItem miPaste;

		public ToolStripMenuItem miQuit;

		public ToolStripMenuItem miRedo;

		public ToolStripMenuItem miUndo;

		protected ToolStripItem miSeparatorBookmark;

		/// <summary>
		/// Menu that AddMenuItem and AddSeperator add to; AddMenu sets it, and CreateDebugMenu
		/// swaps it temporarily. While it is null, both helpers add nothing and return null.
		/// </summary>
		private ToolStripMenuItem curMenu;

		/// <summary>
		/// Applied to every item and separator this class creates, including bookmark entries.
		/// </summary>
		protected Color MenuBackgroundColor;

		public ApplicationMainMenu()
		{
			MenuBackgroundColor = WinUtil.ColorControlLight;
		}

		public void Init()
		{
			// None of the setup runs in the Windows Forms designer.
			if (!base.DesignMode)
			{
				appName = Partner.Instance.GetAppName();
				base.Name = "menuBar";
				TrackingManager.Instance.SetLocalizedTrackingResourceForControl(this, resources);
				// Order matters: the debug menu is added after InitMenu, so it sits after
				// InitMenu's menus. When bookmarks exist, InitBookmarks needs miBookmark and
				// miSeparatorBookmark, which AddBookmarkMenu creates, to exist already.
				InitMenu();
				if (Settings.DeveloperFeaturesEnabled)
				{
					// AddMenu makes the new Debug menu current, so CreateDebugMenu's items land in
					// it.
					menuDebug = AddMenu("Debug");
					CreateDebugMenu();
				}
				InitBookmarks();
				InitEvents();
			}
		}

		public virtual void InitMenu()
		{
		}

		public virtual void InitEvents()
		{
		}

		public virtual void CreateDebugMenu()
		{
			PlatformSpecificNntpApp.Instance.AddToDebugMenu(this);
			AddMenuItem(string.Empty, "Manually install update…", null, delegate
			{
				OpenFileDialog openFileDialog = new OpenFileDialog();
				openFileDialog.Title = "Select a .dmg to install";
				openFileDialog.ShowDialog();
				PlatformSpecific.Instance.InstallSetup(openFileDialog.FileName);
				openFileDialog.Dispose();
			});
			AddMenuItem(string.Empty, "Reset HasCreatedTrialAccount locally", null, delegate
			{
				Microsoft.Win32.Registry.ClassesRoot.DeleteSubKey(".nx" + 5);
			});
			// Collects Form types from loaded assemblies outside the GAC, keyed by type name, and
			// turns each into a handler that opens a new instance of that form.
			Dictionary<string, EventHandler> dictionary = new Dictionary<string, EventHandler>();
			AppDomain currentDomain = AppDomain.CurrentDomain;
			System.Reflection.Assembly[] assemblies = currentDomain.GetAssemblies();
			SortedDictionary<string, Type> sortedDictionary = new SortedDictionary<string, Type>();
			foreach (System.Reflection.Assembly assembly in assemblies)
			{
				if (assembly.GlobalAssemblyCache)
				{
					continue;
				}
				Type[] types = assembly.GetTypes();
				foreach (Type type in types)
				{
					// Only non-abstract Form subclasses with a public parameterless constructor are
					// collected, because Activator.CreateInstance below calls that constructor.
					if (type.IsSubclassOf(typeof(Form)) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
					{
						sortedDictionary.Add(type.Name, type);
					}
				}
			}
			foreach (KeyValuePair<string, Type> item in sortedDictionary)
			{
				// Copied into a local so each handler captures its own type.
				Type formType = item.Value;
				dictionary.Add(formType.Name, delegate
				{
					Form form = Activator.CreateInstance(formType) as Form;
					if (form != null)
					{
						form.Show();
					}
					else
					{
						MessageBox.Show("Dialog not found: " + formType.Name);
					}
				});
			}
			// curMenu is pointed at the Dialogs submenu so that AddMenuItem fills it. It is then
			// restored so the remaining debug items go back into the Debug menu itself.
			ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem("Dialogs");
			curMenu.DropDownItems.Add(toolStripMenuItem);
			ToolStripMenuItem toolStripMenuItem2 = curMenu;
			curMenu = toolStripMenuItem;
			foreach (string key in dictionary.Keys)
			{
				AddMenuItem(string.Empty, key, null, dictionary[key]);
			}
			curMenu = toolStripMenuItem2;
			AddMenuItem(string.Empty, "Show DownloadUpdateForm", null, delegate
			{
				new DownloadUpdateForm(new UpdateVersionInfo(), UpdateCheckMode.UserRequest).Show();
			});
			AddMenuItem(string.Empty, "Test Modal", null, delegate
			{
				DialogResult result = new ShutdownStartForm().ShowDialog();
				AppLog.Log("Modal dialog result is = " + result);
			});
			AddMenuItem(string.Empty, "Test Shutdown", null, delegate
			{
				NntpApp.util.ThreadUtil.StartThread("ShutdownPC", delegate
				{
					NntpApp.scheduler.ShutdownFinished.Instance.DoShutdown();
				});
			});
			AddMenuItem(string.Empty, "Show AccountDisabledForm", null, delegate
			{
				NntpApp.nntp.AppCommands.Instance.ShowAccountDisabledInfo();
			});
			AddMenuItem(string.Empty, "Show AccountNotFoundForm", null, delegate
			{
				NntpApp.nntp.AppCommands.Instance.ShowAccountNotExistsInfo();
			});
		}

		/// <summary>
		/// Adds a File menu with open, close-tab and exit entries; the separator before Exit is
		/// left out on Mac.
		/// </summary>
		public void AddFileMenu()
		{
			AddMenu("miFile");
			AddMenuItem("miOpenNZB", Images.Import, delegate
			{
				NntpApp.nntp.AppCommandsWindows.Instance.OpenNZB();
			});
			AddMenuItem("miOpenLink", resources["miOpenLink"], Images.DocumentInto, delegate
			{
				NntpApp.nntp.AppCommandsWindows.Instance.OpenLink();
			});
			AddSeperator();
			// Ctrl+W closes the current tab when the main window is active and otherwise closes
			// whichever form is active. It does nothing when no form is active.
			ToolStripMenuItem toolStripMenuItem = AddMenuItem("miCloseTab", null, delegate
			{
				Form form = Form.ActiveForm;
				if (form == WinUtil.MainWindow.GetControl())
				{
					NntpApp.nntp.AppCommandsWindows.Instance.CloseCurrentTab();
				}
				else if (form != null)
				{
					Form.ActiveForm.Close();
				}
			});
			toolStripMenuItem.ShortcutKeys = Keys.Control | Keys.W;
			if (!PlatformSpecific.Instance.IsMac)
			{
				AddSeperator();
			}
			miQuit = AddMenuItem("miExit", resources["miExit"], Images.Delete, delegate
			{
				NntpApp.util.WinUtil.MainWindow.Exit();
			});
		}

		/// <summary>
		/// Builds an Edit menu only on Mac. Its items get no click handlers, and all of them are
		/// disabled again each time the menu bar is activated.
		/// </summary>
		public void AddEditMenu()
		{
			if (PlatformSpecific.Instance.IsMac)
			{
				AddMenu("miEdit");
				miUndo = AddMenuItem("miUndo", null, null);
				miRedo = AddMenuItem("miRedo", null, null);
				AddSeperator();
				miCut = AddMenuItem("miCut", null, null);
				miCopy = AddMenuItem("miCopy", null, null);
				miPaste = AddMenuItem("miPaste", null, null);
				miDelete = AddMenuItem("miDelete", null, null);
				base.MenuActivate += delegate
				{
					miUndo.Enabled = false;
					miRedo.Enabled = false;
					miCut.Enabled = false;
					miCopy.Enabled = false;
					miPaste.Enabled = false;
					miDelete.Enabled = false;
				};
			}
		}

		public void AddDownloadMenu()
		{
			AddMenu("miDownload");
			miPause = AddMenuItem("miPauseDownloads", Images.Pause, delegate
			{
				NntpApp.nntp.AppEvents.TogglePauseDownloads();
			});
			AddMenuItem("miAutoDownload", Images.DownloadWizard, delegate
			{
				NntpApp.nntp.AppCommandsWindows.Instance.OpenAutoDownloadTab();
			});
			AddMenuItem("miShutdown", Images.Computer, delegate
			{
				// Toggles the shutdown-when-finished option by writing back the inverse of its
				// current Enabled value.
				NntpApp.scheduler.ShutdownFinished.Instance.SetEnabled(!NntpApp.scheduler.ShutdownFinished.Instance.Enabled);
			});
		}

		/// <summary>
		/// Creates the Bookmark menu with add, manage and copy-link items, followed by a separator
		/// that stays hidden until the first bookmark item is appended after it. MenuActivate then
		/// refreshes the state of these items.
		/// </summary>
		public void AddBookmarkMenu()
		{
			miBookmark = AddMenu("miBookmark");
			miAddBookmark = AddMenuItem("miBookmarkAdd", Images.BookmarkAdd, delegate
			{
				NntpApp.nntp.AppCommandsWindows.Instance.AddBookmark(this, NntpApp.nntp.AppCommandsWindows.Instance.GetCurrentBookmark());
			});
			AddMenuItem("miBookmarkManage", Images.Bookmark, delegate
			{
				NntpApp.nntp.AppCommandsWindows.Instance.OpenBookmarkManager();
			});
			miCopyBookmark = AddMenuItem("miCopyLinkBookmark", Images.Copy, delegate
			{
				Bookmark currentBookmark = NntpApp.nntp.AppCommandsWindows.Instance.GetCurrentBookmark();
				// With no current bookmark, the clipboard is set to an empty string.
				NntpApp.util.WinUtil.SetClipboard((currentBookmark == null) ? string.Empty : currentBookmark.Link);
			});
			miSeparatorBookmark = AddSeperator();
			miSeparatorBookmark.Visible = false;
			miSeparatorBookmark.BackColor = MenuBackgroundColor;
			base.MenuActivate += BookmarkMenu_MenuActivate;
		}

		public ToolStripMenuItem AddMenu(string name)
		{
			return AddMenu(name, resources[name]);
		}

		public ToolStripMenuItem AddMenu(string name, string text)
		{
			curMenu = new ToolStripMenuItem(text);
			curMenu.Name = name;
			base.Items.Add(curMenu);
			return curMenu;
		}

		public ToolStripMenuItem AddMenuItem(string name, Image icon, EventHandler eventHandler)
		{
			return AddMenuItem(name, resources[name], icon, eventHandler);
		}

		/// <summary>
		/// Returns null without creating anything when no menu has been added yet. Callers that set
		/// properties on the result must call AddMenu first, as AddFileMenu does before setting
		/// ShortcutKeys.
		/// </summary>
		public ToolStripMenuItem AddMenuItem(string name, string text, Image icon, EventHandler eventHandler)
		{
			if (curMenu == null)
			{
				return null;
			}
			ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem(text);
			toolStripMenuItem.Name = name;
			if (icon != null)
			{
				toolStripMenuItem.Image = icon;
			}
			if (eventHandler != null)
			{
				toolStripMenuItem.Click += eventHandler;
			}
			curMenu.DropDownItems.Add(toolStripMenuItem);
			toolStripMenuItem.BackColor = MenuBackgroundColor;
			return toolStripMenuItem;
		}

		public ToolStripMenuItem AddMenuItem(string name, string text)
		{
			return AddMenuItem(name, text, null, null);
		}

		public ToolStripItem AddSeperator()
		{
			if (curMenu != null)
			{
				ToolStripSeparator toolStripSeparator = new ToolStripSeparator();
				toolStripSeparator.BackColor = MenuBackgroundColor;
				curMenu.DropDownItems.Add(toolStripSeparator);
				return toolStripSeparator;
			}
			return null;
		}

		/// <summary>
		/// Adds menu items for bookmarks already in the list, then subscribes for later additions,
		/// removals and renames. Any exception is logged, and the menu is left as built so far.
		/// </summary>
		protected virtual void InitBookmarks()
		{
			try
			{
				foreach (Bookmark item in BookmarkList.Instance.GetList())
				{
					BookmarkAdded(item);
				}
				BookmarkList.Instance.BookmarkAdded += BookmarkAdded;
				BookmarkList.Instance.BookmarkRemoved += BookmarkRemoved;
				BookmarkList.Instance.BookmarkUpdated += BookmarkUpdated;
			}
			catch (System.Exception e)
			{
				AppLog.Log(e);
			}
		}

		private void BookmarkAdded(Bookmark bookmark)
		{
			// Shows the separator when this is the first bookmark item. For example, with none
			// present, Count is 0, the separator becomes visible and the new item is appended
			// below it.
			ThreadUtilWindows.RunInMainThreadWait(delegate
			{
				if (GetBookmarkMenuItems().Count == 0)
				{
					miSeparatorBookmark.Visible = true;
				}
				BookmarkMenuItem bookmarkMenuItem = new BookmarkMenuItem(bookmark);
				bookmarkMenuItem.BackColor = MenuBackgroundColor;
				miBookmark.DropDownItems.Add(bookmarkMenuItem);
			});
		}

		private void BookmarkRemoved(Bookmark bookmark)
		{
			ThreadUtilWindows.RunInMainThreadWait(delegate
			{
				// GetBookmarkMenuItems returns a separate list, so removing from DropDownItems
				// inside the loop does not disturb the iteration. Break stops after the first
				// matching item, and the separator is hidden once no bookmark items remain.
				foreach (BookmarkMenuItem bookmarkMenuItem in GetBookmarkMenuItems())
				{
					if (bookmarkMenuItem.Bookmark == bookmark)
					{
						miBookmark.DropDownItems.Remove(bookmarkMenuItem);
						if (GetBookmarkMenuItems().Count == 0)
						{
							miSeparatorBookmark.Visible = false;
						}
						break;
					}
				}
			});
		}

		private void BookmarkUpdated(Bookmark bookmark)
		{
			ThreadUtilWindows.RunInMainThreadWait(delegate
			{
				foreach (BookmarkMenuItem bookmarkMenuItem in GetBookmarkMenuItems())
				{
					if (bookmarkMenuItem.Bookmark == bookmark)
					{
						// Only the displayed text is refreshed, from bookmark.Name.
						bookmarkMenuItem.Text = bookmark.Name;
						break;
					}
				}
			});
		}

		/// <summary>
		/// Picks out only BookmarkMenuItem entries, so the fixed items and the separator in the
		/// Bookmark menu are ignored.
		/// </summary>
		private List<BookmarkMenuItem> GetBookmarkMenuItems()
		{
			List<BookmarkMenuItem> list = new List<BookmarkMenuItem>();
			foreach (ToolStripItem dropDownItem in miBookmark.DropDownItems)
			{
				if (dropDownItem is BookmarkMenuItem)
				{
					list.Add((BookmarkMenuItem)dropDownItem);
				}
			}
			return list;
		}

		/// <summary>
		/// Add and copy-link are enabled only when there is a current bookmark. Bookmark items
		/// whose target is a Directory are hidden while the erotic filter setting is on, and all
		/// other items keep their visibility.
		/// </summary>
		public void BookmarkMenu_MenuActivate(object sender, System.EventArgs e)
		{
			if (!base.DesignMode)
			{
				Bookmark currentBookmark = NntpApp.nntp.AppCommandsWindows.Instance.GetCurrentBookmark();
				miAddBookmark.Enabled = currentBookmark != null;
				miCopyBookmark.Enabled = currentBookmark != null;
				foreach (ToolStripItem dropDownItem in miBookmark.DropDownItems)
				{
					if (dropDownItem is BookmarkMenuItem && ((BookmarkMenuItem)dropDownItem).Bookmark.TargetType == BookmarkType.Directory)
					{
						dropDownItem.Visible = !AppConfig.Instance.GetFilterErotic();
					}
				}
			}
		}
	}
}
