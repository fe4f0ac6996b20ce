using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NntpApp.nntp;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>
	/// Job 7, after the download: opening the PAR2 set of a file with a missing part (as the
	/// download history does) shows the repair screen, whose repair button mends the file with
	/// par2; opening the first piece of a split file shows the join screen, whose OK joins the
	/// pieces; an NFO file opens in the NFO viewer.
	/// </summary>
	public class AfterDownloadJobTests
	{
		[Fact]
		public void ParSetIsRepairedSplitFileJoinedNfoShown()
		{
			string folder = Path.Combine(Path.GetTempPath(), "afterdl-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			byte[] data = new byte[40000];
			new Random(5).NextBytes(data);
			File.WriteAllBytes(Path.Combine(folder, "movie.bin"), data);
			Process p = Process.Start(new ProcessStartInfo("par2", "create -q -r10 movie.par2 movie.bin") {
				UseShellExecute = false, WorkingDirectory = folder, RedirectStandardOutput = true });
			p.StandardOutput.ReadToEnd();
			p.WaitForExit();
			using (FileStream fs = new FileStream(Path.Combine(folder, "movie.bin"), FileMode.Open)) {
				fs.Position = 500;
				fs.Write(new byte[100], 0, 100);
			}
			// written as a download with a missing part is
			File.Move(Path.Combine(folder, "movie.bin"), Path.Combine(folder, "movie.bin.incomplete"));
			File.WriteAllBytes(Path.Combine(folder, "split.dat.001"), new byte[] { 1, 2, 3 });
			File.WriteAllBytes(Path.Combine(folder, "split.dat.002"), new byte[] { 4, 5 });
			File.WriteAllText(Path.Combine(folder, "release.nfo"), "release notes");

			Exception error = null;
			JobsWindow.Run("tester", new string[0], delegate(ZalraDor.forms.ZalraDorForm main) {
				try {
					Assert.True(AppCommandsWindows.Instance.OpenFile(Path.Combine(folder, "movie.par2"), false, null, null));
					Button repair = null;
					Assert.True(WaitFor(() => (repair = Field<Button>(FindForm<NntpApp.par.Par2RepairForm>(), "buttonRepair")) != null && repair.Enabled), "repair offered");
					repair.PerformClick();
					Assert.True(WaitFor(() => File.Exists(Path.Combine(folder, "movie.bin")) && data.Length == new FileInfo(Path.Combine(folder, "movie.bin")).Length
						&& Convert.ToBase64String(data) == Convert.ToBase64String(File.ReadAllBytes(Path.Combine(folder, "movie.bin")))), "repaired");
					// the file's row follows the repair
					NntpApp.controls.TableFileDescription rows = Field<NntpApp.controls.TableFileDescription>(FindForm<NntpApp.par.Par2RepairForm>(), "table");
					Assert.True(WaitFor(() => rows.Items.Count == 1 && rows.Items[0].Status == NntpApp.par.FileStatus.Complete), "row complete");
					FindForm<NntpApp.par.Par2RepairForm>().Close();

					// opened as a double click in the Files list does
					AppCommandsWindows.Instance.OpenFile(Path.Combine(folder, "split.dat.001"), false, null, null);
					Form join = FindForm<NntpApp.nntp.rar.JoinFilesForm>();
					Assert.NotNull(join);
					Field<Button>(join, "buttonOK").PerformClick();
					Assert.True(WaitFor(() => File.Exists(Path.Combine(folder, "split.dat")) && new FileInfo(Path.Combine(folder, "split.dat")).Length == 5), "joined");
					Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, File.ReadAllBytes(Path.Combine(folder, "split.dat")));

					Assert.Contains("NfoViewer", JobsWindow.Open(delegate {
						AppCommandsWindows.Instance.OpenFile(Path.Combine(folder, "release.nfo"), false, null, null); }));
				} catch (Exception e) {
					error = e;
				}
			});
			Directory.Delete(folder, true);
			if (error != null) throw error;
		}

		/// <summary>
		/// The Files list holds the files in the download folder: none for a download's
		/// .incomplete file renamed at once, and the files that the repair and the join screen write.
		/// </summary>
		[Fact]
		public void FilesListHoldsWhatIsInTheDownloadFolder()
		{
			string folder = Path.Combine(Path.GetTempPath(), "afterdl-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			Exception error = null;
			JobsWindow.Run("tester", new string[0], delegate(ZalraDor.forms.ZalraDorForm main) {
				try {
					AppConfig.Instance.SetDownloadFolder(folder);
					JobsWindow.Open(delegate { AppCommandsWindows.Instance.OpenDownloadHistoryTab(); });
					// written as downloads are, then a set with parts damaged and one .incomplete
					string[] parts = { "a.bin", "b.bin", "c.bin", "d.bin" };
					foreach (string name in parts.Concat(new[] { "split.dat.001", "split.dat.002" }).Concat(Enumerable.Range(0, 10).Select(i => i + ".txt"))) {
						File.WriteAllText(Path.Combine(folder, name + ".incomplete"), name);
						File.Move(Path.Combine(folder, name + ".incomplete"), Path.Combine(folder, name));
					}
					Process.Start(new ProcessStartInfo("par2", "create -qq -r100 -s4 set.par2 " + string.Join(" ", parts)) { UseShellExecute = false, WorkingDirectory = folder }).WaitForExit();
					foreach (string name in new[] { "a.bin", "c.bin", "d.bin" }) File.WriteAllText(Path.Combine(folder, name), "x.bin");
					File.Move(Path.Combine(folder, "b.bin"), Path.Combine(folder, "b.bin.incomplete"));

					AppCommandsWindows.Instance.OpenFile(Path.Combine(folder, "set.par2"), false, null, null);
					Button repair = null;
					Assert.True(WaitFor(() => (repair = Field<Button>(FindForm<NntpApp.par.Par2RepairForm>(), "buttonRepair")) != null && repair.Enabled), "repair offered");
					repair.PerformClick();
					Assert.True(WaitFor(() => parts.All(n => File.Exists(Path.Combine(folder, n)) && File.ReadAllText(Path.Combine(folder, n)) == n)), "repaired");
					FindForm<NntpApp.par.Par2RepairForm>().Close();
					AppCommandsWindows.Instance.OpenFile(Path.Combine(folder, "split.dat.001"), false, null, null);
					Field<Button>(FindForm<NntpApp.nntp.rar.JoinFilesForm>(), "buttonOK").PerformClick();
					Assert.True(WaitFor(() => FindForm<NntpApp.nntp.rar.JoinFilesForm>() == null && File.Exists(Path.Combine(folder, "split.dat"))), "joined");

					Func<string> listed = () => string.Join(" ", DownloadHistory.Instance.GetAllFiles(false).Where(f => f.StartsWith(folder)).OrderBy(f => f));
					Func<string> onDisk = () => string.Join(" ", Directory.GetFiles(folder).OrderBy(f => f));
					Assert.True(WaitFor(() => listed() == onDisk()), listed() + " / " + onDisk());
				} catch (Exception e) {
					error = e;
				}
			});
			Directory.Delete(folder, true);
			if (error != null) throw error;
		}

		/// <summary>
		/// An encrypted RAR archive opened as the download history does asks for its password; a
		/// wrong one fails and is not kept, so opening it again asks again. (The test's
		/// own encrypted archive is refused by unar whatever the password, so any password is wrong.)
		/// </summary>
		[Fact]
		public void EncryptedRarAsksAgainAfterAWrongPassword()
		{
			string folder = Path.Combine(Path.GetTempPath(), "afterdl-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			string archive = Path.Combine(folder, "secret.rar");
			File.WriteAllBytes(archive, (byte[])typeof(UnrarTests).GetMethod("MakeRar", BindingFlags.NonPublic | BindingFlags.Static)
				.Invoke(null, new object[] { "secret.txt", System.Text.Encoding.ASCII.GetBytes("hello rar world\n"), "right" }));
			Exception error = null;
			JobsWindow.Run("tester", new string[0], delegate(ZalraDor.forms.ZalraDorForm main) {
				try {
					int asked = 0;
					System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer();
					answer.Interval = 100;
					answer.Tick += delegate {
						foreach (Form f in new System.Collections.Generic.List<Form>(System.Linq.Enumerable.Cast<Form>(Application.OpenForms))) {
							if (f is NntpApp.nntp.rar.UnRarPasswordForm && f.Visible) {
								asked++;
								Field<TextBox>(f, "password").Text = "wrong";
								Field<Button>(f, "ok").PerformClick();
							} else if (f.GetType().Name == "MessageBoxForm") {
								f.Close();
							}
						}
					};
					answer.Start();
					try {
						for (int i = 1; i <= 2; i++) {
							AppCommandsWindows.Instance.OpenArchive(archive);
							Assert.True(WaitFor(() => asked == i && FindForm<NntpApp.nntp.rar.UnRarForm>() == null), "asked " + i);
						}
					} finally {
						answer.Stop();
					}
				} catch (Exception e) {
					error = e;
				}
			});
			Directory.Delete(folder, true);
			if (error != null) throw error;
		}

		private static T Field<T>(object o, string name) where T : class
		{
			return o == null ? null : (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		private static T FindForm<T>() where T : Form
		{
			foreach (Form f in Application.OpenForms)
				if (f is T) return (T)f;
			return null;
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
