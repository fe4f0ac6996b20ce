using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NntpApp.nntp;
using NntpApp.util;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>
	/// Steps of the jobs on newsgroups, search and comments inside the running program: its
	/// settings pointed at the news server, the group list downloaded from the service.
	/// </summary>
	static class GroupsJob
	{
		public static T Find<T>(Control parent) where T : Control
		{
			foreach (Control c in parent.Controls) {
				T found = c as T ?? Find<T>(c);
				if (found != null) return found;
			}
			return null;
		}

		public static object Field(object o, string name)
		{
			return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		/// <summary>
		/// Waits up to 60 s (room for a busy machine) for done while the window handles its events.
		/// </summary>
		public static bool WaitFor(Func<bool> done)
		{
			DateTime end = DateTime.Now.AddSeconds(60);
			while (!done() && DateTime.Now < end) {
				Application.DoEvents();
				Thread.Sleep(20);
			}
			return done();
		}

		/// <summary>
		/// Runs the program signed in; once its window shows, points it at the news server and
		/// downloads the group list as the categories form does, then runs step.
		/// </summary>
		public static void Run(Action<ZalraDor.forms.ZalraDorForm> step)
		{
			Exception error = null;
			JobsWindow.Run("tester", new string[0], main => {
				try {
					AppConfig.Instance.Set(NewsServerList.KeyNntpServer, BackendServers.Host);
					AppConfig.Instance.SetNntpPort(BackendServers.NntpPort);
					NntpApp.nntp.chat.ChatUtil.SetNickname("tester");
					NewsServerList.Instance.ForceReload();
					new NntpApp.forms.DownloadGroups().ShowDialog();
					Assert.NotNull(NewsgroupList.AllGroups.Find(BackendServers.Group));
					step(main);
				} catch (Exception e) {
					error = e;
				}
			});
			if (error != null) throw new Exception("job step failed", error);
		}

		/// <summary>
		/// Opens the group's tab on its newest threads; returns the thread titled title.
		/// </summary>
		public static Garnefen OpenGroupThread(ZalraDor.forms.ZalraDorForm main, string title)
		{
			// the news server takes a moment before a posted article is listed
			Assert.True(WaitFor(() => {
				using (NntpApp.nntp.server.RpcClient rpc = new NntpApp.nntp.server.RpcClient(NntpApp.nntp.server.RpcClient.ServerType.Local))
					return rpc.GetGroupThreads(BackendServers.Group, "end", 0, 20, true).Threads.Exists(t => t.Title == title);
			}), "the service did not list the posted thread");
			// the tabs an earlier step opened in the same window are closed
			Control old;
			while ((old = (Control)Find<NntpApp.forms.NewsgroupTab>(main) ?? Find<ZalraDor.garnefen.GarnefenTab>(main)) != null) {
				AppCommandsWindows.Instance.CloseTab(old);
				Assert.True(WaitFor(() => old.IsDisposed || old.FindForm() != main), "an earlier tab did not close");
			}
			AppCommandsWindows.Instance.OpenNewsgroup(BackendServers.Group);
			NntpApp.forms.NewsgroupTab tab = null;
			Assert.True(WaitFor(() => (tab = Find<NntpApp.forms.NewsgroupTab>(main)) != null), "the group's tab did not open");
			NntpApp.forms.GroupContentSwitchPanel content = Find<NntpApp.forms.GroupContentSwitchPanel>(tab);
			// the group opens on the view last chosen or the one the service suggests (its images,
			// newest or best threads, files or articles), then the user picks the threads
			Assert.True(WaitFor(() => new[] { "initThumbs", "initThreads", "initThreads2", "initFiles", "initArticles" }.Any(f => (bool)Field(content, f))),
				"the group's tab showed no view");
			((TabControl)Field(content, "tabControl")).SelectedTab = (TabPage)Field(content, "tabThreads");
			NntpApp.controls.TableGarnefen threads = Find<NntpApp.controls.TableGarnefen>((Control)Field(content, "tabThreads"));
			Garnefen thread = null;
			Assert.True(WaitFor(() => (thread = threads.Items.Find(t => t.Title == title)) != null),
				"threads shown: " + threads.Items.Count);
			return thread;
		}
	}

	/// <summary>
	/// Job 4, newsgroups: the group list, a group's threads, a thread's files and the source of
	/// an article, as the program shows them.
	/// </summary>
	public class NewsgroupsTests
	{
		[Fact]
		public void GroupShowsPostedThreadItsFilesAndSource()
		{
			string title = "groups job " + Guid.NewGuid().ToString("N");
			string body = "body " + Guid.NewGuid().ToString("N");
			BackendServers.Post(title, body);
			GroupsJob.Run(main => {
				Garnefen thread = GroupsJob.OpenGroupThread(main, title);

				AppCommandsWindows.Instance.GarnefenList_OnDoubleClick(main, thread, "subject");
				ZalraDor.garnefen.GarnefenTab tab = null;
				Assert.True(GroupsJob.WaitFor(() => (tab = GroupsJob.Find<ZalraDor.garnefen.GarnefenTab>(main)) != null));
				NntpApp.controls.TableArticle files = GroupsJob.Find<NntpApp.controls.TableArticle>(GroupsJob.Find<NntpApp.garnefen.ThreadContentPanel>(tab));
				Assert.True(GroupsJob.WaitFor(() => files.Items.Count == 1), "files shown: " + files.Items.Count);

				ArticleCommands commands = new ArticleCommandsVirtual(files.Items, thread, BackendServers.Group);
				commands.ViewSource();
				NntpApp.forms.ViewSourceForm source = null;
				Assert.True(GroupsJob.WaitFor(() => (source = Application.OpenForms["ViewSourceForm"] as NntpApp.forms.ViewSourceForm) != null));
				Assert.Contains(body, GroupsJob.Find<TextBoxBase>(source).Text);
				source.Close();
			});
		}

		/// <summary>
		/// With the group's tab open, a thread posted then comes in with "New headers", and one
		/// posted after it with "All headers"; the open thread lists show each.
		/// </summary>
		[Fact]
		public void ThreadsPostedWhileTheGroupIsOpenComeInWithNewAndAllHeaders()
		{
			string title = "headers job " + Guid.NewGuid().ToString("N");
			BackendServers.Post(title, "text");
			GroupsJob.Run(main => {
				GroupsJob.OpenGroupThread(main, title);
				NntpApp.forms.GroupContentSwitchPanel content = GroupsJob.Find<NntpApp.forms.GroupContentSwitchPanel>(GroupsJob.Find<NntpApp.forms.NewsgroupTab>(main));
				NntpApp.forms.ThreadListPanel articles = GroupsJob.Find<NntpApp.forms.ThreadListPanel>(content);
				((TabControl)GroupsJob.Field(content, "tabControl")).SelectedTab = (TabPage)GroupsJob.Field(content, "tabArticles");
				Assert.True(GroupsJob.WaitFor(() => (string)GroupsJob.Field(articles, "groupName") == BackendServers.Group));
				((CheckBox)GroupsJob.Field(articles, "chkOnlyFiles")).Checked = false;
				NntpApp.controls.Table<Garnefen> table = (NntpApp.controls.Table<Garnefen>)GroupsJob.Field(articles, "table");
				foreach (string button in new[] { "bMoreHeaders", "bAllHeaders" }) {
					Assert.True(GroupsJob.WaitFor(() => SpoolMaintenance.GetCurrentUpdateTask(BackendServers.Group) == HeaderUpdateCommand.IDLE));
					string posted = button + " " + Guid.NewGuid().ToString("N");
					BackendServers.Post(posted, "text");
					Assert.True(GroupsJob.WaitFor(() => {
						using (NntpApp.nntp.server.RpcClient rpc = new NntpApp.nntp.server.RpcClient(NntpApp.nntp.server.RpcClient.ServerType.Local))
							return rpc.GetGroupThreads(BackendServers.Group, "end", 0, 20, true).Threads.Exists(t => t.Title == posted);
					}));
					NntpApp.controls.XToolbarItem item = (NntpApp.controls.XToolbarItem)GroupsJob.Field(articles, button);
					item.Click(item, EventArgs.Empty);
					Assert.True(GroupsJob.WaitFor(() => table.Items.Exists(t => t.Title == posted)), button + ": not in the thread list");
				}
			});
		}

		/// <summary>
		/// In the Newsgroups tab, the user goes from the test group on its Articles tab (its last)
		/// to a group with only the Articles tab (an empty group), then to the test group as a group
		/// list counts it that was downloaded before its posts (only the Articles tab, the user's
		/// last view Latest): the tab control throws nowhere, and the Articles tab lists the
		/// group's threads.
		/// </summary>
		[Fact]
		public void GroupListGoesFromAGroupsLastTabToGroupsWithOnlyArticles()
		{
			string title = "tabs job " + Guid.NewGuid().ToString("N");
			BackendServers.Post(title, "text");
			int lastTab = 0, tabsOfEmptyGroup = 0, tabsOfUncounted = 0, listed = 0;
			List<string> errors = new List<string>();
			GroupsJob.Run(main => {
				GroupsJob.OpenGroupThread(main, title);
				((ZalraDor.nntp.AppCommandsWindowsZalraDor)AppCommandsWindows.Instance).OpenGroupListTab();
				NntpApp.forms.GroupListPanel list = GroupsJob.Find<NntpApp.forms.GroupListPanel>(main);
				NntpApp.forms.GroupContentSwitchPanel content = GroupsJob.Find<NntpApp.forms.GroupContentSwitchPanel>(list);
				TabControl tabs = (TabControl)GroupsJob.Field(content, "tabControl");
				NntpApp.forms.ThreadListPanel articles = GroupsJob.Find<NntpApp.forms.ThreadListPanel>(content);
				MethodInfo show = list.GetType().GetMethod("showGroupInfo", BindingFlags.NonPublic | BindingFlags.Instance);
				Newsgroup group = NewsgroupList.AllGroups.Find(BackendServers.Group);
				int threads = group.NumGarneFens, files = group.NumFiles;
				bool thumbs = group.Thumbnails;
				try {
					JobsWindow.Open(() => {
						show.Invoke(list, new object[] { group });
						Assert.True(GroupsJob.WaitFor(() => tabs.SelectedTab != null && (bool)GroupsJob.Field(content, "init" + tabs.SelectedTab.Name.Substring(3))));
						tabs.SelectedTab = (TabPage)GroupsJob.Field(content, "tabArticles");
						lastTab = tabs.SelectedIndex;
						show.Invoke(list, new object[] { new Newsgroup("local.test") });
						Assert.True(GroupsJob.WaitFor(() => (string)GroupsJob.Field(articles, "groupName") == "local.test"));
						tabs.Refresh();
						tabsOfEmptyGroup = tabs.TabCount;
						group.NumGarneFens = group.NumFiles = 0;
						group.Thumbnails = false;
						AppConfig.Instance.Set(group.Name + ":view", NntpApp.forms.GroupContentSwitchPanel.ViewGarnefensNewest);
						show.Invoke(list, new object[] { group });
						if (GroupsJob.WaitFor(() => (string)GroupsJob.Field(articles, "groupName") == group.Name)) {
							// its threads are small text and files: the user unticks "only files"
							((CheckBox)GroupsJob.Field(articles, "chkOnlyFiles")).Checked = false;
							GroupsJob.WaitFor(() => ((NntpApp.controls.Table<Garnefen>)GroupsJob.Field(articles, "table")).Items.Count > 0);
						}
						tabs.Refresh();
						tabsOfUncounted = tabs.TabCount;
						listed = ((NntpApp.controls.Table<Garnefen>)GroupsJob.Field(articles, "table")).Items.Count;
					});
				} catch (AggregateException e) {
					errors.AddRange(e.InnerExceptions.Select(x => x.Message));
				} finally {
					group.NumGarneFens = threads;
					group.NumFiles = files;
					group.Thumbnails = thumbs;
				}
			});
			Assert.Empty(errors);
			Assert.True(lastTab >= 3, "Articles is tab " + lastTab);
			Assert.Equal(1, tabsOfEmptyGroup);
			Assert.Equal(1, tabsOfUncounted);
			Assert.True(listed > 0);
		}

		/// <summary>
		/// At the main window's default size the Newsgroups tab gives the group list room for rows,
		/// and a group's Articles tab shows its toolbar and, beside it, the filter check boxes, so
		/// the user can untick "only files" to list a text thread of a binaries group.
		/// </summary>
		[Fact]
		public void DefaultWindowShowsTheGroupListAndTheArticleFilters()
		{
			string title = "layout job " + Guid.NewGuid().ToString("N");
			BackendServers.Post(title, "text");
			Size client = Size.Empty;
			int listHeight = 0, rowsHeight = 0, toolbarWidth = 0, itemsRight = 0, filterLeft = 0, listed = 0;
			bool filterShown = false;
			GroupsJob.Run(main => {
				client = main.ClientSize;
				NntpApp.forms.GroupListPanel groups = GroupsJob.Find<NntpApp.forms.GroupListPanel>(main);
				NntpApp.controls.Table<Newsgroup> list = (NntpApp.controls.Table<Newsgroup>)GroupsJob.Field(groups, "tableList");
				listHeight = list.Height;
				rowsHeight = list.HeaderHeight + 2 * list.ItemHeight;

				GroupsJob.OpenGroupThread(main, title);
				NntpApp.forms.GroupContentSwitchPanel content = GroupsJob.Find<NntpApp.forms.GroupContentSwitchPanel>(GroupsJob.Find<NntpApp.forms.NewsgroupTab>(main));
				((TabControl)GroupsJob.Field(content, "tabControl")).SelectedTab = (TabPage)GroupsJob.Field(content, "tabArticles");
				NntpApp.forms.ThreadListPanel articles = GroupsJob.Find<NntpApp.forms.ThreadListPanel>(content);
				Assert.True(GroupsJob.WaitFor(() => (string)GroupsJob.Field(articles, "groupName") == BackendServers.Group));
				Control toolbar = (Control)GroupsJob.Field(articles, "toolbar");
				CheckBox onlyFiles = (CheckBox)GroupsJob.Field(articles, "chkOnlyFiles");
				toolbarWidth = toolbar.Width;
				itemsRight = toolbar.Controls.Cast<Control>().Max(c => c.Right);
				filterLeft = onlyFiles.Left;
				filterShown = onlyFiles.Visible;
				if (filterShown) {
					// the group's threads are small text and files: unticked, they are listed
					onlyFiles.Checked = false;
					NntpApp.controls.Table<Garnefen> threads = (NntpApp.controls.Table<Garnefen>)GroupsJob.Field(articles, "table");
					GroupsJob.WaitFor(() => threads.Items.Count > 0);
					listed = threads.Items.Count;
				}
			});
			Assert.Equal(new Size(1016, 773), client);
			Assert.True(listHeight >= rowsHeight, "group list " + listHeight + " high");
			Assert.True(toolbarWidth >= itemsRight, "toolbar " + toolbarWidth + " wide, its items to " + itemsRight);
			Assert.True(filterShown && filterLeft > toolbarWidth, "only files at " + filterLeft + ", shown " + filterShown);
			Assert.True(listed > 0);
		}

		/// <summary>
		/// A group clicked on the Newsgroups page opens its view over the page's width and height,
		/// as its anchors say, though the page was sized while the view was hidden.
		/// </summary>
		[Fact]
		public void GroupClickedOnTheNewsgroupsPageFillsThePage()
		{
			Rectangle page = Rectangle.Empty, view = Rectangle.Empty;
			bool onlyFilesShown = false;
			GroupsJob.Run(main => {
				((ZalraDor.nntp.AppCommandsWindowsZalraDor)AppCommandsWindows.Instance).OpenGroupListTab();
				NntpApp.forms.GroupListPanel list = GroupsJob.Find<NntpApp.forms.GroupListPanel>(main);
				NntpApp.forms.GroupContentSwitchPanel content = GroupsJob.Find<NntpApp.forms.GroupContentSwitchPanel>(list);
				list.GetType().GetMethod("onClickItem", BindingFlags.NonPublic | BindingFlags.Instance)
					.Invoke(list, new object[] { NewsgroupList.AllGroups.Find(BackendServers.Group), 0, "" });
				Assert.True(GroupsJob.WaitFor(() => new[] { "initThumbs", "initThreads", "initThreads2", "initFiles", "initArticles" }.Any(f => (bool)GroupsJob.Field(content, f))));
				page = list.ClientRectangle;
				view = content.Bounds;
				// its Articles tab in a wider window has room for "only files" beside the toolbar
				((TabControl)GroupsJob.Field(content, "tabControl")).SelectedTab = (TabPage)GroupsJob.Field(content, "tabArticles");
				CheckBox onlyFiles = (CheckBox)GroupsJob.Field(GroupsJob.Find<NntpApp.forms.ThreadListPanel>(content), "chkOnlyFiles");
				Application.DoEvents();
				Size size = main.Size;
				main.Width = 1270;
				onlyFilesShown = GroupsJob.WaitFor(() => onlyFiles.Visible);
				main.Size = size;
			});
			// the designer's margins: 3 px on the right, 10 px at the bottom
			Assert.Equal(new Point(page.Right - 3, page.Bottom - 10), new Point(view.Right, view.Bottom));
			Assert.True(onlyFilesShown, "only files hidden");
		}

		/// <summary>
		/// In the category dialog, a click on a group's "select" column assigns it to the category
		/// and a second click takes it out again; the column draws a box, ticked for an assigned
		/// group.
		/// </summary>
		[Fact]
		public void CategoryDialogSelectColumnTogglesTheGroupAndDrawsItsBox()
		{
			NewsgroupList.Category category = new NewsgroupList.Category("select column " + Guid.NewGuid().ToString("N").Substring(0, 6));
			List<string> afterClick = null, afterSecond = null;
			Bitmap ticked = null, unticked = null;
			GroupsJob.Run(main => {
				NewsgroupList.Subscribed.AddCategory(category);
				NntpApp.forms.GroupCategoriesForm form = new NntpApp.forms.GroupCategoriesForm(category);
				try {
					form.Show();
					NntpApp.controls.Table<Newsgroup> table = (NntpApp.controls.Table<Newsgroup>)GroupsJob.Field(form, "tableSelect");
					Assert.True(GroupsJob.WaitFor(() => table.Items.Exists(g => g.Name == BackendServers.Group)));
					int row = table.Items.FindIndex(g => g.Name == BackendServers.Group);
					table.ScrollTo(row);
					Application.DoEvents();
					// a click as the window system hands it to the table: move, button down and up
					FieldInfo panelField = typeof(NntpApp.controls.Table<Newsgroup>).GetField("panel", BindingFlags.NonPublic | BindingFlags.Instance);
					FieldInfo listField = typeof(NntpApp.controls.Table<Newsgroup>).GetField("ListArea", BindingFlags.NonPublic | BindingFlags.Instance);
					Control panel = (Control)panelField.GetValue(table);
					int y = ((Rectangle)listField.GetValue(table)).Top + (row - table.FirstVisibleItemIndex) * table.ItemHeight + table.ItemHeight / 2;
					MethodInfo wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance);
					Action click = () => {
						foreach (int msg in new[] { 0x0200, 0x0201, 0x0202 })
							wndProc.Invoke(panel, new object[] { Message.Create(panel.Handle, msg, (IntPtr)(msg == 0x0201 ? 1 : 0), (IntPtr)((y << 16) | 10)) });
						Application.DoEvents();
					};
					MethodInfo box = form.GetType().GetMethod("colSelected", BindingFlags.NonPublic | BindingFlags.Instance);
					click();
					afterClick = new List<string>((IEnumerable<string>)GroupsJob.Field(form, "selected"));
					ticked = new Bitmap((Image)box.Invoke(form, new object[] { table.Items[row] }));
					click();
					afterSecond = new List<string>((IEnumerable<string>)GroupsJob.Field(form, "selected"));
					unticked = new Bitmap((Image)box.Invoke(form, new object[] { table.Items[row] }));
				} finally {
					form.Close();
					NewsgroupList.Subscribed.RemoveCategory(category);
				}
			});
			Assert.Contains(BackendServers.Group, afterClick);
			Assert.DoesNotContain(BackendServers.Group, afterSecond);
			Func<Bitmap, int> visible = b => {
				int n = 0;
				for (int x = 0; x < b.Width; x++)
					for (int yy = 0; yy < b.Height; yy++)
						if (b.GetPixel(x, yy).A > 0) n++;
				return n;
			};
			Assert.True(visible(unticked) > 0, "no box drawn");
			Assert.True(visible(ticked) > 0, "no ticked box drawn");
			Assert.NotEqual(Enumerable.Range(0, ticked.Width * ticked.Height).Select(p => ticked.GetPixel(p % ticked.Width, p / ticked.Width)),
				Enumerable.Range(0, unticked.Width * unticked.Height).Select(p => unticked.GetPixel(p % unticked.Width, p / unticked.Width)));
		}

		/// <summary>
		/// A category deleted in the category dialog is gone from the list once OK is pressed.
		/// </summary>
		[Fact]
		public void CategoryDeletedInTheDialogIsGoneAfterOk()
		{
			NewsgroupList.Category category = new NewsgroupList.Category("deleted " + Guid.NewGuid().ToString("N").Substring(0, 6));
			bool kept = true;
			GroupsJob.Run(main => {
				NewsgroupList.Subscribed.AddCategory(category);
				NntpApp.forms.GroupCategoriesForm form = new NntpApp.forms.GroupCategoriesForm(category);
				try {
					form.Show();
					form.DeleteCategory(category);
					form.GetType().GetMethod("buttonOK_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
					kept = NewsgroupList.Subscribed.CategoriesFiltered.Contains(category);
				} finally {
					if (!form.IsDisposed) form.Close();
					NewsgroupList.Subscribed.RemoveCategory(category);
				}
			});
			Assert.False(kept);
		}

		/// <summary>
		/// Commands that showed their raw key are named in words: the article menu's Download, the
		/// category dialog's menu, the playlist info's links, the unpack destination dialog and the
		/// message of Find files.
		/// </summary>
		[Fact]
		public void CommandsOfTheScreensAreNamedInWords()
		{
			Dictionary<string, string> texts = new Dictionary<string, string>();
			JobsWindow.Run(new string[0], main => {
				ZalraDor.forms.ArticleContextMenu menu = new ZalraDor.forms.ArticleContextMenu(new ArticleCommandsVirtual(new List<Article>()));
				menu.GetType().GetMethod("ctxMenu_Opening", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(menu, new object[] { null, new System.ComponentModel.CancelEventArgs() });
				texts["mnOpenNotebook"] = ((ToolStripItem)GroupsJob.Field(menu, "mnDownload")).Text;
				using (NntpApp.forms.GroupCategoriesForm form = new NntpApp.forms.GroupCategoriesForm(null))
					foreach (string name in new[] { "miSelectAllNewsgroups", "miOpenNewsgroup" })
						texts[name] = ((ToolStripItem)GroupsJob.Field(form, name)).Text;
				using (ZalraDor.audio.InfoPlaylistForm form = new ZalraDor.audio.InfoPlaylistForm())
					foreach (string name in new[] { "linkWinAmp", "linkVLC" })
						texts[name] = ((Control)GroupsJob.Field(form, name)).Text;
				using (NntpApp.nntp.rar.UnRarExtractForm form = new NntpApp.nntp.rar.UnRarExtractForm("files.rar", 1))
					foreach (string name in new[] { "destLabel", "browseButton", "deleteRarCheckBox", "ok" })
						texts[name] = ((Control)GroupsJob.Field(form, name)).Text;
				// the message that Find files shows when it finds nothing
				texts["no_additional_info"] = Resources.Instance.GetString("no_additional_info");
			});
			Assert.Equal("&Download", texts["mnOpenNotebook"]);
			Assert.Equal("Download the VLC media player", texts["linkVLC"]);
			foreach (KeyValuePair<string, string> text in texts)
				Assert.True(text.Value.Length > 0 && !text.Value.Contains(text.Key), text.Key + " shows " + text.Value);
		}
	}
}
