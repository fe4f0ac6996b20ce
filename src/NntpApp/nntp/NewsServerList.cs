using System;
using System.Collections.Generic;
using NntpApp.util;

namespace NntpApp.nntp
{
	/// <summary>
	/// The news servers the program downloads from, made from the settings: the server's name
	/// ("NntpServer"), the port and SSL of the download settings, the account's login. Keeps the
	/// bytes loaded from each server and its recent speed.
	/// </summary>
	public class NewsServerList
	{
		public const string KeyNntpServer = "NntpServer";
		public const string KeyNntpSSLPort = "NntpSSLPort";

		public static readonly NewsServerList Instance = new NewsServerList();

		private List<NewsServer> list;
		private readonly Dictionary<int, bool> disabled = new Dictionary<int, bool>();
		private readonly Dictionary<int, long> bytes = new Dictionary<int, long>();
		private readonly Dictionary<int, double> speed = new Dictionary<int, double>();
		private readonly Dictionary<int, KeyValuePair<DateTime, long>> speedMark = new Dictionary<int, KeyValuePair<DateTime, long>>();

		/// <summary>
		/// Share of the measured speed by which the weights are adjusted (0 to 1).
		/// </summary>
		public double AdjustSpeedParam = 0.5;

		private NewsServerList() {}

		private List<NewsServer> load()
		{
			AppConfig cfg = AppConfig.Instance;
			NewsServer server = new NewsServer();
			server.ID = 1;
			string mappedName;
			int mappedPort;
			GetMappedServer(out mappedName, out mappedPort);
			server.Name = cfg.GetString(KeyNntpServer, mappedName);
			bool ssl = cfg.GetEnableSSL();
			int port = ssl ? cfg.GetInt(KeyNntpSSLPort, 563) : cfg.GetNntpPort();
			server.Addresses.Add(new NewsServerAddress(server.Name, port, ssl));
			server.Login = cfg.GetLogin();
			server.Password = cfg.GetPassword();
			server.MaxConnections = cfg.GetNntpConnections();
			List<NewsServer> l = new List<NewsServer>();
			l.Add(server);
			return l;
		}

		/// <summary>
		/// The news server of the server mappings (the line "newsserver=host:port" of
		/// servermappings.txt, which scripts/rpcserver.sh writes), else localhost:119: the defaults
		/// of the settings NntpServer and NntpPort.
		/// </summary>
		public static void GetMappedServer(out string name, out int port)
		{
			UrlMapping.SplitAddress(UrlMapping.Instance == null ? null : UrlMapping.Instance.GetMappedUrl("newsserver"), 119, out name, out port);
			if (name == null) name = "localhost";
		}

		public List<NewsServer> GetListNoWait()
		{
			lock (this)
			{
				if (list == null) list = load();
				return new List<NewsServer>(list);
			}
		}

		/// <summary>
		/// Reads the servers from the settings again; open connections to servers that changed are
		/// closed.
		/// </summary>
		public void ForceReload()
		{
			lock (this) list = null;
			NntpConnectionPool.Instance.CloseAll();
		}

		public bool IsEnabled(int serverID)
		{
			lock (this) return !disabled.ContainsKey(serverID);
		}

		public void SetEnabled(int serverID, bool enabled)
		{
			lock (this)
			{
				if (enabled) disabled.Remove(serverID);
				else disabled[serverID] = true;
			}
		}

		public void ResetDownloaded()
		{
			lock (this)
			{
				bytes.Clear();
				speed.Clear();
				speedMark.Clear();
			}
		}

		public bool GetSSLAvailable()
		{
			return true;
		}

		/// <summary>
		/// The standard port and the one of the settings, where that differs (the download page
		/// offers it as the override; with the standard port alone it would save that).
		/// </summary>
		public int[] GetAvailablePorts(bool ssl)
		{
			int standard = ssl ? 563 : 119;
			int port = ssl ? AppConfig.Instance.GetInt(KeyNntpSSLPort, 563) : AppConfig.Instance.GetNntpPort();
			return port == standard ? new int[] { standard } : new int[] { standard, port };
		}

		public long GetDownloadedBytes(int serverID)
		{
			lock (this)
			{
				long n;
				bytes.TryGetValue(serverID, out n);
				return n;
			}
		}

		/// <summary>
		/// Bytes per second over the last measure.
		/// </summary>
		public double GetSpeed(int serverID)
		{
			lock (this)
			{
				double s;
				speed.TryGetValue(serverID, out s);
				return s;
			}
		}

		/// <summary>
		/// The server for a download: an upload server for files of the upload area, a flatrate
		/// server when the flatrate is used, else a normal one; any enabled one when none fits.
		/// </summary>
		internal NewsServer GetServer(bool isUpload, bool flatrate)
		{
			List<NewsServer> l = GetListNoWait();
			NewsServer any = null;
			foreach (NewsServer s in l)
			{
				if (!IsEnabled(s.ID)) continue;
				if (any == null) any = s;
				if (s.UploadServer == isUpload && (isUpload || s.Flatrate == flatrate)) return s;
			}
			if (any == null) throw new InvalidOperationException("no news server configured");
			return any;
		}

		internal void AddBytes(NewsServer server, long count)
		{
			lock (this)
			{
				long n;
				bytes.TryGetValue(server.ID, out n);
				n += count;
				bytes[server.ID] = n;
				KeyValuePair<DateTime, long> mark;
				DateTime now = DateTime.Now;
				if (!speedMark.TryGetValue(server.ID, out mark))
				{
					speedMark[server.ID] = new KeyValuePair<DateTime, long>(now, n);
					return;
				}
				double seconds = (now - mark.Key).TotalSeconds;
				if (seconds >= 2)
				{
					speed[server.ID] = (n - mark.Value) / seconds;
					speedMark[server.ID] = new KeyValuePair<DateTime, long>(now, n);
				}
			}
		}
	}
}
