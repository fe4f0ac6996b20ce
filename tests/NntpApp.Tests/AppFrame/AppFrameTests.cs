using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using NntpApp.nntp;
using NntpApp.nntp.proxy;
using NntpApp.nntp.scheduler;
using NntpApp.util;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>
	/// The program's frame: settings kept in the configuration folder, events, the language and
	/// the command line. Each test gets its own configuration folder (NNTPAPP_CFGPATH).
	/// </summary>
	public class AppFrameTests : IDisposable
	{
		private readonly string cfg;

		public AppFrameTests()
		{
			cfg = Path.Combine(Path.GetTempPath(), "appframe-" + Guid.NewGuid().ToString("N"));
			Environment.SetEnvironmentVariable(Program.CfgPathVariable, cfg);
			AppConfig.Instance.Init();
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable(Program.CfgPathVariable, null);
			try { Directory.Delete(cfg, true); } catch (IOException) { }
		}

		[Fact]
		public void SettingsAreSavedAndLoadedBack()
		{
			Assert.Equal(cfg, Program.CfgPath);
			AppConfig c = AppConfig.Instance;
			c.SetLogin("user1", "secret");
			c.SetWebserverPort(8123);
			c.SetFilterErotic(false);
			c.Set("win.disclaimerHeight", 95);
			c.ProxyConfig.ProxyServer = "proxy.local";
			c.ProxyConfig.ProxyPort = 3128;
			c.SaveProxyConfig();
			SchedulerAction action = new SchedulerAction();
			action.Time = 90;
			action.Action = SchedulerAction.ACTION_STANDBY;
			action.Enabled = false;
			c.SetSchedulerActions(new List<SchedulerAction> { action });
			c.Save();
			Assert.True(File.Exists(Path.Combine(cfg, AppConfig.FileName)));

			// changed in memory only, then read back from the file
			c.SetWebserverPort(1);
			c.SetLogin("other");
			c.Init();

			Assert.Equal("user1", c.GetLogin());
			Assert.Equal("secret", c.GetPassword());
			Assert.Equal(8123, c.GetWebserverPort());
			Assert.False(c.GetFilterErotic());
			Assert.Equal(95, c.GetInt("win.disclaimerHeight", 80));
			Assert.Equal("proxy.local", c.ProxyConfig.ProxyServer);
			Assert.Equal(3128, c.ProxyConfig.ProxyPort);
			SchedulerAction read = Assert.Single(c.GetSchedulerActions());
			Assert.Equal(90, read.Time);
			Assert.Equal(SchedulerAction.ACTION_STANDBY, read.Action);
			Assert.False(read.Enabled);
		}

		[Fact]
		public void UnsetSettingsGiveTheirDefaults()
		{
			AppConfig c = AppConfig.Instance;
			Assert.False(c.IsAccountConfigured);
			Assert.Equal(119, c.GetNntpPort());
			Assert.True(c.GetConfirmExit());
			Assert.Equal(-1, c.GetInt("windows.width", -1));
			Assert.Equal(ShutdownMode.Exit, c.GetShutdownMode());
		}

		[Fact]
		public void AccountCountsAsTrialWithoutFlatrateUntilTheCheckSaysOtherwise()
		{
			AppConfig c = AppConfig.Instance;
			c.SetLogin("user1", "pw");
			c.SetBool("FlatrateActivated", true);
			Assert.True(c.IsAccountConfigured);
			Assert.True(c.IsTrialAccount);
			Assert.False(c.GetFlatrateActivated());

			c.SetBool(AppConfig.KeyAccountTrial, false);
			c.SetBool(AppConfig.KeyAccountFlatrate, true);
			Assert.False(c.IsTrialAccount);
			Assert.True(c.GetFlatrateActivated());

			// another account is unknown again
			c.SetLogin("user2");
			Assert.True(c.IsTrialAccount);
			Assert.False(c.GetFlatrateActivated());
		}

		[Fact]
		public void LogWritesToItsWritersAndTracesOnlyChosenTopics()
		{
			string file = Path.Combine(cfg, "log.txt");
			AppLogWriterToFile writer = new AppLogWriterToFile(file);
			AppLog.Writers.Add(writer);
			AppLog.Masks.Add("appframe-on");
			try {
				AppLog.Log("plain line");
				AppLog.Trace("appframe-on", "traced line");
				AppLog.Trace("appframe-off", "hidden line");
				AppLog.Log("failed", new InvalidOperationException("boom"));
				AppLog.FlushLogFile();
			} finally {
				AppLog.Writers.Remove(writer);
				AppLog.Masks.Remove("appframe-on");
			}
			string text;
			using (StreamReader reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
				text = reader.ReadToEnd();
			Assert.Contains("plain line", text);
			Assert.Contains("[appframe-on] traced line", text);
			Assert.DoesNotContain("hidden line", text);
			Assert.Contains("failed: System.InvalidOperationException: boom", text);
		}

		[Fact]
		public void EventsReachTheirSubscribers()
		{
			List<bool> pauses = new List<bool>();
			List<string> files = new List<string>();
			PauseChangedHandler onPause = delegate(bool p) { pauses.Add(p); };
			FileDownloadedHandler onFile = delegate(string f) { files.Add(f); };
			AppEvents.PauseChanged += onPause;
			AppEvents.FileDownloaded += onFile;
			try {
				AppEvents.SetPauseDownloads(true);
				Assert.True(AppEvents.IsPaused);
				AppEvents.TogglePauseDownloads();
				Assert.False(AppEvents.IsPaused);
				AppEvents.FireFileDownloaded("a.bin");
			} finally {
				AppEvents.PauseChanged -= onPause;
				AppEvents.FileDownloaded -= onFile;
			}
			AppEvents.FireFileDownloaded("b.bin");

			Assert.Equal(new List<bool> { true, false }, pauses);
			Assert.Equal(new List<string> { "a.bin" }, files);
		}

		[Fact]
		public void InitRunsTheAddedFunctionsInOrderPastAFailingOne()
		{
			List<int> order = new List<int>();
			AppEvents.AddInitFunctions(new ThreadStart[] {
				delegate { order.Add(1); },
				delegate { throw new InvalidOperationException("step 2"); },
			});
			AppEvents.Init(delegate { order.Add(3); });
			AppEvents.Init();

			Assert.Equal(new List<int> { 1, 3 }, order);
		}

		[Theory]
		[InlineData("", false, false, false)]
		[InlineData("chatadmin,upload", false, true, true)]
		[InlineData("Admin", true, true, true)]
		public void AccountModeGivesItsRights(string mode, bool admin, bool chatAdmin, bool upload)
		{
			Program.SetAdminPermissions(mode);
			Assert.Equal(admin, Program.IsAdmin);
			Assert.Equal(chatAdmin, Program.IsChatAdmin);
			Assert.Equal(upload, Program.UploadAllowed);
			Program.SetAdminPermissions("");
		}

		[Fact]
		public void SecondInstanceGetsNoMutex()
		{
			Assert.True(Program.CreateMutex());
			Assert.False(Program.CreateMutex());
			Program.ReleaseMutex();
			Assert.True(Program.CreateMutex());
			Program.ReleaseMutex();
		}
	}

	/// <summary>
	/// Texts and images shipped with the program, read from a resources folder of the test's own.
	/// </summary>
	public class AppFrameResourceTests : IDisposable
	{
		private readonly string appPath = Program.AppPath;
		private readonly string dir = Path.Combine(Path.GetTempPath(), "appframe-res-" + Guid.NewGuid().ToString("N"));
		private readonly CultureInfo culture = Thread.CurrentThread.CurrentUICulture;

		public AppFrameResourceTests()
		{
			Directory.CreateDirectory(Path.Combine(dir, "resources", "strings"));
			File.WriteAllText(Path.Combine(dir, "resources", "strings", "en.txt"), "Cancel=Cancel\n[Dialog]\nTitle=Dialog title\n");
			File.WriteAllText(Path.Combine(dir, "resources", "strings", "de.txt"), "# utf-8\nCancel=Abbrechen\n");
			Program.AppPath = dir;
			ResourceData.Initialize();
			XResourceLoader.Initialize();
		}

		public void Dispose()
		{
			Thread.CurrentThread.CurrentUICulture = culture;
			Program.AppPath = appPath;
			ResourceData.Initialize();
			XResourceLoader.Initialize();
			try { Directory.Delete(dir, true); } catch (IOException) { }
		}

		[Fact]
		public void TextsComeFromTheLanguageOfTheThread()
		{
			Thread.CurrentThread.CurrentUICulture = new CultureInfo("de");
			XResource res = new XResource("Dialog");
			Assert.Equal("Abbrechen", res.Cancel);
			Assert.Equal("Dialog title", res.Title);
			Assert.Equal("no.such.key", res["no.such.key"]);
			Assert.Null(res.GetStringNull("no.such.key"));
			Assert.Equal("Title", new XResource("Other").Title);
		}

		[Fact]
		public void MissingArtIsABlankImage()
		{
			Image image = new ImageObject("no_such_art.png").Image;
			Assert.NotNull(image);
			Assert.Equal(new Size(16, 16), image.Size);
			Assert.Null(ResourceData.Instance.GetData("no_such_icon.ico"));
		}
	}
}
