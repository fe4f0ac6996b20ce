using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Reflection;
using NntpApp.config;
using NntpApp.nntp;
using NntpApp.nntp.config;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>Job 3: the config form opens on each of its pages and saves them, the settings load back; scheduler and watch settings open.</summary>
	public class SettingsJobTests
	{
		[Fact]
		public void ConfigFormOpensEveryPageAndItsSettingsLoadBack()
		{
			bool saved = false;
			string nntpServer = null;
			List<string> scheduler = null, watch = null, errors = null;
			JobsWindow.Run(new string[0], main => {
				AppConfig.Instance.SetLogin("", "");
				AppConfig.Instance.Set(NewsServerList.KeyNntpServer, BackendServers.Host);
				errors = JobsWindow.Open(() => {
					ConfigForm form = AppSpecific.Instance.CreateConfigForm();
					form.Show();
					MethodInfo switchTo = typeof(ConfigForm).GetMethod("SwitchTo", BindingFlags.NonPublic | BindingFlags.Instance);
					foreach (ConfigTarget target in Enum.GetValues(typeof(ConfigTarget)))
						switchTo.Invoke(form, new object[] { target });
					saved = form.Save();
				});
				AppConfig.Instance.Init();
				nntpServer = AppConfig.Instance.GetString(NewsServerList.KeyNntpServer, null);
				scheduler = JobsWindow.Open(() => NntpApp.nntp.AppCommandsWindows.Instance.OpenScheduler());
				BackendServers.SignIn("tester", "secret");
				watch = JobsWindow.Open(() => NntpApp.nntp.AppCommandsWindows.Instance.OpenWatchConfig());
			});
			Assert.True(saved, string.Join(",", errors));
			Assert.Equal(BackendServers.Host, nntpServer);
			Assert.Equal(new[] { "SchedulerForm" }, scheduler);
			Assert.Equal(new[] { "WatchCfgForm" }, watch);
		}

		/// <summary>
		/// Settings opens on the page its caller names, marked in its toolbar: the toolbar's Settings
		/// on the account page, the links to the account, download, nickname and speed limit
		/// settings on theirs, the Files and comment tabs' targets on the download and chat pages.
		/// A target with no page of its own opens a new dialog on the account page and leaves an
		/// open dialog's page as it is.
		/// </summary>
		[Fact]
		public void SettingsOpenOnThePageTheirCallerNames()
		{
			Dictionary<string, string> pages = new Dictionary<string, string>();
			JobsWindow.Run("tester", new string[0], main => {
				foreach (string view in new[] { "cfg", "cfg_account", "cfg_download", "cfg_nickname", "cfg_speedlimit", "History", "Comments", "Window", "cfg_download+Window" }) {
					foreach (string step in view.Split('+')) {
						if (step.StartsWith("cfg"))
							AppCommandsWindows.Instance.OpenLink(main, "zalrador://?v=" + step, false, null);
						else
							AppCommandsWindows.Instance.ShowConfigForm((ConfigTarget)Enum.Parse(typeof(ConfigTarget), step));
					}
					ConfigForm form = null;
					Assert.True(GroupsJob.WaitFor(() => (form = Application.OpenForms.OfType<ConfigForm>().FirstOrDefault()) != null), view + " opened no settings");
					ConfigTab page = (ConfigTab)Field(form, "currentTab");
					NntpApp.util.Map<ConfigTabID, NntpApp.controls.XToolbarItem> items = (NntpApp.util.Map<ConfigTabID, NntpApp.controls.XToolbarItem>)Field(form, "tabIDToToolbarItem");
					pages[view] = page == null ? "none" : page.GetType().Name + (((ImageLinkLabel)items[page.TabID].Control).Checked ? "" : " not marked");
					form.Close();
				}
			});
			Assert.Equal(new[] { "ConfigTabServer", "ConfigTabServer", "ConfigTabDownload", "ConfigTabChat", "ConfigTabDownload", "ConfigTabDownload", "ConfigTabChat", "ConfigTabServer", "ConfigTabDownload" },
				new[] { pages["cfg"], pages["cfg_account"], pages["cfg_download"], pages["cfg_nickname"], pages["cfg_speedlimit"], pages["History"], pages["Comments"], pages["Window"], pages["cfg_download+Window"] });
		}

		/// <summary>
		/// The adult filter switched off on the Application page (the account password given) and
		/// saved with OK gives the Search tab that is open its Pictures page.
		/// </summary>
		[Fact]
		public void FilterSavedWithOkReachesTheOpenSearchTab()
		{
			bool before = true, after = false;
			JobsWindow.Run("tester", new string[0], main => {
				AppConfig.Instance.SetFilterErotic(true);
				NntpApp.forms.SearchForm search = (NntpApp.forms.SearchForm)AppCommandsWindows.Instance.OpenSearchTab();
				TabControl tabs = (TabControl)Field(search, "tabs");
				TabPage pictures = (TabPage)Field(search, "tabImageSearch");
				before = tabs.TabPages.Contains(pictures);
				ConfigForm form = AppSpecific.Instance.CreateConfigForm();
				form.Show();
				NntpApp.controls.XToolbarItem item = ((NntpApp.util.Map<ConfigTabID, NntpApp.controls.XToolbarItem>)Field(form, "tabIDToToolbarItem"))[ConfigTabID.tabMisc];
				item.Click(item, EventArgs.Empty);
				OnForm<NntpApp.forms.FSKPasswordForm>(f => {
					f.Controls["textBoxPassword"].Text = "secret";
					((Button)f.Controls["buttonOK"]).PerformClick();
				});
				((CheckBox)Field(GroupsJob.Find<ZalraDor.config.ConfigTabApplication>(form), "chbFilterErotic")).Checked = false;
				((Button)Field(form, "buttonOK")).PerformClick();
				after = GroupsJob.WaitFor(() => tabs.TabPages.Contains(pictures));
			});
			Assert.False(before);
			Assert.True(after, "the open Search tab has no Pictures page");
		}

		/// <summary>A watch added in the watch settings is stored with the service and listed.</summary>
		[Fact]
		public void WatchAddedInTheWatchSettingsIsStored()
		{
			string word = "w" + Guid.NewGuid().ToString("N").Substring(0, 10);
			List<NntpApp.nntp.watch.Watch> stored = null, listed = null;
			JobsWindow.Run("tester", new string[0], main => {
				NntpApp.nntp.AppCommandsWindows.Instance.OpenWatchConfig();
				NntpApp.nntp.watch.WatchCfgForm form = NntpApp.nntp.watch.WatchCfgForm.Instance;
				OnForm<NntpApp.nntp.watch.WatchEditForm>(f => {
					((TextBox)Field(f, "ed_query")).Text = word;
					((Button)Field(f, "bOK")).PerformClick();
				});
				form.NewWatch(null);
				listed = new List<NntpApp.nntp.watch.Watch>(((NntpApp.controls.Table<NntpApp.nntp.watch.Watch>)Field(form, "table")).Items);
				form.Close();
				using (NntpApp.nntp.server.RpcClient rpc = new NntpApp.nntp.server.RpcClient())
					stored = rpc.WatchList();
				NntpApp.nntp.watch.Watch mine = stored.Find(w => w.QueryStr == word);
				if (mine != null)
					using (NntpApp.nntp.server.RpcClient rpc = new NntpApp.nntp.server.RpcClient())
						rpc.WatchDelete(mine.WatchID);
			});
			Assert.Contains(listed, w => w.QueryStr == word && w.WatchID > 0);
			Assert.Contains(stored, w => w.QueryStr == word);
		}

		/// <summary>A stored watch whose category is not in the list is saved with its category.</summary>
		[Fact]
		public void WatchWithAnUnlistedCategoryIsSaved()
		{
			bool saved = false;
			NntpApp.nntp.watch.Watch watch = new NntpApp.nntp.watch.Watch();
			watch.QueryStr = "w" + Guid.NewGuid().ToString("N").Substring(0, 10);
			watch.Category = "unlisted";
			watch.MaxResults = 10;
			JobsWindow.Run("tester", new string[0], main => {
				using (NntpApp.nntp.watch.WatchEditForm f = new NntpApp.nntp.watch.WatchEditForm(watch, new List<NntpApp.nntp.watch.Watch>()))
					saved = f.Save();
				using (NntpApp.nntp.server.RpcClient rpc = new NntpApp.nntp.server.RpcClient())
					rpc.WatchDelete(watch.WatchID);
			});
			Assert.True(saved);
			Assert.Equal("unlisted", watch.Category);
		}

		/// <summary>An action added in the scheduler and confirmed is saved, the scheduler switched on.</summary>
		[Fact]
		public void ActionAddedInTheSchedulerIsSaved()
		{
			List<NntpApp.nntp.scheduler.SchedulerAction> saved = null;
			bool enabled = false;
			JobsWindow.Run(new string[0], main => {
				NntpApp.nntp.AppCommandsWindows.Instance.OpenScheduler();
				NntpApp.nntp.scheduler.SchedulerForm form = Application.OpenForms.OfType<NntpApp.nntp.scheduler.SchedulerForm>().First();
				OnForm<NntpApp.nntp.scheduler.SchedulerEditForm>(f => {
					((TextBox)Field(f, "tim")).Text = "23:58";
					((ComboBox)Field(f, "act")).SelectedIndex = Array.IndexOf(NntpApp.nntp.scheduler.SchedulerAction.Actions, NntpApp.nntp.scheduler.SchedulerAction.ACTION_STANDBY);
					((Button)Field(f, "bOK")).PerformClick();
				});
				((Button)Field(form, "m_btnAdd")).PerformClick();
				((CheckBox)Field(form, "m_chkEnable")).Checked = true;
				((Button)Field(form, "m_btnOk")).PerformClick();
				saved = AppConfig.Instance.GetSchedulerActions();
				enabled = AppConfig.Instance.GetSchedulerEnabled();
				AppConfig.Instance.SetSchedulerEnabled(false);
				AppConfig.Instance.SetSchedulerActions(new List<NntpApp.nntp.scheduler.SchedulerAction>());
			});
			Assert.True(enabled);
			Assert.Contains(saved, a => a.Time == NntpApp.nntp.scheduler.SchedulerUtil.ParseTime("23:58")
				&& a.Action == NntpApp.nntp.scheduler.SchedulerAction.ACTION_STANDBY && a.Enabled);
		}

		/// <summary>
		/// Typing a time in the scheduler's editor adds the colon after the hour and keeps it; deleting
		/// back past the minutes takes it away again.
		/// </summary>
		[Fact]
		public void TimeTypedInTheSchedulerEditorGetsItsColon()
		{
			List<string> texts = new List<string>();
			JobsWindow.Run(new string[0], main => {
				NntpApp.nntp.AppCommandsWindows.Instance.OpenScheduler();
				NntpApp.nntp.scheduler.SchedulerForm form = Application.OpenForms.OfType<NntpApp.nntp.scheduler.SchedulerForm>().First();
				OnForm<NntpApp.nntp.scheduler.SchedulerEditForm>(f => {
					TextBox tim = (TextBox)Field(f, "tim");
					foreach (char typed in "1230") {
						tim.Text += typed;
						texts.Add(tim.Text);
					}
					tim.Text = "12:3";
					tim.Text = "12:";
					texts.Add(tim.Text);
					((Button)Field(f, "bCan")).PerformClick();
				});
				((Button)Field(form, "m_btnAdd")).PerformClick();
				form.Close();
			});
			Assert.Equal(new[] { "1", "12:", "12:3", "12:30", "12" }, texts);
		}

		/// <summary>
		/// A folder given to a newsgroup category in the download page's additional folders is
		/// where that category's groups download to.
		/// </summary>
		[Fact]
		public void FolderOfACategoryTakesItsGroupsDownloads()
		{
			string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "catfolder-" + Guid.NewGuid().ToString("N"));
			string used = null, other = null;
			JobsWindow.Run(new string[0], main => {
				AppConfig.Instance.SetLogin("", "");
				AppConfig.Instance.Set(NewsServerList.KeyNntpServer, BackendServers.Host);
				NewsgroupList.Category category = new NewsgroupList.Category("folders job");
				NewsgroupList.Subscribed.AddCategory(category);
				NewsgroupList.Subscribed.AddGroupToCategory(category, BackendServers.Group);
				try {
					ConfigForm form = AppSpecific.Instance.CreateConfigForm();
					form.Show();
					MethodInfo switchTo = typeof(ConfigForm).GetMethod("SwitchTo", BindingFlags.NonPublic | BindingFlags.Instance);
					foreach (ConfigTarget target in Enum.GetValues(typeof(ConfigTarget)))
						switchTo.Invoke(form, new object[] { target });
					ZalraDor.config.ConfigTabDownload tab = GroupsJob.Find<ZalraDor.config.ConfigTabDownload>(form);
					OnForm<NntpApp.nntp.config.AdditionalFolderConfigForm>(f => {
						f.GetType().GetMethod("tableTypeConfig_SelectionChanged", BindingFlags.NonPublic | BindingFlags.Instance)
							.Invoke(f, new object[] { new List<NewsgroupList.Category> { category } });
						((CheckBox)Field(f, "checkBoxFolder")).Checked = true;
						((TextBox)Field(f, "textBoxPath")).Text = folder;
						((Button)Field(f, "buttonOK")).PerformClick();
					});
					tab.GetType().GetMethod("linkLabel_additionalFolder_LinkClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tab, new object[] { null, null });
					Assert.True(form.Save());
					form.Close();
					used = AppConfig.Instance.GetDownloadFolder(BackendServers.Group);
					other = AppConfig.Instance.GetDownloadFolder("alt.other.group");
				} finally {
					NewsgroupList.Subscribed.RemoveCategory(category);
				}
			});
			Assert.Equal(folder, used);
			Assert.NotEqual(folder, other);
		}

		/// <summary>An ampersand in a toolbar item shows as one however often the toolbar (the settings' page marks) is built again.</summary>
		[Fact]
		public void ToolbarItemKeepsItsAmpersandWhenRebuilt()
		{
			string text = null;
			JobsWindow.Run(new string[0], main => {
				using (Form form = new Form()) {
					NntpApp.controls.XToolbar bar = new NntpApp.controls.XToolbar();
					NntpApp.controls.XToolbarItem item = bar.AddItem("b", null, "Up & Down", null, null);
					form.Controls.Add(bar);
					form.Show();
					for (int i = 0; i < 2; i++) {
						Control shown = item.Control;
						item.Checked = true;
						bar.Invalidate();
						Assert.True(GroupsJob.WaitFor(() => item.Control != shown));
					}
					text = item.Control.Text;
				}
			});
			Assert.Equal("Up && Down", text);
		}

		/// <summary>Acts on the next screen of type T that shows (a modal dialog) from within its message loop.</summary>
		private static void OnForm<T>(Action<T> act) where T : Form
		{
			Timer t = new Timer();
			t.Interval = 100;
			t.Tick += delegate {
				T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
				if (form == null) return;
				t.Stop();
				act(form);
			};
			t.Start();
		}

		private static object Field(object o, string name)
		{
			Type type = o.GetType();
			while (type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance) == null) type = type.BaseType;
			return type.GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}
	}
}
