using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using NntpApp.nntp;
using NntpApp.nntp.newzbin;
using NntpApp.task;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>
	/// The download queue: a download fetches the parts of a post from the news server
	/// (scripts/newsserver.sh, found through the settings) and joins them into the file; while the
	/// downloads or the task are paused nothing starts, and a canceled task leaves the queue.
	/// </summary>
	public class TaskDownloadTests
	{
		/// <summary>
		/// The lock is static and shared by every instance. Each test holds it so that no two tests
		/// change the singleton settings or the queue at once.
		/// </summary>
		private static readonly object sync = new object();

		private static void Init()
		{
			WebTestApp.Init();
			AppConfig.Instance.Set(NewsServerList.KeyNntpServer, "127.0.0.1");
			// If NNTP_PORT is unset the port is 11119; a value that is not a number throws here.
			AppConfig.Instance.SetNntpPort(int.Parse(Environment.GetEnvironmentVariable("NNTP_PORT") ?? "11119"));
			AppConfig.Instance.SetNntpConnections(2);
			// Both folder options are off, so the file lands directly in the download folder, as
			// the assertion on DownloadFile expects.
			AppConfig.Instance.SetDownloadFolderNewsgroup(false);
			AppConfig.Instance.SetDownloadFolderGarnefen(false);
		}

		private static Task WaitFinished(Task task, int seconds)
		{
			// Subscribes before the visibility check, so a finish between the check and the wait
			// still sets the event.
			ManualResetEvent done = new ManualResetEvent(false);
			TaskManager.TaskFinishedHandler h = delegate(Task t) { if (t == task) done.Set(); };
			TaskManager.Instance.TaskFinished += h;
			try {
				// A task that has already left the visible list counts as finished. Otherwise null
				// marks a timeout; for example, 30 seconds waits 30000 ms.
				if (!TaskManager.Instance.GetVisibleTasks().Contains(task)) return task;
				return done.WaitOne(seconds * 1000) ? task : null;
			} finally {
				// Removing the handler keeps it from firing for tasks of later tests.
				TaskManager.Instance.TaskFinished -= h;
			}
		}

		[Fact]
		public void DownloadJoinsThePartsIntoTheFile()
		{
			lock (sync) {
				Init();
				string group = Environment.GetEnvironmentVariable("NNTP_GROUP") ?? "alt.binaries.test.zalrador";
				string folder = Path.Combine(Path.GetTempPath(), "dl-" + Guid.NewGuid().ToString("N"));
				AppConfig.Instance.SetDownloadFolder(folder);
				ArticleMultipart file = new ArticleMultipart();
				file.Subject = "[1/1] - \"testfile.bin\" yEnc (1/3) 3000";
				file.Newsgroup = group;
				file.TotalParts = 3;
				for (int i = 1; i <= 3; i++) {
					Article part = new Article();
					// The test expects the server to carry these three message IDs, each a
					// 1400-byte part of the 3000-byte file.
					part.MessageID = "<zalrador-yenc-" + i + "@zalrador.test>";
					part.Subject = "[1/1] - \"testfile.bin\" yEnc (" + i + "/3) 3000";
					part.Newsgroup = group;
					part.Size = 1400;
					file.Add(part, i);
				}

				List<Task> created = new List<Task>();
				TaskManager.TaskCreatedListHandler h = delegate(List<Task> list) { created.AddRange(list); };
				TaskManager.Instance.TaskCreatedList += h;
				try {
					// The handler is removed in finally, so a throwing Run does not leave it
					// attached.
					new TaskDownload(group, "<thread@zalrador.test>", "test thread", new List<Article> { file }, true).Run();
				} finally {
					TaskManager.Instance.TaskCreatedList -= h;
				}
				// Exactly one task must be created for the one multipart file.
				TaskDownload task = (TaskDownload)Assert.Single(created);
				Assert.NotNull(WaitFinished(task, 30));

				Assert.Null(task.Error);
				Assert.Equal(100, task.Progress);
				Assert.Equal(Path.Combine(folder, "testfile.bin"), file.DownloadFile);
				Assert.Equal(ExpectedTestFile(), File.ReadAllBytes(file.DownloadFile));
				Directory.Delete(folder, true);
			}
		}

		private static byte[] ExpectedTestFile()
		{
			byte[] expected = new byte[3000];
			// Example: i = 300 gives (2100 + 1) % 256 = 53.
			for (int i = 0; i < expected.Length; i++) expected[i] = (byte)((i * 7 + i / 256) % 256);
			return expected;
		}

		[Fact]
		public void ImportedNzbIsDownloaded()
		{
			lock (sync) {
				Init();
				string group = Environment.GetEnvironmentVariable("NNTP_GROUP") ?? "alt.binaries.test.zalrador";
				string folder = Path.Combine(Path.GetTempPath(), "nzb-" + Guid.NewGuid().ToString("N"));
				Directory.CreateDirectory(folder);
				AppConfig.Instance.SetDownloadFolder(folder);
				NewzbinFile.NFile file = new NewzbinFile.NFile();
				file.Subject = "[1/1] - \"testfile.bin\" yEnc (1/3) 3000";
				file.Poster = "Zalrador Test <test@zalrador.test>";
				file.Groups.Add(group);
				for (int i = 1; i <= 3; i++) {
					NewzbinFile.NSegment seg = new NewzbinFile.NSegment();
					seg.Number = i;
					seg.Bytes = 1400;
					// The segment IDs here have no angle brackets, unlike the article IDs above.
					seg.MessageID = "zalrador-yenc-" + i + "@zalrador.test";
					file.Segments.Add(seg);
				}
				string nzb = Path.Combine(folder, "import.nzb");
				new NewzbinFileCreate().Export(new List<NewzbinFile.NFile> { file }, nzb);

				List<Task> created = new List<Task>();
				TaskManager.TaskCreatedListHandler h = delegate(List<Task> list) { created.AddRange(list); };
				TaskManager.Instance.TaskCreatedList += h;
				try {
					NewzbinFile loaded = new NewzbinFile();
					loaded.Load(nzb);
					// Import goes through the same TaskCreatedList event as a direct download.
					NewzbinUtil.ImportNewzbinFiles(loaded.Files, nzb);
				} finally {
					TaskManager.Instance.TaskCreatedList -= h;
				}
				TaskDownload task = (TaskDownload)Assert.Single(created);
				Assert.NotNull(WaitFinished(task, 30));
				Assert.Null(task.Error);
				Assert.Equal(ExpectedTestFile(), File.ReadAllBytes(task.GetArticle().DownloadFile));
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void MovedTasksGoToTheTopOrBottomOfTheQueue()
		{
			lock (sync) {
				Init();
				// With downloads paused, none of the three starts, so all stay queued while they
				// are moved.
				AppEvents.SetPauseDownloads(true);
				List<Task> tasks = new List<Task>();
				try {
					for (int i = 0; i < 3; i++) {
						Article a = new Article();
						a.MessageID = "<order-" + i + "-" + Guid.NewGuid().ToString("N") + "@zalrador.test>";
						a.Subject = "order" + i;
						a.Newsgroup = "alt.binaries.test.zalrador";
						TaskDownload t = new TaskDownload(a.Newsgroup, "<t@zalrador.test>", "order", a);
						t.Start();
						tasks.Add(t);
					}
					// Moving task 2 to the top and task 0 to the bottom turns the order 0, 1, 2
					// into 2, 1, 0. FindAll drops tasks of other tests.
					TaskDownloadScheduler.Instance.MoveTasks(new List<Task> { tasks[2] }, true);
					TaskDownloadScheduler.Instance.MoveTasks(new List<Task> { tasks[0] }, false);
					List<Task> queue = TaskManager.Instance.GetVisibleTasks().FindAll(t => tasks.Contains(t));
					Assert.Equal(new[] { tasks[2], tasks[1], tasks[0] }, queue.ToArray());
				} finally {
					// Canceling in finally empties the queue even after a failed assert; the wait
					// below checks that each task leaves.
					foreach (Task t in tasks) t.Canceled = true;
					AppEvents.SetPauseDownloads(false);
				}
				foreach (Task t in tasks) Assert.NotNull(WaitFinished(t, 10));
			}
		}

		[Fact]
		public void PausedDownloadWaitsAndCanceledLeavesTheQueue()
		{
			lock (sync) {
				Init();
				Article article = new Article();
				article.MessageID = "<paused-" + Guid.NewGuid().ToString("N") + "@zalrador.test>";
				article.Subject = "paused.bin";
				article.Newsgroup = "alt.binaries.test.zalrador";
				TaskDownload task = new TaskDownload(article.Newsgroup, "<t@zalrador.test>", "paused", article);
				AppEvents.SetPauseDownloads(true);
				try {
					task.Start();
					// 1.5 s gives the scheduler time to start the task if the pause were ignored;
					// DateStarted at MinValue means it never started.
					Thread.Sleep(1500);
					Assert.Equal(DateTime.MinValue, task.DateStarted);
					Assert.Contains(task, TaskManager.Instance.GetVisibleTasks());
					// A waiting download keeps "downloads finished" (shutdown after downloads) off.
					Assert.False(TaskDownloadScheduler.Instance.NoTasksRunning());

					// The task's own pause holds it when the downloads resume.
					task.Paused = true;
					// With the global pause lifted, only task.Paused holds the task, and
					// NoTasksRunning now reports true.
					AppEvents.SetPauseDownloads(false);
					Thread.Sleep(1500);
					Assert.Equal(DateTime.MinValue, task.DateStarted);
					Assert.True(TaskDownloadScheduler.Instance.NoTasksRunning());

					// A canceled task must finish, leave the visible list and still never have
					// started.
					task.Canceled = true;
					Assert.NotNull(WaitFinished(task, 10));
					Assert.DoesNotContain(task, TaskManager.Instance.GetVisibleTasks());
					Assert.Equal(DateTime.MinValue, task.DateStarted);
				} finally {
					AppEvents.SetPauseDownloads(false);
				}
			}
		}
	}
}
