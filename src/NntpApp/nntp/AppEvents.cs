/*
 * A static hub: each event has a Fire method that copies the delegate to a local and calls it only
 * if there are subscribers, on the thread that fires it. Start-up code queues functions with
 * AddInitFunctions and runs them once with Init. Services register with InitSingleton so that Exit
 * can dispose them after running its own exit functions. The pause flag and CurrentGroup are plain
 * static fields that SetPauseDownloads and FireGroupSelected set before telling subscribers.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using NntpApp.nntp.audio;
using NntpApp.nntp.server;
using NntpApp.task;

namespace NntpApp.nntp {
	/// <summary>
	/// The program's events, which the forms and services subscribe to, the functions run at the
	/// start and at the end, and whether downloads are paused.
	/// </summary>
	public static class AppEvents {
		#region variables
		/// <summary>
		/// Guarded by a lock on itself; Init empties it, so each queued function runs only once.
		/// </summary>
		private static readonly List<ThreadStart>	initFunctions = new List<ThreadStart>();
		/// <summary>
		/// Every instance passed to InitSingleton, in the order given; Exit disposes the
		/// IDisposable ones and empties the list.
		/// </summary>
		private static readonly List<object>		singletons = new List<object>();

		/// <summary>
		/// Set once the program is ending.
		/// </summary>
		public static bool		ClosingApp;

		/// <summary>
		/// The newsgroup selected last.
		/// </summary>
		public static Newsgroup	CurrentGroup;

		/// <summary>
		/// Read and written without a lock; SetPauseDownloads is its only writer.
		/// </summary>
		private static bool		paused;

		/// <summary>
		/// Finds the server and port of a service of the provider.
		/// </summary>
		public static GetRpcServerForTypeHandler	GetRpcServerForType;
		#endregion

		#region events
		public static event AccountChangedHandler			AccountChanged;
		public static event AccountStatusChangedHandler		AccountStatusChanged;
		public static event AppError						AppError;
		public static event AppStatusChangedHandler			AppStatusChanged;
		public static event AudioPlayerModeChangedHandler	AudioPlayerModeChanged;
		public static event AudioPlayerStatusChangedHandler	AudioPlayerStatusChanged;
		public static event ClientUpdatedHandler			ClientUpdated;
		public static event ConfigChangedHandler			ConfigChanged;
		public static event DownloadFolderChangedHandler	DownloadFolderChanged;
		public static event FailedDownloadHandler			FailedDownload;
		public static event FileDeletedHandler				FileDeleted;
		public static event FileDownloadedHandler			FileDownloaded;
		public static event FlatrateChangedHandler			FlatrateChanged;
		public static event GroupCategoriesChangedHandler	GroupCategoriesChanged;
		public static event GroupSelectedHandler			GroupSelected;
		public static event HeaderDownloadChangedHandler	HeaderDownloadChanged;
		public static event PartnerInfoChangedHandler		PartnerInfoChanged;
		public static event PauseChangedHandler				PauseChanged;
		public static event StatisticsUpdatedHandler		StatisticsUpdated;
		public static event StatusChangedHandler			StatusChanged;
		public static event ThreadUpdatedHandler			ThreadUpdated;
		public static event WebserverSettingsChangedHandler	WebserverSettingsChanged;
		#endregion

		#region init and exit
		/// <summary>
		/// Adds functions that Init runs at the start.
		/// </summary>
		public static void AddInitFunctions(ThreadStart[] functions) {
			lock (initFunctions) {
				initFunctions.AddRange(functions);
			}
		}

		/// <summary>
		/// Runs the init functions added so far and the ones given, in order; a failing one is
		/// logged and the others still run.
		/// </summary>
		public static void Init(params ThreadStart[] functions) {
			ThreadStart[] all;
			lock (initFunctions) {
				initFunctions.AddRange(functions);
				// Copying and clearing under the lock, then running outside it, lets other threads
				// add functions while these run; functions added during the run wait for the next
				// Init call.
				all = initFunctions.ToArray();
				initFunctions.Clear();
			}
			foreach (ThreadStart function in all) {
				try {
					// Functions queued earlier by AddInitFunctions run first, then the ones passed
					// here.
					function();
				} catch (Exception ex) {
					AppLog.Log("AppEvents.Init", ex);
				}
			}
		}

		/// <summary>
		/// Marks the program as ending, runs the exit functions and disposes the singletons.
		/// </summary>
		public static void Exit(params ThreadStart[] functions) {
			// Set before the exit functions run, so code they call can already see that the
			// program is ending.
			ClosingApp = true;
			foreach (ThreadStart function in functions) {
				try {
					function();
				} catch (Exception ex) {
					AppLog.Log("AppEvents.Exit", ex);
				}
			}
			object[] list;
			lock (singletons) {
				list = singletons.ToArray();
				// The list is cleared under the lock, so a second Exit call disposes no instance
				// twice.
				singletons.Clear();
			}
			foreach (object o in list) {
				try {
					// Instances that are not IDisposable are simply dropped; a failing Dispose is
					// logged and the rest are still disposed.
					IDisposable disposable = o as IDisposable;
					if (disposable != null)
						disposable.Dispose();
				} catch (Exception ex) {
					AppLog.Log("AppEvents.Exit", ex);
				}
			}
		}

		/// <summary>
		/// Keeps a service's single instance, so it is disposed at the end; returns it.
		/// </summary>
		public static T InitSingleton<T>(T instance) {
			// There is no check for duplicates, so an instance registered twice is disposed twice.
			lock (singletons) {
				singletons.Add(instance);
			}
			// Returning the instance lets a caller register and store it in one expression.
			return instance;
		}
		#endregion

		#region pause
		public static bool IsPaused {
			get { return paused; }
		}

		public static void SetPauseDownloads(bool pause) {
			// The flag is set before the handlers run, so handlers that read IsPaused see the new
			// value. Both PauseChanged and StatusChanged fire even if the value did not change.
			paused = pause;
			AppLog.Log("SetPauseDownloads(" + pause + ")");
			PauseChangedHandler handler = PauseChanged;
			if (handler != null)
				handler(pause);
			FireStatusChanged();
		}

		public static void TogglePauseDownloads() {
			SetPauseDownloads(!paused);
		}
		#endregion

		#region errors
		/// <summary>
		/// Logs an error and tells the subscribers of AppError.
		/// </summary>
		public static void Error(Exception e) {
			AppLog.Log(e);
			// Here and in every Fire method, the delegate is copied to a local. A subscriber that
			// removes itself on another thread between the null check and the call then cannot
			// cause a NullReferenceException.
			AppError handler = AppError;
			if (handler != null)
				handler(e);
		}

		/// <summary>
		/// Like Error, and shows the message in the status line; logOnly leaves the status line
		/// alone.
		/// </summary>
		public static void ErrorWithNotification(Exception e, bool logOnly) {
			Error(e);
			// The status line shows only the exception's message, with a null sender.
			if (!logOnly)
				FireAppStatusChanged(null, e.Message);
		}
		#endregion

		#region fire
		public static void FireAccountChanged() {
			AccountChangedHandler handler = AccountChanged;
			if (handler != null)
				handler();
		}

		public static void FireAccountStatusChanged(AccountStatusEnum status, long bytesLeft, bool canRename) {
			AccountStatusChangedHandler handler = AccountStatusChanged;
			if (handler != null)
				handler(status, bytesLeft, canRename);
		}

		public static void FireAppStatusChanged(object sender, string text) {
			AppStatusChangedHandler handler = AppStatusChanged;
			if (handler != null)
				handler(sender, text);
		}

		public static void FireAudioPlayerModeChanged(AudioPlayerObject audio) {
			AudioPlayerModeChangedHandler handler = AudioPlayerModeChanged;
			if (handler != null)
				handler(audio);
		}

		public static void FireAudioPlayerStatusChanged(AudioPlayerInfo info) {
			AudioPlayerStatusChangedHandler handler = AudioPlayerStatusChanged;
			if (handler != null)
				handler(info);
		}

		public static void FireClientUpdated(string newsgroup) {
			ClientUpdatedHandler handler = ClientUpdated;
			if (handler != null)
				handler(newsgroup);
		}

		public static void FireConfigChanged() {
			ConfigChangedHandler handler = ConfigChanged;
			if (handler != null)
				handler();
		}

		public static void FireDownloadFolderChanged(DownloadFolderMessage message) {
			DownloadFolderChangedHandler handler = DownloadFolderChanged;
			if (handler != null)
				handler(message);
		}

		public static void FireFailedDownload(TaskDownload task) {
			FailedDownloadHandler handler = FailedDownload;
			if (handler != null)
				handler(task);
		}

		public static void FireFileDeleted(string path) {
			FileDeletedHandler handler = FileDeleted;
			if (handler != null)
				handler(path);
		}

		public static void FireFileDownloaded(string path) {
			FileDownloadedHandler handler = FileDownloaded;
			if (handler != null)
				handler(path);
		}

		public static void FireFlatrateChanged() {
			FlatrateChangedHandler handler = FlatrateChanged;
			if (handler != null)
				handler();
		}

		public static void FireGroupCategoriesChanged() {
			GroupCategoriesChangedHandler handler = GroupCategoriesChanged;
			if (handler != null)
				handler();
		}

		public static void FireGroupSelected(Newsgroup group) {
			// CurrentGroup is set first so that handlers reading it see the newly selected group.
			CurrentGroup = group;
			GroupSelectedHandler handler = GroupSelected;
			if (handler != null)
				handler(group);
		}

		public static void FireHeaderDownloadChanged() {
			HeaderDownloadChangedHandler handler = HeaderDownloadChanged;
			if (handler != null)
				handler();
		}

		public static void FirePartnerInfoChanged() {
			PartnerInfoChangedHandler handler = PartnerInfoChanged;
			if (handler != null)
				handler();
		}

		public static void FireStatisticsUpdated() {
			StatisticsUpdatedHandler handler = StatisticsUpdated;
			if (handler != null)
				handler();
		}

		public static void FireStatusChanged() {
			StatusChangedHandler handler = StatusChanged;
			if (handler != null)
				handler();
		}

		public static void FireThreadUpdated(string threadID) {
			ThreadUpdatedHandler handler = ThreadUpdated;
			if (handler != null)
				handler(threadID);
		}

		public static void FireWebserverSettingsChanged() {
			WebserverSettingsChangedHandler handler = WebserverSettingsChanged;
			if (handler != null)
				handler();
		}
		#endregion
	}
}
