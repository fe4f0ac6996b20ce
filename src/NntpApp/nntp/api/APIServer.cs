using System;
using System.Net;
using System.Text;
using System.Threading;
using NntpApp.nntp.server;
using NntpApp.util;
using NntpApp.util.httpd;

namespace NntpApp.nntp.api
{
	/// <summary>
	/// Serves the partner API on 127.0.0.1 at the partner's API port: "/status",
	/// "/pause?action=..." and "/flatrate?action=..." run the PartnerApi commands and answer
	/// with their APIObject as JSON.
	/// </summary>
	public class APIServer
	{
		public static readonly APIServer Instance = new APIServer();

		private HttpServer server = null;

		private APIServer()
		{
		}

		/// <summary>
		/// Starts the server once; a port already in use is logged and leaves the API off.
		/// </summary>
		public void Init()
		{
			lock (this)
			{
				if (server != null)
					return;

				HttpServer s = new HttpServer();
				s.AddServlet("/", new APIServlet());
				try
				{
					s.Bind(IPAddress.Loopback, Partner.Instance.GetApiPort());
				}
				catch (Exception e)
				{
					AppLog.Log(e);
					return;
				}
				server = s;
			}

			ThreadUtil.StartThread("APIServer", server.Run, delegate(Thread thread) { server.Stop(); });
		}

		private class APIServlet : HttpServlet
		{
			public override void Run(HttpRequest req, HttpResponse res)
			{
				string action = req.Params.Get("action");
				APIObject result;

				if (req.Path == "/status")
					result = PartnerApi.StatusCommand.Execute();
				else if (req.Path == "/pause")
					result = PartnerApi.PauseCommand.Execute(action);
				else if (req.Path == "/flatrate")
					result = PartnerApi.FlatrateCommand.Execute(action);
				else
				{
					res.SetStatus(404, "Unknown command");
					return;
				}

				byte[] data = Encoding.UTF8.GetBytes(result.ToJson());
				res.Header["Content-Type"] = "application/json; charset=UTF-8";
				res.Header["Content-Length"] = data.Length.ToString();
				res.Stream.Write(data, 0, data.Length);
			}
		}
	}
}
