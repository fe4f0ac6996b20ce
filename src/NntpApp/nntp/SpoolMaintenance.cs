using System;
using System.Collections.Generic;
using System.Threading;
using NntpApp.util;
using NntpApp.nntp.server;

namespace NntpApp.nntp {
	/// <summary>
	/// Loads the threads of newsgroups from the provider's index into the SpoolFile, one page
	/// of PageSize threads at a time, newest first, on a thread per group: the first page when
	/// a group is opened (INIT), those posted since it was loaded (MISSING: on while a page holds
	/// only threads not loaded yet) or all of them (FILL) when asked. The
	/// update of a group can be canceled; HeaderDownloadChanged tells of every change.
	/// </summary>
	public static class SpoolMaintenance {
		private const int PageSize = 200;

		private static readonly Dictionary<string, HeaderUpdateCommand> running = new Dictionary<string, HeaderUpdateCommand>(StringComparer.OrdinalIgnoreCase);
		private static readonly Dictionary<string, bool> canceled = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

		/// <summary>Loads the newest threads of a group not loaded yet (or always, with force).</summary>
		public static void CheckUpdate(string group, bool force) {
			if (!force && SpoolFile.Instance.CountThreads(group) > 0) return;
			Start(group, HeaderUpdateCommand.INIT);
		}

		public static void DownloadMoreHeaders(string group) {
			Start(group, HeaderUpdateCommand.MISSING);
		}

		public static void DownloadAllHeaders(string group) {
			Start(group, HeaderUpdateCommand.FILL);
		}

		public static void CancelUpdate(string group) {
			lock (running) canceled[group] = true;
		}

		/// <summary>The update running for the group, IDLE when none.</summary>
		public static HeaderUpdateCommand GetCurrentUpdateTask(string group) {
			lock (running) {
				HeaderUpdateCommand cmd;
				return running.TryGetValue(group, out cmd) ? cmd : HeaderUpdateCommand.IDLE;
			}
		}

		private static void Start(string group, HeaderUpdateCommand cmd) {
			lock (running) {
				if (running.ContainsKey(group)) return;
				running[group] = cmd;
				canceled[group] = false;
			}
			AppEvents.FireHeaderDownloadChanged();
			ThreadUtil.StartThread("SpoolMaintenance " + group, delegate() { Run(group, cmd); });
		}

		private static void Run(string group, HeaderUpdateCommand cmd) {
			try {
				using (RpcClient client = new RpcClient(RpcClient.ServerType.Group)) {
					// the offset counts from the newest thread, so every update starts there
					int offset = 0;
					while (true) {
						RpcClient.GroupThreadsResult page = client.GetGroupThreads(group, "end", offset, PageSize, true);
						int added = SpoolFile.Instance.AddThreads(group, page.Threads);
						// the thread lists of the group show the threads loaded now
						AppEvents.FireThreadUpdated(null);
						AppEvents.FireHeaderDownloadChanged();
						offset += page.Threads.Count;
						bool stop;
						lock (running) stop = canceled[group];
						if (stop || cmd == HeaderUpdateCommand.INIT || (cmd == HeaderUpdateCommand.MISSING && added < page.Threads.Count)
							|| page.Threads.Count == 0 || offset >= page.NumThreads) break;
					}
				}
			} catch (Exception ex) {
				AppLog.Log("SpoolMaintenance " + group, ex);
			} finally {
				lock (running) running.Remove(group);
				AppEvents.FireHeaderDownloadChanged();
			}
		}
	}
}
