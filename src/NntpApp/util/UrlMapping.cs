using System;
using System.IO;
using System.Text;
using NntpApp.nntp;
using NntpApp.nntp.server;

namespace NntpApp.util
{
	/// <summary>
	/// The host names of the provider's servers by key ("searchserver", "chatserver", ...): the
	/// defaults a subclass fills in, overridden by the lines "key=host[:port]" of
	/// servermappings.txt in the configuration folder.
	/// </summary>
	public class UrlMapping
	{
		public static UrlMapping Instance;

		private const string FileName = "servermappings.txt";
		private const int DefaultPort = 80;

		protected Map<string, string> serverDefaults = new Map<string, string>();
		protected Map<string, string> serverMappings = new Map<string, string>();
		private string path;

		protected UrlMapping(string path)
		{
			this.path = path;
		}

		public Map<string, string> ServerDefaults
		{
			get { return serverDefaults; }
		}

		/// <summary>
		/// The address for a key, or null for a key with neither default nor override.
		/// </summary>
		public string GetMappedUrl(string key)
		{
			lock (this)
			{
				return serverMappings.ContainsKey(key) ? serverMappings[key] : null;
			}
		}

		/// <summary>
		/// Sets the address for a key and stores all mappings that differ from the defaults; an
		/// empty address goes back to the default.
		/// </summary>
		public void OverrideServerAddress(string key, string address)
		{
			lock (this)
			{
				if (StringUtil.IsEmpty(address))
					address = serverDefaults.ContainsKey(key) ? serverDefaults[key] : null;
				if (address == null)
					serverMappings.Remove(key);
				else
					serverMappings[key] = address.Trim();
				Save();
			}
		}

		#region Load / Save

		public void Load()
		{
			string file = Path.Combine(path, FileName);
			if (!File.Exists(file))
				return;

			try
			{
				lock (this)
				{
					foreach (string line in File.ReadAllLines(file, Encoding.UTF8))
					{
						int eq = line.IndexOf('=');
						if (eq > 0 && line.Substring(eq + 1).Trim().Length > 0)
							serverMappings[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
					}
				}
			}
			catch (Exception e)
			{
				AppLog.Log(e);
			}
		}

		private void Save()
		{
			try
			{
				StringBuilder sb = new StringBuilder();
				foreach (string key in serverMappings.Keys)
				{
					if (!serverDefaults.ContainsKey(key) || serverDefaults[key] != serverMappings[key])
						sb.Append(key).Append('=').Append(serverMappings[key]).Append("\r\n");
				}
				File.WriteAllText(Path.Combine(path, FileName), sb.ToString(), Encoding.UTF8);
			}
			catch (Exception e)
			{
				AppLog.Log(e);
			}
		}

		#endregion

		/// <summary>
		/// The host and port of a server type: the mapping "&lt;type&gt;server" (e.g. Chat gives
		/// "chatserver"), else "searchserver"; a mapping without ":port" uses port 80.
		/// </summary>
		public static void GetRpcServerForType(RpcClient.ServerType serverType, out string server, out int port)
		{
			string address = Instance.GetMappedUrl(serverType.ToString().ToLowerInvariant() + "server");
			if (address == null)
				address = Instance.GetMappedUrl("searchserver");
			SplitAddress(address, DefaultPort, out server, out port);
		}

		/// <summary>
		/// The host and port of an address "host[:port]"; defaultPort where it has no port.
		/// </summary>
		public static void SplitAddress(string address, int defaultPort, out string server, out int port)
		{
			server = address;
			int colon = address == null ? -1 : address.LastIndexOf(':');
			if (colon > 0 && int.TryParse(address.Substring(colon + 1), out port))
				server = address.Substring(0, colon);
			else
				port = defaultPort;
		}
	}
}
