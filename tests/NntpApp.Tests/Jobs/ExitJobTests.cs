using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using NntpApp.nntp;
using Xunit;

namespace NntpApp.Tests
{
	/// <summary>
	/// Jobs 1 and 16: the web interface's control command "exit" ends the program, also while the
	/// account wizard that the start shows is open over the window. The program's exit ends the
	/// Windows Forms of the process, so this class runs in a process of its own.
	/// </summary>
	public class ExitJobTests
	{
		[Fact]
		public void ControlExitEndsTheProgramWhileTheAccountWizardIsOpen()
		{
			ExitLog log = new ExitLog();
			AppLog.Writers.Add(log);
			JobsWindow.Run(new string[0], main => {
				TcpListener free = new TcpListener(IPAddress.Loopback, 0);
				free.Start();
				int port = ((IPEndPoint)free.LocalEndpoint).Port;
				free.Stop();
				AppConfig.Instance.SetWebserverPort(port);
				AppConfig.Instance.SetWebserverNetwork(false);
				AppConfig.Instance.SetWebserverEnabled(true);
				AppEvents.FireWebserverSettingsChanged();
				string exit = "/ctl/" + new web.ControlServlet().GetMagicCode() + "/exit";
				new Thread(() => {
					DateTime until = DateTime.Now.AddSeconds(20);
					while (!Application.OpenForms.Cast<Form>().Any(f => f is forms.AccountWizardForm) && DateTime.Now < until)
						Thread.Sleep(100);
					WebTestApp.Request(port, "GET", exit, null);
				}).Start();
				// the account wizard, as the start shows it when no account is set
				AppCommandsWindows.Instance.CheckAccountConfigured(true, false);
			});
			Assert.True(log.Exited.WaitOne(TimeSpan.FromSeconds(30)), "the program's window loop did not end");
		}

		private class ExitLog : AppLogWriter
		{
			public readonly ManualResetEvent Exited = new ManualResetEvent(false);

			public override void Write(string line)
			{
				if (line.Contains("PlatformSpecificNntpApp.ExitApplication()"))
					Exited.Set();
			}
		}
	}
}
