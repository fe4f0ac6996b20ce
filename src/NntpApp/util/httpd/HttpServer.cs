using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using NntpApp.nntp;

namespace NntpApp.util.httpd
{
	/// <summary>
	/// A small HTTP/1.1 server: each connection carries one request, which goes to the first
	/// servlet (in the order added) whose path prefix the request path starts with.
	/// </summary>
	public class HttpServer
	{
		private List<KeyValuePair<string, HttpServlet>> servlets = new List<KeyValuePair<string, HttpServlet>>();
		private TcpListener listener = null;
		private volatile bool stopped = false;

		public HttpServer()
		{
		}

		#region Setup

		public void AddServlet(string pathPrefix, HttpServlet servlet)
		{
			lock (servlets)
			{
				servlets.Add(new KeyValuePair<string, HttpServlet>(pathPrefix, servlet));
			}
		}

		/// <summary>
		/// Starts listening on the address and port; throws if the port cannot be had.
		/// </summary>
		public void Bind(IPAddress address, int port)
		{
			TcpListener l = new TcpListener(address, port);
			l.Start();
			listener = l;
		}

		#endregion

		#region Running

		/// <summary>
		/// Accepts connections until Stop or Cancel is called; each request runs on a pool thread.
		/// </summary>
		public void Run()
		{
			while (!stopped)
			{
				TcpClient client;
				try
				{
					client = listener.AcceptTcpClient();
				}
				catch (Exception)
				{
					if (stopped)
						return;
					throw;
				}
				ThreadPool.QueueUserWorkItem(delegate { Handle(client); });
			}
		}

		public void Stop()
		{
			stopped = true;
			TcpListener l = listener;
			if (l != null)
				l.Stop();
		}

		public void Cancel()
		{
			Stop();
		}

		private void Handle(TcpClient client)
		{
			try
			{
				using (client)
				{
					client.ReceiveTimeout = 30000;
					client.SendTimeout = 30000;
					NetworkStream net = client.GetStream();
					Stream input = new BufferedStream(net);

					HttpRequest req = ReadRequest(input);
					if (req == null)
						return;
					req.RemoteAddress = client.Client.RemoteEndPoint.ToString();

					HttpResponse res = new HttpResponse(net);
					HttpServlet servlet = FindServlet(req.Path);
					if (servlet == null)
					{
						res.SetStatus(404, "Not found");
					}
					else
					{
						try
						{
							servlet.Run(req, res);
						}
						catch (Exception e)
						{
							AppLog.Log(e);
							res.SetStatus(500, "Internal error");
						}
					}
					res.Finish();
				}
			}
			catch (Exception e)
			{
				// The client went away or sent garbage: nothing more to answer.
				if (!(e is IOException || e is SocketException || e is ObjectDisposedException))
					AppLog.Log(e);
			}
		}

		private HttpServlet FindServlet(string path)
		{
			lock (servlets)
			{
				foreach (KeyValuePair<string, HttpServlet> entry in servlets)
				{
					if (path.StartsWith(entry.Key))
						return entry.Value;
				}
			}
			return null;
		}

		/// <summary>
		/// Reads the request line, the header and a form body; null for an empty connection.
		/// </summary>
		private static HttpRequest ReadRequest(Stream input)
		{
			string line = HttpUtil.ReadLine(input);
			if (line.Length == 0)
				return null;

			string[] parts = line.Split(' ');
			if (parts.Length < 2)
				return null;

			HttpRequest req = new HttpRequest();
			req.Method = parts[0];
			req.RequestURI = parts[1];
			req.Version = parts.Length > 2 ? parts[2] : "HTTP/1.0";
			req.Header = new HttpHeader();
			req.Params = new HttpParams();

			while ((line = HttpUtil.ReadLine(input)).Length > 0)
			{
				int colon = line.IndexOf(':');
				if (colon > 0)
					req.Header.Add(line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim());
			}

			int q = req.RequestURI.IndexOf('?');
			req.Path = HttpParams.Decode(q == -1 ? req.RequestURI : req.RequestURI.Substring(0, q), false);
			req.QueryString = q == -1 ? "" : req.RequestURI.Substring(q + 1);
			req.Params.Parse(req.QueryString);

			int length;
			if (int.TryParse(req.Header.Get("Content-Length"), out length) && length > 0)
			{
				byte[] body = new byte[length];
				int read = 0;
				while (read < length)
				{
					int n = input.Read(body, read, length - read);
					if (n <= 0)
						throw new EndOfStreamException();
					read += n;
				}
				string type = req.Header.Get("Content-Type");
				if (type != null && type.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
					req.Params.Parse(System.Text.Encoding.ASCII.GetString(body));
			}

			return req;
		}

		#endregion
	}
}
