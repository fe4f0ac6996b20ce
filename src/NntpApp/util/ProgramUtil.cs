using System;
using System.Threading;
using NntpApp.nntp;

namespace NntpApp.util {
	public static class ProgramUtil {
		/// <summary>
		/// Runs the steps in order; a failing step is logged and the ones after it still run.
		/// </summary>
		public static void Try(params ThreadStart[] steps) {
			foreach (ThreadStart step in steps) {
				try {
					step();
				} catch (Exception ex) {
					AppLog.Log(ex);
				}
			}
		}
	}
}
