/*
 * Drives the running program's newsgroup screens: GroupsJob.Run signs in, points the program at
 * the test news server and downloads the group list, then each step posts articles with
 * GUID-unique titles, opens the group with OpenGroupThread and reaches the panel or form under
 * test by searching the control tree and reading private fields by reflection. Every wait goes
 * through GroupsJob.WaitFor, which pumps window events so that background loading, timers and
 * forms can advance. Tests that launch a player hook a StartLog into AppLog before the program
 * runs and unhook it in finally, so it catches only their own process starts.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.nntp.thumbnail;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>
	/// Job 4, newsgroups: a group's and a thread's thumbnails, the preview of a thread, the
	/// discussion of its text articles, writing a message and renaming a thread, each from the
	/// panel or command that the user's input reaches; and (job 8) the preview's slideshow and
	/// video player, and a playlist handed to the player.
	/// </summary>
	public class NewsgroupPanelsTests
	{
		/// <summary>Posts two images as one thread titled title.</summary>
		private static void PostImages(string title)
		{
			// Both subjects share the title and differ only in the quoted file name, each as part
			// 1 of 1.
			foreach (string name in new string[] { "a.png", "b.png" }) {
				byte[] png;
				// The 40 px width is what the thread thumbnail test later expects as each
				// thumbnail's OrigWidth.
				using (Bitmap bitmap = new Bitmap(40, 30))
				using (MemoryStream stream = new MemoryStream()) {
					bitmap.Save(stream, ImageFormat.Png);
					png = stream.ToArray();
				}
				BackendServers.PostYenc(title + " - \"" + name + "\" yEnc (1/1)", name, png);
			}
		}

		/// <summary>
		/// Double-clicks the thread's subject cell through the command the list calls, then polls
		/// until a GarnefenTab appears anywhere under main, failing after WaitFor's 60 s.
		/// </summary>
		private static ZalraDor.garnefen.GarnefenTab OpenThreadTab(ZalraDor.forms.ZalraDorForm main, Garnefen thread)
		{
			AppCommandsWindows.Instance.GarnefenList_OnDoubleClick(main, thread, "subject");
			ZalraDor.garnefen.GarnefenTab tab = null;
			Assert.True(GroupsJob.WaitFor(() => (tab = GroupsJob.Find<ZalraDor.garnefen.GarnefenTab>(main)) != null));
			return tab;
		}

		/// <summary>
		/// Takes the first ThumbnailControl found depth-first under panel; if none exists the
		/// access to Thumbnails throws.
		/// </summary>
		private static List<Thumbnail> Shown(Control panel)
		{
			return GroupsJob.Find<NntpApp.forms.ThumbnailControl>(panel).Thumbnails;
		}

		/// <summary>
		/// Returns the first open form of type T, so a form of that type left open by an earlier
		/// step would be found instead of the new one.
		/// </summary>
		private static T WaitForForm<T>() where T : Form
		{
			T form = null;
			Assert.True(GroupsJob.WaitFor(() => (form = Application.OpenForms.OfType<T>().FirstOrDefault()) != null), typeof(T).Name + " did not open");
			return form;
		}

		[Fact]
		public void GroupAndThreadShowThumbnailsOfPostedImages()
		{
			// The GUID makes the title unique, so title matches find only this run's posts on a
			// server that still holds earlier ones.
			string title = "thumbs job " + Guid.NewGuid().ToString("N");
			PostImages(title);
			GroupsJob.Run(main => {
				Garnefen thread = GroupsJob.OpenGroupThread(main, title);
				NntpApp.forms.GroupContentSwitchPanel content = GroupsJob.Find<NntpApp.forms.GroupContentSwitchPanel>(GroupsJob.Find<NntpApp.forms.NewsgroupTab>(main));
				((TabControl)GroupsJob.Field(content, "tabControl")).SelectedTab = (TabPage)GroupsJob.Field(content, "tabThumbs");
				Control group = (Control)GroupsJob.Field(content, "thumbnailPanel");
				// The group view can hold thumbnails of other threads, so only those whose Title
				// equals title are counted: one per posted image, two.
				Assert.True(GroupsJob.WaitFor(() => Shown(group).Count(t => t.Title == title) == 2), "group thumbnails: " + Shown(group).Count);

				ZalraDor.garnefen.GarnefenTab tab = OpenThreadTab(main, thread);
				tab.SelectView(GarnefenView.FilesThumbs);
				NntpApp.garnefen.ThumbnailsForThreadPanel panel = GroupsJob.Find<NntpApp.garnefen.ThumbnailsForThreadPanel>(tab);
				// The thread's own view shows just its files, so here the whole count must be two.
				Assert.True(GroupsJob.WaitFor(() => Shown(panel).Count == 2), "thread thumbnails: " + Shown(panel).Count);
				Assert.All(Shown(panel), t => Assert.Equal(40, t.OrigWidth));
			});
		}

		[Fact]
		public void PreviewOfImageThreadStartsSlideshow()
		{
			string title = "preview job " + Guid.NewGuid().ToString("N");
			PostImages(title);
			GroupsJob.Run(main => {
				Garnefen thread = GroupsJob.OpenGroupThread(main, title);
				// the command of the preview buttons, once they have checked the account (which the
				// stand-in's unpaid accounts do not pass)
				AppCommandsWindows.Instance.DoGarnefenPreview(thread.GarnefenID, thread.Newsgroup);
				NntpApp.forms.ImageViewer viewer = WaitForForm<NntpApp.forms.ImageViewer>();
				// The viewer's private entries collection holds one entry per posted image.
				Assert.Equal(2, ((System.Collections.ICollection)GroupsJob.Field(viewer.ImageList, "entries")).Count);
				// the slideshow goes on to the second picture
				AppConfig.Instance.SetSlideshowWaitTime(500);
				// The shorter wait lets currentIdx advance well inside WaitFor's limit.
				Assert.True(GroupsJob.WaitFor(() => (int)GroupsJob.Field(viewer, "currentIdx") == 2));
				// Closed so a later WaitForForm does not find this viewer still open.
				viewer.Close();
			});
		}

		[Fact]
		public void PreviewOfVideoThreadStartsVlc()
		{
			string title = "video job " + Guid.NewGuid().ToString("N");
			BackendServers.PostYenc(title + " - \"clip.avi\" yEnc (1/1)", "clip.avi", new byte[30000]);
			// Added before the program starts so a process launch at any point of the step is
			// caught.
			StartLog log = new StartLog();
			AppLog.Writers.Add(log);
			try {
				GroupsJob.Run(main => {
					Garnefen thread = GroupsJob.OpenGroupThread(main, title);
					// with no vlc on the machine the program offers to install it in a modal screen,
					// which is closed after a while so that the test fails instead of waiting for ever
					bool offered = false;
					// A WinForms Timer ticks on the UI thread during WaitFor's DoEvents calls, so
					// every 5 s it can close any open InfoVLCForm and record the offer.
					using (Timer close = new Timer { Interval = 5000 }) {
						close.Tick += (s, e) => {
							foreach (Form f in Application.OpenForms.OfType<NntpApp.audio.InfoVLCForm>().ToList()) {
								offered = true;
								f.Close();
							}
						};
						close.Start();
						AppCommandsWindows.Instance.DoGarnefenPreview(thread.GarnefenID, thread.Newsgroup);
						// Either outcome ends the wait; the assert after the timer is disposed
						// tells them apart.
						Assert.True(GroupsJob.WaitFor(() => log.Started != null || offered), "the video player was not started");
					}
					Assert.False(offered, "vlc is not installed: the program offered to install it");
				});
			} finally {
				// Unhooked even on failure so it stops collecting lines from later tests.
				AppLog.Writers.Remove(log);
			}
			// the system's vlc, handed the posted video (vlc itself refuses to run as root here)
			Assert.Contains("vlc;", log.Started);
		}

		[Fact]
		public void PlaylistOfPostsIsHandedToVlc()
		{
			// the step of the playlist command after its account check (which the stand-in's unpaid
			// accounts do not pass: an audio thread's preview ends at the account page)
			Article post = new Article();
			post.Subject = "\"one.mp3\" yEnc (1/1)";
			// A fresh angle-bracketed ID; the article is never posted, only named in the playlist.
			post.MessageID = "<" + Guid.NewGuid().ToString("N") + "@test>";
			post.Newsgroup = BackendServers.Group;
			StartLog log = new StartLog();
			AppLog.Writers.Add(log);
			try {
				// Runs the window without GroupsJob.Run: no server settings or group download,
				// which the playlist command does not need.
				JobsWindow.Run("tester", new string[0], main => {
					string playlist = NntpApp.nntp.audio.ArticleDragAndDrop.CreatePlaylist(new List<Article> { post }, BackendServers.Group, "thread", "<t@test>", null);
					AppCommandsWindows.Instance.OpenPlaylist(playlist);
					Assert.True(GroupsJob.WaitFor(() => log.Started != null), "the player was not started");
					// The logged start must name vlc and pass the returned playlist, quoted, as
					// its args.
					Assert.Contains("vlc; args= \"" + playlist + "\"", log.Started);
				});
			} finally {
				AppLog.Writers.Remove(log);
			}
		}

		/// <summary>
		/// Write keeps the last line containing "starting process: " and ignores all others;
		/// Started is volatile so the polling test thread sees a value written on another thread.
		/// </summary>
		private class StartLog : AppLogWriter
		{
			public volatile string Started;

			public override void Write(string line)
			{
				if (line.Contains("starting process: "))
					Started = line;
			}
		}

		/// <summary>The group's articles tab (its threads and their posts), as the user picks it.</summary>
		private static NntpApp.forms.ThreadListPanel OpenArticlesTab(ZalraDor.forms.ZalraDorForm main)
		{
			// Picks the Articles tab as a click would, then returns the first ThreadListPanel
			// found depth-first inside content.
			NntpApp.forms.GroupContentSwitchPanel content = GroupsJob.Find<NntpApp.forms.GroupContentSwitchPanel>(GroupsJob.Find<NntpApp.forms.NewsgroupTab>(main));
			((TabControl)GroupsJob.Field(content, "tabControl")).SelectedTab = (TabPage)GroupsJob.Field(content, "tabArticles");
			return GroupsJob.Find<NntpApp.forms.ThreadListPanel>(content);
		}

		[Fact]
		public void DiscussionShowsTheThreadsTextMessages()
		{
			string title = "discussion job " + Guid.NewGuid().ToString("N");
			// The reply's unique text is what must later appear in the discussion form.
			string answer = "answer " + Guid.NewGuid().ToString("N");
			BackendServers.Post(title, "question");
			BackendServers.Post("Re: " + title, answer);
			GroupsJob.Run(main => {
				GroupsJob.OpenGroupThread(main, title);
				NntpApp.forms.ThreadListPanel articles = OpenArticlesTab(main);
				NntpApp.controls.Table<Garnefen> threads = (NntpApp.controls.Table<Garnefen>)GroupsJob.Field(articles, "table");
				// a binaries group opens on its files only; the user unticks that to see text threads
				Assert.True(GroupsJob.WaitFor(() => (string)GroupsJob.Field(articles, "groupName") == BackendServers.Group));
				((CheckBox)GroupsJob.Field(articles, "chkOnlyFiles")).Checked = false;
				Garnefen thread = null;
				// The lambda stores the match so the thread is at hand once it is listed.
				Assert.True(GroupsJob.WaitFor(() => (thread = threads.Items.Find(t => t.Title == title)) != null), "threads shown: " + threads.Items.Count);
				// Selected directly so the menu item below acts on this thread.
				threads.SetSelection(new List<Garnefen> { thread });
				((MenuItem)GroupsJob.Field(articles, "miViewDiscussion")).PerformClick();
				NntpApp.forms.DiscussionForm form = WaitForForm<NntpApp.forms.DiscussionForm>();
				Assert.Equal(title, form.Text);
				// The answer loads after the form opens, hence the poll over the layout's text.
				Assert.True(GroupsJob.WaitFor(() => GroupsJob.Find<NntpApp.util.layout.LayoutControl>(form).GetAllText().Contains(answer)));
				form.Close();
			});
		}

		[Fact]
		public void WrittenMessageReachesTheNewsServer()
		{
			string subject = "written job " + Guid.NewGuid().ToString("N");
			// The seed gives OpenGroupThread a thread to wait for; the written message becomes a
			// separate thread titled subject.
			BackendServers.Post(subject + " seed", "text");
			GroupsJob.Run(main => {
				GroupsJob.OpenGroupThread(main, subject + " seed");
				NntpApp.forms.ThreadListPanel articles = OpenArticlesTab(main);
				((NntpApp.controls.XToolbarItem)GroupsJob.Field(articles, "bPost")).OnClick();
				NntpApp.forms.WriteMessageForm form = WaitForForm<NntpApp.forms.WriteMessageForm>();
				((TextBox)GroupsJob.Field(form, "_nameTextBox")).Text = "tester";
				((TextBox)GroupsJob.Field(form, "_subjectTextBox")).Text = subject;
				((TextBox)GroupsJob.Field(form, "_messageTextBox")).Text = "written in the program";
				// The list that Open returns feeds only the failure message below.
				List<string> opened = JobsWindow.Open(() => ((Button)GroupsJob.Field(form, "_okButton")).PerformClick());
				Assert.True(form.IsDisposed, "the form stays open: " + string.Join(", ", opened));
				Assert.True(GroupsJob.WaitFor(() => {
					// The same thread query as OpenGroupThread, polled until the service lists a
					// thread titled subject.
					using (RpcClient rpc = new RpcClient(RpcClient.ServerType.Local))
						return rpc.GetGroupThreads(BackendServers.Group, "end", 0, 20, true).Threads.Exists(t => t.Title == subject);
				}));
			});
		}

		[Fact]
		public void ReplyKeepsTheReferencesOfItsParent()
		{
			string title = "reply job " + Guid.NewGuid().ToString("N");
			string first = BackendServers.Post(title, "question");
			// Posted as a reply to first, so its own references hold first's ID; Post returns the
			// new article's message ID.
			string parent = BackendServers.Post("Re: " + title, "answer", null, first);
			string[] reply = null;
			GroupsJob.Run(main => {
				// the reply form as the article list's "reply" opens it: group, subject, the parent's ID
				NntpApp.forms.WriteMessageForm form = new NntpApp.forms.WriteMessageForm(BackendServers.Group, "Re: " + title + " again", parent);
				form.Show();
				((TextBox)GroupsJob.Field(form, "_nameTextBox")).Text = "tester";
				((TextBox)GroupsJob.Field(form, "_messageTextBox")).Text = "a reply";
				JobsWindow.Open(() => ((Button)GroupsJob.Field(form, "_okButton")).PerformClick());
				Assert.True(form.IsDisposed);
				// Reads the group straight from the news server rather than through the service's
				// thread list.
				NntpClient nntp = new NntpClient(NntpClient.Priority.UI);
				Assert.True(GroupsJob.WaitFor(() => {
					// Element 2 of SelectGroup's result serves as the group's last article number;
					// the overview is taken over the last ten.
					long last = nntp.SelectGroup(BackendServers.Group)[2];
					// In an overview row, field 1 is the subject and field 5 the References
					// header.
					return (reply = nntp.GetOverview(BackendServers.Group, last - 10, last).Find(o => o[1] == "Re: " + title + " again")) != null;
				}));
			});
			// References must be the parent's references followed by its own ID, space-separated:
			// for first <a> and parent <b>, "<a> <b>".
			Assert.Equal(first + " " + parent, reply[5]);
		}

		[Fact]
		public void ThreadRenamedByAnAccountWithTheRight()
		{
			string title = "rename job " + Guid.NewGuid().ToString("N");
			string renamed = "renamed " + Guid.NewGuid().ToString("N");
			BackendServers.Post(title, "text");
			GroupsJob.Run(main => {
				Garnefen thread = GroupsJob.OpenGroupThread(main, title);
				// Sets the config's account mode and reapplies admin permissions from it before
				// the rename menu is used.
				AppConfig.Instance.Set(AppConfig.KeyAccountMode, "rename");
				Program.SetAdminPermissions(AppConfig.Instance.GetMode());
				try {
					NntpApp.forms.ThreadContextControl menu = GroupsJob.Find<NntpApp.forms.ThreadContextControl>(GroupsJob.Find<NntpApp.forms.NewsgroupThreadPanel>(GroupsJob.Find<NntpApp.forms.NewsgroupTab>(main)));
					NntpApp.controls.TableGarnefen threads = GroupsJob.Find<NntpApp.controls.TableGarnefen>(GroupsJob.Find<NntpApp.forms.NewsgroupThreadPanel>(GroupsJob.Find<NntpApp.forms.NewsgroupTab>(main)));
					threads.SetSelection(new List<Garnefen> { thread });
					// The menu is shown over the table before its item is clicked, then closed.
					menu.ctxMenu.Show(threads, new Point(5, 5));
					((ToolStripMenuItem)GroupsJob.Field(menu, "pmRenameThread")).PerformClick();
					menu.ctxMenu.Close();
					NntpApp.garnefen.RenameThreadForm form = WaitForForm<NntpApp.garnefen.RenameThreadForm>();
					((TextBox)GroupsJob.Field(form, "textBoxName")).Text = renamed;
					((Button)GroupsJob.Field(form, "buttonOK")).PerformClick();
				} finally {
					// Clearing the mode and reapplying permissions keeps later tests from running
					// with this account mode.
					AppConfig.Instance.Set(AppConfig.KeyAccountMode, null);
					Program.SetAdminPermissions(AppConfig.Instance.GetMode());
				}
				Assert.True(GroupsJob.WaitFor(() => {
					// The match needs the same GarnefenID with the new title, so a new thread with
					// that name would not pass.
					using (RpcClient rpc = new RpcClient(RpcClient.ServerType.Local))
						return rpc.GetGroupThreads(BackendServers.Group, "end", 0, 50, true).Threads.Exists(t => t.GarnefenID == thread.GarnefenID && t.Title == renamed);
				}));
			});
		}
	}
}
