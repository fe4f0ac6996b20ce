using System;
using System.Collections.Generic;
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
	}
}
