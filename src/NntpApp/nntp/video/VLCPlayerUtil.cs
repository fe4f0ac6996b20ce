/*
 * Plays a URL in the external VLC player, each launch on its own background thread. Launches are
 * serialized through the main thread, where the previous launcher is canceled and replaced by a
 * new one. A canceled launcher's player keeps running, but its completion callback no longer fires
 * when that player exits.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using NntpApp.util;

namespace NntpApp.nntp.video{
	public static class VLCPlayerUtil {
		static VLCPlayerUtil() { }
		private static CmdLaunchVLCPlayer launcher;

		/// <summary>
		/// VLC counts as installed when the platform layer returns a non-empty player path.
		/// </summary>
		public static bool IsVLCInstalled() { return !String.IsNullOrEmpty(PlatformSpecific.Instance.GetVLCPath()); }

		public static void LaunchVLCPlayer(string url, string filename) { LaunchVLCPlayer(url, null, filename); }
		public static void LaunchVLCPlayer(string url, ThreadStart onFinished, string filename) {
			// When no main window exists, this call returns without running the delegate, so
			// nothing is launched.
			ThreadUtilWindows.RunInMainThreadWait(delegate {
				if(launcher != null) {
					launcher.Close();
					launcher=null;
				}
				launcher=new CmdLaunchVLCPlayer(url, onFinished, filename);
				ThreadUtil.StartThread("VLC", launcher.Run);
			});
		}

		private class CmdLaunchVLCPlayer {
			private string url;
			private readonly ThreadStart onFinished;
			private readonly string filename;
			public CmdLaunchVLCPlayer(string url, ThreadStart onFinished, string filename) {
				this.url=url;
				this.onFinished=onFinished;
				this.filename=filename;
			}
			private Process process = null;
			private volatile bool canceled;
			/// <summary>
			/// Blocks the VLC thread until the player exits. Failures are logged, and the process
			/// handle is released before the callback decision.
			/// </summary>
			public void Run() {
				try {
					try {
						process=new Process();
						process.EnableRaisingEvents=false;
						process.StartInfo=PlatformSpecific.Instance.CreateStartInfoToOpenDocumentWithApp(url, PlatformSpecific.Instance.GetVLCPath(), "--avi-index 1");
						process.Start();

						AppLog.Log("starting process: " + process.StartInfo.FileName + "; args= " + process.StartInfo.Arguments);

						process.WaitForExit();
					} catch(Exception ex) {
						AppLog.Log(ex);
					} finally {
						if(process != null) {
							try {
								process.Close();
							} catch(Exception) {
							}
							try {
								process.Dispose();
							} catch(Exception) {
							}
							process=null;
						}
					}
					// A launcher replaced by a newer launch has been canceled, so only the newest
					// launcher's onFinished runs.
					if(onFinished != null && !canceled) onFinished();
				} catch {
				}
			}
			private bool IsVideoFile(string filename) {
				if(filename == null) return false;
				filename=filename.ToLower();
				if(filename.IndexOf(".avi") != -1) return true;
				if(filename.IndexOf(".mpg") != -1) return true;
				if(filename.IndexOf(".mpe") != -1) return true;
				if(filename.IndexOf(".asf") != -1) return true;
				if(filename.IndexOf(".wmv") != -1) return true;
				return false;
			}
			public void Close() {
				try {
					// This flag is written on the main thread and read on the VLC thread, which is
					// why it is volatile.
					canceled=true;
				} catch {
				}
			}
		}
	}
}
