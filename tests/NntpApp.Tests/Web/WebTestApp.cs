using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using NntpApp;
using NntpApp.nntp;
using NntpApp.nntp.server;
using NntpApp.util;

namespace NntpApp.Tests
{
	/// <summary>
	/// Starts the parts of the program the web tests need, in the program's own order (platform,
	/// partner, config folder, config, resources), once per test run, with the config in a fresh
	/// folder and the partner API at a free port; and sends raw HTTP requests to 127.0.0.1.
	/// </summary>
	static class WebTestApp
	{
		private static readonly object sync = new object();
		private static bool started = false;

		public static void Init()
		{
			lock (sync)
			{
				if (started)
					return;
				PlatformSpecific.Instance = new PlatformSpecificWindows();
				AppSpecific.Instance = new ZalraDor.AppSpecificZalraDor();
				AppSpecific.Instance.SetDefaultSettings("");
				AppSpecific.Instance.InitPartner();
				// The partner API listens at the partner's port; a free one keeps test runs on one
				// machine apart.
				typeof(Partner).GetField("apiPort", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Partner.Instance, FreePort());
				// The shipped resources: beside the program, or else in the source tree above it.
				string dir = Program.AppPath;
				while (dir != null && !Directory.Exists(Path.Combine(dir, "resources")))
					dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
				if (dir != null)
					Program.AppPath = dir;
				Program.CfgPath = Path.Combine(Path.GetTempPath(), "nntpapp-webtests-" + Guid.NewGuid().ToString("N"));
				Directory.CreateDirectory(Program.CfgPath);
				AppSpecific.Instance.InitConfig();
				ResourceData.Initialize();
				XResourceLoader.Initialize();
				started = true;
			}
		}

		private static int webPort = 0;

		/// <summary>
		/// Turns the web interface on at a free port through the settings, as the settings page
		/// does; returns the port.
		/// </summary>
		public static int StartWebServer()
		{
			Init();
			lock (sync)
			{
				if (webPort == 0)
				{
					int port = FreePort();
					AppConfig.Instance.SetWebserverPort(port);
					AppConfig.Instance.SetWebserverNetwork(false);
					AppConfig.Instance.SetWebserverEnabled(true);
					web.WebServer.Instance.Init();
					AppEvents.FireWebserverSettingsChanged();
					webPort = port;
				}
				return webPort;
			}
		}

		private static int FreePort()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		/// <summary>
		/// Sends one request (a form body and a cookie when given) and returns the whole response
		/// as text; retries the connection for up to 10 s while the server starts.
		/// </summary>
		public static string Request(int port, string method, string path, string formBody, string cookie = null, string referer = null)
		{
			DateTime until = DateTime.Now.AddSeconds(10);
			while (true)
			{
				try
				{
					using (TcpClient client = new TcpClient())
					{
						client.Connect(IPAddress.Loopback, port);
						client.ReceiveTimeout = 30000;
						NetworkStream stream = client.GetStream();
						byte[] body = Encoding.ASCII.GetBytes(formBody ?? "");
						string head = method + " " + path + " HTTP/1.1\r\nHost: 127.0.0.1\r\nConnection: close\r\n" +
							(cookie == null ? "" : "Cookie: " + cookie + "\r\n") +
							(referer == null ? "" : "Referer: " + referer + "\r\n") +
							(formBody == null ? "" : "Content-Type: application/x-www-form-urlencoded\r\nContent-Length: " + body.Length + "\r\n") + "\r\n";
						byte[] h = Encoding.ASCII.GetBytes(head);
						stream.Write(h, 0, h.Length);
						stream.Write(body, 0, body.Length);
						return new StreamReader(stream, Encoding.UTF8).ReadToEnd();
					}
				}
				catch (SocketException)
				{
					if (DateTime.Now > until)
						throw;
					Thread.Sleep(100);
				}
			}
		}
	}
}
