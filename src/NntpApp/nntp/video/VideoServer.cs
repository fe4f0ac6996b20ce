using System;
using System.Net;
using System.Net.Sockets;
using NntpApp.util;
using NntpApp.util.httpd;

namespace NntpApp.nntp.video
{
	/// <summary>
	/// The local HTTP server that hands media to a player: on 127.0.0.1 at a free port, /video/
	/// serves the video stream of the open playlist (VideoStream), /stream/ a post streamed while it
	/// downloads (FileStreamServlet). Started on first use; it runs until the program ends.
	/// Callers lock the instance to read the state and attach their handler in one step.
	/// </summary>
	public class VideoServer
	{
		#region Types, instance

		public enum StateEnum { stopped, started, error }

		public delegate void StateChangedHandler();

		public static readonly VideoServer Instance = new VideoServer();

		#endregion

		private const string PathVideo = "/video/";

		private HttpServer server = null;
		private int port = 0;
		private StateEnum state = StateEnum.stopped;
		private Exception error = null;

		public event StateChangedHandler StateChanged;

		private VideoServer()
		{
		}

		#region State

		public StateEnum State
		{
			get { return state; }
		}

		/// <summary>
		/// Why the last start failed, or null.
		/// </summary>
		public Exception Error
		{
			get { return error; }
		}

		public int GetPort()
		{
			return port;
		}

		/// <summary>
		/// The address of the video stream, or null while the server is not running.
		/// </summary>
		public string GetURL()
		{
			lock (this)
			{
				if (state != StateEnum.started)
					return null;
				return "http://127.0.0.1:" + port + PathVideo + "stream";
			}
		}

		#endregion

		#region Start

		/// <summary>
		/// Starts the server unless it runs; false when it could not be started (State is then
		/// error, and Error says why).
		/// </summary>
		public bool Start()
		{
			StateChangedHandler changed;
			lock (this)
			{
				if (state == StateEnum.started)
					return true;
				try
				{
					HttpServer s = new HttpServer();
					s.AddServlet(PathVideo, VideoStream.Instance);
					s.AddServlet(FileStreamServlet.Prefix, FileStreamServlet.Instance);
					int p = FindFreePort();
					s.Bind(IPAddress.Loopback, p);
					server = s;
					port = p;
					error = null;
					state = StateEnum.started;
					ThreadUtil.StartThread("VideoServer", Run, delegate { s.Stop(); });
					AppLog.Log("VideoServer started on port " + port);
				}
				catch (Exception ex)
				{
					AppLog.Log(ex);
					error = ex;
					state = StateEnum.error;
				}
				changed = StateChanged;
			}
			if (changed != null)
				changed();
			return state == StateEnum.started;
		}

		private static int FindFreePort()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int p = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return p;
		}

		private void Run()
		{
			try
			{
				server.Run();
			}
			catch (Exception ex)
			{
				AppLog.Log(ex);
				lock (this)
				{
					error = ex;
					state = StateEnum.error;
				}
				StateChangedHandler changed = StateChanged;
				if (changed != null)
					changed();
			}
		}

		#endregion
	}
}
