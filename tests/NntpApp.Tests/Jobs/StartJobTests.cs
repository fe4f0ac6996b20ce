using System;
using System.IO;
using System.Linq;
using NntpApp.nntp;
using NntpApp.util;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>Job 1: the start shows the window with its tabs, the tray icon, and runs the command line.</summary>
	public class StartJobTests
	{
		[Fact]
		public void WindowShowsItsTabsTrayIconAndTheNzbOfTheCommandLine()
		{
			string nzb = Path.Combine(Path.GetTempPath(), "jobsframe-start.nzb");
			File.WriteAllText(nzb, "<?xml version=\"1.0\"?>\n<nzb xmlns=\"http://www.newzbin.com/DTD/2003/nzb\"><file poster=\"a@b\" date=\"1\" subject=\"start.bin (1/1)\">"
				+ "<groups><group>" + BackendServers.Group + "</group></groups><segments><segment bytes=\"10\" number=\"1\">start@test</segment></segments></file></nzb>\n");
			bool tabs = false, tray = false, restored = false, queued = false;
			NntpApp.task.TaskManager.TaskCreatedListHandler created = list => queued |= list.Any(t => t.QueueText != null && t.QueueText.Contains("start.bin"));
			NntpApp.task.TaskManager.Instance.TaskCreatedList += created;
			NntpApp.task.TaskManager.Instance.TaskCreated += t => created(new System.Collections.Generic.List<NntpApp.task.Task> { t });
			JobsWindow.Run(new string[] { nzb }, main => {
				tabs = main.tabControl.Tabs.Any(t => t.Name == "TabNewsgroups");
				PlatformSpecificNntpApp.Instance.SetMinimizedToTray(true);
				tray = main.trayIcon.Visible && !main.Visible;
				PlatformSpecificNntpApp.Instance.SetMinimizedToTray(false);
				restored = !main.trayIcon.Visible && main.Visible;
				// the task events reach their listeners on the window's thread
				GroupsJob.WaitFor(() => queued);
			});
			Assert.True(tabs, "tabs");
			Assert.True(tray, "tray");
			Assert.True(restored, "restored");
			Assert.True(queued, "queued");
		}

		/// <summary>The standby switch of the command line pauses the downloads, the active switch resumes them.</summary>
		[Fact]
		public void StandbyAndActiveSwitchesPauseAndResumeTheDownloads()
		{
			bool paused = false, resumed = false;
			JobsWindow.Run(new string[] { "--standby" }, main => paused = AppEvents.IsPaused);
			JobsWindow.Run(new string[] { "--active" }, main => resumed = !AppEvents.IsPaused);
			Assert.True(paused, "paused");
			Assert.True(resumed, "resumed");
		}

		/// <summary>The start sends the system calls (web pages, files) to Windows on Windows, elsewhere to the dummy.</summary>
		[Fact]
		public void StartChoosesTheSystemCallsOfThePlatform()
		{
			Type used = null;
			JobsWindow.Run(new string[0], main => used = WinUtil.Implementation.GetType());
			Assert.Equal(Environment.OSVersion.Platform == PlatformID.Win32NT ? typeof(WindowsWinUtilImplementation) : typeof(DummyWinUtilImplementation), used);
		}
	}

	/// <summary>Job 1: a link of the program's scheme on the command line opens its group (a class of its own: the program's first start).</summary>
	public class StartLinkJobTests
	{
		[Fact]
		public void LinkOfTheCommandLineOpensItsGroup()
		{
			NntpApp.forms.NewsgroupTab tab = null;
			JobsWindow.Run(new string[] { Settings.PROTOCOL_SCHEME + "://?n=" + BackendServers.Group }, main => {
				GroupsJob.WaitFor(() => (tab = GroupsJob.Find<NntpApp.forms.NewsgroupTab>(main)) != null);
			});
			Assert.NotNull(tab);
			Assert.Equal(BackendServers.Group, tab.GetNewsgroup().Name);
		}
	}
}
