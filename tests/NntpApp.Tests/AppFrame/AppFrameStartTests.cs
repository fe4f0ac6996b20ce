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
