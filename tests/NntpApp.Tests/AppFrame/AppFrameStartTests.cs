using System;
using System.IO;
using NntpApp.nntp;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>
	/// The start: the language and the command line, through the edition's app class.
	/// </summary>
	public class AppFrameStartTests : IDisposable
	{
		private readonly string cfg;

		public AppFrameStartTests()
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

		[Theory]
		[InlineData("-lang=de", "de")]
		[InlineData("file.nzb -lang=FRx", "fr")]
		[InlineData("-lang=br", "pt")]
		[InlineData("-lang=dk", "da")]
		[InlineData("-lang=xx", "en")]
		[InlineData("-lang=d", "en")]
		[InlineData("", "en")]
		public void LanguageComesFromTheCommandLine(string cmdline, string language)
		{
			Settings.InitLanguage("en");
			new ZalraDor.AppSpecificZalraDor().SetDefaultSettings(cmdline);
			Assert.Equal(language, Settings.Language);
		}

		[Fact]
		public void SavedLanguageWinsOverTheCommandLineAfterTheFirstStart()
		{
			AppSpecific app = new ZalraDor.AppSpecificZalraDor();
			app.SetDefaultSettings("-lang=de");
			app.InitConfig();
			Assert.Equal("de", AppConfig.Instance.GetLanguage());

			app.SetDefaultSettings("-lang=fr");
			app.InitConfig();
			Assert.Equal("de", Settings.Language);
		}

		/// <summary>
		/// The start reads the partner file partner.cfg beside the program: a Newsport partner (type
		/// "t") keeps its settings in a folder of its own name.
		/// </summary>
		[Fact]
		public void StartReadsThePartnerFileBesideTheProgram()
		{
			string app = Path.Combine(cfg, "app"), home = Path.Combine(cfg, "home");
			Directory.CreateDirectory(app);
			string bin = Path.GetDirectoryName(typeof(AppFrameStartTests).Assembly.Location);
			System.Diagnostics.Process.Start("cp", "-r \"" + bin + "/.\" \"" + app + "\"").WaitForExit();
			File.WriteAllText(Path.Combine(app, "partner.cfg"), "123456\nt\n");
			System.Diagnostics.ProcessStartInfo start = new System.Diagnostics.ProcessStartInfo("mono", "\"" + Path.Combine(app, "NntpApp.exe") + "\"");
			start.UseShellExecute = false;
			start.EnvironmentVariables.Remove(Program.CfgPathVariable);
			start.EnvironmentVariables["XDG_CONFIG_HOME"] = home;
			using (System.Diagnostics.Process program = System.Diagnostics.Process.Start(start)) {
				try {
					DateTime end = DateTime.Now.AddSeconds(90);
					while (!Directory.Exists(Path.Combine(home, "Newsport")) && !Directory.Exists(Path.Combine(home, "ZalraDor")) && !program.HasExited && DateTime.Now < end)
						System.Threading.Thread.Sleep(200);
					Assert.True(Directory.Exists(Path.Combine(home, "Newsport")));
				} finally {
					if (!program.HasExited) program.Kill();
				}
			}
		}

		[Fact]
		public void CommandLineIsJoinedAndHandedOn()
		{
			Assert.Equal("x.nzb -lang=de", Program.GetCommandLineParam(new string[] { "x.nzb", "-lang=de" }));
			Assert.Equal("", Program.GetCommandLineParam(new string[0]));

			// no program runs that could take them, so the commands wait for the main window
			Program.ProcessCommandLine("--unknown");
			Program.ProcessCommandLine("missing.nzb");
			Assert.False(ZalraDorController.Instance.HasQueuedCommands);
			Program.ProcessCommandLine("--standby");
			Assert.True(ZalraDorController.Instance.HasQueuedCommands);
		}
	}
}
