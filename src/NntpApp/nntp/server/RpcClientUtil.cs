using System;
using System.Threading;
using NntpApp.util;

namespace NntpApp.nntp.server
{
	/// <summary>
	/// Runs a service call on a worker thread, trying it again after a pause when it fails.
	/// </summary>
	public class RpcClientUtil
	{
		public delegate void RunActionDlg(RpcClient client);

		public delegate void ActionFinishedDlg(bool success);

		/// <summary>
		/// Runs the action with a new connection of the given type up to tries times, waitMs
		/// apart, then reports on the worker thread whether one run succeeded. The last error is
		/// logged.
		/// </summary>
		public static void Call(string name, RpcClient.ServerType type, int tries, int waitMs, RunActionDlg run, ActionFinishedDlg finished)
		{
			ThreadUtil.StartThread(name, delegate {
				bool success = false;
				for (int i = 0; i < tries && !success; i++) {
					try {
						using (RpcClient client = new RpcClient(type)) {
							run(client);
						}
						success = true;
					} catch (Exception e) {
						if (i == tries - 1) {
							AppLog.Log(name, e);
						} else {
							Thread.Sleep(waitMs);
						}
					}
				}
				if (finished != null) {
					finished(success);
				}
			});
		}
	}
}
