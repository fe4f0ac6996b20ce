/*
 * Runs the download wizard on a PAR2 set made on the spot. 50000 seeded random bytes are written,
 * a par2 executable found on the PATH creates 10 percent recovery data, and then 200 bytes at
 * offset 1000 are zeroed. The job added for movie.par2 must finish with the file back to its
 * original bytes, and removing the job with true deletes the file.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using NntpApp.nntp.autodl;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>
	/// A job of the download wizard for a PAR2 set whose files are on disk: the damaged file is
	/// found, repaired with par2 and the job finishes.
	/// </summary>
	public class AutoDownloadTests
	{
		[Fact]
		public void JobRepairsTheSetOnDisk()
		{
			WebTestApp.Init();
			AutoDownloadManager.Create();
			AutoDownloadManager.Instance.Initialize();
			string folder = Path.Combine(Path.GetTempPath(), "wizard-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			byte[] data = new byte[50000];
			new Random(3).NextBytes(data);
			string file = Path.Combine(folder, "movie.bin");
			File.WriteAllBytes(file, data);
			Process p = Process.Start(new ProcessStartInfo("par2", "create -q -r10 movie.par2 movie.bin") {
				UseShellExecute = false, WorkingDirectory = folder, RedirectStandardOutput = true });
			// Standard output is read to the end before waiting, so a full pipe cannot stall par2
			// before it exits.
			p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			using (FileStream fs = new FileStream(file, FileMode.Open)) {
				fs.Position = 1000;
				fs.Write(new byte[200], 0, 200);
			}

			Assert.True(AutoDownloadManager.Instance.AddTask(Path.Combine(folder, "movie.par2"), null, 0, null, false));
			// A second add of the same PAR2 file is refused.
			Assert.False(AutoDownloadManager.Instance.AddTask(Path.Combine(folder, "movie.par2"), null, 0, null, false));
			DownloadTask task = AutoDownloadManager.Instance.GetTasks().Find(t => t.ParFile == Path.Combine(folder, "movie.par2"));
			// Polls up to 300 times at 100 ms, about 30 seconds, and stops early on Error as well
			// as Finished, so a failed job fails the assertion below at once.
			for (int i = 0; i < 300 && task.State != DownloadState.Finished && task.State != DownloadState.Error; i++)
				Thread.Sleep(100);

			Assert.Equal(DownloadState.Finished, task.State);
			Assert.Equal("movie", task.Name);
			Assert.Equal(100, task.CompletePercent);
			Assert.Equal(data, File.ReadAllBytes(file));
			AutoDownloadManager.Instance.RemoveTask(task, true);
			Assert.False(File.Exists(file));
			Directory.Delete(folder, true);
		}
	}
}
