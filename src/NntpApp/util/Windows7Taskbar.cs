using System;
using System.Runtime.InteropServices;
using NntpApp.nntp;

namespace NntpApp.util {
	/// <summary>
	/// The progress shown on the program's taskbar button (Windows 7 and later); elsewhere the
	/// calls do nothing.
	/// </summary>
	public static class Windows7Taskbar {
		/// <summary>
		/// COM class for the shell taskbar list; it is only created through the cast in GetTaskbar.
		/// </summary>
		[ComImport, Guid("56FDF344-FD6D-11d0-958A-006097C9A090"), ClassInterface(ClassInterfaceType.None)]
		private class TaskbarList {
		}

		private static ITaskbarList3 taskbar;
		/// <summary>
		/// Set after the first attempt so a failed or unsupported setup is never retried.
		/// </summary>
		private static bool unavailable;

		public static void SetProgressState(IntPtr hwnd, ThumbnailProgressState state) {
			ITaskbarList3 list = GetTaskbar();
			if (list != null)
				list.SetProgressState(hwnd, state);
		}

		public static void SetProgressValue(IntPtr hwnd, ulong completed, ulong total) {
			ITaskbarList3 list = GetTaskbar();
			if (list != null)
				list.SetProgressValue(hwnd, completed, total);
		}

		private static ITaskbarList3 GetTaskbar() {
			lock (typeof(Windows7Taskbar)) {
				// Creation and HrInit run at most once per process, under the lock, so concurrent
				// callers share one instance.
				if (taskbar == null && !unavailable) {
					Version version = Environment.OSVersion.Version;
					// Version 6.1 is Windows 7; older systems and other platforms leave the
					// taskbar null.
					if (Environment.OSVersion.Platform == PlatformID.Win32NT && version >= new Version(6, 1)) {
						try {
							taskbar = (ITaskbarList3)new TaskbarList();
							taskbar.HrInit();
						} catch (Exception ex) {
							AppLog.Log("Windows7Taskbar", ex);
						}
					}
					unavailable = taskbar == null;
				}
				return taskbar;
			}
		}
	}
}
