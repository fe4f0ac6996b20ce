using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using NntpApp.util;

namespace NntpApp.nntp.rar {
	/// <summary>
	/// Joins the pieces of a split file, in the order given, into the destination file on a
	/// thread of its own, then tells Finished whether it worked (a cancel is no success and has
	/// no exception).
	/// </summary>
	public class JoinFilesThread {
		public delegate void FinishedHandler(bool success, string filenameDestination, Exception ex);

		private readonly List<string> files;
		private readonly string destination;
		private volatile bool canceled;

		public event FinishedHandler Finished;

		public JoinFilesThread(List<string> files, string destination) {
			this.files = files;
			this.destination = destination;
		}

		public void Start() {
			ThreadUtil.StartThread("JoinFiles", new ThreadStart(Run));
		}

		public void Cancel() {
			canceled = true;
		}

		private void Run() {
			bool success = false;
			Exception error = null;
			try {
				byte[] buffer = new byte[1 << 16];
				using (FileStream output = new FileStream(destination, FileMode.Create, FileAccess.Write)) {
					foreach (string file in files) {
						using (FileStream input = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read)) {
							int n;
							while (!canceled && (n = input.Read(buffer, 0, buffer.Length)) > 0) output.Write(buffer, 0, n);
						}
						if (canceled) break;
					}
				}
				if (canceled) File.Delete(destination);
				else success = true;
			} catch (Exception ex) {
				AppLog.Log("JoinFilesThread", ex);
				error = ex;
			}
			FinishedHandler h = Finished;
			if (h != null) h(success, destination, error);
		}
	}
}
