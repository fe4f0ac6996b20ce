using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NntpApp.nntp;
using NntpApp.util;

namespace NntpApp.Tests
{
	/// <summary>
	/// Starts the program as Program.Main does (platform and app classes, settings, core, the
	/// AppEvents init steps) with its configuration in a fresh folder and the service stand-in
	/// mapped in, and runs a step inside the main window's message loop; screens that a step opens
	/// are closed again by a timer, and their types and the exceptions of the step are collected.
	/// </summary>
	static class JobsWindow
	{
		public static ZalraDor.forms.ZalraDorForm Main;

		/// <summary>The screens that the start opened over the main window.</summary>
		public static List<string> StartScreens = new List<string>();

		private class Step
		{
			public Action<ZalraDor.forms.ZalraDorForm> Run;
			public Exception Error;
			public readonly System.Threading.ManualResetEvent Done = new System.Threading.ManualResetEvent(false);
		}

		private static readonly Queue<Step> steps = new Queue<Step>();
		private static System.Threading.Thread program;

		private class TestPlatform : PlatformSpecificWindows
		{
			public override void StartApplication()
			{
				// the resources of the program beside the tests, not beside the test runner
				Program.AppPath = Path.GetDirectoryName(typeof(JobsWindow).Assembly.Location);
				ResourceData.Initialize();
				XResourceLoader.Initialize();
				AppSpecific.Instance.Init();
				NntpApp.tracking.NoTrackingManager.Initialize(false);
				Main = (ZalraDor.forms.ZalraDorForm)AppSpecific.Instance.CreateMainForm();
				Timer t = new Timer();
				t.Interval = 200;
				t.Tick += delegate {
					// the screens the start opens over the window (splash, account wizard) are closed first
					List<Form> others = Application.OpenForms.Cast<Form>().Where(f => f != Main).ToList();
					if (others.Count > 0 || !Main.Visible) {
						foreach (Form f in others) {
							StartScreens.Add(f.GetType().Name);
							f.Close();
						}
						return;
					}
					Step step;
					lock (steps) {
						if (steps.Count == 0) return;
						step = steps.Dequeue();
					}
					t.Stop();
					try { step.Run(Main); } catch (Exception e) { step.Error = e; } finally { step.Done.Set(); t.Start(); }
				};
				t.Start();
				// a message box that nothing closes within 20 s (an error of a step) is closed, so the step ends
				Dictionary<Form, DateTime> seen = new Dictionary<Form, DateTime>();
				Timer guard = new Timer();
				guard.Interval = 1000;
				guard.Tick += delegate {
					foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList()) {
						if (!seen.ContainsKey(f))
							seen[f] = DateTime.Now;
						else if (DateTime.Now - seen[f] > TimeSpan.FromSeconds(20)) {
							AppLog.Log("JobsWindow: a message box was left open: " + f.Text);
							f.Close();
						}
					}
				};
				guard.Start();
				Application.Run(Main);
			}
		}

		/// <summary>Runs the program with the command line args; step runs once the main window shows.</summary>
		public static void Run(string[] args, Action<ZalraDor.forms.ZalraDorForm> step)
		{
			Run(null, args, step);
		}

		/// <summary>
		/// Runs step in the program's main window, signed in with the stand-in's account login
		/// (tester or admin) as the account wizard leaves it. The program runs once a process (its
		/// exit ends the process's Windows Forms): the first call starts it with args, later calls
		/// hand args on as a second start does (Program.ProcessCommandLine).
		/// </summary>
		public static void Run(string login, string[] args, Action<ZalraDor.forms.ZalraDorForm> step)
		{
			lock (steps) {
				if (program == null) {
					string cfg = Path.Combine(Path.GetTempPath(), "jobsframe-" + Guid.NewGuid().ToString("N"));
					Directory.CreateDirectory(cfg);
					File.WriteAllText(Path.Combine(cfg, "servermappings.txt"), string.Join("\n", Array.ConvertAll(
						new string[] { "searchserver", "chatserver", "editserver", "uploadserver", "pixserver", "updateserver" },
						k => k + "=" + BackendServers.Host + ":" + BackendServers.RpcPort)) + "\n");
					Environment.SetEnvironmentVariable(Program.CfgPathVariable, cfg);
					if (login != null) {
						AppConfig.Instance.Init();
						SignIn(login);
						AppConfig.Instance.Save();
					}
					TestPlatform platform = new TestPlatform();
					PlatformSpecific.Instance = platform;
					AppSpecific.Instance = new ZalraDor.AppSpecificZalraDor();
					program = new System.Threading.Thread(() => platform.RunApplication(args));
					program.SetApartmentState(System.Threading.ApartmentState.STA);
					program.IsBackground = true;
					program.Start();
				} else {
					if (login != null)
						SignIn(login);
					if (args.Length > 0)
						Program.ProcessCommandLine(Program.GetCommandLineParam(args));
				}
			}
			Step s = new Step();
			s.Run = step;
			lock (steps)
				steps.Enqueue(s);
			if (!s.Done.WaitOne(TimeSpan.FromMinutes(5)))
				throw new TimeoutException("the main window did not run the step");
			if (s.Error != null)
				throw new Exception("the step in the main window failed", s.Error);
		}

		private static void SignIn(string login)
		{
			AppConfig.Instance.SetLogin(login, login == "admin" ? "adminpw" : "secret");
			AppConfig.Instance.Set(AppConfig.KeyAccountMode, login == "admin" ? "admin" : null);
			Program.SetAdminPermissions(AppConfig.Instance.GetMode());
		}

		/// <summary>
		/// Calls action (a menu item's command) and closes every screen it opens; returns the types
		/// of the opened screens; an exception of the action or of an opened screen's load fails.
		/// </summary>
		public static List<string> Open(Action action)
		{
			List<string> opened = new List<string>();
			List<Exception> errors = new List<Exception>();
			HashSet<Form> before = new HashSet<Form>();
			foreach (Form f in Application.OpenForms) before.Add(f);
			System.Threading.ThreadExceptionEventHandler onError = (s, e) => errors.Add(e.Exception);
			Application.ThreadException += onError;
			ErrorLog log = new ErrorLog();
			AppLog.Writers.Add(log);
			Timer closer = new Timer();
			closer.Interval = 300;
			closer.Tick += delegate {
				foreach (Form f in new List<Form>(Application.OpenForms.Cast<Form>())) {
					if (!before.Contains(f)) {
						opened.Add(f.GetType().Name);
						System.Reflection.FieldInfo message = f.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
						if (message != null)
							AppLog.Log("JobsWindow: message box: " + message.GetValue(f));
						before.Add(f);
						f.Close();
					}
				}
			};
			closer.Start();
			try {
				action();
				DateTime end = DateTime.Now.AddSeconds(1);
				while (DateTime.Now < end) { Application.DoEvents(); System.Threading.Thread.Sleep(20); }
			} finally {
				closer.Stop();
				Application.ThreadException -= onError;
				AppLog.Writers.Remove(log);
			}
			errors.AddRange(log.Errors.Select(l => new Exception("logged: " + l)));
			if (errors.Count > 0)
				throw new AggregateException(errors);
			return opened;
		}

		/// <summary>The exceptions that the program logs on the window's thread (its screens catch and log them).</summary>
		private class ErrorLog : AppLogWriter
		{
			public readonly List<string> Errors = new List<string>();
			private readonly System.Threading.Thread ui = System.Threading.Thread.CurrentThread;

			public override void Write(string line)
			{
				if (System.Threading.Thread.CurrentThread == ui && line.Contains("Exception"))
					Errors.Add(line);
			}
		}
	}
}
