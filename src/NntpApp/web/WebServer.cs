/*
 * Runs the embedded HTTP server as a singleton whose running state follows the webserver settings.
 * A settings change schedules a delayed Update. Update stops the running WebServerThread when the
 * server is disabled or its network flag or port no longer matches. It starts a new thread when
 * the server is enabled and none is running. The thread registers the servlets and binds to
 * loopback or to all addresses, moving to the next port on each bind failure. It then writes the
 * port and control code to an info file before serving.
 */
using System;
using System.IO;
using System.Threading;
using System.Text;
using NntpApp.util;
using NntpApp.util.httpd;
using NntpApp.nntp;

namespace NntpApp.web
{
	public class WebServer
	{
		public static readonly WebServer Instance = new WebServer();

		public void Init()
		{
		}

		private WebServerThread thread = null;
		private DelayedTask delayedUpdate;

		private WebServer()
		{
			// Runs Update 250 ms after a request, so a burst of settings events collapses into one
			// restart.
			delayedUpdate = new DelayedTask(250, delegate ()
			{
				Update();
			});

			AppEvents.WebserverSettingsChanged += delegate()
			{
				delayedUpdate.Run();
			};

			// Applies the current settings once at startup.
			delayedUpdate.Run();
		}

		private void Update()
		{
			bool enabled = AppConfig.Instance.GetWebserverEnabled();
			bool net = AppConfig.Instance.GetWebserverNetwork();
			int port = AppConfig.Instance.GetWebserverPort();

			if (thread != null)
			{
				// Any change in the enabled flag, network access or port means a new thread, since
				// a thread binds only once.
				if (!enabled || thread.AllowNetworkAccess != net || thread.Port != port)
				{
					thread.Cancel();
					thread = null;
				}
			}

			if (thread == null)
			{
				if (enabled)
				{
					thread = new WebServerThread(net, port);
					ThreadUtil.StartThread("WebServer", thread.Run, thread.StopServer);
				}
			}
		}

		/// <summary>
		/// One server instance with fixed bind settings. Cancel may arrive from another thread
		/// before or during Run, which is why both take the lock.
		/// </summary>
		private class WebServerThread
		{
			public bool AllowNetworkAccess;
			public int Port;

			private HttpServer server = null;
			private bool cancel = false;

			public WebServerThread(bool allowNetworkAccess, int port)
			{
				AllowNetworkAccess = allowNetworkAccess;
				Port = port;
			}

			public void Cancel()
			{
				lock (this)
				{
					try
					{
						cancel = true;

						if (server != null)
						{
							server.Cancel();
							server = null;
						}
					}
					catch (Exception e)
					{
						AppLog.Log(e);
					}
				}
			}

			public void Run()
			{
				ControlServlet ctlServlet = new ControlServlet();

				// Building the server under the lock and checking cancel first means a Cancel
				// either stops setup here or finds the server assigned and cancels it.
				lock (this)
				{
					if (cancel)
						return;

					HttpServer serverTemp = new HttpServer();

					serverTemp.AddServlet("/res/", new ResourceServlet());
					serverTemp.AddServlet("/t/", ThumbnailServlet.Instance);
					serverTemp.AddServlet("/redirect/", new RedirectServlet());
					serverTemp.AddServlet("/link/", new LinkServlet());
					serverTemp.AddServlet("/view/", new ViewServlet());
					serverTemp.AddServlet("/ctl/", ctlServlet);
					serverTemp.AddServlet("/imgrss", new ImageRssServlet());
					serverTemp.AddServlet("/", new ZalraDorServlet());

					server = serverTemp;
				}

				// Without network access only loopback connections are accepted.
				var ip = !AllowNetworkAccess ?
					System.Net.IPAddress.Loopback :
					System.Net.IPAddress.Any;

				while (true)
				{
					lock (this)
					{
						if (cancel)
							return;
					}

					try
					{
						// On a bind failure it waits 250 ms and tries the next port. The new port
						// is saved, which keeps the configured port equal to this thread's Port.
						// The loop ends only on a successful bind or on cancel.
						server.Bind(ip, Port);
					}
					catch (Exception e)
					{
						AppLog.Log(e);

						Thread.Sleep(250);
						Port++;

						AppConfig.Instance.SetWebserverPort(Port);

						continue;
					}

					break;
				}

				// Records the port actually bound, which may be higher than the one configured.
				WriteInfoFile(Port, ctlServlet);

				try
				{
					server.Run();
				}
				catch (Exception e)
				{
					AppLog.Log(e);
				}
			}

			/// <summary>
			/// Stop callback handed to ThreadUtil.StartThread together with Run.
			/// </summary>
			public void StopServer(Thread thread)
			{
				if (server != null)
				{
					server.Stop();
				}
			}
		}
		
		/// <summary>
		/// Writes "port&lt;TAB&gt;magic code" in ASCII to webserver.dat in the config directory,
		/// replacing any older file. All errors are logged or swallowed, so serving goes ahead
		/// regardless.
		/// </summary>
		private static void WriteInfoFile(int port, ControlServlet controlServlet)
		{
			try
			{
				StringBuilder sb = new StringBuilder();
				sb.Append(port);
				sb.Append("\t");
				sb.Append(controlServlet.GetMagicCode());
				
				string infoFile = Path.Combine(Program.CfgPath, "webserver.dat");
				
				try
				{
					if (File.Exists(infoFile))
						File.Delete(infoFile);
				}
				catch { }
			
				try
				{
					File.WriteAllText(infoFile, sb.ToString(), Encoding.ASCII);
				}
				catch { }
			}
			catch (Exception e)
			{
				AppLog.Log(e);
			}
		}
	}
}
