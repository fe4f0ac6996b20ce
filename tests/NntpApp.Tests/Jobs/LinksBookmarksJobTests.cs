/*
 * Drives the bookmark, open-link and NZB commands of the running program, and answers their
 * dialogs from timers. Each test body runs inside the main window's message loop through
 * JobsWindow or GroupsJob. The first two tests catch their own exception into a local and rethrow
 * it after Run returns, so the assert's exception reaches the runner instead of the wrapping
 * exception that JobsWindow throws. A dialog shown during a call blocks that call, so OnNextForm
 * and ClickOpenSave start their timer first. The timer then ticks inside the dialog's loop and
 * fills in or clicks the dialog. Private members are reached by reflection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NntpApp.nntp;
using NntpApp.nntp.bookmark;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>
	/// Job 9, links and bookmarks: the open tab of a newsgroup is bookmarked through the add form
	/// and shows in the bookmark menu; its link typed into the open-link form opens that
	/// newsgroup's tab again.
	/// </summary>
	public class LinksBookmarksJobTests
	{
		[Fact]
		public void BookmarkedGroupReopensFromItsLink()
		{
			Exception error = null;
			JobsWindow.Run("tester", new string[0], delegate(ZalraDor.forms.ZalraDorForm main) {
				try {
					// Wrapping the call in Open closes any screen it shows and fails the step if
					// an exception is logged.
					JobsWindow.Open(delegate { AppCommandsWindows.Instance.OpenNewsgroup(BackendServers.Group); });
					Bookmark bookmark = AppCommandsWindows.Instance.GetCurrentBookmark();
					string link = bookmark.Link;
					// For example, for a group named g the link is zalrador:?n=g.
					Assert.Equal("zalrador:?n=" + BackendServers.Group, link);

					// This must be registered before AddBookmark, which shows the add form. The
					// timer types the name and clicks OK from within that form's loop, so
					// AddBookmark returns with the form already confirmed.
					OnNextForm<NntpApp.bookmark.BookmarkAddForm>(delegate(Form f) { Field<TextBox>(f, "textBoxName").Text = "test group"; Field<Button>(f, "buttonOK").PerformClick(); });
					AppCommandsWindows.Instance.AddBookmark(main, bookmark);
					Assert.Contains(bookmark, BookmarkList.Instance.GetList());
					// The name typed in the form has to end up on the same object that was passed
					// to AddBookmark.
					Assert.Equal("test group", bookmark.Name);
					ToolStripMenuItem menu = (ToolStripMenuItem)main.mainMenu.Items["miBookmark"];
					Assert.Contains(menu.DropDownItems.OfType<NntpApp.bookmark.BookmarkMenuItem>(), i => i.Bookmark == bookmark);

					// With the tab closed there is no current bookmark, so the final assert can
					// only pass if OpenLink reopened the group.
					AppCommandsWindows.Instance.CloseCurrentTab();
					Assert.Null(AppCommandsWindows.Instance.GetCurrentBookmark());
					OnNextForm<NntpApp.forms.OpenLinkForm>(delegate(Form f) { Field<TextBox>(f, "textBoxLink").Text = link; Field<Button>(f, "buttonOK").PerformClick(); });
					AppCommandsWindows.Instance.OpenLink();
					Assert.Equal(link, AppCommandsWindows.Instance.GetCurrentBookmark().Link);
				} catch (Exception e) {
					error = e;
				}
			});
			if (error != null) throw error;
		}

		/// <summary>A bookmark chosen in the bookmark manager opens its newsgroup's tab.</summary>
		[Fact]
		public void BookmarkOfTheManagerOpensItsGroup()
		{
			Exception error = null;
			JobsWindow.Run("tester", new string[0], delegate(ZalraDor.forms.ZalraDorForm main) {
				try {
					JobsWindow.Open(delegate { AppCommandsWindows.Instance.OpenNewsgroup(BackendServers.Group); });
					Bookmark bookmark = AppCommandsWindows.Instance.GetCurrentBookmark();
					// The bookmark is added straight to the list, skipping the add form.
					BookmarkList.Instance.AddBookmark(bookmark);
					AppCommandsWindows.Instance.CloseCurrentTab();
					Assert.Null(AppCommandsWindows.Instance.GetCurrentBookmark());

					AppCommandsWindows.Instance.OpenBookmarkManager();
					NntpApp.bookmark.BookmarkManagerForm manager = NntpApp.bookmark.BookmarkManagerForm.Instance;
					Assert.NotNull(manager);
					NntpApp.controls.Table<Bookmark> table = Field<NntpApp.controls.Table<Bookmark>>(manager, "tableLinks");
					Assert.Contains(bookmark, table.Items);
					table.SetSelectedItem(bookmark);
					// CmdOpen is a private handler, so it is called with a null sender once the
					// bookmark is selected, as a user would select it.
					manager.GetType().GetMethod("CmdOpen", BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { typeof(object), typeof(EventArgs) }, null)
						.Invoke(manager, new object[] { null, EventArgs.Empty });
					// Closing the manager here matters because JobsWindow's timer would otherwise
					// close it later and record it as a start screen.
					manager.Close();
					Assert.Equal(bookmark.Link, AppCommandsWindows.Instance.GetCurrentBookmark().Link);
				} catch (Exception e) {
					error = e;
				}
			});
			if (error != null) throw error;
		}

		/// <summary>
		/// The files of a thread are saved as an NZB file through the save screen, and that file,
		/// chosen in the file menu's open screen, puts its file into the transfer list.
		/// </summary>
		[Fact]
		public void NzbOfAThreadIsSavedAndOpensAgain()
		{
			// A new GUID keeps the thread's subject unique, so OpenGroupThread finds this post and
			// not one from an earlier run.
			string title = "nzb job " + Guid.NewGuid().ToString("N");
			BackendServers.PostYenc(title + " - \"nzbpost.bin\" yEnc (1/1)", "nzbpost.bin", new byte[1500]);
			GroupsJob.Run(main => {
				Garnefen thread = GroupsJob.OpenGroupThread(main, title);
				AppCommandsWindows.Instance.GarnefenList_OnDoubleClick(main, thread, "subject");
				ZalraDor.garnefen.GarnefenTab tab = null;
				Assert.True(GroupsJob.WaitFor(() => (tab = GroupsJob.Find<ZalraDor.garnefen.GarnefenTab>(main)) != null));
				NntpApp.controls.TableArticle files = GroupsJob.Find<NntpApp.controls.TableArticle>(GroupsJob.Find<NntpApp.garnefen.ThreadContentPanel>(tab));
				Assert.True(GroupsJob.WaitFor(() => files.Items.Exists(a => a.Subject.Contains("nzbpost.bin"))));

				string folder = Path.Combine(Path.GetTempPath(), "nzbjob-" + Guid.NewGuid().ToString("N"));
				Directory.CreateDirectory(folder);
				// The program's private save dialog is fetched so that its file name can be preset
				// to the temporary folder.
				SaveFileDialog save = (SaveFileDialog)typeof(AppCommandsWindows).GetField("saveNzb", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(AppCommandsWindows.Instance);
				save.FileName = Path.Combine(folder, "last.nzb");
				// The clicker has to start before CreateNZBFile, because the save dialog blocks
				// until it is clicked.
				ClickOpenSave(save);
				new ArticleCommandsVirtual(files.Items.FindAll(a => a.Subject.Contains("nzbpost.bin")), thread, BackendServers.Group).CreateNZBFile();
				string nzb = null;
				// The file is found by its extension, so the test does not rely on the name that
				// was preset.
				Assert.True(GroupsJob.WaitFor(() => (nzb = Directory.GetFiles(folder, "*.nzb").FirstOrDefault()) != null), "saved");
				NntpApp.nntp.newzbin.NewzbinFile saved = new NntpApp.nntp.newzbin.NewzbinFile();
				saved.Load(nzb);
				// The nested Single calls require exactly one file in the NZB, with exactly one
				// group, the test group.
				Assert.Equal(BackendServers.Group, Assert.Single(Assert.Single(saved.Files).Groups));

				List<NntpApp.task.Task> created = new List<NntpApp.task.Task>();
				NntpApp.task.TaskManager.TaskCreatedListHandler h = list => created.AddRange(list);
				NntpApp.task.TaskManager.Instance.TaskCreatedList += h;
				// Downloads are paused so that the queued task does not start transferring. The
				// finally block cancels the task and lifts the pause even when an assert fails.
				AppEvents.SetPauseDownloads(true);
				try {
					OpenFileDialog open = (OpenFileDialog)typeof(AppCommandsWindows).GetField("openNZBFile", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(AppCommandsWindows.Instance);
					open.FileName = nzb;
					ClickOpenSave(open);
					AppCommandsWindows.Instance.OpenNZB();
					Assert.True(GroupsJob.WaitFor(() => created.Exists(t => t.QueueText.Contains("nzbpost.bin"))), "queued");
					// Opening the NZB is expected to store the folder it came from as the
					// NzbFolder setting.
					Assert.Equal(folder, AppConfig.Instance.GetString("NzbFolder"));
				} finally {
					NntpApp.task.TaskManager.Instance.TaskCreatedList -= h;
					foreach (NntpApp.task.Task t in created) t.Canceled = true;
					AppEvents.SetPauseDownloads(false);
				}
			});
		}

		/// <summary>Clicks the open/save button of the file screen once it shows.</summary>
		private static void ClickOpenSave(FileDialog dialog)
		{
			Timer t = new Timer();
			t.Interval = 200;
			t.Tick += delegate {
				// The dialog's private form is null or hidden until the dialog shows, and until
				// then the tick does nothing.
				Form form = (Form)typeof(CommonDialog).GetField("form", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);
				if (form == null || !form.Visible) return;
				// The timer is stopped before the click so that the button is pressed only once.
				t.Stop();
				((Button)typeof(FileDialog).GetField("openSaveButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog)).PerformClick();
			};
			t.Start();
		}

		/// <summary>Acts on the next screen of type T that shows (a modal dialog) from within its message loop.</summary>
		private static void OnNextForm<T>(Action<Form> act) where T : Form
		{
			Timer t = new Timer();
			t.Interval = 100;
			t.Tick += delegate {
				// Only a visible instance counts, so a form of this type that was closed earlier
				// is not picked.
				T form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
				if (form == null) return;
				t.Stop();
				act(form);
			};
			t.Start();
		}

		/// <summary>
		/// If no field has this name, GetField returns null and the call throws. A field of the
		/// wrong type fails the cast.
		/// </summary>
		private static T Field<T>(object o, string name) where T : class
		{
			return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}
	}
}
