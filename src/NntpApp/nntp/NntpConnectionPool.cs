using System;
using System.Collections.Generic;
using System.Threading;

namespace NntpApp.nntp
{
	/// <summary>
	/// Keeps the open connections to the news servers, at most the number of connections of the
	/// settings per server; requests of the user's screens may take one more so they never wait
	/// behind the downloads.
	/// </summary>
	public class NntpConnectionPool
	{
		public static readonly NntpConnectionPool Instance = new NntpConnectionPool();

		public class Statistics
		{
			public int ActiveConnections;
			public int AllConnections;
		}

		private readonly List<NntpConnection> connections = new List<NntpConnection>();

		private NntpConnectionPool() {}

		public Statistics GetStatistics(NewsServer server)
		{
			Statistics s = new Statistics();
			lock (connections)
			{
				foreach (NntpConnection c in connections)
				{
					if (c.Server.ID != server.ID) continue;
					s.AllConnections++;
					if (c.Busy) s.ActiveConnections++;
				}
			}
			return s;
		}

		internal NntpConnection Get(NewsServer server, NntpClient.Priority priority)
		{
			int max = Math.Max(1, server.MaxConnections);
			if (priority >= NntpClient.Priority.User) max++;
			NntpConnection free = null;
			lock (connections)
			{
				while (true)
				{
					int count = 0;
					foreach (NntpConnection c in connections)
					{
						if (c.Server != server) continue;
						count++;
						if (!c.Busy && free == null) free = c;
					}
					if (free != null || count < max) break;
					Monitor.Wait(connections, 1000);
				}
				if (free == null)
				{
					free = new NntpConnection(server);
					connections.Add(free);
				}
				free.Busy = true;
			}
			if (!free.IsOpen)
			{
				try
				{
					free.Open();
				}
				catch (Exception)
				{
					Drop(free);
					throw;
				}
			}
			return free;
		}

		internal void Release(NntpConnection connection)
		{
			lock (connections)
			{
				connection.Busy = false;
				Monitor.PulseAll(connections);
			}
		}

		/// <summary>
		/// Closes a connection after an error, so the next request opens a fresh one.
		/// </summary>
		internal void Drop(NntpConnection connection)
		{
			lock (connections)
			{
				connections.Remove(connection);
				Monitor.PulseAll(connections);
			}
			connection.Dispose();
		}

		internal void CloseAll()
		{
			List<NntpConnection> idle = new List<NntpConnection>();
			lock (connections)
			{
				foreach (NntpConnection c in connections)
					if (!c.Busy) idle.Add(c);
				foreach (NntpConnection c in idle) connections.Remove(c);
			}
			foreach (NntpConnection c in idle) c.Dispose();
		}
	}
}
