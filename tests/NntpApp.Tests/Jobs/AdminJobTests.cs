using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>Job 14: an admin account gets the admin menu, and each of its items opens its screen.</summary>
	public class AdminJobTests
	{
		[Fact]
		public void AdminMenuItemsOpenTheirScreens()
		{
			List<string> opened = new List<string>();
			JobsWindow.Run("admin", new string[0], main => {
				if (!main.mainMenu.Items.OfType<ToolStripMenuItem>().Any(m => m.Name == "menu.admin")) {
					// the program started for another account: the menus are built again as at the start
					main.mainMenu.Items.Clear();
					main.mainMenu.InitMenu();
				}
				ToolStripMenuItem admin = main.mainMenu.Items.OfType<ToolStripMenuItem>().First(m => m.Name == "menu.admin");
				foreach (ToolStripMenuItem item in admin.DropDownItems.OfType<ToolStripMenuItem>().ToList())
					opened.AddRange(JobsWindow.Open(() => item.PerformClick()));
			});
			Assert.Equal(new[] { "ZalraDorLogForm", "ActionLogForm", "ProviderInfoForm", "ReleaseManageForm", "AdminAccountForm" }, opened.Take(5));
		}

		[Fact]
		public void ChatBanKeepsTheUserFromWriting()
		{
			string victim = "mallory" + Guid.NewGuid().ToString("N").Substring(0, 8);
			JobsWindow.Run("admin", new string[0], main => {
				// the chat's "kick" item asks days and reason in the ban dialog, then bans
				Timer fill = new Timer();
				fill.Interval = 200;
				fill.Tick += delegate {
					NntpApp.nntp.server.ChatBanForm form = Application.OpenForms.OfType<NntpApp.nntp.server.ChatBanForm>().FirstOrDefault();
					if (form == null) return;
					fill.Stop();
					((NumericUpDown)GroupsJob.Field(form, "daysNud")).Value = 2;
					((TextBox)GroupsJob.Field(form, "comment")).Text = "spam";
					((Button)GroupsJob.Field(form, "ok")).PerformClick();
				};
				fill.Start();
				NntpApp.nntp.chat.ChatUtilWindows.BanUser(victim);
				fill.Stop();
			});
			string nickname = NntpApp.nntp.chat.ChatUtil.GetNickname();
			NntpApp.nntp.chat.ChatUtil.SetNickname(victim);
			try {
				using (NntpApp.nntp.server.RpcClient rpc = NntpApp.nntp.server.RpcClient.Chat()) {
					NntpApp.nntp.server.RpcClient.ChatBannedStatus banned = rpc.ChatSendMessage("hello", false);
					Assert.NotNull(banned);
					Assert.Equal("spam", banned.Comment);
					Assert.InRange(banned.BannedUntil, DateTime.Now.AddDays(1.9), DateTime.Now.AddDays(2.1));
				}
			} finally {
				NntpApp.nntp.chat.ChatUtil.SetNickname(nickname);
			}
		}

		[Fact]
		public void AdminAccountsFormFindsTheAccountAndClearsItsRestrictions()
		{
			Dictionary<string, string> found = null, after = null;
			JobsWindow.Run("admin", new string[0], main => {
				NntpApp.nntp.server.RpcClient rpc = NntpApp.nntp.server.RpcClient.Edit();
				// tester: banned in chat, renaming restricted
				rpc.ChatBanUser("tester", 1, "test", false, true);
				rpc.SetAccountAllowRename("tester", false);
				NntpApp.nntp.server.AdminAccountForm form = new NntpApp.nntp.server.AdminAccountForm();
				form.Show();
				try {
					NntpApp.controls.TableKeyValue table = (NntpApp.controls.TableKeyValue)GroupsJob.Field(form, "table");
					((TextBox)GroupsJob.Field(form, "tbLogin")).Text = "tester";
					((Button)GroupsJob.Field(form, "btSearch")).PerformClick();
					found = table.Items.ToDictionary(kv => kv.Key, kv => kv.Value);
					foreach (string name in new[] { "btChatBan", "btRename", "btUpload" }) {
						Button button = (Button)GroupsJob.Field(form, name);
						Assert.True(button.Enabled, name);
						button.PerformClick();
						Assert.False(button.Enabled, name);
					}
					((Button)GroupsJob.Field(form, "btSearch")).PerformClick();
					after = table.Items.ToDictionary(kv => kv.Key, kv => kv.Value);
				} finally {
					rpc.SetAccountUploadEnabled("tester", true);
					rpc.Close();
					form.Close();
				}
			});
			Assert.Equal("tester", found["login"]);
			Assert.Equal(new[] { "true", "false", "true" }, new[] { found["chat_banned"], found["allow_rename_garnefens"], found["upload_enabled"] });
			Assert.Equal(new[] { "false", "true", "false" }, new[] { after["chat_banned"], after["allow_rename_garnefens"], after["upload_enabled"] });
		}

		[Fact]
		public void ActionLogRenameItemsRestrictAndClearTheUser()
		{
			bool? denied = null, allowed = null;
			JobsWindow.Run("admin", new string[0], main => {
				string nickname = "renamer" + Guid.NewGuid().ToString("N").Substring(0, 8);
				NntpApp.nntp.server.RpcClient rpc = NntpApp.nntp.server.RpcClient.Edit();
				rpc.ChatBanUser(nickname, 0, "", false, true);
				NntpApp.nntp.server.ActionLogForm form = new NntpApp.nntp.server.ActionLogForm();
				form.Show();
				try {
					// the admin selects the entry of the ban and picks "Do not allow to rename", then "Allow to rename"
					NntpApp.controls.TableActionLog table = (NntpApp.controls.TableActionLog)GroupsJob.Field(form, "table1");
					NntpApp.nntp.server.ActionLog entry = null;
					Assert.True(GroupsJob.WaitFor(() => (entry = table.Items.Find(a => a.Param1 == nickname)) != null));
					table.SetSelection(new List<NntpApp.nntp.server.ActionLog> { entry });
					((MenuItem)GroupsJob.Field(form, "menuItem4")).PerformClick();
					denied = rpc.GetAccount("admin").AllowRenameGarnefens;
					((MenuItem)GroupsJob.Field(form, "menuItem3")).PerformClick();
					allowed = rpc.GetAccount("admin").AllowRenameGarnefens;
				} finally {
					rpc.Close();
					form.Close();
				}
			});
			Assert.Equal(new bool?[] { false, true }, new[] { denied, allowed });
		}

		[Fact]
		public void MemberLogShowsTheEntriesOfTheService()
		{
			JobsWindow.Run("admin", new string[0], main => {
				ZalraDor.nntp.server.ZalraDorLogForm log = new ZalraDor.nntp.server.ZalraDorLogForm();
				log.Show();
				try {
					// the admin types the service's address and starts
					((TextBox)GroupsJob.Field(log, "m_Address")).Text = BackendServers.Host + ":" + BackendServers.RpcPort;
					((Button)GroupsJob.Field(log, "m_Start")).PerformClick();
					Assert.True(GroupsJob.WaitFor(() => ((TextBox)GroupsJob.Field(log, "m_Version")).Text.Length > 0));
					string nickname = "quiet" + Guid.NewGuid().ToString("N").Substring(0, 8);
					using (NntpApp.nntp.server.RpcClient rpc = NntpApp.nntp.server.RpcClient.Chat())
						rpc.ChatBanUser(nickname, 0, "", false, true);
					ListBox list = (ListBox)GroupsJob.Field(log, "m_List");
					Assert.True(GroupsJob.WaitFor(() => list.Items.Cast<object>().Any(i => ("" + i).Contains("ban_chat_user"))));
				} finally {
					log.Close();
				}
			});
		}

		[Fact]
		public void DeleteUploaderRemovesThePostersFiles()
		{
			string poster = "poster" + Guid.NewGuid().ToString("N").Substring(0, 8) + " <poster@backend.test>";
			string title = "uploader job " + Guid.NewGuid().ToString("N");
			BackendServers.Post(title, "text", poster);
			GroupsJob.Run(main => {
				NntpApp.nntp.Garnefen thread = GroupsJob.OpenGroupThread(main, title);
				NntpApp.nntp.AppCommandsWindows.Instance.GarnefenList_OnDoubleClick(main, thread, "subject");
				ZalraDor.garnefen.GarnefenTab tab = null;
				Assert.True(GroupsJob.WaitFor(() => (tab = GroupsJob.Find<ZalraDor.garnefen.GarnefenTab>(main)) != null));
				NntpApp.controls.TableArticle files = GroupsJob.Find<NntpApp.controls.TableArticle>(GroupsJob.Find<NntpApp.garnefen.ThreadContentPanel>(tab));
				Assert.True(GroupsJob.WaitFor(() => files.Items.Count == 1));

				NntpApp.nntp.AppConfig.Instance.SetLogin("admin", "adminpw");
				NntpApp.nntp.AppConfig.Instance.Set(NntpApp.nntp.AppConfig.KeyAccountMode, "admin");
				NntpApp.Program.SetAdminPermissions(NntpApp.nntp.AppConfig.Instance.GetMode());
				try {
					// the file list's admin item "delete uploader": the poster comes from the article's header
					NntpApp.nntp.server.DeleteUploaderForm form = new NntpApp.nntp.server.DeleteUploaderForm(files.Items[0]);
					form.Show(main);
					TextBox uploader = (TextBox)GroupsJob.Field(form, "m_uploaderTextBox");
					Assert.True(GroupsJob.WaitFor(() => uploader.Text == poster));
					((Button)GroupsJob.Field(form, "m_deleteButton")).PerformClick();
					Assert.True(form.IsDisposed);
				} finally {
					NntpApp.nntp.AppConfig.Instance.SetLogin("tester", "secret");
					NntpApp.nntp.AppConfig.Instance.Set(NntpApp.nntp.AppConfig.KeyAccountMode, null);
					NntpApp.Program.SetAdminPermissions(NntpApp.nntp.AppConfig.Instance.GetMode());
				}
				using (NntpApp.nntp.server.RpcClient rpc = new NntpApp.nntp.server.RpcClient(NntpApp.nntp.server.RpcClient.ServerType.Local))
					Assert.DoesNotContain(rpc.GetGroupThreads(BackendServers.Group, "end", 0, 50, true).Threads, t => t.GarnefenID == thread.GarnefenID);
			});
		}
	}
}
