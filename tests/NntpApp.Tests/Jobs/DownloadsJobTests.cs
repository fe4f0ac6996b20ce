using System;
using System.Collections.Generic;
using System.IO;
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
			Exception error = null;
			JobsWindow.Run("tester", new string[0], delegate(ZalraDor.forms.ZalraDorForm main) {
				try {
					string folder = Path.Combine(Path.GetTempPath(), "dljob-" + Guid.NewGuid().ToString("N"));
					Directory.CreateDirectory(folder);
					AppConfig.Instance.Set(NewsServerList.KeyNntpServer, BackendServers.Host);
					AppConfig.Instance.SetNntpPort(BackendServers.NntpPort);
					NewsServerList.Instance.ForceReload();
					AppConfig.Instance.SetDownloadFolder(folder);
					string nzb = Path.Combine(Path.GetTempPath(), "dljob-" + Guid.NewGuid().ToString("N") + ".nzb");
					new NewzbinFileCreate().Export(new List<NewzbinFile.NFile> { PostedFile() }, nzb);

					AppEvents.TogglePauseDownloads();
					try {
						JobsWindow.Open(delegate { AppCommandsWindows.Instance.ImportNewzbinFile(nzb); });
						Assert.True(WaitFor(() => TaskManager.Instance.GetVisibleTasks().Exists(t => t.QueueText == PostedFile().Subject)));
						JobsWindow.Open(delegate { AppCommandsWindows.Instance.OpenQueueTab(); });
						Assert.IsType<NntpApp.forms.QueuePanel>(AppCommandsWindows.Instance.GetCurrentTab().Content);
						Thread.Sleep(1000);
						Assert.Empty(Directory.GetFiles(folder, "testfile.bin", SearchOption.AllDirectories));
					} finally {
						AppEvents.TogglePauseDownloads();
					}
					Assert.True(WaitFor(() => Directory.GetFiles(folder, "testfile.bin", SearchOption.AllDirectories).Length == 1));
					string file = Directory.GetFiles(folder, "testfile.bin", SearchOption.AllDirectories)[0];
					Assert.True(WaitFor(() => DownloadHistory.Instance.GetAllFiles(true).Contains(file)));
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

		private static NewzbinFile.NFile PostedFile()
		{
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
			DateTime end = DateTime.Now.AddSeconds(30);
			while (!done() && DateTime.Now < end) {
				Application.DoEvents();
				Thread.Sleep(20);
			}
			return done();
		}
	}
}
