/*
 * Drives the main window through download work from end to end: queueing and pausing, account
 * refusals, thread downloads, tray and menu commands, the download history, watches, PAR2 repair
 * and the speed limit. Most tests catch any exception inside the JobsWindow.Run callback and
 * rethrow it after the window has closed, so the failure comes from the test method itself.
 * Configuration, tasks and history live in shared singletons such as AppConfig, TaskManager and
 * DownloadHistory. For that reason, the tests that put files into the download folder first point
 * it at a fresh temp directory. The waits poll while calling Application.DoEvents, so events
 * posted to the window's thread are handled while the test blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NntpApp.nntp;
using NntpApp.nntp.newzbin;
using NntpApp.task;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>
	/// Job 6, downloads: with the downloads paused (the pause command), an NZB opened by the
	/// program's open command waits in the transfer list; resumed, the posted three-part yEnc file
	/// arrives in the download folder and in the download history, whose tab lists it.
	/// </summary>
	public class DownloadsJobTests
	{
		[Fact]
		public void OpenedNzbWaitsWhilePausedThenArrivesInHistory()
		{
			// Holds the callback's exception until Run returns, when it is rethrown outside the
			// window.
			Exception error = null;
			JobsWindow.Run("tester", new string[0], delegate(ZalraDor.forms.ZalraDorForm main) {
				try {
					string folder = Path.Combine(Path.GetTempPath(), "dljob-" + Guid.NewGuid().ToString("N"));
					Directory.CreateDirectory(folder);
					// Points the news server at the test backend and reloads the server list, so
					// the download uses the host and port set here.
					AppConfig.Instance.Set(NewsServerList.KeyNntpServer, BackendServers.Host);
					AppConfig.Instance.SetNntpPort(BackendServers.NntpPort);
					NewsServerList.Instance.ForceReload();
					AppConfig.Instance.SetDownloadFolder(folder);
					string nzb = Path.Combine(Path.GetTempPath(), "dljob-" + Guid.NewGuid().ToString("N") + ".nzb");
					// Writes an NZB for the three-segment file described by PostedFile; the import
					// below reads it back.
					new NewzbinFileCreate().Export(new List<NewzbinFile.NFile> { PostedFile() }, nzb);

					// the task events come one at a time on the window's thread
					Thread ui = Thread.CurrentThread;
					List<Thread> finishedOn = new List<Thread>();
					// Records the thread of each TaskFinished event. The lock guards the list in
					// case an event arrives on another thread, which the Assert.Same check later
					// would reveal.
					TaskManager.Instance.TaskFinished += delegate(Task t) { lock (finishedOn) finishedOn.Add(Thread.CurrentThread); };
					// This is a toggle, so the matching call in finally restores the earlier pause
					// state even when an assertion fails.
					AppEvents.TogglePauseDownloads();
					try {
						JobsWindow.Open(delegate { AppCommandsWindows.Instance.ImportNewzbinFile(nzb); });
						// The queued task is recognised by its queue text, which is expected to
						// equal the NZB file's subject.
						Assert.True(WaitFor(() => TaskManager.Instance.GetVisibleTasks().Exists(t => t.QueueText == PostedFile().Subject)));
						JobsWindow.Open(delegate { AppCommandsWindows.Instance.OpenQueueTab(); });
						Assert.IsType<NntpApp.forms.QueuePanel>(AppCommandsWindows.Instance.GetCurrentTab().Content);
						// A second's wait while paused, followed by no testfile.bin anywhere under
						// the folder, shows that the pause held the download back.
						Thread.Sleep(1000);
						Assert.Empty(Directory.GetFiles(folder, "testfile.bin", SearchOption.AllDirectories));
					} finally {
						AppEvents.TogglePauseDownloads();
					}
					// After the resume exactly one testfile.bin must appear, and its full path is
					// then looked up in the download history.
					Assert.True(WaitFor(() => Directory.GetFiles(folder, "testfile.bin", SearchOption.AllDirectories).Length == 1));
					string file = Directory.GetFiles(folder, "testfile.bin", SearchOption.AllDirectories)[0];
					Assert.True(WaitFor(() => DownloadHistory.Instance.GetAllFiles(true).Contains(file)));
					Assert.True(WaitFor(() => finishedOn.Count > 0));
					// Every TaskFinished call must have run on the window's thread, which was
					// captured before the handler was hooked.
					Assert.All(finishedOn, t => Assert.Same(ui, t));
					// no row for the download folder itself
					Assert.DoesNotContain(DownloadHistory.Instance.GetAllFiles(false), f => Directory.Exists(f));
					// Rebuilds the expected content: byte i is (i * 7 + i / 256) % 256, so byte 1
					// is 7 and byte 300 is (2100 + 1) % 256 = 53. All 3000 bytes must match.
					byte[] expected = new byte[3000];
					for (int i = 0; i < expected.Length; i++) expected[i] = (byte)((i * 7 + i / 256) % 256);
					Assert.Equal(expected, File.ReadAllBytes(file));
					JobsWindow.Open(delegate { AppCommandsWindows.Instance.OpenDownloadHistoryTab(); });
					Assert.IsType<NntpApp.forms.DownloadHistoryPanel>(AppCommandsWindows.Instance.GetCurrentTab().Content);
				} catch (Exception e) {
					error = e;
				}
			});
			if (error != null) throw error;
		}

		/// <summary>A freshly posted file's thread in the group's tab, the downloads going to a fresh folder.</summary>
		private static Garnefen PostedThread(ZalraDor.forms.ZalraDorForm main, string title, out string folder)
		{
			folder = Path.Combine(Path.GetTempPath(), "dljob-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			AppConfig.Instance.SetDownloadFolder(folder);
			// The thread is opened only after the folder is set, so any download started from it
			// lands in the fresh folder.
			return GroupsJob.OpenGroupThread(main, title);
		}

		/// <summary>
		/// 2000 bytes, each 7, because ConvertAll maps every element of the zero-filled array to 7.
		/// Arrived checks a file against this length.
		/// </summary>
		private static readonly byte[] Posted = Array.ConvertAll(new byte[2000], b => (byte)7);

		private static string Post(string title)
		{
			// The subject marks a single-part yEnc post of dlpost.bin, and the returned title is
			// what the thread list is searched for.
			BackendServers.PostYenc(title + " - \"dlpost.bin\" yEnc (1/1)", "dlpost.bin", Posted);
			return title;
		}

		private static bool Arrived(string folder)
		{
			// Only a dlpost.bin of exactly Posted.Length bytes counts, so a shorter partial file
			// does not end the wait.
			return WaitFor(() => Array.Exists(Directory.GetFiles(folder, "dlpost.bin", SearchOption.AllDirectories),
				f => new FileInfo(f).Length == Posted.Length));
		}

		/// <summary>
		/// The posted file, chosen in its thread's file list, is not downloaded for the unpaid
		/// account of the stand-in: the account check refuses it and shows the newsgroups tab with
		/// the page of the disabled account.
		/// </summary>
		[Fact]
		public void ArticleOfTheFileListIsRefusedForTheUnpaidAccount()
		{
			string title = Post("article job " + Guid.NewGuid().ToString("N"));
			GroupsJob.Run(main => {
				string folder;
				Garnefen thread = PostedThread(main, title, out folder);
				AppCommandsWindows.Instance.GarnefenList_OnDoubleClick(main, thread, "subject");
				ZalraDor.garnefen.GarnefenTab tab = null;
				Assert.True(GroupsJob.WaitFor(() => (tab = GroupsJob.Find<ZalraDor.garnefen.GarnefenTab>(main)) != null));
				NntpApp.controls.TableArticle files = GroupsJob.Find<NntpApp.controls.TableArticle>(GroupsJob.Find<NntpApp.garnefen.ThreadContentPanel>(tab));
				Assert.True(GroupsJob.WaitFor(() => files.Items.Exists(a => a.Subject.Contains("dlpost.bin"))));
				// Collects every task created while the command runs. The handler is removed in
				// finally so it does not outlive this test, and an empty list shows nothing was
				// queued.
				List<Task> created = new List<Task>();
				TaskManager.TaskCreatedListHandler h = list => created.AddRange(list);
				TaskManager.Instance.TaskCreatedList += h;
				try {
					JobsWindow.Open(() => new ArticleCommandsVirtual(files.Items.FindAll(a => a.Subject.Contains("dlpost.bin")), thread, BackendServers.Group).DownloadArticles(false));
				} finally {
					TaskManager.Instance.TaskCreatedList -= h;
				}
				Assert.Empty(created);
				// The refusal is detected by the current tab switching to the group list panel.
				Assert.True(GroupsJob.WaitFor(() => AppCommandsWindows.Instance.GetCurrentTab().Content is NntpApp.forms.GroupListPanel), "refusal shown");
			});
		}

		/// <summary>
		/// The thread, as the thread list's download command hands it on once the account check
		/// passes, is downloaded as a whole (its files from the service).
		/// </summary>
		[Fact]
		public void ThreadOfTheGroupIsDownloaded()
		{
			string title = Post("thread job " + Guid.NewGuid().ToString("N"));
			GroupsJob.Run(main => {
				string folder;
				Garnefen thread = PostedThread(main, title, out folder);
				AppCommandsWindows.Instance.DownloadAllFilesInThreads(new List<Garnefen> { thread });
				Assert.True(Arrived(folder), "downloaded");
			});
		}

		/// <summary>The tray's low speed item turns the configured speed limit on and off again.</summary>
		[Fact]
		public void LowBandwidthOfTheTrayTurnsTheSpeedLimitOn()
		{
			// off starts true, so the final Assert.False fails if the callback never reaches its
			// last read.
			bool on = true, off = true;
			JobsWindow.Run("tester", new string[0], main => {
				// Starts from a known state, with the limit off and a value of 50, so the first
				// click should turn it on and the second turn it off.
				AppConfig.Instance.SetSpeedLimitEnabled(false);
				AppConfig.Instance.SetSpeedLimitValue(50);
				MethodInfo popup = main.GetType().GetMethod("trayContextMenu_Popup", BindingFlags.NonPublic | BindingFlags.Instance);
				MenuItem low = (MenuItem)main.GetType().GetField("toggleContextMenuItemLowBandwidths", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main);
				// The private Popup handler runs before each click, as it would when the tray menu
				// opens.
				popup.Invoke(main, new object[] { null, EventArgs.Empty });
				low.PerformClick();
				on = NntpApp.nntp.proxy.SpeedLimitController.Instance.IsEnabled();
				popup.Invoke(main, new object[] { null, EventArgs.Empty });
				low.PerformClick();
				off = NntpApp.nntp.proxy.SpeedLimitController.Instance.IsEnabled();
			});
			Assert.True(on);
			Assert.False(off);
		}

		/// <summary>
		/// Shutdown after downloads, chosen from the download menu while a download waits, starts
		/// once the downloads are over: the countdown of the chosen standby shows (and is stopped).
		/// </summary>
		[Fact]
		public void ShutdownAfterDownloadsCountsDownOnceTheyAreOver()
		{
			Exception error = null;
			JobsWindow.Run("tester", new string[0], main => {
				try {
					// Menu entries are found by their Name rather than by their displayed text.
					ToolStripMenuItem menu = (ToolStripMenuItem)main.mainMenu.Items.Cast<ToolStripItem>().First(i => i.Name == "miDownload");
					ToolStripItem item = menu.DropDownItems.Cast<ToolStripItem>().First(i => i.Name == "miShutdown");
					Article article = new Article();
					article.MessageID = "<waiting-" + Guid.NewGuid().ToString("N") + "@zalrador.test>";
					article.Subject = "waiting.bin";
					article.Newsgroup = BackendServers.Group;
					// A download for an article with a fresh, unposted message ID, started while
					// paused, stays queued as the pending download that the shutdown choice waits
					// on.
					TaskDownload task = new TaskDownload(article.Newsgroup, "<t@zalrador.test>", "waiting", article);
					AppEvents.SetPauseDownloads(true);
					task.Start();
					NntpApp.forms.ShutdownStartForm start = null;
					// The handler is armed before the click because the dialog is modal:
					// PerformClick returns only after the timer, ticking inside the dialog's loop,
					// picks index 2 and presses OK. The asserts expect index 2 to mean Standby.
					OnForm<NntpApp.forms.ShutdownStartForm>(f => { start = f; ((ComboBox)Field(f, "comboBoxShutdownType")).SelectedIndex = 2; ((Button)Field(f, "buttonOK")).PerformClick(); });
					item.PerformClick();
					Assert.NotNull(start);
					Assert.True(NntpApp.scheduler.ShutdownFinished.Instance.Enabled);
					Assert.Equal(ShutdownMode.Standby, AppConfig.Instance.GetShutdownMode());

					NntpApp.forms.ShutdownCountDownForm countdown = null;
					// The countdown handler is armed first, because cancelling the task and
					// resuming downloads empties the queue, which should bring the countdown up.
					// Its Cancel button is then pressed at once.
					OnForm<NntpApp.forms.ShutdownCountDownForm>(f => { countdown = f; ((Button)Field(f, "ButtonCancel")).PerformClick(); });
					task.Canceled = true;
					AppEvents.SetPauseDownloads(false);
					DateTime end = DateTime.Now.AddSeconds(40);
					// A 40-second poll of its own; DoEvents lets the timer tick and the countdown
					// appear.
					while (countdown == null && DateTime.Now < end) { Application.DoEvents(); Thread.Sleep(20); }
					Assert.NotNull(countdown);
					// Cancel must leave Shutdown false and turn off the shutdown-after-downloads
					// watcher.
					Assert.False(countdown.Shutdown);
					Assert.False(NntpApp.scheduler.ShutdownFinished.Instance.Enabled);
				} catch (Exception e) {
					error = e;
				} finally {
					// Resumes downloads even after a failure, so later tests do not start paused.
					AppEvents.SetPauseDownloads(false);
				}
			});
			if (error != null) throw error;
		}

		/// <summary>A downloaded file is renamed from the download history's context menu.</summary>
		[Fact]
		public void FileOfTheHistoryIsRenamed()
		{
			Exception error = null;
			JobsWindow.Run("tester", new string[0], main => {
				try {
					string folder = Path.Combine(Path.GetTempPath(), "dljob-" + Guid.NewGuid().ToString("N"));
					Directory.CreateDirectory(folder);
					AppConfig.Instance.SetDownloadFolder(folder);
					string file = Path.Combine(folder, "old name.bin");
					// The file is written and added to the history directly, so no real download
					// is needed.
					File.WriteAllText(file, "downloaded");
					DownloadHistory.Instance.AddFile(file);
					JobsWindow.Open(delegate { AppCommandsWindows.Instance.OpenDownloadHistoryTab(); });
					NntpApp.forms.DownloadHistoryPanel panel = (NntpApp.forms.DownloadHistoryPanel)AppCommandsWindows.Instance.GetCurrentTab().Content;
					NntpApp.controls.TableString table = (NntpApp.controls.TableString)Field(panel, "table");
					Assert.True(WaitFor(() => table.Items.Contains(file)));
					table.SetSelectedItem(file);
					// Armed before the menu click because the rename dialog opens modally; it
					// types the new name and presses OK.
					OnForm<NntpApp.forms.RenameFileForm>(f => { ((TextBox)Field(f, "textBoxName")).Text = "new name.bin"; ((Button)Field(f, "buttonOK")).PerformClick(); });
					((ToolStripMenuItem)Field(panel, "miRenameFile")).PerformClick();
					// The content must sit under the new name with the old path gone. The table
					// may update later, hence the wait.
					Assert.Equal("downloaded", File.ReadAllText(Path.Combine(folder, "new name.bin")));
					Assert.False(File.Exists(file));
					Assert.True(WaitFor(() => table.Items.Contains(Path.Combine(folder, "new name.bin"))), "listed under the new name");
				} catch (Exception e) {
					error = e;
				}
			});
			if (error != null) throw error;
		}

		/// <summary>
		/// The program's watch check finds a new thread of a stored watch and shows it in the
		/// watch results tab.
		/// </summary>
		[Fact]
		public void WatchCheckShowsTheNewThreadInTheResultsTab()
		{
			// A ten-character word cut from a GUID makes the watch query, the post's subject and
			// its body match only this run's thread.
			string word = "w" + Guid.NewGuid().ToString("N").Substring(0, 10);
			Exception error = null;
			JobsWindow.Run("tester", new string[0], main => {
				NntpApp.nntp.watch.Watch watch = new NntpApp.nntp.watch.Watch();
				try {
					watch.Name = watch.QueryStr = word;
					watch.Enabled = true;
					watch.MaxResults = 10;
					// Storing the watch is expected to assign WatchID, and the finally deletes the
					// watch only when that ID is positive.
					using (NntpApp.nntp.server.RpcClient rpc = new NntpApp.nntp.server.RpcClient())
						rpc.WatchSet(watch);
					BackendServers.Post("Watched " + word + " - \"" + word + ".txt\" (1/1)", word);
					// An open results tab is closed first, so a non-null Instance below means the
					// check opened it anew.
					if (NntpApp.nntp.watch.WatchResultsForm.Instance != null)
						AppCommandsWindows.Instance.CloseTab(NntpApp.nntp.watch.WatchResultsForm.Instance);
					NntpApp.nntp.watch.WatchResultsForm results = null;
					Assert.True(WaitFor(() => {
						// Each poll runs the private SearchWatches and then pumps events for a
						// second so the tab can show. This repeats for up to WaitFor's 30 seconds.
						typeof(NntpApp.nntp.watch.WatchCheckThread).GetMethod("SearchWatches", BindingFlags.NonPublic | BindingFlags.Instance)
							.Invoke(NntpApp.nntp.watch.WatchCheckThread.Instance, null);
						DateTime end = DateTime.Now.AddSeconds(1);
						while (DateTime.Now < end) { Application.DoEvents(); Thread.Sleep(20); }
						return (results = NntpApp.nntp.watch.WatchResultsForm.Instance) != null;
					}), "results shown");
					Assert.Same(results, AppCommandsWindows.Instance.GetCurrentTab().Content);
					NntpApp.controls.TableWatchResult table = (NntpApp.controls.TableWatchResult)Field(results, "table");
					// The thread title is expected to be the part of the subject before the quoted
					// file name and part count.
					Assert.Contains(table.Items, r => r.Thread.Title == "Watched " + word);
				} catch (Exception e) {
					error = e;
				} finally {
					if (watch.WatchID > 0)
						using (NntpApp.nntp.server.RpcClient rpc = new NntpApp.nntp.server.RpcClient())
							rpc.WatchDelete(watch.WatchID);
				}
			});
			if (error != null) throw error;
		}

		/// <summary>
		/// The PAR2 file of a damaged download, handed from the download history's context menu to
		/// the download wizard, shows as a job in the wizard's tab, which repairs the file.
		/// </summary>
		[Fact]
		public void WizardTabShowsTheJobOfAParFileFromTheHistory()
		{
			string folder = Path.Combine(Path.GetTempPath(), "wizjob-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			byte[] data = new byte[30000];
			// A Random seeded with 7 gives the same 30000 bytes on every run, and the array is
			// kept to compare with the repaired file.
			new Random(7).NextBytes(data);
			string file = Path.Combine(folder, "wizard.bin"), par = Path.Combine(folder, "wizard.par2");
			File.WriteAllBytes(file, data);
			// The par2 tool creates wizard.par2 with 10% redundancy in the folder. Standard output
			// is read to the end before WaitForExit so the redirected pipe cannot fill and stall
			// the tool.
			System.Diagnostics.Process p = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("par2", "create -q -r10 wizard.par2 wizard.bin") {
				UseShellExecute = false, WorkingDirectory = folder, RedirectStandardOutput = true });
			p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			// 100 zero bytes overwrite bytes 700 to 799 after the PAR2 set exists, so the file no
			// longer matches and must be repaired.
			using (FileStream fs = new FileStream(file, FileMode.Open)) {
				fs.Position = 700;
				fs.Write(new byte[100], 0, 100);
			}
			Exception error = null;
			JobsWindow.Run("tester", new string[0], main => {
				try {
					AppConfig.Instance.SetDownloadFolder(folder);
					// Only the .par2 file goes into the history; it is the item handed to the
					// wizard.
					DownloadHistory.Instance.AddFile(par);
					JobsWindow.Open(delegate { AppCommandsWindows.Instance.OpenDownloadHistoryTab(); });
					NntpApp.forms.DownloadHistoryPanel panel = (NntpApp.forms.DownloadHistoryPanel)AppCommandsWindows.Instance.GetCurrentTab().Content;
					NntpApp.controls.TableString history = (NntpApp.controls.TableString)Field(panel, "table");
					Assert.True(WaitFor(() => history.Items.Contains(par)));
					history.SetSelectedItem(par);
					((ToolStripMenuItem)Field(panel, "miAutoDownload")).PerformClick();
					NntpApp.wizard.AutoDownloadTab tab = AppCommandsWindows.Instance.GetCurrentTab().Content as NntpApp.wizard.AutoDownloadTab;
					Assert.NotNull(tab);
					NntpApp.controls.Table<NntpApp.nntp.autodl.DownloadTask> jobs = (NntpApp.controls.Table<NntpApp.nntp.autodl.DownloadTask>)Field(tab, "table");
					NntpApp.nntp.autodl.DownloadTask job = null;
					// Waits for this PAR2 file's job, then for its Finished state; the failure
					// message carries the last state seen.
					Assert.True(WaitFor(() => (job = jobs.Items.Find(t => t.ParFile == par)) != null), "listed");
					Assert.True(WaitFor(() => job.State == NntpApp.nntp.autodl.DownloadState.Finished), "state " + job.State);
					// Finished alone is not enough: the damaged bytes must be restored to the
					// original data.
					Assert.Equal(data, File.ReadAllBytes(file));
					// Removes the job from the shared manager so it does not carry into later
					// tests.
					NntpApp.nntp.autodl.AutoDownloadManager.Instance.RemoveTask(job, false);
				} catch (Exception e) {
					error = e;
				}
			});
			if (error != null) throw error;
		}

		/// <summary>
		/// A speed limit of 1 KB/s set on the settings' speed page holds the download of the
		/// posted three-part file (about 4 KB) to seconds.
		/// </summary>
		[Fact]
		public void SpeedLimitOfTheSettingsSlowsTheDownload()
		{
			Exception error = null;
			JobsWindow.Run("tester", new string[0], main => {
				try {
					string folder = Path.Combine(Path.GetTempPath(), "dljob-" + Guid.NewGuid().ToString("N"));
					Directory.CreateDirectory(folder);
					AppConfig.Instance.Set(NewsServerList.KeyNntpServer, BackendServers.Host);
					AppConfig.Instance.SetNntpPort(BackendServers.NntpPort);
					NewsServerList.Instance.ForceReload();
					NntpApp.config.ConfigForm form = AppSpecific.Instance.CreateConfigForm();
					form.Show();
					// The private SwitchTo shows the download page, which is then found among the
					// form's controls and filled in.
					typeof(NntpApp.config.ConfigForm).GetMethod("SwitchTo", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { NntpApp.nntp.config.ConfigTarget.ConfigNewsDownload });
					ZalraDor.config.ConfigTabDownload page = GroupsJob.Find<ZalraDor.config.ConfigTabDownload>(form);
					((TextBox)Field(page, "textBox_folder")).Text = folder;
					((CheckBox)Field(page, "checkBox_speedlimit")).Checked = true;
					((TextBox)Field(page, "textBox_speedlimit")).Text = "1";
					((ComboBox)Field(page, "comboBox_speedlimitunit")).SelectedIndex = 0;
					// Save must succeed, keep the NNTP port set above and turn the limiter on.
					Assert.True(form.Save(), "saved");
					form.Close();
					Assert.Equal(BackendServers.NntpPort, AppConfig.Instance.GetNntpPort());
					Assert.True(NntpApp.nntp.proxy.SpeedLimitController.Instance.IsEnabled(), "limited");

					string nzb = Path.Combine(folder, "limited.nzb");
					new NewzbinFileCreate().Export(new List<NewzbinFile.NFile> { PostedFile() }, nzb);
					DateTime start = DateTime.Now;
					AppCommandsWindows.Instance.ImportNewzbinFile(nzb);
					Assert.True(WaitFor(() => Directory.GetFiles(folder, "testfile.bin", SearchOption.AllDirectories).Length == 1), "downloaded");
					// With the limit on, the three-segment download must take over 1.5 seconds;
					// the message gives the time it took.
					Assert.True(DateTime.Now - start > TimeSpan.FromSeconds(1.5), "took " + (DateTime.Now - start));
				} catch (Exception e) {
					error = e;
				} finally {
					// The limit is switched off even after a failure, so later downloads run
					// unthrottled.
					AppConfig.Instance.SetSpeedLimitEnabled(false);
				}
			});
			if (error != null) throw error;
		}

		/// <summary>Acts on the next screen of type T that shows (a modal dialog) from within its message loop.</summary>
		private static void OnForm<T>(Action<T> act) where T : Form
		{
			// A WinForms timer ticks on the window's thread even while a modal dialog's loop runs.
			// It polls every 100 ms for a visible T and stops before act, so a loop started by act
			// cannot fire it again.
			System.Windows.Forms.Timer t = new System.Windows.Forms.Timer();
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
			// Reads a private instance field by name; a wrong name makes GetField return null and
			// the GetValue call throw.
			return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		private static NewzbinFile.NFile PostedFile()
		{
			// Describes three yEnc segments of testfile.bin, each listed at 1400 bytes, with
			// message IDs numbered 1 to 3; these IDs are what the download requests.
			NewzbinFile.NFile file = new NewzbinFile.NFile();
			file.Subject = "[1/1] - \"testfile.bin\" yEnc (1/3) 3000";
			file.Poster = "Zalrador Test <test@zalrador.test>";
			file.Groups.Add(BackendServers.Group);
			for (int i = 1; i <= 3; i++) {
				NewzbinFile.NSegment seg = new NewzbinFile.NSegment();
				seg.Number = i;
				seg.Bytes = 1400;
				seg.MessageID = "zalrador-yenc-" + i + "@zalrador.test";
				file.Segments.Add(seg);
			}
			return file;
		}

		private static bool WaitFor(Func<bool> done)
		{
			// Polls for up to 30 seconds, pumping window events between checks, and returns one
			// last check so a condition met at the deadline still counts.
			DateTime end = DateTime.Now.AddSeconds(30);
			while (!done() && DateTime.Now < end) {
				Application.DoEvents();
				Thread.Sleep(20);
			}
			return done();
		}
	}
}
