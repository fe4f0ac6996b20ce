using System;
using System.Threading;
#if WXWIDGETS
using wx.Forms;
#endif
using System.Windows.Forms;
using NntpApp.nntp;

namespace NntpApp.util {
	public static class ThreadUtilWindows {
		public static void RunAsynchronously(ThreadStart run) {
			WinUtil.MainWindow.GetControl().BeginInvoke(run);
		}
		public static object RunAsynchronouslyWait(ThreadStart run) {
			IAsyncResult result = WinUtil.MainWindow.GetControl().BeginInvoke(run);
			return WinUtil.MainWindow.GetControl().EndInvoke(result);
		}
		public static void RunInMainThreadWait(ThreadStart run) {
			if(WinUtil.MainWindow != null) {
				RunInMainThreadWait(WinUtil.MainWindow.GetControl(), run);
			}
		}
		public static void RunInMainThreadNoWait(ThreadStart run) {
			if(WinUtil.MainWindow != null) {
				RunInMainThreadNoWait(WinUtil.MainWindow.GetControl(), run);
			}
		}
		/// <summary>
		/// Does nothing when the form is null or disposed. Off the interface thread the call is
		/// handed over and waited on; on it, run executes directly. Exceptions are logged and never
		/// rethrown.
		/// </summary>
		public static void RunInMainThreadWait(Control form, ThreadStart run) {
			try {
				if(form == null || form.IsDisposed) return;

				AppLog.Trace("invoke", "run on main thread wait " + run);
				if(form.InvokeRequired) {
					AppLog.Trace("invoke", "run asynchronously " + run);
					PlatformSpecific.Instance.ExecuteInMainThreadWait(run);
				} else {
					AppLog.Trace("invoke", "run directly " + run);
					run();
				}
			} catch (Exception ex) {
				AppLog.Log(ex);
			}
		}
		public static void RunInMainThreadNoWait(Control form, ThreadStart run) {
			try {
				if(form == null || form.IsDisposed) return;

				AppLog.Trace("invoke", "run on main thread no wait " + run);
				if(form.InvokeRequired) {
					PlatformSpecific.Instance.ExecuteInMainThreadNoWait(run);
				} else {
					run();
				}
			} catch (Exception ex) {
				AppLog.Log(ex);
			}
		}
		/// <summary>
		/// Sleeps on a separate thread so the caller is not blocked. Run is skipped if no main
		/// window exists by then.
		/// </summary>
		public static void RunInMainThreadDelay(TimeSpan delay, ThreadStart run) {
			ThreadUtil.StartThread(null, delegate {
				Thread.Sleep(delay);
				RunInMainThreadWait(run);
			});
		}
	}
}
